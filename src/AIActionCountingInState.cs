/*
 * On every frame of this state, PerformAction fires ActivateDecision, the callback a decision
 * maker assigns; a null callback throws on Invoke.
 */
using System;
using MoreMountains.Tools;

public class AIActionCountingInState : AIAction , IAIDecisionMaker
{
    public Action ActivateDecision { get; set; }

    public void ActivateDecisionMethod()
    {
        ActivateDecision.Invoke();
    }
    
    public override void PerformAction()
    {
        ActivateDecisionMethod();
    }
}
