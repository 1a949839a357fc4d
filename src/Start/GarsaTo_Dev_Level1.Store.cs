/*
 * Prices the potion, the armour and a new usable Pan item, lists the store's stock in
 * StorageSettingsSO, builds a row template under prefabs and the store screen's panels and
 * buttons, and hands all of them to a StoreManager. The StoreManager stays active while its screen
 * starts hidden. BuildForge then adds a forged sword, one recipe that turns a sword and 4 coins
 * into it, the forge view with its templates, and a BlacksmithStoreManager that gets the view's
 * controller. Buttons built with Interactable and ForgeItem carry a UIEventTypes action rather
 * than an onClick listener.
 */
using System.Collections.Generic;
using GallaTix.GarsaTo.Handlers;
using GallaTix.GarsaTo.UI;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level 1's store (opened by the Villager's talk or Lua ShowStore()), with the boost food "Pan" for sale, and the
/// blacksmith's forge that the store's forge button opens.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildStore()
    {
        // Store prices: potion 2, armour 5, and Pan 3 below.
        potion.PrizeInStore = 2;
        armor.PrizeInStore = 5;
        var pan = Item<InventoryEngineHealthExtended>("Pan", "Pan", MainInventory, 10);
        pan.Usable = true;
        // HealthBonus 10 matches the description's 10 health; attackBonus 5 lasts for timeBoosting
        // 3.
        pan.HealthBonus = 10;
        pan.attackBonus = 5;
        pan.timeBoosting = 3;
        pan.PrizeInStore = 3;
        pan.Description = "Recupera 10 de vida y sube el ataque por un rato";
        availableItems.Add(pan);

        var settings = ScriptableObject.CreateInstance<StorageSettingsSO>();
        settings.items = new List<StoreItemData> { new StoreItemData { item = potion }, new StoreItemData { item = pan } };
        // The store deals in common coins, not orc coins.
        settings.storeMoney = MoneyType.Common;
        settings.moneyScalizerMultiplier = 0.5f;
        settings.itemScalizationMultiplier = 1;

        // one row of a list; a row is clicked by the item name it shows
        var row = Add<StoreItemTemplate>("StoreItem", prefabs.transform);
        Set(row, "itemButton", row.gameObject.AddComponent<Button>());
        Set(row, "itemName", UIText("ItemName", row.transform));
        Set(row, "itemPrice", UIText("ItemPrice", row.transform));
        Set(row, "actionBtn", UIText("ItemAction", row.transform));
        Set(row, "itemImage", Add<Image>("ItemImage", row.transform));
        // The panel holds one label for each money type and a text for the money still missing; it
        // stays hidden until a row needs it.
        row.notEnoughMoneyPanel = Object("NotEnoughMoney", row.transform);
        row.notEnoughTypeMoneyCommon = UIText("MissingCoins", row.notEnoughMoneyPanel.transform, "Monedas").gameObject;
        row.notEnoughTypeMoneyORC = UIText("MissingOrcCoins", row.notEnoughMoneyPanel.transform, "Monedas orco").gameObject;
        row.leftMoneyText = UIText("LeftMoney", row.notEnoughMoneyPanel.transform);
        row.notEnoughMoneyPanel.SetActive(false);

        // The store stays active, so that Lua ShowStore() is registered; its screen is what opens and closes.
        var store = Add<StoreManager>("StoreManager");
        var screen = Object("Store", canvas);
        var selection = Object("StoreSelectionPanel", screen.transform);
        var list = Object("StoreItemsPanel", screen.transform);
        var items = Add<ScrollRect>("StoreItemsList", list.transform);
        var scroll = items.gameObject.AddComponent<ScrollRectController>();
        Set(scroll, "scrollRect", items);
        // Both arrows call the ScrollRectController that owns the list's ScrollRect.
        UIButton("ScrollUpButton", list.transform, "▲").onClick.AddListener(scroll.ScrollUp);
        UIButton("ScrollDownButton", list.transform, "▼").onClick.AddListener(scroll.ScrollDown);
        var picker = Add<ItemPicker>("StorePicker", store.transform);
        picker.DisableObjectWhenDepleted = false;
        Set(store, "storageSettings", settings);
        // The cast holds because a ScrollRect needs a RectTransform on its object.
        Set(store, "itemsContainer", (RectTransform)items.transform);
        Set(store, "storeGameObject", screen);
        Set(store, "selectionPanel", selection);
        Set(store, "buyItemsPanel", list);
        Set(store, "openStore", UIButton("OpenStoreButton", screen.transform, "Tienda"));
        Set(store, "buyButton", UIButton("BuyButton", selection.transform, "Comprar"));
        Set(store, "sellButton", UIButton("SellButton", selection.transform, "Vender"));
        // The forge button raises UIEventTypes.OpenForge instead of using an onClick listener.
        Set(store, "forgeButton", Interactable("ForgeButton", selection.transform, "Herrería", UIEventTypes.OpenForge));
        Set(store, "exitButton", UIButton("ExitStoreButton", selection.transform, "Salir"));
        Set(store, "titleStore", UIText("StoreTitle", list.transform));
        Set(store, "functionText", UIText("StoreFunction", list.transform));
        Set(store, "buyButton2", UIButton("BuyListButton", list.transform, "Comprar"));
        Set(store, "sellButton2", UIButton("SellListButton", list.transform, "Vender"));
        Set(store, "exitButton2", UIButton("ExitListButton", list.transform, "Salir"));
        Set(store, "itemPrototype", row);
        Set(store, "moneyHandler", money);
        Set(store, "inputManager", GameObject.Find("InputManager").GetComponent<InputManager>());
        Set(store, "itemPicker", picker);
        Set(store, "questAlert", canvas.Find("QuestMessages").GetComponent<UI_Quests>());
        Set(store, "playerInventory", mainInventory);
        // The starting sword's ItemID is listed as restricted; the same sword is the forge
        // recipe's ingredient.
        Set(store, "restrictedInventoryItems", new List<string> { sword.ItemID });
        screen.transform.Find("OpenStoreButton").gameObject.SetActive(false); // talking to the Villager opens the store
        screen.SetActive(false);
        // When the Villager's talk ends, the store opens, and the VillagerGear quest also starts
        // from the same event.
        npcs.Find("Villager").GetComponent<DialogueZone>().OnDialogueFinished.AddListener(store.ShowStore);

        BuildForge();
    }

    /// <summary>The forge: one recipe, the sword made into a forged sword that raises the maximum health.</summary>
    void BuildForge()
    {
        var forgedWeapon = Add<MeleeWeapon>("ForgedSwordWeapon", prefabs.transform);
        // Every hit deals 20; weaponDamage on the item below repeats the same 20.
        forgedWeapon.MinDamageCaused = forgedWeapon.MaxDamageCaused = 20;
        var forged = Item<WeaponInventory>("ForgedSword", "Espada forjada", MainInventory, 1);
        forged.Equippable = true;
        forged.ItemClass = ItemClasses.Weapon;
        forged.TargetEquipmentInventoryName = WeaponInventory;
        forged.EquippableWeapon = forgedWeapon;
        forged.weaponDamage = 20;
        availableItems.Add(forged);

        var recipe = ScriptableObject.CreateInstance<BlacksmithReceipts>();
        // The recipe takes one sword and 4 coins and makes one forged sword. Through
        // receiptHealthData, the same recipe is tied to healthLevel 150.
        recipe.coinsNeeded = 4;
        recipe.itemCrafted = new ReceiptItem { itemQuantity = 1, inventoryItem = forged };
        recipe.receiptItems = new List<ReceiptItem> { new ReceiptItem { itemQuantity = 1, inventoryItem = sword } };
        var settings = ScriptableObject.CreateInstance<BlacksmithSettingsSO>();
        // The names must match the inventories the level is built with, since the blacksmith looks
        // them up by name.
        settings.coinsInventoryName = CoinInventory;
        settings.weaponsInventoryName = WeaponInventory;
        settings.armorsInventoryName = ArmorInventory;
        settings.mainInventoryName = MainInventory;
        settings.keyInventoryName = KeyInventory;
        settings.receipts = new List<BlacksmithReceipts> { recipe };
        settings.receiptHealthData = new List<HealthForgedData> { new HealthForgedData { itemForged = recipe, healthLevel = 150 } };
        settings.coins = coin;
        var texts = ScriptableObject.CreateInstance<BlacksmithStoreSettingsSO>();
        texts.initialMessage = "Elige lo que quieres forjar";
        texts.forgedItemMessage = "Forjaste";
        texts.notEnoughMoneyMessage = "No tienes monedas suficientes";

        // a recipe's ingredient; a row is clicked by the ingredient name it shows
        var template = ForgeItem("ForgeItem", prefabs.transform, UIEventTypes.Select);

        var forge = Add<BlacksmithStoreUIView>("Forge", canvas);
        var frame = Object("ForgeFrame", forge.transform);
        var valueFrame = Object("ForgeValueFrame", frame.transform);
        Set(forge, "storeCanvas", frame.transform);
        Set(forge, "itemsContainer", (RectTransform)Object("ForgeItems", frame.transform).transform);
        Set(forge, "itemTemplate", template);
        Set(forge, "itemToForge", ForgeItem("ItemToForge", frame.transform, UIEventTypes.Clear));
        Set(forge, "closeStoreButton", Interactable("CloseForgeButton", frame.transform, "Cerrar", UIEventTypes.CloseForge));
        Set(forge, "forgeButton", Interactable("ForgeItemButton", frame.transform, "Forjar", UIEventTypes.Improve));
        Set(forge, "forgedValueFrame", valueFrame.transform);
        Set(forge, "forgedSignText", Text("ForgeSign", frame.transform));
        Set(forge, "forgedStateText", Text("ForgeState", frame.transform));
        Set(forge, "itemForgeValueText", Text("ForgeValue", valueFrame.transform));
        Set(forge, "uiSettings", texts);
        // The controller sits on the view's object and is the one BlacksmithStoreManager gets as
        // uiController.
        var presenter = forge.gameObject.AddComponent<BlacksmithStoreUIController>();

        var blacksmith = Add<BlacksmithStoreManager>("BlacksmithStoreManager");
        Set(blacksmith, "uiController", presenter);
        Set(blacksmith, "settings", settings);
    }

    static BlacksmithItemToForgeInteractable ForgeItem(string name, Transform parent, UIEventTypes action)
    {
        var item = Add<BlacksmithItemToForgeInteractable>(name, parent);
        // Each forge item gets its own action asset, so the template and ItemToForge can carry
        // different actions.
        var so = ScriptableObject.CreateInstance<ButtonInteractableActionSO>();
        so.buttonAction = action;
        item.SetButtonAction(so);
        Set(item, "itemImage", Add<Image>(name + "Image", item.transform));
        Set(item, "itemNametext", Text(name + "Name", item.transform));
        return item;
    }
}
