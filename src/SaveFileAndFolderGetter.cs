/*
 * Builds save file and folder names from a game object name and from the user folder read from
 * MMPersistenceManager.Instance at construction, so an instance must exist at that time.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using System;

[Serializable]
public class SaveFileAndFolderGetter
{
    private string _gameObjectName;
    private string _userFolderName;

    public SaveFileAndFolderGetter(string gameObjectName)
    {
        _gameObjectName = gameObjectName;
        _userFolderName = MMPersistenceManager.Instance.GetUserFolderName();
    }

    public string DetermineSaveName(string saveFileExtension)
    {
        // For example, "Chest" and "sav" give "Chest_sav".
        return _gameObjectName + "_" + saveFileExtension;
    }
    public string DetermineUserNameFolder(string saveFolderName)
    {
        // Plain concatenation with no separator: "Saves/" with user folder "u" gives "Saves/u".
        return saveFolderName + _userFolderName;
    }
}
