/*
 * Inventory item that works as a mount. Equipping sets the owner character's movement speed to
 * movingSpeed and, when desactivateAbilities is set, forbids the abilities listed in the asset.
 * Unequipping sets the speed back to 5 and permits those abilities again. The owning Character is
 * found once from the inventory owner and cached in _character for later calls.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class MountsInventory : InventoryItem
{
    [Header("Settings")]
    [SerializeField] private float movingSpeed;
    [SerializeField] private MountsAbilitiesDataSO characterAbilities;
    [SerializeField] private bool desactivateAbilities;
    
    /// <summary>
    /// Speed set on unequip; it is fixed at 5, not read from the character before mounting.
    /// </summary>
    private float _initialSpeed = 5.0f;
    Character _character;

    public override bool Equip(string playerID)
    {
        EquipMount(movingSpeed, playerID);
        // Depends on EquipMount having cached _character; if the inventory has no owner,
        // _character stays null and the abilities are left as they are.
        HandlingAbilities(false);
        return true;
    }

    public override bool UnEquip(string playerID)
    {
        // Without an equipment inventory for the player, unequipping returns false and nothing is
        // restored.
        if (TargetEquipmentInventory(playerID) == null)
        {
            return false;
        }

        // The speed is reset only while the equipment inventory still holds this item; abilities
        // are permitted again either way.
        if (TargetEquipmentInventory(playerID).InventoryContains(ItemID).Count > 0)
        {
            EquipMount(_initialSpeed, playerID);
        }
        HandlingAbilities(true);
        return true;
    }

    protected virtual void EquipMount(float speed, string playerID)
    {
        if (TargetInventory(playerID).Owner == null)
        {
            return;
        }

        if (_character == null)
        {
            // GetComponentInParent checks the owner object itself before its parents.
            _character = TargetInventory(playerID).Owner.GetComponentInParent<Character>();
        }

        CharacterMovement characterMovement = _character.FindAbility<CharacterMovement>();
        if (characterMovement == null)
        {
            return;
        }
        characterMovement.MovementSpeed = speed;
    }

    private void HandlingAbilities(bool isActive)
    {
        if (desactivateAbilities && _character != null)
        {
            foreach (MountsAbilitiesData data in characterAbilities.abilitiesData)
            {
                // Unmatched ability names are skipped.
                CharacterAbility characterAbility = _character.FindAbilityByString(data.ability);
                if (characterAbility != null)
                {
                    characterAbility.PermitAbility(isActive);
                }
            }
        }
    }
}
