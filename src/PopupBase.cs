/*
 * Base for every popup: it fades a CanvasGroup in and out with LeanTween, and only once the
 * fade-in completes does it mark the popup open and make it clickable. Subclasses therefore read
 * no input until then. Initialize resets the open flag, and Disable hides the popup instantly
 * without a tween.
 */
using PixelCrushers.DialogueSystem;
using System;
using UnityEngine;

public enum PopupType
{
    Empty,
    Instructional,
    Question,
    MultipleChoiceQuestion
}

public abstract class PopupBase : MonoBehaviour
{
    [Header("Popup Components")]
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private float timeToOpen;
    [SerializeField]
    private float timeToClose = 1f;
    protected bool isPopOpened;
    public Action<AnswerType> OnConclude;
    public Action<MultipleChoiceAnswerType> OnConcludeQuestion;

    public PopupType PopupType;

    /// <summary>
    /// Abstract so each subclass must unhook its own button listeners when it is disabled.
    /// </summary>
    public abstract void OnDisable();
    public virtual void Initialize(string _title = null, string _description = null, string _time = null, string optionA = null, string optionB = null, string optionC = null, string optionD = null)
    {
        isPopOpened = false;
    }
    public virtual void Open()
    {
        LeanTween.alphaCanvas(canvasGroup, 1, timeToOpen).setOnComplete(() =>
        {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
            isPopOpened = true;
        });
    }
    public virtual void Close()
    {
        LeanTween.alphaCanvas(canvasGroup, 0, timeToClose).setOnComplete(() =>
        {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            isPopOpened = false;
        });
    }

    /// <summary>
    /// The factory calls this on every popup to reset them before a questionnaire starts.
    /// </summary>
    public virtual void Disable()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }
}
