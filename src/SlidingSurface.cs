/*
 * A surface that carries a direction asset, which SetNewSurfaceDirection replaces at runtime for
 * any logic that reads SurfaceDirection.
 */
using UnityEngine;

public class SlidingSurface : MonoBehaviour
{
    [Tooltip("settings for sliding surface")]
    public SurfaceDirectionSO SurfaceDirection;

    protected SurfaceDirectionSO _initialSurfaceDirection;
    
    public virtual void SetNewSurfaceDirection(SurfaceDirectionSO direction)
    {
        SurfaceDirection = direction;
    }

}
