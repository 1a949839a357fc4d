/// <summary>
/// Final puzzle state. It hides the canvas, frees the character, inventory input and button zone,
/// then lets the entity apply rewards only if the attempt succeeded. It then concludes at once into
/// its first next state.
/// </summary>
public class PiecesPuzzleWinningState : BaseStateBehaviour<PiecesPuzzleEntity>
{
    public override void Initialize(PiecesPuzzleEntity entity)
    {
        base.Initialize(entity);


    }

    public override void StartState()
    {
        base.StartState();

        ActionState();
    }

    protected override void ActionState()
    {
        base.ActionState();

        _machineEntity.SetActivePuzzleCanvas(false);        
        _machineEntity.SetActiveCharacter(true);        
        _machineEntity.SetActiveInventoryInput(true);
        _machineEntity.SetActiveButtonZone(true);

        _machineEntity.CheckPuzzleSuccess();

        ConcludeState();
    }

    public override void ConcludeState()
    {
        base.ConcludeState();

        StateConcludedMethod(nextStates[0]);
    }
}
