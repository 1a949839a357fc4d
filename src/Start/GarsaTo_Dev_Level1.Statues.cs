/*
 * Builds a statue inventory and, for each of two animals, an inventory item with a pickup on the
 * ground and a statue with a collider. Each item and its statue are paired in CollectableItemData
 * and handed to CollectableItemsManager, whose settings name the same inventory.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    const string StatueInventory = "KoalaStatueInventory";

    /// <summary>The statue inventory, the statue items on the ground and the statues that show the collected ones.</summary>
    void BuildStatues()
    {
        // Two slots, one for each statue below.
        AddInventory(StatueInventory, 2, Inventory.InventoryTypes.Main, mainInventory.transform.parent);
        var statues = Object("Statues").transform;
        var data = new List<CollectableItemData>();
        foreach (var (id, itemName, x) in new[] { ("Jaguar", "Estatua del jaguar", -3f), ("Condor", "Estatua del cóndor", 3f) })
        {
            var item = Item<InventoryItem>(id + "Statue", itemName, StatueInventory, 1);
            Pickup(id + "StatuePickup", item, 1, new Vector3(x, 3), items).gameObject.AddComponent<PickableItem>();
            // The tuple's number is the pickup's x but the statue's second coordinate. Jaguar
            // gives a pickup at (-3, 3) and a statue at (9, -3); condor gives (3, 3) and (9, 3).
            var statue = Placed<SpriteRenderer>(id + "Statue", 9, x, statues).transform;
            statue.gameObject.AddComponent<BoxCollider2D>();
            data.Add(new CollectableItemData { collectableItem = item, collectableObject = statue });
        }
        var settings = ScriptableObject.CreateInstance<CollectableSettingsSO>();
        // This has to be the same name the items above are assigned to.
        settings.collectableItemReference = StatueInventory;
        var manager = Add<CollectableItemsManager>("CollectableItemsManager");
        Set(manager, "itemsView", manager.gameObject.AddComponent<CollectableItemsView>());
        Set(manager, "settings", settings);
        Set(manager, "itemsData", data);
    }
}
