/*
 * Execute starts a per-frame coroutine on the onboarding view. The coroutine records the player's
 * first position and ends the check as soon as the position differs. The stage then swaps to the
 * quests hint. The player is found by the "Player" tag, both at construction and whenever the
 * reference is missing. Calling Execute after completion stops any running check, hides the hint
 * and closes the screen.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Movement tutorial. It finishes when the player's position changes from the first position it
/// records, then shows the quests hint (step 25) for 4 s and calls onComplete.
/// </summary>
public class PlayerMovementSteps : ITutorialStep
{
    private OnBoardingView onBoardingView;
    /// <summary>
    /// Vector2.zero means "not recorded yet". While the player stands at the origin nothing is
    /// recorded, and the first position away from it becomes the start.
    /// </summary>
    private Vector2 startPosCharacter;
    private int currentStep;
    private System.Action onComplete;
    private CharacterMovement characterMovement;
    private bool isStepExecuted;
    private Coroutine movementCoroutine;

    public PlayerMovementSteps(
        CharacterMovement characterMovement,
        System.Action onComplete,
        OnBoardingView onBoardingView,
        int initialStep = 0
    )
    {
        this.characterMovement = characterMovement ?? FindCharacterMovementWithTag("Player");
        startPosCharacter = Vector2.zero;
        this.onComplete = onComplete;
        this.onBoardingView = onBoardingView;
        this.currentStep = initialStep;
        isStepExecuted = false;
    }

    public bool IsComplete { get; set; }
    public bool IsClosed { get; set; }

    public void Execute()
    {
        if (!IsComplete)
        {
            // No check running: a new run (the first or a replay) shows the hint from the current position.
            if (movementCoroutine == null)
            {
                SetMovementTutorial();
            }

            if (characterMovement == null)
            {
                characterMovement = FindCharacterMovementWithTag("Player");
            }

            if (movementCoroutine == null)
            {
                // The view runs the check, which looks the player up until one exists.
                movementCoroutine = onBoardingView.StartCoroutine(CheckMovementCoroutine());
            }
        }
        else
        {
            if (movementCoroutine != null)
            {
                onBoardingView.StopCoroutine(movementCoroutine);
                movementCoroutine = null;
            }
            EnableIndication(false);
            onBoardingView.CloseScreen();
        }
    }

    IEnumerator CheckMovementCoroutine()
    {
        while (!IsComplete)
        {
            if (characterMovement)
            {
                if (startPosCharacter == Vector2.zero)
                {
                    // transform.position is a Vector3, and the conversion keeps only x and y, so a
                    // change in z alone never counts as movement.
                    startPosCharacter = characterMovement.transform.position;
                }
                else if (startPosCharacter != (Vector2)characterMovement.transform.position)
                {
                    // Unity's Vector2 inequality is approximate, so a drift too small to pass its
                    // tolerance does not count as movement.
                    StopMovementCheck();
                }
            }
            else
            {
                characterMovement = FindCharacterMovementWithTag("Player");
            }

            // One check per frame for as long as the coroutine runs on the view.
            yield return null;
        }
    }

    private void StopMovementCheck()
    {
        // The null check makes completion and the quests hint happen only once.
        if (movementCoroutine != null)
        {
            onBoardingView.StopCoroutine(movementCoroutine);
            movementCoroutine = null;
            IsComplete = true;
            SetQuestsTutorial();
        }
    }

    private void SetMovementTutorial()
    {
        isStepExecuted = true;
        // Each new run starts at hint 0, whatever initialStep was passed to the constructor.
        currentStep = 0;
        startPosCharacter = Vector2.zero;
        EnableIndication(true);
    }

    private void SetQuestsTutorial()
    {
        isStepExecuted = true;
        currentStep = 25;
        EnableIndication(true);
        // This delay runs in scaled time: the 4 s quests hint and onComplete wait while the time
        // scale is 0.
        LeanTween.delayedCall(
            4,
            () =>
            {
                EnableIndication(false);
                onComplete?.Invoke();
            }
        );
    }

    private CharacterMovement FindCharacterMovementWithTag(string tag)
    {
        // Returns the first tagged object that has a CharacterMovement, or null if none has one.
        GameObject[] foundObjects = GameObject.FindGameObjectsWithTag(tag);
        foreach (GameObject obj in foundObjects)
        {
            CharacterMovement foundComponent = obj.GetComponent<CharacterMovement>();
            if (foundComponent != null)
            {
                return foundComponent;
            }
        }
        return null;
    }

    void EnableIndication(bool value)
    {
        onBoardingView.CancelLeanTweens();
        if (value)
        {
            onBoardingView.SetIndication(currentStep);
            onBoardingView.Initialize();
        }
        else
        {
            onBoardingView.EnableIndication(value);
        }
    }
}
