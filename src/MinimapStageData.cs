using UnityEngine;


/// <summary>
/// A stage's room ID on the minimap and the layers of the characters whose entering it reports.
/// </summary>
public class MinimapStageData
{
    public int roomID;
    public LayerMask characterLayerMask;

    public MinimapStageData(int roomID, LayerMask characterLayerMask)
    {
        this.roomID = roomID;
        this.characterLayerMask = characterLayerMask;
    }
}
