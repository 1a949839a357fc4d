using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// The scene that level 1's AdditiveSceneManager loads additively when the level starts: its own LevelManager, as a
/// level scene has, and the area of the world that it adds.
/// </summary>
public class GarsaTo_Dev_Level1_Additive : SceneFile
{
    public override void Build()
    {
        Add<LevelManager>("LevelManager");
        var area = Object("AdditiveArea");
        area.transform.localPosition = new Vector3(0, -12);
        area.AddComponent<BoxCollider2D>().isTrigger = true;
    }
}
