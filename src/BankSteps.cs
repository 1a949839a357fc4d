/*
 * Drives a tutorial step over a bank screen through the counter steps, which advances only when
 * events come in the expected order. Execute, while the step is not complete, subscribes to UI
 * events and starts watching the Lua variable Bank. Once the step is complete, Execute hides the
 * hint and removes both subscriptions. Bank turning true moves steps to 1, and half a second later
 * to 2. A Select event then moves it to 3, and a Mortgage event moves it to 4, which shows the
 * last hint before completing and calling onComplete. A CloseBank event ends the step at once from
 * any stage.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using MoreMountains.Tools;
using System;

public class BankSteps : ITutorialStep, MMEventListener<UIEvent>
{
    private OnBoardingView onBoardingView;
    /// <summary>
    /// Stage counter given by the caller; each StepN acts only when it holds the value the previous
    /// stage left, so events that come too early or twice are ignored.
    /// </summary>
    int steps;
    private Action onComplete;

    public BankSteps(OnBoardingView onBoardingView, int steps, Action onComplete)
    {
        this.onBoardingView = onBoardingView;
        this.steps = steps;
        this.onComplete = onComplete;
    }

    public bool IsComplete { get; set; }
    public bool IsClosed { get; set; }
    
    public void Execute()
    {
        if (!IsComplete)
        {
            this.MMEventStartListening<UIEvent>();
            Step1();
        }
        else
        {
            EnableIndication(false);
            DialogueManager.RemoveLuaObserver("Variable['Bank']", LuaWatchFrequency.EveryUpdate, OnDialogueChange);
            this.MMEventStopListening<UIEvent>();
        }
    }

    private void Step1()
    {
        EnableIndication(true);
        // Polls the Lua variable every update; the observer stays until Bank becomes true or the
        // step closes.
        DialogueManager.AddLuaObserver("Variable['Bank']", LuaWatchFrequency.EveryUpdate, OnDialogueChange);
    }
    
    void OnDialogueChange(LuaWatchItem luaWatchItem, Lua.Result newValue) 
    {
        // The hint is hidden on any change of Bank, true or false; after a false change it stays
        // hidden until a later true one.
        EnableIndication(false);
        // Only a true value counts, so Step2 finds steps at 1 however many false changes came first.
        if(newValue.AsBool)
        {
            steps++;
            DialogueManager.RemoveLuaObserver("Variable['Bank']", LuaWatchFrequency.EveryUpdate, OnDialogueChange);
            // The wait uses unscaled time, so it still runs while the game is paused.
            LeanTween.delayedCall(0.5f, () =>
            {
                Step2();
            }).setIgnoreTimeScale(true);
        }
    }

    private void Step2()
    {
        // With steps starting at 0, steps is 1 here once Bank has become true.
        if(steps == 1)
        {
            // Steps becomes 2 only after this second delay, so a Select event within about one
            // second of Bank turning true still finds steps at 1 and is ignored by Step3.
            LeanTween.delayedCall(0.5f, () =>
            {
                steps++;
                EnableIndication(true);
            }).setIgnoreTimeScale(true);
        }
    }

    private void Step3()
    {
        if(steps == 2)
        {
            steps++;
            EnableIndication(true);
        }
    }

    private void Step4()
    {
        if (steps == 3)
        {
            EnableIndication(false);
            steps++;
            // Example: Mortgage at steps 3 sets steps to 4 and hides the hint. Hint 4 appears at
            // 0.5 seconds and is hidden at 6 seconds, when the step completes, so it shows for
            // about 5.5 seconds.
            LeanTween.delayedCall(0.5f, () =>
            {
                EnableIndication(true);
            }).setIgnoreTimeScale(true);
            LeanTween.delayedCall(6f, () =>
            {
                EnableIndication(false);
                IsComplete = true;
                onComplete?.Invoke();
            }).setIgnoreTimeScale(true);
        }
    }

    private void EnableIndication(bool value)
    {
        // Tweens already running on the view are cancelled first, so those started for an earlier
        // hint do not keep acting on the new one.
        onBoardingView.CancelLeanTweens();
        if (value)
        {
            // The current value of steps picks which hint the view shows.
            onBoardingView.SetIndication(steps);
            onBoardingView.Initialize();
        }
        else
        {
            onBoardingView.EnableIndication(value);
        }
    }

    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            // Closing the bank completes the step from any stage and stops UI events reaching this
            // step.
            case UIEventTypes.CloseBank:
                EnableIndication(false);
                IsComplete = true;
                onComplete?.Invoke();
                this.MMEventStopListening<UIEvent>();
                break;
            case UIEventTypes.Mortgage:
                Step4();
                break;
            case UIEventTypes.Select:
                Step3();
                break;
        }
    }
}
