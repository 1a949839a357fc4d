/*
 * Drives the main menu once game data is available. It wires the view's load, new game, level
 * select and credits events, and enables the load button only when stored data holds a save id.
 * OnEnable runs setup at once if GameDataSaveLoaderController already reports loaded data;
 * otherwise it waits for that class's OnLoadGame event, and OnDestroy removes the subscription.
 * Loading resumes the saved scene, while a new game wipes saves, persistence and ScriptableObject
 * state first. Both paths load through the additive scene loader with a loading screen.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class MainMenuController : ControllerBase
{
    private string _saveDialogueSystemFolder = "DialogueSystem";
    private const string _saveInventoryFolder = "InventoryEngine";
    private const string saveId = "saveId";
    [SerializeField] private MainMenuView mainMenuView;
    [SerializeField] private CreditsView creditsView;
    [SerializeField] private DialogueSystemSaver dialogueSystemSaver;
    [SerializeField] private GoToLevelEntryPoint goToLevel;
    [SerializeField] private SaveSlotSelector saveSlotSelector;
    
    [Header("SO")]
    [SerializeField] private TeleportSettingsSO[] teleportSettingsSO;
    [SerializeField] private IntroVideosDataSO videoData;

    public int saveSlot = 0;
    private string _persistenceFolder;
    private string _inventoryFolder;
    private string _dialogueSystemFolder;
    
    public override void OnEnable()
    {
        // Resolves full save paths for the per-user persistence, inventory and dialogue folders
        // from the current user folder name.
        _persistenceFolder = MMSaveLoadManager.DetermineSavePath(MMPersistenceManager.Instance.GetUserFolderName());
        _inventoryFolder = MMSaveLoadManager.DetermineSavePath(_saveInventoryFolder + "/" + MMPersistenceManager.Instance.GetUserFolderName());
        _dialogueSystemFolder = MMSaveLoadManager.DetermineSavePath(_saveDialogueSystemFolder + "/" + MMPersistenceManager.Instance.GetUserFolderName());
        if (GameDataSaveLoaderController.IsGameLoaded)
        {
            OnLoadGame();
            return;
        }

        GameDataSaveLoaderController.OnLoadGame += OnLoadGame;
    }

    private void OnDestroy()
    {
        GameDataSaveLoaderController.OnLoadGame -= OnLoadGame;
    }

    private void OnLoadGame()
    {
        mainMenuView.Initialize();
        // The key joins "GameData" with the logged-in user's email, so each account keeps separate
        // data. A missing or empty string falls back to a default LoadGameData.
        string jsonGameData = PlayerPrefs.GetString("GameData" + ManagerLogin.UserEmail);
        LoadGameData gameData = !string.IsNullOrEmpty(jsonGameData) ? JsonUtility.FromJson<LoadGameData>(jsonGameData) : new LoadGameData();
        mainMenuView.SetActiveLoadButton(!string.IsNullOrEmpty(gameData.save_id));
        creditsView.Initialize();
        // OnDisable removes these four handlers again.
        mainMenuView.OnLoadData += LoadData;
        mainMenuView.OnNewGame += SetNewGame;
        mainMenuView.OnSelectLevel += SetLevel;
        mainMenuView.OnOpenCredits += SetCredits;
    }

    private void ResetSOData()
    {
        // ScriptableObject state outlives scene loads, so every teleport entry in every settings
        // asset is turned off by hand for a fresh game.
        for (int x = 0; x < teleportSettingsSO.Length; x++)
        {
            for (int z = 0; z < teleportSettingsSO[x].teleportData.Count; z++)
            {
                teleportSettingsSO[x].teleportData[z].isActived = false;
            }
        }
        
        videoData.RestartVideoData();
        saveSlotSelector.SetSaveGame(false);
    }

    private void SetLevel(string sceneName)
    {
        goToLevel.LevelName = sceneName;
    }
    
    public void LoadData()
    {
        string scene = GameDataSaveLoaderController.currentLoadedData.scene;

        // An empty scene name or the main menu scene falls back to the first level, so a load
        // never lands back on the menu.
        if (string.IsNullOrEmpty(scene) || scene == "GarsaTo_Dev_MainMenu")
        {
            scene = "GarsaTo_Dev_Level1";
        }
        
        MMAdditiveSceneLoadingManager.LoadScene(scene, "MMAdditiveLoadingScreen", ThreadPriority.High);
        // Unsubscribes so that later load events from the view no longer start a scene load here.
        mainMenuView.OnLoadData -= LoadData;
    }
    
    
    public void SetNewGame()
    {
        // A new save id is issued before the old data is wiped.
        SetSaveId();

        // These are relative folder names, as DeleteSaveFolder takes them, unlike the full paths
        // built in OnEnable.
        string persistenceFolder = MMPersistenceManager.Instance.GetUserFolderName();
        string dialogueSystemFolder = _saveDialogueSystemFolder + "/" + MMPersistenceManager.Instance.GetUserFolderName();
        string inventoryFolder = _saveInventoryFolder + "/" + MMPersistenceManager.Instance.GetUserFolderName();
        
        // Clears the stored game data, the local player data, the save slot, dialogue state, persistence
        // and the three save folders so nothing from the previous run survives.
        PlayerPrefs.DeleteKey("GameData" + ManagerLogin.UserEmail);
        PlayerPrefs.DeleteKey(GallaTix.GarsaTo.Handlers.LocalStorageHandler.DATA_KEY);
        saveSlotSelector.SetSlot(saveSlot);
        PixelCrushers.SaveSystem.DeleteSavedGameInSlot(saveSlot);
        dialogueSystemSaver.OnRestartGame();
        PersistentDataManager.Reset();
        MMPersistenceManager.Instance.ResetPersistence();
        MMSaveLoadManager.DeleteSaveFolder(inventoryFolder); 
        MMSaveLoadManager.DeleteSaveFolder(dialogueSystemFolder);
        MMSaveLoadManager.DeleteSaveFolder(persistenceFolder); 
        mainMenuView.OnNewGame -= SetNewGame;
        // Besides the teleport flags, this resets the intro video data and marks the save slot as
        // not saved.
        ResetSOData();
        // A new game always starts in the first level, whatever level was selected.
        MMAdditiveSceneLoadingManager.LoadScene("GarsaTo_Dev_Level1", "MMAdditiveLoadingScreen", ThreadPriority.High);
    }
    
    /// <summary>
    /// A null or empty customId gets a fresh GUID string; any other value is used unchanged. The
    /// result is stored both in the static SaveId and in PlayerPrefs under the key "saveId".
    /// </summary>
    public static void SetSaveId(string customId = "")
    {
        string newGuid = "";
        if (string.IsNullOrEmpty(customId))
        {
           newGuid = System.Guid.NewGuid().ToString();
        }
        else
        {
            newGuid = customId;
        }
        GameDataSaveLoaderController.SaveId = newGuid;
        PlayerPrefs.SetString(saveId, newGuid);
    }
    
    private void SetCredits()
    {
        creditsView.StartAnimation();
    }

    public override void OnDisable()
    {
        // Unhooks the same handlers OnLoadGame added, so a later enable does not double them.
        mainMenuView.Disable();
        mainMenuView.OnLoadData -= LoadData;
        mainMenuView.OnNewGame -= SetNewGame;
        mainMenuView.OnSelectLevel -= SetLevel;
        mainMenuView.OnOpenCredits -= SetCredits;
    }
}
