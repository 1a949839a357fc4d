/*
 * Sell value is sellValue plus GrossPercentage times DailyContribute, truncated toward zero; for
 * example, 500 + 0.1 × 250 = 525.
 */
using System;
[Serializable]
public class MoneyInvestmentSellCalculator
{
    public int CalculateInvestmentSellValue(InvestData item)
    {
        float interestAmount = 0;

        interestAmount = item.GrossPercentage * item.DailyContribute;
        
        return item.sellValue + (int) interestAmount;
    }
}
