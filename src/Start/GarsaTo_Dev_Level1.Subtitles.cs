using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Level 1's dialogue subtitle mode: while a cinematic plays (Lua PlayingCinematic(), which freezes the player and the
/// inputs) subtitles advance on their own; when it stops (CinematicStopped()) they wait for the continue button again.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildSubtitles()
    {
        var inputs = Add<GameplayInputController>("GameplayInputController");
        OnGameEvent(inputs.gameObject, "ShowCinematic", inputs.OnDisableAllInputs);
        OnGameEvent(inputs.gameObject, "CloseCinematic", inputs.EnableInput);
    }

    static void OnGameEvent(GameObject go, string eventName, UnityAction action)
    {
        var response = go.AddComponent<GameEventResponse>();
        response.EventName = eventName;
        response.Response.AddListener(action);
    }

    /// <summary>The level scene's listener that runs its UnityEvent when the game event of its name is raised.</summary>
    public class GameEventResponse : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        public string EventName;
        public UnityEvent Response = new UnityEvent();

        void OnEnable() => this.MMEventStartListening<MMGameEvent>();
        void OnDisable() => this.MMEventStopListening<MMGameEvent>();

        public void OnMMEvent(MMGameEvent gameEvent)
        {
            if (gameEvent.EventName == EventName) Response.Invoke();
        }
    }
}
