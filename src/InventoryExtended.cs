/*
 * Inventory that saves and loads through MMSaveLoadManager, using a file name and folder supplied
 * by its own SaveFileAndFolderGetter, which is built from the GameObject's name.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

public class InventoryExtended : Inventory
{
    protected SaveFileAndFolderGetter _saveFileAndFolderGetter;

    protected override void Awake()
    {
        base.Awake();
        // Created after base.Awake from the GameObject name; both SaveInventory and
        // LoadSavedInventory depend on it.
        _saveFileAndFolderGetter = new(gameObject.name);
    }

    public override void SaveInventory()
    {
        string saveFile = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string inventoryPath = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        SerializedInventory serializedInventory = new SerializedInventory();
        FillSerializedInventory(serializedInventory);
        MMSaveLoadManager.Save(serializedInventory, saveFile, inventoryPath);
    }

    public override void LoadSavedInventory()
    {
        string saveFile = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string inventoryPath = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);

        SerializedInventory inventory = (SerializedInventory)MMSaveLoadManager.Load(typeof(SerializedInventory), saveFile, inventoryPath);
        ExtractSerializedInventory(inventory);
        // Loading ends with an InventoryLoaded event carrying this inventory's name and PlayerID
        // so that listeners can refresh.
        MMInventoryEvent.Trigger(MMInventoryEventType.InventoryLoaded, null, name, null, 0, 0, PlayerID);
    }
}
