/*
 * Runs a sound settings panel through MoreMountains events. An OpenAudio UIEvent shows the panel,
 * unmutes the master track, loads each slider from the current track volume and starts listening
 * for slider events. CloseAudio hides the panel and stops that listening. While listening is on,
 * each SliderUIEvent sent by an audio slider sets that slider's track volume in MMSoundManager.
 * UIEvent listening follows whether the component is enabled.
 */
using UnityEngine;
using MoreMountains.Tools;

/// <summary>
/// Controller for the Sound MenU Panel, that controls the audio components
/// </summary>
public class UIAudioController : MonoBehaviour, MMEventListener<UIEvent>, MMEventListener<SliderUIEvent>
{
    [Header("Dependencies")]
    [SerializeField] protected Transform soundFrame;

    [Header("Buttons")]
    [SerializeField] protected BaseElementInteractable[] soundButtons;

    [Header("Sliders")]
    [SerializeField] protected AudioSliderHandlerInteractable[] audioButtons;

    protected virtual void Awake()
    {
        // The panel starts hidden and every button and slider is activated; because the frame is
        // inactive, OnEnable starts no SliderUIEvent listening, so the sliders do nothing until
        // OpenAudio.
        SetActiveSoundFrame(false);

        foreach (var item in soundButtons)
        {
            item.SetActive(true);
        }

        foreach (var item in audioButtons)
        {
            item.SetActive(true);
        }
    }
    #region Event Listeners

    protected virtual void OnEnable()
    {
        this.MMEventStartListening<UIEvent>();
        // An open panel hears its sliders again, as OnDisable stopped that.
        if (soundFrame && soundFrame.gameObject.activeSelf) this.MMEventStartListening<SliderUIEvent>();
    }

    protected virtual void SetActiveSoundFrame(bool isActive)
    {
        soundFrame?.gameObject.SetActive(isActive);
        // Unmuting happens only on open; closing leaves the master mute state as it is.
        if (isActive)
            MMSoundManager.Instance.UnmuteMaster();
    }

    protected virtual void ChangeAudioVolume(AudioSliderHandlerInteractable handler)
    {
        MMSoundManager.Instance.SetTrackVolume(handler.Track, handler.Value);
    }

    protected virtual void SetInitialSliderValues()
    {
        foreach (var group in audioButtons)
        {
            // Each slider takes its track's current volume, so reopening the panel shows the
            // values set earlier.
            group.SetSliderValue(MMSoundManager.Instance.GetTrackVolume(group.Track, false));
        }
    }

    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            case UIEventTypes.OpenAudio:
                SetActiveSoundFrame(true);
                SetInitialSliderValues();
                this.MMEventStartListening<SliderUIEvent>();
                break;
            case UIEventTypes.CloseAudio:
                SetActiveSoundFrame(false);
                this.MMEventStopListening<SliderUIEvent>();
                break;
        }
    }
    public void OnMMEvent(SliderUIEvent eventType)
    {
        // Events sent by anything other than an audio slider are ignored.
        var handlerInteractable = eventType.EventSender as AudioSliderHandlerInteractable;
        if (handlerInteractable != null)
        {
            ChangeAudioVolume(handlerInteractable);
        }
    }

    /// <summary>
    /// SliderUIEvent listening is stopped here too; OnEnable starts it again if the panel is open.
    /// </summary>
    protected virtual void OnDisable()
    {
        this.MMEventStopListening<UIEvent>();
        this.MMEventStopListening<SliderUIEvent>();
    }

    #endregion
}
