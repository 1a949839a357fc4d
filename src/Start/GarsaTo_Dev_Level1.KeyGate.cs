using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>A key on the ground (into the key inventory) and a gate: Interact at it uses the key up and opens it.</summary>
    void BuildKeyGate()
    {
        var key = Item<InventoryItem>("Key", "Llave", KeyInventory, 1);
        key.Usable = true;
        Pickup("Key", key, 1, new Vector3(-3, -3), items).gameObject.AddComponent<PickableItem>();

        var gate = Placed<DungeonDoor>("Gate", 6, -3);
        gate.OpenDoor = Object("OpenGate", gate.transform);
        gate.OpenDoor.SetActive(false);
        gate.ClosedDoor = Object("ClosedGate", gate.transform);
        gate.ClosedDoor.AddComponent<BoxCollider2D>();
        gate.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        var zone = gate.gameObject.AddComponent<KeyOperatedZoneExtended>();
        zone.ButtonPromptText = "Abrir la reja";
        zone.KeyID = key.ItemID;
        zone.inventoryToLook = KeyInventory;
        zone.KeyAction.AddListener(gate.ToggleDoor);
    }
}
