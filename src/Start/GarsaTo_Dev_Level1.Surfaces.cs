using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>An ice patch ending at a wall, where the player slides the way it pressed, and stairs, where it climbs
    /// slower as it walks sideways; the player's abilities for both, each testing its own layer.</summary>
    void BuildSurfaces()
    {
        var free = ScriptableObject.CreateInstance<SurfaceDirectionSO>();
        free.name = free.surfaceName = "Free";
        var slidingSettings = ScriptableObject.CreateInstance<SlidingSurfaceSettingsSO>();
        slidingSettings.speed = 8;
        slidingSettings.horizontalInputLimit = slidingSettings.verticalInputLimit = 0.7f;
        slidingSettings.wallInputLimitHor = slidingSettings.wallInputLimitVer = 0.7f;
        slidingSettings.minHorInputLimit = slidingSettings.minVerInputLimit = 0.7f;
        // a zero movement direction: the slide takes the pressed direction
        slidingSettings.directions = new System.Collections.Generic.List<SurfaceData> { new SurfaceData { direction = free } };

        var player = handleWeapon.gameObject;
        var sliding = player.AddComponent<CharacterSlidingSurface2D>();
        sliding.SlidingSurfaceLayerMask = 1 << LayerMask.NameToLayer("SlidingSurface");
        sliding.slidingSurfaceSettings = slidingSettings;
        var stairsSettings = ScriptableObject.CreateInstance<StairsSurfaceSettingsSO>();
        stairsSettings.speed = 2; // half the walking speed
        stairsSettings.verticalOffset = 1;
        var onStairs = player.AddComponent<CharacterOnStairsMovement>();
        onStairs.StairsSurfaceLayerMask = 1 << LayerMask.NameToLayer("Stairs");
        onStairs.onStairsSurfaceSettings = stairsSettings;

        Object("IceStart").transform.localPosition = new Vector3(12.5f, -7);
        var ice = Placed<SlidingSurface>("Ice", 16, -7);
        ice.SurfaceDirection = free;
        ice.gameObject.layer = LayerMask.NameToLayer("SlidingSurface");
        TriggerArea(ice.gameObject, 6, 1);
        var wall = Object("IceWall");
        wall.transform.localPosition = new Vector3(19.5f, -7);
        wall.layer = LayerManager.ObstaclesLayer;
        wall.AddComponent<BoxCollider2D>().size = new Vector2(1, 3);

        var stairs = Object("Stairs");
        stairs.transform.localPosition = new Vector3(22.5f, -10.5f);
        stairs.layer = LayerMask.NameToLayer("Stairs");
        TriggerArea(stairs, 3, 3);
    }

    static void TriggerArea(GameObject go, float width, float height)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, height);
    }
}
