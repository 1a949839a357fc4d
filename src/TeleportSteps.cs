/*
 * Teleport tutorial stage. Execute shows the first hint and hooks both the teleporter's enter
 * feedback and the close button. The first teleport entry after an Execute hides the hint, moves
 * to the next hint index, and shows that hint from 0.5 s to 3.5 s. Pressing close unhooks
 * everything, marks the stage complete and calls onComplete. After that, Execute only hides the
 * hint and closes the screen.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class TeleportSteps : ITutorialStep
{
    private OnBoardingView onBoardingView;
    private Teleporter teleporter;
    private Button closeButton;
    private int stepIndex;
    private int initialStepIndex;
    private System.Action onComplete;
    /// <summary>
    /// While a hint is up, further show requests do nothing until a hide clears this flag.
    /// </summary>
    private bool tweenInProgress;

    public TeleportSteps(
        OnBoardingView onBoardingView,
        Teleporter teleporter,
        int stepIndex,
        Button closeButton,
        System.Action onComplete
    )
    {
        this.onBoardingView = onBoardingView;
        this.teleporter = teleporter;
        this.stepIndex = stepIndex;
        initialStepIndex = stepIndex;
        this.closeButton = closeButton;
        this.onComplete = onComplete;
        tweenInProgress = false;
    }

    public bool IsComplete { get; set; }
    public bool IsClosed { get; set; }

    public void Execute()
    {
        if (!IsComplete)
        {
            CheckTeleport();
            // Removed first, so that calling Execute again keeps a single handler.
            closeButton.onClick.RemoveListener(CloseTeleport);
            closeButton.onClick.AddListener(CloseTeleport);
        }
        else
        {
            EnableIndication(false);
            onBoardingView.CloseScreen();
        }
    }

    void CheckTeleport()
    {
        // Each run starts again on the first hint, whatever hint the last run reached.
        stepIndex = initialStepIndex;
        EnableIndication(true);
        // Removing before adding keeps a single TeleportActivated handler across repeated runs.
        teleporter.EnterFeedback.Events.OnPlay.RemoveListener(TeleportActivated);
        teleporter.EnterFeedback.Events.OnPlay.AddListener(TeleportActivated);
    }

    void TeleportActivated()
    {
        // The handler is removed on the first entry, so later teleports do nothing until Execute
        // hooks it again.
        teleporter.EnterFeedback.Events.OnPlay.RemoveListener(TeleportActivated);
        EnableIndication(false);
        // With a starting index of n, the first teleport shows hint n + 1.
        stepIndex++;
        if (!IsComplete)
        {
            // Appended delayed calls run one after another, so the hint shows at 0.5 s and hides
            // at 3.5 s, in scaled time.
            var sequence = LeanTween.sequence(true);
            sequence
                .append(
                    LeanTween.delayedCall(
                        0.5f,
                        () =>
                        {
                            EnableIndication(true);
                        }
                    )
                )
                .append(
                    LeanTween.delayedCall(
                        3,
                        () =>
                        {
                            EnableIndication(false);
                        }
                    )
                );
        }
    }

    void CloseTeleport()
    {
        EnableIndication(false);
        teleporter.EnterFeedback.Events.OnPlay.RemoveListener(TeleportActivated);
        // IsComplete is set before onComplete, so a following Execute takes the teardown branch.
        IsComplete = true;
        closeButton.onClick.RemoveListener(CloseTeleport);
        onComplete?.Invoke();
    }

    void EnableIndication(bool value)
    {
        if (value)
        {
            if (!tweenInProgress)
            {
                // The view's tweens are cancelled only when a hint is shown; hiding leaves them
                // running.
                onBoardingView.CancelLeanTweens();
                onBoardingView.SetIndication(stepIndex);
                onBoardingView.Initialize();
                tweenInProgress = true;
            }
        }
        else
        {
            onBoardingView.EnableIndication(value);
            tweenInProgress = false;
        }
    }
}
