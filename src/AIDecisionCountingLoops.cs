/*
 * AI decision that counts how often the IAIDecisionMaker on actionToDecide's GameObject raises
 * ActivateDecision, and returns true once the count reaches decisionMax. The subscription lives
 * only between OnEnterState and OnExitState, so events outside the state are not counted.
 */
using MoreMountains.Tools;
using UnityEngine;

public class AIDecisionCountingLoops : MoreMountains.Tools.AIDecision
{
    /// <summary>
    /// Action que devuelve los intentos realizados para definir la salida de la decision
    /// </summary>
    [Header("ActionReference")]
    [SerializeField] private AIActionCountingInState actionToDecide;

    [Header("Settings")]
    [SerializeField] private int decisionMax;

    private IAIDecisionMaker _actionDecisionMaker;

    private int _decisionCount;

    public override void Initialization()
    {
        base.Initialization();
         _decisionCount = 0;

        if (actionToDecide.TryGetComponent<IAIDecisionMaker>(out IAIDecisionMaker actionDecision))
        {
            _actionDecisionMaker = actionDecision;
        }
    }

    public override void OnEnterState()
    {
        base.OnEnterState();
        // The count survives leaving and re-entering the state and resets only when entry finds it
        // already complete. With decisionMax 3, two events, an exit and one more event after
        // re-entry still give true.
        if(CountsCompleted()) _decisionCount = 0;
        if (_actionDecisionMaker != null) _actionDecisionMaker.ActivateDecision += OnActivateDecision;
    }

    public override void OnExitState()
    {
        base.OnExitState();
        if (_actionDecisionMaker != null) _actionDecisionMaker.ActivateDecision -= OnActivateDecision;
    }

    protected virtual void OnActivateDecision()
    {
        CountLoop();
    }

    protected virtual void CountLoop()
    {
        _decisionCount++;
    }

    public override bool Decide()
    {
        return CountsCompleted();
    }

    protected virtual bool CountsCompleted()
    {
        return _decisionCount >= decisionMax;
    }
}
