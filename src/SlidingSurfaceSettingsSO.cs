/*
 * Movement settings for sliding surfaces, with a list that links each direction asset to a
 * movement vector. GetSurfaceDirection resolves a direction asset to its SurfaceData and falls
 * back to the first list entry when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SurfaceSettings", menuName = "ScriptableObjects/Surface/Settings")]
public class SlidingSurfaceSettingsSO : ScriptableObject
{
    public float speed;
    public float minHorInputLimit;
    public float minVerInputLimit;
    public float horizontalInputLimit;
    public float verticalInputLimit;
    public float wallInputLimitVer;
    public float wallInputLimitHor;

    public List<SurfaceData> directions;

    private Dictionary<SurfaceDirectionSO, SurfaceData> _surfaceDataMap;

    /// <summary>
    /// The map is built on the first call and cached, so later edits to directions are not seen.
    /// Dictionary.Add throws if two entries share a direction asset.
    /// </summary>
    public SurfaceData GetSurfaceDirection(SurfaceDirectionSO surfaceData)
    {
        SurfaceData data = null;
        
        if (_surfaceDataMap == null)
        {
            _surfaceDataMap = new Dictionary<SurfaceDirectionSO, SurfaceData>();

            foreach (var dir in directions)
            {
                _surfaceDataMap.Add(dir.direction, dir);
            }
        }

        if (_surfaceDataMap.ContainsKey(surfaceData))
        {
            data = _surfaceDataMap[surfaceData];
        }
        else
        {
            data = directions[0];
        }
        
        return data;
    }
}

[System.Serializable]
public class SurfaceData
{
    public SurfaceDirectionSO direction;
    public Vector2 movementDirection;
}
