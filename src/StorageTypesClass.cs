using UnityEngine;

/// <summary>
/// This class is aim to save element with their activation state.
/// </summary>
public struct ElementActivateStateData
{
    /// <summary>
    /// Parallel to elementsStateNames: entry i of each list describes the same element, so both
    /// lists must keep the same length and order.
    /// </summary>
    public SerializableList<bool> elementsStateList;
    public SerializableList<string> elementsStateNames;
    
}

/// <summary>
/// This class is aim to save element with their position
/// </summary>
public struct ElementPositionData 
{
    /// <summary>
    /// Parallel to elementsStateNames in the same way: index i pairs a position with a name.
    /// </summary>
    public SerializableList<SerializableVector3> elementsStateList;
    public SerializableList<string> elementsStateNames;
}

/// <summary>
/// This class is aim to save position in float values.
/// </summary>
public struct PositionData 
{
    public float x,y,z;

}

public struct PiecesPuzzleData
{
    /// <summary>
    /// Two separate flags, so success and defeat are each stored on their own.
    /// </summary>
    public bool isSuccess;
    public bool isDefeated;
}

public struct SaveTeleportData
{
    public SerializableList<TeleportDataSave> saveTeleportData;
}

public struct VideoWatchedData
{
    public SerializableList<VideoWatchedDataSave> videoDataList; 
}
