using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>The level's end: Interact at it with the exit key (on the ground, into the key inventory) loads its
    /// settings' level at that level's point of entry 0.</summary>
    void BuildLevelEnd()
    {
        var key = Item<BaseItem>("ExitKey", "Llave de salida", KeyInventory, 1);
        Pickup("ExitKey", key, 1, new Vector3(21.5f, -7), items).gameObject.AddComponent<PickableItem>();

        var settings = ScriptableObject.CreateInstance<LevelFinisherSettingsSO>();
        settings.nextLevelName = "GarsaTo_Dev_Level2";
        var end = Object("LevelEnd");
        end.transform.localPosition = new Vector3(23, -7);
        end.AddComponent<BoxCollider2D>().isTrigger = true;
        // the finisher goes on: the entry point's own zone is off, so Interact reaches the level end only through it
        end.AddComponent<GoToLevelEntryPoint>().enabled = false;
        var finisher = end.AddComponent<LevelFinisher>();
        Set(finisher, "itemToValidate", key);
        Set(finisher, "settings", settings);
    }
}
