using System;
using UnityEngine;

/// <summary>
/// Serializable record of investment figures, stored as whole-number ints.
/// </summary>
[Serializable]
public class InvestmentData
{
    // Player Investment Transaction
    public int investMoney;

    // Player Today Earnings
    public int currentDailyEarnings;

    // Player Total Investment Money
    public int totalInvestmentMoney;

    // Player Today Performance
    public int dailyPerformance;

    // Player Total Earnings
    public int totalEarnings;

    // Player Today Debt
    public int dailyDebt;

    // Player Total Debt
    public int totalDebt;

    // Player Net Performance
    public int totalNetPerformance;

    // Investment interest rate
    public int interestRate;

    // Loan Interest Rate
    public int loanRate;
}
