using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level's Dialogue System: the Dialogue Manager and its database, which holds the Player actor (a portrait per
/// gender) and what the level's parts add to it (their quests in `items`, actors and variables); the player's portrait
/// in dialogue and in the inventory panel; the quest tracker on the HUD with its ShowQuests button; the quest manager
/// that times the quests, fills the wealth bar and autosaves on each change. A level calls BuildDialogueSystem first
/// in BuildLevel; the database reaches Lua when the manager wakes, once the scene is built.
/// </summary>
public abstract partial class LevelBase
{
    protected DialogueDatabase database;

    protected void BuildDialogueSystem()
    {
        database = ScriptableObject.CreateInstance<DialogueDatabase>();
        var male = new Sprite { name = "PlayerMale" };
        database.actors.Add(new Actor { Name = Asset<CharacterGenderSelectedSO>().playerActorName, IsPlayer = true, spritePortrait = male,
            spritePortraits = { male, new Sprite { name = "PlayerFemale" } } });
        Add<DialogueSystemController>("DialogueManager").initialDatabase = database;

        var portraitView = Add<CharacterGenderPortraitView>("PlayerPortraitView", inventoryPanel);
        Set(portraitView, "characterInventoryPortrait", Add<Image>("PlayerPortrait", portraitView.transform));
        var portrait = Add<CharacterDialoguePortraitSelector>("CharacterDialoguePortraitSelector");
        Set(portrait, "characterPortraitView", portraitView);
        Set(portrait, "settings", Asset<CharacterGenderSelectedSO>());

        // Each quest that becomes tracked shows once for timeShowing; the button shows them all again.
        var tracker = Add<StandardUIQuestTrackerExtended>("QuestTracker", hudGroup.transform);
        tracker.questTrackTemplate = Add<StandardUIQuestTrackTemplateExtended>("QuestTrackTemplate", tracker.transform);
        var trackerSettings = ScriptableObject.CreateInstance<QuestTrackerSettingsSO>();
        trackerSettings.timeShowing = 3;
        trackerSettings.timeUntilShowAgain = 1;
        Set(tracker, "settings", trackerSettings);
        Set(hudGroup.GetComponent<HUDView>(), "showQuestsButton",
            Interactable("ShowQuestsButton", hudGroup.transform, "Misiones", UIEventTypes.ShowQuests));

        var wealthBar = Add<Image>("WealthBar", hudGroup.transform);
        wealthBar.sprite = new Sprite { name = "wealth" };
        wealthBar.type = Image.Type.Filled;
        wealthBar.fillAmount = 0;
        guiExtended.WealthBars = new[] { wealthBar };
        Set(Add<QuestManagerWithDialogueSystem>("QuestManager"), "bedController", bed);
    }
}
