/*
 * State with no work of its own: when its action step runs, it concludes at once and hands control
 * to the first entry of nextStates.
 */
using UnityEngine;

public class PiecesPuzzleEndState : BaseStateBehaviour<PiecesPuzzleEntity>
{
    public override void Initialize(PiecesPuzzleEntity entity)
    {
        base.Initialize(entity);
    }

    public override void StartState()
    {
        base.StartState();
    }

    protected override void ActionState()
    {
        base.ActionState();
        ConcludeState();
    }

    public override void ConcludeState()
    {
        base.ConcludeState();
        StateConcludedMethod(nextStates[0]);
    }
}
