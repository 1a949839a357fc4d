using System.Text.Json.Nodes;

/// <summary>The fishing minigame of level 1, played as `./play GarsaTo_Dev_Level1` does by a signed-in user.</summary>
public class FishingTests
{
    static string Play(GameRun run, params string[] commands) =>
        run.PlaySignedIn("GarsaTo_Dev_Level1", GameRun.CloseInstructions.Concat(commands).ToArray());

    /// <summary>
    /// Unlike a single-user read, SelectMany gathers the articles of every user in the records.
    /// Users with no articles add nothing. Each record yields its body's id_game, in record order.
    /// </summary>
    static string[] Articles(GameRun run) => ((JsonObject)run.State["records"]).SelectMany(u => (JsonArray)u.Value["articles"] ?? new JsonArray())
        .Select(r => (string)r["body"]["id_game"]).ToArray();

    [Fact]
    public void WithoutARodTheFishingPointDoesNothing()
    {
        using var run = new GameRun();
        // Without the rod, interacting shows no prompt.
        var output = Play(run, "goto FishingPoint", "key Interact", "wait 0.5", "show", "hold Left 0.25", "where");
        Assert.DoesNotContain("Prompt", GameRun.Screens(output)[0]);
        // Holding Left still moves the player to x = 4.xx, so the point did not freeze the player.
        Assert.Matches(@"player: \(4\.\d\d, -6\.00\)", output);
    }

    [Fact]
    public void WithTheRodTheKeysInOrderCatchTheFish()
    {
        using var run = new GameRun();
        // The first wave is Up then Left. The second is Right, Down, Up, pressed before its
        // message is checked 2.1 seconds later.
        var output = Play(run, "goto FishingRod", "goto FishingPoint", "key Interact", "wait 0.5", "show", "hold Left 0.25", "where",
            "key UpArrow", "key LeftArrow", "wait 0.1", "show", "wait 2", "show",
            "key RightArrow", "key DownArrow", "key UpArrow", "wait 2.1", "show", "wait 2", "show", "hold Left 0.25", "where");
        var screens = GameRun.Screens(output);
        Assert.Contains("image FishingTimeGauge: time-gauge 0.87\nimage PromptKey: key-UpArrow\nimage PromptEffect: key-UpArrow-selected\nimage PromptKey: key-LeftArrow\n", screens[0]);
        // While fishing, holding Left leaves the player at the point's spot (6, -6).
        Assert.Contains("> where\nplayer: (6.00, -6.00)", output);
        Assert.Contains("text FishingMessage: ¡Secuencia completada!", screens[1]);
        Assert.Contains("image PromptKey: key-RightArrow\nimage PromptEffect: key-RightArrow-selected\nimage PromptKey: key-DownArrow\nimage PromptKey: key-UpArrow\n", screens[2]);
        Assert.Contains("text FishingMessage: Éxito de pesca", screens[3]);
        Assert.Contains("Recibiste X1 Pez", screens[3]);
        // Two seconds after success, every fishing element is gone; only the FishingPoint object's
        // name may remain.
        Assert.DoesNotContain("Fishing", screens[4].Replace("FishingPoint", ""));
        Assert.Matches(@"player: \(4\.\d\d, -6\.00\)", output);
        // The rod and then the fish are stored as articles, in that order.
        Assert.Equal(new[] { "FishingRod", "Fish" }, Articles(run));
    }

    /// <summary>A wrong key does not count, so the second wave's time runs out: after a completed wave its timer must end
    /// the attempt once, with the message kept two seconds; the point can be fished again.</summary>
    [Fact]
    public void AWrongKeyLetsTheTimeRunOutAndTheFishingFails()
    {
        using var run = new GameRun();
        // DownArrow is not the second wave's first key, so that wave's time runs out.
        var output = Play(run, "goto FishingRod", "goto FishingPoint", "key Interact", "wait 0.5", "key UpArrow", "key LeftArrow", "wait 2.2",
            "key DownArrow", "wait 4", "show", "wait 1.6", "show", "wait 0.4", "show", "hold Left 0.25", "where", "goto FishingPoint", "key Interact", "wait 0.1", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("text FishingMessage: Pesca fallida", screens[0]);
        Assert.Contains("text FishingMessage: Pesca fallida", screens[1]);
        // Six seconds after the wrong key, the failure message is gone.
        Assert.DoesNotContain("Fishing", screens[2].Replace("FishingPoint", ""));
        Assert.Matches(@"player: \(4\.\d\d, -6\.00\)", output);
        // The point starts again from the first wave's first key.
        Assert.Contains("image PromptKey: key-UpArrow", screens[3]);
        // A failed catch adds no Fish article.
        Assert.Equal(new[] { "FishingRod" }, Articles(run));
    }

    [Fact]
    public void TheMobileKeyButtonsPressTheSameKeys()
    {
        using var run = new GameRun();
        // The buttons replace the keys of the first wave, Up then Left.
        var screens = GameRun.Screens(Play(run, "goto FishingRod", "goto FishingPoint", "key Interact", "wait 0.5",
            "click FishingButtonUpArrow", "wait 0.2", "show", "click FishingButtonLeftArrow", "wait 0.2", "show"));
        Assert.Contains("image FishingButtonUpArrow: button-UpArrow", screens[0]);
        // One correct button alone does not complete the wave.
        Assert.DoesNotContain("FishingMessage", screens[0]);
        Assert.Contains("text FishingMessage: ¡Secuencia completada!", screens[1]);
    }
}

/// <summary>The fishing waves' rules, on objects made in this process.</summary>
[Collection("Player in this process")]
public class FishingSequenceTests
{
    [Fact]
    public void AFailDuringThePauseAfterAWaveStartsNoNextWave()
    {
        var key = UnityEngine.ScriptableObject.CreateInstance<ButtonReferenceSO>();
        key.buttonKeyCode = UnityEngine.KeyCode.UpArrow;
        var point = UnityEngine.ScriptableObject.CreateInstance<FishingPointSettingsSO>();
        // Two waves, each needing only UpArrow.
        point.fishingData = new List<FishingData> { new() { buttonReferences = new() { key } }, new() { buttonReferences = new() { key } } };
        var controller = new UnityEngine.GameObject("Fishing").AddComponent<FishingSequenceController>();
        int waves = 0;
        // SequenceStarted counts how many waves start.
        controller.SequenceStarted += () => waves++;
        UnityEngine.Time.timeScale = 1;
        controller.StartSequence(point, null, null);
        // The one correct button press completes the first wave.
        controller.FishingMobileButtonPressed(key);
        UnityEngine.Player.Frame(); // the first wave is done: a two-second pause
        // The fail comes inside the two-second pause.
        controller.FishingFailed();
        // Steps 150 frames so the pause ends while the test is still counting.
        for (int i = 0; i < 150; i++) UnityEngine.Player.Frame();
        // Only the first wave started: the fail cancelled the second.
        Assert.Equal(1, waves);
        UnityEngine.Object.DestroyImmediate(controller.gameObject);
    }
}
