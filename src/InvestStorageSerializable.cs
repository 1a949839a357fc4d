/*
 * Holds investment save entries and a total in memory, and converts them to and from the plain
 * InvestStorageSave record. A save starts with RestartData, then fills the list with AddSingleData
 * or AddToData. ToSaveData copies the entries into a new list, so the returned record does not
 * share the list held here. FromSaveData builds a new instance from a loaded record.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class InvestStorageSerializable
{
    private SerializableList<InvestDataSave> _investData;

    private int _totalInvestment;

    public List<InvestDataSave> InvestData => _investData.GetList();

    public int TotalInvestment => _totalInvestment;

    public InvestStorageSerializable()
    {
        _investData = new SerializableList<InvestDataSave>();
    }

    /// <summary>
    /// Recreates the wrapped list if it is null, then empties it and zeroes the total, so a new
    /// fill never adds to entries from an earlier save.
    /// </summary>
    public void RestartData()
    {
        if (_investData == null)
        {
            _investData = new SerializableList<InvestDataSave>();
        }
        _investData.GetList().Clear();

        _totalInvestment = 0;
    }
    public void AddToData(List<InvestDataSave> data)
    {
        foreach (InvestDataSave datum in data)
        {
            _investData.AddToList(datum);
        }
    }

    public void AddSingleData(InvestDataSave data)
    {
        _investData.AddToList(data);
    }

    public void SetTotalInvestment(int totalInvest) => _totalInvestment = totalInvest;

    /// <summary>
    /// The record gets its own List copy, so clearing this storage afterwards leaves the returned
    /// record's entries intact.
    /// </summary>
    public InvestStorageSave ToSaveData()
    {
        return new InvestStorageSave
        {
            investData = new List<InvestDataSave>(_investData.GetList()),
            totalInvestment = _totalInvestment,
        };
    }

    /// <summary>
    /// The record's investData must not be null, because AddToData enumerates it; LoadInvestments
    /// checks this before calling.
    /// </summary>
    public static InvestStorageSerializable FromSaveData(InvestStorageSave save)
    {
        InvestStorageSerializable deserializedData = new InvestStorageSerializable();
        deserializedData.SetTotalInvestment(save.totalInvestment);
        deserializedData.AddToData(save.investData);

        return deserializedData;
    }
}
