using UnityEngine;

/// <summary>The level scene GarsaTo_Dev_Level1.</summary>
public class GarsaTo_Dev_Level1 : SceneFile
{
    public override void Build()
    {
    }
}
