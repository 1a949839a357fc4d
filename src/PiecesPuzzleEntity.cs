/*
 * Holds the data and side effects of a board puzzle that the puzzle state machine calls into. It
 * cycles through a list of settings assets, freezes or frees the first player, shows the puzzle
 * canvas through the UI controller and times how long the canvas is open. On success it reports
 * the win and play time to a remote API. CheckPuzzleSuccess later grants the configured item,
 * raises a quest event and toggles teleporter and boss objects. The success and boss-defeated
 * flags are saved and restored as JSON, and restoring them applies the object toggles again.
 */
using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PiecesPuzzleEntity : MMPersistentBase
{
    [Header("Settings")]
    [SerializeField] private PiecesPuzzleSettingsSO[] settings;

    [Header("Feedback Sound")]
    [SerializeField] private MMF_Player succesFeedbackSound;

    [Header("Dependencies")]
    [SerializeField] private Transform[] teleporterActivable;
    [SerializeField] private Transform[] bossElements;
    [SerializeField] private PiecesPuzzleUIController uiController;

    public Transform BoardParent { get { return uiController.BoardParent; } }
    public PiecesPuzzleSettingsSO Settings { get { return GetSettings(); } }
    public List<BoardPieceHandler> BoardPiecesCreated { get { return _boardPiecesCreated; } }

    private List<BoardPieceHandler> _boardPiecesCreated;
    private Character _character;
    private ButtonActivated _buttonActivator;
    private int _settingsSelectionCount;
    private bool _puzzleSuccess;
    private bool _bossDefeated;
    private float _startTime;
    private bool _isTimerRunning;

    private void Start()
    {
        _boardPiecesCreated = new List<BoardPieceHandler>();
    }

    /// <summary>
    /// Indexes settings by the rotating counter; an empty array throws here.
    /// </summary>
    public PiecesPuzzleSettingsSO GetSettings()
    {
        return settings[_settingsSelectionCount];
    }

    public void AddToSelectionBoard()
    {
        // Moves to the next settings entry and wraps: with three entries the index goes 0, 1, 2,
        // 0.
        _settingsSelectionCount++;

        if (MaxSettingsReached())
        {
            _settingsSelectionCount = 0;
        }
    }

    private bool MaxSettingsReached()
    {
        return _settingsSelectionCount >= settings.Length;
    }

    public void SetActiveCharacter(bool isActive)
    {
        if (_character == null)
        {
            // Cached from the first player on the first call. CheckPuzzleSuccess reads this field,
            // so this method must have run before it.
            _character = LevelManager.Instance.Players[0];
        }

        if(isActive)
        {
            _character.UnFreeze();
            // The game events PuzzleEnded and PuzzleStarted let other listeners react to the
            // character being freed or frozen.
            MMGameEvent.Trigger("PuzzleEnded");
        }
        else
        {
            _character.Freeze();
            MMGameEvent.Trigger("PuzzleStarted");
        }
    }

    public void SetActiveInventoryInput(bool isActive)
    {
        uiController.SetActiveInventoryInputManager(isActive);
    }

    public void AddToBoardPieces(BoardPieceHandler piece)
    {
        // Created here if Start has not run yet.
        if(_boardPiecesCreated == null)
        {
            _boardPiecesCreated = new List<BoardPieceHandler>();
        }

        _boardPiecesCreated.Add(piece);
    }

    public void SetBoardPiecesActivate(bool isActive)
    {
        foreach(BoardPieceHandler piece in _boardPiecesCreated)
        {
            piece.SetPieceActive(isActive);
        }
    }

    public void RestartBoard()
    {
        // Destroy takes effect at the end of the frame, so the children still exist during this
        // loop; the list is cleared right after either way.
        foreach (Transform child in uiController.BoardParent)
        {
            Destroy(child.gameObject);
        }

        _boardPiecesCreated.Clear();
    }

    public void SetActivePuzzleCanvas(bool isActive)
    {
        uiController.SetActivePuzzleCanvas(isActive);
        // Showing the canvas restarts the timer that ReportPuzzleCompletion reads; hiding it stops
        // the timer without reporting.
        if (isActive)
        {
            // Call this method when the puzzlo appears
            _startTime = Time.time; // Start the timer
            _isTimerRunning = true;
        }
        else
        {
            _isTimerRunning = false;
        }
    }

    public void SetBackgroundImage()
    {
        uiController.SetBackgroundImage(Settings.boardPieceSettings.backgroundSprite);
        uiController.SetInitialConnectionImage(Settings.boardPieceSettings.initialConnectionSprite);
        uiController.SetFinalConnectionImage(Settings.boardPieceSettings.finalConnectionSprite);
    }

    public void SetActiveButtonZone(bool isActive)
    {
        if(_buttonActivator == null)
        {
            // Searched among children until found; with none, the call does nothing.
            _buttonActivator = GetComponentInChildren<ButtonActivated>();
        }

        if (_buttonActivator != null)
        {
            _buttonActivator.Activable = isActive;
        }
    }

    public void SetActiveCloseButton(bool isActive)
    {
        uiController.SetActiveCloseButton(isActive);

        // Hiding the close button also stops the timer, so a completion reported after this sends
        // no time data.
        if(!isActive)
        {
            _isTimerRunning = false;
        }
    }

    public void SetIsSucces(bool isSuccess)
    {
        // Only true triggers the reports and the sound; false just clears the flag.
        _puzzleSuccess = isSuccess;
        if(isSuccess)
        {
            ReportPuzzleAction("Riddles", "Win");
            ReportPuzzleCompletion();
            succesFeedbackSound.PlayFeedbacks();
        }
    }

    public void SetBossDefeated(bool isBossDefeated)
    {
        _bossDefeated = isBossDefeated;
    }

    public void CheckPuzzleSuccess()
    {
        if(_puzzleSuccess)
        {
            // Item, quantity and quest come from whichever settings entry the counter currently
            // selects.
            string inventoryName = Settings.itemGiven.TargetInventoryName;
            string playerId = _character.PlayerID;

            Inventory inventory = Inventory.FindInventory(inventoryName, playerId);
            // The pick event carries the item and quantity to the item's target inventory for this
            // player.
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, inventoryName, Settings.itemGiven, Settings.itemGivenQuantity, 0, playerId, ItemSourceType.Items);
            QuestEvent.Trigger(QuestState.ReturnToNPC, Settings.questName);
            ActivateTeleport(Settings.activeFinalPuzzleObject);
            ActivateBossElement(Settings.activeBossElement);
        }
    }

    private void PiecesPuzzleLoaded()
    {
        // Applies the saved outcome again on load; loading does not grant the item again.
        if (_puzzleSuccess)
        {
            ActivateTeleport(Settings.activeFinalPuzzleObject);
        }

        if(_bossDefeated)
        {
            ActivateBossElement(Settings.activeBossElement);
        }
    }

    private void ActivateTeleport(bool isActive)
    {
        foreach (Transform tp in teleporterActivable)
        {
            if (tp != null)
            {
                tp.gameObject.SetActive(isActive);
            }
        }
    }

    private void ActivateBossElement(bool isActive)
    {
        foreach (Transform boss in  bossElements)
        {
            if(boss != null)
            {
                boss.gameObject.SetActive(isActive);
            }
        }
    }

    public void SetProgressBar(float progressValue)
    {
        uiController.SetProgressBar(progressValue);
    }

    public void SetProgressText(string text)
    {
        uiController.SetProgressText(text);
    }

    public void InitializePercentageBar(float puzzleTime)
    {

    }

    private void ReportPuzzleAction(string type, string action)
    {

        // Builds the action record posted to the actions endpoint, tagged with scene, save id and
        // app version.
        ActionData actionData = new ActionData()
        {
            type = type,
            action = action,
            scene = SceneManager.GetActiveScene().name,
            save_id = GameDataSaveLoaderController.SaveId,
            sourceId = Application.version
        };
        string actionPayload = JsonUtility.ToJson(actionData);


        ApiManager.Instance.PostRequest(
            endpoint: "actions",
            jsonData: actionPayload,
            callback: null,
            isEpCandidate: true
        );
    }

    private void ReportPuzzleCompletion()
    {
        if (_isTimerRunning)
        {
            // Elapsed seconds since the canvas opened; init is set that far back from now. For
            // example, 90 seconds elapsed gives minutes 1.5.
            float elapsedTime = Time.time - _startTime;

            TimeData timeData = new TimeData()
            {
                type = "Riddles",
                init = DateTime.Now.AddSeconds(-elapsedTime).ToString("o"),
                end = DateTime.Now.ToString("o"),
                minutes = elapsedTime / 60,
                scene = SceneManager.GetActiveScene().name,
                save_id = GameDataSaveLoaderController.SaveId,
                sourceId = Application.version
            };

            string timePayload = JsonUtility.ToJson(timeData);

            ApiManager.Instance.PostRequest(
                endpoint: "time",
                jsonData: timePayload,
                callback: null,
                isEpCandidate: true
            );

            // Cleared so that one canvas session reports at most one time record.
            _isTimerRunning = false;
        }
    }

    public override string OnSave()
    {
        PiecesPuzzleData data = new PiecesPuzzleData()
        {
            isSuccess = this._puzzleSuccess,
            isDefeated = this._bossDefeated
        };

        return JsonUtility.ToJson(data);
    }

    public override void OnLoad(string data)
    {
        // A null save string keeps the current flags and skips applying the toggles.
        if (data == null)
            return;

        PiecesPuzzleData puzzleData = JsonUtility.FromJson<PiecesPuzzleData>(data);
        _puzzleSuccess = puzzleData.isSuccess;
        _bossDefeated = puzzleData.isDefeated;

        PiecesPuzzleLoaded();
    }
}
