/*
 * Builds the pieces puzzle from assets created in code. One BoardPieceSettingsSO holds the four
 * piece kinds and their sprites, and one board-piece template is made under prefabs. PuzzleBoard
 * wraps each layout with its time, coin reward and entry and exit positions, and both boards use
 * that same settings asset and template. The PiecesPuzzleEntity receives the boards, the UI
 * controller, the hidden teleporter and bossArena. PuzzleState gives each of the five state
 * behaviours its own BaseStateSO, and those assets are linked through nextStates into a loop.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level 1's pieces puzzle: its zone starts the state machine (initialize, create the board, move the pieces, win, end);
/// two boards, the second one after the time runs out; the puzzle canvas with its board, countdown and close button; the
/// reward, the quest "PiecesPuzzle", the teleporter that the win shows and the boss arena (bossElements).
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildPiecesPuzzle()
    {
        // Registers the quest entry under "PiecesPuzzle", the same name that PuzzleBoard writes
        // into every board's questName.
        database.items.Add(new Item { Name = "PiecesPuzzle", Description = "Resuelve el acertijo de las piezas" });

        // ---------- the pieces: a kind's sprites and its open sides (up, right, down, left) ----------
        var pieces = ScriptableObject.CreateInstance<BoardPieceSettingsSO>();
        // Corner (true, false, false, true) opens up and left, T_type opens right, down and left,
        // Line opens up and down, and Empty has no open side.
        pieces.boardPieceConfiguration = new BoardPieceConfiguration { boardData = new List<BoardKindData>
        {
            PuzzlePiece(PiecesPuzzleKind.Corner, true, false, false, true),
            PuzzlePiece(PiecesPuzzleKind.T_type, false, true, true, true),
            PuzzlePiece(PiecesPuzzleKind.Line, true, false, true, false),
            PuzzlePiece(PiecesPuzzleKind.Empty, false, false, false, false),
        } };
        pieces.turnOnSprite = new Sprite { name = "piece-on" };
        pieces.selectedSprite = new Sprite { name = "piece-selected" };
        pieces.backgroundSprite = new Sprite { name = "puzzle-background" };
        pieces.initialConnectionSprite = new Sprite { name = "puzzle-entry" };
        pieces.finalConnectionSprite = new Sprite { name = "puzzle-exit" };
        // A 90 degree step matches the four connector sides.
        pieces.rotationAngle = 90;
        pieces.rotationSpeed = 720;
        pieces.rotationLimit = 1;

        // This template's transform goes to both boards as their boardPiece, so every board builds
        // its pieces from this one object.
        var piece = Add<BoardPieceHandler>("BoardPiece", prefabs.transform);
        Set(piece, "pieceOverlayImage", Add<Image>("PieceOverlay", piece.transform));
        Set(piece, "pieceConnectionImage", Add<Image>("PieceConnection", piece.transform));
        Set(piece, "selectedPieceImage", Add<Image>("PieceSelected", piece.transform));
        Set(piece, "pieceKindText", Text("PieceKind", piece.transform));

        // the boards, read row by row from the top; the entry is under the bottom row, the exit above the top row
        var boards = new[]
        {
            PuzzleBoard(30, 10, 0, 1, pieces, piece.transform, PiecesPuzzleKind.Corner, PiecesPuzzleKind.T_type, PiecesPuzzleKind.Line, PiecesPuzzleKind.Empty),
            PuzzleBoard(45, 15, 1, 1, pieces, piece.transform, PiecesPuzzleKind.Empty, PiecesPuzzleKind.Line, PiecesPuzzleKind.Empty,
                PiecesPuzzleKind.Corner, PiecesPuzzleKind.T_type, PiecesPuzzleKind.Corner, PiecesPuzzleKind.Empty, PiecesPuzzleKind.Line, PiecesPuzzleKind.Empty),
        };

        // ---------- the puzzle canvas ----------
        var ui = Add<PiecesPuzzleUIController>("PiecesPuzzleUI", canvas);
        // Every puzzle image, the board grid, the time bar, the time text and the close button
        // hang under this child, which is handed over as puzzleCanvas.
        var puzzleCanvas = Object("PuzzleCanvas", ui.transform).transform;
        Set(ui, "puzzleCanvas", puzzleCanvas);
        Set(ui, "backgroundPuzzleImage", Add<Image>("PuzzleBackground", puzzleCanvas));
        Set(ui, "initialConnectionImage", Add<Image>("PuzzleEntry", puzzleCanvas));
        Set(ui, "finalConnectionImage", Add<Image>("PuzzleExit", puzzleCanvas));
        Set(ui, "boardParent", Add<GridLayoutGroup>("PuzzleBoard", puzzleCanvas).transform);
        var bar = Add<Image>("PuzzleTimeBar", puzzleCanvas);
        bar.sprite = new Sprite { name = "time-bar" };
        // A Filled image lets its fill amount stand for the time left.
        bar.type = Image.Type.Filled;
        Set(ui, "timeImageProgress", bar);
        Set(ui, "timeProgressText", Text("PuzzleTimeText", puzzleCanvas));
        Set(ui, "inventoryInputManager", inventoryInput);
        // The close button raises ClosePuzzle.
        Interactable("ClosePuzzleButton", puzzleCanvas, "Cerrar", UIEventTypes.ClosePuzzle);

        // ---------- the world: the entity and its machine, its zone, and the teleporter that the win shows ----------
        var teleporter = Placed<Teleporter>("PuzzleTeleporter", -17, 13);
        teleporter.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // Starts inactive; the entity gets its transform through teleporterActivable.
        teleporter.gameObject.SetActive(false);

        var entity = Placed<PiecesPuzzleEntity>("PiecesPuzzle", -20, 11);
        // Both boards are passed in order: 30 seconds and 10 coins with 4 pieces, then 45 seconds
        // and 15 coins with 9 pieces.
        Set(entity, "settings", boards);
        Set(entity, "succesFeedbackSound", Add<MMF_Player>("PuzzleSuccessFeedback", entity.transform));
        Set(entity, "teleporterActivable", new[] { teleporter.transform });
        Set(entity, "bossElements", new[] { bossArena });
        Set(entity, "uiController", ui);
        var machine = entity.gameObject.AddComponent<PiecesPuzzleStateMachine>();

        var initialize = PuzzleState<PiecesPuzzleInitializeState>("InitializeState", entity.transform);
        var creating = PuzzleState<PiecesPuzzleCreatingState>("CreatingState", entity.transform);
        var moving = PuzzleState<PiecesPuzzleMovingPiecesState>("MovingPiecesState", entity.transform);
        var winning = PuzzleState<PiecesPuzzleWinningState>("WinningState", entity.transform);
        var end = PuzzleState<PiecesPuzzleEndState>("EndState", entity.transform);
        // nextStates holds the state assets, not the behaviours, chaining initialize, creating,
        // moving, winning, end and back to initialize.
        Set(initialize, "nextStates", new[] { creating.CurrentState });
        Set(creating, "nextStates", new[] { moving.CurrentState });
        Set(moving, "nextStates", new[] { winning.CurrentState, creating.CurrentState }); // ended (won or closed), or the time ran out
        Set(winning, "nextStates", new[] { end.CurrentState });
        // Returning to initialize lets the zone start the puzzle again after it ends.
        Set(end, "nextStates", new[] { initialize.CurrentState });
        Set(machine, "initialState", initialize.CurrentState);
        Set(machine, "endState", end.CurrentState);

        var zone = Object("PiecesPuzzleZone", entity.transform);
        // machine.InitialState is read only after initialState was set above.
        Zone(zone, "Resolver el acertijo", machine.InitialState);
    }

    static BoardKindData PuzzlePiece(PiecesPuzzleKind kind, params bool[] connectors)
    {
        // T_type gives the sprite names "t_type" and "t_type-lit".
        var name = kind.ToString().ToLowerInvariant();
        // The connector array is stored as passed, one flag per side in the order up, right, down,
        // left.
        return new BoardKindData { pieceType = kind, _connectors = connectors,
            pieceSprite = new Sprite { name = name }, connectedSprite = new Sprite { name = name + "-lit" } };
    }

    /// <summary>
    /// entry and exit are the positions of the entry and exit connections, layout lists the kinds
    /// row by row, and time is the puzzle's time limit.
    /// </summary>
    PiecesPuzzleSettingsSO PuzzleBoard(float time, int reward, int entry, int exit, BoardPieceSettingsSO pieces, Transform piece,
        params PiecesPuzzleKind[] layout)
    {
        var board = ScriptableObject.CreateInstance<PiecesPuzzleSettingsSO>();
        // Every board sets both flags, so the final object and the boss element are active on
        // either board.
        board.activeFinalPuzzleObject = board.activeBossElement = true;
        board.initialPiecePosition = entry;
        board.finalPiecePosition = exit;
        // The reward is paid in the shared coin item.
        board.itemGiven = coin;
        board.itemGivenQuantity = reward;
        board.puzzleTime = time;
        board.questName = "PiecesPuzzle";
        board.boardPiece = piece;
        board.boardPieceSettings = pieces;
        board.boardConfiguration = layout;
        return board;
    }

    /// <summary>A state behaviour with its own state asset (the machine's key).</summary>
    static BaseStateBehaviour<PiecesPuzzleEntity> PuzzleState<T>(string name, Transform parent) where T : BaseStateBehaviour<PiecesPuzzleEntity>
    {
        var state = ScriptableObject.CreateInstance<BaseStateSO>();
        // The asset's name and nameState are both the behaviour's name, such as "WinningState".
        state.name = state.nameState = name;
        // Set's result is returned as the behaviour, now carrying its state asset as currentState.
        return Set(Add<T>(name, parent), "currentState", state);
    }
}
