/*
 * Asset that names the collectable inventory and maps each inventory item to its scene object, so
 * the view can look objects up.
 */
using MoreMountains.InventoryEngine;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(
    fileName = "CollectableSettings",
    menuName = "ScriptableObjects/Collectables/Settings")]
public class CollectableSettingsSO : ScriptableObject
{
    public string collectableItemReference;

    private Dictionary <InventoryItem, Transform> _collectableMaps;

    public void Initialize(List<CollectableItemData> itemData)
    {

        // Built again on each call, since the asset outlives a scene and its statues.
        _collectableMaps = new Dictionary<InventoryItem, Transform>();
        foreach(var item in itemData)
        {
            // Dictionary.Add throws on a repeated or null item, so each item may appear only once
            // in the list.
            _collectableMaps.Add(item.collectableItem, item.collectableObject);
        }
    }

    /// <summary>
    /// Initialize must run first, because the map is null before then. An item that is not in the
    /// map returns null.
    /// </summary>
    public Transform GetCollectableStatue(InventoryItem item)
    {
        Transform targetTransform = null;

        // Asignar valor 
        if (_collectableMaps.TryGetValue(item, out Transform transformItem))
        {
            targetTransform = transformItem;
        }
        return targetTransform;
    }
}
