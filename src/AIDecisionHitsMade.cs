using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Decision que evalua que el personaje haya sido golpeado al menos una vez
/// </summary>
public class AIDecisionHitsMade : MoreMountains.Tools.AIDecision
{
    private bool _hitMade;

    public override void OnEnterState()
    {
        base.OnEnterState();
        // Reset on every entry. The flag is set from outside through SetHitMade.
        _hitMade = false;
    }

    public override bool Decide()
    {
        return _hitMade;
    }

    public void SetHitMade(bool hitMade)
    {
        _hitMade = hitMade;
    }
}
