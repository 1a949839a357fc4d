/// <summary>
/// Generic state machine closed over PiecesPuzzleEntity so it can be used as a component.
/// </summary>
public class PiecesPuzzleStateMachine : BaseStateMachine<PiecesPuzzleEntity>
{
}
