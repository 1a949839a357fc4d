/*
 * Extends the weapon-handling ability so that on death it stops its sound, start feedbacks and
 * shooting. When AutoUnequipWeapon is set and a weapon is held, it also switches to no weapon. The
 * base death handling is not called.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class CharacterHandleWeaponExtended : CharacterHandleWeapon
{
	[Tooltip("if this is true, the current weapon handled will be unequipped")]
	public bool	AutoUnequipWeapon = false;

	protected virtual void StopAbilitiesFeedbacks()
	{
		StopAbilityUsedSfx();
		StopStartFeedbacks();
		ShootStop();
	}

	protected override void OnDeath()
	{
		StopAbilitiesFeedbacks();
		
		if (CurrentWeapon != null)
		{
			if (AutoUnequipWeapon)
			{
				ChangeWeapon(null, "", false);
			}	
		}
	}

}
