/*
 * Sums the daily gross return of held investments. Each Bought or Mortgaged item adds its
 * dailyEarned plus DailyContribute times GrossPercentage.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class MoneyPerformanceCalculator
{
    protected int _netPerformanceSummary;

    public MoneyPerformanceCalculator()
    {
        _netPerformanceSummary = 0;
    }

    public virtual int GrossPerformance(List<InvestData> investmentPerformance)
    {
        _netPerformanceSummary = 0;
        foreach(InvestData investment in investmentPerformance)
        {
            if (investment.InvestState == InvestStates.Bought || investment.InvestState == InvestStates.Mortgaged)
            {
                // The interest is truncated for each item before summing; for example, 0.05 × 130
                // = 6.5 adds 6.
                _netPerformanceSummary += investment.dailyEarned + (int) GetContributeInterest(investment);
            }
        }
        return _netPerformanceSummary;
    }

    public float GetContributeInterest(InvestData invest)
    { 
        return invest.DailyContribute * invest.GrossPercentage;
    }
}
