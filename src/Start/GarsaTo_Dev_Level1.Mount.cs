using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>
    /// A mount on the ground and its equipment inventory with its display: riding it the player goes at its speed and
    /// cannot use the weapon; the player walks at the speed that MountsInventory restores.
    /// </summary>
    void BuildMount()
    {
        const string MountInventory = "KoalaMountInventory";
        var abilities = ScriptableObject.CreateInstance<MountsAbilitiesDataSO>();
        abilities.abilitiesData = new List<MountsAbilitiesData> { new MountsAbilitiesData { ability = nameof(CharacterHandleWeaponExtended) } };
        var mount = Item<MountsInventory>("Mount", "Caballo", MainInventory, 1);
        mount.Equippable = true;
        mount.TargetEquipmentInventoryName = MountInventory;
        Set(mount, "movingSpeed", 10f);
        Set(mount, "characterAbilities", abilities);
        Set(mount, "desactivateAbilities", true);
        availableItems.Add(mount);
        Pickup("Mount", mount, 1, new Vector3(-20, 2), items).gameObject.AddComponent<PickableItem>();
        AddInventory(MountInventory, 1, Inventory.InventoryTypes.Equipment, mainInventory.transform.parent);
        Display(MountInventory, inventoryPanel);
        handleWeapon.GetComponent<CharacterMovement>().WalkSpeed = 5;
    }
}
