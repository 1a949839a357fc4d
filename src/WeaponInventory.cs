using GallaTix.GarsaTo.Gameplay;
using MoreMountains.TopDownEngine;

/// <summary>
/// Represents a new weapon inventory.
/// </summary>
public class WeaponInventory : InventoryWeapon
{
    /// <summary>
    /// Handed to CharacterBattle when the item is used; also shown by the weapon panel.
    /// </summary>
    public float weaponDamage;
    
    /// <summary>
    /// Uses the item and applies its weapon damage to the owner's battle component
    /// </summary>
    public override bool Use(string playerID)
    {
        base.Use(playerID);

        if (TargetInventory(playerID).Owner == null)
        {
            return false;
        }

        // Fails when the owner has no CharacterBattle.
        if (TargetInventory(playerID).Owner.TryGetComponent(out CharacterBattle weapon))
        {
            weapon.ChangeDamageDoneByWeapon(weaponDamage);
            return true;
        }

        return false;
    }
}
