using UnityEngine;

/// <summary>The level scene GarsaTo_Dev_Level5.</summary>
public class GarsaTo_Dev_Level5 : SceneFile
{
    public override void Build()
    {
    }
}
