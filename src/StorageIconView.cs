using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows its Image for displayDuration after Trigger, then blocks further triggers until
/// cooldownDuration more has passed. Call Initialize before Trigger, or both durations stay 0.
/// </summary>
public class StorageIconView : MonoBehaviour
{
    private Image iconImage;
    private float displayDuration;
    private float cooldownDuration;

    private LTDescr hideTween;
    private int cooldownTweenId = -1, forceHideTweenId = -1;
    private bool isCooldown;

    private void Awake()
    {
        iconImage = GetComponent<Image>();
        iconImage.enabled = false;
    }

    public void Initialize(float displayDuration, float cooldownDuration)
    {
        this.displayDuration = displayDuration;
        this.cooldownDuration = cooldownDuration;
    }

    public void Trigger()
    {
        // Triggers during the display or cooldown window are dropped, not queued.
        if (isCooldown) return;

        isCooldown = true;
        iconImage.enabled = true;

        if (hideTween != null && LeanTween.isTweening(hideTween.id))
        {
            LeanTween.cancel(hideTween.id);
        }
        // The earlier trigger's other delayed calls are cancelled too, so they cannot end this one.
        LeanTween.cancel(cooldownTweenId);
        LeanTween.cancel(forceHideTweenId);

        // All three delayed calls ignore time scale, so the icon still hides and recovers while
        // the game is paused.
        hideTween = LeanTween.delayedCall(displayDuration, () =>
        {
            iconImage.enabled = false;
        }).setIgnoreTimeScale(true);

        // ForceHide does not cancel this call or the next one; they still fire later, unless a new
        // Trigger cancels them first.
        cooldownTweenId = LeanTween.delayedCall(cooldownDuration + displayDuration, () =>
        {
            isCooldown = false;
            iconImage.enabled = false;
        }).setIgnoreTimeScale(true).id;

        // Runs two seconds after cooldown ends and clears state again through ForceHide.
        forceHideTweenId = LeanTween.delayedCall(cooldownDuration + displayDuration + 2, () =>
        {
            ForceHide();
        }).setIgnoreTimeScale(true).id;
    }

    public void ForceHide()
    {
        if (hideTween != null)
        {
            LeanTween.cancel(hideTween.id);
        }

        iconImage.enabled = false;
        isCooldown = false;
    }

}
