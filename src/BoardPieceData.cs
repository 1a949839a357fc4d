/*
 * Carries the sprites, kind and rotation settings that a board piece reads once, in its Initialize
 * call.
 */
using System;
using UnityEngine;

[Serializable]
public class BoardPieceData
{
    public Sprite connectionSprite;
    public Sprite overlaySprite;
    public Sprite connectedSprite;
    public Sprite selectedSprite;
    public PiecesPuzzleKind pieceKind;

    public float initialRotationCount;
    public float rotationAngle;
    public float rotationSpeed;
    public float rotationLimit;
}
