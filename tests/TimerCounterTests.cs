/// <summary>Two of level 1's timers at once, played as `./play GarsaTo_Dev_Level1` does.</summary>
public class TimerCounterTests
{
    [Fact]
    public void TheChestsTimerEndingLeavesThePuzzlesCountdownRunning()
    {
        using var run = new GameRun();
        var screen = GameRun.Screens(run.Play("GarsaTo_Dev_Level1", GameRun.CloseInstructions.Concat(new[] {
            "goto Chest", "key Interact", "goto PiecesPuzzleZone", "key Interact", "wait 5.3", "show" }).ToArray())).Single();
        Assert.DoesNotContain("ChestObtainedItem", screen); // the chest's canvas hid at its own four seconds
        Assert.Contains("text PuzzleTimeText: 25", screen); // the first board's 30 seconds still count down
    }
}
