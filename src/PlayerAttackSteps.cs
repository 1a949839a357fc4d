/*
 * Attack tutorial stage polled through Execute. While there is no movement component or no
 * equipped weapon, it flashes the hint for 3 s. With a weapon equipped, it shows the hint and
 * completes on the first call that finds the weapon in its use state, calling onComplete 1 s
 * later. From then on, Execute only hides the hint.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAttackSteps : ITutorialStep
{
    private CharacterMovement characterMovement;
    private OnBoardingView onBoardingView;
    private CharacterHandleWeapon characterHandleWeapon;
    private int stepIndex;
    private System.Action onComplete;
    /// <summary>
    /// These flags stop a second delayed call from being queued on every Execute while one is still
    /// pending.
    /// </summary>
    private bool tweenInProgress;
    private bool hintTweenInProgress;

    public PlayerAttackSteps(
        CharacterMovement characterMovement,
        OnBoardingView onBoardingView,
        int stepIndex,
        System.Action onComplete
    )
    {
        this.characterMovement = characterMovement;
        this.onBoardingView = onBoardingView;
        this.onComplete = onComplete;
        this.stepIndex = stepIndex;
        tweenInProgress = false;
    }

    public bool IsComplete { get; set; }
    public bool IsClosed { get; set; }

    public void Execute()
    {
        // Run again once complete (closed, or after the attack) it only hides the hint.
        if (IsComplete)
        {
            EnableIndication(false);
            return;
        }

        if (characterMovement == null)
        {
            ShowTemporaryIndication();
            return;
        }

        if (characterHandleWeapon == null)
        {
            // The component is fetched lazily and cached; if the character has none, the lookup is
            // retried on later calls.
            characterHandleWeapon = characterMovement.GetComponent<CharacterHandleWeapon>();
        }

        if (characterHandleWeapon != null && characterHandleWeapon.CurrentWeapon != null)
        {
            EnableIndication(true);
            CheckPlayerAttack();
        }
        else
        {
            ShowTemporaryIndication();
        }
    }

    void CheckPlayerAttack()
    {
        if (
            characterHandleWeapon != null
            && characterHandleWeapon.CurrentWeapon != null
            && characterHandleWeapon.CurrentWeapon.WeaponState.CurrentState
                == Weapon.WeaponStates.WeaponUse
        )
        {
            EnableIndication(false);
            // IsComplete is set before the delay, so Execute only hides the hint while onComplete
            // waits.
            IsComplete = true;
            if (!tweenInProgress)
            {
                tweenInProgress = true;
                // This delay and the 3 s hint delay run in scaled time, so they make no progress
                // while the time scale is 0.
                LeanTween.delayedCall(
                    1,
                    () =>
                    {
                        tweenInProgress = false;
                        onComplete?.Invoke();
                    }
                );
            }
        }
    }

    private void ShowTemporaryIndication()
    {
        // The hint is shown again on every call, but only one 3 s hide is pending at a time.
        EnableIndication(true);
        if (!hintTweenInProgress)
        {
            hintTweenInProgress = true;
            LeanTween.delayedCall(
                3,
                () =>
                {
                    hintTweenInProgress = false;
                    EnableIndication(false);
                }
            );
        }
    }

    void EnableIndication(bool value)
    {
        onBoardingView.CancelLeanTweens();
        if (value)
        {
            onBoardingView.SetIndication(stepIndex);
            onBoardingView.Initialize();
        }
        else
        {
            onBoardingView.EnableIndication(value);
        }
    }
}
