/// <summary>Level 1's ice, stairs, level end, interaction area and tile changer, run on the level scene as
/// `./play GarsaTo_Dev_Level1` opens it.</summary>
public class IceStairsLevelEndTests
{
    const string Level = "GarsaTo_Dev_Level1";

    /// <summary>
    /// Keeps each line printed by `where` for the player, without its 8-character "player: "
    /// prefix, e.g. "(18.20, -7.00)".
    /// </summary>
    static string[] Positions(string output) =>
        output.Split('\n').Where(l => l.StartsWith("player: ")).Select(l => l.Substring(8)).ToArray();

    [Fact]
    public void OnIceTheInputIsLockedAndThePlayerSlidesThePressedWayToTheWallThenWalksOffTheIce()
    {
        using var run = new GameRun();
        var at = Positions(run.Play(Level, GameRun.CloseInstructions.Concat(new[] { "goto IceStart", "hold Right 0.1", "hold Up 0.3", "wait 1", "where",
            "hold Down 0.1", "wait 0.5", "where", "hold Down 0.25", "where" }).ToArray()));
        Assert.Equal("(18.20, -7.00)", at[0]); // Up while sliding did nothing; stopped short of the wall at 19
        Assert.Matches(@"\(18\.20, -7\.9\d\)", at[1]); // slid down off the ice
        Assert.Matches(@"\(18\.20, -9\.2\d\)", at[2]); // walks at its own speed again
    }

    [Fact]
    public void ArrivingOnIceWithNoInputWaitsForADirection()
    {
        using var run = new GameRun();
        // The player arrives on the ice with no key held and stays at (16, -7). Only a later Right
        // press makes it slide, to 18.27.
        var at = Positions(run.Play(Level, "goto Ice", "wait 0.5", "where", "hold Right 0.1", "wait 1", "where"));
        Assert.Equal(new[] { "(16.00, -7.00)", "(18.27, -7.00)" }, at);
    }

    [Fact]
    public void OffTheIceTheSlideLeavesThePlayerAloneAtTheIceWallsFarSide()
    {
        using var run = new GameRun();
        var at = Positions(run.Play(Level, GameRun.CloseInstructions.Concat(new[] { "goto IceStart", "hold Right 0.3", "wait 1", "hold Left 0.5", "wait 1",
            "goto ExitKey", "hold Left 0.6", "hold Right 0.4", "where", "hold Up 0.4", "where" }).ToArray()));
        // After walking off past the ice wall, the player moves freely: Up goes from y = -7.00 to
        // -4.92 with no slide.
        Assert.Equal(new[] { "(22.58, -7.00)", "(22.58, -4.92)" }, at);
    }

    [Fact]
    public void OnStairsThePlayerIsSlowerAndSidewaysInputClimbsOrDescends()
    {
        using var run = new GameRun();
        // On the stairs, Right and Left press sideways, and Up changes nothing there. The last
        // press checks the speed off the stairs.
        var at = Positions(run.Play(Level, "goto Stairs", "hold Right 0.5", "where", "hold Up 0.5", "where", "hold Left 0.5", "where",
            "goto IceStart", "hold Left 0.25", "where"));
        // Right moves diagonally up to (23.41, -9.59). Up leaves the position unchanged. Left goes
        // down to (22.50, -10.50).
        Assert.Equal(new[] { "(23.41, -9.59)", "(23.41, -9.59)", "(22.50, -10.50)" }, at.Take(3));
        Assert.Matches(@"\(11\.1\d, -7\.00\)", at[3]); // off the stairs its speed is back
    }

    [Fact]
    public void TheLevelEndDoesNothingWithoutItsKeyAndWithItLoadsLevel2AtItsEntryPoint()
    {
        using var run = new GameRun();
        // Two tries at the level end: first without the exit key, then after picking it up.
        var output = run.Play(Level, "goto LevelEnd", "key Interact", "wait 0.5", "where", "show",
            "goto ExitKey", "goto LevelEnd", "key Interact", "wait 0.5", "where", "show");
        var screens = GameRun.Screens(output);
        // Without the key, the player stays at the level end. With it, the player appears at level
        // 2's entry point.
        Assert.Equal(new[] { "(23.00, -7.00)", "(-4.00, 2.00)" }, Positions(output));
        // Each screen starts with the loaded scene's name in parentheses.
        Assert.StartsWith(" (GarsaTo_Dev_Level1)", screens[0]);
        Assert.StartsWith(" (GarsaTo_Dev_Level2)", screens[1]);
    }

    [Fact]
    public void ReleasingTheKeyInsideTheInteractionAreaRaisesItsEventAndItsHintShowsWhileInside()
    {
        using var run = new GameRun();
        // The first E is pressed outside the area and must change no tile.
        var screens = GameRun.Screens(run.Play(Level, "key E", "show", "goto InteractionArea", "show", "key E", "show", "goto IceStart", "show"));
        Assert.Contains("tilemap SnowTiles: Grass x25", screens[0]);
        Assert.DoesNotContain("InteractionKey", screens[0]);
        Assert.Contains("text InteractionKey: E", screens[1]);
        Assert.Contains("tilemap SnowTiles: Grass x25", screens[1]);
        // One release repaints the first 10 of the 25 tiles.
        Assert.Contains("tilemap SnowTiles: Grass x15 | Snow x10", screens[2]);
        Assert.DoesNotContain("InteractionKey", screens[3]);
    }

    [Fact]
    public void TheTileChangerRepaintsItsTilesTenEveryTenthOfASecond()
    {
        using var run = new GameRun();
        var screens = GameRun.Screens(run.Play(Level, "goto InteractionArea", "key E", "show", "wait 0.1", "show", "wait 0.1", "show", "wait 1", "show"));
        // Ten more tiles each tenth of a second: 10, then 20, then 25. The count stays at 25,
        // since there are only 25 tiles.
        var expected = new[] { "Grass x15 | Snow x10", "Grass x5 | Snow x20", "Snow x25", "Snow x25" };
        for (int i = 0; i < expected.Length; i++) Assert.Contains("tilemap SnowTiles: " + expected[i], screens[i]);
    }
}
