/*
 * Plain serializable record of the total investment and each saved investment entry.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class InvestStorageSave
{
    public int totalInvestment;

    public List<InvestDataSave> investData = new List<InvestDataSave>();
}
