/*
 * Runs the blacksmith store. The first inventory-loaded event resolves the player's inventories
 * and makes the UI build one entry per receipt. OpenForge freezes the player, gathers weapon and
 * armor items, and shows the first receipt that passes the craftability and level checks;
 * CloseForge unfreezes the player. The UI reports the selection and the forge request through
 * events. Forging checks ownership, coins and ingredients, then takes ingredients and coins, adds
 * and equips the result, and sets health. Initialize must run before the store opens, because it
 * creates the inventories, list and handler used there.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class BlacksmithStoreManager : MonoBehaviour, MMEventListener<MMInventoryEvent>, MMEventListener<UIEvent>
{
    [Header("Dependencies")] 
    [SerializeField] private BlacksmithStoreUIController uiController;
    
    [Header("Settings")] 
    [SerializeField] private BlacksmithSettingsSO settings;
    /// <summary>
    /// Receipts whose crafted item has a higher weaponLevel than this are not offered when the
    /// store opens.
    /// </summary>
    [SerializeField] private int blackSmithLevel;

    private Inventory _mainInventory;
    private Inventory _coinInventory;
    private Inventory _weaponInventory;
    private Inventory _armorInventory;
    private Inventory _keyInventory;
    private Character _character;

    private BlacksmithReceiptHandler _receiptHandler;
    /// <summary>
    /// Cleared and refilled with weapon and armor items each time the store opens.
    /// </summary>
    private List<InventoryItem> _inventoryItems;

    /// <summary>
    /// Set by the UI selection and cleared after a completed forge, so another forge needs a new
    /// selection.
    /// </summary>
    private ReceiptItem _itemToForge;
    /// <summary>
    /// Makes sure only the first InventoryLoaded event runs Initialize, so the UI entries are
    /// created once.
    /// </summary>
    private bool _hasInitialized;

    /// <summary>
    /// Each subscription made here is undone in OnDisable. ForgeItem and OnItemSelected run only
    /// through these two UI controller events.
    /// </summary>
    private void OnEnable()
    {
        this.MMEventStartListening<MMInventoryEvent>();
        this.MMEventStartListening<UIEvent>();
        uiController.StartForgeItem += ForgeItem;
        uiController.ItemToForgeSelected += OnItemSelected;
    }

    private void Initialize()
    {
        // Takes the first registered player; that player's ID decides which inventories are looked
        // up.
        _character = LevelManager.Instance.Players[0];
        GetInventories();
        _inventoryItems = new List<InventoryItem>();
        _receiptHandler = new BlacksmithReceiptHandler();
        // Creates one UI entry per receipt, in the order of the settings list.
        foreach (var item in settings.receipts)
        {
             uiController.CreateBlacksmithItems(item);
        }
    }
    /// <summary>
    /// Looks up each inventory by its configured name and the player ID, and only if it is not
    /// already cached.
    /// </summary>
    private void GetInventories()
    {
        string playerId = _character.PlayerID;
        if (_mainInventory == null)
        {
            _mainInventory = Inventory.FindInventory(settings.mainInventoryName,playerId);
        }   
        if (_coinInventory == null)
        {
            _coinInventory = Inventory.FindInventory(settings.coinsInventoryName,playerId);
        }
        if (_weaponInventory == null)
        {
            _weaponInventory = Inventory.FindInventory(settings.weaponsInventoryName,playerId);
        }
        if (_armorInventory == null)
        {
            _armorInventory = Inventory.FindInventory(settings.armorsInventoryName,playerId);
        }
        if (_keyInventory == null)
        {
            _keyInventory = Inventory.FindInventory(settings.keyInventoryName,playerId);
        }
    }
    
  
    /// <summary>
    /// The character stays frozen until a CloseForge event calls CloseBlacksmithStore.
    /// </summary>
    private void OpenBlacksmithStore()
    {
        _character.Freeze();
        _inventoryItems.Clear();
        AddItemFromMainInventory();
        AddItemFromWeaponInventory();
        AddItemFromArmorInventory();
        
        uiController.BlacksmithStoreOpened();
        // Runs on every opening, so coins and items gained since the last visit are taken into
        // account.
        VerifyReceipts();
    }

    /// <summary>
    /// Scans every main-inventory slot, skipping null (empty) slots, and keeps weapons and armor
    /// not already in the list.
    /// </summary>
    private void AddItemFromMainInventory()
    {
        for (int i = 0; i < _mainInventory.Content.Length; i++)
        {
            if (_mainInventory.Content[i] != null)
            {
                if (_mainInventory.Content[i].ItemClass == ItemClasses.Weapon &&
                    !_inventoryItems.Contains(_mainInventory.Content[i]))
                {
                    _inventoryItems.Add(_mainInventory.Content[i]);
                }

                if (_mainInventory.Content[i].ItemClass == ItemClasses.Armor &&
                    !_inventoryItems.Contains(_mainInventory.Content[i]))
                {
                    _inventoryItems.Add(_mainInventory.Content[i]);
                }
            }
        }
    }

    private void AddItemFromWeaponInventory()
    {
        // Only the first slot of this inventory is read.
        if (_weaponInventory.Content[0] != null)
        {
            _inventoryItems.Add(_weaponInventory.Content[0]); 
        }
    }
    
    private void AddItemFromArmorInventory()
    {
        if (_armorInventory.Content[0] != null)
        {
            _inventoryItems.Add(_armorInventory.Content[0]);
        }
    }

    private void AddItemFromKeyInventory()
    {
    }

    /// <summary>
    /// Tests each receipt against the armor, main, weapon and key inventories separately. The first
    /// receipt that is craftable from any of them and within the blacksmith level is shown with its
    /// cost and money message, and the loop stops there. So at most one receipt is shown per
    /// opening, and none if nothing passes.
    /// </summary>
    private void VerifyReceipts()
    {
        foreach (var receipt in settings.receipts)
        {
            bool armorCraft = _receiptHandler.ItemToCraft(_armorInventory, receipt);
            bool mainItemCraftable = _receiptHandler.ItemToCraft(_mainInventory, receipt);
            bool weaponCraftable = _receiptHandler.ItemToCraft(_weaponInventory, receipt);
            bool keyCraftable = _receiptHandler.ItemToCraft(_keyInventory, receipt);
            if ( (armorCraft || mainItemCraftable || weaponCraftable || keyCraftable) && receipt.itemCrafted.weaponLevel <= blackSmithLevel)
            {
                int value = receipt.coinsNeeded;
                uiController.ShowCraftableItems(receipt);
                // The flag is true when the player cannot pay: a cost of 50 with 30 coins gives
                // true, and with 80 coins gives false.
                uiController.ShowMoneyMessage(CompareMoney(value, _coinInventory.GetQuantity(settings.coins.ItemID)));
                uiController.ShowItemForgeValue(value);
                return;
            }
        }
    }

    /// <summary>
    /// Returns true when the cost exceeds the coins held, or when no coins are held at all. So cost
    /// 0 with 0 coins also gives true.
    /// </summary>
    private bool CompareMoney(int itemCraftValue, int inventoryMoney)
    {
        bool playerWithoutMoney = inventoryMoney <= 0;
        return itemCraftValue > inventoryMoney || playerWithoutMoney;
    }

    private void OnItemSelected(ReceiptItem item)
    {
        _itemToForge = null;
        _itemToForge = item;
    }

    /// <summary>
    /// Forges the selected item only if it is absent from all four inventories, the coins cover the
    /// receipt cost, and each ingredient's required count is met. Any failed check returns silently
    /// and keeps the selection.
    /// </summary>
    private void ForgeItem()
    {
        if (_itemToForge != null)
        {
            InventoryItem item = _itemToForge.inventoryItem;
            // An item with no receipt of its own falls back to the first receipt, whose cost and
            // ingredients then apply.
            BlacksmithReceipts receipt = settings.GetReceipt(item);
            
            //If inventory contains item to craft, dont craft.
            if (InventoryContainsItem(_mainInventory, item) || InventoryContainsItem(_weaponInventory, item) ||
                InventoryContainsItem(_armorInventory, item) || InventoryContainsItem(_keyInventory, item))
            {
                return;
            }
            //If player doesent have enough money, dont craft
            if (_coinInventory.GetQuantity(settings.coins.ItemID) < receipt.coinsNeeded)
            {
                return;
            }
            //If player doesent hold every ingredient in its quantity, dont craft
            foreach (ReceiptItem ingredient in receipt.receiptItems)
            {
                string id = ingredient.inventoryItem.ItemID;
                // Counts are summed over the four inventories: needing 3 with 2 in main and 1 in
                // weapon passes.
                if (_mainInventory.GetQuantity(id) + _weaponInventory.GetQuantity(id) + _armorInventory.GetQuantity(id) + _keyInventory.GetQuantity(id) < ingredient.itemQuantity)
                {
                    return;
                }
            }
            
            // Reached only after every check above passes; ingredients are taken first, then
            // coins, then the forged item is added.
            RemoveItemsFromInventory(receipt);
            RemoveMoneyFromInventory(receipt);
            AddItemForgedToInventory(_itemToForge);
        }
    }
    
    /// <summary>
    /// Takes each ingredient's whole required quantity from the first inventory, in main, weapon,
    /// armor, key order, that holds that item at all.
    /// </summary>
    private void RemoveItemsFromInventory(BlacksmithReceipts receipt)
    {
        foreach (ReceiptItem item in receipt.receiptItems)
        {
            int itemQuantityNeeded = item.itemQuantity;
                
            if (InventoryContainsItem(_mainInventory, item.inventoryItem))
            {
                _mainInventory.RemoveItemByID(item.inventoryItem.ItemID,itemQuantityNeeded);
            }
            else if (InventoryContainsItem(_weaponInventory, item.inventoryItem))
            {
                _weaponInventory.RemoveItemByID(item.inventoryItem.ItemID,itemQuantityNeeded);
            }
            else if (InventoryContainsItem(_armorInventory, item.inventoryItem))
            {
                _armorInventory.RemoveItemByID(item.inventoryItem.ItemID,itemQuantityNeeded);
            }
            else if (InventoryContainsItem(_keyInventory, item.inventoryItem))
            {
                _keyInventory.RemoveItemByID(item.inventoryItem.ItemID,itemQuantityNeeded);
            }
        }
    }
    
    private void RemoveMoneyFromInventory(BlacksmithReceipts receipt)
    {
        string playerId = _character.PlayerID;
        // Coins are taken through an inventory Pick event that carries the negative cost,
        // addressed to the coin inventory by name and to this player.
        MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _coinInventory.name, settings.coins, -receipt.coinsNeeded, 0, playerId, ItemSourceType.StorePurchase);
    }

    /// <summary>
    /// Armor is added singly to the armor inventory and equipped from slot 0. A weapon is added
    /// singly to main and equipped, then slot 0 of the weapon inventory is equipped too. Any other
    /// class goes to main in the receipt's quantity. Every class then updates health and clears the
    /// selection.
    /// </summary>
    private void AddItemForgedToInventory(ReceiptItem item)
    {
        switch (item.inventoryItem.ItemClass)
        {
            case ItemClasses.Armor:
                _armorInventory.AddItem(item.inventoryItem, 1);
                _armorInventory.EquipItem(item.inventoryItem, 0, null);
                break;
            case ItemClasses.Weapon:
                // Added to the main inventory first, then equipped from the slot it landed in.
                _mainInventory.AddItem(item.inventoryItem, 1);
                List<int> slots = _mainInventory.InventoryContains(item.inventoryItem.ItemID);
                _mainInventory.EquipItem(item.inventoryItem, slots.Count > 0 ? slots[0] : 0, null);
                _weaponInventory.EquipItem(item.inventoryItem, 0, null);
                break;
            default:
                _mainInventory.AddItem(item.inventoryItem, item.itemQuantity);
                break;
        }
        
        AddToHealth(item);
        ForgedCompleted();
    }

    private bool InventoryContainsItem(Inventory inventory, InventoryItem item)
    {
        return inventory.InventoryContains(item.ItemID).Count > 0;
    }
    
    private void CloseBlacksmithStore()
    {
        _character.UnFreeze();
    }

    /// <summary>
    /// Replaces maximum and initial health with the forged item's configured value rather than
    /// adding to them, then heals by that same amount.
    /// </summary>
    private void AddToHealth(ReceiptItem item)
    {
        int health = settings.GetHealthData(item);
        
        _character.CharacterHealth.MaximumHealth = health;
        _character.CharacterHealth.InitialHealth = health;
        _character.CharacterHealth.ReceiveHealth(health, gameObject);
    }

    private void ForgedCompleted()
    {
        _itemToForge = null;
    }

    /// <summary>
    /// Only the first InventoryLoaded event initializes the store; all other inventory events are
    /// ignored.
    /// </summary>
    public void OnMMEvent(MMInventoryEvent eventType)
    {
        if (!_hasInitialized && eventType.InventoryEventType == MMInventoryEventType.InventoryLoaded)
        {
            _hasInitialized = true;
            Initialize();
        }
    }

    /// <summary>
    /// OpenForge and CloseForge are handled separately, and other UI event types do nothing here.
    /// </summary>
    public void OnMMEvent(UIEvent eventType)
    {
        if (eventType.EventType == UIEventTypes.OpenForge)
        {
            OpenBlacksmithStore();
        }
        
        if (eventType.EventType == UIEventTypes.CloseForge)
        {
            CloseBlacksmithStore();
        }

    }
    

    private void OnDisable()
    {
        this.MMEventStopListening<MMInventoryEvent>();
        this.MMEventStopListening<UIEvent>();
        
        uiController.StartForgeItem -= ForgeItem;
        uiController.ItemToForgeSelected -= OnItemSelected;
    }
}
