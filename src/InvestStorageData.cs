/*
 * Wraps the investment save records in a SerializableList for storage.
 */
using UnityEngine;


public struct InvestStorageData
{
    public SerializableList<InvestDataSave> investData;
}
