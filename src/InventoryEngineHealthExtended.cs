/*
 * Adds an attack bonus and a boost duration to a healing item, and passes them to the owner's
 * CharacterWeaponAttackBoost when the item is used.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class InventoryEngineHealthExtended : InventoryEngineHealth
{
    #region Fields

    [Header("Attack")]
    [MMInformation("Here you need specify the attack boost when using this item.", MMInformationAttribute.InformationType.Info, false)]
    [Tooltip("the amount of attack boost when the item is used")]
    public float attackBonus;
    
    [MMInformation("Here you need specify the boost time when using this item.", MMInformationAttribute.InformationType.Info, false)]
    [Tooltip("the amount of time boosting when the item is used")]
    public float timeBoosting;

    #endregion

    #region Methods

    /// <summary>
    /// Heals the owner and boosts its weapon attack when the item is used.
    /// </summary>
    /// <returns><c>true</c>, if the item was used, <c>false</c> otherwise.</returns>
    /// <param name="playerID">Player ID.</param>
    public override bool Use(string playerID)
    {
        if (TargetInventory(playerID).Owner == null)
        {
            return false;
        }
       
        Health health = TargetInventory(playerID).Owner.GetComponent<Health>();
        CharacterWeaponAttackBoost weaponAttackBoost = TargetInventory(playerID).Owner.GetComponent<CharacterWeaponAttackBoost>();
        // Both components are required. If either is missing, neither the heal nor the boost
        // happens and the use fails.
        if ((health != null) && (weaponAttackBoost != null))
        {
            // The inventory's own game object is given as the source of the healing.
            health.ReceiveHealth(HealthBonus, TargetInventory(playerID).gameObject);
            // A boost that is already running is replaced, not stacked: attackBonus 2 with
            // timeBoosting 5 adds 2 damage for a timer of length 5.
            weaponAttackBoost.BoostAttack(attackBonus, timeBoosting);
            return true;
        }

        return false;
    }

    #endregion
}
