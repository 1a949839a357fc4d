/*
 * Asset whose reference identifies a state; nameState is shown as debug text.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "State", menuName = "ScriptableObjects/StateMachine/State")]
public class BaseStateSO : ScriptableObject
{
    public string nameState;
}
