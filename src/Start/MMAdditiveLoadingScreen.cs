using UnityEngine;

/// <summary>The loading screen that the main menu loads while a level loads.</summary>
public class MMAdditiveLoadingScreen : SceneFile
{
    public override void Build()
    {
    }
}
