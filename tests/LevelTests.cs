/*
 * Plays level 1 already signed in and checks movement, pickups, inventory use, the clock, the
 * pause menu, volume and quit, using the screen dumps, the where lines and the records that the
 * run's state collected. Each test makes its own GameRun and disposes it, so saves and records
 * never carry over between tests. Records picks the one user's named list of posted requests, in
 * the order they were sent.
 */
using System.Text.Json.Nodes;

/// <summary>The first level's jobs, run on the level scene as `./play GarsaTo_Dev_Level1` does, by a signed-in user.</summary>
public class LevelTests
{
    /// <summary>Plays the level with the tokens of a user that signed in before, as the login scene leaves them.</summary>
    static string Play(GameRun run, params string[] commands) => run.PlaySignedIn("GarsaTo_Dev_Level1", commands);

    /// <summary>
    /// State["records"] must hold exactly one user key; Single throws otherwise.
    /// </summary>
    static JsonArray Records(GameRun run, string name) => (JsonArray)((JsonObject)run.State["records"]).Single().Value[name];

    [Fact]
    public void HoldingADirectionWalksThePlayer()
    {
        using var run = new GameRun();
        // The regex accepts any two decimals after -1, so small frame timing differences still
        // pass.
        var output = Play(run, "where", "hold Left 0.25", "where");
        Assert.Contains("> where\nplayer: (0.00, 0.00)", output);
        Assert.Matches(@"> hold Left 0\.25\n> where\nplayer: \(-1\.\d\d, 0\.00\)", output);
    }

    [Fact]
    public void WalkingOntoItemsPutsThemInTheirInventoriesWithAlertsAndRecords()
    {
        using var run = new GameRun();
        // Screens[0] is taken before the pickups, screens[1] just after them with the alerts
        // showing, and screens[2] after 6.1 s more, once the alerts have faded.
        var screens = GameRun.Screens(Play(run, "show", "goto CoinStack", "goto Potion", "goto Sword", "goto Armor", "wait 0.5", "show", "wait 2.1", "click CloseInstructionsButton", "wait 4", "show"));
        Assert.Contains("text CoinsText: 0", screens[0]);
        Assert.Contains("text CoinsText: 5", screens[1]);
        foreach (var alert in new[] { "X5 Moneda", "X1 Poción", "X1 Espada", "X1 Armadura" })
            Assert.Contains("text AlertText: Recibiste " + alert, screens[1]);
        Assert.DoesNotContain("AlertText", screens[2]);
        var coins = Records(run, "transactions").Single()["body"];
        // Exactly one transaction is posted: a CashIn of 5 common coins, leaving a balance of 5.
        Assert.Equal(("CashIn", 5, "Common", 5), ((string)coins["action"], (int)coins["value"], (string)coins["currency_type"], (int)coins["balance"]));
        Assert.Equal(new[] { "Potion", "Sword", "Armor" }, Records(run, "articles").Select(r => (string)r["body"]["id_game"]));
    }

    [Fact]
    public void TheInventoryOpensUsesEquipsAndDropsWithItsKeys()
    {
        using var run = new GameRun();
        // Trace: slot 0's potion is used with End, the sword and the armor are equipped with Home,
        // Delete drops the selected armor at (1.50, -3.00), and goto picks it up again.
        var output = Play(run, "goto CoinStack", "goto Potion", "goto Sword", "goto Armor", "key I", "show",
            "click KoalaMainInventorySlot0", "key End", "wait 1", "show",
            "click KoalaMainInventorySlot1", "key Home", "click KoalaMainInventorySlot2", "key Home", "click KoalaWeaponInventorySlot0", "show",
            "click KoalaArmorInventorySlot0", "show", "key Delete", "where", "goto ArmorPickup(Clone)", "key I", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("inventory KoalaMainInventory: [0] Poción x1 | [1] Espada x1 | [2] Armadura x1 | [3] -", screens[0]);
        Assert.Contains("bar HealthBar: 0.85", screens[1]);
        Assert.Contains("text ProfileHealth: 85", screens[1]);
        Assert.Contains("inventory KoalaMainInventory: [0]* - | [1] Espada x1", screens[1]);
        Assert.Contains("inventory KoalaWeaponInventory: [0]* Espada x1", screens[2]);
        Assert.Contains("text WeaponDamage: 10", screens[2]);
        Assert.Contains("inventory KoalaArmorInventory: [0]* Armadura x1", screens[3]);
        Assert.Contains("text ArmorValue: 1", screens[3]);
        Assert.Contains("ArmorPickup(Clone): (1.50, -3.00)", output);
        // closed again; the dropped armor picked up once more is the fifth alert, so the first one is gone
        Assert.DoesNotContain("inventory ", screens[4]);
        // Splitting on the label gives one more part than there are matches, so subtracting 1
        // counts the alerts shown.
        Assert.Equal(4, screens[4].Split("text AlertText:").Length - 1);
        Assert.DoesNotContain("Recibiste X5 Moneda", screens[4]);
        // One DELETE is sent for the used potion and one for the dropped armor, in that order.
        var deleted = Records(run, "articles").Where(r => (string)r["method"] == "DELETE").Select(r => (string)r["query"]).ToList();
        Assert.Equal(2, deleted.Count);
        Assert.Contains("id_game=Potion", deleted[0]);
        Assert.Contains("id_game=Armor", deleted[1]);
    }

    [Fact]
    public void TheClockRunsAndTurnsDayToNightAndBack()
    {
        using var run = new GameRun();
        // Trace: 2.1 + 657 s reads 18:59 (day), 2 s more reads 19:01 (night), and 660 s more reads
        // 06:02 (day again).
        var screens = GameRun.Screens(Play(run, "show", "wait 2.1", "click CloseInstructionsButton", "wait 657", "show", "wait 2", "show", "wait 660", "show"));
        var expected = new[] { ("08:00", "day"), ("18:59", "day"), ("19:01", "night"), ("06:02", "day") };
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.Contains("text TimeText: " + expected[i].Item1, screens[i]);
            Assert.Contains("image DayNightIcon: " + expected[i].Item2, screens[i]);
        }
    }

    [Fact]
    public void PauseFreezesPlayShowsTheControlsAndPostsTheBreak()
    {
        using var run = new GameRun();
        // Holding Left while paused must leave the player at the origin; the four dumps are
        // paused, controls open, controls closed, and resumed.
        var output = Play(run, "key Pause", "hold Left 0.5", "where", "show", "click ControlsButton", "show",
            "click CloseControlsButton", "show", "click ResumeButton", "wait 0.5", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("> where\nplayer: (0.00, 0.00)", output);
        Assert.Contains("text PauseTitle: Pausa", screens[0]);
        Assert.DoesNotContain("TimeText", screens[0]);
        Assert.DoesNotContain("MoveControls", screens[0]);
        Assert.Contains("text MoveControls: Caminar: flechas", screens[1]);
        Assert.DoesNotContain("MoveControls", screens[2]);
        Assert.DoesNotContain("PauseTitle", screens[3]);
        Assert.Contains("text TimeText: 08:00", screens[3]);
        // The pause and resume post exactly one Breaks time record.
        Assert.Equal("Breaks", (string)Records(run, "time").Single()["body"]["type"]);
    }

    /// <summary>Closing the pause menu's inventory raises inventoryClosing and then UnPause: two continues of one break.</summary>
    [Fact]
    public void ClosingTheInventoryPostsItsBreakOnce()
    {
        using var run = new GameRun();
        Play(run, "key Pause", "click InventoryButton", "wait 1", "click CloseInventoryButton", "wait 1");
        // Assert.Single returns the only record, so the inventory close and the UnPause together
        // must still post one break.
        Assert.Equal("Breaks", (string)Assert.Single(Records(run, "time"))["body"]["type"]);
    }

    [Fact]
    public void AVolumeSliderShowsItsPercentageAndSetsTheTrackVolume()
    {
        using var run = new GameRun();
        var screens = GameRun.Screens(Play(run, "click PauseButton", "click AudioButton", "show", "slide MusicSlider 0.25",
            "click CloseAudioButton", "click AudioButton", "show"));
        // Before the slider is moved, the music track shows full volume.
        Assert.Contains("text MusicPercentage: 100 %", screens[0]);
        // reopening reads the sliders back from the sound manager's track volumes
        Assert.Contains("slider MusicSlider: 0.25", screens[1]);
        Assert.Contains("text MusicPercentage: 25 %", screens[1]);
        Assert.Contains("text MasterPercentage: 100 %", screens[1]);
    }

    [Fact]
    public void QuitInThePauseMenuEndsTheProgram()
    {
        using var run = new GameRun();
        // Quitting ends the run, so the show command after it is never echoed.
        var output = Play(run, "key Pause", "click QuitButton", "show");
        Assert.Contains("> click QuitButton", output);
        Assert.DoesNotContain("> show", output);
    }
}
