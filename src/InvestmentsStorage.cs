/*
 * Keeps the run-time state of each configured investment, keyed by the npc name of its item, and
 * saves or loads the active ones through MMSaveLoadManager. Awake builds the map from the settings
 * asset. SetInvestmentState marks an item Bought or Mortgaged, and each purchase gets the next
 * order number. RemoveInvestment shifts orders down and releases items whose order reaches 0. Save
 * and Load game events trigger SaveInvestments and LoadInvestments only when persistent is set.
 * Loading must come after Awake, because it writes into the existing map.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class InvestmentsStorage : MonoBehaviour, MMEventListener<MMGameEvent>
{
    public static string _resourceItemPath = "Items/";
    /// <summary>
    /// Folder name and extension passed to SaveFileAndFolderGetter to build the save location. They
    /// are static and public, so changing them affects every instance.
    /// </summary>
    public static string _saveFolderName = "InventoryEngine/";
    public static string _saveFileExtension = ".inventory";

    [Header("Settings")]
    [SerializeField] protected InvestSettingsSO settings;
    /// <summary>
    /// When false, Save and Load game events are ignored, but SaveInvestments and LoadInvestments
    /// can still be called directly.
    /// </summary>
    [SerializeField] protected bool persistent = false;

    /// <summary>
    /// Values are new InvestData objects built in Initialize, so state changes are made on these
    /// objects rather than on the settings entries.
    /// </summary>
    protected Dictionary<string, InvestData> _investmentsMap;
    protected InvestStorageSerializable _investStorage;
    protected SaveFileAndFolderGetter _saveFileAndFolderGetter;
    /// <summary>
    /// Highest purchase order handed out so far; each purchase increments it and RemoveInvestment
    /// decrements it.
    /// </summary>
    protected int _currentOrder;
    /// <summary>
    /// Written only through SetTotalInvestment and copied into each save; ExtractSerializedData
    /// does not restore it.
    /// </summary>
    protected int _totalInvestment;

    public Dictionary<string, InvestData> InvestDataMap => GetInvestmentMap();

    public InvestStorageSerializable InvestStorage => GetInvestStorage();

    protected virtual void Awake()
    {
        _investmentsMap = new Dictionary<string, InvestData>();
        _investStorage = new InvestStorageSerializable();
        _saveFileAndFolderGetter = new SaveFileAndFolderGetter(gameObject.name);

        Initialize();
    }

    protected virtual void Initialize()
    {
        // Dictionary.Add throws ArgumentException if two items share an npc name, so each npc may
        // appear only once in the settings.
        foreach (InvestmentItem item in settings.investData)
        {
            InvestData investData = new InvestData();
            investData.dailyEarned = item.investData.dailyEarned;
            investData.fakeInvestment = item.investData.fakeInvestment;
            investData.investMoney = item.investData.investMoney;
            investData.itemToGive = item.investData.itemToGive;
            investData.itemToTake = item.investData.itemToTake;
            investData.moneyInventory = item.investData.moneyInventory;
            investData.mortgageExpense = item.investData.mortgageExpense;
            investData.maxDailyContribute = item.investData.maxDailyContribute;
            investData.npc = item.investData.npc;
            investData.quantityItemToGive = item.investData.quantityItemToGive;
            investData.quantityItemToTake = item.investData.quantityItemToTake;
            investData.questName = item.investData.questName;
            investData.sellValue = item.investData.sellValue;
            investData.stateBeforeBuy = item.investData.stateBeforeBuy;
            investData.SetItemSprite(item.Icon);
            investData.SetItemName(item.ItemName);
            investData.SetItemShortDescription(item.ShortDescription);
            investData.SetItemLongDescription(item.Description);
            investData.SetGrossPercentage();

            _investmentsMap.Add(item.investData.npc.npcName, investData);
        }
    }

    public virtual void SetInvestmentState(NPCInvestSO npc, InvestStates state, int initialDayInDebt)
    {
        // An npc name that is not in the map is ignored without any error.
        if (_investmentsMap.TryGetValue(npc.npcName, out InvestData investmentData))
        {
            investmentData.SetInvesState(state);
            // Every call with Bought takes the next number, so three purchases get 1, 2 and 3,
            // even if an item already had an order.
            if (state == InvestStates.Bought)
            {
                investmentData.SetInvestmentOrder(SetInvestmentOrder());
            }

            // Mortgaged sets both the initial and the remaining debt days to initialDayInDebt;
            // other states leave the debt days unchanged.
            SetInvestmentDaysInDebt(investmentData, state, initialDayInDebt);
        }
    }
    public virtual void SetTotalInvestment(int totalInvest) => _totalInvestment = totalInvest;

    public virtual void RemoveInvestment()
    {
        foreach (KeyValuePair<string, InvestData> data in _investmentsMap)
        {
            // After SubstractOrder, an item whose order reads 0 is released: its state goes back
            // to None, and QuestEvent fires with its stateBeforeBuy and questName. A negative
            // order is raised back to 0.
            data.Value.SubstractOrder();
            if (data.Value.InvestmentOrder == 0)
            {
                data.Value.SetInvesState(InvestStates.None);
                QuestEvent.Trigger(data.Value.stateBeforeBuy, data.Value.questName);
            }
            else if (data.Value.InvestmentOrder < 0)
            {
                data.Value.SetInvestmentOrder(0);
            }
        }

        // The shared counter drops by one, so the next purchase receives the number just below the
        // old highest plus one.
        SubstractInvestmentOrder();
    }

    /// <summary>
    /// Returns the Bought or Mortgaged items in dictionary enumeration order, which is not purchase
    /// order.
    /// </summary>
    public virtual List<InvestData> DisplayCurrentInvestments()
    {
        List<InvestData> existingData = new List<InvestData>();
        foreach (KeyValuePair<string, InvestData> data in _investmentsMap)
        {
            if (InvestmentMade(data.Value))
            {
                existingData.Add(data.Value);
            }
        }

        return existingData;
    }

    /// <summary>
    /// Returns an empty map rather than null if read before Awake; Awake then replaces it with a
    /// new, filled map.
    /// </summary>
    public virtual Dictionary<string, InvestData> GetInvestmentMap()
    {
        if (_investmentsMap == null)
        {
            _investmentsMap = new Dictionary<string, InvestData>();
        }

        return _investmentsMap;
    }

    /// <summary>
    /// Pre-increments the counter, so the first purchase gets order 1; RemoveInvestment treats
    /// order 0 as released.
    /// </summary>
    protected virtual int SetInvestmentOrder()
    {
        _currentOrder++;
        return _currentOrder;
    }

    protected virtual void SubstractInvestmentOrder() => _currentOrder--;

    protected virtual void SetInvestmentDaysInDebt(InvestData investment, InvestStates state, int initialDebt)
    {
        if (state == InvestStates.Mortgaged)
        {
            investment.SetInitialDaysInDebt(initialDebt);
            investment.SetDaysInDebt(initialDebt);
        }
    }

    /// <summary>
    /// Looks the item up again by npc name instead of reading its own state, so an item missing
    /// from the map counts as not made.
    /// </summary>
    protected virtual bool InvestmentMade(InvestData investment)
    {
        bool investmentMade = false;

        if (_investmentsMap.TryGetValue(investment.npc.npcName, out InvestData investData))
        {
            investmentMade = investData.InvestState == InvestStates.Bought || investData.InvestState == InvestStates.Mortgaged;
        }

        return investmentMade;
    }
    #region Storage
    public void SaveInvestments()
    {
        // The storage is rebuilt from scratch on every save, so entries for investments released
        // since the last save are not carried over.
        _investStorage.RestartData();
        _investStorage.SetTotalInvestment(_totalInvestment);

        // Only Bought or Mortgaged items are written. When loading, items that are missing from
        // the save keep whatever state they have at that moment.
        List<InvestData> activeInvest = DisplayCurrentInvestments();

        foreach (InvestData data in activeInvest)
        {
            InvestDataSave dataSave = new InvestDataSave();
            dataSave.dailyContribute = data.DailyContribute;
            dataSave.daysInDebt = data.DaysInDebt;
            dataSave.initialDaysInDebt = data.InitialDaysInDebt;
            dataSave.investmentOrder = data.InvestmentOrder;
            dataSave.investState = data.InvestState;
            // The npc name is the key ExtractSerializedData uses to find the item again.
            dataSave.npc = data.npc.npcName;
            dataSave.singleDayContribute = data.SingleDayContribute;
            _investStorage.AddSingleData(dataSave);
        }

        InvestStorageSave investStorageSave = _investStorage.ToSaveData();
        string saveFile = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string saveFolder = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        
        MMSaveLoadManager.Save(investStorageSave, saveFile, saveFolder);
    }

    public void LoadInvestments()
    {
        string saveFile = _saveFileAndFolderGetter.DetermineSaveName(_saveFileExtension);
        string saveFolder = _saveFileAndFolderGetter.DetermineUserNameFolder(_saveFolderName);
        
        // A missing file, or a save without its list, falls back to an empty storage; in that case
        // nothing is restored and current states stay unchanged.
        InvestStorageSave save = (InvestStorageSave) MMSaveLoadManager.Load(typeof (InvestStorageSave), saveFile, saveFolder);

        if (save != null && save.investData != null)
        {
            _investStorage = InvestStorageSerializable.FromSaveData(save);
        }
        else
        {
            _investStorage = new InvestStorageSerializable();
        }

        ExtractSerializedData(_investStorage);
    }

    protected virtual void ExtractSerializedData(InvestStorageSerializable serializedData)
    {
        if (serializedData == null)
        {
            return;
        }

        List<InvestDataSave> activeData = new List<InvestDataSave>();
        activeData = _investStorage.InvestData;
        if (activeData.Count > 0)
        {
            foreach(InvestDataSave data in activeData)
            {
                // Saved entries whose npc is no longer configured are skipped.
                if (_investmentsMap.ContainsKey(data.npc))
                {
                    InvestData npcData = _investmentsMap[data.npc];
                    npcData.SetInvesState(data.investState);
                    npcData.SetInvestmentOrder(data.investmentOrder);
                    // The next purchase takes the number after the highest order loaded.
                    _currentOrder = Mathf.Max(_currentOrder, data.investmentOrder);
                    npcData.SetInitialDaysInDebt(data.initialDaysInDebt);
                    npcData.SetDaysInDebt(data.daysInDebt);
                    npcData.AddToDailyContribute(data.dailyContribute);
                    npcData.SetSingleDayContribute(data.singleDayContribute);
                }
            }
        }
    }

    protected virtual InvestStorageSerializable GetInvestStorage()
    {
        if (_investStorage == null)
        {
            _investStorage = new InvestStorageSerializable();
        }

        return _investStorage;
    }

    #endregion
    public void OnMMEvent(MMGameEvent eventType)
    {
        // Event names must match exactly, and persistent must be on for either event to act.
        if (eventType.EventName == "Save" && persistent)
        {
            SaveInvestments();
        }

        if (eventType.EventName == "Load" && persistent)
        {
            LoadInvestments();
        }
    }

    protected virtual void OnEnable()
    {
        // The component hears MMGameEvent only while enabled, so a disabled storage misses Save
        // and Load events.
        this.MMEventStartListening<MMGameEvent>();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
    }
}
