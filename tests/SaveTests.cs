/*
 * Checks sleeping and saving on level 1. It covers the bed's freeze, clock jump and cooldown, and
 * what the next run restores: inventories, coins, clock, positions and object states. It also
 * covers autosaves after chests and delivered records, the Player_Data local save, and
 * save-and-exit with and without a working cloud save. Tests that need cloud saves use Run, which
 * adds a user, and start with the NewGame login commands; the others open the level directly.
 * Cloud saves are counted from the server log and local data is read from files under the run's
 * data path. Several tests therefore play twice on one run to check what a later start loads.
 */
using System.Text.Json.Nodes;

/// <summary>Sleeping, saving and loading: from the login through a new game (cloud saves), or on the level as `./play GarsaTo_Dev_Level1` opens it.</summary>
public class SaveTests
{
    const string Email = "ana@example.com", Password = "secreto1";

    /// <summary>Logs in, starts a new game and lets the first level open.</summary>
    static readonly string[] NewGame =
        { $"type emailInputField {Email}", $"type passwordInputField {Password}", "click loginButton", "wait 8", "click newGameButton", "wait 0.5" };

    static GameRun Run()
    {
        var run = new GameRun();
        run.AddUser(Email, Password);
        return run;
    }

    /// <summary>
    /// Counts successful save posts: splitting on the log line gives one more piece than there are
    /// matches.
    /// </summary>
    static int CloudSaves(GameRun run) => run.ServerLog.Split("POST /save -> 200").Length - 1;

    /// <summary>
    /// Player_Data is a JSON string stored inside the prefs JSON, so callers parse the returned
    /// text again.
    /// </summary>
    static string PlayerData(GameRun run) => (string)JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")))["Player_Data"];

    [Fact]
    public void SleepingFreezesAddsTwelveHoursSavesLocallyAndInTheCloudThenRefusesDuringTheCooldown()
    {
        using var run = Run();
        // Right after Interact, the held Left must leave the player at (6, 0). The hold 0.3
        // seconds later moves the player to about x = 4, and a second Interact during the cooldown
        // must not sleep again.
        var output = run.Play(null, NewGame.Concat(new[] { "goto Bed", "key Interact", "hold Left 0.25", "where", "wait 0.3", "show",
            "hold Left 0.25", "where", "key Interact", "wait 1", "show" }).ToArray());
        var screens = GameRun.Screens(output);
        Assert.Contains("> where\nplayer: (6.00, 0.00)", output);
        Assert.Matches(@"> where\nplayer: \(4\.\d\d, 0\.00\)", output);
        Assert.Matches("text TimeText: 20:0[0-2]", screens[0]);
        Assert.Contains("image LocalStorageIcon: local", screens[0]);
        Assert.Contains("image CloudStorageIcon: cloud", screens[0]);
        Assert.Matches("text TimeText: 20:0[1-3]", screens[1]); // no second night's sleep
        // Only the first sleep reached the cloud.
        Assert.Equal(1, CloudSaves(run));
        var save = run.State["saves"].AsObject().Single().Value;
        Assert.Equal("GarsaTo_Dev_Level1", (string)save["scene"]);
        // Inventories are written per account, in a folder named after the email.
        Assert.True(File.Exists(Path.Combine(run.DataPath, "MMData/InventoryEngine", Email, "KoalaCoinInventory_.inventory")));
    }

    [Fact]
    public void AfterSleepingANewRunBringsBackInventoriesCoinsClockAndObjectStates()
    {
        using var run = new GameRun();
        // Picks up the coins, potion and sword, works with the sword in the inventory and opens
        // the door before sleeping. The next run must restore all of this.
        run.Play("GarsaTo_Dev_Level1", "goto CoinStack", "goto Potion", "goto Sword", "key I", "click KoalaMainInventorySlot1", "key Home", "key I",
            "goto DoorSwitch", "key Interact", "goto Bed", "key Interact", "wait 1");
        var file = Path.Combine(run.DataPath, "MMData/MMPersistence/MMPersistency.persistence");
        // Edits the saved x of the object at (-6, 3) to -4 in the persistence file. Finding the
        // Villager at (-4, 3) after loading shows the position is read from the save.
        File.WriteAllText(file, File.ReadAllText(file).Replace(@"{\""x\"":-6.0,\""y\"":3.0", @"{\""x\"":-4.0,\""y\"":3.0"));
        var output = run.Play("GarsaTo_Dev_Level1", "key I", "show", "where");
        var screen = GameRun.Screens(output)[0];
        Assert.Contains("text CoinsText: 5", screen);
        Assert.Contains("text TimeText: 20:00", screen);
        Assert.Contains("inventory KoalaMainInventory: [0] Poción x1 | [1] -", screen);
        Assert.Contains("inventory KoalaWeaponInventory: [0]* Espada x1", screen);
        Assert.Contains("player: (6.00, 0.00)", output);
        Assert.Contains("Villager: (-4.00, 3.00)", output);
        // Only the part after the where echo is searched, so the picked objects and the opened
        // door must be absent from the scene listing.
        foreach (var gone in new[] { "CoinStack", "Potion:", "Sword:", "ClosedDoor" })
            Assert.DoesNotContain(gone, output.Substring(output.IndexOf("> where")));
    }

    [Fact]
    public void AnAutosaveKeepsTheMainInventoryWithTheOpenedChest()
    {
        using var run = new GameRun();
        // Opening the chest autosaves, so the next play without sleeping still has the potion and
        // one of two chests counted.
        run.Play("GarsaTo_Dev_Level1", "goto Chest", "key Interact", "wait 1");
        var screen = GameRun.Screens(run.Play("GarsaTo_Dev_Level1", "key I", "show"))[0];
        Assert.Contains("inventory KoalaMainInventory: [0] Poción x1 | [1] -", screen);
        Assert.Contains("text ChestsCounterText: 1/2", screen);
    }

    [Fact]
    public void DeliveredRecordsAutosaveOnceAndASaveAskedDuringASaveRunsAfterIt()
    {
        using var run = Run();
        run.Play(null, NewGame.Concat(new[] { "goto CoinStack", "goto Potion", "goto Sword", "goto Armor", "wait 3" }).ToArray());
        // Three article deliveries together cause a single cloud save.
        Assert.Equal(3, run.ServerLog.Split("POST /articles -> 200").Length - 1);
        Assert.Equal(1, CloudSaves(run));
        // the chest's records arrive while the sleep's save is running
        run.Play(null, NewGame.Concat(new[] { "goto Bed", "key Interact", "wait 0.6", "goto Chest", "key Interact", "wait 3" }).ToArray());
        // The sleep's save and the one asked for by the chest's records run one after the other.
        // They add two to the first play's save for three in total.
        Assert.Equal(3, CloudSaves(run));
    }

    [Fact]
    public void TheLocalSaveKeepsPlayerDataAndTheNextStartRestoresIt()
    {
        using var run = new GameRun();
        // The potion and the chest give two potions. The show 0.1 seconds after sleeping catches
        // the saved notice, and the one two seconds later finds it gone.
        var screens = GameRun.Screens(run.Play("GarsaTo_Dev_Level1", "wait 2.1", "click CloseInstructionsButton", "goto Potion", "goto Chest", "key Interact", "goto Bed", "key Interact",
            "wait 0.1", "show", "wait 2", "show"));
        Assert.Contains("text QuestText: Juego Guardado", screens[0]);
        Assert.DoesNotContain("QuestText", screens[1]);
        var data = JsonNode.Parse(PlayerData(run));
        Assert.Equal(0, (int)data["money"]);
        Assert.Equal("Potion", (string)data["obtainedItems"][0]["itemId"]);
        Assert.Equal(2, (int)data["obtainedItems"][0]["quantity"]);
        Assert.Contains(data["pickedItems"].AsArray(), p => (string)p["name"] == "Potion" && (bool)p["picked"]);
        Assert.True((bool)data["chests"][0]["isOpened"]);
        Assert.NotNull(data["missionsData"]["missions"]);
        // attackLevel is set to 7 and written back as the only PlayerPrefs entry. The next sleep
        // must keep 7, which shows the data was loaded rather than rebuilt.
        data["attackLevel"] = 7f;
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject { ["Player_Data"] = data.ToJsonString() }.ToJsonString());
        var output = run.Play("GarsaTo_Dev_Level1", "key I", "show", "key I", "where", "goto Chest", "key Interact", "goto Bed", "key Interact", "wait 1", "show");
        screens = GameRun.Screens(output);
        Assert.Contains("inventory KoalaMainInventory: [0] Poción x2 | [1] -", screens[0]);
        Assert.DoesNotContain("Potion:", output.Substring(output.IndexOf("> where")));
        Assert.DoesNotContain("Recibiste", screens[1]); // the opened chest gives nothing again
        Assert.Equal(7f, (float)JsonNode.Parse(PlayerData(run))["attackLevel"]);
    }

    [Fact]
    public void SaveAndExitSavesInTheCloudThenQuitsASecondLater()
    {
        using var run = Run();
        // Three shows are sent but only two screens exist: the game quits after the 0.9-second
        // show and before the one 0.2 seconds later.
        var output = run.Play(null, NewGame.Concat(new[] { "click ExitButton", "show", "click ExitSaveButton", "wait 0.9", "show", "wait 0.2", "show" }).ToArray());
        var screens = GameRun.Screens(output);
        Assert.Contains("button ExitSaveButton", screens[0]);
        Assert.Contains("text ExitTitle: Guardando... no cierres el juego.", screens[1]);
        Assert.DoesNotContain("ExitSaveButton", screens[1]);
        Assert.Equal(2, screens.Length);
        Assert.Equal(1, CloudSaves(run));
    }

    [Fact]
    public void WhenTheCloudSaveFailsExitOffersARetryAndCancelQuitsWithoutSaving()
    {
        using var run = Run();
        // the account is deleted on the server while the game runs: its token is refused (401) and there is no refresh
        var output = run.Play(null, NewGame.Append("click ExitButton").ToArray(),
            () => run.Send("DELETE", "/user/delete", token: run.SignIn(Email, Password)),
            "click ExitSaveButton", "wait 0.5", "show", "click ExitCancelButton", "show");
        var screen = GameRun.Screens(output).Last();
        Assert.Contains("text ExitTitle: No se pudo guardar en la nube", screen);
        Assert.Contains("text ExitSaveButtonText: Reintentar y salir", screen);
        Assert.Contains("text ExitCancelButtonText: Salir sin guardar en nube", screen);
        Assert.Contains("POST /save -> 401", run.ServerLog);
        // No show echo after ExitCancelButton means the game quit before the final show.
        Assert.DoesNotContain("> show", output.Substring(output.LastIndexOf("> click ExitCancelButton")));
    }
}
