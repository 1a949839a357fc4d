/*
 * Serializable set of a particle angle, a particle position, a transform and a character facing
 * direction.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

[System.Serializable]
public class WeaponPositionerData
{
    public float particleAngle;
    public Vector3 particlePosition;
    public Transform position;
    public Character.FacingDirections direction;
}
