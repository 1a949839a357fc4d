/*
 * Tracks two currencies, ordinary coins and orc coins. Each is a stack of a reference
 * InventoryItem, held in an inventory found by that item's target inventory name and the first
 * player's ID. Adding or taking money triggers an MMInventoryEvent of type Pick with a positive or
 * negative quantity for the inventory engine to apply. The resulting ContentChanged or
 * InventoryLoaded events come back through OnMMEvent, which refreshes the text labels and the HUD.
 * Balances are read straight from the inventory, and a static instance gives other code the
 * AddMoneyToPlayer and LessMoneyToPlayer shortcuts.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.Handlers
{
   
    public class MoneyHandler : MonoBehaviour, MMEventListener<MMInventoryEvent>
    {
        /// <summary>
        /// Holds the first MoneyHandler to wake; later ones keep running but never replace it.
        /// </summary>
        public static MoneyHandler instance;

        [SerializeField] private HUDController hudController;
        
        [SerializeField] private Text[] coinsCounterLabel;
        [SerializeField] private Text[] orcCoinsCounterLabel;
        [SerializeField] private InventoryItem coinReference;
        [SerializeField] private InventoryItem orcCoinReference;

        /// <summary>
        /// Resolved lazily by GetMoneyInventory and GetOrcMoneyInventory, then cached for the life
        /// of this component.
        /// </summary>
        private Inventory _coinInventory;
        private Inventory _orcCoinInventory;

        private int _coinsQuantity;
        private int _orcCoinsQuantity;
        /// <summary>
        /// Both balances query the inventory on every read, so they reflect the stored stacks
        /// rather than the private counters.
        /// </summary>
        public int CoinsQuantity => GetMoney();
        public int OrcCoinsQuantity => GetOrcMoney();
        public InventoryItem OrcCoinReference => orcCoinReference;

        private void Awake()
        {
            // if instance does not already exist
            if(instance == null)
                //set instance to this monobehavior
                instance = this;
        }

        private void OnEnable()
        {
            this.MMEventStartListening<MMInventoryEvent>();
        }

        /// /////////////////////////
        ///Esta clase requiere de agregar el IventoryItem que se debe manejar como referencia para identificar las monedas que se van manejar en el juego
        ///Eso justamente es muy importante ya que sin eso el MoneyHandler no funciona
        /// estos son algunos ejemplos de como llamar ese metodo
        ///
        /// MoneyHandler.AddMoneyToPlayer(20);
        /// MoneyHandler.LessMoneyToPlayer(20);
        ///
        ///Aunque tambien se pueden agregar la fuente donde se obtuvo las monedas con el enum ItemSourceType
        /// Un ejemplo.
        /// MoneyHandler.AddMoneyToPlayer(20, ItemSourceType.Loot);
        /// MoneyHandler.LessMoneyToPlayer(20, ItemSourceType.Shop);
        /// 
        /// /// /////////////////////////
        /// 

        public static void AddMoneyToPlayer(int amount, ItemSourceType source = ItemSourceType.Loot)
        {
            // Does nothing when no handler has woken yet, for example when called from another
            // Awake that runs earlier.
            if (!instance) return;
            
            instance.AddMoney(amount, source);
        }

        public static void LessMoneyToPlayer(int amount, ItemSourceType source = ItemSourceType.Loot)
        {
            if (!instance) return;
            
            instance.LessMoney(amount, source);
        }

        public void SetMoney(int money, ItemSourceType source = ItemSourceType.Loot)
        {
            _coinsQuantity = money;
            GetMoneyInventory();
        }
        
        public void SetOrcMoney(int orcMoney, ItemSourceType source = ItemSourceType.Loot)
        {
            _orcCoinsQuantity = orcMoney;
            GetOrcMoneyInventory();
            // Besides setting the counter, this raises a Pick for orcMoney, the same event that
            // AddOrcMoney raises.
            AddOrcMoney(orcMoney, source);
        }

        public void AddMoney(int amount, ItemSourceType source = ItemSourceType.Loot)
        {
            _coinsQuantity = amount;
            GetMoneyInventory();
            
            // Players[0] requires a LevelManager with at least one player; every money call uses
            // that first player's ID.
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _coinInventory.name, coinReference, amount, 0, playerID, source);
        }
        
        public void AddOrcMoney(int amount, ItemSourceType source = ItemSourceType.Loot)
        {
            GetOrcMoneyInventory();
            
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _orcCoinInventory.name,
                orcCoinReference, amount, 0, playerID, source);
        }

        public void LessMoney(int amount, ItemSourceType source = ItemSourceType.Loot)
        {
            _coinsQuantity -= amount;

            GetMoneyInventory();

            string playerID = LevelManager.Instance.Players[0].PlayerID;
            // Taking money is a Pick with a negated quantity: LessMoney(20) sends -20 to the coin
            // inventory.
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _coinInventory.name,
                coinReference, -amount, 0, playerID, source);
        }
        
        public void LessOrcMoney(int amount, ItemSourceType source = ItemSourceType.Loot)
        {
            _orcCoinsQuantity -= amount;
            
            GetOrcMoneyInventory();
            
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _orcCoinInventory.name,
                orcCoinReference, -amount, 0, playerID, source);
        }

        public void InitializeHUD()
        {
            UpdateCoinLabel();
            UpdateOrcLabel();
        }

        private void UpdateCoinLabel()
        {
            GetMoneyInventory();
            // Reads the live stack size, so the label shows the inventory's count whichever path
            // changed it.
            int q = _coinInventory.GetQuantity(coinReference.ItemID);

            foreach (Text label in coinsCounterLabel)
            {
                if(label == null) continue;
                
                label.text = q.ToString();
            }
            
            
            // The boolean tells the HUD which counter to update: false here for coins, true in
            // UpdateOrcLabel.
            hudController.UpdateCoin(q.ToString(), false);
        }
        
        private void UpdateOrcLabel()
        {
            GetOrcMoneyInventory();
            int q = _orcCoinInventory.GetQuantity(orcCoinReference.ItemID);

            foreach (Text label in orcCoinsCounterLabel)
            {
                if(label == null) continue;
                
                label.text = q.ToString();
            }
            
            hudController.UpdateCoin((q).ToString(), true);
        }

        private void GetMoneyInventory()
        {
            // Resolves the inventory once and caches it; no lookup happens while coinReference is
            // unassigned.
            if (_coinInventory == null && coinReference != null)
            {
                string playerID = LevelManager.Instance.Players[0].PlayerID;
                string targetInventory = coinReference.TargetInventoryName;
                _coinInventory = Inventory.FindInventory(targetInventory, playerID);
            }
        }
        
        private void GetOrcMoneyInventory()
        {
            if (_orcCoinInventory == null && orcCoinReference != null)
            {
                string playerID = LevelManager.Instance.Players[0].PlayerID;
                string targetInventory = orcCoinReference.TargetInventoryName;
                _orcCoinInventory = Inventory.FindInventory(targetInventory, playerID);
            }
        }

        private int GetMoney()
        {
            GetMoneyInventory();
            return _coinInventory.GetQuantity(coinReference.ItemID);
        }
        
        private int GetOrcMoney()
        {
            GetOrcMoneyInventory();
            return _orcCoinInventory.GetQuantity(orcCoinReference.ItemID);
        }

        public void OnMMEvent(MMInventoryEvent eventType)
        {
            // Only ContentChanged and InventoryLoaded refresh labels; other event types, such as
            // the Pick this class sends, are ignored here.
            if(eventType.InventoryEventType == MMInventoryEventType.ContentChanged || eventType.InventoryEventType == MMInventoryEventType.InventoryLoaded)
            {
                // The two checks are independent, so if both currencies target the same inventory,
                // one event refreshes both labels.
                if(eventType.TargetInventoryName == coinReference.TargetInventoryName)
                {
                    UpdateCoinLabel();
                }
                
                if(eventType.TargetInventoryName == orcCoinReference.TargetInventoryName)
                {
                    UpdateOrcLabel();
                }
                    
            }
        }

        private void OnDisable()
        {
            // Pairs with OnEnable so that a disabled handler stops receiving inventory events.
            this.MMEventStopListening<MMInventoryEvent>();
        }
    }
}
