/*
 * Extends the character inventory so that on death it stops its sound and start feedbacks. When
 * AutoUnequipWeapon is set and a weapon inventory exists, it also requests unequipping the item in
 * the first weapon slot. The base death handling is not called.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;

public class CharacterInventoryExtended : CharacterInventory
{
	[Tooltip("if this is true, the current weapon handled will be unequipped")]
	public bool	AutoUnequipWeapon = false;

	protected override void OnDeath()
	{
		StopAbilityUsedSfx();
		StopStartFeedbacks();

		if (WeaponInventory != null)
		{
			if (AutoUnequipWeapon)
			{
				// Slot 0 is treated as the weapon slot, and the unequip is sent as an event
				// request for the inventory to act on.
				MMInventoryEvent.Trigger(MMInventoryEventType.UnEquipRequest, null, WeaponInventoryName, WeaponInventory.Content[0],0, 0, PlayerID);
			}	
		}
	}
}
