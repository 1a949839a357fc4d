using MoreMountains.InventoryEngine;

/// <summary>
/// Represents a armor inventory item
/// </summary>
public class ArmorInventory : InventoryItem
{
    /// <summary>
    /// Handed to CharacterHealth when the item is used.
    /// </summary>
    public float armorValue;
    
    /// <summary>
    /// Uses the item and applies its armor value to the owner's health
    /// </summary>
    public override bool Use(string playerID)
    {
        base.Use(playerID);

        // Without an owner there is no character to apply armor to.
        if (TargetInventory(playerID).Owner == null)
        {
            return false;
        }
        
        // Fails if the owner has no CharacterHealth component.
        if (TargetInventory(playerID).Owner.TryGetComponent(out CharacterHealth health))
        {
            health.ChangeArmorValue(armorValue);
            return true;
        }

        return false;
    }
}
