/*
 * Serializable pair of an angle vector and a character facing direction.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

[System.Serializable]
public class LightPositionerData
{
    public Vector3 angle;
    public Character.FacingDirections direction;
}
