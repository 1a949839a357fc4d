using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// The first level: on the level base, a few items on the ground, the savers of objects' states (coins on the ground,
/// a door, a villager) and a chest; its own parts (files GarsaTo_Dev_Level1.*.cs): the chests' counter and a second chest,
/// a gate that a key opens, the statues, fishing, the store with its forge, the orc-coin exchange, the investments
/// (LevelBase's part) and their NPCs, the Dialogue System (LevelBase's part) with the quests and the Farmer's mission,
/// the ice, the stairs, the level's end, the interaction area and its tiles, the intro videos and timelines, the
/// additive scene, the orc and the boss, the questionnaire, the instruction popups, the instructions panel, the teleport
/// pads, the train station, the oil lamp with the player's light, the mount, the pieces puzzle, the music, the
/// dialogue's subtitle mode, the minimap and the onboarding tutorial.
/// </summary>
public partial class GarsaTo_Dev_Level1 : LevelBase
{
    protected override void BuildLevel()
    {
        BuildDialogueSystem();
        var coinStack = Pickup("CoinStack", coin, 5, new Vector3(3, 0), items);
        // the main inventory's items on the ground: the local save keeps whether they were picked
        Pickup("Potion", potion, 1, new Vector3(0, 3), items).gameObject.AddComponent<PickableItem>();
        Pickup("Sword", sword, 1, new Vector3(-3, 0), items).gameObject.AddComponent<PickableItem>();
        Pickup("Armor", armor, 1, new Vector3(0, -3), items).gameObject.AddComponent<PickableItem>();

        AddChest("Chest", -6, 0, potion, 1);

        var villager = Placed<DialogueZone>("Villager", -6, 3, npcs);
        villager.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        villager.Dialogue = new[] { new DialogueElement { DialogueLine = "¡Buenos días! Dormir en tu cama guarda la partida." } };
        villager.gameObject.AddComponent<NPCPositionSaver>();

        var door = Placed<DungeonDoor>("Door", 0, 6);
        door.OpenDoor = Object("OpenDoor", door.transform);
        door.OpenDoor.SetActive(false);
        door.ClosedDoor = Object("ClosedDoor", door.transform);
        door.ClosedDoor.AddComponent<BoxCollider2D>();
        var doorSwitch = Object("DoorSwitch");
        doorSwitch.transform.localPosition = new Vector3(3, 6);
        Zone(doorSwitch, "Abrir o cerrar la puerta", door.ToggleDoor);
        var doorSaver = Add<DoorElementActiveStateSaver>("DoorSaver");
        Set(doorSaver, "elementsToSaveState", new[] { door.ClosedDoor.transform });
        Set(doorSaver, "dungeonDoor", door);
        // saved on "Save" as the coin inventory is: whether the coins on the ground were picked
        Set(Add<ElementActiveStateSaver>("CoinsOnTheGroundSaver"), "elementsToSaveState", new[] { coinStack.transform });
        BuildFishing();
        BuildChests();
        BuildKeyGate();
        BuildStatues();
        BuildStore();
        BuildExchange();
        BuildInvestments();
        BuildInvestors();
        BuildQuests();
        BuildSurfaces();
        BuildLevelEnd();
        BuildInteractionArea();
        BuildIntro();
        BuildOrc();
        BuildBoss();
        BuildPopups();
        BuildLamp();
        BuildMount();
        BuildTeleports();
        BuildTrain();
        BuildPiecesPuzzle();
        BuildMusic();
        BuildSubtitles();
        BuildMinimap();
        BuildOnBoarding();
    }
}
