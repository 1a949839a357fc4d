/*
 * Fills the inventory details panel for investment items after the given delay, skipping any field
 * with no UI element assigned. When hiding on empty slots is enabled, the panel fades out for an
 * item with quantity zero.
 */
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class InventoryDetailsInvestmentExtended : InventoryDetails
{
	/// <summary>
	/// Fills up the various fields with the item's values
	/// </summary>
	/// <param name="item"></param>
	protected override IEnumerator FillDetailFields(InventoryItem item,float initialDelay)
	{
		yield return new WaitForSeconds (initialDelay);
		InvestmentItem investItem = item as InvestmentItem;
		if(Title != null)
		{
			this.Title.text = investItem.ItemName;
		}
		if (ShortDescription != null)
		{
			this.ShortDescription.text= investItem.ShortDescription;
		}
		if (Description != null)
		{
			this.Description.text= investItem.Description;
		}
		if (Quantity != null)
		{
			// The quantity field shows the investment's daily earnings instead of a count.
			this.Quantity.text= investItem.investData.dailyEarned.ToString();
		}
		if (Icon != null)
		{
			this.Icon.sprite= investItem.Icon;
		}
		if (HideOnEmptySlot && !Hidden)
		{
			if (investItem.Quantity == 0)
			{
				// Hidden is set as the fade starts, so later fills do not fade it again.
				StartCoroutine(MMFade.FadeCanvasGroup(_canvasGroup, _fadeDelay, 0f, true));
				Hidden = true;
			}
		}
	}
}
