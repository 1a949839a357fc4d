/*
 * Test tools for clearing saved data, run from two inspector buttons. One removes a single
 * PlayerPrefs key built from "GameData" and the user email field. The other wipes all PlayerPrefs,
 * resets the dialogue and persistence data, and deletes the current user's inventory, dialogue and
 * own save folders.
 */
using InEditorCustom.Interaction;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class TestButtons : MonoBehaviour
{
    [SerializeField]private string userEmail = "tester@game.example";
    private string _saveDialogueSystemFolder = "DialogueSystem";

    private const string _saveInventoryFolder = "InventoryEngine";
    private const string _uuidKey = "GameUUID";

    /// <summary>
    /// The attribute refers to the method below by its name string, so the two must be renamed
    /// together.
    /// </summary>
    [InspectorButton("PressForDeleteUserPlayerPrefs")]
    [SerializeField] private string pressForDeleteCurrentPrefs;

    [InspectorButton("PressForDeleteUsersPrefs")]
    [SerializeField] private string pressForDeleteAllPrefsPrefs;

    private void PressForDeleteUserPlayerPrefs()
    {
        PlayerPrefs.DeleteKey("GameData" + userEmail);
        Debug.Log("Prefs deleted");
    }

    private void PressForDeleteUsersPrefs()
    {
        // Clears every key, including the per-user key the other button removes.
        PlayerPrefs.DeleteAll();

        //Save Teleport Folder
        string collectablesSaveTeleport = MMPersistenceManager.Instance.GetUserFolderName();

        //Save QuestFolder
        string saveDialogueSystemFolder = _saveDialogueSystemFolder + "/" + MMPersistenceManager.Instance.GetUserFolderName();

        //InventoryFolder
        string inventoryMetadataSaveFolder = _saveInventoryFolder + "/" + MMPersistenceManager.Instance.GetUserFolderName();

        //Reset Dialogue Variables
        PixelCrushers.DialogueSystem.PersistentDataManager.Reset();

        //Reset MMPersistance
        MMPersistenceManager.Instance.ResetPersistence();

        //Delete Save Folder Metadata
        MMSaveLoadManager.DeleteSaveFolder(inventoryMetadataSaveFolder);

        //Delete Save Dialogue System
        MMSaveLoadManager.DeleteSaveFolder(saveDialogueSystemFolder);

        //Delete Save Collectables
        MMSaveLoadManager.DeleteSaveFolder(collectablesSaveTeleport);
        Debug.Log("All Prefs and data deleted");
    }
}
