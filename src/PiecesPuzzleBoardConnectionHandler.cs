using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Links the pieces of a square board, follows the lit path from the start cell and raises
/// PuzzleCompleted when it reaches the top exit.
/// </summary>
[Serializable]
public class PiecesPuzzleBoardConnectionHandler
{
    public Action PuzzleCompleted;

    private List<BoardPieceHandler> _board;
    private BoardPieceHandler _currentPieceBoard;
    private BoardPieceHandler _initialPuzzleCell;
    private BoardPieceHandler _finalPuzzleCell;

    private int _initialPiecePosition;
    private int _finalPiecePosition;
    private int _rawDimension;

    /// <summary>
    /// Both positions are column indexes: the start cell is in the bottom row, the end cell in the
    /// top row.
    /// </summary>
    public PiecesPuzzleBoardConnectionHandler(int initialPosition, int finalPosition)
    {
        _board = new List<BoardPieceHandler>();
        _initialPiecePosition = initialPosition;
        _finalPiecePosition = finalPosition;
    }

    /// <summary>
    /// Set and relate the board pieces around the board to check connections and get insights from pieces data
    /// </summary>
    public void CreateBoardMap(List<BoardPieceHandler> board)
    {
        _board = board;
        // The board must be square; with 16 pieces the side is 4, and a non square count gives
        // wrong neighbours.
        _rawDimension = (int)Mathf.Sqrt(_board.Count);

        for (int i = 0; i < _board.Count; i++)
        {
            _board[i].SetCellID(i);
            
            // With side 4, cell 5 has up 1, down 9, right 6 and left 4; cells 3 and 7 have no
            // right neighbour since (i + 1) % 4 is 0.
            int upPiece = (i - _rawDimension) < 0 ? -1 : i - _rawDimension;
            int downPiece = (i + _rawDimension) >= _board.Count ? -1 : i + _rawDimension;
            int rightPiece = ((i + 1) % _rawDimension) == 0 ? -1 : i + 1;
            int leftPiece = (i % _rawDimension) == 0 ? -1 : i - 1;
            int currentCell = i % _rawDimension;
            // Order up, right, down, left must match the connector indices.
            int[] aroundCells = new[]
            {
                upPiece,
                rightPiece,
                downPiece,
                leftPiece
            };
            // If no cell matches these positions the start or end cell stays null and checking
            // will throw.
            var isInitialPuzzleCell = downPiece < 0 && currentCell == _initialPiecePosition;
            var isFinalPuzzleCell = upPiece < 0 && currentCell == _finalPiecePosition;

            SetInitialPuzzleCell(i, isInitialPuzzleCell);
            SetFinalPuzzleCell(i, isFinalPuzzleCell);
            
            AddAroundCellsReference(i, aroundCells);
            
        }

        // Starting rotations run before the handler subscribes, so their end does not trigger a
        // check.
        foreach (BoardPieceHandler boardPiece in _board)
        {
            boardPiece.SetInitialRotations();
            boardPiece.PieceRotated += OnPieceRotated;
        }

        Pathfind();
    }

    /// <summary>
    /// Defining initial puzzle cell where the user could start to join the pieces
    /// </summary>
    private void SetInitialPuzzleCell(int currentCell, bool isInitialCell)
    {
        if (isInitialCell)
        {
            _initialPuzzleCell = _board[currentCell];
        }
    }

    private void SetFinalPuzzleCell(int currentCell, bool isFinalCell)
    {
        if (isFinalCell)
        {
            _finalPuzzleCell = _board[currentCell];
        }
    }

    /// <summary>
    /// Adding aroun cells references
    /// </summary>
    private void AddAroundCellsReference(int currentPosition, int[] aroundCellsPos)
    {
        BoardPieceHandler[] aroundCells = new BoardPieceHandler[aroundCellsPos.Length];
        for (int i = 0; i < aroundCellsPos.Length; i++)
        {
            if (aroundCellsPos[i] >= 0 && aroundCellsPos[i] < _board.Count)
            {
                aroundCells[i] = _board[aroundCellsPos[i]];
            }
        }

        _board[currentPosition].AddAroundCells(aroundCells);
    }

    /// <summary>
    /// Initiate pathfinding for check if there is a board connection
    /// </summary>
    private void Pathfind()
    {
        // Every pass resets all cells so tiles cut off since the last rotation go dark.
        foreach (BoardPieceHandler cell in _board)
        {
            cell.SetIsChecked(false);
            cell.SetPieceConnection(false);
        }

        CheckInitialPuzzleConnection();
    }

    /// <summary>
    /// When the the piece has rotated It will check the connection given another rotation
    /// </summary>
    private void OnPieceRotated(BoardPieceHandler boardPiece)
    {
        _currentPieceBoard = boardPiece;
        _currentPieceBoard.CheckAroundCells();
        UpdateBoardMap(_currentPieceBoard);
    }

    /// <summary>
    /// Update the in-board-map pieces connection states
    /// </summary>
    private void UpdateBoardMap(BoardPieceHandler piece)
    {
        if (_board.Contains(piece))
        {
            CheckBoardConnection();
        }
        else
        {
            Debug.LogWarning("Piece not founded");
        }
    }

    /// <summary>
    /// After checking board connection will verificate if the puzzle ins done or not
    /// </summary>
    private void CheckBoardConnection()
    {
        Pathfind();
        CheckingPuzzleCompleted();
    }

    /// <summary>
    /// Method to check the initial puzzle cell
    /// </summary>
    private void CheckInitialPuzzleConnection()
    {
        // The start cell is lit only when its bottom side is open to the entry.
        var connectionBottom = _initialPuzzleCell.Connectors[(int)PieceConnection.Bottom];
        _initialPuzzleCell.CheckAroundCells();
        _initialPuzzleCell.SetPieceConnection(connectionBottom);
        _initialPuzzleCell.SetIsChecked(true);
        if (connectionBottom == true)
        {
            _initialPuzzleCell.Check();
        }
    }

    /// <summary>
    /// Checking if the puzzle has reached the final piece, in the case is connected the puzzle will be completed
    /// </summary>
    private void CheckingPuzzleCompleted()
    {
        // Done only when the end cell is on the lit path and open at the top.
        if (_finalPuzzleCell.HasConnection && _finalPuzzleCell.Connectors[(int)PieceConnection.Top])
        {
            // Unsubscribing first stops further rotations from checking or completing the puzzle
            // again.
            RestartPuzzle();
            PuzzleCompletedMethod();
        }
    }
    
    /// <summary>
    /// Restart the puzzle
    /// </summary>
    public void RestartPuzzle()
    {
        foreach (BoardPieceHandler cell in _board)
        {
            cell.PieceRotated -= OnPieceRotated;
        }
    }

    /// <summary>
    /// Method called when the puzzle has been completed successfully
    /// </summary>
    private void PuzzleCompletedMethod()
    {
        PuzzleCompleted?.Invoke();
    }
}
