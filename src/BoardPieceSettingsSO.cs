/*
 * Asset holding the per-kind piece table, plus the sprites and rotation values given to every
 * piece the creating state builds.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "BoardPieceSettings", menuName = "ScriptableObjects/StateMachine/BoardPiecesSettings")]
public class BoardPieceSettingsSO : ScriptableObject
{
    public BoardPieceConfiguration boardPieceConfiguration;
    
    public Sprite turnOnSprite;
    public Sprite selectedSprite;
    public Sprite backgroundSprite;
    public Sprite initialConnectionSprite;
    public Sprite finalConnectionSprite;

    /// <summary>
    /// Angle, speed and limit reach each piece unchanged through the builder.
    /// </summary>
    public float rotationAngle;
    public float rotationSpeed;
    public float rotationLimit;
}
