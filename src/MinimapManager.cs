using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A class to define the minimap interface visibility controller.
/// </summary>
public class MinimapManager : MonoBehaviour, MMEventListener<MMGameEvent>,
    MMEventListener<TimeCounterEvent>, MMEventListener<UIEvent>, MMEventListener<TopDownEngineEvent>
{
    #region Variables

    [Header("Dependencies")]
    [SerializeField] private QuestManagerWithDialogueSystem questManager;
    [SerializeField] private MinimapUIController minimapUIcontroller;
    [SerializeField] private MinimapCameraController cameraController;
    [SerializeField] private MinimapMissionUIView missionUIview;
    [SerializeField] private MinimapStageLocation[] minimapLocations;
    [SerializeField] private Transform minimapQuestLocationParent;
    [SerializeField] private SpriteRenderer minimapCharacterIcon;
    [SerializeField] private Transform minimapLevelIcon;

    [Header("Settings")]
    [SerializeField] private MinimapSettingsSO settings;
    [SerializeField] private CharacterGenderSelectedSO characterGenderSelected;
    [SerializeField] private KingdomName currentKingdom;

    /// <summary>
    /// Built lazily by SetCharacterIconPosition, which also wires the stage events; cleared in
    /// OnDisable, so re-enabling builds and wires it again.
    /// </summary>
    private Dictionary<MinimapStage, Transform> _minimapStageMap; 

    private List<MinimapQuestLocationData> _questLocationData;
    private TimerCounter _timerCounter;
    private MinimapStage _currentStage;
    private string _kingdomName;
    private int _genderSelection;

    [Header("Debug")]
    [SerializeField] [MMReadOnly] private bool _isActive;
    [SerializeField] [MMReadOnly] private bool _canOpenMinimap;
    [SerializeField] [MMReadOnly] private bool _minimapOpened;


    #endregion Variables


    #region Methods

    /// <summary>
    /// A method that is called when the object is first created or activated. 
    /// It is called before any Start methods and is guaranteed to be called for all objects in the scene before any Start methods are called.
    /// </summary>
    private void Awake()
    {
        // The cooldown timer only advances in Update while _canOpenMinimap is false.
        _timerCounter = new TimerCounter();

        _kingdomName = settings.GetKingdomName(currentKingdom);
        _questLocationData = new List<MinimapQuestLocationData>();
        _genderSelection = characterGenderSelected.LoadData();

        // The minimap can open immediately after load; the cooldown only starts after the first
        // open or close.
        SetCanOpenMinimap(true);

        SetMinimapOpened(false);

        SetMinimapCanvasControllerActive(true);

        cameraController.Initialize(settings);

        // With no configured stages _currentStage is null, and the ContainsKey check in
        // SetCharacterIconPosition then throws.
        _currentStage = minimapLocations.Length > 0 ? minimapLocations[0].minimapStage : null;

        // Also builds _minimapStageMap and subscribes to stage events, so it must run after
        // settings and minimapLocations are available.
        SetCharacterIconPosition();
    }

    /// <summary>
    /// The Start method of the Unity script, called after the Awake method and before the first Update method.
    /// </summary>
    private void Start()
    {
        // Gathered in Start so the references' own Awake has run before MinimapData is read.
        foreach (MinimapQuestLocationReference location in minimapQuestLocationParent.GetComponentsInChildren<MinimapQuestLocationReference>())
        {
            _questLocationData.Add(location.MinimapData);
        }
    }

    /// <summary>
    /// This method is automatically called by Unity when the script instance is being loaded
    /// or enabled.It can be used to set up initial state or for any other initialization
    /// that needs to happen when the script is first used.
    /// </summary>
    private void OnEnable()
    {
        // TimeCounterEvent is only listened to during a cooldown, so here only when one was running
        // when the object was disabled.
        this.MMEventStartListening<MMGameEvent>();
        this.MMEventStartListening<UIEvent>();
        this.MMEventStartListening<TopDownEngineEvent>();
        if (!_canOpenMinimap) this.MMEventStartListening<TimeCounterEvent>();
        if (_minimapStageMap == null) SetCharacterIconPosition();
    }

    /// <summary>
    /// This method is automatically called by Unity once per frame, and is the main way to update the state of a script instance.
    /// </summary>
    private void Update()
    {
        if(!_isActive)
        {
            return;
        }

        // Opens or closes Minimap
        if (InputManager.Instance.SwitchWeaponButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
        {
            // The open branch sets _minimapOpened synchronously, but the close branch also needs
            // _canOpenMinimap, which the "MinimapOpened" handler has already cleared, so one press
            // never both opens and closes.
            if(_canOpenMinimap && !_minimapOpened)
            {
                MinimapOpen();
            }

            if (_canOpenMinimap && _minimapOpened)
            {
                MinimapClosing();
            }
        }

        // The timer runs only while the cooldown is active and the manager is active, so pauses
        // and cinematics freeze it.
        if(!_canOpenMinimap)
        {
            _timerCounter.UpdateTimer();
        }
    }

    /// <summary>
    /// Opens the minimap and performs necessary actions.
    /// </summary>
    private void MinimapOpen()
    {
        missionUIview.Initialize(GetQuests(), _questLocationData);
        SetCharacterGenderIcon();
        cameraController.SetPlayer(minimapLevelIcon);
        cameraController.MinimapCameraActive();
        missionUIview.SetActiveOpenButton(true);
        minimapUIcontroller.MinimapView.SetActiveCloseButton(true);
        SetMinimapOpened(true);
        // The panel, interest handler and cooldown are set in the "MinimapOpened" handler, not
        // here.
        MMGameEvent.Trigger("MinimapOpened");
    }

    /// <summary>
    /// Closes the minimap and performs necessary actions.
    /// </summary>
    private void MinimapClosing()
    {
        // All closing work happens in the "MinimapClosed" handler this event reaches.
        MMGameEvent.Trigger("MinimapClosed");
    }

    /// <summary>
    /// Sets whether the minimap can be opened or not.
    /// </summary>
    /// <param name="isActive">A boolean value indicating whether the minimap can be opened or not. True if it can be opened, false otherwise.</param>
    private void SetCanOpenMinimap(bool isActive)
    {
        _canOpenMinimap = isActive;
    }

    /// <summary>
    /// Sets the state of the minimap as either opened or closed.
    /// </summary>
    /// <param name="isOpened">True if the minimap should be opened, false if it should be closed.</param>
    private void SetMinimapOpened(bool isOpened)
    {
        _minimapOpened = isOpened;
    }

    /// <summary>
    /// Sets the active state of the minimap canvas controller.
    /// </summary>
    /// <param name="isActive">True if the minimap canvas controller should be active, otherwise false.</param>
    private void SetMinimapCanvasControllerActive(bool isActive)
    {
        _isActive = isActive;
    }

    /// <summary>
    /// Retrieves the quests and their corresponding data.
    /// </summary>
    /// <returns>A list of QuestsData objects representing the quests.</returns>
    private List<QuestsData> GetQuests()
    {
        List<QuestsData> quests = new List<QuestsData>();

        // Queries each state separately; a quest appears once, under the state it currently holds.
        foreach (QuestState questState in Enum.GetValues(typeof(QuestState)))
        {
            foreach (string questName in QuestLog.GetAllQuests(questState))
            {
                QuestsData questData = new QuestsData();
                questData.questName = questName;
                // The description is the quest name itself, not a separate text field.
                questData.questDescription = questName;
                questData.questState = QuestLog.GetQuestState(questName);
                questData.questTrackable = QuestLog.IsQuestTrackingEnabled(questName);
                quests.Add(questData);
            }
        }

        return quests;
    }

    /// <summary>
    /// Starts the cool down for toggling the minimap and starts listening for a "TimeCounterEvent" event.
    /// </summary>
    private void CoolDownToggleMinimap()
    {
        SetCanOpenMinimap(false);

        // Listens only while cooling down; OnCoolDownEnded stops listening again.
        this.MMEventStartListening<TimeCounterEvent>();

        _timerCounter.StartCounting(settings.coolDownToggle);
    }

    /// <summary>
    /// A method that is called when the cool down timer has ended.
    /// </summary>
    private void OnCoolDownEnded()
    {
        this.MMEventStopListening<TimeCounterEvent>();
        SetCanOpenMinimap(true);
    }

    /// <summary>
    /// Handles the event when the character enters a minimap stage.
    /// </summary>
    /// <param name="minimapStage">The minimap stage that the character entered.</param>
    private void OnCharacterEnteredStage(MinimapStage minimapStage)
    {
        _currentStage = minimapStage;
        SetCharacterIconPosition();
    }

    /// <summary>
    /// Sets the position of the character icon on the minimap based on the current stage.
    /// </summary>
    private void SetCharacterIconPosition()
    {
        if (_minimapStageMap == null)
        {
            _minimapStageMap= new Dictionary<MinimapStage, Transform>();

            for(int i = 0; i < minimapLocations.Length; ++i)
            {
                MinimapStage currentLocation = minimapLocations[i].minimapStage;

                // The index i is the stage's ID, so minimapLocations order defines the room IDs.
                MinimapStageData minimapData = new MinimapStageData(i, settings.characterLayerMask);

                currentLocation.SetMinimapRoomID(minimapData);

                // Unsubscribed in OnDisable, which clears the map, so re-enabling subscribes again.
                currentLocation.CharacterEnteredStage += OnCharacterEnteredStage;

                _minimapStageMap.Add(minimapLocations[i].minimapStage, minimapLocations[i].minimapLocation);
            }
        }

        if(_minimapStageMap.ContainsKey(_currentStage))
        {
            minimapCharacterIcon.transform.position = _minimapStageMap[_currentStage].position;
        }
        else
        {
            // Unknown stages fall back to the first configured location; this throws when
            // minimapLocations is empty.
            minimapCharacterIcon.transform.position = minimapLocations[0].minimapLocation.position;
        }
    }

    /// <summary>
    /// Sets the character gender icon based on the gender selection.
    /// </summary>
    private void SetCharacterGenderIcon()
    {
        // A saved selection of 0 picks the male icon; any other value picks the female icon.
        minimapCharacterIcon.sprite = _genderSelection == 0 ? settings.maleIcon : settings.femaleIcon;
    }


    /// <summary>
    /// Executes when an MMGameEvent occurs.
    /// </summary>
    /// <param name="gameEvent">The MMGameEvent that occurred.</param>
    public void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            // This spelling must match the senders of the event exactly.
            case "MinimapOpenning":
                MinimapOpen();
                break;

            case "MinimapClosing":
                MinimapClosing();
                break;

            case "MinimapOpened":
                minimapUIcontroller.MinimapView.SetActiveMinimapPanel(true);
                minimapUIcontroller.MinimapView.SetKingdomName(_kingdomName);
                minimapUIcontroller.MinimapInterestHandler.SetIsActive(true);
                // Starts the cooldown so the same press or rapid presses cannot close the minimap
                // at once.
                CoolDownToggleMinimap();
                break;

            case "MinimapClosed":
                minimapUIcontroller.MinimapView.SetActiveMinimapPanel(false);
                minimapUIcontroller.MinimapView.SetActivePausePanel(false);
                cameraController.MinimapCameraInactive();
                missionUIview.SetActiveOpenButton(false);
                minimapUIcontroller.MinimapView.SetActiveCloseButton(false);
                missionUIview.HideMission();
                missionUIview.ShowMissionMenu(false);
                missionUIview.SetIsOpen(false);
                minimapUIcontroller.MinimapInterestHandler.SetIsActive(false);
                minimapUIcontroller.MinimapInterestHandler.DesactivateLocations();
                // The cooldown is also started on close, so reopening waits for
                // settings.coolDownToggle.
                CoolDownToggleMinimap();
                // Cleared last, after the cooldown has locked toggling.
                SetMinimapOpened(false);
                break;

            case "ShowCinematic":
            case "StoreOpens":
            case "inventoryOpenning":
                // Blocks toggling while another screen owns the input; the minimap itself is not
                // closed.
                SetMinimapCanvasControllerActive(false);
                break;

            case "CloseCinematic":
            case "StoreCloses":
            case "inventoryClosing":
                SetMinimapCanvasControllerActive(true);
                break;
        }
    }

    /// <summary>
    /// Handles the time counter event based on the type of TimeCounterEvent.
    /// </summary>
    /// <param name="eventType">The type of TimeCounterEvent that occurred.</param>
    public void OnMMEvent(TimeCounterEvent eventType)
    {
        if (eventType.EventSender != _timerCounter) return;
        // Cool Down Ended
        if (eventType.EventType == TimeCounterTypes.TimerEnded)
        {
            OnCoolDownEnded();
        }
    }

    /// <summary>
    /// Handles the UI events.
    /// </summary>
    /// <param name="eventType">The type of UI event.</param>
    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            case UIEventTypes.ElementClicked:
            case UIEventTypes.MissionClicked:
            case UIEventTypes.OpenMissionsPanel:
                minimapUIcontroller.MinimapInterestHandler.DesactivateLocations();
                break;
        }
    }

    /// <summary>
    /// This method is called when a TopDownEngineEvent occurs.
    /// </summary>
    /// <param name="eventType">The TopDownEngineEvent that occurred.</param>
    public void OnMMEvent(TopDownEngineEvent eventType)
    {
        switch (eventType.EventType)
        {
            // On Game Pause
            case TopDownEngineEventTypes.Pause:
                SetMinimapCanvasControllerActive(false);
                break;

            // On Game UnPause
            case TopDownEngineEventTypes.UnPause:
                SetMinimapCanvasControllerActive(true);
                break;
        }
    }

    /// <summary>
    /// A method that is called when the corresponding object is disabled.
    /// </summary>
    private void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
        this.MMEventStopListening<UIEvent>();
        this.MMEventStopListening<TopDownEngineEvent>();
        this.MMEventStopListening<TimeCounterEvent>();

        for (int i = 0; i < minimapLocations.Length; ++i)
        {
            minimapLocations[i].minimapStage.CharacterEnteredStage -= OnCharacterEnteredStage;
        }
        _minimapStageMap = null;
    }

    #endregion Methods
}
