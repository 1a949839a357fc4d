/*
 * Store configuration asset: the items on sale, the currency used and the pricing multipliers.
 */
using MoreMountains.InventoryEngine;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Shop",menuName = "ScriptableObjects/Store/Items")]
public class StorageSettingsSO : ScriptableObject
{
    public List<StoreItemData> items;

    public MoneyType storeMoney;

    public float moneyScalizerMultiplier;

    public int itemScalizationMultiplier;
    public int orcItemPrizeMultiplier;

}

/// <summary>
/// One store entry wrapping the inventory item offered.
/// </summary>
[System.Serializable]
public class StoreItemData
{
    public InventoryItem item;
}
