/*
 * Speed and vertical offset values for stair surfaces.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StairsSurfaceSettings", menuName = "ScriptableObjects/Surface/Stairs")]
public class StairsSurfaceSettingsSO : ScriptableObject
{
    public float speed;
    public float verticalOffset;
}
