/*
 * Fills the inventory details panel for armor items after the given delay. Any field with no UI
 * element assigned is skipped. The panel fades out when the item's quantity is zero and hiding on
 * empty slots is enabled.
 */
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
using UnityEngine;

public class InventoryDetailsArmorExtended : InventoryDetails
{
	/// <summary>
	/// Fills up the various fields with the item's values
	/// </summary>
	/// <param name="item"></param>
	protected override IEnumerator FillDetailFields(InventoryItem item,float initialDelay)
	{
		yield return new WaitForSeconds (initialDelay);
		ArmorItemExtended armorItem = item as ArmorItemExtended;
		if(Title != null)
		{
			this.Title.text = armorItem.ItemName;
		}
		if (ShortDescription != null)
		{
			this.ShortDescription.text= armorItem.ShortDescription;
		}
		if (Description != null)
		{
			this.Description.text= armorItem.Description;
		}
		if (Quantity != null)
		{
			// The quantity field shows the armor index rather than a count.
			this.Quantity.text= armorItem.ArmorIndex.ToString();
		}
		if (Icon != null)
		{
			this.Icon.sprite= armorItem.Icon;
		}
		// Hidden is set once the fade starts, so later fills do not start it again.
		if (HideOnEmptySlot && !Hidden)
		{
			if (armorItem.Quantity == 0)
			{
				StartCoroutine(MMFade.FadeCanvasGroup(_canvasGroup, _fadeDelay, 0f, true));
				Hidden = true;
			}
		}
	}
}
