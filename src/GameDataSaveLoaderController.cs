/*
 * After a login, this fetches the cloud save with a GET, parses the local copy kept in PlayerPrefs
 * under the user's email, keeps whichever one CanUseCloudData picks, writes it back locally,
 * resolves the gender and raises OnLoadGame. Saving runs the other way: invoking SaveGameInCloud
 * reads the local copy and POSTs it, stamped with the current time. Results are shared through
 * static members (currentLoadedData, SaveId, IsSaving and IsGameLoaded), so other classes read
 * them there rather than from return values. Awake must run before login succeeds, since its
 * subscription is what starts the load.
 */
using System;
using System.Collections.Generic;
using Proyecto26;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class PostGameSaveDataCloud
{
    public string scene;
    public string save_id;
    public string device;
    public GameDataSaver game_save;
    public string sourceId;

    public PostGameSaveDataCloud(GameDataSaver gameData)
    {
        scene = SceneManager.GetActiveScene().name;
        save_id = GameDataSaveLoaderController.SaveId;
        device = Application.platform.ToString();
        game_save = gameData;
        // Overwrites the dateTime of the passed GameDataSaver itself with the current local time
        // in round-trip format, so the caller's object changes too; GetParsedDate later reads this
        // string back.
        game_save.dateTime = DateTime.Now.ToString("o"); 
        sourceId = Application.version;
    }
}

[Serializable]
public class GameDataSaver
{
    public string email;
    public string dateTime;
    
    /// <summary>
    /// Empty or whitespace text maps to DateTime.MinValue, so a missing date loses any comparison;
    /// other text goes to DateTime.Parse, which throws on text it cannot read.
    /// </summary>
    public DateTime GetParsedDate()
    {
        if (string.IsNullOrWhiteSpace(dateTime))
            return DateTime.MinValue;

        return DateTime.Parse(dateTime);
    }
    
    public List<string> keys = new List<string>();
    public List<string> jsonValues = new List<string>();
    /// <summary>
    /// SetGender treats 3 as no stored gender and falls back to other sources.
    /// </summary>
    public int genderId = 3;
}

[System.Serializable]
public class LoadWrapper
{
    /// <summary>
    /// The GET response nests the save object under this field.
    /// </summary>
    public LoadGameData save;
}
[Serializable]
public class LoadGameData
{
    public string created_at;
    public string updated_at;
    public bool send_zoho;
    public string id;
    public string scene;
    public string save_id;
    public string device;
    /// <summary>
    /// Starts non-null, so a LoadGameData built with new always has a game_save to write into.
    /// </summary>
    public GameDataSaver game_save = new GameDataSaver();
    
    /// <summary>
    /// Compares by updated_at, while CanUseCloudData only checks created_at to decide that the
    /// cloud save exists; an empty updated_at therefore yields MinValue.
    /// </summary>
    public DateTime GetParsedDate()
    {
        if (string.IsNullOrWhiteSpace(updated_at))
            return DateTime.MinValue;

        return DateTime.Parse(updated_at);
    }
}


public class GameDataSaveLoaderController : MonoBehaviour
{
    private const string GameDataSaverKey = "GameData";
    private const string saveEndpoint = "/save";
    private static string saveId;
    public static LoadGameData currentLoadedData = new LoadGameData();
    public EnviromentSO enviroment;
    
    [Header("Gender")]
    [SerializeField] private CharacterGenderSelectedSO genderSettings;
    [SerializeField] protected SelectGenderUISettingsSO genderUISettings;
    [SerializeField] protected GenderNameSO maleReference;
    [SerializeField] protected GenderNameSO femaleReference;

    /// <summary>
    /// Invoking this runs OnSetDataToCloud on every instance that subscribed in Awake.
    /// </summary>
    public static Action SaveGameInCloud;
    public static Action<bool> OnGameSavedInCloud;
    public static Action OnLoadGame;

    /// <summary>
    /// This class only clears IsSaving, once the POST settles either way.
    /// </summary>
    public static bool IsSaving  { get; set; }
    public static bool IsGameLoaded { get; private set; }

    public static string SaveId
    {
        get => saveId;
        set => saveId = value;
    }

    private void Awake()
    {
        ManagerLogin.OnLoginSuccess += OnLoginSuccess;
        SaveGameInCloud += OnSetDataToCloud;
    }
    
    /// <summary>
    /// Unsubscribes itself so that only the first login success on this instance triggers a load;
    /// IsGameLoaded stays false until SaveDataInPrefs finishes.
    /// </summary>
    private void OnLoginSuccess()
    {
        IsGameLoaded = false;
        ManagerLogin.OnLoginSuccess -= OnLoginSuccess;
        GetDataFromDataBase();
    }
    
    /// <summary>
    /// Reads bearerToken from ApiManager at call time; on a request error the Catch passes null, so
    /// the local copy alone decides what loads.
    /// </summary>
    public void GetDataFromDataBase()
    {
        string url = enviroment.CurrentServerUrl + saveEndpoint;
        
        var requestHelper = new RequestHelper
        {
            Uri = url,
            Method = "GET",
            Headers = new Dictionary<string, string>()
            {
                {"Authorization", "Bearer " + ApiManager.Instance.bearerToken}
            }
        };

        RestClient.Request(requestHelper)
            .Then(response =>
            {
                CheckForLoadingJson(response.Text);
            })
            .Catch(err =>
            {
                Debug.LogError($"Error Getting game data: " + err.Message);
                CheckForLoadingJson(null);
            });
    }
    
    private void CheckForLoadingJson(string json)
    {
        string gameDataLocal = GetLocalPlayerData();
        // No local entry yields a fresh LoadGameData whose game_save has no dateTime, which counts
        // as no local data.
        LoadGameData loadGameDataStorage = !string.IsNullOrEmpty(gameDataLocal) ? 
            JsonUtility.FromJson<LoadGameData>(gameDataLocal) : new LoadGameData();
        
        
        
       
        Debug.Log($"<color=green>Local Data:" + gameDataLocal+"</color>");
        // A null or empty body yields a wrapper with a null save, which counts as no cloud data.
        LoadWrapper loadGameCloudData = !string.IsNullOrEmpty(json) ? JsonUtility.FromJson<LoadWrapper>(json) : new LoadWrapper();

        if (CanUseCloudData(loadGameDataStorage,loadGameCloudData))
        {
            Debug.Log("Cloud is ready to use");
            MainMenuController.SetSaveId(loadGameCloudData.save.save_id);
            SaveDataInPrefs(loadGameCloudData.save);
        }
        else
        {
            // The local copy is written back even when it was empty, so SaveDataInPrefs still sets
            // IsGameLoaded and raises OnLoadGame.
            SaveDataInPrefs(loadGameDataStorage);
            if (!String.IsNullOrEmpty(loadGameDataStorage.save_id))
            {
                MainMenuController.SetSaveId(loadGameDataStorage.save_id);
            }
            // Reads SaveId after the local branch; when it is still empty, an empty string goes to
            // MainMenuController.SetSaveId.
            if (String.IsNullOrEmpty(SaveId))
            {
                MainMenuController.SetSaveId("");
            }

            Debug.Log($"storage " + loadGameDataStorage.created_at);
        }
        Debug.Log($"Cloud id is "+SaveId);
    }


    private static string GetLocalPlayerData()
    {
        // The key is GameDataSaverKey plus the email, giving each account its own slot; an absent
        // key returns an empty string.
        return PlayerPrefs.GetString(GameDataSaverKey + ManagerLogin.UserEmail, "");
    }

    /// <summary>
    /// Returns true to use the cloud save. If neither copy is present, or only the local one is,
    /// the result is false; if only the cloud one is, it is true. If both are present, the dates
    /// decide, and a tie goes to the cloud. Example: both are present and the cloud updated_at is
    /// empty, so the cloud parses to MinValue, the local date is later, and the result is false.
    /// </summary>
    private static bool CanUseCloudData(LoadGameData dataFromStorage, LoadWrapper dataFromCloud)
    {
        var isDataCloudAvailable = dataFromCloud != null && dataFromCloud.save != null &&
                                  !string.IsNullOrEmpty(dataFromCloud.save.created_at);
        var isStorageDataAvailable = dataFromStorage != null && dataFromStorage.game_save != null &&
                                     !string.IsNullOrEmpty(dataFromStorage.game_save.dateTime); 
        
        Debug.Log($"<color=yellow>!isDataCloudAvailable && !isStorageDataAvailable:{!isDataCloudAvailable && !isStorageDataAvailable}</color>");
        if(!isDataCloudAvailable && !isStorageDataAvailable)
            return false;
        Debug.Log($"<color=yellow>If only cloud data is available:{isDataCloudAvailable && !isStorageDataAvailable}</color>");
        if(isDataCloudAvailable && !isStorageDataAvailable)
            return true;
        Debug.Log($"<color=yellow>If only storage data is available:{isStorageDataAvailable && !isDataCloudAvailable}</color>");
        if(isStorageDataAvailable && !isDataCloudAvailable)
            return false;

        var localDateTime = dataFromStorage.game_save.GetParsedDate();
        var cloudDateTime = dataFromCloud.save.GetParsedDate();
        Debug.Log($"<color=orange>localDateTime:{localDateTime} and CloudTime:{cloudDateTime}</color>");
        return localDateTime <= cloudDateTime;
    }

    /// <summary>
    /// SetGender runs before serializing so the stored JSON carries the resolved genderId; then the
    /// data becomes currentLoadedData and OnLoadGame fires.
    /// </summary>
    private void SaveDataInPrefs(LoadGameData data)
    {
        SetGender(data);
        var jsonData = JsonUtility.ToJson(data);
        PlayerPrefs.SetString( GameDataSaverKey + ManagerLogin.UserEmail, jsonData);
        currentLoadedData = data;
        Debug.Log("Data Saved: " + jsonData);
        IsGameLoaded = true;
        OnLoadGame?.Invoke();
    }

    /// <summary>
    /// Sources are tried in this order: a saved genderId other than 3, then the UI selection, then
    /// the LastGender preference, then 0. Example: genderId is 3, there is no UI selection and no
    /// LastGender key, so 0 is applied and an error is logged.
    /// </summary>
    private void SetGender(LoadGameData data)
    {
        if (data.game_save == null || data.game_save.genderId == 3) 
        {
            if (SelectionGenderUIController.genderId.HasValue)
                SetGenderGlobal(data, SelectionGenderUIController.genderId.Value);
            else
            {
                int genderLoad = 0;
                if (PlayerPrefs.HasKey("LastGender"))
                {
                    genderLoad = PlayerPrefs.GetInt("LastGender", 0);
                }
                else
                {
                    Debug.LogError("No gender ID founded  a male character will be displayed");
                }
                
                SetGenderGlobal(data, genderLoad);
            }
        }
        else
        {
            SetGenderGlobal(data, data.game_save.genderId);
        }
    }

    private void SetGenderGlobal(LoadGameData data, int genderId)
    {
        PlayerPrefs.SetInt("LastGender", genderId);
        // Zero picks maleReference; any other value picks femaleReference.
        genderUISettings.GetGenderData(genderId == 0 ? maleReference : femaleReference);
        genderSettings.genderSelection = genderId;
        genderSettings.genderSelected = true;
        genderSettings.SaveData();
        
        SelectionGenderUIController.genderId = genderId;
        
        // game_save can be null here when SetGender took its fallback path because game_save was
        // null.
        if(data.game_save != null)
            data.game_save.genderId = genderId;
    }

    /// <summary>
    /// Sends the PlayerPrefs copy, not currentLoadedData; the time stamped by PostGameSaveDataCloud
    /// reaches currentLoadedData only on success, and the local prefs entry keeps its earlier
    /// dateTime.
    /// </summary>
    private void OnSetDataToCloud()
    {
        string gameDataLocal = GetLocalPlayerData();
        LoadGameData loadGameDataStorage = !string.IsNullOrEmpty(gameDataLocal) ? 
            JsonUtility.FromJson<LoadGameData>(gameDataLocal) : new LoadGameData();

        if (SelectionGenderUIController.genderId.HasValue)
        {
            // With no local entry, the fresh LoadGameData still supplies a non-null game_save to
            // set.
            loadGameDataStorage.game_save.genderId = SelectionGenderUIController.genderId.Value;
        }
        
        PostGameSaveDataCloud postGameData=  new (loadGameDataStorage.game_save);
        
        var requestHelper = new RequestHelper
        {
            Uri = enviroment.CurrentServerUrl+saveEndpoint,
            Method = "POST",
            Headers = new Dictionary<string, string>
            {
                { "Content-Type", "application/json"},
                {"Authorization", "Bearer " + ApiManager.Instance.bearerToken}
            },
            Body = postGameData
        };

        RestClient.Request(requestHelper)
            .Then(response =>
            {
                Debug.Log("Data:" +response.Text+" has been saved in cloud!");
                // Only game_save is replaced; the other fields of currentLoadedData keep what the
                // last load set.
                currentLoadedData.game_save = postGameData.game_save;

                StorageIconsController.SetStorageIcons?.Invoke(StorageIcons.CloudIcon);
                IsSaving = false;
                OnGameSavedInCloud?.Invoke(true);
            })
            .Catch(err =>
            {
                Debug.LogError($"Error saving game data: " + err.Message);
                IsSaving = false;
                OnGameSavedInCloud?.Invoke(false);
            });
    }
    
}
