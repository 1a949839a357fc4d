/*
 * Tutorial step that shows the hint for a fixed step index for four seconds, then hides it, closes
 * the onboarding screen and marks itself complete. Execute starts that timer only when no hint is
 * showing, so repeated calls while it runs do nothing. Called after completion, Execute cancels
 * the timer and closes everything.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using MoreMountains.Tools;

public class InteractionStep : ITutorialStep
{
    private OnBoardingView onBoardingView;
    private int currentStep;
    private bool tweenInProgress;
    private LTDescr timer;

    public InteractionStep(OnBoardingView onBoardingView, int currentStep)
    {
        this.onBoardingView = onBoardingView;
        this.currentStep = currentStep;

        tweenInProgress = false;
    }

    public bool IsComplete { get; set; }
    public bool IsClosed { get; set; }
    public void Execute()
    {
        if (!IsComplete)
        {
            if (!tweenInProgress)
            {
                EnableIndication(true);
                timer = LeanTween.delayedCall(4f, () =>
                {
                    EnableIndication(false);
                    onBoardingView.CloseScreen();
                    IsComplete = true;
                });
            }
        }
        else
        {
            // Closing stops the timer, so that it cannot hide the hint of a step started after.
            LeanTween.cancel(timer.id);
            onBoardingView.CloseScreen();
            EnableIndication(false);
        }
    }

    private void EnableIndication(bool value)
    {
        // View tweens are cancelled only while a hint is showing, that is between a show and the
        // next hide.
        if (tweenInProgress)
        {
            onBoardingView.CancelLeanTweens();
        }
        if (value)
        {
            onBoardingView.SetIndication(currentStep);
            onBoardingView.Initialize();
            tweenInProgress = true;
        }
        else
        {
            onBoardingView.EnableIndication(value);
            tweenInProgress = false;
        }
    }
}
