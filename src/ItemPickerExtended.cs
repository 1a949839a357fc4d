/*
 * Item picker that tags each pick with a loot source. It finds the target inventory, checks that
 * the item can be picked and works out the quantity. Outside play mode it adds the item directly;
 * during play it raises a Pick event that carries LootSource.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.UI;

public class ItemPickerExtended : ItemPicker
{
    #region Fields

    [Header("Item to pick")]
    [Tooltip("the source of the item that will be picked")]
    public ItemSourceType LootSource;

    #endregion

    #region Methods

    /// <summary>
    /// Picks up the item if needed and if allowed, or raises the pick fail events
    /// </summary>
    public override void Pick(string targetInventoryName, string playerID = "Player1")
    {
        FindTargetInventory(targetInventoryName, playerID);

        // Without a target inventory it returns at once, raising no fail events.
        if (_targetInventory == null)
        {
            return;
        }

        if (!Pickable())
        {
            PickFail();
            return;
        }

        DetermineMaxQuantity();

        if (!Application.isPlaying)
        {
            if (!Item.ForceSlotIndex)
            {
                _targetInventory.AddItem(Item, 1);
            }
            else
            {
                _targetInventory.AddItemAt(Item, 1, Item.TargetIndex);
            }
        }
        else
        {
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, Item.TargetInventoryName, Item, _pickedQuantity, 0, playerID, LootSource);
        }

        // The remaining quantity drops only if the item's own Pick accepts: 5 remaining with 2
        // picked leaves 3.
        if (Item.Pick(playerID))
        {
            RemainingQuantity -= _pickedQuantity;
            PickSuccess();
            DisableObjectIfNeeded();
        }
    }

    #endregion
}
