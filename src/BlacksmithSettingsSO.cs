/*
 * Forge configuration asset with the player's inventory names, the receipt list, per-receipt
 * health values and the coin item. It builds lookup tables for receipts and health on first use.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using UnityEngine;

[CreateAssetMenu(fileName = "Blacksmith", menuName = "ScriptableObjects/Crafting/Blacksmith")]
public class BlacksmithSettingsSO : ScriptableObject
{
    public string coinsInventoryName;
    public string weaponsInventoryName;
    public string armorsInventoryName;
    public string mainInventoryName; 
    public string keyInventoryName; 
    
    public List<BlacksmithReceipts> receipts;
    public List<HealthForgedData> receiptHealthData;
    public InventoryItem coins;

    private Dictionary<InventoryItem, BlacksmithReceipts> _receiptItemsMaps;
    private Dictionary<ReceiptItem, int> _receiptHealthMap;

    /// <summary>
    /// Maps a crafted item to its receipt. On the first call it fills the table keyed by each
    /// receipt's crafted item, and a duplicate key makes Dictionary.Add throw. An unknown item gets
    /// the first receipt, and an empty receipt list throws.
    /// </summary>
    public BlacksmithReceipts GetReceipt(InventoryItem itemToCraft)
    {
        BlacksmithReceipts receipt = new BlacksmithReceipts();
        // The table is built once per loaded asset, so receipts added after the first call are
        // never seen.
        if (_receiptItemsMaps == null)
        {
            _receiptItemsMaps = new Dictionary<InventoryItem, BlacksmithReceipts>();
            foreach (var item in receipts)
            {
                _receiptItemsMaps.Add(item.itemCrafted.inventoryItem, item);
            }
        }

        if (_receiptItemsMaps.TryGetValue(itemToCraft, out var itemCraftrReceipt))
        {
            receipt = itemCraftrReceipt;
        }
        else
        {
            receipt = receipts[0];
        }
        return receipt;
    }

    /// <summary>
    /// Follows the same pattern, keyed by each health entry's ReceiptItem object. ReceiptItem is a
    /// class with default equality, so only that exact instance matches, not a copy with equal
    /// fields. Anything unmatched gets the first entry's healthLevel.
    /// </summary>
    public int GetHealthData(ReceiptItem receipt)
    {
        int healthData = 0;
        if (_receiptHealthMap == null)
        {
            _receiptHealthMap = new Dictionary<ReceiptItem, int>();
            foreach (var item in receiptHealthData)
            {
                _receiptHealthMap.Add(item.itemForged.itemCrafted, item.healthLevel);
            }
        }

        if (_receiptHealthMap.TryGetValue(receipt, out var health))
        {
            healthData = health;
        }
        else
        {
            healthData = receiptHealthData[0].healthLevel;
        }

        return healthData;
    }
}
