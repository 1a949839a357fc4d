/*
 * Inventory item whose equip and unequip turn the level's first player's lighting ability on or
 * off. Both report success even when the inventory has no owner, the player is missing or the
 * ability is not found; in those cases nothing changes.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;

public class LightingItem : InventoryItem
{
    public override bool Equip(string playerID)
    {
        EquipLighting(playerID);
        return true;
    }

    public override bool UnEquip(string playerID)
    {
        UnEquipLighting(playerID);
        return true;
    }

    protected virtual void EquipLighting(string playerID)
    {
        if (TargetInventory(playerID).Owner == null)
        {
            return;
        }

        // The player comes from the level, not from the inventory owner; the owner is only checked
        // for null.
        Character player = LevelManager.Instance.Players[0];
        if (player == null)
        {
            return;
        }

        CharacterLighting lighting = player.FindAbility<CharacterLighting>();
        if (lighting != null)
        {
            lighting.EquipLight();
        }
    }

    protected virtual void UnEquipLighting(string playerID)
    {
        if (TargetInventory(playerID).Owner == null)
        {
            return;
        }

        Character player = LevelManager.Instance.Players[0];
        if (player == null)
        {
            return;
        }

        CharacterLighting lighting = player.FindAbility<CharacterLighting>();
        if (lighting != null)
        {
            lighting.UnequipLight();
        }
    }
}
