/*
 * Connects every FishingPoint under fishingPointParent to the fishing UI and the player's fishing
 * state. Awake initializes each point with the shared settings and the mobile buttons, then
 * subscribes to the events of the point and its FishingHandler, most of which forward to
 * FishingUIController. A fail or success shows a closing message, starts listening for
 * TimeCounterEvent and starts the TimerCounter with 2. Update ticks that timer only while
 * _fishingFinished is set. When the timer reports TimerEnded, EndFishing stops listening, ends the
 * character's fishing, closes the UI, sends a sequencer message and re-enables the dialogue panel.
 */
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;

public class FishingManager : MonoBehaviour, MMEventListener<TimeCounterEvent> 
{
    //Constants
    private const string sequenceCompletedMessage = "¡Secuencia completada!";
    private const string failedFishingMessage = "Pesca fallida";
    private const string succesFishingMessage = "Éxito de pesca";
    private const string finishFishingMessage = "Pesca finalizada";
    private const string fishingEnded = "FishingEnded";
    
    [Header("Dependencies")] 
    [SerializeField] private Transform fishingPointParent;
    [SerializeField] private FishingUIController fishingUIController;

    [Header("Settings")]
    [SerializeField] private FishingSettingsSO settings;

    private FishingCharacterHandler _characterHandler;
    private FishingPoint[] _fishingPoints;
    private TimerCounter _timerCounter;
    
    private bool _fishingFinished;
    private bool _fishingSequenceRightPressed;

    #region Unity Methods

    private void Awake()
    {
        // GetComponentsInChildren skips inactive objects by default, so only points active at
        // Awake get handlers.
        _fishingPoints = fishingPointParent.GetComponentsInChildren<FishingPoint>();
        _timerCounter = new TimerCounter();

        foreach (FishingPoint fishingPoint in _fishingPoints)
        {
            // The mobile buttons are read through the controller's getter, which also fetches its
            // FishingUIView.
            fishingPoint.Initialize(settings, fishingUIController.FishingMobileButtons);
            fishingPoint.FishingStarted += OnStartedFishing;
            fishingPoint.FishingHandler.SequenceStarted += OnFishingStarted;
            fishingPoint.FishingHandler.SingleSequenceSuccess += OnSingleFishingSequenceSuccess;
            fishingPoint.FishingHandler.SequenceCompleted += OnSequenceCompleted;
            fishingPoint.FishingHandler.TimeUpdated += OnTimeUpdated;
            fishingPoint.FishingFailed += OnFishingFailed;
            fishingPoint.FishingSuccessed += OnFishingSuccessed;
        }
    }

    private void OnStartedFishing()
    {
        // The character handler is created on the first fishing start and reused afterward.
        // EndFishing calls it without a check, so a round must have started first.
        if (_characterHandler == null)
        {
            _characterHandler = new FishingCharacterHandler();
            _characterHandler.Initialize();
        }
        _characterHandler.StartFishing();
    }

    private void Update()
    {
        if (_fishingFinished)
        {
            _timerCounter.UpdateTimer();
        }
    }

    #endregion
    
    #region FishingControllers

    private void OnFishingStarted(FishingData currentSequence)
    {
        fishingUIController.StartFishing(currentSequence);
    }

    private void OnTimeUpdated(float currentTime)
    {
        fishingUIController.UpdateTimeGauge(currentTime);
    }

    private void OnSingleFishingSequenceSuccess(int singleSequence)
    {
        fishingUIController.FishingSingleSequenceSuccess(singleSequence);
    }
    
    #endregion

    #region Fishing Events

    private void OnSequenceCompleted()
    {
        fishingUIController.FishingSequenceCompleted(sequenceCompletedMessage);
    }
    
    private void OnFishingFailed()
    {
        // The subscription exists only from a round's end until EndFishing removes it.
        EventRegister.MMEventStartListening<TimeCounterEvent>(this);
        fishingUIController.FishingSequenceCompleted(failedFishingMessage);
        _fishingFinished = true;
        _timerCounter.StartCounting(2);
    }

    private void OnFishingSuccessed()
    {
        EventRegister.MMEventStartListening<TimeCounterEvent>(this);
        fishingUIController.FishingSequenceCompleted(succesFishingMessage);
        _fishingFinished = true;
        _timerCounter.StartCounting(2);
    }

    private void EndFishing()
    {
        EventRegister.MMEventStopListening<TimeCounterEvent>(this);
        _fishingFinished = false;
        _characterHandler.FishingEnded();
        fishingUIController.EndFishing();
        Sequencer.Message(fishingEnded);
        DialogueManager.SetDialoguePanel(true, false);
    }

    public void OnMMEvent(TimeCounterEvent eventType)
    {
        // Events from any sender other than this manager's own counter are ignored.
        if (eventType.EventSender != _timerCounter) return;
        if (eventType.EventType == TimeCounterTypes.TimerEnded)
        {
            EndFishing();
        }
    }

    #endregion
}
