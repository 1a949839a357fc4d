/*
 * Saves and restores which train stations are active, reacting to game events named Save and Load
 * while persistent is set. Saving marks the current station active in the settings asset, copies
 * every station into plain records and writes them through MMSaveLoadManager. Loading reads those
 * records back and rebuilds the settings list, matching each saved name to its name asset.
 * SetCurrentTeleport should be called before a save so the intended station is marked.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class TrainManager : MonoBehaviour, MMEventListener<MMGameEvent>
{
    [SerializeField]
    protected TeleportSettingsSO settings;
    [SerializeField]
    protected bool persistent;
    
    private SerializableList<TeleportTrainData> teleportDataToSave;
    protected SaveFileAndFolderGetter _saveFileAndFolderGetter;

    public static string _resourceItemPath = "Items/";
    public static string _saveFolderName = "InventoryEngine/";
    public static string _saveFileExtension = ".inventory";

    /// <summary>
    /// This stays 0 until SetCurrentTeleport is called, so an earlier save marks the station whose
    /// ID is 0, if there is one.
    /// </summary>
    private int currentTeleportID;

    private void Awake()
    {
        if (teleportDataToSave == null)
        {
            teleportDataToSave = new SerializableList<TeleportTrainData>();
        }

        // The getter is given this GameObject's name, and both save and load ask it for the file
        // name and folder.
        _saveFileAndFolderGetter = new SaveFileAndFolderGetter(this.gameObject.name);
    }

    public void SetCurrentTeleport(int teleporteID)
    {
        currentTeleportID = teleporteID;
    }

    public void SaveTrainStation()
    {
        // Find returns null when no station has this ID; the save then goes ahead without marking
        // any station.
        TeleportData teleportData = settings.teleportData.Find(td => td.teleportID == currentTeleportID);

        if (teleportData != null)
        {
            teleportData.isActived = true;
        }

        // Cleared first, so each save writes the station list once.
        teleportDataToSave.GetList().Clear();
        foreach (var teleport in settings.teleportData)
        {
            TeleportTrainData teleportTrainData = new TeleportTrainData();
            teleportTrainData.teleportID = teleport.teleportID;
            // The name asset's string is stored; the load step looks the asset up by it.
            teleportTrainData.teleportName = teleport.teleportName.teleportName;
            teleportTrainData.isActived = teleport.isActived;
            teleportDataToSave.AddToList(teleportTrainData);
        }

        string saveFileName = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string saveFolderName = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        MMSaveLoadManager.Save(teleportDataToSave, saveFileName, saveFolderName);
    }

    public void LoadTrainStation()
    {
        string saveFileName = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string saveFolderName = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        SerializableList<TeleportTrainData> savedStations = (SerializableList<TeleportTrainData>) MMSaveLoadManager.Load(typeof(SerializableList<TeleportTrainData>),
            saveFileName,
            saveFolderName);

        // On a null result the settings are left unchanged.
        if (savedStations != null)
        {
            ExtractSerializedData(savedStations);
        }
    }
    
    protected virtual void ExtractSerializedData(SerializableList<TeleportTrainData> serializedData)
    {
        if (serializedData == null)
        {
            return;
        }

        List<TeleportTrainData> serializableDataList = new List<TeleportTrainData>();

        foreach (TeleportTrainData _item in serializedData.GetList())
        {
            serializableDataList.Add(_item);
        }

        // An empty saved list also leaves the settings untouched, because the rebuild only runs
        // when at least one record exists.
        if (serializableDataList.Count > 0)
        {
            // The name assets are looked up before the list is cleared.
            List<TeleportNameSO> names = serializableDataList.ConvertAll(t => settings.GetTeleportData(t.teleportName).teleportName);
            // Clearing drops any station that is in the settings but not in the save, and the list
            // takes on the saved order.
            settings.teleportData.Clear();
            foreach (var teleportTrainData in serializableDataList)
            {
                TeleportData teleportData = new TeleportData();
                teleportData.isActived = teleportTrainData.isActived;
                // The list grows by one per record, so its current count is this record's index
                // into names; for the third record, the count is 2.
                teleportData.teleportName = names[settings.teleportData.Count];
                teleportData.teleportID = teleportTrainData.teleportID;
                settings.teleportData.Add(teleportData);   
            }
        }
    }

    public void OnMMEvent(MMGameEvent eventType)
    {
        // Events with other names, and any event while persistent is off, are ignored.
        if (eventType.EventName == "Save" && persistent)
        {
            SaveTrainStation();
        }

        if (eventType.EventName == "Load" && persistent)
        {
            LoadTrainStation();
        }
    }

    protected virtual void OnEnable()
    {
        // Listening happens only while the component is enabled, so a disabled manager neither
        // saves nor loads on these events.
        this.MMEventStartListening<MMGameEvent>();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
    }
}
