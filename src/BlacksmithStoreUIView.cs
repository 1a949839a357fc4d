/*
 * Owns the blacksmith store's on-screen widgets: the canvas, a container of recipe entries cloned
 * from a hidden template, a single slot for the entry chosen to forge, the forge and close
 * buttons, and three text boxes fed from a settings asset. Entries are created once and kept both
 * in a list, in creation order, and in a map keyed by receipt item. Later calls use these to
 * reveal, hide or remove entries. Awake must run before any other call, since it builds both
 * collections and sets the initial texts. Opening or closing the canvas resets the state and value
 * texts to the initial message.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using TMPro;
using UnityEngine;

/// <summary>
/// VIEW 
/// </summary>
public class BlacksmithStoreUIView : MonoBehaviour
{
    [Header("Dependencies")] 
    [SerializeField] Transform storeCanvas;
    [SerializeField] RectTransform itemsContainer;
    [SerializeField] private BlacksmithItemToForgeInteractable itemTemplate;
    [SerializeField] private BlacksmithItemToForgeInteractable itemToForge;
    [SerializeField] private BaseElementInteractable closeStoreButton;
    [SerializeField] private BaseElementInteractable forgeButton;
    [SerializeField] private Transform forgedValueFrame;
    [Header("TextBoxes")]
    [SerializeField] private TextMeshProUGUI forgedSignText;
    [SerializeField] private TextMeshProUGUI forgedStateText;
    [SerializeField] private TextMeshProUGUI itemForgeValueText;
    [Header("Settings")]
    [SerializeField] BlacksmithStoreSettingsSO uiSettings;

    /// <summary>
    /// Holds the same entries as the map, in the order they were instantiated.
    /// RemoveFromItemToForge relies on that order matching the container's child order.
    /// </summary>
    private List<BlacksmithItemToForgeInteractable> _itemToForgeList;
    /// <summary>
    /// Maps each receipt item to its entry; keys must be unique because entries are added with Add.
    /// </summary>
    private Dictionary<ReceiptItem, BlacksmithItemToForgeInteractable> _itemToForgeMap;
    
    [Header("Debug")]
    [MMReadOnly]
    [SerializeField] private BlacksmithItemToForgeInteractable _currentItemToForge;

    private void Awake()
    {
        _itemToForgeList = new List<BlacksmithItemToForgeInteractable>();
        _itemToForgeMap = new Dictionary<ReceiptItem, BlacksmithItemToForgeInteractable>();
        // The template is only a source for clones, so it is hidden and never added to the list.
        itemTemplate.gameObject.SetActive(false);
        closeStoreButton.SetActive(true);
        SetActiveItemToForge(false);
        SetForgeSignText("=");
        SetForgedStateText(uiSettings.initialMessage);
        SetItemForgeValue(uiSettings.initialMessage, false);
        SetActiveStoreCanvas(false);
    }

    public void SetActiveStoreCanvas(bool isActive)
    {
        storeCanvas.gameObject.SetActive(isActive);
        SetForgedStateText(uiSettings.initialMessage);
        SetItemForgeValue(uiSettings.initialMessage, false);
    }

    /// <summary>
    /// Clones the template into the container and fills it in, but leaves it hidden; it becomes
    /// visible only through ShowItemAvailables.
    /// </summary>
    public void CreateBlacksmithItems(ReceiptItem itemReceipt, ReceiptItem itemCrafted)
    {
        var blackSmithItem = Instantiate(itemTemplate, itemsContainer);
        blackSmithItem.gameObject.SetActive(false);
        blackSmithItem.ShowImage(itemReceipt.inventoryItem.Icon, true);
        blackSmithItem.ShowItemName(itemReceipt.inventoryItem.ItemName);
        blackSmithItem.ItemCrafted(itemCrafted);
        blackSmithItem.SetActive(false);
        _itemToForgeList.Add(blackSmithItem);
        _itemToForgeMap.Add(itemReceipt, blackSmithItem);
    }

    /// <summary>
    /// Turns off both each entry's interactable state and its GameObject, so hidden entries neither
    /// show nor react.
    /// </summary>
    public void DesactiveWholeItems()
    {
        foreach (var itemToForge in _itemToForgeList)
        {
            itemToForge.SetActive(false);
            itemToForge.gameObject.SetActive(false);
        }

        _currentItemToForge = null;
    }
    
    /// <summary>
    /// Receipt items that were never passed to CreateBlacksmithItems are ignored.
    /// </summary>
    public void ShowItemAvailables(ReceiptItem itemReceipt, ReceiptItem itemCrafted)
    {
        // Use TryGetValue for efficient lookup
        if (_itemToForgeMap.TryGetValue(itemReceipt, out var matchingItem))
        {
            _currentItemToForge = matchingItem;
            _currentItemToForge.gameObject.SetActive(true);
            _currentItemToForge.ShowImage(itemReceipt.inventoryItem.Icon, true);
            _currentItemToForge.ShowItemName(itemReceipt.inventoryItem.ItemName);
            _currentItemToForge.ItemCrafted(itemCrafted);
            _currentItemToForge.SetActive(true);
        } 
    }
        
    /// <summary>
    /// The item must be non-null, because its ItemToCraft is read for the message even when the
    /// item is not in the list. For example, a forged message of "Forged" and an item named "Sword"
    /// give "Forged Sword".
    /// </summary>
    public void RemoveFromItemToForge(BlacksmithItemToForgeInteractable item)
    {
        if (_itemToForgeList.Contains(item))
        {
            // The list index is used as a child index, which matches only while the container's
            // children are exactly the created entries in creation order.
            itemsContainer.transform.GetChild(_itemToForgeList.IndexOf(item)).gameObject.SetActive(false);
            ClearItemToForge();
        }

        var message = uiSettings.forgedItemMessage + " " + item.ItemToCraft.inventoryItem.ItemName;
        SetForgedStateText(message);
        SetItemForgeValue(uiSettings.initialMessage, false);
    }
    
    /// <summary>
    /// Fills the single forge slot with the recipe's icon and name. The forge button is toggled
    /// separately by SetActiveItemToForge.
    /// </summary>
    public void SetItemToForge(ReceiptItem item)
    {
        itemToForge.ShowImage(item.inventoryItem.Icon, true);
        itemToForge.ShowItemName(item.inventoryItem.ItemName);
        itemToForge.SetActive(true);
    }

    /// <summary>
    /// Resets the slot, hides the forge button and sets the state text back to the initial message,
    /// or to empty when the settings have none.
    /// </summary>
    public void ClearItemToForge()
    {
        itemToForge.RestartItem();
        itemToForge.SetActive(false);
        SetActiveItemToForge(false);
        SetForgedStateText(uiSettings.initialMessage?? "");
    }

    public void ShowNotEnoughMoney()
    {
        SetForgedStateText(uiSettings.notEnoughMoneyMessage?? "");
    }
    
    /// <summary>
    /// Toggles both the button's GameObject and its interactable state, so when false it is neither
    /// shown nor clickable.
    /// </summary>
    public void SetActiveItemToForge(bool isActive)
    {
        forgeButton.gameObject.SetActive(isActive);
        forgeButton.SetActive(isActive);
    }
    
    private void SetForgedStateText(string text)
    {
        forgedStateText.text = text;
    }
    
    private void SetForgeSignText(string text)
    {
        forgedSignText.text = text;
    }

    /// <summary>
    /// Within this view it is only called with the initial message and false. The frame is shown
    /// only when the controller passes a real forge value.
    /// </summary>
    public void SetItemForgeValue(string text, bool showFrame)
    {
        itemForgeValueText.text = text;
        forgedValueFrame.gameObject.SetActive(showFrame);
    }

}
