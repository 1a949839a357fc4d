/*
 * Checks level 1's quest tracker, wealth bar, quest time records, villager and farmer missions,
 * player portrait and scripted moves. Each test sends commands to GameRun and reads its output,
 * screens and recorded server state; one further test builds a quests manager in-process. Most
 * tests set quest states through lua commands instead of playing up to them. NewGame goes through
 * the login scene with a freshly added user and a written PlayerPrefs file, while the other tests
 * open the level directly. The farmer tests play twice on one run, so the second play loads what
 * the first saved.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using GallaTix.GarsaTo.Handlers;
using UnityEngine;

/// <summary>Level 1's quests, the farmer's mission, the player's portrait and the story moves, run as ./play runs them.</summary>
public class QuestsTests
{
    const string Email = "ana@example.com", Password = "secreto1";
    /// <summary>
    /// The tracker line expected for SlimCows while it is active, shared by several assertions.
    /// </summary>
    const string SlimCowsActive = "SlimCows: Ayuda a engordar las vacas flacas (active)";

    /// <summary>Logs in (with these PlayerPrefs), starts a new game on level 1, then runs the commands.</summary>
    static string NewGame(GameRun run, JsonObject prefs, params string[] commands)
    {
        run.AddUser(Email, Password);
        // The prefs file is written before Play starts the game, so its values are in place from
        // the first frame of the run.
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), prefs.ToJsonString());
        // A null scene starts at the login. The 8-second wait lets the menu come up, and
        // newGameButton plus a one-second wait open the level before the test's own commands.
        return run.Play(null, new[] { $"type emailInputField {Email}", $"type passwordInputField {Password}", "click loginButton", "wait 8",
            "click newGameButton", "wait 1" }.Concat(commands).ToArray());
    }

    [Fact]
    public void AQuestChangeShowsItsTrackAutosavesAndItsEndPostsItsTimeAndFillsTheWealthBar()
    {
        using var run = new GameRun();
        // The final lua command counts the entries of the Quest table and returns the number. The
        // assertions derive the wealth bar's step from it.
        var output = NewGame(run, new JsonObject(), "wait 2.1", "click CloseInstructionsButton", "lua SetQuestState(\"SlimCows\", \"active\")", "wait 0.5", "show", "wait 3", "show",
            "click ShowQuestsButton", "wait 0.5", "show", "lua SetQuestState(\"SlimCows\", \"success\")", "wait 1", "show",
            "lua SetQuestState(\"SlimCows\", \"abandoned\")", "wait 1", "lua local n = 0 for _ in pairs(Quest) do n = n + 1 end return n");
        var screens = GameRun.Screens(output);
        // Half a second after activation the tracker shows the quest. Three seconds later it has
        // hidden it, and ShowQuestsButton brings it back for screen 2.
        Assert.Contains(SlimCowsActive, screens[0]);
        Assert.Contains("image WealthBar: wealth 0.00", screens[0]);
        Assert.DoesNotContain("SlimCows:", screens[1]);
        Assert.Contains(SlimCowsActive, screens[2]);
        // The count is read from the text after the last "[lua] " tag up to its line end. With 4
        // quests, for example, one success fills the bar to 1/4, printed as 0.25.
        var quests = int.Parse(output.Substring(output.LastIndexOf("[lua] ") + 6).Split('\n')[0]);
        Assert.Contains($"image WealthBar: wealth {(1f / quests).ToString("0.00", CultureInfo.InvariantCulture)}", screens[3]);
        // Splitting on the log line gives one more piece than there are matches, hence the minus
        // one.
        Assert.True(run.ServerLog.Split("POST /save -> 200").Length - 1 >= 3); // one a change
        // the abandon after the success finds no start, so only the success sends its time
        var time = ((JsonObject)run.State["records"]).Single().Value["time"].AsArray().Single()["body"];
        Assert.Equal(("Mission", "GarsaTo_Dev_Level1_SlimCows"), ((string)time["type"], (string)time["scene"]));
        // The waits between activation and success add up to 4 seconds, plus the show and click.
        // The minutes must therefore lie between 4/60 and 6/60.
        Assert.InRange((float)time["minutes"], 4 / 60f, 6 / 60f);
        Assert.False(string.IsNullOrEmpty((string)time["save_id"]));
        Assert.True(DateTime.Parse((string)time["init"]) < DateTime.Parse((string)time["end"]));
    }

    [Fact]
    public void TheTrackerShowsANewQuestSortedFirstOnceAndDropsAQuestThatEndsWhileShowing()
    {
        using var run = new GameRun();
        // Apples is written straight into the lua Quest table, tracked and active, rather than set
        // through SetQuestState.
        var screens = GameRun.Screens(run.Play("GarsaTo_Dev_Level1", "wait 2.1", "click CloseInstructionsButton", "lua SetQuestState(\"SlimCows\", \"active\")", "wait 3.5",
            "lua Quest.Apples = { Name = \"Apples\", Description = \"Recoge manzanas\", State = \"active\", Track = true }", "wait 3.5", "show",
            "lua SetQuestState(\"Apples\", \"success\")", "wait 0.5", "show", "click ShowQuestsButton", "wait 0.5", "show"));
        // each track has its turn in the round, the shown SlimCows (hidden) first
        Assert.Contains("Apples: Recoge manzanas (active)", screens[0]);
        Assert.DoesNotContain("SlimCows:", screens[0]);
        // Finishing Apples while its track is up removes it at once. The later ShowQuestsButton
        // click lists SlimCows without it.
        Assert.DoesNotContain("Apples:", screens[1]);
        Assert.Contains(SlimCowsActive, screens[2]);
        Assert.DoesNotContain("Apples:", screens[2]);
    }

    [Fact]
    public void AQuestThatEndsWhileTheButtonShowsTheTracksLeavesTheButtonWorking()
    {
        using var run = new GameRun();
        // SlimCows ends half a second after the button is clicked, while the tracks are still
        // showing. A later click must still work, list the newly active PiecesPuzzle and log no
        // error.
        var output = run.Play("GarsaTo_Dev_Level1", "wait 2.1", "click CloseInstructionsButton", "lua SetQuestState(\"SlimCows\", \"active\")", "wait 3.5",
            "click ShowQuestsButton", "wait 0.5", "lua SetQuestState(\"SlimCows\", \"success\")", "wait 5", "lua SetQuestState(\"PiecesPuzzle\", \"active\")",
            "wait 4", "click ShowQuestsButton", "wait 0.5", "show");
        Assert.DoesNotContain("[error]", output);
        Assert.Contains("PiecesPuzzle: Resuelve el acertijo de las piezas (active)", GameRun.Screens(output)[0]);
    }

    [Fact]
    public void TheVillagersTalkStartsHisQuestOnceAndTheSwordAndTheArmorAreItsSteps()
    {
        using var run = new GameRun();
        // Two Interact presses talk to the villager and open a store, which ExitStoreButton
        // closes. Picking up the sword and then the armor moves the quest text from its
        // instruction to 1/2 and then to completion. After 3.1 seconds a second talk must not
        // bring the quest text back.
        var screens = GameRun.Screens(run.Play("GarsaTo_Dev_Level1", "wait 2.1", "click CloseInstructionsButton", "goto Villager", "key Interact", "key Interact",
            "show", "click ExitStoreButton", "goto Sword", "wait 0.2", "show", "goto Armor", "wait 0.2", "show", "wait 3.1", "goto Villager", "key Interact",
            "key Interact", "show"));
        Assert.Contains("text QuestText: Recoge la espada y la armadura", screens[0]);
        Assert.Contains("text QuestText: Completado 1/2", screens[1]);
        Assert.Contains("text QuestText: ¡Mision Completada!", screens[2]);
        Assert.DoesNotContain("QuestText", screens[3]);
    }

    [Fact]
    public void TheFarmersPromptShowsWhileSlimCowsWaitsForTheReturnToTheNPC()
    {
        using var run = new GameRun();
        // The prompt is checked at start, in the returnToNPC state and after success.
        var screens = GameRun.Screens(run.Play("GarsaTo_Dev_Level1", "show", "lua SetQuestState(\"SlimCows\", \"returnToNPC\")", "show",
            "lua SetQuestState(\"SlimCows\", \"success\")", "show"));
        Assert.DoesNotContain("FarmerQuestPrompt", screens[0]);
        Assert.Contains("FarmerQuestPrompt: [prompt] !", screens[1]);
        Assert.DoesNotContain("FarmerQuestPrompt", screens[2]);
    }

    [Fact]
    public void TalkingToTheFarmerStartsHisMissionWhichComesBackOnLoadAndThePotionCompletesIt()
    {
        using var run = new GameRun();
        // In the first play, three Interacts take the farmer's talk to his mission, which shows
        // 1.2 seconds later in the log and the quest text. Talking again without the potion only
        // repeats his question, and sleeping in the bed saves.
        var output = run.Play("GarsaTo_Dev_Level1", "goto Farmer", "key Interact", "key Interact", "key Interact", "wait 1.2", "show",
            "key Interact", "key Interact", "goto Bed", "key Interact", "wait 1");
        var screen = GameRun.Screens(output)[0];
        Assert.Contains("[dialogue] Farmer: Tráeme una poción y te pagaré.", output);
        Assert.Contains("text MissionLogText: Lleva una poción al granjero", screen);
        Assert.Contains("text QuestText: Lleva una poción al granjero", screen);
        Assert.Contains("[dialogue] Farmer: ¿Ya tienes la poción?", output);
        Assert.DoesNotContain("completed", output); // without the potion nothing changes

        // The second play on the same run loads that save, so the mission is in the log before any
        // talk. A talk before the potion is picked up only asks again, which the regex pins by
        // command order.
        output = run.Play("GarsaTo_Dev_Level1", "show", "goto Farmer", "key Interact", "key Interact", "goto Potion", "goto Farmer",
            "key Interact", "key Interact", "wait 0.2", "key I", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("text MissionLogText: Lleva una poción al granjero", screens[0]);
        Assert.Matches(@"> key Interact\n\[dialogue\] Farmer: ¿Ya tienes la poción\?\n> key Interact\n> goto Potion", output);
        Assert.Contains("[dialogue] Farmer: ¡Gracias! Aquí tienes tu pago.", output);
        Assert.Contains("Mission 'FarmerPotion' completed", output);
        // Completing pays 10 coins and takes the potion, leaving slot 0 of the main inventory
        // empty.
        Assert.Contains("text CoinsText: 10", screens[1]);
        Assert.Contains("text QuestText: Has recibido:\nMoneda", screens[1]);
        Assert.Contains("inventory KoalaMainInventory: [0] - |", screens[1]);
    }

    [Fact]
    public void ARestoredFarmerLogsHisMissionWhenHisFirstTalkEndsAndLevel2sQuestsFindNoDestroyedObservers()
    {
        using var run = new GameRun();
        run.PlaySignedIn("GarsaTo_Dev_Level1", "goto Bed", "key Interact", "wait 1"); // saved before talking to him
        // After the first talk ends, the level is left through ExitKey and LevelEnd. Activating
        // SlimCows in the next level must then log no error.
        var output = run.Play("GarsaTo_Dev_Level1", "show", "goto Farmer", "key Interact", "key Interact", "key Interact", "wait 1.2", "show",
            "goto ExitKey", "goto LevelEnd", "key Interact", "wait 1", "lua SetQuestState(\"SlimCows\", \"active\")", "wait 1");
        var screens = GameRun.Screens(output);
        Assert.DoesNotContain("MissionLogText", screens[0]);
        Assert.Contains("text MissionLogText: Lleva una poción al granjero\n", screens[1]);
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void ThePlayersPortraitFollowsTheChosenGender()
    {
        using var run = new GameRun();
        // LastGender 1 in the prefs makes the portrait use the female image.
        var screen = GameRun.Screens(NewGame(run, new JsonObject { ["LastGender"] = 1 }, "key I", "show"))[0];
        Assert.Contains("image PlayerPortrait: PlayerFemale", screen);
    }

    [Fact]
    public void LuaMovesTheFarmerDuringTheFadeAndThePlayerToTheirStoryPoints()
    {
        using var run = new GameRun();
        // MovePlayer puts the player at the farmer's story point 1. After MoveNPCCharacter the
        // farmer is still at (-9, 3) 0.1 seconds later, during the fade, and stands at (-9, -4) a
        // second later.
        var output = run.Play("GarsaTo_Dev_Level1", "lua MovePlayer(\"Farmer\", 1)", "wait 1", "where",
            "lua MoveNPCCharacter(\"Farmer\", 1)", "wait 0.1", "where", "wait 1", "where");
        var places = output.Split("> where").Skip(1).ToArray();
        Assert.Contains("player: (-10.00, -5.00)", places[0]);
        Assert.Contains("Farmer: (-9.00, 3.00)", places[1]);
        Assert.Contains("Farmer: (-9.00, -4.00)", places[2]);
    }
}

/// <summary>The villager-style quests' rules, on objects made in this process.</summary>
[Collection("Player in this process")]
public class QuestsManagerTests
{
    [Fact]
    public void AStepOfAnEarlierQuestCountsForItWhileALaterQuestRuns()
    {
        // The UI and the manager share one GameObject. Their private fields are set through
        // SceneFile.Set, with no scene loaded.
        var go = new GameObject("Quests");
        var text = go.AddComponent<UnityEngine.UI.Text>();
        var ui = go.AddComponent<GallaTix.GarsaTo.UI.UI_Quests>();
        SceneFile.Set(ui, "questText", text);
        SceneFile.Set(ui, "questsPanel", (RectTransform)text.transform);
        var first = new QuestData { questId = "First", questItems = new List<QuestItem> { go.AddComponent<QuestItem>() } };
        var second = new QuestData { questId = "Second", questItems = new List<QuestItem> { go.AddComponent<QuestItem>(), go.AddComponent<QuestItem>() } };
        var manager = go.AddComponent<QuestsManager>();
        SceneFile.Set(manager, "quests", new List<QuestData> { first, second });
        SceneFile.Set(manager, "uiQuests", ui);
        var completed = new List<string>();
        manager.OnQuestCompleted += q => completed.Add(q.questId);
        // Both quests start through the dialogue-finished handler, First and then Second, so
        // Second is the later quest that runs.
        manager.OnDialogeDialogueFinished("First");
        manager.OnDialogeDialogueFinished("Second");
        // Completing First's only step must count for First, leave Second at zero steps and fire
        // OnQuestCompleted for First alone.
        first.questItems[0].CompletedStep();
        Assert.Equal(new[] { "First" }, completed);
        Assert.Equal((1, 0), (first.StepsCounter, second.StepsCounter));
        // The object and its components are removed at once so nothing lingers into other tests of
        // the collection.
        UnityEngine.Object.DestroyImmediate(go);
    }
}
