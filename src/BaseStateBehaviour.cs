/*
 * Base for one state of a machine driven by BaseStateMachine<T>. The machine calls Initialize with
 * its entity, then SetPreviousState and StartState. Subclasses run ActionState and ConcludeState
 * and name the next state through StateConcluded. The serialized stateCurrently field only mirrors
 * the last phase set, so it can be inspected.
 */
using System;
using UnityEngine;

public class BaseStateBehaviour<T> : MonoBehaviour
{
    public Action StateStarted;
    public Action<BaseStateSO> StateConcluded;

    [Header("Settings")]
    [SerializeField] protected BaseStateSO currentState;
    [SerializeField] protected BaseStateSO[] nextStates;

    [Header("Debug")]
    [SerializeField] protected CurrentBaseState stateCurrently;

    public BaseStateSO CurrentState { get { return currentState; } }

    protected BaseStateSO _previousState;
    protected T _machineEntity;

    public virtual void Initialize(T entity)
    {
        _machineEntity = entity;
    }

    public void SetPreviousState(BaseStateSO state)
    {
        _previousState = state;
        SetCurrentBaseState(CurrentBaseState.SetPrevious);
    }

    public virtual void StartState()
    {
        SetCurrentBaseState(CurrentBaseState.Initialize);
    }

    protected virtual void ActionState()
    {
        SetCurrentBaseState(CurrentBaseState.Action);
    }

    public virtual void ConcludeState()
    {
        SetCurrentBaseState(CurrentBaseState.Conclude);
    }

    protected void SetCurrentBaseState(CurrentBaseState baseState)
    {
        stateCurrently = baseState;
    }

    protected void StateStartedMethod()
    {
        StateStarted?.Invoke();
    }

    protected void StateConcludedMethod(BaseStateSO state)
    {
        StateConcluded?.Invoke(state);
    }
}
