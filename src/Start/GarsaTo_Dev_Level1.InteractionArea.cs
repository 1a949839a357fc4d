using GallaTix.GarsaTo.Gameplay;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>An interaction area that shows its key (E) while the player is inside; releasing E there repaints a
    /// patch of grass tiles with snow, ten at a time.</summary>
    void BuildInteractionArea()
    {
        var tiles = Placed<Tilemap>("SnowTiles", 17, -10.5f);
        var grass = ScriptableObject.CreateInstance<TileBase>();
        grass.name = "Grass";
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++)
                tiles.SetTile(new Vector3Int(x, y, 0), grass);
        var snow = ScriptableObject.CreateInstance<TileBase>();
        snow.name = "Snow";
        var changer = Add<TileChangerController>("TileChanger");
        Set(changer, "tilemap", tiles);
        Set(changer, "newTile", snow);

        var area = Placed<SimpleInteractionArea>("InteractionArea", 14, -10.5f);
        TriggerArea(area.gameObject, 2, 2);
        var hint = Object("InteractionHint", area.transform);
        Set(area, "key", KeyCode.E);
        Set(area, "hint", hint);
        Set(area, "text", Text("InteractionKey", hint.transform));
        hint.SetActive(false);
        var onActivation = new UnityEvent();
        onActivation.AddListener(changer.ChangeTiles);
        Set(area, "onActivation", onActivation);
    }
}
