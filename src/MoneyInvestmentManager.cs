/*
 * Combines the daily money results of the investments held by the InvestmentsStorage on the same
 * GameObject. Initialize creates the calculators, so it must run after Awake and before
 * DailyEarnedCalculation. Each daily calculation does the following: it derives a loan rate from
 * progress and computes net performance as gross return minus mortgage debt. It then adds the
 * current money; if the sum is negative, the sum becomes 0 and the storage's RemoveInvestment
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoneyInvestmentManager : MonoBehaviour
{
    protected MoneyPerformanceHandler _moneyPerformanceHandler;
    protected MoneyLoanRateCalculator _moneyLoanRateCalculator;
    protected MoneyInvestmentSellCalculator _moneyInvestmentSellCalculator;
    protected InvestmentsStorage _investmentsStorage;
    protected int _loanInstallments;
    protected int _dialyEarned;
    protected int _currentMoney;
    protected int _totalMoney;
    protected int _loanRate;

    public int TotalDailyEarned => GetDailyEarned();
    public int DailyEarned => _dialyEarned;
    public int LoanRate => GetLoanRate();

    public int NetPerformance => GetNetPerformance();
    public int DailyDebt => GetDailyDebt();
    public InvestStorageSerializable DataStored => _investmentsStorage.InvestStorage;

    protected virtual void Awake()
    {
        // Requires InvestmentsStorage on the same GameObject; without it, the first call that uses
        // _investmentsStorage throws NullReferenceException.
        _investmentsStorage = GetComponent<InvestmentsStorage>();
    }

    public virtual void Initialize(InvestSettingsSO settings)
    {
        _moneyPerformanceHandler = new MoneyPerformanceHandler(settings.loanInstallments);
        // Quest counts are read from the quest log at this moment; quests added later do not
        // change the loan curve.
        _moneyLoanRateCalculator = new MoneyLoanRateCalculator(settings);
        _moneyInvestmentSellCalculator = new MoneyInvestmentSellCalculator();

        _loanInstallments = settings.loanInstallments;

        _dialyEarned = 0;
        _currentMoney = 0;
        _totalMoney = 0;
        _loanRate = 0;
        List<InvestData> investments = new List<InvestData>();
        foreach(KeyValuePair<string,InvestData> item in _investmentsStorage.InvestDataMap)
        {
            investments.Add(item.Value);
        }
        // Gives the handler a starting list; each DailyEarnedCalculation replaces it with a fresh
        // list.
        _moneyPerformanceHandler.SetInvestmentData(investments);
    }

    /// <summary>
    /// A mortgage starts with _loanInstallments debt days, the value taken from settings in
    /// Initialize.
    /// </summary>
    public virtual void SetInvestmentState(NPCInvestSO npc, InvestStates state) => _investmentsStorage.SetInvestmentState(npc, state, _loanInstallments);

    public virtual void SetTotalInvestment(int totalInvest) => _investmentsStorage.SetTotalInvestment(totalInvest);

    public virtual void DailyEarnedCalculation(int progress, int currentMoney)
    {
        // The total is reset so that MoneyGross computes from this day alone instead of adding to
        // the previous result.
        _totalMoney = 0;

        List<InvestData> investments = new List<InvestData>();
        foreach (InvestData item in _investmentsStorage.InvestDataMap.Values)
        {
            investments.Add(item);
        }

        _loanRate = _moneyLoanRateCalculator.CalculateLoanRate(progress);
        _moneyPerformanceHandler.SetDebtParameters(_loanRate);
        // CalculateNetPerformance also ticks down mortgage debt days, so each call counts as one
        // day of debt.
        _dialyEarned = _moneyPerformanceHandler.CalculateNetPerformance(investments);
        _currentMoney = currentMoney;
        
        MoneyGross();
    }

    public virtual List<InvestData> DisplayCurrentInvestments() => _investmentsStorage.DisplayCurrentInvestments();

    public virtual int InvestmentSoldCalculator(InvestData data)
    {
        return _moneyInvestmentSellCalculator.CalculateInvestmentSellValue(data);
    }

    protected virtual void MoneyGross()
    {

        // Example: current money 100 with a net of -150 gives -50, which becomes 0 and triggers
        // RemoveInvestment.
        _totalMoney = _totalMoney + _currentMoney + _dialyEarned;
        if (_totalMoney < 0)
        {
            _totalMoney = 0;
            _investmentsStorage.RemoveInvestment();
        }
    }

    /// <summary>
    /// TotalDailyEarned therefore returns current money plus net earnings, not earnings alone.
    /// </summary>
    protected virtual int GetDailyEarned() => _totalMoney;

    protected virtual int GetLoanRate() => _loanRate;

    protected int GetNetPerformance() => _moneyPerformanceHandler.GrossReturn;

    protected int GetDailyDebt() => _moneyPerformanceHandler.DailyDebt;
}
