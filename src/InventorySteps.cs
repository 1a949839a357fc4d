/*
 * Inventory tutorial stage driven by inventory events. Opening the inventory at step 1 moves to
 * step 2, clicking the "Pan" item at step 2 moves to 3, and using it at step 3 moves to 4, each
 * time showing the hint for the new step. Closing the inventory, or setting IsClosed, ends the
 * listening, puts both this stage and the controller on step 4, and watches the SlimCows quest
 * state at the end of each conversation. When that state reads "returnToNPC", the stage completes
 * and onComplete runs.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

public class InventorySteps : ITutorialStep, MMEventListener<MMInventoryEvent>
{
    private OnBoardingView onBoardingView;
    private OnBoardingController onBoardingController;
    private int currentStep;
    private System.Action onComplete;
    private InventoryItem weaponReference;
    private bool isInitialized;
    private bool isClosed;

    public InventorySteps(
        OnBoardingView onBoardingView,
        InventoryItem weaponReference,
        int stepIndex,
        OnBoardingController onboardingC,
        System.Action onComplete
    )
    {
        this.onBoardingView = onBoardingView;
        onBoardingController = onboardingC;
        this.weaponReference = weaponReference;
        currentStep = stepIndex;
        this.onComplete = onComplete;
    }

    public bool IsComplete { get; set; }

    public bool IsClosed
    {
        get => isClosed;
        set
        {
            // The teardown runs only on the first true set; setting false, or setting true again,
            // does nothing.
            if (!isClosed && value)
            {
                onBoardingView.CancelLeanTweens();
                onBoardingView.EnableIndication(false);
                EventRegister.MMEventStopListening<MMInventoryEvent>(this);
                // Every close ends on step 4, which is the step OnQuestChange requires before it
                // can complete the stage.
                onBoardingController.CurrentStep = 4;
                currentStep = 4;
                DialogueManager.AddLuaObserver(
                    "Quest['SlimCows'].State",
                    LuaWatchFrequency.EndOfConversation,
                    OnQuestChange
                );
                onBoardingView.CloseScreen();
                isClosed = true;
            }
        }
    }

    public void Execute()
    {
        if (IsClosed)
            return;

        if (!isInitialized)
        {
            Initialize();
        }
    }

    void OnQuestChange(LuaWatchItem luaWatchItem, Lua.Result newValue)
    {
        // After a close, currentStep is always 4, so only the quest value decides. The observer is
        // removed before completing, so completion happens once.
        if (newValue.AsString == "returnToNPC" && currentStep == 4)
        {
            DialogueManager.RemoveLuaObserver(
                "Quest['SlimCows'].State",
                LuaWatchFrequency.EndOfConversation,
                OnQuestChange
            );
            onBoardingController.CurrentStep = currentStep;
            IsComplete = true;
            onComplete?.Invoke();
        }
    }

    private void Initialize()
    {
        if (IsClosed)
            return;

        isInitialized = true;
        // Only a stage that starts at step 1 subscribes, so a stage built with any other step
        // index never receives inventory events.
        if (currentStep == 1)
        {
            EventRegister.MMEventStartListening<MMInventoryEvent>(this);
        }
    }

    void EnableIndication(bool value)
    {
        if (IsClosed)
            return;

        if (value)
        {
            onBoardingView.CancelLeanTweens();
            onBoardingView.SetIndication(currentStep);
            onBoardingView.Initialize();
        }
        else
        {
            onBoardingView.EnableIndication(false);
        }
    }

    public void OnMMEvent(MMInventoryEvent eventType)
    {
        if (IsClosed)
            return;

        switch (eventType.InventoryEventType)
        {
            case MMInventoryEventType.Click:
                // The null-conditional lets a click with no item fall through without advancing.
                if (currentStep == 2 && eventType.EventItem?.ItemName == "Pan")
                {
                    currentStep++;
                    EnableIndication(true);
                }
                break;
            case MMInventoryEventType.ItemUsed:
                if (currentStep == 3 && eventType.EventItem.ItemName == "Pan")
                {
                    currentStep++;
                    EnableIndication(false);
                    // The step 4 hint returns after 1 s of unscaled time, so it still appears
                    // while the game's time scale is 0.
                    LeanTween
                        .delayedCall(
                            1,
                            () =>
                            {
                                EnableIndication(true);
                            }
                        )
                        .setIgnoreTimeScale(true);
                }
                break;
            case MMInventoryEventType.InventoryOpens:
                if (currentStep == 1)
                {
                    currentStep++;
                    EnableIndication(true);
                }
                break;
            case MMInventoryEventType.InventoryCloses:
                // Closing the inventory at any step, even before the Pan steps are done, ends the
                // stage through the IsClosed setter.
                IsClosed = true;
                break;
        }
    }
}
