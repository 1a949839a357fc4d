/*
 * Runs one fishing attempt with a sequence controller on the same object, timing each wave and
 * reporting progress through public callbacks. Initialize must come first: it stores the settings
 * and buttons, creates the timer and finds the controller. FishingStart subscribes to timer
 * events, controller events and the mobile buttons, then starts the sequence. Each new sequence
 * restarts the timer with that wave's time. The attempt ends either on success from the controller
 * or when the timer runs out, and both paths unsubscribe and clear the result callbacks.
 */
using System;
using MoreMountains.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

public class FishingHandler : MonoBehaviour, MMEventListener<TimeCounterEvent>
{
    #region Fields

    /// <summary>
    /// Public notifications for views: the wave data at each start, the current timer time on each
    /// tick, the sequence index on each success, and completion.
    /// </summary>
    public Action<FishingData> SequenceStarted;
    public Action<float> TimeUpdated;
    public Action<int> SingleSequenceSuccess;
    public Action SequenceCompleted;
    
    /// <summary>
    /// Result callbacks for the current attempt only; they are cleared when it ends.
    /// </summary>
    private Action FishingSequenceFailed;
    private Action FishingSequenceSuccess;
    private TimerCounter _timerCounter;
    private FishingPointSettingsSO _fishingData;
    private FishingSequenceController _sequenceController;
    private SimulateKeyPress[] _fishingMobileButtons;
    private float _fishingTimer;
    /// <summary>
    /// Only while true does Update advance the timer.
    /// </summary>
    private bool _isFishing;

    public int CurrentWave => _sequenceController.CurrentWave;
    public int CurrentSequence => _sequenceController.CurrentSequence;
    
    #endregion

    #region MonoBehaviour Methods

    private void Update()
    {
        if (_isFishing)
        {
            _timerCounter.UpdateTimer();
        }
    }

    #endregion

    #region Methods

    public void Initialize(FishingPointSettingsSO settings, SimulateKeyPress[] fishingButtons)
    {
        _fishingData = settings;
        _timerCounter = new TimerCounter();
        _sequenceController = GetComponent<FishingSequenceController>();
        _fishingMobileButtons = fishingButtons;
    }

    public void FishingStart(Action SequenceFailed, Action SequenceSuccess)
    {
        this.MMEventStartListening<TimeCounterEvent>();
        
        FishingSequenceFailed = SequenceFailed;
        FishingSequenceSuccess = SequenceSuccess;
        // These handlers are removed only in OnSequenceFailed and OnFishingSuccess, so each
        // attempt needs one of those endings before the next FishingStart.
        _sequenceController.SequenceStarted += OnStartNewSequence;
        _sequenceController.SingleSequenceSuccess += OnSingleSequenceSuccess;
        _sequenceController.StartSequence(_fishingData, OnSequenceComplete, OnFishingSuccess);

        for (int i = 0; i < _fishingMobileButtons.Length; i++)
        {
            _fishingMobileButtons[i].FishingButtonPressed += FishingButttonPressed;
        }
    }

    private void FishingButttonPressed(ButtonReferenceSO reference)
    {
        _sequenceController.FishingMobileButtonPressed(reference);
    }

    private void StartCountTime()
    {
        _isFishing = true;
        // The time limit comes from the current wave: wave index 1 reads
        // fishingData[1].sequenceTime.
        _fishingTimer = _fishingData.fishingData[_sequenceController.CurrentWave].sequenceTime;
        _timerCounter.StartCounting(_fishingTimer);
    }
    
    private void OnCurrentTimeUpdated(float currentTime)
    {
        TimeUpdatedMethod(currentTime);
    }
    
    private void OnSequenceFailed()
    {
        _sequenceController.SequenceStarted -= OnStartNewSequence;
        _sequenceController.SingleSequenceSuccess -= OnSingleSequenceSuccess;
        _isFishing = false;
        // The controller learns of the failure before the caller's callback runs, and listeners
        // are cleared last.
        _sequenceController.FishingFailed();
        
        FishingSequenceFailed?.Invoke();
        RestartActions();
    }

    private void OnSequenceComplete()
    {
        _isFishing = false;
        // Stopping the timer here keeps it from ending the attempt as a failure after the sequence
        // is done.
        _timerCounter.StopCounting();
        SequenceCompletedMethod();
    }

    private void OnStartNewSequence()
    {
        StartCountTime();
        SequenceStartedMethod();
    }
    
    private void OnSingleSequenceSuccess()
    {
        SingleSequenceSuccessMethod();
    }

    private void OnFishingSuccess()
    {
        _sequenceController.SequenceStarted -= OnStartNewSequence;
        _sequenceController.SingleSequenceSuccess -= OnSingleSequenceSuccess;
        _isFishing = false;

        // The caller's success callback runs before the listeners and callbacks are cleared.
        FishingSequenceSuccess?.Invoke();
        RestartActions();
    }

    private void RestartActions()
    {
        // After this, timer events no longer reach the handler until the next FishingStart.
        this.MMEventStopListening<TimeCounterEvent>();
        
        FishingSequenceFailed = null;
        FishingSequenceSuccess = null;
        for (int i = 0; i < _fishingMobileButtons.Length; i++)
        {
            _fishingMobileButtons[i].FishingButtonPressed -= FishingButttonPressed;
        }
    }
    
    private void SequenceCompletedMethod()
    {
        SequenceCompleted?.Invoke();
    }
    
    private void SequenceStartedMethod()
    {
        SequenceStarted?.Invoke(_fishingData.fishingData[_sequenceController.CurrentWave]);
    }
    
    private void SingleSequenceSuccessMethod()
    {
        SingleSequenceSuccess?.Invoke(CurrentSequence);
    }
    
    private void TimeUpdatedMethod(float currentTime)
    {
        TimeUpdated?.Invoke(currentTime);
    }
    
    #endregion

    #region MMEventListener

    public void OnMMEvent(TimeCounterEvent eventType)
    {
        // Events from any other TimerCounter are ignored.
        if (eventType.EventSender != _timerCounter) return;
        if (eventType.EventType == TimeCounterTypes.TimerUpdated)
        {
            OnCurrentTimeUpdated(eventType.CurrentTime);
        }

        // Its timer running out fails the whole attempt.
        if (eventType.EventType == TimeCounterTypes.TimerEnded)
        {
            OnSequenceFailed();
        }
    }

    #endregion
}
