/*
 * Fluent builder: the chained setters store piece settings, then Build instantiates the prefab
 * under the parent, passes the collected values to the piece's Initialize and gives it its
 * connector flags. The fields persist between builds, so the single builder the creating state
 * reuses for every cell keeps the previous piece's value for any setter that is not called again.
 */
using System;
using UnityEngine;

[Serializable]
public class PiecesPuzzleBuilder
{
    private Transform _boardParent;
    private Transform _boardPiece;

    private Sprite _connectionSprite;
    private Sprite _overlaySprite;
    private Sprite _connectedSprite;
    private Sprite _selectedSprite;

    private PiecesPuzzleKind _kind;

    private float _initialRotationCount;
    private float _rotationAngle;
    private float _rotationSpeed;
    private float _rotationLimit;

    private bool[] _connectors;

    public PiecesPuzzleBuilder FromPrefab(Transform prefab)
    {
        _boardPiece = prefab;
        return this;
    }

    public PiecesPuzzleBuilder WithParent(Transform parent)
    {
        _boardParent = parent;
        return this;
    }

    /// <summary>
    /// This is stored as a float, but the piece casts it to a whole number of turns.
    /// </summary>
    public PiecesPuzzleBuilder WithInitialRotationCount(float count)
    {
        _initialRotationCount = count;
        return this;
    }

    public PiecesPuzzleBuilder WithRotationAngle(float angle)
    {
        _rotationAngle = angle;
        return this;
    }

    public PiecesPuzzleBuilder WithRotationSpeed(float angle)
    {
        _rotationSpeed = angle;
        return this;
    }

    public PiecesPuzzleBuilder WithRotationLimit(float angle)
    {
        _rotationLimit = angle;
        return this;
    }

    public PiecesPuzzleBuilder ConnectionImage(Sprite sprite)
    {
        _connectionSprite = sprite;
        return this;
    }

    public PiecesPuzzleBuilder OverlayImage(Sprite sprite)
    {
        _overlaySprite = sprite;
        return this;
    }

    public PiecesPuzzleBuilder ConnectedImage(Sprite sprite)
    {
        _connectedSprite = sprite;
        return this;
    }

    public PiecesPuzzleBuilder SelectedImage(Sprite sprite)
    {
        _selectedSprite = sprite;
        return this;
    }

    public PiecesPuzzleBuilder PieceKind(PiecesPuzzleKind pieceKind)
    {
        _kind = pieceKind;
        return this;
    }

    /// <summary>
    /// The array is kept by reference here; the piece makes its own copy in SetConnectors.
    /// </summary>
    public PiecesPuzzleBuilder WithConnectors(bool[] connectors)
    {
        _connectors = connectors;
        return this;
    }

    public BoardPieceHandler Build()
    {
        // The prefab must carry a BoardPieceHandler on its root, or the calls below have nothing
        // to act on.
        BoardPieceHandler createdPiece = UnityEngine.Object.Instantiate(_boardPiece, _boardParent)
                                                            .GetComponent<BoardPieceHandler>();
        BoardPieceData pieceData = new BoardPieceData()
        {
            overlaySprite = _overlaySprite,
            connectedSprite = _connectedSprite,
            connectionSprite = _connectionSprite,
            selectedSprite = _selectedSprite,
            initialRotationCount = _initialRotationCount,
            rotationAngle = _rotationAngle,
            rotationSpeed = _rotationSpeed,
            rotationLimit = _rotationLimit,
            pieceKind = _kind
        };
        
        // Initialize does not touch the connectors. The starting rotations, which need the rotator
        // created by SetConnectors, are applied later by the board connection handler.
        createdPiece.Initialize(pieceData);
        
        createdPiece.SetConnectors(_connectors);
        return createdPiece;
    }
}
