using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Level 1's pieces puzzle, played as `./play GarsaTo_Dev_Level1` does by a signed-in user: its first board has
/// the entry under a Line, a Corner above it and a T_type beside that under the exit; each piece starts turned 0 to 3 times.</summary>
public class PiecesPuzzleTests
{
    const string Level = "GarsaTo_Dev_Level1";

    /// <summary>Opens the puzzle at its zone, then runs the commands.</summary>
    static string Play(GameRun run, params string[] commands) => run.PlaySignedIn(Level,
        GameRun.CloseInstructions.Concat(new[] { "where", "goto PiecesPuzzleZone", "key Interact", "wait 0.5" }).Concat(commands).ToArray());

    static JsonArray Records(GameRun run, string name) => (JsonArray)((JsonObject)run.State["records"]).Single().Value[name];

    [Fact]
    public void TheZoneFreezesThePlayerBuildsTheBoardAndAClickedPieceTurnsAndRelightsThePath()
    {
        using var run = new GameRun();
        var output = Play(run, "show", "hold Left 0.3", "where", "key I", "click Corner", "wait 0.2", "click Line", "wait 0.2", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("> where\nplayer: (-20.00, 11.00)", output);
        Assert.Matches(@"text PieceKind: Corner\n(.*\n){1,2}text PieceKind: T_type\n(.*\n){1,2}text PieceKind: Line\n(.*\n){1,2}text PieceKind: Empty\n", screens[0]);
        Assert.Contains("text PuzzleTimeText: 29", screens[0]);
        Assert.DoesNotContain("inventory ", screens[1]);
        // the Line under the entry is lit only while it stands upright: a click turns it a quarter (the Corner's first, so the
        // path does not reach the exit)
        Assert.NotEqual(screens[0].Contains("image PieceOverlay: line-lit"), screens[1].Contains("image PieceOverlay: line-lit"));
    }

    [Fact]
    public void JoiningTheEntryToTheExitWinsRewardsMovesTheQuestShowsTheTeleporterAndIsKept()
    {
        using var run = new GameRun();
        // the Corner and the T_type start right; the Line's first turn stands it upright
        var output = Play(run, "click Line", "wait 0.5", "show", "hold Left 0.3", "where", "lua return CurrentQuestState(\"PiecesPuzzle\")");
        var screen = GameRun.Screens(output)[0];
        Assert.DoesNotContain("PuzzleTeleporter", output.Split("> goto")[0]);
        Assert.DoesNotContain("PieceKind", screen);
        Assert.Contains("text CoinsText: 10", screen);
        Assert.Matches(@"player: \(-21\.\d\d, 11\.00\)", output);
        Assert.Contains("PuzzleTeleporter: (-17.00, 13.00)", output);
        Assert.Contains("Boss: (-30.00, -8.00)", output);
        Assert.Contains("[lua] returnToNPC", output);
        var action = Records(run, "actions").Single()["body"];
        Assert.Equal(("Riddles", "Win"), ((string)action["type"], (string)action["action"]));
        Assert.Equal("Riddles", (string)Records(run, "time").Single()["body"]["type"]);
        var reward = Records(run, "transactions").Single()["body"];
        Assert.Equal(("CashIn", 10), ((string)reward["action"], (int)reward["value"]));
        Assert.Contains("PuzzleTeleporter: (-17.00, 13.00)", run.Play(Level, "where"));
    }

    [Fact]
    public void TheTimeRunningOutLosesAndStartsTheNextBoardAndTheCloseButtonLeavesWithNothing()
    {
        using var run = new GameRun();
        var output = Play(run, "wait 30", "show", "click ClosePuzzleButton", "wait 0.1", "show", "hold Left 0.3", "where");
        var screens = GameRun.Screens(output);
        Assert.Equal(9, screens[0].Split("text PieceKind:").Length - 1);
        Assert.Contains("text PuzzleTimeText: 44", screens[0]);
        Assert.DoesNotContain("PieceKind", screens[1]);
        Assert.Matches(@"player: \(-21\.\d\d, 11\.00\)", output);
        var action = Records(run, "actions").Single()["body"];
        Assert.Equal(("Riddles", "Lose"), ((string)action["type"], (string)action["action"]));
        Assert.Null(Records(run, "time"));
        Assert.Null(Records(run, "transactions"));
        Assert.DoesNotContain("PuzzleTeleporter", output);
    }

    [Fact]
    public void TheSecondBoardIsWonByClickingItsPiecesAsTheFirst()
    {
        using var run = new GameRun();
        // its T_type and upper Line start right: the entry Line, the second Line that `show` prints, is turned upright
        var output = Play(run, "wait 30", "click Line 2", "wait 0.5", "show");
        Assert.DoesNotContain("PieceKind", GameRun.Screens(output)[0]);
        Assert.Equal(new[] { "Lose", "Win" }, Records(run, "actions").Select(a => (string)a["body"]["action"]));
        Assert.Equal("Riddles", (string)Records(run, "time").Single()["body"]["type"]);
        var reward = Records(run, "transactions").Single()["body"];
        Assert.Equal(("CashIn", 15), ((string)reward["action"], (int)reward["value"]));
    }
}

/// <summary>The board's connection rules, on pieces made in this process (alone, as they share the player's lists).</summary>
[Collection("Player in this process")]
public class PiecesPuzzleBoardTests
{
    static BoardPieceHandler Piece(params bool[] sides) => Piece(0, sides);

    static BoardPieceHandler Piece(int turns, params bool[] sides)
    {
        var piece = new GameObject("Piece").AddComponent<BoardPieceHandler>();
        void Child<T>(string field) where T : Component
        {
            var child = new GameObject(field).AddComponent<T>();
            child.transform.SetParent(piece.transform);
            SceneFile.Set(piece, field, child);
        }
        Child<Image>("pieceOverlayImage");
        Child<Image>("pieceConnectionImage");
        Child<Image>("selectedPieceImage");
        Child<TextMeshProUGUI>("pieceKindText");
        piece.Initialize(new BoardPieceData { initialRotationCount = turns, rotationAngle = 90, rotationSpeed = 720, rotationLimit = 1 });
        piece.SetConnectors(sides);
        piece.SetPieceActive(true);
        Time.timeScale = 1;
        return piece;
    }

    static void Turn(BoardPieceHandler piece)
    {
        piece.OnPointerClick(null);
        for (int i = 0; i < 10; i++) Player.Frame(); // a quarter turn at 720 degrees a second: 8 frames
    }

    [Fact]
    public void APieceStartsWithAllItsQuarterTurnsAndAClickTurnsItOverFrames()
    {
        const bool o = true, x = false;
        var piece = Piece(3, o, x, x, x);
        var overlay = piece.transform.GetChild(0);
        piece.SetInitialRotations();
        Assert.Equal(new[] { x, x, x, o }, piece.Connectors); // three turns: open at the top, then right, down, left
        Assert.Equal(90, overlay.eulerAngles.z, 0.01);
        piece.OnPointerClick(null);
        for (int i = 0; i < 3; i++) Player.Frame();
        Assert.InRange(overlay.eulerAngles.z, 1, 89); // still turning
        Turn(piece); // the next click is dropped while it turns
        Assert.Equal(0, overlay.eulerAngles.z, 0.01);
        Assert.Equal(new[] { o, x, x, x }, piece.Connectors);
        UnityEngine.Object.DestroyImmediate(piece.gameObject);
    }

    [Fact]
    public void TheExitCompletesThePuzzleOnlyWhenLitFromTheEntryAndOpenAtTheTop()
    {
        // a 2x2 board from the top row; the entry under the bottom-left cell, the exit above the top-left one (sides: up, right, down, left)
        const bool o = true, x = false;
        var exit = Piece(x, o, o, o);
        var entry = Piece(o, x, o, x);
        var board = new List<BoardPieceHandler> { exit, Piece(x, x, x, x), entry, Piece(x, x, x, x) };
        var handler = new PiecesPuzzleBoardConnectionHandler(0, 0);
        int completed = 0;
        handler.PuzzleCompleted += () => completed++;
        handler.CreateBoardMap(board);
        Assert.True(exit.HasConnection);
        Turn(board[1]); // any turn checks the board: the exit is lit but closed at the top
        Assert.Equal(0, completed);
        Turn(entry); // lying down, the entry closes its bottom: nothing is lit
        Assert.False(entry.HasConnection || exit.HasConnection);
        Turn(exit); // open at the top now, but not lit
        Assert.Equal(0, completed);
        Turn(entry);
        Assert.Equal(1, completed);
        foreach (var piece in board) UnityEngine.Object.DestroyImmediate(piece.gameObject);
    }
}
