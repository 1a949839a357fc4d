/*
 * Holds the first player still while the AI is in this state: entering freezes the player and
 * leaving unfreezes them.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class AIActionAppear : AIAction
{
    private Character _character;
    
    public override void OnEnterState()
    {
        base.OnEnterState();
        
        if (_character == null)
        {
            // The player is looked up once from the level's player list and kept for later
            // entries.
            _character = LevelManager.Instance.Players[0];
        }

        if (_character != null)
        {
            _character.Freeze();
        }
    }

    public override void OnExitState()
    {
        base.OnExitState();
        if (_character != null)
        {
            _character.UnFreeze();
        }
    }

    public override void PerformAction()
    {
    }
}
