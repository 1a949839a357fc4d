/*
 * After CheckForItems is called, watches inventory changes until one specific item appears in the
 * player's main inventory. It then equips that item, adds one to the weapon inventory, removes one
 * from the main inventory and stops listening. Both inventories are found by name for the level's
 * first player and cached after the first lookup.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class InventoryChecker: MonoBehaviour, MMEventListener<MMInventoryEvent>
{
    private Inventory _mainInventory;
    private Inventory _weaponInventory;
    private Character _character;
    
    public void CheckForItems()
    {
        this.MMEventStartListening<MMInventoryEvent>();
        GetInventories();
    }

    private void GetInventories()
    {
        _character = LevelManager.Instance.Players[0];
        var playerId = _character.PlayerID;

        if (_mainInventory == null)
        {
            _mainInventory = Inventory.FindInventory("KoalaMainInventory", playerId);
        }
        
        if (_weaponInventory == null)
        {
            _weaponInventory = Inventory.FindInventory("KoalaWeaponInventory", playerId);
        }
    }

    public void OnMMEvent(MMInventoryEvent eventType)
    {
        if (eventType.InventoryEventType == MMInventoryEventType.ContentChanged)
        {
            // InventoryContains gives the slot indexes that hold this item ID; only the first one
            // is used.
            List<int> collectedKnife = _mainInventory.InventoryContains("Cash_PeinillaCortaRemade");
            if (collectedKnife.Count > 0)
            {
                InventoryItem collectedItem = _mainInventory.Content[collectedKnife[0]];
                // The item is equipped before it moves, and listening stops last, so this runs
                // once per CheckForItems call.
                collectedItem.Equip(_character.PlayerID);
                _weaponInventory.AddItem(collectedItem, 1);
                _mainInventory.RemoveItemByID(collectedItem.ItemID, 1);
                StopCheking();
            }
        }
    }

    private void StopCheking()
    {
        this.MMEventStopListening<MMInventoryEvent>();
    }
}
