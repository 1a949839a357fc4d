/*
 * Runs the bank store, where the player picks one of their investments and mortgages it.
 * OpenBankStore opens the store UI, raises "StoreOpens" and starts listening for UI events, and
 * CloseBankStore reverses all three. While the store is open, Select and Mortgage clicks record
 * the clicked entry and its item; Mortgage then raises a BankEvent for that item and clears the
 * selection. Inventory events are heard from OnEnable to OnDisable, and only the first
 * InventoryLoaded reaches Initialize, guarded by _loaded.
 */
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using System.Collections.Generic;



public class BankManager : MonoBehaviour, MMEventListener<MMInventoryEvent>,MMEventListener<UIEvent>
{
   [Header("Dependencies")] 
   [SerializeField] private InvestmentItem investmentReference;
   [SerializeField] private BankStoreUIController bankStoreUIController;
   
   private InvestData _inventoryItem;
   private InvestmentDisplayTemplate _currentSelection;
   private bool _loaded;

   #region EventListeners

   private void OnEnable()
    {
        this.MMEventStartListening<MMInventoryEvent>();
    }
    
    /// <summary>
    /// UI events are subscribed only here, so select, mortgage and close clicks have no effect
    /// while the store is closed.
    /// </summary>
    public void OpenBankStore(List<InvestData> items)
    {
        bankStoreUIController.OpenStore(items);
        MMGameEvent.Trigger("StoreOpens");
        this.MMEventStartListening<UIEvent>();
    }

    private void CloseBankStore()
    {
        bankStoreUIController.CloseStore();
        // The selection is cleared so a later Mortgage cannot act on an entry from an earlier
        // visit.
        _inventoryItem = null;
        _currentSelection = null;
        MMGameEvent.Trigger("StoreCloses");
        this.MMEventStopListening<UIEvent>();
    }

    private void Initialize()
    {
        var playerID = LevelManager.Instance.Players[0].PlayerID;
        string itemEquipmentInventory = investmentReference.TargetEquipmentInventoryName;

    }

    private void MortgageInvestment()
    {
        // With no selection this does nothing, so no BankEvent is raised.
        if (_inventoryItem != null)
        {
            BankEvent.Trigger(BankTransactionsTypes.Mortgage,_inventoryItem);
            _currentSelection.DesactiveInvestmentInteraction();
            _inventoryItem = null;
            _currentSelection = null;
        }
       
    }

    /// <summary>
    /// The previous entry is unhighlighted first, so at most one entry shows the mortgage option at
    /// a time.
    /// </summary>
    private void SelectCurrentInvestment(UIEvent eventType)
    {
        if (_currentSelection != null)
        {
            _currentSelection.DesactivateMortgage();
        }
        
        // GetComponentInParent searches the sender and then its ancestors, so any child element of
        // a display template can raise the event.
        _currentSelection = eventType.EventSender.GetComponentInParent<InvestmentDisplayTemplate>();
        _currentSelection.ActivateMortgage();
        _inventoryItem = _currentSelection.Item;
    }
    
    #endregion

    #region MMEventLists
    
    public void OnMMEvent(MMInventoryEvent eventType)
    {
        if (eventType.InventoryEventType == MMInventoryEventType.InventoryLoaded && !_loaded)
        {
            _loaded = true;
            Initialize();
        }        
    }
    
    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            case UIEventTypes.Select:
                SelectCurrentInvestment(eventType);
                break;
            // The clicked entry is selected first, so the mortgage applies to it even when it was
            // not selected before.
            case UIEventTypes.Mortgage:
                SelectCurrentInvestment(eventType);
                MortgageInvestment();
                break;
            case UIEventTypes.CloseBank:
                CloseBankStore();
                break;
        }
    }
    
    /// <summary>
    /// Both subscriptions are dropped, which also covers disabling the object while the store is
    /// still open.
    /// </summary>
    private void OnDisable()
    {
        this.MMEventStopListening<MMInventoryEvent>();
        this.MMEventStopListening<UIEvent>();
    }

    #endregion
}
