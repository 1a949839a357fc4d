/*
 * Sits between the blacksmith store's view, on the same GameObject, and outside code. Callers open
 * the store, build and show recipe entries, and push the forge value and the money flag. UI events
 * from entries and buttons then drive selection, forging, clearing and closing. It listens for
 * UIEvent only from BlacksmithStoreOpened until a CloseForge event. Results go back out through
 * the three Action delegates. The selected entry and the money flag persist here across events,
 * and the money flag decides whether the forge button appears on the next selection.
 */
using System;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// PRESENTER
/// </summary>
public class BlacksmithStoreUIController : MonoBehaviour,
    MMEventListener<UIEvent>
{
    /// <summary>
    /// Raised after a CloseForge event, once listening has stopped and the canvas is hidden.
    /// </summary>
    public Action StoreClosed;
    /// <summary>
    /// Raised on an Improve event, after the view has hidden the selected entry and shown the
    /// forged message.
    /// </summary>
    public Action StartForgeItem;
    public Action<ReceiptItem> ItemToForgeSelected;
    
    /// <summary>
    /// Fetched in Awake from the same GameObject; every method here assumes it is present.
    /// </summary>
    private BlacksmithStoreUIView _storeView;
    /// <summary>
    /// Last value given to ShowMoneyMessage. It stays until set again, and while true a selection
    /// keeps the forge button hidden.
    /// </summary>
    private bool _showMoneyMessage;
    
    [Header("Debug")]
    [MMReadOnly]
    [SerializeField] private BlacksmithItemToForgeInteractable _currentItemSelected;

    private void Awake()
    {
        _storeView = GetComponent<BlacksmithStoreUIView>();
    }

    //Methods
    public void BlacksmithStoreOpened()
    {
        this.MMEventStartListening();
        _storeView.SetActiveStoreCanvas(true);
        // Each opening starts with no selection and no entries, so only the recipe that the
        // opening shows (with its money flag) can be selected; an Improve event before any Select
        // passes null to the view.
        _currentItemSelected = null;
        _storeView.DesactiveWholeItems();
    }
    
    /// <summary>
    /// Creates one view entry per receipt item. Each receipt item must be created only once,
    /// because the view's map adds keys with Add and rejects duplicates.
    /// </summary>
    public void CreateBlacksmithItems(BlacksmithReceipts craftableItems)
    {
        foreach (var receiptItem in craftableItems.receiptItems)
        {
            _storeView.CreateBlacksmithItems(receiptItem, craftableItems.itemCrafted);
        }
    }

    /// <summary>
    /// Hides every entry first, then reveals only those whose receipt item already has an entry;
    /// items with no entry are skipped silently.
    /// </summary>
    public void ShowCraftableItems(BlacksmithReceipts craftableItems)
    {
        _storeView.DesactiveWholeItems();
        foreach (var receiptItem in craftableItems.receiptItems)
        {
            _storeView.ShowItemAvailables(receiptItem, craftableItems.itemCrafted);
        }
    }

    /// <summary>
    /// Shows the number as text with its frame visible; for example 250 is shown as "250".
    /// </summary>
    public void ShowItemForgeValue(int value)
    {
        string forgeValue = value.ToString();
        _storeView.SetItemForgeValue(forgeValue, true);
    }
    
    /// <summary>
    /// Only true changes the shown text. False just records the flag and leaves any earlier
    /// not-enough-money message in place.
    /// </summary>
    public void ShowMoneyMessage(bool show)
    {
        _showMoneyMessage = show;
        if(show)
            _storeView.ShowNotEnoughMoney();
    }
    
    private void BlacksmithStoreClosed()
    {
        this.MMEventStopListening();
        ClearItemToForge();
        _storeView.SetActiveStoreCanvas(false);
        StoreClosedMethod();
    }

    /// <summary>
    /// Expects a non-null entry, since the sender cast in OnMMEvent gives null for any other sender
    /// type.
    /// </summary>
    private void ItemSelectedToForge(BlacksmithItemToForgeInteractable item)
    {
        _currentItemSelected = item;
        _storeView.SetItemToForge(_currentItemSelected.ItemToCraft);
        _storeView.SetActiveItemToForge(!_showMoneyMessage);
        ItemToForgeSelectedMethod(_currentItemSelected.ItemToCraft);
    }

    private void ClearItemToForge()
    {
        _storeView.ClearItemToForge();
    }
    
    private void ForgeItem()
    {
        StartForgeItemMethod();
    }
    
    private void HoverIn()
    {
        
    }
    
    private void HoverOut()
    {
        
    }
    
    
    //Events
    public void OnMMEvent(UIEvent eventType)
    {
        // The cast yields null when the sender is not an entry; only the Select branch uses it.
        var item = eventType.EventSender as BlacksmithItemToForgeInteractable;
        switch (eventType.EventType)
        {
            case UIEventTypes.HoverIn:
                HoverIn();
                break;
            case UIEventTypes.HoverExit:
                HoverOut();
                break;
            // Improve acts on the stored selection rather than on the sender, so it forges
            // whatever was last selected.
            case UIEventTypes.Improve:
                _storeView.RemoveFromItemToForge(_currentItemSelected);
                ForgeItem();
                break;
            case UIEventTypes.Select:
                ItemSelectedToForge(item);
                break;
            case UIEventTypes.Clear:
                ClearItemToForge();
                break;
            case UIEventTypes.CloseForge:
                BlacksmithStoreClosed();
                break;
        }
    }
    
    //Actions
    private void StoreClosedMethod()
    {
        StoreClosed?.Invoke();
    }
    
    private void StartForgeItemMethod()
    {
        StartForgeItem?.Invoke();
    }

    private void ItemToForgeSelectedMethod(ReceiptItem item)
    {
        ItemToForgeSelected?.Invoke(item);
    }
}
