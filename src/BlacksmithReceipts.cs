/*
 * Receipt asset with a coin cost, the item it produces and its ingredients. ReceiptItem pairs an
 * item with a quantity and a level that is compared to the blacksmith level.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using UnityEngine;


[CreateAssetMenu(fileName = "CraftReceipt", menuName = "ScriptableObjects/Crafting/Receipt")]
public class BlacksmithReceipts : ScriptableObject
{
    public int coinsNeeded;
    public ReceiptItem itemCrafted;
    public List<ReceiptItem> receiptItems;
}

[System.Serializable]
public class ReceiptItem
{
    public int itemQuantity;
    public int weaponLevel;
    public InventoryItem inventoryItem;
}
