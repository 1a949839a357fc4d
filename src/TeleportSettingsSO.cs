/*
 * Holds the fade ID shared by the teleport points and the list of teleport entries. It offers two
 * lookups into that list, one by name asset and one by the asset's name string.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TeleportSettings", menuName = "ScriptableObjects/Teleporter/Settings")]
public class TeleportSettingsSO : ScriptableObject
{
    public int fadeID;

    public List<TeleportData> teleportData;

    private Dictionary<TeleportNameSO, TeleportData> _teleportDataDictionary;

    private Dictionary<string, TeleportData> _teleportNameDataDictionary;
    
    public TeleportData GetTeleportData(TeleportNameSO teleportName) 
    {
        // An empty list throws here; a key with no match returns this first entry rather than
        // null.
        TeleportData dataToReturn = teleportData[0];
        
        // The lookup is built once on first call, so entries added to the list later are not in
        // it; a repeated name throws while it is built.
        if (null == _teleportDataDictionary) 
        {
            _teleportDataDictionary = new Dictionary<TeleportNameSO, TeleportData>();
            
            foreach (TeleportData teleport in teleportData)
            {
                _teleportDataDictionary.Add(teleport.teleportName, teleport);
            }
        }
        if (_teleportDataDictionary.TryGetValue(teleportName, out TeleportData data)) 
        {
            dataToReturn = data;
        }

        return dataToReturn;
    }

    public TeleportData GetTeleportData(string teleportName) 
    {
        TeleportData dataToReturn = teleportData[0];

        if (null == _teleportNameDataDictionary) 
        {
            _teleportNameDataDictionary = new Dictionary<string, TeleportData>();

            foreach (TeleportData teleport in teleportData)
            {
                _teleportNameDataDictionary.Add(teleport.teleportName.teleportName, teleport);
            }
        }

        if(_teleportNameDataDictionary.TryGetValue(teleportName, out TeleportData data)) 
        {
            dataToReturn = data;
        }

        return dataToReturn;
    }
}
