/*
 * Runs the teleport choice flow and saves which points are unlocked. A "TeleportEntered" game
 * event freezes the player and opens the destination canvas. A button press then picks the target,
 * hands the current point to TeleporterHandler and starts a TimerCounter ticked in Update. When
 * that timer ends, the handler makes the jump. A matching fade-out, an exit event, a same-point
 * choice or closing the frame all lead to RestartTeleporter, which clears the state and returns
 * control. SetCurrentTeleport must be called before a button press, or no jump happens.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.PlayerLoop;

public class TeleportManager : MMPersistentBase, MMEventListener<MMGameEvent>, MMEventListener<MMFadeOutEvent>, MMEventListener<TimeCounterEvent>
{
    [Header("Dependencies")]
    [SerializeField] private TeleporterUIController teleporterUIController;
    [SerializeField] private InventoryInputManager inventoryInputManager;
    
    [Header("TeleportParent")]
    [SerializeField] private Transform teleporPointsParent;
    
    [Header("Settings")]
    [SerializeField] private TeleportSettingsSO settings;

    private Character _character;
    private TeleporterHandler _teleportHandler;
    private Teleporter _currentTeleport;
    private Teleporter _targetTeleport;
    private TimerCounter _timerCounter;

    /// <summary>
    /// Keyed by each point's name asset; filled once in Awake and used to turn a pressed button
    /// into a destination.
    /// </summary>
    private Dictionary<TeleportNameSO, TeleporterOnLevelsExtended> _teleportersMap;
    /// <summary>
    /// Set to the settings asset's own list in Awake, so saving and unlocking both read and change
    /// that shared data.
    /// </summary>
    private List<TeleportData> _teleportData;
    private TeleporterOnLevelsExtended[] _teleportPoints;

    private bool _isTeleporting;
    
    private void Awake()
    {
        _teleportHandler = new TeleporterHandler();
        _timerCounter = new TimerCounter();
        _teleportersMap = new Dictionary<TeleportNameSO, TeleporterOnLevelsExtended>();
        _teleportData = new List<TeleportData>();
        teleporterUIController.ButtonPressed += OnButtonPressed;
        teleporterUIController.TeleportFrameClosed += OnTeleporFrameClosed;

        // Points under inactive objects are not found, as inactive children are skipped by
        // default.
        _teleportPoints = teleporPointsParent.GetComponentsInChildren<TeleporterOnLevelsExtended>();
        _teleportData = settings.teleportData;
        
        foreach (Teleporter teleport in _teleportPoints)
        {
            if (teleport != null) 
            {
                teleport.FaderID = settings.fadeID;
            }
        }

        foreach (var teleport in _teleportPoints)
        {
            // Add throws if two points share the same name asset.
            _teleportersMap.Add(teleport.TeleportReference, teleport);
        }
    }

    private void Start()
    {
        teleporterUIController.Initialize(settings.teleportData);
    }

    private void Update()
    {
        // The timer is ticked only between a button press and the end of its count.
        if (_isTeleporting)
        {
            _timerCounter.UpdateTimer();
        }
    }

    private void OnEnable()
    {
        this.MMEventStartListening<MMGameEvent>();
    }

    public void SetCurrentTeleport(Teleporter teleporter) 
    {
        _currentTeleport = teleporter;
    }

    public void SetTargetTeleport(TeleportNameSO teleporterID) 
    {
        // An unknown name leaves the previous target in place.
        if(_teleportersMap.TryGetValue(teleporterID, out TeleporterOnLevelsExtended teleporter))
        {
            _targetTeleport = teleporter;
        }
    }

    public void RestartTeleporter() 
    {
        _currentTeleport = null;
        _targetTeleport = null;

        // Clears the handler's current point and that point's destination, so the next entry
        // starts from nothing.
        _teleportHandler.RestartTeleporter();
        SetActiveCharacter();
        // Fade-out events are heard only from a timer's end until the next reset.
        this.MMEventStopListening<MMFadeOutEvent>();
        CloseTeleportFrame();   
    }

    public void SetActiveTeleport(TeleportNameSO teleporterID) 
    {
        foreach (TeleportData teleport in settings.teleportData)
        {
            if (teleport.teleportName == teleporterID) 
            {
                // Flags the entry inside the settings asset, then refreshes the buttons so the
                // unlocked point appears.
                teleport.isActived = true;
                teleporterUIController.SetTeleportPoints(settings.teleportData);
            }
        }
    }

    private void OnButtonPressed(TeleportNameSO buttonID) 
    {
        SetTargetTeleport(buttonID);
        teleporterUIController.SetActiveTeleportCanvas(false);
        _teleportHandler.SetCurrentTeleport(_currentTeleport);
        // Timer events are heard from here on; those from other senders are dropped in OnMMEvent.
        this.MMEventStartListening<TimeCounterEvent>();
        _isTeleporting = true;
        _timerCounter.StartCounting(1);
    }

    private void OnTimerEnded() 
    {
        _isTeleporting = false;
        this.MMEventStartListening<MMFadeOutEvent>();
        // If the target is the point already in use, the handler calls RestartTeleporter at once
        // instead of jumping; if either point is missing, nothing happens.
        _teleportHandler.SetTeleportTarget(_targetTeleport, RestartTeleporter);
    }
    
    private void OpenTeleportFrame() 
    {
        DesactivateCharacter();
        teleporterUIController.SetActiveTeleportCanvas(true);
    }

    private void CloseTeleportFrame() 
    {
        teleporterUIController.SetActiveTeleportCanvas(false);
    }

    private void OnTeleporFrameClosed() 
    {
        SetActiveCharacter();
        // RestartTeleporter also closes the canvas, so the frame's close button fully resets the
        // flow.
        RestartTeleporter();
    }

    private void GetCharacter() 
    {
        if (_character == null) 
        {
            // Takes the first player from the level manager and keeps it, so later calls skip the
            // lookup.
            _character = LevelManager.Instance.Players[0];
        }
    }

    private void SetActiveCharacter() 
    {
        GetCharacter();
        if (_character != null) 
        {
            _character.UnFreeze();
            _character.LinkedInputManager.InputDetectionActive = true;
        }

        if (inventoryInputManager != null) 
        {
            inventoryInputManager.enabled = true;
        }
    }

    /// <summary>
    /// Freezing, input detection and the inventory input are all switched off together, so nothing
    /// reaches the game while the canvas is open.
    /// </summary>
    private void DesactivateCharacter() 
    {
        GetCharacter();
        if (_character != null) 
        {
            _character.Freeze();
            _character.LinkedInputManager.InputDetectionActive = false;
        }

        if (inventoryInputManager != null) 
        {
            inventoryInputManager.enabled = false;
        }
    }
    public void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName) 
        {
            case "TeleportEntered":
                OpenTeleportFrame();
                break;
            case "TeleportExited":
                RestartTeleporter();
                break;
        }
    }
    public void OnMMEvent(MMFadeOutEvent eventType)
    {
        // Only the fade set on every teleport point in Awake ends the jump.
        if (eventType.ID == settings.fadeID) 
        {
            RestartTeleporter();
        }
    }
    private void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
        this.MMEventStopListening<TimeCounterEvent>();
        this.MMEventStopListening<MMFadeOutEvent>();
    }
    public void OnMMEvent(TimeCounterEvent eventType)
    {
        // Other timers raise the same event type, so only this manager's own counter counts.
        if (eventType.EventSender != _timerCounter) return;
        if (eventType.EventType == TimeCounterTypes.TimerEnded) 
        {
            OnTimerEnded();
        }
    }

    public override string OnSave()
    {
        SaveTeleportData saveTeleportData = new SaveTeleportData();
        saveTeleportData.saveTeleportData = new SerializableList<TeleportDataSave>();

        for (int i = 0; i < _teleportData.Count; i++)
        {
            TeleportDataSave data = new TeleportDataSave();
            // Each entry is stored by its asset's name string, with its ID and unlocked flag, in
            // list order, then written with JsonUtility.
            data.teleportName = _teleportData[i].teleportName.teleportName;
            data.teleportID = _teleportData[i].teleportID;
            data.isActived = _teleportData[i].isActived;
            saveTeleportData.saveTeleportData.AddSingleDataToList(data);
        }

        return JsonUtility.ToJson(saveTeleportData);
    }

    public override void OnLoad(string data)
    {
        if (data == null)
        {
            return;
        }

        SaveTeleportData saveTeleportData = JsonUtility.FromJson<SaveTeleportData>(data);

        foreach (TeleportDataSave teleportSave in saveTeleportData.saveTeleportData.GetList())
        {
            // Matched by name string; a saved name with no match falls back to the first entry,
            // which then receives the saved values.
            TeleportData teleportData = settings.GetTeleportData(teleportSave.teleportName);
            teleportData.teleportID = teleportSave.teleportID;
            teleportData.isActived = teleportSave.isActived;
        }
    }
}
