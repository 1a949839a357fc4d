/*
 * Drives the main menu after a real login. Run registers the user and can add a cloud save, posted
 * to /save with the user's token, and a local save written into PlayerPrefs.json. Menu types the
 * credentials, waits eight seconds for the loading bar and intro, then runs the test's commands.
 * The tests read the screens captured at each show and the prefs the game wrote, to check which
 * save is kept and what the load, new game, credits and level buttons do.
 */
using System.Text.Json.Nodes;

/// <summary>The cloud save sync at login and the main menu's jobs, run from the login scene as ./play does.</summary>
public class MainMenuTests
{
    const string Email = "ana@example.com", Password = "secreto1";
    /// <summary>
    /// These login commands carry no wait, so callers append one before they read the menu.
    /// </summary>
    static readonly string[] LogIn = { $"type emailInputField {Email}", $"type passwordInputField {Password}", "click loginButton" };

    /// <summary>A run with the user, a cloud save of that scene and gender (none if null) and a local save of that date (none if null).</summary>
    static GameRun Run(string cloudScene, int cloudGender = 1, string localDate = null)
    {
        var run = new GameRun();
        run.AddUser(Email, Password);
        // The cloud save's dateTime is fixed at 2024-05-01. A local date of 2020 is therefore
        // older and a local date of 2099 is newer, which is how the first two tests choose the
        // winner.
        if (cloudScene != null)
            run.Send("POST", "/save", $"{{\"scene\":\"{cloudScene}\",\"save_id\":\"cloud-save\",\"device\":\"Test\",\"game_save\":" +
                $"{{\"email\":\"{Email}\",\"dateTime\":\"2024-05-01T10:00:00\",\"genderId\":{cloudGender}}}}}", run.SignIn(Email, Password));
        // The local save is stored under GameData plus the email, with save_id local-save and
        // gender 0. saveId and LastGender then show which copy was kept.
        if (localDate != null)
            File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject
            {
                ["GameData" + Email] = $"{{\"save_id\":\"local-save\",\"scene\":\"GarsaTo_Dev_Level3\",\"game_save\":{{\"dateTime\":\"{localDate}\",\"genderId\":0}}}}",
            }.ToJsonString());
        return run;
    }

    /// <summary>Logs in, waits for the loading bar and the menu's intro, then runs the commands.</summary>
    static string[] Menu(GameRun run, params string[] commands) => GameRun.Screens(run.Play(null, LogIn.Append("wait 8").Concat(commands).ToArray()));

    static JsonNode Prefs(GameRun run) => JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")));

    [Fact]
    public void ANewerCloudSaveIsStoredLocallyWithItsSaveIdAndGender()
    {
        // The cloud copy from 2024 beats the local one from 2020. Its save_id and gender 1 must
        // replace the local save and also fill saveId, LastGender and the per-email gender key.
        using var run = Run("GarsaTo_Dev_Level2", localDate: "2020-01-01T00:00:00");
        Assert.Contains("button loadGameButton", Menu(run, "show")[0]);
        var prefs = Prefs(run);
        Assert.Equal("cloud-save", (string)JsonNode.Parse((string)prefs["GameData" + Email])["save_id"]);
        Assert.Equal("cloud-save", (string)prefs["saveId"]);
        Assert.Equal(1, (int)prefs["LastGender"]);
        Assert.Equal(1, (int)prefs["GenderSelected_" + Email]);
    }

    [Fact]
    public void ANewerLocalSaveWinsOverTheCloud()
    {
        // Here the local date of 2099 is the newer one, so the local save and its gender 0 stay.
        using var run = Run("GarsaTo_Dev_Level2", localDate: "2099-01-01T00:00:00");
        Assert.Contains("button loadGameButton", Menu(run, "show")[0]);
        var prefs = Prefs(run);
        Assert.Equal("local-save", (string)JsonNode.Parse((string)prefs["GameData" + Email])["save_id"]);
        Assert.Equal("local-save", (string)prefs["saveId"]);
        Assert.Equal(0, (int)prefs["LastGender"]);
    }

    [Fact]
    public void WithNoSaveAnywhereTheMenuOffersNoLoadButton()
    {
        // With Run(null) and no localDate, nothing is posted and nothing is written locally, so
        // the load button must be missing entirely.
        using var run = Run(null);
        var screen = Menu(run, "show")[0];
        Assert.Contains("button newGameButton", screen);
        Assert.DoesNotContain("loadGameButton", screen);
    }

    [Fact]
    public void WhenTheCloudLoadFailsTheLocalSaveIsUsedAndTheMenuWorks()
    {
        // Only a local save exists, and the game server is pointed at a route that answers 404.
        // The menu must still offer loading and reach the loading screen.
        using var run = Run(null, localDate: "2020-01-01T00:00:00");
        run.GameServer = run.BaseUrl + "/down"; // the game server's every request fails (404)
        var screens = Menu(run, "show", "click loadGameButton", "show");
        Assert.Contains("button loadGameButton", screens[0]);
        Assert.StartsWith(" (MMAdditiveLoadingScreen)", screens[1]);
    }

    [Fact]
    public void NewGameDeletesTheSavedDataAndLoadsTheFirstLevelThroughTheLoadingScreen()
    {
        using var run = Run("GarsaTo_Dev_Level2");
        // Per-email folders and a SaveSystem file are created first, so the test can check that
        // New Game deletes every one of them.
        string[] folders = { "MMData/" + Email, "MMData/InventoryEngine/" + Email, "MMData/DialogueSystem/" + Email };
        foreach (var folder in folders)
        {
            Directory.CreateDirectory(Path.Combine(run.DataPath, folder));
            File.WriteAllText(Path.Combine(run.DataPath, folder, "old.json"), "{}");
        }
        Directory.CreateDirectory(Path.Combine(run.DataPath, "SaveSystem"));
        File.WriteAllText(Path.Combine(run.DataPath, "SaveSystem", "save0.json"), "{}");
        // the local save of the player's data: the sword in the inventory and picked from the ground
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject { ["Player_Data"] =
            "{\"obtainedItems\":[{\"itemId\":\"Sword\",\"quantity\":1}],\"pickedItems\":[{\"name\":\"Sword\",\"picked\":true}]}" }.ToJsonString());
        // The sword recorded in Player_Data must not carry over. The new level shows an empty slot
        // and 0 coins, and the where command must still print a Sword position.
        var output = run.Play(null, LogIn.Append("wait 8").Concat(new[] { "click newGameButton", "show", "wait 0.5", "key I", "show", "where" }).ToArray());
        var screens = GameRun.Screens(output);
        Assert.StartsWith(" (MMAdditiveLoadingScreen)", screens[0]);
        Assert.StartsWith(" (GarsaTo_Dev_Level1)", screens[1]);
        Assert.Contains("inventory KoalaMainInventory: [0] - |", screens[1]);
        Assert.Contains("text CoinsText: 0", screens[1]);
        Assert.Contains("\nSword: (", output);
        var prefs = Prefs(run);
        Assert.Null(prefs["GameData" + Email]);
        Assert.Null(prefs["Player_Data"]);
        // The saveId is not cleared: it is replaced by a newly made Guid.
        Assert.True(Guid.TryParse((string)prefs["saveId"], out _));
        Assert.All(folders, folder => Assert.False(Directory.Exists(Path.Combine(run.DataPath, folder))));
        Assert.False(File.Exists(Path.Combine(run.DataPath, "SaveSystem", "save0.json")));
    }

    /// <summary>
    /// A saved level scene opens as it is. A save that names the menu scene, or that has an empty
    /// scene name, opens the first level instead.
    /// </summary>
    [Theory]
    [InlineData("GarsaTo_Dev_Level2", "GarsaTo_Dev_Level2")]
    [InlineData("GarsaTo_Dev_MainMenu", "GarsaTo_Dev_Level1")]
    [InlineData("", "GarsaTo_Dev_Level1")]
    public void LoadGameOpensTheSavedSceneOrTheFirstLevel(string savedScene, string opened)
    {
        using var run = Run(savedScene);
        Assert.StartsWith($" ({opened})", Menu(run, "click loadGameButton", "wait 0.5", "show")[0]);
    }

    [Fact]
    public void CreditsMoveInThenFadeOut()
    {
        using var run = Run(null);
        // The credits are absent before the click, visible half a second after it, and gone again
        // four seconds after it.
        var screens = Menu(run, "show", "click creditsButton", "wait 0.5", "show", "wait 3.5", "show");
        Assert.DoesNotContain("creditsText", screens[0]);
        Assert.Contains("text creditsText: Créditos", screens[1]);
        Assert.DoesNotContain("creditsText", screens[2]);
    }

    [Fact]
    public void ALevelButtonSetsTheLevelThatTheStartButtonLoads()
    {
        using var run = Run(null);
        // Picking level 3 hides the level buttons and shows the start button, which then loads
        // level 3 rather than the first level.
        var screens = Menu(run, "click levelSelectionButton", "click level3Button", "show", "click startLevelButton", "wait 0.5", "show");
        Assert.Contains("button startLevelButton", screens[0]);
        Assert.DoesNotContain("level1Button", screens[0]);
        Assert.StartsWith(" (GarsaTo_Dev_Level3)", screens[1]);
    }

    [Fact]
    public void TheLoadingBarRunsThenTheMenuButtonsShow()
    {
        using var run = Run(null);
        // No eight-second wait is used here, so the bar is caught while it runs. At 0.1 s the
        // title reads Cargando. At about 1.6 s the slider reads 0.54 and the label 54%. At about
        // 7.6 s the menu buttons have replaced the bar.
        var screens = GameRun.Screens(run.Play(null, LogIn.Concat(new[] { "wait 0.1", "show", "wait 1.5", "show", "wait 6", "show" }).ToArray()));
        Assert.Contains("text loadingTitleTxt: Cargando.", screens[0]);
        Assert.DoesNotContain("newGameButton", screens[0]);
        Assert.Contains("slider loadingSlider: 0.54", screens[1]);
        Assert.Contains("text loadingValueTxt: 54%", screens[1]);
        Assert.Contains("button newGameButton", screens[2]);
        Assert.DoesNotContain("loadingSlider", screens[2]);
    }
}
