/*
 * State of the pieces puzzle machine that sizes the grid from the configured piece list and resets
 * the board. It then builds one piece per entry, in order, each with a random number of starting
 * turns, and registers each piece with the entity. Finally it moves on to the first next state.
 * The board is treated as square, so the piece count is expected to be a perfect square.
 */
using UnityEngine;
using UnityEngine.UI;

public class PiecesPuzzleCreatingState : BaseStateBehaviour<PiecesPuzzleEntity>
{
    private PiecesPuzzleBuilder _creator;
    private int _boardSize;
    private int _boardPiecesAmount;

    public override void Initialize(PiecesPuzzleEntity entity)
    {
        base.Initialize(entity);
    }

    public override void StartState()
    {
        base.StartState();

        // The builder is created once and kept across visits to this state.
        if (_creator == null)
        {
            _creator = new PiecesPuzzleBuilder();
        }

        _boardPiecesAmount = _machineEntity.Settings.boardConfiguration.Length;
        // The side length is the square root of the piece count, truncated: 16 pieces give 4,
        // while 10 would give 3.
        _boardSize = (int) Mathf.Sqrt(_boardPiecesAmount);
        // This count only shapes the grid if the GridLayoutGroup uses a fixed column or fixed row
        // constraint.
        _machineEntity.BoardParent.GetComponent<GridLayoutGroup>().constraintCount = _boardSize;
        _machineEntity.SetActiveButtonZone(false);

        _machineEntity.RestartBoard();

        ActionState();
    }

    protected override void ActionState()
    {
        base.ActionState();

        // Index i ties each piece to boardConfiguration[i], and the layout places children in
        // sibling order, so creation order sets each piece's place on the grid.
        for (int i = 0; i < _boardPiecesAmount; i++)
        {
            // GetPieceData is looked up three times per piece for the same kind. An unknown kind
            // gets the first configured entry's sprites and connectors, while its label still
            // shows the requested kind.
            BoardPieceHandler boardPiece = _creator.FromPrefab(_machineEntity.Settings.boardPiece)
                                                   .WithParent(_machineEntity.BoardParent)
                                                   .WithInitialRotationCount(GetInitialRotationCount())
                                                   .WithRotationAngle(_machineEntity.Settings.boardPieceSettings
                                                                       .rotationAngle)
                                                   .WithRotationSpeed(_machineEntity.Settings.boardPieceSettings
                                                                       .rotationSpeed)
                                                   .WithRotationLimit(_machineEntity.Settings.boardPieceSettings
                                                                       .rotationLimit)
                                                   .ConnectionImage(_machineEntity.Settings.boardPieceSettings
                                                                        .turnOnSprite)
                                                   .OverlayImage(_machineEntity.Settings.
                                                                     boardPieceSettings.boardPieceConfiguration.
                                                                     GetPieceData(_machineEntity.
                                                                         Settings.boardConfiguration[i])
                                                                     .pieceSprite)
                                                   .ConnectedImage(_machineEntity.Settings
                                                                       .boardPieceSettings.boardPieceConfiguration.
                                                                       GetPieceData(_machineEntity.
                                                                           Settings.boardConfiguration[i])
                                                                       .connectedSprite)
                                                   .SelectedImage(_machineEntity.Settings.boardPieceSettings
                                                                      .selectedSprite)
                                                   .PieceKind(_machineEntity.Settings.boardConfiguration[i])
                                                   .WithConnectors(_machineEntity.Settings.boardPieceSettings.
                                                                       boardPieceConfiguration.GetPieceData(
                                                                           _machineEntity.
                                                                               Settings.boardConfiguration[i])
                                                                       ._connectors)
                                                   .Build();
            _machineEntity.AddToBoardPieces(boardPiece);
        }


        // The state concludes right after the loop, in the same call as StartState.
        ConcludeState();
    }

    private int GetInitialRotationCount()
    {
        // The integer Random.Range excludes its upper bound, giving 0, 1, 2 or 3 turns.
        return Random.Range(0, 4);
    }

    public override void ConcludeState()
    {
        base.ConcludeState();
        // nextStates must hold at least one entry.
        StateConcludedMethod(nextStates[0]);
    }
}
