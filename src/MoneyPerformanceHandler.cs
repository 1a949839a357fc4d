/*
 * Computes one day's net performance for a list of investments by subtracting the debt
 * calculator's mortgage payment from the performance calculator's gross return. Both parts are
 * kept and can be read as DailyDebt and GrossReturn. The loan rate must be set with
 * SetDebtParameters before CalculateNetPerformance, which passes it to the debt calculator.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class MoneyPerformanceHandler
{
    protected MoneyDebtCalculator _moneyDebtCalculator;
    protected MoneyPerformanceCalculator _moneyPerformanceCalculator;
    protected List<InvestData> _investmentOnInventory;
    protected int _loanRate;
    protected int _netPerformance;
    protected int _grossReturn;
    protected int _dailyDebt;

    public List<InvestData> InvestmentOnInventory => _investmentOnInventory;

    public int GrossReturn => _grossReturn;

    public int DailyDebt => _dailyDebt;

    public MoneyPerformanceHandler(int loanInstallment)
    {
        _moneyDebtCalculator = new MoneyDebtCalculator(loanInstallment);
        _moneyPerformanceCalculator = new MoneyPerformanceCalculator();
    }

    public virtual void SetDebtParameters(int loanRate) => _loanRate = loanRate;
    

    public virtual int CalculateNetPerformance(List<InvestData> investmentOnInventory)
    {
        SetInvestmentData(investmentOnInventory);
        _moneyDebtCalculator.SetInterestRate(_loanRate);
        // Debt runs before gross return and can switch paid-off items from Mortgaged to Bought.
        // GrossPerformance counts both states, so this order does not change the gross result.
        _dailyDebt = _moneyDebtCalculator.DebtCalculation(_investmentOnInventory);
        _grossReturn = _moneyPerformanceCalculator.GrossPerformance(_investmentOnInventory);
        _netPerformance = _grossReturn - _dailyDebt;
        return _netPerformance;
    }

    /// <summary>
    /// Copies the non-null items into the list owned here, so later changes to the caller's list do
    /// not affect it.
    /// </summary>
    public virtual void SetInvestmentData(List<InvestData> investmentOnInventory)
    {
        if (_investmentOnInventory == null)
        {
            _investmentOnInventory = new List<InvestData>();
        }

        _investmentOnInventory.Clear();

        foreach (InvestData item in investmentOnInventory)
        {
            if (item != null)
            {
                _investmentOnInventory.Add(item);
            }
        }
    }
}
