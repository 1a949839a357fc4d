using System;
using UnityEngine;


/// <summary>
/// A stage of the level and the place on the minimap where the player's icon stands while the player is in it.
/// </summary>
[Serializable]
public class MinimapStageLocation
{
    public MinimapStage minimapStage;
    public Transform minimapLocation;
}
