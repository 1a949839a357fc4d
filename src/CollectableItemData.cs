/*
 * Serializable pair that links an inventory item to the scene object shown for it.
 */
using MoreMountains.InventoryEngine;
using System;
using UnityEngine;

[Serializable]
public class CollectableItemData
{
    public InventoryItem collectableItem;
    public Transform collectableObject;
}
