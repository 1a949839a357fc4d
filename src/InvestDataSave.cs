/*
 * Serializable record of an investment's state, owner, order, debt days and contribution amounts,
 * for saving.
 */
using UnityEngine;

/// <summary>
/// save de investdata
/// </summary>
[System.Serializable]
public class InvestDataSave
{
    public InvestStates investState;
    public string npc;
    public int investmentOrder;
    public int initialDaysInDebt;
    public int daysInDebt;
    public int dailyContribute;
    public int singleDayContribute;
}
