/*
 * Registers the SlimCows quest and two actors in the dialogue database and turns the farmer into a
 * dialogue NPC whose "!" prompt follows SlimCows' state. It then wires two separate systems.
 * QuestsManager runs the VillagerGear collect quest, whose steps are QuestItem components on the
 * sword and armour pickups. The missions object runs the FarmerPotion mission, whose farmer
 * NPCData asks for one potion and pays through a reward picker. Last,
 * QuestSequenceCharacterMovement gets two farmer points, two player points and a fade player whose
 * two fades share one id.
 */
using System.Collections.Generic;
using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Gameplay;
using GallaTix.GarsaTo.Handlers;
using MoreMountains.Feedbacks;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Level 1's quests and missions: the SlimCows quest and the actors in the database; the farmer beside the villager,
/// an NPC whose mission asks for a potion and rewards coins (log and messages on the HUD), with the "!" that shows
/// while SlimCows waits for the return to an NPC; the villager's quest (QuestsManager), which the end of his talk starts and
/// whose steps are picking up the sword and the armour; the story points that Lua MoveNPCCharacter and MovePlayer use.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildQuests()
    {
        // The quest is stored as a database item entry; its name must match the "SlimCows" that
        // QuestPromptManager looks up below.
        database.items.Add(new Item { Name = "SlimCows", Description = "Ayuda a engordar las vacas flacas" });
        database.actors.Add(new Actor { Name = "Villager" });
        // This actor name must match the DialogueActor's "Farmer" below.
        database.actors.Add(new Actor { Name = "Farmer" });

        var farmer = Placed<DialogueZone>("Farmer", -9, 3, npcs);
        farmer.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        farmer.ButtonPromptText = "Hablar";
        farmer.gameObject.AddComponent<DialogueActor>().actor = "Farmer";
        farmer.gameObject.AddComponent<NPCPositionSaver>();
        var npc = farmer.gameObject.AddComponent<NPC>();
        Set(npc, "dialogueZone", farmer);

        var prompt = Add<ButtonPrompt>("FarmerQuestPrompt", farmer.transform);
        prompt.PromptText = "!";
        var questPrompt = farmer.gameObject.AddComponent<QuestPromptManager>();
        Set(questPrompt, "questName", "SlimCows");
        // The "!" shows from ReturnToNPC and is hidden again at Success.
        Set(questPrompt, "questStateToActive", QuestState.ReturnToNPC);
        Set(questPrompt, "questStateToDeactivate", QuestState.Success);
        Set(questPrompt, "promptObject", prompt);

        // ---------- the farmer's mission ----------
        var log = Add<MissionLog>("MissionLog", hudGroup.transform);
        Set(log, "missionsLog", Text("MissionLogText", log.transform));
        var questsManager = Add<QuestsManager>("QuestsManager");
        var steps = new List<QuestItem>();
        foreach (var pickup in new[] { "Sword", "Armor" })
        {
            // The pickups are found by child name under items, so "Sword" and "Armor" with a
            // PickableItem must already exist there. Each pickup's OnPicked completes its own
            // step.
            var pickable = items.Find(pickup).GetComponent<PickableItem>();
            var step = pickable.gameObject.AddComponent<QuestItem>();
            pickable.OnPicked.AddListener(step.CompletedStep);
            steps.Add(step);
        }
        Set(questsManager, "quests", new List<QuestData>
        {
            new QuestData { questId = "VillagerGear", description = "Recoge la espada y la armadura", questType = QuestType.Collect, questItems = steps },
        });
        // Ending the villager's talk starts the quest; the string must equal the questId
        // "VillagerGear". BuildStore adds ShowStore to this same event.
        npcs.Find("Villager").GetComponent<DialogueZone>().OnDialogueFinished.AddListener(() => questsManager.OnDialogeDialogueFinished("VillagerGear"));
        Set(questsManager, "uiQuests", uiQuests);
        var reward = Add<ItemPickerExtended>("MissionRewardPicker");
        // The reward picker given to the missions object: quantity 10, kept active when depleted,
        // marked as NPC loot.
        reward.Quantity = 10;
        reward.DisableObjectWhenDepleted = false;
        reward.LootSource = ItemSourceType.NPC;
        var farmerRole = new NPCData
        {
            id = "Farmer", npc = npc, missionTitle = "Lleva una poción al granjero",
            mainDialogues = new List<string> { "¡Hola! Mis vacas están enfermas.", "Tráeme una poción y te pagaré." },
            permanentDialog = new List<string> { "¿Ya tienes la poción?" },
            endDialog = new List<string> { "¡Gracias! Aquí tienes tu pago." },
            givenItems = new List<InventoryItem>(),
            itemsToComplete = new List<ItemToComplete> { new ItemToComplete { item = potion, quantity = 1 } },
            givenItemsAfterCompleteMission = new List<InventoryItem> { coin },
            objectsToEnable = new List<GameObject>(), objectsToDisable = new List<GameObject>(), idNextNPCs = new List<string>(),
        };
        // The mission is complete with one potion, which the orc drops and the store sells for 2.
        Set(npc, "npcData", farmerRole);
        Set(missions, "mainMissions", new List<Mission>
        {
            new Mission { missionId = "FarmerPotion", npcs = new List<NPCData> { farmerRole }, onMissionCompleted = new UnityEvent() },
        });
        Set(missions, "quests", questsManager);
        Set(missions, "itemPicker", reward);
        Set(missions, "missionLog", log);
        Set(missions, "controlStatusMission", Add<UnityEngine.UI.Image>("MissionStatus", hudGroup.transform));

        // ---------- story moves: the NPC moves during the fade; the player jumps through a teleporter ----------
        var sequence = ScriptableObject.CreateInstance<QuestSequenceSettingsSO>();
        // Both fades use fadeID 1. The fade-in runs from 0 to 0.3 s, and the fade-out waits 0.3 s
        // and ends at 0.6 s.
        sequence.fadeID = 1;
        var fade = Add<MMF_Player>("StoryFade");
        fade.FeedbacksList.Add(new MMF_Fade { FadeType = MMF_Fade.FadeTypes.FadeIn, ID = sequence.fadeID, Duration = 0.3f });
        fade.FeedbacksList.Add(new MMF_Fade { FadeType = MMF_Fade.FadeTypes.FadeOut, ID = sequence.fadeID, Duration = 0.3f, InitialDelay = 0.3f });
        var points = Object("StoryPoints").transform;
        var moves = Add<QuestSequenceCharacterMovement>("QuestSequenceCharacterMovement");
        Set(moves, "npcStoryPoints", new List<QuestSequenceData> { new QuestSequenceData
        {
            // Farmer point 0 matches the farmer's own spot (-9, 3), and point 1 is 7 units lower
            // at (-9, -4). Each player point sits one unit left and one unit below the matching
            // farmer point: (-10, 2) and (-10, -5).
            npcTransform = farmer.transform,
            npcStoryPoints = new[] { Placed<TeleporterExtended>("FarmerPoint0", -9, 3, points), Placed<TeleporterExtended>("FarmerPoint1", -9, -4, points) },
            playerStoryPoints = new[] { Placed<TeleporterExtended>("PlayerPoint0", -10, 2, points), Placed<TeleporterExtended>("PlayerPoint1", -10, -5, points) },
        } });
        Set(moves, "fadeFeedbacks", fade);
        Set(moves, "settings", sequence);
    }
}
