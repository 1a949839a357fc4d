/*
 * Keeps its own copy of a piece's connector flags and shifts them one slot on each call, so the
 * flags can follow the piece's sprite as it turns.
 */
using UnityEngine;

[System.Serializable]
public class BoardPieceConnectorRotation
{
    private bool[] _pieceConnectors;

    public bool[] PieceConnectors
    {
        get { return _pieceConnectors; }
    }

    public BoardPieceConnectorRotation(bool[] connectors)
    {
        // The copy means rotating never changes the caller's array.
        _pieceConnectors = new bool[connectors.Length];
        for (int i = 0; i < connectors.Length; i++)
        {
            _pieceConnectors[i] = connectors[i];
        }
    }

    /// <summary>
    /// Rotate the array of connectors bool value
    /// </summary>
    public void RotateConnectors()
    {
        int nextArrayPosition = 0;
        bool[] tempConnectors = new bool[_pieceConnectors.Length];

        for (int i = 0; i < _pieceConnectors.Length; i++)
        {
            tempConnectors[i] = false;
        }

        
        // Each flag moves to the next index and the last one wraps to index 0; for example,
        // [true,false,false,true] becomes [true,true,false,false].
        for (int i = 0; i < _pieceConnectors.Length; i++)
        {
            nextArrayPosition = i + 1;
            if (nextArrayPosition < _pieceConnectors.Length)
            {
                tempConnectors[nextArrayPosition] = _pieceConnectors[i];
            }
            else
            {
                tempConnectors[0] = _pieceConnectors[i];
            }
        }

        // The result is written back into the same array, so anyone holding the PieceConnectors
        // reference sees the new values.
        for (int i = 0; i < tempConnectors.Length; i++)
        {
            _pieceConnectors[i] = tempConnectors[i];
        }
        
    }
}
