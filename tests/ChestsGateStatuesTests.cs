/*
 * Plays Level 1 through GameRun command scripts and checks the chests, gate and statues through
 * the show screens, where listings, prompts and the server's records. Several tests play the level
 * again on the same run, so what a save brings back is checked too. CollectableSettingsTests
 * instead builds objects in this process.
 */
using System.Text.Json.Nodes;

/// <summary>Level 1's chests and their counter, the gate that a key opens, and the statues, run on the level scene as
/// `./play GarsaTo_Dev_Level1` opens it.</summary>
public class ChestsGateStatuesTests
{
    const string Level = "GarsaTo_Dev_Level1";

    [Fact]
    public void AChestOpensOnceCountsAutosavesAndPostsItsActionAndAReloadBringsBackEachChest()
    {
        using var run = new GameRun();
        var screens = GameRun.Screens(run.PlaySignedIn(Level, "show", "goto Chest", "key Interact", "wait 0.5", "show", "key Interact", "wait 5", "key I", "show"));
        Assert.Contains("text ChestsCounterText: 0/2", screens[0]);
        Assert.Contains("text ChestsCounterText: 1/2", screens[1]);
        Assert.Contains("text AlertText: Recibiste X1 Poción", screens[1]);
        Assert.Contains("inventory KoalaMainInventory: [0] Poción x1 | [1] -", screens[2]);
        // The server state must hold exactly one record with exactly one action, so posting the
        // chest action twice fails.
        var action = ((JsonArray)((JsonObject)run.State["records"]).Single().Value["actions"]).Single()["body"];
        Assert.Equal(("Chest", "Open"), ((string)action["type"], (string)action["action"]));
        // the chest's autosave kept it; a sleep's local save keeps it too, and both loads open it: counted once
        run.Play(Level, "goto Bed", "key Interact", "wait 1");
        // After the reload the counter still reads 1/2 and the opened chest gives nothing, while
        // CoinChest brings it to 2/2 with 5 to 9 coins, as the regex allows.
        screens = GameRun.Screens(run.Play(Level, "show", "goto Chest", "key Interact", "wait 0.5", "show", "goto CoinChest", "key Interact", "wait 0.5", "show"));
        Assert.Contains("text ChestsCounterText: 1/2", screens[0]);
        Assert.DoesNotContain("Recibiste", screens[1]);
        Assert.Contains("text ChestsCounterText: 2/2", screens[2]);
        Assert.Matches(@"text AlertText: Recibiste X[5-9] Moneda", screens[2]);
    }

    [Fact]
    public void AFullInventoryShowsTheChestPopupForItsTimeAndTheChestStaysClosed()
    {
        using var run = new GameRun();
        // Eight Swords as the saved inventory, which this test treats as full.
        var data = new JsonObject { ["obtainedItems"] = new JsonArray(new JsonObject { ["itemId"] = "Sword", ["quantity"] = 8 }) };
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject { ["Player_Data"] = data.ToJsonString() }.ToJsonString());
        // The popup must be up 2.5 s after the interaction and gone 1.5 s later.
        var screens = GameRun.Screens(run.Play(Level, "wait 2.1", "click CloseInstructionsButton", "goto Chest", "key Interact", "wait 2.5", "show", "wait 1.5", "show"));
        Assert.Contains("text ChestPopupText: Tu inventario está lleno", screens[0]);
        Assert.Contains("text ChestsCounterText: 0/2", screens[0]);
        Assert.DoesNotContain("ChestPopup", screens[1]);
        Assert.DoesNotContain("Recibiste", screens[1]);
    }

    [Fact]
    public void TheGateCannotBeUsedWithoutTheKeyAndOpensUsingItUp()
    {
        using var run = new GameRun();
        var output = run.Play(Level, "goto Gate", "key Interact", "where", "goto Key", "goto Gate", "key Interact", "where", "key Interact");
        // Splitting on the echoed where command gives three parts: before the first where, between
        // the two, and after the second, each later part opening with that where's listing.
        var parts = output.Split("> where");
        Assert.Contains("[prompt] Gate: can't be used", parts[0]);
        Assert.Contains("ClosedGate: (6.00, -3.00)", parts[1]);
        Assert.DoesNotContain("[prompt]", parts[1]);
        Assert.DoesNotContain("ClosedGate", parts[2]);
        Assert.Contains("[prompt] Gate: can't be used", parts[2]); // the key was used up
    }

    [Fact]
    public void APickedStatueShowsItsStatueOthersStayHiddenAndAReloadShowsItAgain()
    {
        using var run = new GameRun();
        var output = run.Play(Level, "where", "goto JaguarStatuePickup", "wait 0.2", "where", "goto Bed", "key Interact", "wait 1");
        // parts[1] is the listing before the pickup and parts[2] the one after; the bed sleep then
        // saves, so the next play is a reload.
        var parts = output.Split("> where");
        Assert.DoesNotContain("Statue: (", parts[1]);
        Assert.Contains("JaguarStatue: (9.00, -3.00)", parts[2]);
        Assert.DoesNotContain("CondorStatue: (", parts[2]);
        output = run.Play(Level, "where");
        Assert.Contains("JaguarStatue: (9.00, -3.00)", output);
        Assert.DoesNotContain("CondorStatue: (", output);
    }
}

/// <summary>The statues' settings asset, which outlives a scene, on objects made in this process.</summary>
[Collection("Player in this process")]
public class CollectableSettingsTests
{
    [Fact]
    public void TheSettingsShowTheStatuesOfTheSceneLoadedLast()
    {
        var settings = UnityEngine.ScriptableObject.CreateInstance<CollectableSettingsSO>();
        var item = UnityEngine.ScriptableObject.CreateInstance<MoreMountains.InventoryEngine.InventoryItem>();
        foreach (var scene in new[] { "First", "Second" })
        {
            var statue = new UnityEngine.GameObject(scene + "Statue").transform;
            // Each pass initializes the same asset again with a new statue, as a newly loaded
            // scene would; getting back the destroyed first statue fails Assert.Same.
            settings.Initialize(new List<CollectableItemData> { new() { collectableItem = item, collectableObject = statue } });
            Assert.Same(statue, settings.GetCollectableStatue(item));
            UnityEngine.Object.DestroyImmediate(statue.gameObject); // the scene is left
        }
    }
}
