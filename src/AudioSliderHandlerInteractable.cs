/*
 * Binds a UI slider to a sound track's settings asset. Awake applies the asset's range and shows
 * the track name. While enabled, every slider change runs SetAudioPercentage, which turns the
 * value into a fraction of maxValue, raises SliderUIEvent with that fraction and this handler, and
 * prints it as a percentage. SetSliderValue moves the slider without notifying listeners but still
 * runs that same path.
 */
using InEditorCustom.Interaction;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using InEditorCustom;

public class AudioSliderHandlerInteractable : BaseElementInteractable
{
    [Header("Dependencies")]
    [SerializeField] protected Slider slider;
    [SerializeField] protected TextMeshProUGUI audioSliderTagText;
    [SerializeField] protected TextMeshProUGUI audioPercentageText;
    
    [Header("Settings")]
    [SerializeField] protected AudioSliderSettingsSO settings;

    public float Value => slider.value;
    public MMSoundManager.MMSoundManagerTracks Track => settings.track.track;

    protected virtual void Awake()
    {
        slider.minValue = settings.minValue;
        slider.maxValue = settings.maxValue;
        ShowAudioTag();
    }

    private void OnEnable()
    {
        slider.onValueChanged.AddListener(SetAudioPercentage);
    }

    protected virtual void ShowAudioTag() 
    {
        audioSliderTagText.text = settings.track.trackName;
    }

    protected virtual void SetAudioPercentage(float valueToText) 
    {
        // Both the event and the text update require an assigned percentage text and a nonzero
        // maxValue.
        if (audioPercentageText != null && settings.maxValue != 0)
        {
            // E.g. a range of 0 to 10 and a value of 2.5 give 0.25, printed as "25 %".
            float value = Mathf.Abs(Mathf.Clamp(valueToText, settings.minValue , settings.maxValue) / settings.maxValue);

            float percentage = value * 100;

            SliderUIEvent.Trigger(value, this);

            ShowPercentageText(percentage.ToString("00"));
        }
    }

    protected virtual void ShowPercentageText(string text)
    {
        audioPercentageText.text = (text + " %");
    }

    public virtual void SetSliderValue(float value)
    {
        slider.SetValueWithoutNotify(value);
        SetAudioPercentage(value);
    }

    private void OnDisable()
    {
        slider.onValueChanged.RemoveListener(SetAudioPercentage);
    }
}
