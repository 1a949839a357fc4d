using UnityEngine;

/// <summary>The level scene GarsaTo_Dev_Level3.</summary>
public class GarsaTo_Dev_Level3 : SceneFile
{
    public override void Build()
    {
    }
}
