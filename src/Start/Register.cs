using UnityEngine;

/// <summary>The register scene.</summary>
public class Register : SceneFile
{
    public override void Build()
    {
    }
}
