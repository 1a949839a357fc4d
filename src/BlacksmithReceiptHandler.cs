/*
 * Decides whether a receipt counts as craftable, judging from a single inventory at a time.
 */
using MoreMountains.InventoryEngine;

[System.Serializable]
public class BlacksmithReceiptHandler
{

    /// <summary>
    /// Walks the ingredients in order and returns true at the first one that is present in at least
    /// its required quantity while the crafted item is absent. An ingredient missing while the
    /// crafted item is present ends the walk with false. Other cases move on to the next
    /// ingredient, and an empty ingredient list gives false.
    /// </summary>
    public bool ItemToCraft(Inventory inventory, BlacksmithReceipts receipt)
    {
        bool value = false;
        foreach (var item in receipt.receiptItems)
        {
            InventoryItem craftedItem = GetInventoryItem(inventory, receipt.itemCrafted.inventoryItem);
            InventoryItem ingredientItem = GetInventoryItem(inventory, item.inventoryItem);
            if (ingredientItem == null && craftedItem != null)
            {
                break;
            }
            if (ingredientItem != null && craftedItem == null && inventory.GetQuantity(item.inventoryItem.ItemID) >= item.itemQuantity)
            {
                 value = true;
                 break;
            }
        }

        return value;
    }

    /// <summary>
    /// Returns the item in the first slot that matches the ID, or null when no slot holds it.
    /// </summary>
    private InventoryItem GetInventoryItem(Inventory inventory, InventoryItem item)
    {
        InventoryItem inventoryItem = null;
        var inventoryItemIndex = inventory.InventoryContains(item.ItemID);
        if (inventoryItemIndex.Count > 0)
        {
            inventoryItem = inventory.Content[inventoryItemIndex[0]];
        }

        return inventoryItem;
    }
}
