using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One clickable tile: rotates on click, tracks which neighbours its open sides join, and shows
/// whether it is on the lit path.
/// </summary>
public class BoardPieceHandler : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    [Header("Dependencies")]
    [SerializeField]
    private Image pieceOverlayImage;

    [SerializeField]
    private Image pieceConnectionImage;

    [SerializeField]
    private Image selectedPieceImage;

    [SerializeField]
    private TextMeshProUGUI pieceKindText;



    public Action<BoardPieceHandler> PieceRotated;
    
    private List<BoardPieceHandler> _aroundCells;
    private List<BoardPieceHandler> _connectedAroundCells;
    private BoardPieceHandler _pieceActivator;
    private BoardPieceConnectorRotation _connectionRotator;
    private BoolToIntConverter _boolConverter;

    private Sprite _overlaySprite;
    private Sprite _connectedSprite;
    private Sprite _selectedSprite;
    private Sprite _connectionSprite;

    private PiecesPuzzleKind _pieceKind;

    private float _initialAngle;
    private float _rotationAngle;
    private float _rotationSpeed;
    private float _rotationLimit;

    private int _initialRotationCounts;
    private int _connections;
    private int _cellValue;
    private int _cellID;

    private bool[] _localConnected;

    private bool _isRotating;
    private bool _isActive;
    private bool _hasConnection;
    private bool _isChecked;

    public List<BoardPieceHandler> AroundCells
    {
        get { return _aroundCells; }
    }

    public List<BoardPieceHandler> ConnectedAroundCells
    {
        get { return _connectedAroundCells; }
    }

    public BoardPieceHandler PieceActivator
    {
        get { return _pieceActivator; }
    }

    public int CellID
    {
        get { return _cellID; }
    }

    public bool[] Connectors => _connectionRotator.PieceConnectors;

    public bool[] LocalConnected => _localConnected;

    public bool HasConnection => _hasConnection;

    public bool IsChecked => _isChecked;

    /// <summary>
    /// Initialize the board piece class which helps to join the puzzle pieces
    /// </summary>
    public void Initialize(BoardPieceData data)
    {
        _overlaySprite = data.overlaySprite;
        _connectedSprite = data.connectedSprite;
        _selectedSprite = data.selectedSprite;
        _connectionSprite = data.connectionSprite;
        // initialRotationCount carries a count of quarter turns (0 to 3 from the creating state), not
        // degrees; the cast drops any fraction.
        _initialRotationCounts = (int)data.initialRotationCount;
        // The starting angle is read from the prefab's current z rotation, not from the data.
        _initialAngle = pieceOverlayImage.transform.eulerAngles.z;
        _rotationAngle = data.rotationAngle;
        _rotationSpeed = data.rotationSpeed;
        _rotationLimit = data.rotationLimit;
        _pieceKind = data.pieceKind;

        _isRotating = false;

        pieceConnectionImage.sprite = _connectionSprite;
        selectedPieceImage.sprite = _selectedSprite;

        pieceKindText.text = _pieceKind.ToString();

        ConnectionMade(false);
        SetPieceSprite(_overlaySprite);
        PieceSelected(false);
        SetRotation(_initialAngle);
        // Initialize must run before SetConnectors and before any rotation, since rotation uses
        // _boolConverter.
        _boolConverter = new BoolToIntConverter(2);
        _connectedAroundCells = new List<BoardPieceHandler>();
    }

    /// <summary>
    /// Set initial rotations of the pieces for random startup ramdom pieces
    /// </summary>
    public void SetInitialRotations()
    {
        // Turned at once, without the animation, as Rotate drops calls while one is running.
        for (int i = 0; i < _initialRotationCounts; i++)
        {
            _connectionRotator.RotateConnectors();
            SetRotation(pieceOverlayImage.transform.eulerAngles.z - _rotationAngle);
        }
    }

    /// <summary>
    /// Set Id cell arount the board
    /// </summary>
    public void SetCellID(int id)
    {
        _cellID = id;
    }

    /// <summary>
    /// Check if the cell is checked at the moment to check connection
    /// </summary>
    public void SetIsChecked(bool isChecked)
    {
        _isChecked = isChecked;
    }

    /// <summary>
    /// Add cells arround the board pieces connections
    /// </summary>
    public void AddAroundCells(BoardPieceHandler[] aroundCells)
    {
        // Neighbours are set only once; later calls are ignored.
        if (_aroundCells == null)
        {
            List<BoardPieceHandler> transformArray = new List<BoardPieceHandler>(aroundCells);
            _aroundCells = new List<BoardPieceHandler>();
            _aroundCells = transformArray;
        }
        
    }

    /// <summary>
    /// Set the activator piece in charge of active connections arround the first piece to detect connection
    /// </summary>
    public void SetPieceActivator(BoardPieceHandler pieceActivator)
    {
        _pieceActivator = pieceActivator;
    }

    /// <summary>
    /// Check if is initial cell to pathfind and check the connections around them
    /// </summary>
    public void Check()
    {
        CheckAroundCells();
        foreach (BoardPieceHandler cell in _connectedAroundCells)
        {
            if (cell == null)
            {
                continue;
            }

            // Marking before recursing stops two connected cells from calling each other
            // endlessly.
            if (cell.IsChecked == false)
            {
                cell.SetIsChecked(true);
                cell.SetPieceConnection(true);
                cell.Check();
            }
        }
    }


    /// <summary>
    /// Add a new cell to connected aroun cells when is connected to it or remove when isn't conected  
    /// </summary>
    private void AddConnectedAroundCells(BoardPieceHandler cell, bool isConnected)
    {
        if (_connectedAroundCells == null)
        {
            _connectedAroundCells = new List<BoardPieceHandler>();
        }
        
        // A cell added here records this one as its activator; removing it clears that link.
        if (!_connectedAroundCells.Contains(cell) & isConnected)
        {
            _connectedAroundCells.Add(cell);
            cell.SetPieceActivator(this);
        }
        else if (_connectedAroundCells.Contains(cell) && !isConnected)
        {
            _connectedAroundCells.Remove(cell);
            cell.SetPieceActivator(null);
        }
    }

    /// <summary>
    /// Check around pieces to determine is there is a connection or not
    /// </summary>
    public void CheckAroundCells()
    {
        // Assumes _aroundCells has four entries; a null entry is a board edge and is skipped.
        if (_aroundCells[0] != null)
        {
            bool isConnectedToUpCell = ConnectedWithPiece(0, 2, 0);
            SetPieceLocalConnection(0, isConnectedToUpCell);
            AddConnectedAroundCells(_aroundCells[0], isConnectedToUpCell);
        }

        if (_aroundCells[1] != null)
        {
            bool isConnectedToRightCell = ConnectedWithPiece(1, 3, 1);
            SetPieceLocalConnection(1, isConnectedToRightCell);
            AddConnectedAroundCells(_aroundCells[1], isConnectedToRightCell);
        }

        if (_aroundCells[2] != null)
        {
            bool isConnectedToDownCell = ConnectedWithPiece(2, 0, 2);
            SetPieceLocalConnection(2, isConnectedToDownCell);
            AddConnectedAroundCells(_aroundCells[2], isConnectedToDownCell);
        }

        if (_aroundCells[3] != null)
        {
            bool isConnectedToLeftCell = ConnectedWithPiece(3, 1, 3);
            SetPieceLocalConnection(3, isConnectedToLeftCell);
            AddConnectedAroundCells(_aroundCells[3], isConnectedToLeftCell);
        }
    }

    /// <summary>
    /// Check the connector of the around cell and of the current cell
    /// </summary>
    private bool ConnectedWithPiece(int aroundCell, int connectorAroundCell, int connectorCurrentCell)
    {
        return _aroundCells[aroundCell].Connectors[connectorAroundCell] == true && Connectors[connectorCurrentCell] == true;
    }

    /// <summary>
    /// Active piece's detection clicks and connecctions 
    /// </summary>
    public void SetPieceActive(bool active)
    {
        _isActive = active;
    }

    /// <summary>
    /// Set Connection if the piece has connection with everyone
    /// </summary>
    public void SetPieceConnection(bool connection)
    {
        _hasConnection = connection;
        ConnectionMade(_hasConnection);
        
        if (_hasConnection == true)
        {
            SetPieceSprite(_connectedSprite);
        }
        else
        {
            SetPieceSprite(_overlaySprite);
        }
    }

    public void SetConnectors(bool[] connector)
    {
        bool[] localConnector = new bool[connector.Length];
        _localConnected = new bool[localConnector.Length];

        for (int i = 0; i < connector.Length; i++)
        {
            localConnector[i] = connector[i];
        }
        _connectionRotator = new BoardPieceConnectorRotation(localConnector);
    }

    /// <summary>
    /// Out of range indices are ignored rather than thrown.
    /// </summary>
    public void SetPieceLocalConnection(int connector, bool localConnected )
    {
        if (connector >= 0 && connector < _localConnected.Length)
        {
            _localConnected[connector] = localConnected;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_isActive == true)
        {
            PieceSelected(true);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isActive == true)
        {
            Rotate();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_isActive == true)
        {
            PieceSelected(false);
        }
    }

    /// <summary>
    /// Rotate the piece
    /// </summary>
    private void Rotate()
    {
        if (_isRotating == false)
        {
            _isRotating = true;
            StartCoroutine(SubRotating());
        }
    }

    /// <summary>
    /// The logical connectors turn at once; the image only catches up over the next frames.
    /// </summary>
    private IEnumerator SubRotating()
    {
        var initialAngle = pieceOverlayImage.transform.eulerAngles.z;

        _connectionRotator.RotateConnectors();
        _cellValue = _boolConverter.ConvertBool(_connectionRotator.PieceConnectors);

        while (_isRotating)
        {
            float angle = Mathf.MoveTowardsAngle(pieceOverlayImage.transform.eulerAngles.z,
                                                 initialAngle - _rotationAngle,
                                                 _rotationSpeed * Time.deltaTime);
            
            SetRotation(angle);

            // Once the step left is under _rotationLimit the image is snapped to exactly one
            // _rotationAngle from where it started, so small frame steps never leave drift.
            if (Mathf.Abs(Mathf.DeltaAngle(angle, initialAngle - _rotationAngle)) < _rotationLimit)
            {
                _isRotating = false;
                SetRotation(initialAngle - _rotationAngle);
            }
            yield return null;
        }
        // Listeners are told only after the animation ends, so connection checks see the new
        // connectors.
        PieceRotatedMethod();
    }

    /// <summary>
    /// Setting current rotation angle of the piece
    /// </summary>
    private void SetRotation(float angle)
    {
        pieceOverlayImage.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    /// <summary>
    /// Setting current piece Sprite
    /// </summary>
    private void SetPieceSprite(Sprite pieceSprite)
    {
        pieceOverlayImage.sprite = pieceSprite;
    }

    /// <summary>
    /// Validation if the pieces has a connection with other pieces
    /// </summary>
    private void ConnectionMade(bool hasConnection)
    {
        pieceConnectionImage.enabled = hasConnection;
    }

    /// <summary>
    /// Validation if the piece is selected  by the mouse
    /// </summary>
    private void PieceSelected(bool selected)
    {
        selectedPieceImage.enabled = selected;
    }

    /// <summary>
    /// Clear Connections arround cell pieces
    /// </summary>
    public void ClearConnectedCells()
    {
        _connectedAroundCells.Clear();
    }

    /// <summary>
    /// Method called when piece has rotated
    /// </summary>
    private void PieceRotatedMethod()
    {
        PieceRotated?.Invoke(this);
    }
}
