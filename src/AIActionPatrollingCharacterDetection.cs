/*
 * Triggers a TopDownEngine RespawnStarted event once per stay in its state; the flag blocks
 * repeats on later frames and is cleared on exit, so re-entering fires again.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class AIActionPatrollingCharacterDetection : MoreMountains.Tools.AIAction
{
    private bool _playerDetected = false;

    public override void PerformAction()
    {
        if (!_playerDetected)
        {
            _playerDetected = true;
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.RespawnStarted, null);
        }
    }

    public override void OnExitState()
    {
        base.OnExitState();
        _playerDetected = false;
    }
}
