/*
 * UI entry for one forgeable item that shows a sprite and a name and keeps the ReceiptItem last
 * passed to ItemCrafted, readable through ItemToCraft. Awake blanks the display, and RestartItem
 * can blank it again later.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlacksmithItemToForgeInteractable : BaseElementInteractable
{
	[Header("Dependencies")] 
	[SerializeField] private Image itemImage;
	
	[SerializeField] private TextMeshProUGUI itemNametext;
	
	[MMReadOnly]
	[SerializeField] private ReceiptItem _itemToCraft;
	public ReceiptItem ItemToCraft => _itemToCraft;

	
	private void Awake()
	{
		RestartItem();
	}
	public void ShowImage(Sprite image, bool show)
	{
		// RestartItem passes a null sprite with show false, so the empty Image is hidden rather
		// than drawn.
		itemImage.enabled = show;
		itemImage.sprite = image;
	}

	public void ShowItemName(string itemName)
	{
		itemNametext.text = itemName;
	}

	public void ItemCrafted(ReceiptItem item)
	{
		_itemToCraft = item;
	}

	public void RestartItem()
	{
		ShowImage(null,false);
		ShowItemName("");
	}
}
