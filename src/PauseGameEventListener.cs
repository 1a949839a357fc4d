/*
 * Times pauses and reports each one as a Breaks entry to the time endpoint. Opening the inventory,
 * Pause and PauseNoMenu start the timer. Closing the inventory and UnPause stop it, send the
 * duration with the scene name and save ID, and clear the start. Read-only debug strings copy the
 * start, end and duration into the Inspector. Events are heard only while the component is
 * enabled.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGameEventListener : MonoBehaviour, MMEventListener<MMGameEvent>, MMEventListener<TopDownEngineEvent>
{
    [Header("Settings")]
    [SerializeField] protected SaveDataEventsSO inventoryOpenEvent;
    [SerializeField] protected SaveDataEventsSO inventoryClosesEvent;

    [Header("Debug")]
    [MMReadOnly]
    [SerializeField] protected string decisionStartTimeText;
    [MMReadOnly]
    [SerializeField] protected string decisionEndTimeText;
    [MMReadOnly]
    [SerializeField] protected string decisionLastText;

    protected DateTime _decisionStartTime;
    protected DateTime _decisionEndTime;
    protected TimeSpan _decisionLast;

    protected virtual void OnEnable()
    {
        MMEventManager.StartListening<MMGameEvent>(this);
        MMEventManager.StartListening<TopDownEngineEvent>(this);
    }

    protected virtual void PauseGame()
    {
        // A second pause before a continue restarts the timer, so only the time since the latest
        // pause is reported.
        _decisionStartTime = DateTime.Now;

        UpdateStartTime();
    }

    protected virtual void ContinueGame()
    {
        // A continue with no recorded start is ignored, so an unpause without an earlier pause, or
        // a second continue after a reported break, sends nothing.
        if (_decisionStartTime == default)
            return;

        _decisionEndTime = DateTime.Now;
        // For example, a pause at 10:00:00 and a continue at 10:02:30 give a TimeSpan of 2.5
        // minutes.
        _decisionLast = _decisionEndTime - _decisionStartTime;

        ReportPauseGameTime(_decisionLast);
        // Cleared only after reporting, because the report reads _decisionStartTime for its init
        // field.
        _decisionStartTime = default;

        UpdateEndTime();
        UpdateLastTime();
    }

    public void OnMMEvent(MMGameEvent eventType)
    {
        // Both checks always run, so if the two assets share one event name, that event pauses and
        // then continues at once.
        if (eventType.EventName == inventoryOpenEvent.eventName)
        {
            PauseGame();
        }

        if (eventType.EventName == inventoryClosesEvent.eventName)
        {
            ContinueGame();
        }
    }

    public void OnMMEvent(TopDownEngineEvent eventType)
    {
        switch (eventType.EventType)
        {
            case TopDownEngineEventTypes.Pause:
                PauseGame();
                break;

            case TopDownEngineEventTypes.UnPause:
                ContinueGame();
                break;

            case TopDownEngineEventTypes.PauseNoMenu:
                PauseGame();
                break;

            default: break;
        }
    }

    protected virtual void UpdateStartTime()
    {
        decisionStartTimeText = $"{_decisionStartTime}";
    }

    protected virtual void UpdateEndTime()
    {
        decisionEndTimeText = $"{_decisionEndTime}";
    }

    protected virtual void UpdateLastTime()
    {
        decisionLastText = $"{_decisionLast}";
    }

    private void ReportPauseGameTime(TimeSpan decisionTime)
    {
        // init and end use the ISO 8601 round-trip format "o". end takes a fresh DateTime.Now, a
        // moment after _decisionEndTime.
        string _gameData = JsonUtility.ToJson(
                new TimeData
                {
                    type = "Breaks",
                    init = _decisionStartTime.ToString("o"),
                    end = DateTime.Now.ToString("o"),
                    minutes = (float)(decisionTime.TotalMinutes),
                    scene = SceneManager.GetActiveScene().name,
                    save_id = GameDataSaveLoaderController.SaveId
                });

        ApiManager.Instance.PostRequest("time", _gameData, null, true);
    }

    protected virtual void OnDisable()
    {
        MMEventManager.StopListening<MMGameEvent>(this);
        MMEventManager.StopListening<TopDownEngineEvent>(this);
    }
}
