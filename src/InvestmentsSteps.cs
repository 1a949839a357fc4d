/*
 * Investments tutorial stage built as a chain of steps, with currentStep as the hint index. Step1
 * waits for the Lua variable BobbyInvest to turn true; Step2 then calls DownBackground(true) and
 * starts listening for inventory events. From then on, an inventory opening at step 13 moves to
 * 14. The controller's OnInvestmentOpen starts a timed run: Step7 through Step12 each show a hint
 * for 6 s and call the next step at 7 s. Step13 then waits for a Contribute UI event, and Step14
 * marks the stage complete 6 s after its hint.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class investmentsSteps
    : ITutorialStep,
        MMEventListener<MMInventoryEvent>,
        MMEventListener<UIEvent>
{
    private OnBoardingView onBoardingView;
    private OnBoardingController onBoardingController;
    private int currentStep;
    private System.Action onComplete;
    private bool isCheckingEscape;

    public investmentsSteps(
        OnBoardingView onBoardingView,
        int stepIndex,
        OnBoardingController onBoardingController,
        System.Action onComplete
    )
    {
        this.onBoardingView = onBoardingView;
        this.onBoardingController = onBoardingController;
        currentStep = stepIndex;
        this.onComplete = onComplete;
    }

    public bool IsComplete { get; set; }
    public bool IsClosed { get; set; }

    public void Execute()
    {
        // A second Execute after IsComplete is set tears the stage down: it unsubscribes from
        // everything, the dialogue observer too, and jumps to step 27 so no pending StepN runs.
        if (!IsComplete)
        {
            Step1();
            // Step7 removes itself when it runs, so only the first OnInvestmentOpen after this
            // subscription starts the timed run.
            onBoardingController.OnInvestmentOpen += Step7;
        }
        else
        {
            onBoardingView.DownBackground(false);
            EnableIndication(false);
            currentStep = 27;
            DialogueManager.RemoveLuaObserver("Variable['BobbyInvest']", LuaWatchFrequency.EveryUpdate, OnDialogueChange);
            EventRegister.MMEventStopListening<MMInventoryEvent>(this);
            EventRegister.MMEventStopListening<UIEvent>(this);
            onBoardingController.OnInvestmentOpen -= Step7;
            onBoardingView.CloseScreen();
        }
    }

    void Step1()
    {
        isCheckingEscape = false;
        EnableIndication(true);
        // With EveryUpdate, the variable is checked each frame and OnDialogueChange is called when
        // its value changes.
        DialogueManager.AddLuaObserver(
            "Variable['BobbyInvest']",
            LuaWatchFrequency.EveryUpdate,
            OnDialogueChange
        );
    }

    /// <summary>
    /// Every change of the watched variable hides the hint; only a true value advances the step and
    /// removes the observer.
    /// </summary>
    void OnDialogueChange(LuaWatchItem luaWatchItem, Lua.Result newValue)
    {
        EnableIndication(false);
        if (newValue.AsBool)
        {
            currentStep++;
            DialogueManager.RemoveLuaObserver(
                "Variable['BobbyInvest']",
                LuaWatchFrequency.EveryUpdate,
                OnDialogueChange
            );
            // Step2 follows 0.5 s of unscaled time after the variable turns true.
            LeanTween.delayedCall(0.5f, () => Step2()).setIgnoreTimeScale(true);
        }
    }

    void Step2()
    {
        onBoardingView.DownBackground(true);
        // From here on, inventory openings call Step3 and inventory closings call onComplete.
        EventRegister.MMEventStartListening<MMInventoryEvent>(this);
        LeanTween
            .delayedCall(
                0.5f,
                () =>
                {
                    EnableIndication(true);
                }
            )
            .setIgnoreTimeScale(true);
    }

    void Step3()
    {
        // This acts only when currentStep is 13; at any other step, an inventory opening leaves
        // the hint and step as they are.
        if (currentStep == 13)
        {
            EnableIndication(false);
            currentStep++;
            LeanTween
                .delayedCall(
                    0.5f,
                    () =>
                    {
                        EnableIndication(true);
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step7()
    {
        onBoardingController.OnInvestmentOpen -= Step7;
        // Step7 does not check earlier progress, so the guard below is always true. Worked timing
        // from t = 0: hint 18 shows at 0 s, hint 19 at 7.5 s, hint 20 at 14 s, hint 21 at 21 s,
        // hint 26 at 28 s, and Step13 shows hint 27 at 35 s.
        currentStep = 17;
        if (currentStep == 17)
        {
            currentStep++;
            EnableIndication(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    7,
                    () =>
                    {
                        Step8();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step8()
    {
        // DownBackground(false) runs on every call, even when the step guard below fails.
        onBoardingView.DownBackground(false);
        if (currentStep == 18)
        {
            currentStep++;
            // Only this step waits 0.5 s before showing its hint; its hide and its next step still
            // come at 6 s and 7 s.
            LeanTween
                .delayedCall(
                    0.5f,
                    () =>
                    {
                        EnableIndication(true);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    7,
                    () =>
                    {
                        Step9();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step9()
    {
        if (currentStep == 19)
        {
            currentStep++;
            EnableIndication(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    7,
                    () =>
                    {
                        Step10();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step10()
    {
        if (currentStep == 20)
        {
            currentStep++;
            EnableIndication(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    7,
                    () =>
                    {
                        Step11();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step11()
    {
        if (currentStep == 21)
        {
            currentStep++;
            EnableIndication(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    7,
                    () =>
                    {
                        Step12();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step12()
    {
        if (currentStep == 22)
        {
            // The step jumps from 22 straight to 26, so hints 23 to 25 are never shown by this
            // stage.
            currentStep = 26;
            EnableIndication(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                    }
                )
                .setIgnoreTimeScale(true);
            LeanTween
                .delayedCall(
                    7,
                    () =>
                    {
                        Step13();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    void Step13()
    {
        if (currentStep == 26)
        {
            currentStep++;
            EnableIndication(true);
            // UI events are heard only from here on. Of these, only Contribute at step 27 moves
            // the stage on.
            EventRegister.MMEventStartListening<UIEvent>(this);
        }
    }

    void Step14()
    {
        if (currentStep == 27)
        {
            currentStep++;
            EnableIndication(true);
            LeanTween
                .delayedCall(
                    6,
                    () =>
                    {
                        EnableIndication(false);
                        // Completion comes 6 s after hint 28 appears, in unscaled time.
                        IsComplete = true;
                        onComplete?.Invoke();
                    }
                )
                .setIgnoreTimeScale(true);
        }
    }

    public void OnMMEvent(MMInventoryEvent eventType)
    {
        switch (eventType.InventoryEventType)
        {
            case MMInventoryEventType.InventoryOpens:
                Step3();
                break;
            case MMInventoryEventType.InventoryCloses:
                // Closing the inventory calls onComplete at any step and leaves IsComplete as it
                // is.
                onComplete?.Invoke();
                break;
        }
    }

    public void OnMMEvent(UIEvent eventType)
    {
        // Buy and Select return without effect. The only UI event that acts is Contribute, and
        // only at step 27.
        if (eventType.EventType == UIEventTypes.Buy)
            return;
        if (eventType.EventType == UIEventTypes.Contribute)
        {
            if (currentStep == 27)
            {
                EnableIndication(false);
                LeanTween
                    .delayedCall(
                        0.5f,
                        () =>
                        {
                            Step14();
                        }
                    )
                    .setIgnoreTimeScale(true);
            }
        }
        else if (eventType.EventType == UIEventTypes.Select)
        {
            return;
        }
    }

    void EnableIndication(bool value)
    {
        // The view's tweens are cancelled before either branch. currentStep is read when this
        // runs, so a delayed show uses whatever step is current when it fires.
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
