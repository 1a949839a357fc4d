/*
 * Configuration for one puzzle: board layout, timing, reward, quest and which objects to toggle on
 * success.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;

[CreateAssetMenu(fileName = "PiecesPuzzle", menuName = "ScriptableObjects/StateMachine/PiecesPuzzleSettings")]
public class PiecesPuzzleSettingsSO : ScriptableObject
{
    public bool activeFinalPuzzleObject;
    public bool activeBossElement;
    public int initialPiecePosition;
    public int finalPiecePosition;
    public int itemGivenQuantity;
    public float puzzleTime;
    public string questName;
    public InventoryItem itemGiven;    
    public Transform boardPiece;
    public BoardPieceSettingsSO boardPieceSettings;
    public PiecesPuzzleKind[] boardConfiguration;

    /// <summary>
    /// Clamps initialPiecePosition to the side length of the square board. A 16-entry configuration
    /// has side 4, so 7 becomes 3 and -2 becomes 0.
    /// </summary>
    public int GetInitialPosition()
    {
        int position = initialPiecePosition;
        int arrayLength = (int)Mathf.Sqrt(boardConfiguration.Length);

        if (position < 0)
        {
            position = 0;
        }
        else if (position >= arrayLength)
        {
            position = arrayLength - 1;
        }

        return position;
    }

    /// <summary>
    /// Same clamp for the final position. An empty configuration gives side 0, so any non-negative
    /// value becomes -1.
    /// </summary>
    public int GetFinalPosition()
    {
        int position = finalPiecePosition;
        int arrayLength = (int)Mathf.Sqrt(boardConfiguration.Length);

        if (position < 0)
        {
            position = 0;
        }
        else if (position >= arrayLength)
        {
            position = arrayLength - 1;
        }

        return position;
    }
}
