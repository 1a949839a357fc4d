/*
 * Shows a scene object for each collectable item the player owns, driven by inventory events. The
 * first InventoryLoaded event for the collectable inventory finds that inventory for the first
 * player. It then builds the item-to-object map in the settings asset and shows or hides each
 * object by its item quantity. Later, on each Pick event, it stores the picked item and turns that
 * item's object on if the item targets the collectable inventory. Events are only heard between
 * OnEnable and OnDisable.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections.Generic;
using UnityEngine;

public class CollectableItemsManager : MonoBehaviour, MMEventListener<MMInventoryEvent>
{
    [Header("Dependencies")]
    [SerializeField] protected CollectableItemsView itemsView; 

    [Header("Settings")]
    [SerializeField] protected CollectableSettingsSO settings;
    [SerializeField] protected List<CollectableItemData> itemsData;

    /// <summary>
    /// Cached on the first initialization and reused after that; it stays null until then.
    /// </summary>
    protected Inventory _collectableInventory;
    protected InventoryItem _currentStatueItem;

    protected string _inventoryName;
    protected bool _hasInitialized;

    protected void OnEnable()
    {
        MMEventManager.StartListening<MMInventoryEvent>(this);
    }

    protected virtual void InitializeInventory()
    {
        // The inventory lookup below is keyed by the ID of the first player in LevelManager.
        string currentPlayerId = LevelManager.Instance.Players[0].PlayerID;

        if (_collectableInventory == null)
        { 
            // The inventory and its name are set only once, so later calls keep the first ones
            // found.
            _collectableInventory = Inventory.FindInventory(settings.collectableItemReference, currentPlayerId);
            _inventoryName = settings.collectableItemReference;
        }

        // The map must exist before the loop below calls UpdateView, which looks each object up in
        // it.
        settings.Initialize(itemsData);
        itemsView.Initialize(settings);

        for (int i = 0; i < itemsData.Count; i++)
        {
            InventoryItem item = itemsData[i].collectableItem;
            if (item != null)
            {
                // A quantity above zero shows the object, and zero hides it. For example, an item
                // held 0 times ends with SetActive(false).
                LoadingInventory(item, _collectableInventory.GetQuantity(item.ItemID) > 0);
            }
        }
    }

    protected virtual void LoadingInventory(InventoryItem item, bool isActive)
    {
        if(item != null)
        {
            itemsView.UpdateView(item, isActive);
        }
    }

    protected virtual void UpdateInventoryView(string inventoryName)
    {
        // Picks into any other inventory are ignored, and so is every pick that comes before
        // InitializeInventory has found the inventory.
        if (_collectableInventory != null && string.Equals(inventoryName, _inventoryName))
        {
            if(_currentStatueItem != null)
            {
                itemsView.UpdateView(_currentStatueItem, true);
            }
        }
    }

    public void OnMMEvent(MMInventoryEvent eventType)
    {
        // Only the first load of the collectable inventory builds the view; later loads are skipped.
        if(eventType.InventoryEventType == MMInventoryEventType.InventoryLoaded && eventType.TargetInventoryName == settings.collectableItemReference && !_hasInitialized)
        {
            _hasInitialized = true;
            InitializeInventory();
            return;
        }

        if (eventType.InventoryEventType == MMInventoryEventType.Pick)
        {
            _currentStatueItem = eventType.EventItem;
            // The name compared is the item's own TargetInventoryName, not the event's
            // TargetInventoryName.
            UpdateInventoryView(eventType.EventItem.TargetInventoryName);
            return;
        }
    }

    protected void OnDisable()
    {
        MMEventManager.StopListening<MMInventoryEvent>(this);
    }
}
