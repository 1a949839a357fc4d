/*
 * Plays a credits sequence on a CanvasGroup. StartAnimation raises a HidePanel tutorial event,
 * resets the cash icon and credits to the positions saved in Awake, shows the group, and tweens
 * both items to their target positions. When the credits tween ends, a delayed call waits
 * waitDuration. The group then fades out over fadeDuration, is deactivated, and OnComplete fires.
 * Initialize and Disable only make the group invisible and non-interactive.
 */
using UnityEngine;
using UnityEngine.Events;

public class CreditsView : ViewBase
{
    [SerializeField] private RectTransform cashIcon;
    [SerializeField] private RectTransform credits;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private LeanTweenType leanTweenType;
    [SerializeField] private float cashMoveDuration = 1.0f;
    [SerializeField] private float creditsMoveDuration = 1.0f;
    [SerializeField] private float fadeDuration = 0.5f;
    [SerializeField] private float waitDuration = 2.0f;
    [SerializeField] private Vector2 cashTargetPosition = new Vector2(0, -500);
    [SerializeField] private Vector2 creditsTargetPosition = new Vector2(0, -500);

    [Space]
    public UnityEvent OnComplete;

    private Vector2 initialCashPosition;
    private Vector2 initialCreditsPosition;

    void Awake()
    {
        // Start positions are captured once here, so each StartAnimation replays from the same
        // place and not from where the last run stopped.
        initialCashPosition = cashIcon.anchoredPosition;
        initialCreditsPosition = credits.anchoredPosition;
        Initialize();
    }

    public override void Initialize()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    public override void Disable()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }
    public void StartAnimation()
    {
        MinigameTutorialEvent.Trigger(MinigameTutorialType.HidePanel);

        cashIcon.anchoredPosition = initialCashPosition;
        credits.anchoredPosition = initialCreditsPosition;

        canvasGroup.gameObject.SetActive(true);
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;

        LeanTween.move(cashIcon, cashTargetPosition, cashMoveDuration).setEase(leanTweenType);

        // Only the credits tween drives the chain. With the defaults, the move takes 1 second and
        // the wait 2, so the fade starts at 3 seconds and ends at 3.5.
        LeanTween.move(credits, creditsTargetPosition, creditsMoveDuration).setEase(leanTweenType).setOnComplete(() =>
        {
            WaitBeforeFadeOut();
        });
    }
    private void WaitBeforeFadeOut()
    {
        LeanTween.delayedCall(waitDuration, FadeOutCanvasGroup);
    }

    private void FadeOutCanvasGroup()
    {
        LeanTween.alphaCanvas(canvasGroup, 0, fadeDuration).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnFadeComplete);
    }

    private void OnFadeComplete()
    {
        canvasGroup.gameObject.SetActive(false);
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;

        OnComplete?.Invoke();
    }
}
