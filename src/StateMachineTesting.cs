/*
 * Forces the referenced machine's current state to conclude.
 */
using UnityEngine;

public class StateMachineTesting : MonoBehaviour
{
    [Header("StateMachine")]
    [SerializeField] private BaseStateMachine<PiecesPuzzleEntity> stateMachine;

    public void Testing()
    {
        stateMachine.Testing();
    }
}
