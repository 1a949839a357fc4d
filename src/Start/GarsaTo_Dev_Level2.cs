using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>The level scene GarsaTo_Dev_Level2: the level base, and the point of entry where level 1's end puts the player.</summary>
public class GarsaTo_Dev_Level2 : LevelBase
{
    protected override void BuildLevel()
    {
        // point of entry 0: where level 1's end puts the player
        var entry = Object("EntryPoint").transform;
        entry.localPosition = new Vector3(-4, 2);
        UnityEngine.Object.FindObjectOfType<LevelManager>().PointsOfEntry.Add(entry);
    }
}
