/*
 * Runs an in-game shop that buys and sells inventory items for one of two currencies, with prices
 * raised by a day-based scaler. SetStorageData loads the item list, currency and scaler from a
 * StorageSettingsSO, and each night event bumps the day and reloads it. The store opens from a
 * button or a ShowStore Lua call, and a mode button fills the item list. Clicking an entry either
 * charges the wallet and picks the item, or pays out and removes one unit. Every price shown,
 * checked, charged or paid uses one formula: add the scaler's amount to the base price, then apply
 * the orc and scalization multipliers unless the orc multiplier is zero.
 */
using GallaTix.GarsaTo.UI;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.Handlers
{
    public class StoreManager : MonoBehaviour, MMEventListener<TimeOfDayEvent>
    {
        /// Items:
        [Header("Items")]
        [SerializeField]
        private StorageSettingsSO storageSettings;
        /// UI Provisional:
        [Header("UI Provisional")]
        [SerializeField]
        private RectTransform itemsContainer;
        [SerializeField]
        private GameObject storeGameObject;
        [SerializeField]
        private GameObject selectionPanel;
        [SerializeField]
        private GameObject buyItemsPanel;
        [SerializeField]
        private Button openStore;
        [SerializeField]
        private Button sellButton;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Button exitButton;
        [SerializeField]
        private Button exitButton2;
        [SerializeField]
        private Button buyButton2;
        [SerializeField]
        private Button sellButton2;
        [SerializeField]
        private BaseElementInteractable forgeButton;

        /// Handlers:
        [Header("Handlers")]
        [SerializeField]
        private StoreItemTemplate itemPrototype;
        [SerializeField]
        private MoneyHandler moneyHandler;
        [SerializeField]
        private InputManager inputManager;
        [SerializeField]
        private ItemPicker itemPicker;
        [SerializeField]
        private UI_Quests questAlert;

        // Handling Divided Inventory
        [SerializeField]
        private Inventory playerInventory;
        /// <summary>
        /// Item IDs listed here never appear in the sell list.
        /// </summary>
        [SerializeField]
        private List<string> restrictedInventoryItems;

        // Current Page Media
        [SerializeField]
        private UnityEngine.UI.Text titleStore;
        [SerializeField]
        private UnityEngine.UI.Text functionText;
        [SerializeField]
        private bool hideForgeButton;

        // Local Info
        private StorageSettingsSO _currentStorageData;
        /// <summary>
        /// Rebuilt by SetStorageData from the settings' multiplier and _currentDay, so it reflects
        /// the day on which it was built.
        /// </summary>
        private MoneyItemScalizerValues _moneyScalizer;
        /// <summary>
        /// A copy of the settings' item list in its original order; the buy list shows one entry
        /// per element.
        /// </summary>
        private StoreItemData[] _storeItems;
        private MoneyType _storeCurrency;
        private StoreType storeType;
        private int _currentDay;
        private void Awake()
        {
            // Both panels start hidden; Show opens the selection panel first.
            selectionPanel.SetActive(false);
            buyItemsPanel.SetActive(false);
            _currentDay = 0;
        }
        private void OnEnable()
        {
            this.MMEventStartListening();
            // Makes ShowStore callable from Dialogue System Lua, so a conversation can open the
            // store; OnDisable removes the registration.
            Lua.RegisterFunction("ShowStore", this, SymbolExtensions.GetMethodInfo(() => ShowStore()));
        }
        private void Start()
        {
            openStore.onClick.AddListener(Show);
            exitButton.onClick.AddListener(Hide);
            exitButton2.onClick.AddListener(Hide);
            buyButton.onClick.AddListener(() => { SetStoreMode(StoreType.Buy); });
            sellButton.onClick.AddListener(() => { SetStoreMode(StoreType.Sell); });
            buyButton2.onClick.AddListener(() => { SetStoreMode(StoreType.Buy); });
            sellButton2.onClick.AddListener(() => { SetStoreMode(StoreType.Sell); });
            forgeButton.SetActive(true);
            // This must run before any list is filled, because pricing reads _currentStorageData
            // and _moneyScalizer.
            SetStorageData(storageSettings);
        }

        private void SetStoreMode(StoreType type)
        {
            storeType = type;
            selectionPanel.SetActive(false);
            buyItemsPanel.SetActive(true);
            // The list is rebuilt on every mode switch, since buy and sell show different items
            // and use different click handlers.
            PopupateItemsList();
            if (type == StoreType.Buy)
            {
                functionText.text = "Comprar";
                titleStore.text = "SELECCIONA EL ITEM QUE DESEES COMPRAR";
            }
            else if (type == StoreType.Sell)
            {
                functionText.text = "Vender";
                titleStore.text = "SELECCIONA EL ITEM QUE DESEES VENDER";
            }
        }

        private void PopupateItemsList()
        {
            // Old entries are destroyed before new ones are added, so entries and click handlers
            // from the previous mode do not linger.
            foreach (Transform child in itemsContainer.transform)
            {
                Destroy(child.gameObject);
            }

            if (storeType == StoreType.Buy)
            {
                foreach (StoreItemData itemData in _storeItems)
                {
                    StoreItemTemplate itemUI = Instantiate(itemPrototype, itemsContainer);

                    // The item asset's PrizeInStore is overwritten only while Show reads it, then
                    // put back. The template displays the scaled price while the stored base price
                    // stays unscaled for the next calculation. Example: base 100, scaler adds 20,
                    // orc multiplier 2, scalization multiplier 3 gives 120 / 2 * 3 = 180 on
                    // screen, and 100 is restored.
                    var prize = itemData.item.PrizeInStore;
                    var moneyScaled = ConvertItemPrizeScalized(itemData);
                    itemData.item.PrizeInStore =
                        _currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier;

                    itemUI.Show(itemData, "Comprar");

                    itemData.item.PrizeInStore = prize;

                    itemUI.OnItemClicked += BuyItemClicked;
                }
            }
            else if (storeType == StoreType.Sell)
            {
                foreach (InventoryItem inventoryItem in playerInventory.Content)
                {
                    // Empty slots, unnamed items and restricted IDs are skipped.
                    if (inventoryItem == null || string.IsNullOrEmpty(inventoryItem.ItemName) || restrictedInventoryItems.Contains(inventoryItem.ItemID)) continue;
                    // Each inventory item is wrapped in a fresh StoreItemData, so sell entries are
                    // not tied to the store's own item list.
                    StoreItemData itemData = new StoreItemData();
                    itemData.item = inventoryItem;

                    var prize = itemData.item.PrizeInStore;
                    var moneyScaled = ConvertItemPrizeScalized(itemData);
                    itemData.item.PrizeInStore =
                        _currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier;

                    StoreItemTemplate itemUI = Instantiate(itemPrototype, itemsContainer);
                    itemUI.Show(itemData, "Vender");
                    itemData.item.PrizeInStore = prize;

                    itemUI.OnItemClicked += SellItemClicked;
                }
            }
        }

        private void SellItemClicked(StoreItemData itemData, StoreItemTemplate template)
        {
            // The payout is the scaled price that the list displayed.
            AddMoneyToWallet(itemData);
            // The inventory event needs a player ID; the first player in the level is used.
            string id = LevelManager.Instance.Players[0].PlayerID;

            // A Pick event with quantity -1 removes the unit, so inventory listeners see the sale
            // as a pick.
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, playerInventory.name, itemData.item, -1, 0, id);
            questAlert.ShowQuestMessage("Item vendido: " + itemData.item.ItemName, 2);

            // The list is rebuilt after the sale so it matches the inventory.
            PopupateItemsList();
        }

        /// <summary>
        /// Pays out in the store's currency, using the same formula as the price shown in the sell
        /// list; any other currency value pays nothing.
        /// </summary>
        private void AddMoneyToWallet(StoreItemData itemData)
        {
            int moneyScaled = ConvertItemPrizeScalized(itemData);
            switch (_storeCurrency)
            {
                case MoneyType.Common:
                    moneyHandler.AddMoney(_currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier, ItemSourceType.BuyInStore);
                    break;
                case MoneyType.Orc:
                    moneyHandler.AddOrcMoney(_currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier, ItemSourceType.BuyInStore);
                    break;
                default:
                    break;
            }
        }

        private void BuyItemClicked(StoreItemData itemData, StoreItemTemplate template)
        {
            // SelectingStoreMoney returns false for a currency other than Common or Orc, so such a
            // purchase is always refused.
            if (!SelectingStoreMoney(itemData))
            {
                StartCoroutine(ShowNotEnoughMoneyPanel(itemData, template));
                return;
            }
            // Money is taken before the item is added. The shared ItemPicker is reused by swapping
            // its Item and reinitializing it before Pick.
            TakeMoneyFromWallet(itemData);
            itemPicker.Item = itemData.item;
            itemPicker.Initialization();
            itemPicker.Pick();
            questAlert.ShowQuestMessage("Item Comprado: " + itemData.item.ItemName, 2);
        }

        private IEnumerator ShowNotEnoughMoneyPanel(StoreItemData itemData, StoreItemTemplate template)
        {
            // The shortfall is moneyScaled minus the current balance; for example moneyScaled 120
            // with 50 coins shows "+70". After 5 seconds all three panel parts are hidden again,
            // even for an unmatched currency.
            int moneyScaled = ConvertItemPrizeScalized(itemData);
            switch (_storeCurrency)
            {
                case MoneyType.Common:
                    template.notEnoughMoneyPanel.SetActive(true);
                    template.notEnoughTypeMoneyCommon.SetActive(true);
                    template.notEnoughTypeMoneyORC.SetActive(false);
                    template.leftMoneyText.text = "+" + (moneyScaled - moneyHandler.CoinsQuantity).ToString();
                    break;
                case MoneyType.Orc:
                    template.notEnoughMoneyPanel.SetActive(true);
                    template.notEnoughTypeMoneyCommon.SetActive(false);
                    template.notEnoughTypeMoneyORC.SetActive(true);
                    template.leftMoneyText.text = "+" + (moneyScaled - moneyHandler.OrcCoinsQuantity).ToString();
                    break;
                default:
                    break;
            }
            yield return new WaitForSeconds(5f);
            template.notEnoughMoneyPanel.SetActive(false);
            template.notEnoughTypeMoneyCommon.SetActive(false);
            template.notEnoughTypeMoneyORC.SetActive(false);
        }
        /// <summary>
        /// Compares the fully scaled price with the balance of the store's currency; for example a
        /// price of 180 against 200 coins passes.
        /// </summary>
        private bool SelectingStoreMoney(StoreItemData itemData)
        {
            bool hasEnoughMoney = false;
            int moneyScaled = ConvertItemPrizeScalized(itemData);
            switch (_storeCurrency)
            {
                case MoneyType.Common:
                    hasEnoughMoney = HasEnoughMoney(_currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier, moneyHandler.CoinsQuantity);
                    break;
                case MoneyType.Orc:
                    hasEnoughMoney = HasEnoughMoney(_currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier, moneyHandler.OrcCoinsQuantity);
                    break;
                default:
                    break;
            }
            return hasEnoughMoney;
        }
        private int ConvertItemPrizeScalized(StoreItemData itemData)
        {
            // Adds the scaler's amount for the base price to the base price itself, for example
            // 100 plus 20 gives 120; the callers apply the orc and scalization multipliers.
            return itemData.item.PrizeInStore + GetMoneyMultiplier(itemData.item.PrizeInStore);
        }
        private bool HasEnoughMoney(int itemPrize, int inventoryMoney)
        {
            return itemPrize <= inventoryMoney;
        }
        private void TakeMoneyFromWallet(StoreItemData itemData)
        {
            int moneyScaled = ConvertItemPrizeScalized(itemData);
            ItemSourceType itemSourceType = ItemSourceType.BuyInStore;
            switch (_storeCurrency)
            {
                case MoneyType.Common:
                    moneyHandler.LessMoney(_currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier, itemSourceType);
                    break;
                case MoneyType.Orc:
                    moneyHandler.LessOrcMoney(_currentStorageData.orcItemPrizeMultiplier == 0 ?
                        moneyScaled : moneyScaled / _currentStorageData.orcItemPrizeMultiplier * _currentStorageData.itemScalizationMultiplier, itemSourceType);
                    break;
                default:
                    break;
            }
        }
        private int GetMoneyMultiplier(int itemValue)
        {
            return _moneyScalizer.GetValueScalized(itemValue);
        }
        public void Show()
        {
            // Gameplay input detection is off while the store is open; Hide turns it back on.
            inputManager.InputDetectionActive = false;
            storeGameObject.SetActive(true);
            selectionPanel.SetActive(true);
            buyItemsPanel.SetActive(false);
            // Each opening shows or hides the forge button according to hideForgeButton,
            // overriding the state set in Start.
            forgeButton.SetActive(!hideForgeButton);
            forgeButton.gameObject.SetActive(!hideForgeButton);
            MinigameTutorialEvent.Trigger(MinigameTutorialType.ShowInstructions);
            // Other listeners are told the store opened; Hide sends the matching close event.
            MMGameEvent.Trigger("StoreOpens");
        }
        /// <summary>
        /// The parameterless method that OnEnable registers with Lua.
        /// </summary>
        public void ShowStore()
        {
            Show();
        }
        public void SetStorageData(StorageSettingsSO storageData)
        {
            _currentStorageData = storageData;
            _storeCurrency = _currentStorageData.storeMoney;
            // Copying into a new array replaces any earlier item set.
            _storeItems = new StoreItemData[_currentStorageData.items.Count];
            for (int index = 0; index < _currentStorageData.items.Count; index++)
            {
                _storeItems[index] = _currentStorageData.items[index];
            }
            _moneyScalizer = new MoneyItemScalizerValues(_currentStorageData.moneyScalizerMultiplier, _currentDay);
        }

        private void Hide()
        {
            inputManager.InputDetectionActive = true;
            storeGameObject.SetActive(false);
            MinigameTutorialEvent.Trigger(MinigameTutorialType.HideInstructions);
            MMGameEvent.Trigger("StoreCloses");
        }
        public void OnMMEvent(TimeOfDayEvent eventType)
        {
            // Only the Night event advances the day; other times of day are ignored.
            if (eventType.EventType == TimeOfDay.Night)
            {
                // The scaler is rebuilt for the new day; prices already displayed are not refreshed.
                _currentDay++;
                SetStorageData(storageSettings);
            }
        }
        private void OnDisable()
        {
            this.MMEventStopListening();
            Lua.UnregisterFunction("ShowStore");
        }
    }
}
