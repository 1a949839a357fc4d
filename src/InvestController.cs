/*
 * Runs the player's investments with game characters: it takes money and items when a dialogue
 * asks for an investment, settles earnings and debt each night, and handles mortgage, sell and
 * contribute requests from the bank. Dialogue Lua calls UserInvestMoneyCharacter, which loads that
 * character's InvestmentItem from settings, and OnInvestmentMade then moves money and items,
 * updates MoneyInvestmentManager and saves. Bank, time-of-day and value-drop events come in
 * through the OnMMEvent handlers. Running totals live in private fields that UpdateUI formats for
 * the panel and OnSave and OnLoad carry as JSON. Each money movement is also posted as telemetry.
 */
using GallaTix.GarsaTo.Handlers;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvestController : MMPersistentBase, MMEventListener<BankEvent>,MMEventListener<TimeOfDayEvent>, MMEventListener<DropValuEvent>
{
    #region Attributes

    [Header("Dependencies")]
    [SerializeField] private MoneyHandler moneyHandler;
    [SerializeField] private InvestUIController investUIController;
    [SerializeField] private Transform npcTransformParent;
    [SerializeField] private BankManager bankManager;
    [SerializeField] private Text investMoneyText;
    [SerializeField] private Text dailyEarningsText;
    [SerializeField] private Text totalEarningsText;

    [SerializeField] private int initialInvestment;

    [Header("Settings")]
    [SerializeField] private InvestSettingsSO settings;

    [Header("Testing")]
    [SerializeField] private NPCInvestSO npcInvestSO;


    /// <summary>
    /// Fetched from this same GameObject in Awake, so MoneyInvestmentManager must sit beside this
    /// component.
    /// </summary>
    private MoneyInvestmentManager _investmentManager;
    private InventoryInvestmentUIController _inventoryInvestmentUIController;
    /// <summary>
    /// Resolved per investment in UserInvestMoneyCharacter from the item's TargetInventoryName and
    /// used later by TakeItemFromInventory.
    /// </summary>
    private Inventory _itemToTakeInventory;
    private Inventory _itemToGiveInventory;
    /// <summary>
    /// Looked up lazily by name on first use, then reused.
    /// </summary>
    private Inventory _investmentInventory;


    private InvestmentItem _currentInvestData;
    private NPCInvestSO _currentNPC;

    /// <summary>
    /// Every InvestmentCharacter under npcTransformParent; element 0 is the fallback when an actor
    /// name is not in the map.
    /// </summary>
    private InvestmentCharacter[] _investmentDialogueActors;
    /// <summary>
    /// Keyed by dialogue actor name, so icons can be switched from the npcName stored on an
    /// investment.
    /// </summary>
    private Dictionary<string, InvestmentCharacter> _investmentCharacterMap;

    /// <summary>
    /// Kept as a whole percentage clamped to the settings' min and max; the panel and Lua show
    /// maxLoanRate minus this value.
    /// </summary>
    private int _loanRate;
    private int _investMoney;
    private int _currentDailyEarnings;
    private int _totalInvestmentMoney;
    private int _dailyPerformance;
    private int _totalEarnings;
    private int _dailyDebt;
    private int _totalDebt;
    private int _totalNetPerformance;
    private int _interestRate;

    /// <summary>
    /// True when the current offer is a scam: money is taken but no investment is recorded.
    /// </summary>
    private bool _fakeInvest;

    [Header("Audio")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _audioMoney;

    /// <summary>
    /// Set only when a dialogue starts an investment by NPC name, and read when the decision is
    /// reported.
    /// </summary>
    DateTime _decisionStartTime;

    #endregion   

    #region Unity Methods

    private void Awake()
    {

        _currentInvestData = new InvestmentItem();
        _investmentCharacterMap = new Dictionary<string, InvestmentCharacter>();
        // Includes inactive children only if they are active in the hierarchy, since the default
        // GetComponentsInChildren overload skips inactive ones.
        _investmentDialogueActors = npcTransformParent.GetComponentsInChildren<InvestmentCharacter>();
        _investmentManager = GetComponent<MoneyInvestmentManager>();
        _inventoryInvestmentUIController = GetComponent<InventoryInvestmentUIController>();

        _loanRate = settings.maxLoanRate;

        _fakeInvest = false;
        foreach (var c in _investmentDialogueActors)
        {
            // Actor names must be unique: Dictionary.Add throws on a duplicate key. All minimap
            // icons start hidden until an investment is made.
            _investmentCharacterMap.Add(c.InvestmentActor.actor, c);
            c.SetActiveMinimapIcon(false);
        }
    }
    private void Start()
    {
        // Done in Start so the manager receives settings after every Awake has run.
        _investmentManager.Initialize(settings);
    }
    #endregion

    #region Class Methods
    /// <summary>
    /// Nightly settlement: the manager works out earnings and debt from the player's current common
    /// coins and the loan rate. Earnings are paid into the wallet, the daily values are
    /// overwritten, the totals accumulate, and debt is reported only when it is positive.
    /// </summary>
    private void UserInvestMoneyAtNight() 
    {
        int investment = moneyHandler.CoinsQuantity;
        _investmentManager.DailyEarnedCalculation(_loanRate, investment);
        int dailyEarned = _investmentManager.DailyEarned;
        int netPerformance = _investmentManager.NetPerformance;
        int dailyDebt = _investmentManager.DailyDebt;
        int interestRate = _loanRate;

        AddMoneyToInventory(dailyEarned);
        // The net performance, not the gross dailyEarned, is what is shown as daily earnings and
        // added to the total.
        SetDailyEarnings(netPerformance);
        AddToTotalEarnings(netPerformance);
        SetDailyDebt(dailyDebt);
        AddToTotalDebt(dailyDebt);
        SetInterestRate(interestRate);

        Debug.Log("daily debt: "+dailyDebt.ToString());

        if (dailyDebt > 0)
        {
            ReportTransaction(TransactionBankTypes.Debt, MoneyType.Common, ActionType.CashOut, dailyDebt);
        }


        _audioSource.PlayOneShot(_audioMoney);

        UpdateUI();
    }

    public void UserInvestMoneyCharacter(string npcName)
    {
        // Starts the decision timer that OnInvestmentMade turns into elapsed minutes for
        // telemetry.
        _decisionStartTime =System.DateTime.Now;
        // _currentNPC set here is what OnInvestmentMade passes to SetInvestmentState; the NPC
        // overload does not assign it.
        _currentNPC = settings.GetInvestData(npcName);
        UserInvestMoneyCharacter(_currentNPC);
    }

    /// <summary>
    /// Raises one character's daily earnings in both the settings item and the InvestmentsStorage
    /// entry for that name. The double is truncated toward zero, so 2.9 adds 2.
    /// </summary>
    public void UpdateInvestDailyEarnings(string npcName,double increase) 
    {
        _currentNPC = settings.GetInvestData(npcName);
        _currentInvestData = settings.GetInvestData(_currentNPC);
        _currentInvestData.investData.dailyEarned += (int)increase;
        GetComponent<InvestmentsStorage>().InvestDataMap[_currentNPC.npcName].dailyEarned += (int)increase;
    }

    /// <summary>
    /// Writes maxLoanRate minus _loanRate to the Lua variable "InterestRate"; with max 30 and rate
    /// 10 dialogue reads 20.
    /// </summary>
    public void GetProgressRate(float variable)
    {
        float progressRate =settings.maxLoanRate - _loanRate;
        DialogueLua.SetVariable("InterestRate", progressRate);
    }
    public void GetCurrentProgress(float variable)
    {
        float progress = _loanRate;
        DialogueLua.SetVariable("CurrentWealth", progress);
    }

    /// <summary>
    /// Loads the character's offer into the working fields and resolves which player inventories
    /// receive or lose items before running the investment. The inventories stay as they were when
    /// the offer has no item.
    /// </summary>
    public void UserInvestMoneyCharacter(NPCInvestSO npc) 
    {
        // Always uses the first registered player.
        string playerID =LevelManager.Instance.Players[0].PlayerID;
        _currentInvestData = settings.GetInvestData(npc);

        _investMoney = _currentInvestData.investData.investMoney;
        _fakeInvest = _currentInvestData.investData.fakeInvestment;
        _currentDailyEarnings = _currentInvestData.investData.dailyEarned;

       

        if (_currentInvestData.investData.itemToTake!=null)
        {
            _itemToTakeInventory = Inventory.FindInventory(_currentInvestData.investData.itemToTake.TargetInventoryName, playerID);
        }

        if (_currentInvestData.investData.itemToGive!=null)
        {
            _itemToGiveInventory = Inventory.FindInventory(_currentInvestData.investData.itemToGive.TargetInventoryName, playerID);
        }



        OnInvestmentMade();
    }


    /// <summary>
    /// Only opens the bank store with the current investments.
    /// </summary>
    public void BankLoan(float moneyLoan,float interestRate) 
    {
        OpenBank();

    }



    public void OpenBank() 
    {
        bankManager.OpenBankStore(_investmentManager.DisplayCurrentInvestments());
    }

    /// <summary>
    /// Opens or closes the inventory investment panel. Opening also refreshes the coin count shown
    /// there.
    /// </summary>
    public void ShowInvestmentOnInventory(bool show) 
    {
        if (show)
        {
           _inventoryInvestmentUIController.ShowInvestmentInventory(_investmentManager.DisplayCurrentInvestments());
            _inventoryInvestmentUIController.SetCurrentMoney(moneyHandler.CoinsQuantity);
        }
        else
        {
            _inventoryInvestmentUIController.CloseInventory();
        }
    }


    /// <summary>
    /// Marks the investment Mortgaged, refreshes the bank store, then pays and reports
    /// GetMortgagedExpense, which adds any contributions made so far to the base expense.
    /// </summary>
    private void MortgageInvestment(InvestData invest) 
    {
        _investmentManager.SetInvestmentState(invest.npc, InvestStates.Mortgaged);
        bankManager.OpenBankStore(_investmentManager.DisplayCurrentInvestments());

        AddMoneyToInventory(invest.GetMortgagedExpense());
        ReportTransaction(TransactionBankTypes.Mortgage, MoneyType.Common, ActionType.CashIn, invest.GetMortgagedExpense());
    }
    /// <summary>
    /// Marks the investment Sold and pays the manager's sale value. The quest is then set back to
    /// its state before buying, and the item is taken out of the investment inventory; that removal
    /// also reports an Investment cash-in.
    /// </summary>
    private void SellInvestment(InvestData invest) 
    {
        _investmentManager.SetInvestmentState(invest.npc, InvestStates.Sold);
        int sellValue = _investmentManager.InvestmentSoldCalculator(invest);
        _inventoryInvestmentUIController.ShowInvestmentInventory(_investmentManager.DisplayCurrentInvestments());

        AddMoneyToInventory(sellValue);
       
        QuestEvent.Trigger(invest.stateBeforeBuy, invest.questName);
        ReportTransaction(TransactionBankTypes.Sell, MoneyType.Common, ActionType.CashIn, sellValue);
        RemoveInvestmentFromInventory(settings.GetInvestData(invest.npc));
    }

    /// <summary>
    /// A null investment does nothing. _investMoney is set to the one-day contribution first
    /// because TakeMoneyFromInventory always takes _investMoney.
    /// </summary>
    private void ContributeToInvestment(InvestData invest) 
    {
        if (invest !=null)
        {
            _investMoney = invest.SingleDayContribute;
            TakeMoneyFromInventory(invest);
            _inventoryInvestmentUIController.ShowInvestmentInventory(_investmentManager.DisplayCurrentInvestments());
            _inventoryInvestmentUIController.SetCurrentMoney(moneyHandler.CoinsQuantity);

            ReportTransaction(TransactionBankTypes.Contribute, MoneyType.Common, ActionType.CashOut, invest.SingleDayContribute);
        }
    }

    /// <summary>
    /// Unknown actor names fall back to the first InvestmentCharacter found under
    /// npcTransformParent.
    /// </summary>
    private void SetActiveInvestmentCharacterIcon(string actor,bool isActive) 
    {
        if (_investmentCharacterMap.ContainsKey(actor))
        {
            _investmentCharacterMap[actor].SetActiveMinimapIcon(isActive);
        }
        else
        {
            _investmentDialogueActors[0].SetActiveMinimapIcon(isActive);
        }
    }
    //investment part

    void OnInvestmentMade()
    {
        // Without enough balance no money, item or state changes; only the panel is refreshed.
        if (!CanInvest()) 
        {
            //insufficient balance
        }
        else
        {
           
            // These steps run for real and fake offers alike: the player pays and gets the offered
            // item, and the character's icon is shown.
            TakeMoneyFromInventory();
            GiveItem();
            SetActiveInvestmentCharacterIcon(_currentInvestData.investData.npc.npcName ,true);
            // A real offer adds to the total, marks the character Bought and adds the item to the
            // investment inventory. A scam also takes the requested item and is reported as Scam
            // and "Lose".
            if (!_fakeInvest)
            {
                AddToTotalInvestment(_investMoney);
                _investmentManager.SetInvestmentState(_currentNPC, InvestStates.Bought);
                AddToInvestmentInventory();

                ReportTransaction(TransactionBankTypes.Investment, MoneyType.Common, ActionType.CashOut, _investMoney);
                ReportAction("Investment", "Win");
            }
            else
            {
                TakeItemFromInventory();
                ReportTransaction(TransactionBankTypes.Scam, MoneyType.Common, ActionType.CashOut, _investMoney);
                ReportAction("Investment", "Lose");
            }

            var decisionTime = System.DateTime.Now - _decisionStartTime;
            ReportInvestmentDecisionTime(decisionTime);

            // Saves right after a completed investment so totals survive a reload.
            OnSave();
        }

        UpdateUI();
    }

    private void AddMoneyToInventory(int moneyToAdd) 
    {
        moneyHandler.AddMoney(moneyToAdd,ItemSourceType.Other);
    }

    /// <summary>
    /// Takes _investMoney from the wallet matching the offer's currency. MoneyType values other
    /// than Common and Orc take nothing.
    /// </summary>
    private void TakeMoneyFromInventory()
    {
        if (_currentInvestData!=null)
        {
            switch (_currentInvestData.investData.moneyInventory)
            {
                case MoneyType.Common:
                    moneyHandler.LessMoney(_investMoney, ItemSourceType.Other);
                    break;
                case MoneyType.Orc:
                    moneyHandler.LessOrcMoney(_investMoney, ItemSourceType.Other);
                    break;
            }
        
       
            
        }
       
    }
    /// <summary>
    /// Same as the parameterless version, but the currency comes from the given investment; the
    /// amount is still _investMoney.
    /// </summary>
    private void TakeMoneyFromInventory(InvestData investment)
    {
        if (investment!=null)
        {
            switch (investment.moneyInventory)
            {
                case MoneyType.Common:
                    moneyHandler.LessMoney(_investMoney, ItemSourceType.Other);
                    break;
                case MoneyType.Orc:
                    moneyHandler.LessOrcMoney(_investMoney, ItemSourceType.Other);
                    break;
            }
        }
       
    }




    private void AddToTotalInvestment(int totalInvestment) 
    {
        _totalInvestmentMoney += totalInvestment;

        // The manager always receives the running total, not the amount just added.
        _investmentManager.SetTotalInvestment(_totalInvestmentMoney);
    }

    /// <summary>
    /// Turns a 0-1 fraction into a whole percentage. 0.257 gives 25.7, truncated to 25, then
    /// clamped to minLoanRate..maxLoanRate.
    /// </summary>
    private void SetLoanRate(float percentage)
    {

        float loanRate = percentage* 100;


           

        
        _loanRate = (int)loanRate;

        _loanRate = Mathf.Clamp(_loanRate, settings.minLoanRate, settings.maxLoanRate);


    }

    

    private void AddToInvestmentInventory()
    {
        if (_investmentInventory==null)
        {
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            _investmentInventory = Inventory.FindInventory(settings.investmentInventoryName, playerID);
        }

        // Adds exactly one copy, and only if the item is not already there, so a second investment
        // with the same character does not stack.
        if (_investmentInventory.InventoryContains(_currentInvestData.ItemID).Count <= 0)
        {
            _investmentInventory.AddItem(_currentInvestData,1);
        }
    }
    /// <summary>
    /// Public so other code can remove an investment. When the item is present its stored Quantity
    /// is removed, the icon is hidden and investMoney is reported as cash-in; otherwise nothing
    /// happens.
    /// </summary>
    public void RemoveInvestmentFromInventory(InvestmentItem investmentItem) 
    {
        if (_investmentInventory == null)
        {
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            _investmentInventory = Inventory.FindInventory(settings.investmentInventoryName, playerID);
        }
        if (_investmentInventory.InventoryContains(investmentItem.ItemID).Count >= 1)
        {
            _investmentInventory.RemoveItemByID(investmentItem.ItemID,investmentItem.Quantity);
            SetActiveInvestmentCharacterIcon(investmentItem.investData.npc.npcName, false);

            ReportTransaction(TransactionBankTypes.Investment, MoneyType.Common, ActionType.CashIn, investmentItem.investData.investMoney);
        }
    }

    /// <summary>
    /// Overwrites the daily value; only the total accumulates.
    /// </summary>
    private void SetDailyEarnings(int dailyEarnings) 
    {
        // The value is also reported as a Performance cash-in; a zero value is not sent.
        _dailyPerformance = dailyEarnings;

        ReportTransaction(TransactionBankTypes.Performance, MoneyType.Common, ActionType.CashIn, dailyEarnings);

    }

    private void AddToTotalEarnings(int amount) 
    {
        _totalEarnings += amount;
    }

    private void SetDailyDebt(int amount) 
    {
        _dailyDebt = amount;
        Debug.Log("daily debpt 2: "+_dailyDebt.ToString());
    }
    private void AddToTotalDebt(int amount) 
    {
        _totalDebt += amount;
    }
    private void SetInterestRate(int interestRate) 
    {
        _interestRate = interestRate;
    }

    /// <summary>
    /// Removes the requested item by firing an inventory Pick event with a negative quantity into
    /// the inventory resolved in UserInvestMoneyCharacter.
    /// </summary>
    private void TakeItemFromInventory() 
    {
        if (_currentInvestData.investData.itemToTake!=null)
        {
            string playerID =LevelManager.Instance.Players[0].PlayerID;
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _itemToTakeInventory.name, _currentInvestData.investData.itemToTake, -_currentInvestData.investData.quantityItemToTake, 0, playerID, ItemSourceType.None);
        }    
       
    }

    /// <summary>
    /// Gives the offered item with a positive-quantity Pick event into its target inventory.
    /// </summary>
    private void GiveItem() 
    {
        if (_currentInvestData.investData.itemToGive!=null)
        {
            string playerID = LevelManager.Instance.Players[0].PlayerID;

            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _itemToGiveInventory.name, _currentInvestData.investData.itemToGive, _currentInvestData.investData.quantityItemToGive, 0, playerID, ItemSourceType.None);
        }   
       
    }
    


    /// <summary>
    /// Compares the wallet for the offer's currency with _investMoney; an unknown currency is
    /// checked against common coins. With no current offer the result is false.
    /// </summary>
    private bool CanInvest() 
    {
        bool hasBalance = false;
        if (_currentInvestData!=null)
        {
            switch (_currentInvestData.investData.moneyInventory)
            {
                case MoneyType.Common:
                    hasBalance = moneyHandler.CoinsQuantity >= _investMoney;
                    break;
                case MoneyType.Orc:
                    hasBalance = moneyHandler.OrcCoinsQuantity >= _investMoney;
                    break;
                default:
                    hasBalance = moneyHandler.CoinsQuantity >= _investMoney;
                    break;
            }
        }



        return hasBalance;
    }



    /// <summary>
    /// Rebuilds every panel string from the fields. Net performance is total earnings minus total
    /// debt, so 120 earned and 45 debt shows "$ 75".
    /// </summary>
    private void UpdateUI() 
    {
        _totalNetPerformance = _totalEarnings - _totalDebt;

        string _strDailyPerformance = string.Format("$ {0}", _dailyPerformance);
        string _strTotalEarnings = string.Format("$ {0}", _totalEarnings);

        string _strDailyDebt = string.Format("$ {0}",_dailyDebt);
        string _strTotalDebt = string.Format("$ {0}", _totalDebt);
        string _strTotalNetPerfomance = string.Format("$ {0}", _totalNetPerformance);

        // The panel shows the inverse of _loanRate: max 30 and rate 10 give "20 %", clamped to the
        // same min and max.
        int lRate = settings.maxLoanRate-_loanRate;
        lRate= Mathf.Clamp(lRate, settings.minLoanRate, settings.maxLoanRate);
        string _strLoanRate = string.Format("{0} %",lRate);

        investUIController.ShowDialyPerformance(_strDailyPerformance);
        investUIController.ShowTotalEarnings(_strTotalEarnings);
        investUIController.ShowDailyDebt(_strDailyDebt);
        investUIController.ShowTotalDebt(_strTotalDebt);
        investUIController.ShowTotalNetPerformance(_strTotalNetPerfomance);
        investUIController.ShowLoanRate(_strLoanRate);

        moneyHandler.InitializeHUD();

    }

    #endregion



    #region Save Methods

    /// <summary>
    /// Serializes the running totals and rates to JSON for MMPersistentBase. The current offer and
    /// items are not stored.
    /// </summary>
    public override string OnSave()
    {
        InvestmentData data = new InvestmentData();
        data.investMoney = _investMoney;
        data.currentDailyEarnings = _currentDailyEarnings;
        data.totalInvestmentMoney = _totalInvestmentMoney;
        data.dailyPerformance =_dailyPerformance;
        data.totalEarnings = _totalEarnings;
        data.dailyDebt = _dailyDebt;
        data.totalDebt = _totalDebt;
        data.interestRate = _interestRate;
        data.loanRate = _loanRate;
      

        return JsonUtility.ToJson(data);
    }

    public override void OnLoad(string data)
    {
        // A null save string leaves all fields untouched and skips the UI refresh.
        if (data == null)
            return;

        InvestmentData investData = JsonUtility.FromJson<InvestmentData>(data);

        _investMoney = investData.investMoney;
        _currentDailyEarnings =investData.currentDailyEarnings;
        _totalInvestmentMoney = investData.totalInvestmentMoney;
        // The total read from the save is replaced by the manager's stored total, so
        // _investmentManager must already be assigned when loading.
        _totalInvestmentMoney = _investmentManager.DataStored.TotalInvestment;
        _dailyPerformance = investData.dailyPerformance;
        _totalEarnings = investData.totalEarnings;
        _dailyDebt = investData.dailyDebt;
        _totalDebt = investData.totalDebt;
        _interestRate = investData.interestRate;
        _loanRate = investData.loanRate;
        UpdateUI();
    }

    #endregion

    #region DialogueLua

    private void OnEnable()
    {
        this.MMEventStartListening<BankEvent>();
        this.MMEventStartListening<TimeOfDayEvent>();
        this.MMEventStartListening<DropValuEvent>();

        // The lambda only names the method to register; its placeholder arguments pick the string
        // overload over the NPCInvestSO one.
        Lua.RegisterFunction("UserInvestMoneyCharacter", this, SymbolExtensions.GetMethodInfo(() => UserInvestMoneyCharacter(string.Empty)));
        Lua.RegisterFunction("BankLoan", this, SymbolExtensions.GetMethodInfo(() => BankLoan(float.MinValue, float.MinValue)));
        Lua.RegisterFunction("UpdateInvestDailyEarnings", this, SymbolExtensions.GetMethodInfo(() => UpdateInvestDailyEarnings(string.Empty,double.MinValue)));
        Lua.RegisterFunction("GetProgressRate", this, SymbolExtensions.GetMethodInfo(() => GetProgressRate(float.MinValue)));
        Lua.RegisterFunction("GetCurrentProgress", this, SymbolExtensions.GetMethodInfo(() => GetCurrentProgress(float.MinValue)));
    }

    private void OnDisable()
    {
        this.MMEventStopListening<BankEvent>();
        this.MMEventStopListening<TimeOfDayEvent>();
        this.MMEventStopListening<DropValuEvent>();


        // Unregistering by name here pairs with OnEnable, so functions are added again each time
        // the component is enabled.
        Lua.UnregisterFunction("UserInvestMoneyCharacter");
        Lua.UnregisterFunction("BankLoan");
        Lua.UnregisterFunction("UpdateInvestDailyEarnings");
        Lua.UnregisterFunction("GetProgressRate");
        Lua.UnregisterFunction("GetCurrentProgress");
    }



    #endregion

    #region MM Events

    public void OnMMEvent(BankEvent eventType)
    {
        switch (eventType.EventType)
        {

            case BankTransactionsTypes.Mortgage:
                MortgageInvestment(eventType.EventItem);
                break;
            // Invest and InterestRate requests are accepted here but change nothing.
            case BankTransactionsTypes.Invest:
                break;
            case BankTransactionsTypes.SellInvestment:
                SellInvestment(eventType.EventItem);
                break;
            case BankTransactionsTypes.Contribute:
                ContributeToInvestment(eventType.EventItem);
                break;
            case BankTransactionsTypes.InterestRate:
                break;
        }
    }

    public void OnMMEvent(TimeOfDayEvent eventType)
    {
       switch (eventType.EventType)
       {
           // Night is the only time of day that runs the settlement; other values are ignored.
           case TimeOfDay.Night:
            UserInvestMoneyAtNight();
           break;
           default:
            break;
       }
    }

    public void OnMMEvent(DropValuEvent eventType)
    {
        switch (eventType.EventType)
        {
            // A percentage drop updates the loan rate, and the interest rate copies the clamped
            // result.
            case DropValueTypes.Percentage:
                SetLoanRate(eventType.CurrentValue);
                SetInterestRate(_loanRate);
                break;



            default:
                break;
        }
    }
    #endregion

    #region Telemetry
    /// <summary>
    /// Sends a bank transaction to the "banks" endpoint with the scene, save id, app version and
    /// current common coin balance. Zero amounts are dropped before anything is built.
    /// </summary>
    private void ReportTransaction(TransactionBankTypes type, MoneyType currencyType, ActionType action, int value)
    {
        if (value == 0)
        {
            return;
        }

        var info = new BankData
        {
            transaction_types = type.ToString(),
            currency_type = currencyType.ToString(),
            action = action.ToString(),
            value = value,
            scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
            save_id = GameDataSaveLoaderController.SaveId,
            sourceId = UnityEngine.Application.version,
            balance = MoneyHandler.instance.CoinsQuantity
        };
        ApiManager.Instance.PostRequest("banks", JsonUtility.ToJson(info), null);
    }
    /// <summary>
    /// Posts a labelled outcome such as "Investment"/"Win" to the "actions" endpoint.
    /// </summary>
    private void ReportAction(string type, string action)
    {
        var info = new ActionData
        {
            type = type,
            action = action,

            scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
            save_id = GameDataSaveLoaderController.SaveId,
            sourceId = UnityEngine.Application.version
        };
        ApiManager.Instance.PostRequest("actions", JsonUtility.ToJson(info), null);
    }

    /// <summary>
    /// Both timestamps use the round-trip "o" format; the end is taken at call time, and minutes
    /// come from the span passed in.
    /// </summary>
    private void ReportInvestmentDecisionTime(TimeSpan decisionTime)
    {
        var info = new TimeData
        {
            type = "Invesments",
            init = _decisionStartTime.ToString("o"),
            end = DateTime.Now.ToString("o"),
            scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
            minutes = (float)decisionTime.TotalMinutes,
            save_id = GameDataSaveLoaderController.SaveId,
            sourceId = UnityEngine.Application.version
        };
        ApiManager.Instance.PostRequest("time", JsonUtility.ToJson(info), null);
    }
    #endregion
}
