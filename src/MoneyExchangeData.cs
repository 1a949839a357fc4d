/*
 * Snapshot of both coin balances and the exchange rate, passed to the exchange UI.
 */
using UnityEngine;

[System.Serializable]
public class MoneyExchangeData 
{
  public int orcMoneyAmount;
  
  public int commonMoneyAmount;
  
  public int exchangeRate;
  
}
