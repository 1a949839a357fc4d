/*
 * Checks level 1's opening through whole game runs: the intro videos picked by the saved
 * LastGender preference, the gender timelines, and the additive scene, plus one in-process walk of
 * VideoManager's next and previous. Run makes a run with one registered user. The run is reached
 * either through the main menu, with LogIn's typed credentials, or through PlayLevel, which writes
 * a bearer token into PlayerPrefs.json and opens the level directly. Watched reads the per-user
 * video inventory that the game saves, so a second Play in the same test sees what the first one
 * left.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

/// <summary>Level 1's start: the intro videos and timelines for the chosen gender, watched ones skipped on the next run, and the additive scene.</summary>
public class IntroTests
{
    /// <summary>
    /// Shared by AddUser, the typed login and SignIn, so the registered account and every
    /// credential used later match.
    /// </summary>
    const string Email = "ana@example.com", Password = "secreto1";

    /// <summary>Logs in, presses that main-menu button and lets the first level open.</summary>
    static string[] LogIn(string menuButton, params string[] commands) =>
        new[] { $"type emailInputField {Email}", $"type passwordInputField {Password}", "click loginButton", "wait 8", "click " + menuButton, "wait 0.5" }.Concat(commands).ToArray();

    /// <summary>Plays the level as `./play GarsaTo_Dev_Level1` opens it, with the tokens of a signed-in user.</summary>
    static string PlayLevel(GameRun run, params string[] commands)
    {
        // WriteAllText replaces the whole prefs file, so any earlier key such as LastGender is
        // gone and the level starts with only the token.
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject { ["BearerToken"] = run.SignIn(Email, Password) }.ToJsonString());
        return run.Play("GarsaTo_Dev_Level1", commands);
    }

    /// <summary>
    /// Each entry carries videoName and videoWatched, in the saved order that the asserts index.
    /// </summary>
    static JsonArray Watched(GameRun run) =>
        (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "MMData/InventoryEngine", Email, "VideoManager_.inventory")))["videoData"];

    static GameRun Run()
    {
        var run = new GameRun();
        run.AddUser(Email, Password);
        return run;
    }

    [Fact]
    public void TheIntroPlaysTheChosenGendersVideosMutedThenItIsSavedAsWatchedAndSkipped()
    {
        using var run = Run();
        // LastGender 1 is what selects the intro_female videos expected below; there is no token
        // here, so this run signs in through the main menu.
        File.WriteAllText(Path.Combine(run.DataPath, "PlayerPrefs.json"), new JsonObject { ["LastGender"] = 1 }.ToJsonString());
        var output = run.Play(null, LogIn("newGameButton", "show", "wait 3", "click CloseInstructionsButton", "show", "goto Bed", "key Interact", "wait 1"));
        // Screens[0] is the dump taken while the first video plays, and screens[1] the one taken
        // after the instructions close.
        var screens = GameRun.Screens(output);
        // the first video's end plays the next one; the first one's fade out restores the sound
        Assert.Matches(@"\[video\] IntroVideo plays \S*/Videos/intro_female_1\.mp4\n\[sound\] Master muted\n[\s\S]*\[video\] IntroVideo ends\n" +
            @"\[video\] IntroVideo plays \S*/intro_female_2\.mp4\n[\s\S]*\[video\] IntroVideo ends\n", output);
        Assert.Matches(@"intro_female_2\.mp4\n[\s\S]*\[sound\] Master unmuted\n", output);
        Assert.Contains("image IntroVideoScreen: video", screens[0]);
        Assert.DoesNotContain("IntroVideoScreen", screens[1]);
        Assert.DoesNotContain("IntroLoadingText", screens[1]);
        // Only the first two saved entries are compared: the male intro stays unwatched and the
        // female one is marked watched.
        Assert.Equal(new[] { "IntroMale:false", "IntroFemale:true" }, Watched(run).Take(2).Select(v => $"{v["videoName"]}:{v["videoWatched"]}"));

        // The second run uses the same data folder, so the saved watched flag makes the intro
        // skip: no video lines and no mute at all.
        output = run.Play(null, LogIn("loadGameButton", "show", "wait 2.1", "click CloseInstructionsButton", "goto Bed", "key Interact", "wait 1"));
        Assert.DoesNotContain("[video]", output);
        Assert.DoesNotContain("[sound] Master muted", output);
        Assert.DoesNotContain("IntroLoadingText", GameRun.Screens(output)[0]);
        Assert.Equal(4, Watched(run).Count); // saved again: one entry a video
    }

    [Fact]
    public void TheChosenGendersTimelinePlaysThenOnceWatchedStopsItself()
    {
        using var run = Run();
        // PlayLevel leaves no LastGender in the prefs, and the male timeline is what this run
        // expects; sleeping at Bed saves, so the next PlayLevel finds the timeline watched.
        var output = PlayLevel(run, "wait 2.1", "click CloseInstructionsButton", "goto Bed", "key Interact", "wait 1");
        Assert.Contains("[timeline] IntroTimelineMale plays", output);
        Assert.Contains("[timeline] IntroTimelineMale stops at 1.00 s", output);
        Assert.DoesNotContain("IntroTimelineFemale", output);
        output = PlayLevel(run, "wait 1.5");
        // Once watched, the timeline stops at 0.00 s straight after it starts playing.
        Assert.Contains("[timeline] IntroTimelineMale plays\n[timeline] IntroTimelineMale stops at 0.00 s", output);
    }

    [Fact]
    public void TheAdditiveSceneLoadsOnceWhenTheLevelStarts()
    {
        using var run = Run();
        var output = PlayLevel(run, "wait 2", "where");
        // A second load of the additive scene would print a second AdditiveArea line for where, so
        // exactly one match is required.
        Assert.Single(Regex.Matches(output, @"\nAdditiveArea: \(0\.00, -12\.00\)"));
    }
}

/// <summary>The video manager's next and previous, on objects made in this process.</summary>
[Collection("Player in this process")]
public class VideoManagerTests
{
    [Fact]
    public void NextAndPreviousWalkEveryVideoOfTheGenderAndWrapAtItsEnds()
    {
        var go = new UnityEngine.GameObject("Videos");
        // Unity defers Awake on an inactive object until SetActive(true), so every private field
        // below is set before the manager first runs.
        go.SetActive(false);
        var videos = go.AddComponent<VideoManager>();
        var player = go.AddComponent<UnityEngine.Video.VideoPlayer>();
        var intro = UnityEngine.ScriptableObject.CreateInstance<IntroVideosDataSO>();
        intro.videoReferences = new List<IntroVideoStoraged>();
        foreach (var (field, value) in new (string, object)[] { ("videoPlayer", player), ("loading", go.AddComponent<UnityEngine.CanvasGroup>()),
            ("canvasGroup", new UnityEngine.GameObject("Screen").AddComponent<UnityEngine.CanvasGroup>()), ("introVideosData", intro),
            ("characterGenderSelected", UnityEngine.ScriptableObject.CreateInstance<CharacterGenderSelectedSO>()),
            ("videoConfi", new List<VideoConfiguration> { new() { genderVideo = GenderVideo.Male, videoURLs = new List<string> { "a", "b", "c" } } }) })
            UnityEngine.SceneFile.Set(videos, field, value);
        go.SetActive(true);
        var played = new List<string>();
        videos.PlayVideoByIndex(0);
        played.Add(Path.GetFileName(player.url));
        // Trace: a, then next gives b and c and wraps to a; previous wraps from a back to c and
        // then gives b.
        foreach (var next in new[] { true, true, true, false, false })
        {
            if (next) videos.PlayNextVideo(); else videos.PlayPreviousVideo();
            played.Add(Path.GetFileName(player.url));
        }
        Assert.Equal(new[] { "a", "b", "c", "a", "c", "b" }, played);
        UnityEngine.Object.DestroyImmediate(go);
    }
}
