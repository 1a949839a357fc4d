/*
 * Consumable that asks the owner's lighting ability to recharge. It fails when the inventory has
 * no owner or the owner lacks that ability.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;

public class OilLightingItem : InventoryItem
{
    public override bool Use(string playerID)
    {
        base.Use(playerID);

        if (TargetInventory(playerID).Owner == null)
        {
            return false;
        }

        CharacterLighting light = TargetInventory(playerID).Owner.GetComponent<CharacterLighting>();
        if (light != null)
        {
            light.RechargeManually();
            return true;
        }

        return false;
    }
}
