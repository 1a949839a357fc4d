/*
 * Map tutorial stage that runs one sub-step, chosen by stepIndex: 5, 6, 7, 23 or 24. Execute does
 * nothing once the stage is complete or closed, or while a timed sequence is pending. At step 5 it
 * polls the SwitchWeapon button; steps 6 and 7 show timed hints; step 23 waits for a pomiButton
 * click, and step 24 waits for the minimap mission view to open a mission. CompleteStep sets
 * IsComplete, which drops the button and mission handlers, and then calls onComplete. Only the
 * step 5 button press subscribes to the UI and game events that can close the stage.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class MapSteps : ITutorialStep, MMEventListener<UIEvent>, MMEventListener<MMGameEvent>
{
    private OnBoardingView onBoardingView;
    private OnBoardingController onBoardingController;
    private MinimapMissionUIView minimapMissionUIView;
    private BaseElementInteractable pomiButton;
    public int stepIndex;
    private bool isClosed;
    private bool isComplete;
    private System.Action onComplete;
    private bool isOpenedMap;
    /// <summary>
    /// Stops repeated Execute calls from starting a second sequence. At steps 23 and 24 it stays
    /// set until the awaited click or mission opening completes the step.
    /// </summary>
    private bool isSequenceRunning;

    public MapSteps(
        OnBoardingView onBoardingView,
        BaseElementInteractable pomiButton,
        int stepIndex,
        MinimapMissionUIView minimapMissionUIView,
        OnBoardingController onBoardingController,
        System.Action onComplete
    )
    {
        this.onBoardingView = onBoardingView;
        this.pomiButton = pomiButton;
        this.stepIndex = stepIndex;
        this.minimapMissionUIView = minimapMissionUIView;
        this.onBoardingController = onBoardingController;
        this.onComplete = onComplete;
    }

    public bool IsComplete
    {
        get => isComplete;
        set
        {
            // Only the first true set cleans up; nothing sets the flag back to false.
            if (!isComplete && value)
            {
                CleanupListeners();
                isComplete = true;
            }
        }
    }

    public bool IsClosed
    {
        get => isClosed;
        set
        {
            if (!isClosed && value)
            {
                HandleClose();
            }
        }
    }

    public void Execute()
    {
        if (IsComplete || IsClosed || isSequenceRunning)
            return;

        switch (stepIndex)
        {
            case 5:
                CheckMap();
                break;
            case 6:
                CheckMap2();
                break;
            case 7:
                CheckMap3();
                break;
            case 23:
                CheckMap4();
                break;
            case 24:
                CheckMap5();
                break;
        }
    }

    void CheckMap()
    {
        if (!isOpenedMap)
        {
            // isOpenedMap keeps the hint from being shown again on each polled call.
            onBoardingView.EnableIndication(true);
            isOpenedMap = true;
        }

        // Polls the SwitchWeapon button, which opens the map, while Execute is called. The frame it is
        // pressed completes the step and begins listening for the minimap closing.
        if (InputManager.Instance.SwitchWeaponButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
        {
            EventRegister.MMEventStartListening<UIEvent>(this);
            EventRegister.MMEventStartListening<MMGameEvent>(this);

            onBoardingView.EnableIndication(false);
            CompleteStep();
        }
    }

    void CheckMap2()
    {
        if (isSequenceRunning)
            return;
        isSequenceRunning = true;
        var sequence = LeanTween.sequence(true);

        // Worked timing for step 6: the hint and map colour come on at 0.5 s; the hint hides and
        // the step completes at 4.5 s.
        sequence.append(0.5f);
        sequence.append(() =>
        {
            // These IsComplete checks skip the pending actions if the stage was completed, for
            // example by a close, while the sequence waited.
            if (!IsComplete)
            {
                onBoardingView.EnableIndication(true);
                onBoardingView.ChangeMapColor(true);
            }
        });

        sequence.append(4f);
        sequence.append(() =>
        {
            if (!IsComplete)
            {
                onBoardingView.EnableIndication(false);
                CompleteStep();
            }
        });
    }

    void CheckMap3()
    {
        if (isSequenceRunning)
            return;
        isSequenceRunning = true;

        var sequence = LeanTween.sequence(true);
        sequence.append(1f);
        sequence.append(() =>
        {
            if (!IsComplete)
            {
                onBoardingView.EnableIndication(true);
            }
        });

        sequence.append(4f);
        // Step 7 completes at 5 s (a 1 s wait plus 4 s of hint) and resets the map colour that
        // step 6 turned on.
        sequence.append(() =>
        {
            if (!IsComplete)
            {
                onBoardingView.EnableIndication(false);
                onBoardingView.ChangeMapColor(false);
                onBoardingController.CurrentStep = 22;
                CompleteStep();
            }
        });
    }

    void CheckMap4()
    {
        if (isSequenceRunning)
            return;
        isSequenceRunning = true;

        var sequence = LeanTween.sequence(true);
        sequence.append(1);
        sequence.append(() =>
        {
            if (!IsComplete)
            {
                onBoardingView.EnableIndication(true);
                // The click handler is added only after the 1 s wait, so a click before then is
                // not counted.
                pomiButton.OnButtonClicked += OpenMissions;
            }
        });
    }

    void OpenMissions(BaseElementInteractable sender)
    {
        // Completion comes 1 s after the click. The handler removes itself, and the setter's
        // cleanup removes it as well.
        var sequence = LeanTween.sequence(true);
        sequence.append(1f);

        sequence.append(() =>
        {
            if (!IsComplete)
            {
                pomiButton.OnButtonClicked -= OpenMissions;
                onBoardingView.EnableIndication(false);
                CompleteStep();
            }
        });
    }

    void CheckMap5()
    {
        if (isSequenceRunning)
            return;
        isSequenceRunning = true;
        var sequence = LeanTween.sequence(true);
        sequence.append(1);
        sequence.append(() =>
        {
            if (!IsComplete)
            {
                onBoardingView.EnableIndication(true);
                // Like step 23, the mission handler is attached only after a 1 s wait.
                minimapMissionUIView.OnMissionOpen += MissionOpen;
            }
        });
    }

    void MissionOpen()
    {
        if (!IsComplete)
        {
            minimapMissionUIView.OnMissionOpen -= MissionOpen;
            onBoardingView.EnableIndication(false);
            CompleteStep();
        }
    }

    public void OnMMEvent(UIEvent eventType)
    {
        if (eventType.EventType == UIEventTypes.CloseMinimap)
        {
            Debug.Log($"UIEvent: {eventType.EventType}");
            // A CloseMinimap UI event and a MinimapClosed game event both end up here; the setter
            // runs HandleClose only once.
            IsClosed = true;
        }
    }

    void CompleteStep()
    {
        // The setter unsubscribes the button and mission handlers before onComplete runs.
        IsComplete = true;
        onComplete?.Invoke();
        isSequenceRunning = false;
    }

    /// <summary>
    /// Closing the minimap at any sub-step skips ahead to step 24 half a second later.
    /// </summary>
    void HandleClose()
    {
        onBoardingView.CancelLeanTweens();
        onBoardingView.EnableIndication(false);
        // CurrentTutorialStep changes immediately, while CurrentStep changes only when the delayed
        // call fires 0.5 s later.
        onBoardingController.CurrentTutorialStep = 6;
        onBoardingView.ChangeMapColor(false);
        EventRegister.MMEventStopListening<MMGameEvent>(this);
        EventRegister.MMEventStopListening<UIEvent>(this);
        LeanTween
            .delayedCall(
                0.5f,
                () =>
                {
                    onBoardingController.CurrentStep = 24;
                    CompleteStep();
                    onBoardingView.CloseScreen();
                }
            )
            .setIgnoreTimeScale(true);
        // isClosed is set immediately, before the delayed call, so close events that arrive
        // meanwhile are ignored.
        isClosed = true;
    }

    void CleanupListeners()
    {
        // Removing a C# event handler that was never added has no effect, so this cleanup is
        // correct for every sub-step.
        pomiButton.OnButtonClicked -= OpenMissions;
        minimapMissionUIView.OnMissionOpen -= MissionOpen;
    }

    public void OnMMEvent(MMGameEvent eventType)
    {
        if (eventType.EventName == "MinimapClosed")
        {
            IsClosed = true;
        }
    }
}
