using UnityEngine;

/// <summary>The level scene GarsaTo_Dev_Level2: the level base, the investments and the banker, and the point of entry
/// where level 1's end puts the player.</summary>
public partial class GarsaTo_Dev_Level2 : LevelBase
{
    protected override void BuildLevel()
    {
        BuildInvestments();
        BuildBank();
        // point of entry 0: where level 1's end puts the player
        var entry = Object("EntryPoint").transform;
        entry.localPosition = new Vector3(-4, 2);
        levelManager.PointsOfEntry.Add(entry);
    }
}
