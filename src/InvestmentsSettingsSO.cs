/*
 * Designer-editable asset holding a loan installment count and the list of investment items.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "InvestmentsSettings", menuName = "ScriptableObjects/Investment/InvestmentSettings")]
public class InvestmentsSettingsSO : ScriptableObject
{
    public int loanInstallments;
    public List<InvestmentItem> investmentsItems;
}
