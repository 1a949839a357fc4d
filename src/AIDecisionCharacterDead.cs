/*
 * AI decision that returns true once the first character in LevelManager's Players list has
 * revived after this state was entered.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Decision que evalua si el personaje que se encuentra bajo vigilancia a muerto
/// </summary>
public class AIDecisionCharacterDead : MoreMountains.Tools.AIDecision
{
    protected Character _character;

    protected bool _characterRespawned;

    public override void OnEnterState()
    {
        base.OnEnterState();

        // Cleared on every entry, so a revive from an earlier visit does not carry over.
        _characterRespawned = false;

        _character = LevelManager.Instance.Players[0];

        if (_character != null)
        {
            _character.CharacterHealth.OnRevive += OnCharacterRevive;
        }
    }

    private void OnCharacterRevive()
    {
        if (_character != null)
        {
            _character.CharacterHealth.OnRevive -= OnCharacterRevive;
            // The handler unsubscribes itself before calling ResetBrain, so one subscription
            // yields at most one reset even though OnExitState also unsubscribes.
            _brain.ResetBrain();
        }

        _characterRespawned = true;
    }

    public override void OnExitState()
    {
        base.OnExitState();
        _character.CharacterHealth.OnRevive -= OnCharacterRevive;
    }

    public override bool Decide()
    {
        return _characterRespawned;
    }
}
