/*
 * Trades common coins for orc coins through the MoneyHandler on the same GameObject. OpenShop
 * freezes the first player, starts listening for UI events, copies both balances into _moneyData
 * and opens the UI. A Buy event buys one orc coin and a Sell event sells one, both at the rate
 * from settings; after each trade the balances are read back from MoneyHandler and pushed to the
 * UI. A Close event unfreezes the player and stops the UI listening. With istesting set, the orc
 * coin inventory's InventoryLoaded event grants the configured starting coins.
 */
using GallaTix.GarsaTo.Handlers;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;

public class MoneyExchangeHandler : MonoBehaviour, MMEventListener<UIEvent>, MMEventListener<MMInventoryEvent>
{
   [Header("Dependencies")]
   [SerializeField] private MoneyExchangerUIController uiController;
   
   [Header("Settings")]
   [SerializeField] private MoneyExchangerSettingsSO settings;

   private MoneyHandler _moneyHandler;
   private Character _character;
   private MoneyExchangeData _moneyData;

   [Header("ForTesting")] 
   [SerializeField] private bool istesting;
   [SerializeField] private int initialOrcCoins;
   [SerializeField] private int initialCoins;

   private void Awake()
   {
        // _moneyData is created here because OnEnable writes the rate into it, and Awake runs
        // before OnEnable.
        _moneyData = new MoneyExchangeData();
        _moneyHandler = GetComponent<MoneyHandler>();
   }
   
    /// <summary>
    /// Only inventory events are subscribed here; UI events (buy, sell and close) are heard only
    /// while the exchange is open, from OpenShop to CloseShop (or OnDisable).
    /// </summary>
    private void OnEnable()
    {
        this.MMEventStartListening<MMInventoryEvent>();
        // The rate is copied on each enable, so a change to the settings asset applies from the
        // next enable.
        _moneyData.exchangeRate = settings.exchangeRate;
    }

    public void OpenShop()
    {
        SetFreezeCharacter(true);
        this.MMEventStartListening<UIEvent>();
        _moneyData.commonMoneyAmount = _moneyHandler.CoinsQuantity;
        _moneyData.orcMoneyAmount = _moneyHandler.OrcCoinsQuantity;
        uiController.OpenShop(_moneyData);
    }
    /// <summary>
    /// Each orc coin costs exchangeRate common coins, the rate that selling one pays; e.g. rate 10
    /// makes the 1 orc coin that the Buy event sends cost 10.
    /// </summary>
    public void BuyOrcMoney(int moneyToAdd)
   {
        // Balances are read again so the check uses the current coins; e.g. with rate 10 and 25
        // coins, buying one orc coin leaves 15.
        _moneyData.commonMoneyAmount = _moneyHandler.CoinsQuantity;
        _moneyData.orcMoneyAmount = _moneyHandler.OrcCoinsQuantity;

        int cost = moneyToAdd * _moneyData.exchangeRate;
        
        // Without enough coins nothing changes and the UI is not updated.
        if (_moneyData.commonMoneyAmount >= cost)
        {
            int orcMoney = moneyToAdd;
            _moneyHandler.LessMoney(cost, ItemSourceType.Exchange);
            _moneyHandler.AddOrcMoney(orcMoney, ItemSourceType.Exchange);
            _moneyData.commonMoneyAmount = _moneyHandler.CoinsQuantity;
            _moneyData.orcMoneyAmount = _moneyHandler.OrcCoinsQuantity;
            uiController.UpdateMoneyValues(_moneyData);
        }        
    }

   
    private void SellOrcMoney()
    {
        // Selling checks the stored orc balance from the last open or trade, not a fresh read;
        // e.g. at rate 10 it removes one orc coin and adds 10 common coins.
        if (_moneyData.orcMoneyAmount > 0)
        {
            int cost = 1; 
            _moneyHandler.LessOrcMoney(cost, ItemSourceType.None);
            _moneyHandler.AddMoney(_moneyData.exchangeRate, ItemSourceType.Exchange);
            _moneyData.commonMoneyAmount = _moneyHandler.CoinsQuantity;
            _moneyData.orcMoneyAmount = _moneyHandler.OrcCoinsQuantity;

            uiController.UpdateMoneyValues(_moneyData);
        }
    }

    private void CloseShop()
    {
        SetFreezeCharacter(false);
        this.MMEventStopListening<UIEvent>();
        uiController.CloseShop();
    }

    #region asistment methods

    private void SetFreezeCharacter(bool freeze)
    {
        // The first player is looked up once and cached.
        GetCharacter();
        if (freeze)
        {
            _character.Freeze();
        }
        else
        {
            _character.UnFreeze();
        }
    }

    private void GetCharacter()
    {
        if (_character == null)
        {
            _character = LevelManager.Instance.Players[0];
        }
    }

    #endregion

    #region events

    public void OnMMEvent(UIEvent eventType)
    {
        if (eventType.EventType == UIEventTypes.Buy)
        {
            // Each Buy event exchanges exactly one orc coin.
            BuyOrcMoney(1);
        }

        if (eventType.EventType == UIEventTypes.Sell)
        {
            SellOrcMoney();
        }

        if (eventType.EventType == UIEventTypes.Close)
        {
            CloseShop();
        }
    }
    
    private void InitialOrcCoins()
    {
        _moneyHandler.AddOrcMoney(initialOrcCoins, ItemSourceType.None);
        // Stopping here means later InventoryLoaded events grant no more coins while the component
        // stays enabled.
        this.MMEventStopListening<MMInventoryEvent>();
    }
    
    private void InitialCoins()
    {
        _moneyHandler.AddMoney(initialCoins, ItemSourceType.None);
        this.MMEventStopListening<MMInventoryEvent>();
    }
    
    private void OnDisable()
    {
        this.MMEventStopListening<UIEvent>();
    }
    
    public void OnMMEvent(MMInventoryEvent eventType)
    {
        // Only the load of the orc coin inventory triggers the test grant.
        if (eventType.TargetInventoryName == _moneyHandler.OrcCoinReference.TargetInventoryName &&
            eventType.InventoryEventType == MMInventoryEventType.InventoryLoaded)
        {
            if (istesting)
            {
                InitialOrcCoins();
                InitialCoins();
            }
        }
    }
    
    #endregion
}
