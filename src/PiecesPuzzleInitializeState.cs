/*
 * First puzzle state. When the machine starts, it hides the canvas and applies the current
 * settings' images. When the state itself starts, it freezes the character and inventory input,
 * then at once concludes into its first next state.
 */
using UnityEngine;

public class PiecesPuzzleInitializeState : BaseStateBehaviour<PiecesPuzzleEntity>
{
    public override void Initialize(PiecesPuzzleEntity entity)
    {
        base.Initialize(entity);

        _machineEntity.SetActivePuzzleCanvas(false);
        _machineEntity.SetBackgroundImage();
    }

    public override void StartState()
    {
        base.StartState();

        ActionState();
    }

    protected override void ActionState()
    {
        base.ActionState();

        _machineEntity.SetActiveCharacter(false);
        _machineEntity.SetActiveInventoryInput(false);

        ConcludeState();
    }

    public override void ConcludeState()
    {
        base.ConcludeState();

        StateConcludedMethod(nextStates[0]);
    }
}
