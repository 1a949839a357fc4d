/*
 * Listens to inventory events while enabled. On the first InventoryLoaded event, adds one of each
 * configured default item to that item's own target inventory for the level's first player.
 * HasDefaultItem lets other code look up a default item by its ID.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Grants the starter items once, when the first inventory finishes loading.
/// </summary>
public class EquipablesHandler : MonoBehaviour, MMEventListener<MMInventoryEvent>
{
    #region Fields

    [Header("Dependencies")]
    [SerializeField] private InventoryItem[] defaultItems;
    [SerializeField] private StatusDisplay weaponDisplay;
    [SerializeField] private StatusDisplay armorDisplay;

    /// <summary>
    /// Holds whichever inventory received the most recent default item.
    /// </summary>
    private Inventory _inventory;
    private bool _defaultItemsAdded;
    
    #endregion

    #region MonoBehaviour Methods

    private void OnEnable()
    {
        this.MMEventStartListening<MMInventoryEvent>();
    }

    #endregion

    #region Methods

    private void AddDefaultItems()
    {
        var id = LevelManager.Instance.Players[0].PlayerID;
        // Each item goes to the inventory it names, so the defaults can land in different
        // inventories, and an item listed twice is added twice.
        foreach (var item in defaultItems)
        {
            _inventory = Inventory.FindInventory(item.TargetInventoryName, id);
            _inventory.AddItem(item, 1);
        }
    }

    /// <summary>
    /// Linear search that returns the first default item whose ID matches. With no match it returns
    /// false and leaves the out value null.
    /// </summary>
    public bool HasDefaultItem(string itemId, out InventoryItem defaultItem)
    {
        defaultItem = null;
        foreach (var item in defaultItems)
        {
            if (item.ItemID == itemId)
            {
                defaultItem = item;
                return true;
            }
        }
        return false;
    }

    public void AddSavedItems()
    {
    }
    
    #endregion

    #region MonoBehaviour Methods

    private void OnDisable()
    {
        this.MMEventStopListening<MMInventoryEvent>();
    }

    #endregion

    #region MMEventListener

    public void OnMMEvent(MMInventoryEvent eventType)
    {
        if (!_defaultItemsAdded && eventType.InventoryEventType == MMInventoryEventType.InventoryLoaded)
        {
            // Each loaded inventory raises its own event; the flag makes the items come only once.
            _defaultItemsAdded = true;
            AddDefaultItems();
        }
    }

    #endregion
}
