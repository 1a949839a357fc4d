/*
 * A named direction asset, used as a key for surface settings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SurfaceDirection", menuName = "ScriptableObjects/Surface/Direction")]
public class SurfaceDirectionSO: ScriptableObject
{
    public string surfaceName;
}
