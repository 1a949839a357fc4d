using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Decision para cuando la distancia entre el obj y el target es válida
/// </summary>
public class AIDecisionDistanceToTarget : MoreMountains.Tools.AIDecision
{
    /// <summary>
    /// Selecciona el tipo de movimiento que tendra el personaje
    /// </summary>
    [Header("Settings")]
    [SerializeField] protected CharacterMovement.Movements characterMovementDirection;
    /// <summary>
    /// Selecciona la distancia máxima a la que se encontrara del player
    /// </summary>
    [SerializeField] protected float distanceToTargetX;
    /// <summary>
    /// Selecciona la distancia máxima a la que se encontrara del player
    /// </summary>
    [SerializeField] protected float distanceToTargetY;

    /// <summary>
    /// Needs _brain.Target to be set. The checks below read its position without a null check.
    /// </summary>
    public override bool Decide()
    {
        return DistanceToPlayer();
    }

    protected virtual bool DistanceToPlayer()
    {
        bool playerDetected = false;

        switch (characterMovementDirection)
        {
            // Horizontal mode compares only the x gap and ignores y.
            case CharacterMovement.Movements.Strict2DirectionsHorizontal:
                if (Mathf.Abs(transform.position.x - _brain.Target.position.x) <= (distanceToTargetX))
                {
                    playerDetected = true;
                }
                break;

            // Vertical mode compares only the y gap.
            case CharacterMovement.Movements.Strict2DirectionsVertical:
                if (Mathf.Abs(transform.position.y - _brain.Target.position.y) <= (distanceToTargetY))
                {
                    playerDetected = true;
                }
                break;
            default:
                // Any other mode uses the 2D straight-line distance against distanceToTargetY. For
                // example, (0,0) and (3,4) are 5 apart, so this passes with a limit of 5.
                if (Vector2.Distance(transform.position, _brain.Target.position) <= (distanceToTargetY))
                {
                    playerDetected = true;
                }
                break;

        }
        return playerDetected;
    }
}
