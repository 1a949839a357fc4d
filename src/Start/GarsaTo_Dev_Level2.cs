using UnityEngine;

/// <summary>The level scene GarsaTo_Dev_Level2.</summary>
public class GarsaTo_Dev_Level2 : SceneFile
{
    public override void Build()
    {
    }
}
