/*
 * Runs the onboarding tutorial on two tracks. One is a chain of dependent steps played in list
 * order; the other is a set of independent steps started by index, including from dialogue Lua
 * calls. OnEnable builds both lists and registers the Lua functions, and OnDisable unregisters
 * them. The first activation call initializes the view. Update then executes the current chain
 * step each frame and advances when it completes; an active attack step is also executed every
 * frame. Steps report back through the OnStepComplete and CloseIndependentStep callbacks, and
 * isOnboardingDisabled shuts everything down.
 */
using System;
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
public class OnBoardingController : MonoBehaviour
{
    /// <summary>
    /// Raised by InvestmentOpen for listeners outside this class.
    /// </summary>
    public Action OnInvestmentOpen;
    [Header("Configuration")]
    [SerializeField] private bool isOnboardingDisabled;

    [Space]
    [SerializeField] private InventoryInputManager inventoryInputManager;
    [SerializeField] private InventoryItem weaponReference;
    [SerializeField] private BaseElementInteractable pomiButton;
    [SerializeField] private BaseElementInteractable closeMapButton;
    [SerializeField] private Teleporter teleporter;
    [SerializeField] private Button closeTeleportButton;
    [SerializeField] MinimapMissionUIView minimapMissionUIView;

    /// <summary>
    /// CurrentStep is the indication number handed to the view, while CurrentTutorialStep indexes
    /// the steps list. Both advance together in OnStepComplete, and ActivateDependentStep sets them
    /// to 1 and 0.
    /// </summary>
    public int CurrentStep { get; set; }
    public int CurrentTutorialStep { get; set; }
    private OnBoardingView onBoardingView;
    private List<ITutorialStep> steps;
    List<ITutorialStep> independentSteps;
    private ITutorialStep currentTutorial;
    private ITutorialStep currentIndependentTutorial;
    
    private bool isEnabled;
    /// <summary>
    /// Reset to false in OnEnable, so the first activation after each enable reinitializes the
    /// view.
    /// </summary>
    private bool isInitializing;

    void Awake()
    {
        // Raises LeanTween's limit on simultaneous tweens to 800 before any tween is created.
        LeanTween.init(800);
    }
    
    void OnEnable()
    {

        if (isOnboardingDisabled)
        {
            DisableOnboarding();
            return;
        }
            
        InitializeSteps();
        isInitializing = false;
        // The lambda only identifies the method, so its 0 argument is never used. Dialogue System
        // Lua passes numbers as double, which is why the step parameter is a double.
        Lua.RegisterFunction("ActivateStepFromDialogue", this, 
            SymbolExtensions.GetMethodInfo(() => ActivateStepFromDialogue(0)));
        Lua.RegisterFunction("CloseStepFromDialogue", this, 
            SymbolExtensions.GetMethodInfo(() => CloseStepFromDialogue()));
    }


    private void Initialize(int _currentStep)
    {
        if (isOnboardingDisabled)
            return;
            
        onBoardingView = GetComponent<OnBoardingView>();
        onBoardingView.Initialize();
        
        // Both counters start at the same value, so step n shows indication n.
        CurrentStep = _currentStep;
        CurrentTutorialStep = _currentStep;
        
        currentTutorial = null;
        currentIndependentTutorial = null;
        isEnabled = true;
        gameObject.SetActive(true);
    }

    private void InitializeSteps()
    {
        // Returns null when no object tagged Player has a CharacterMovement; that null is then
        // passed to the movement and attack steps.
        CharacterMovement characterMovement = FindCharacterMovementWithTag("Player");
        onBoardingView = GetComponent<OnBoardingView>();
        // List order is play order, and CurrentTutorialStep indexes this list.
        steps = new List<ITutorialStep>()
        {
            new InventorySteps(onBoardingView, weaponReference, 1, this, OnStepComplete),
            new MapSteps(onBoardingView,  pomiButton, 5, minimapMissionUIView, this,OnStepComplete),
            new MapSteps(onBoardingView,  pomiButton, 6, minimapMissionUIView, this, OnStepComplete),
            new MapSteps(onBoardingView,  pomiButton, 7, minimapMissionUIView, this, OnStepComplete),
            new MapSteps(onBoardingView,  pomiButton, 23, minimapMissionUIView, this, OnStepComplete),
            new MapSteps(onBoardingView,  pomiButton, 24, minimapMissionUIView, this, OnStepComplete),
        };
        
        // ActivateStep indexes this list, so the valid values are 0 to 4; for example,
        // ActivateStep(2) starts the teleport step.
        independentSteps = new List<ITutorialStep>()
        {
            // Its end starts the dependent chain once; a replayed move step ends with its own hints.
            new PlayerMovementSteps(characterMovement, () => { if (currentTutorial == null && CurrentTutorialStep == 0) ActivateDependentStep(); },onBoardingView,0),
            new InteractionStep(onBoardingView, 11),
            new TeleportSteps(onBoardingView, teleporter, 8, closeTeleportButton, CloseIndependentStep),
            new PlayerAttackSteps(characterMovement,onBoardingView, 10, CloseIndependentStep),
            new investmentsSteps(onBoardingView, 12, this, CloseIndependentStep)
        };
    }
    
    private void Update()
    {
        if (isOnboardingDisabled)
            return;

        // The attack step looks at the weapon's state, so it runs every frame until it is complete.
        if (currentIndependentTutorial is PlayerAttackSteps && !currentIndependentTutorial.IsComplete)
            currentIndependentTutorial.Execute();
        
        // This is false before the first initialization and after the chain has finished.
        if(!isEnabled) return;
        
        if(currentTutorial == null) return;
        
        currentTutorial.Execute();

        // Completion is checked right after Execute, so a step that finishes this frame advances
        // the chain in the same frame.
        if (currentTutorial.IsComplete && currentTutorial != null)
        {
            OnStepComplete();
        }
    }

    private void SetCurrentStep()
    {
        if (isOnboardingDisabled)
            return;
            
        // With six steps, finishing the sixth makes the index 6. The chain then ends,
        // currentTutorial becomes null and Update stops executing dependent steps.
        if (CurrentTutorialStep < steps.Count)
        {
            currentTutorial = steps[CurrentTutorialStep];
            EnableIndication(true);
            return;
        }
        
        currentTutorial = null;
        isEnabled = false;
    }

    private void OnStepComplete()
    {
        // The old indication is hidden before the counters move; SetCurrentStep then shows the
        // next one.
        EnableIndication(false);
        CurrentStep++;
        CurrentTutorialStep++;
        SetCurrentStep();
    }

    private void EnableIndication(bool value)
    {
        if (onBoardingView == null)
        {
            onBoardingView = GetComponent<OnBoardingView>();
        }
        // Running tweens are cancelled in both branches so an old animation cannot act on the new
        // indication state.
        onBoardingView.CancelLeanTweens();
        if (value)
        {
            onBoardingView.SetIndication(CurrentStep);
            onBoardingView.Initialize();
        }
        else
        {
            onBoardingView.EnableIndication(false);
        }
    }

    public void ActivateStepFromDialogue(double step)
    {
        // The cast truncates, so 2.9 becomes step 2.
        int integerStep = (int)step;
        ActivateStep(integerStep);
    }

    public void CloseStepFromDialogue()
    {
        CloseIndependentStep();
    }

    public void ActivateStep(int value)
    {
        if (isOnboardingDisabled)
            return;
            
        // The first activation of either kind initializes the view with step 0.
        if (!isInitializing)
        {
            Initialize(0);
            isInitializing = true;
        }

        
        if (value >= 0 && value < independentSteps.Count)
        {
            currentIndependentTutorial = independentSteps[value];
            // Clearing IsComplete lets an already finished step play again.
            currentIndependentTutorial.IsComplete = false;
            currentIndependentTutorial.Execute();
        }
        else
        {
            Debug.LogError($"Invalid independent step index: {value}");
        }
    }

    public void ActivateDependentStep()
    {
        if (isOnboardingDisabled)
            return;
            
        if (!isInitializing)
        {
            // Initialize's counters are overwritten just below, so the chain always starts at list
            // index 0 with indication 1.
            Initialize(1);
            isInitializing = true;
        }
        
        CurrentStep = 1;
        CurrentTutorialStep = 0;
        SetCurrentStep();
    }

    public void CloseIndependentStep()
    {
        if (currentIndependentTutorial != null)
        {
            // The step is marked complete and then executed once more, so it runs its completion
            // path immediately.
            currentIndependentTutorial.IsComplete = true;
            currentIndependentTutorial.Execute();
        }
    }

    public void CloseOnboarding()
    {
        if (isOnboardingDisabled)
            return;
            
        // Unfinished chain steps are flagged IsClosed rather than complete, so the chain does not
        // advance.
        if (currentTutorial != null && !currentTutorial.IsComplete)
        {
            currentTutorial.IsClosed = true;
            currentTutorial.Execute();
        }

        if (currentIndependentTutorial != null && !currentIndependentTutorial.IsComplete)
        {
            CloseIndependentStep();
        }
        
        onBoardingView.CancelLeanTweens();
    }
    
    public void DisableOnboarding()
    {
        if (onBoardingView == null)
        {
            onBoardingView = GetComponent<OnBoardingView>();
        }
        // Setting the flag makes every other entry point and Update return early from now on.
        isOnboardingDisabled = true;
        
        isEnabled = false;
        
        currentTutorial = null;
        currentIndependentTutorial = null;
        onBoardingView.EnableIndication(false);
        onBoardingView.CancelLeanTweens();
        
        // Deactivating the object triggers OnDisable, which unregisters the Lua functions.
        gameObject.SetActive(false);
    }
    
    public void InvestmentOpen()
    {
        OnInvestmentOpen?.Invoke();
    }
    
    private CharacterMovement FindCharacterMovementWithTag(string tag)
    {
        // The first tagged object that has a CharacterMovement wins.
        GameObject[] playerObjects = GameObject.FindGameObjectsWithTag(tag);
        
        foreach (GameObject playerObject in playerObjects)
        {
            CharacterMovement characterMovement = playerObject.GetComponent<CharacterMovement>();
            
            if (characterMovement != null)
            {
                return characterMovement;
            }
        }
        return null;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        if (onBoardingView != null)
        {
            onBoardingView.CancelLeanTweens();
        }
                
        Lua.UnregisterFunction("ActivateStepFromDialogue");
        Lua.UnregisterFunction("CloseStepFromDialogue");
    }
}
