/*
 * Switches Dialogue System subtitles between two modes. OnDisableAllInputs sets the continue
 * button mode to Never and keeps each subtitle up for at least subtitleSecondsInPause. EnableInput
 * sets the mode to Always and uses subtitleSeconds as the minimum.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Assertions;


public class GameplayInputController : MonoBehaviour
{
    [SerializeField] private float subtitleSeconds = 5;
    [SerializeField] private float subtitleSecondsInPause = 7;

    public void OnDisableAllInputs()
    {
        DialogueManager.instance.displaySettings.subtitleSettings.continueButton = DisplaySettings.SubtitleSettings.ContinueButtonMode.Never;
        DialogueManager.instance.displaySettings.subtitleSettings.minSubtitleSeconds = subtitleSecondsInPause;
    }

    public void EnableInput()
    {
        DialogueManager.instance.displaySettings.subtitleSettings.continueButton = DisplaySettings.SubtitleSettings.ContinueButtonMode.Always;
        DialogueManager.instance.displaySettings.subtitleSettings.minSubtitleSeconds = subtitleSeconds;
    }
}
