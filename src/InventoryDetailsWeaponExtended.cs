/*
 * Fills the inventory details panel for weapon items after the given delay, skipping fields with
 * no UI element assigned. Weapon damage goes into the quantity field and an extra attack label.
 * When hiding on empty slots is enabled, the panel fades out for an item with quantity zero.
 */
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.UI;

public class InventoryDetailsWeaponExtended : InventoryDetails
{
	/// <summary>
	/// Extra label that shows the weapon damage next to the quantity field.
	/// </summary>
	[SerializeField] private Text attackText;
	/// <summary>
	/// Fills up the various fields with the item's values
	/// </summary>
	/// <param name="item"></param>
	protected override IEnumerator FillDetailFields(InventoryItem item,float initialDelay)
	{
		yield return new WaitForSeconds (initialDelay);
		WeaponInventory weaponItem = item as WeaponInventory;
		if(Title != null)
		{
			this.Title.text = weaponItem.ItemName;
		}
		if (ShortDescription != null)
		{
			this.ShortDescription.text= weaponItem.ShortDescription;
		}
		if (Description != null)
		{
			this.Description.text= weaponItem.Description;
		}
		if (Quantity != null)
		{
			this.Quantity.text= weaponItem.weaponDamage.ToString();
			// attackText is written only inside this check, so it is updated only when Quantity is
			// assigned.
			this.attackText.text= weaponItem.weaponDamage.ToString();
		}
		if (Icon != null)
		{
			this.Icon.sprite= weaponItem.Icon;
		}
		if (HideOnEmptySlot && !Hidden)
		{
			if (weaponItem.Quantity == 0)
			{
				// Hidden is set as the fade starts, so later fills do not fade it again.
				StartCoroutine(MMFade.FadeCanvasGroup(_canvasGroup, _fadeDelay, 0f, true));
				Hidden = true;
			}
		}
	}
}
