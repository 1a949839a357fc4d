/*
 * Holds one character's investment terms and its running state. Public fields are the designer-set
 * terms: cost, currency, items traded, mortgage and sale values, quest link. Private fields change
 * at runtime through setters, and the operation methods combine both to price earnings, mortgages
 * and sales.
 */
using MoreMountains.InventoryEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;


[System.Serializable]
public class InvestData
{
  

    /// <summary>
    /// When true the investment is a scam: the controller takes the money and the item but records
    /// no investment.
    /// </summary>
    public bool fakeInvestment;    
    public int investMoney;
    public int mortgageExpense;
    public int sellValue;
    public int dailyEarned;
    /// <summary>
    /// Cap that IsBelowMaxContribute compares the accumulated contributions against.
    /// </summary>
    public int maxDailyContribute;
    public int quantityItemToTake;
    public int quantityItemToGive;
    public MoneyType moneyInventory;
    public InventoryItem itemToTake;
    public InventoryItem itemToGive;
    public NPCInvestSO npc;


    /// <summary>
    /// Quest state restored when the investment is sold.
    /// </summary>
    public QuestState stateBeforeBuy;
    public string questName;

    private Sprite _itemSprite;
    private string _itemName;
    private string _itemShortDescription;
    private string _itemLongDescription;
    private float _grossPercentage;
    private InvestStates _investState;
    private int _investmentOrder;
    private int _initialDaysInDebt;
    private int _daysInDebt;
    private int _dailyContribute;
    private int _singleDayContribute;



    public Sprite ItemSprite => _itemSprite;
    public InvestStates InvestState => _investState;
    public string ItemName => _itemName;
    public string ItemShortDescription => _itemShortDescription;
    public string ItemLongDescription => _itemLongDescription;
    public float GrossPercentage => _grossPercentage;
    public int DailyContribute => _dailyContribute;
    public int InvestmentOrder => _investmentOrder;
    public int InitialDaysInDebt => _initialDaysInDebt;
    public int DaysInDebt => _daysInDebt;
    public int SingleDayContribute => _singleDayContribute;



    #region Sets
    public void SetItemSprite(Sprite itemSprite) 
    {
        _itemSprite = itemSprite;
    }
    public void SetItemName(string itemName) 
    {
        _itemName = itemName;
    }
    public void SetItemShortDescription(string itemShortDescription) 
    {
        _itemShortDescription = itemShortDescription;
    }
    public void SetItemLongDescription(string itemLongDescription) 
    {
        _itemLongDescription = itemLongDescription;
    }
    public void SetInvesState(InvestStates investState) 
    {
        _investState = investState;
    }


    public void SetInvestmentOrder(int investmentOrder) 
    {
        _investmentOrder = investmentOrder;
    }
    /// <summary>
    /// Lowers the order by one with no lower bound, so it can go below zero.
    /// </summary>
    public void SubstractOrder() 
    {
        _investmentOrder--;
    }


    public void SetInitialDaysInDebt(int initialDays) 
    {
        _initialDaysInDebt = initialDays;
    }
    public void SetDaysInDebt(int daysIndebt) 
    {
        _daysInDebt = daysIndebt;
    }

    /// <summary>
    /// Daily return per coin invested. 10 earned on 100 gives 0.1; a zero or negative investMoney
    /// gives 1.
    /// </summary>
    public void SetGrossPercentage()
    {
        _grossPercentage = investMoney > 0 ? (float)dailyEarned/investMoney : 1;
    }



    /// <summary>
    /// Adds to the running contribution total rather than replacing it.
    /// </summary>
    public void AddToDailyContribute(int contribute) 
    {
        _dailyContribute += contribute;
    }
    public void SetSingleDayContribute(int singleContribute) 
    {
        _singleDayContribute = singleContribute;   
    }
    #endregion

    #region Boolean

    /// <summary>
    /// Clears order, debt days and both contribution counters. The designer-set terms and the state
    /// are kept.
    /// </summary>
    public void RestartInvestment() 
    {
        _investmentOrder = 0;
        _daysInDebt = 0;
        _dailyContribute = 0;
        _singleDayContribute = 0;
        _initialDaysInDebt = 0;
    }

    /// <summary>
    /// Counts down one debt day, clamped to 0..initial days, and returns true once none remain.
    /// With initial days at 0 it returns true at once.
    /// </summary>
    public bool SubstractDaysInDebt() 
    {
        _daysInDebt--;
        _daysInDebt = Mathf.Clamp(_daysInDebt, 0, _initialDaysInDebt);
        return _daysInDebt <= 0;
    }
    /// <summary>
    /// Returns true while contributions are still below the cap.
    /// </summary>
    public bool IsBelowMaxContribute() 
    {
        return _dailyContribute < maxDailyContribute;
    }

    #endregion

    #region Operation Methods
    /// <summary>
    /// Contributions earn at the gross rate. dailyEarned 10, gross 0.1 and 50 contributed give 10 +
    /// 5 = 15, truncated to int.
    /// </summary>
    public int GetDailyEarnedContributed() 
    {
        return (int)(dailyEarned + DailyContribute * GrossPercentage);
    }
    /// <summary>
    /// Contributions are added one for one: expense 200 plus 50 contributed gives 250.
    /// </summary>
    public int GetMortgagedExpense() 
    {

        return (int)(mortgageExpense + (float)DailyContribute);
    }
    public int GetSellValue() 
    {

        return (int)(sellValue + (float)DailyContribute);
    }
    #endregion

}
