/*
 * Runs the onboarding for the training level through two kinds of step. Sequential steps are
 * driven from Update, one per frame call, and advance when a step reports IsComplete. Independent
 * steps are started on demand by index through ActivateStep and ended through CloseStep. OnEnable
 * builds both lists, so steps must exist before SetCurrentStep reads them. With an empty
 * sequential list, Initialize ends the sequence at once and Update stays idle. Setting
 * isOnboardingDisabled turns every entry point except CloseStep and DisableOnboarding into a
 * no-op.
 */
using UnityEngine;

/// <summary>
/// Controller solely for displaying and managing the onboarding tutorial for the training level
/// </summary>
public class OnBoardingLevel2Controller : MonoBehaviour
{
    /// <summary>
    /// currentStep is the index handed to the view's SetIndication, and currentTutorialStep indexes
    /// the steps list; OnStepComplete advances both together, so they stay equal.
    /// </summary>
    public int maxSteps;
    public int currentStep;
    OnBoardingView onBoardingView;

    System.Collections.Generic.List<ITutorialStep> steps;
    System.Collections.Generic.List<ITutorialStep> independentSteps;

    ITutorialStep currentTutorial;
    ITutorialStep currentIndependentTutorial;

    int currentTutorialStep;
    bool isEnabled;

    public bool isOnboardingDisabled;

    void OnEnable()
    {
        if (isOnboardingDisabled)
        {
            DisableOnboarding();
            return;
        }

        InitializeSteps();
    }

    public void Initialize()
    {
        if (isOnboardingDisabled)
            return;

        onBoardingView = GetComponent<OnBoardingView>();
        onBoardingView.Initialize();

        currentStep = 0;
        currentTutorialStep = 0;
        currentTutorial = null;
        currentIndependentTutorial = null;
        isEnabled = true;

        // If the object was inactive, activating it runs OnEnable synchronously, which rebuilds
        // the step lists before SetCurrentStep reads steps.Count.
        gameObject.SetActive(true);

        SetCurrentStep();
    }

    /// <summary>
    /// Initialize the onboarding steps
    /// </summary>
    void InitializeSteps()
    {
        onBoardingView = GetComponent<OnBoardingView>();

        steps = new System.Collections.Generic.List<ITutorialStep>()
        {

        };

        independentSteps = new System.Collections.Generic.List<ITutorialStep>()
        {
            new BankSteps(onBoardingView, 0, CloseStep),
        };
    }

    private void Update()
    {
        if (isOnboardingDisabled)
            return;

        if (!isEnabled || currentTutorial == null)
            return;

        // The current step is executed every frame until it reports completion, and only then does
        // the sequence advance.
        currentTutorial.Execute();
        if (currentTutorial.IsComplete)
        {
            OnStepComplete();
        }
    }

    void SetCurrentStep()
    {
        if (isOnboardingDisabled)
            return;

        // Past the last index, the current tutorial is cleared and isEnabled is turned off, which
        // stops Update from doing anything further.
        if (currentTutorialStep < steps.Count)
        {
            currentTutorial = steps[currentTutorialStep];
            EnableIndication(true);
        }
        else
        {
            currentTutorial = null;
            isEnabled = false;
        }
    }

    void OnStepComplete()
    {
        EnableIndication(false);
        currentStep++;
        currentTutorialStep++;
        SetCurrentStep();
    }

    private void EnableIndication(bool value)
    {
        if (onBoardingView == null)
        {
            onBoardingView = GetComponent<OnBoardingView>();
        }

        onBoardingView.CancelLeanTweens();

        if (value)
        {
            // Showing an indication sets the view's target from currentStep and then reinitializes
            // the view. Hiding it only switches the indication off.
            onBoardingView.SetIndication(currentStep);
            onBoardingView.Initialize();
        }
        else
        {
            onBoardingView.EnableIndication(value);
        }
    }

    /// <summary>
    /// Use to trigger an onboarding step bypasing the "steps" manager.
    /// Use for independentSteps
    /// </summary>
    public void ActivateStep(int value)
    {
        if (isOnboardingDisabled)
            return;

        // value must be a valid index into independentSteps. IsComplete is reset so a step that
        // ran before starts again. The step is executed once here rather than every frame from
        // Update.
        currentIndependentTutorial = independentSteps[value];
        currentIndependentTutorial.IsComplete = false;
        currentIndependentTutorial.Execute();
    }


    public void CloseStep()
    {
        if (currentIndependentTutorial != null)
        {
            // Marking the step complete and then executing it once more lets the step itself carry
            // out its closing behaviour.
            currentIndependentTutorial.IsComplete = true;
            currentIndependentTutorial.Execute();
        }
    }

    public void CloseOnboarding()
    {
        if (isOnboardingDisabled)
            return;

        if (currentTutorial != null && !currentTutorial.IsComplete)
        {
            // A running sequential step is only flagged as closed, not completed. Update keeps
            // executing it until the step itself reports IsComplete.
            currentTutorial.IsClosed = true;
        }

        if (currentIndependentTutorial != null && !currentIndependentTutorial.IsComplete)
        {
            CloseStep();
        }
    }

    public void DisableOnboarding()
    {
        if (onBoardingView == null)
        {
            onBoardingView = GetComponent<OnBoardingView>();
        }

        // After this, Initialize, Update, ActivateStep and CloseOnboarding all return immediately
        // until the flag is cleared.
        isOnboardingDisabled = true;
        isEnabled = false;
        currentTutorial = null;
        currentIndependentTutorial = null;

        onBoardingView.EnableIndication(false);

        gameObject.SetActive(true);
    }
}
