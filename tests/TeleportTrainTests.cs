/*
 * Plays level 1 with the instructions closed first and checks the teleport pads and the train
 * station. Pad tests read the panel's button texts and the player's positions from "where". Some
 * runs sleep in the bed to save, then play the level again so a second run reads the saved state.
 * A separate class builds a teleport panel in this process and initializes it before its Awake.
 */
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>Level 1's teleport pads and train station, played as `./play GarsaTo_Dev_Level1` does by a signed-in user.</summary>
public class TeleportTrainTests
{
    const string Level = "GarsaTo_Dev_Level1";

    /// <summary>
    /// Every command list starts with GameRun.CloseInstructions, so the scripted steps begin after
    /// the instructions are closed.
    /// </summary>
    static string Play(GameRun run, params string[] commands) => run.PlaySignedIn(Level, GameRun.CloseInstructions.Concat(commands).ToArray());

    /// <summary>Interact on a pad unlocks it (and closing moves nobody); the panel lists the unlocked pads only.</summary>
    static readonly string[] UnlockLagoThenBosque = { "goto TeleportLago", "key Interact", "click CloseTeleportButton", "goto TeleportBosque", "key Interact" };

    /// <summary>
    /// Each "where" is followed by a "player: (x, y)" line. For example, "&gt; where\nplayer:
    /// (23.00, 7.00)\n" yields "(23.00, 7.00)".
    /// </summary>
    static string[] Positions(string output) =>
        output.Split("> where\n").Skip(1).Select(s => s.Substring(0, s.IndexOf('\n')).Replace("player: ", "")).ToArray();

    [Fact]
    public void APadOpensThePanelOfUnlockedPadsFreezesThePlayerAndAPickMovesHimASecondLater()
    {
        using var run = new GameRun();
        // Positions trace: held left with the panel open, the player stays at Lago (23, 7). Half a
        // second after picking Lago he is still at Bosque (13, 7), and a second later he is at
        // Lago. Holding left then moves him to 21.42.
        var output = Play(run, "goto TeleportLago", "key Interact", "wait 0.1", "show", "hold Left 0.3", "where", "click CloseTeleportButton",
            "goto TeleportBosque", "key Interact", "wait 0.1", "show", "click Lago", "wait 0.5", "where", "wait 1", "show", "where", "hold Left 0.3", "where");
        var screens = GameRun.Screens(output);
        Assert.Contains("text TeleportButtonLagoText: Lago", screens[0]);
        // Only Lago has been unlocked at this point, so Bosque has no button yet.
        Assert.DoesNotContain("TeleportButtonBosque", screens[0]);
        Assert.Contains("text TeleportButtonBosqueText: Bosque\ntext TeleportButtonLagoText: Lago\nbutton CloseTeleportButton", screens[1]);
        // The buttons list Bosque before Lago, and Colina is missing because it was never
        // interacted with.
        Assert.DoesNotContain("TeleportButtonColina", screens[1]);
        Assert.DoesNotContain("TeleportTitle", screens[2]);
        Assert.Equal(new[] { "(23.00, 7.00)", "(13.00, 7.00)", "(23.00, 7.00)", "(21.42, 7.00)" }, Positions(output));
        Assert.Contains("[audio] InteriorAmbience plays interior-Bosque", output);
    }

    /// <summary>Used again, a pad that moved the player opens the panel again; picking it moves nobody and frees the player.</summary>
    [Fact]
    public void APadUsedAgainOpensThePanelAndPickingItselfMovesNobody()
    {
        using var run = new GameRun();
        // After teleporting to Lago, the player walks back to Bosque and uses that pad again.
        var output = Play(run, UnlockLagoThenBosque.Concat(new[] { "click Lago", "wait 1.5", "goto TeleportBosque", "key Interact", "wait 1.5",
            "where", "show", "click Bosque", "wait 1.5", "hold Left 0.3", "where", "show" }).ToArray());
        var screens = GameRun.Screens(output);
        // The player stays at Bosque's (13, 7) while the panel is open. After picking Bosque he
        // moves left freely to 11.42.
        Assert.Equal(new[] { "(13.00, 7.00)", "(11.42, 7.00)" }, Positions(output));
        Assert.Contains("text TeleportButtonLagoText: Lago", screens[0]);
        Assert.DoesNotContain("TeleportTitle", screens[1]);
    }

    [Fact]
    public void PadsRefuseAtNightAndTheUnlockedOnesComeBackAfterASaveAndReload()
    {
        using var run = new GameRun();
        // sleeping at 08:00 saves at 20:00; four hours later a second sleep saves at noon
        var first = Play(run, "goto TeleportLago", "key Interact", "click CloseTeleportButton", "goto Bed", "key Interact", "wait 1",
            "goto TeleportBosque", "key Interact", "wait 0.1", "show", "wait 240", "goto Bed", "key Interact", "wait 1");
        // The night refusal shows a prompt and no panel, and it does not unlock Bosque.
        Assert.Contains("[prompt] TeleportBosque: can't be used", first);
        Assert.DoesNotContain("TeleportTitle", GameRun.Screens(first)[0]);
        // This second run reads the save, so only the pads unlocked before it appear: Lago from
        // the first run and Colina from this interaction.
        var screen = GameRun.Screens(run.Play(Level, "goto TeleportColina", "key Interact", "wait 0.1", "show")).Single();
        Assert.Contains("text TeleportButtonLagoText: Lago\ntext TeleportButtonColinaText: Colina", screen);
        Assert.DoesNotContain("TeleportButtonBosque", screen);
    }

    [Fact]
    public void TheTrainShowsTheOtherKingdomsWarnsWithoutCoinsAndTakesThePlayerToTheChosenKingdom()
    {
        using var run = new GameRun();
        // The first confirm happens before any coins are picked up, so it must warn and leave the
        // player at the station.
        var output = Play(run, "goto TrainStation", "key Interact", "wait 0.1", "show", "click WaterKingdom", "click TrainConfirmButton", "wait 0.5",
            "show", "where", "click TrainCancelButton", "goto CoinStack", "goto TrainStation", "key Interact", "click EarthKingdom", "show",
            "click TrainConfirmButton", "wait 3", "where", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("text TrainKingdomButtonText: WaterKingdom\ntext TrainKingdomButtonText: EarthKingdom\ntext TrainKingdomButtonText: FireKingdom\n", screens[0]);
        // SunKingdom is missing from the list; it is the one later saved as reached at this
        // station.
        Assert.DoesNotContain("SunKingdom", screens[0]);
        Assert.Contains("text TrainDestination: WaterKingdom\ntext TrainWarning: No tienes monedas para viajar", screens[1]);
        Assert.Contains("text TrainDestination: EarthKingdom\ntext TrainConfirmButtonText: Viajar", screens[2]);
        // The screen after travel begins with the new scene's name.
        Assert.StartsWith(" (GarsaTo_Dev_Level3)", screens[3]);
        Assert.Equal(new[] { "(18.00, 9.50)", "(-2.00, 4.00)" }, Positions(output));
    }

    /// <summary>The station entered is saved as reached; a later run's save without entering it keeps it so.</summary>
    [Fact]
    public void TheStationsReachedComeBackAfterAReload()
    {
        using var run = new GameRun();
        Play(run, "goto TrainStation", "key Interact", "goto Bed", "key Interact", "wait 1");
        run.Play(Level, "goto Bed", "key Interact", "wait 1");
        // The save file may sit in any subfolder of the data path, but exactly one must exist.
        var file = Directory.GetFiles(run.DataPath, "TrainManager_.inventory", SearchOption.AllDirectories).Single();
        var stations = ((JsonArray)JsonNode.Parse(File.ReadAllText(file))["data"]).Select(s => ((string)s["teleportName"], (bool)s["isActived"]));
        // SunKingdom stays reached after the second run's save even though that run never entered
        // the station.
        Assert.Equal(new[] { ("SunKingdom", true), ("WaterKingdom", false), ("EarthKingdom", false), ("FireKingdom", false) }, stations);
    }
}

/// <summary>The teleport panel, on objects made in this process (alone, as they share the player's lists).</summary>
[Collection("Player in this process")]
public class TeleportPanelTests
{
    /// <summary>An inactive panel has not woken when it is initialized: its buttons are still set up, the unlocked one shown.</summary>
    [Fact]
    public void APanelInitializedBeforeItsAwakeSetsUpItsButtons()
    {
        var panel = new GameObject("TeleportPanel");
        // The panel is deactivated before its components are added, so neither view nor controller
        // has run Awake when Initialize is called.
        panel.SetActive(false);
        var view = panel.AddComponent<TeleporterUIView>();
        var controller = panel.AddComponent<TeleporterUIController>();
        var buttons = new GameObject("TeleportButtons").transform;
        buttons.SetParent(panel.transform);
        SceneFile.Set(view, "teleportCanvas", new GameObject("TeleportFrame").transform);
        SceneFile.Set(view, "teleportButtonTemplate", new GameObject("TeleportButtonTemplate").transform);
        SceneFile.Set(controller, "teleportButtonParent", buttons);
        var pads = new[] { true, false }.Select(unlocked =>
        {
            var button = new GameObject("TeleportButton").AddComponent<TeleportButton>();
            button.transform.SetParent(buttons);
            // Each button gets its own TeleportNameSO. The name set on it is reused in the
            // matching TeleportData so the controller can pair data with button.
            var name = SceneFile.Set(button, "teleportReference", ScriptableObject.CreateInstance<TeleportNameSO>()).TeleportReference;
            SceneFile.Set(button, "textBox", new GameObject("TeleportName"));
            return (button, data: new TeleportData { teleportName = name, isActived = unlocked });
        }).ToList();
        controller.Initialize(pads.Select(p => p.data).ToList());
        // Only the first pad is unlocked, so only its button should end up active.
        Assert.Equal(new[] { true, false }, pads.Select(p => p.button.gameObject.activeSelf));
    }
}
