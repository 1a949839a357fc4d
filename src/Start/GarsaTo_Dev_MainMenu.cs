using UnityEngine;

/// <summary>The main menu scene, which the login scene opens on success.</summary>
public class GarsaTo_Dev_MainMenu : SceneFile
{
    public override void Build()
    {
    }
}
