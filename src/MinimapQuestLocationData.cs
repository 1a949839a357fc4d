using UnityEngine;


/// <summary>
/// Where a quest is on the minimap: the quest's name and the marker shown there.
/// </summary>
public class MinimapQuestLocationData
{
    public string questName;
    public GameObject questMarker;
}
