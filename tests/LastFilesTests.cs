using UnityEngine;

/// <summary>The jobs of the last files joined: the main menu's version text, level 1's music playlist and subtitle mode,
/// the pause menu's game-event buttons and its animated art, played as ./play does by a signed-in user. The pause menu's
/// engine-event button (ResumeButton) is LevelTests' pause test.</summary>
public class LastFilesTests
{
    static string Level(GameRun run, params string[] commands) => run.PlaySignedIn("GarsaTo_Dev_Level1", commands);

    [Fact]
    public void TheMainMenuShowsTheGameVersion()
    {
        using var run = new GameRun();
        run.AddUser("ana@example.com", "secreto1");
        var output = run.Play(null, "type emailInputField ana@example.com", "type passwordInputField secreto1", "click loginButton", "wait 8", "show");
        Assert.Contains("text versionText: 1.0", GameRun.Screens(output)[0]);
    }

    [Fact]
    public void TheLevelsPlaylistPlaysItsLoopingSongOnTheMusicTrackOnce()
    {
        using var run = new GameRun();
        var output = Level(run, "wait 3");
        Assert.Single(output.Split("[audio] MMAudioSourcePool_0 plays level1-music").Skip(1));
    }

    [Fact]
    public void ThePauseMenusInventoryButtonOpensTheInventoryAndItsCloseButtonResumes()
    {
        using var run = new GameRun();
        var output = Level(run, "key Pause", "click InventoryButton", "show", "hold Left 0.25", "click CloseInventoryButton", "hold Left 0.25", "where", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("inventory KoalaMainInventory:", screens[0]);
        Assert.DoesNotContain("PauseTitle", screens[0]);
        Assert.Matches(@"> where\nplayer: \(-1\.\d\d, 0\.00\)", output);
        Assert.DoesNotContain("inventory ", screens[1]);
        Assert.Contains("text TimeText:", screens[1]);
    }

    [Fact]
    public void ThePauseMenusArtCyclesItsSpritesWhileTheGameIsPaused()
    {
        using var run = new GameRun();
        var screens = GameRun.Screens(Level(run, "key Pause", "show", "wait 0.2", "show"));
        Assert.Contains("image PauseAnimation: pause-1", screens[0]);
        Assert.Matches(@"image PauseAnimation: pause-[23]", screens[1]);
    }

    [Fact]
    public void ACinematicLetsSubtitlesAdvanceOnTheirOwnUntilItStops()
    {
        using var run = new GameRun();
        var output = Level(run, "lua PlayingCinematic()", "lua CinematicStopped()");
        Assert.Contains("[subtitles] continue button Never, at least 7 s a line\n> lua CinematicStopped()\n[subtitles] continue button Always, at least 5 s a line", output);
    }
}

/// <summary>The main menu's layers scroll left at their speed and wrap back to the right edge past the end, run in this
/// process through the player's frames.</summary>
[Collection("Player in this process")]
public class ParallaxTests
{
    [Fact]
    public void LayersScrollLeftAndWrapToTheRightEdgePastTheEnd()
    {
        var near = new GameObject("Near").AddComponent<UnityEngine.UI.Image>();
        var far = new GameObject("Far").AddComponent<UnityEngine.UI.Image>();
        var layers = new[] { (RectTransform)near.transform, (RectTransform)far.transform };
        layers[0].anchoredPosition = new Vector2(0, 5);
        layers[1].anchoredPosition = new Vector2(-1901, 5);
        SceneFile.Set(new GameObject("Parallax").AddComponent<UIParallaxScroller>(), "parallaxObjects", layers);
        Time.timeScale = 1;
        for (int i = 0; i < 60; i++) Player.Frame();
        Assert.Equal(-100, layers[0].anchoredPosition.x, 0.5);
        // past -1920 after 12 frames (at -1921): back at 1920, the overshoot dropped, then 48 frames more
        Assert.Equal(1920 - 80, layers[1].anchoredPosition.x, 0.5);
        Assert.Equal(5, layers[1].anchoredPosition.y);
    }
}
