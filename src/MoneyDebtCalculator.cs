/*
 * Totals the daily payment owed on mortgaged investments and counts down their remaining debt
 * days. Each DebtCalculation call also ticks every mortgaged item's debt days. An item whose
 * SubstractDaysInDebt returns true goes back to Bought, so each call counts as one day.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class MoneyDebtCalculator
{
    protected int _totalDebt;
    protected int _creditInstallment;
    protected int _interestRate;
    protected int _percentageMultiplier;

    public MoneyDebtCalculator(int creditInstallment)
    {
        _totalDebt = 0;
        _creditInstallment = creditInstallment;
        // With interest 1 and multiplier 100, the rate is 1 percent until SetInterestRate changes
        // it.
        _interestRate = 1;
        _percentageMultiplier = 100;
    }

    public virtual void SetInterestRate(int interestRate) => _interestRate = interestRate;
    
    public virtual int DebtCalculation(List<InvestData> investmentDebts)
    {
        // The total is reset on each call, so it reflects only the list passed in this call.
        _totalDebt = 0;
        foreach (InvestData investment in investmentDebts)
        {
            if (investment.InvestState == InvestStates.Mortgaged)
            {
                int expense = investment.mortgageExpense;
                // Integer math example: an expense of 1000 at rate 5 gives interest 50 and a total
                // of 1050; with 30 installments that is 35 per day, and any remainder is
                // truncated. A zero multiplier or zero installment count skips that division.
                int interestAmount = _percentageMultiplier > 0 ? (expense * _interestRate) / _percentageMultiplier : (expense * _interestRate);
                int totalAmount = expense + interestAmount;
                int creditPerDay = _creditInstallment > 0 ? (totalAmount / _creditInstallment): totalAmount;
                _totalDebt += creditPerDay;
                SubstractDaysInDebt(investment);
            }
        }

        return _totalDebt;
    }

    protected virtual void SubstractDaysInDebt(InvestData investment)
    {
        if (investment.SubstractDaysInDebt())
        {
            investment.SetInvesState(InvestStates.Bought);
        }
    }
}
