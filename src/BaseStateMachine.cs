/*
 * Runs a chain of BaseStateBehaviour<T> components found on this object and its children, keyed by
 * their state asset. Start builds the map and hands each state the T component. InitialState then
 * arms the end state and starts the initial one. Each state names its successor through
 * StateConcluded, and OnStateConcluded turns that into the next UpdateState; a successor with no
 * mapped state sends control to the end state. When the end state starts, the other states are
 * concluded, and when it concludes the machine raises StateMachineEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseStateMachine<T> : MonoBehaviour
{
    public Action StateMachineStarted;
    public Action StateMachineEnded;

    [Header("Settings")]
    [SerializeField] protected BaseStateSO initialState;
    [SerializeField] protected BaseStateSO endState;

    [Header("Debug")]
    [SerializeField] protected string currentState;

    protected Dictionary<BaseStateSO, BaseStateBehaviour<T>> _statesMap;
    protected BaseStateBehaviour<T>[] _states;
    protected BaseStateBehaviour<T> _currentState;
    protected BaseStateBehaviour<T> _endState;
    protected BaseStateSO _previousState;
    protected T _machineEntity;

    [Header("Testing")]
    [SerializeField] private bool isTesting;

    protected virtual void Start()
    {
        _states = GetComponentsInChildren<BaseStateBehaviour<T>>();
        _machineEntity = GetComponent<T>();
        _statesMap = new Dictionary<BaseStateSO, BaseStateBehaviour<T>>();

        foreach (BaseStateBehaviour<T> state in _states)
        {
            state.Initialize(_machineEntity);
            // Dictionary.Add throws if two states share a CurrentState asset.
            _statesMap.Add(state.CurrentState, state);
        }
    }

    /// <summary>
    /// Must run after Start, since _statesMap is built there. The end state is started before the
    /// initial state, with OnStateMachineEnded and RestartStateMachine already hooked to its
    /// events.
    /// </summary>
    public void InitialState()
    {
        if (_statesMap.ContainsKey(initialState))
        {
            _currentState = _statesMap[initialState];
            _previousState = _currentState.CurrentState;
        }

        if (_statesMap.ContainsKey(endState))
        {
            _endState = _statesMap[endState];
            _endState.StateStarted += OnStateMachineEnded;
            _endState.StateConcluded += RestartStateMachine;
            _endState.StartState();
        }

        UpdateState(initialState);
        StateMachineStartedMethod();
    }

    protected void UpdateState(BaseStateSO state)
    {
        if(isTesting)
        {
            return;
        }

        // A null successor leaves the machine where it is with no handler attached, so no further
        // transitions happen.
        if (state != null)
        {
            BaseStateBehaviour<T> newState = null;

            if (_statesMap.ContainsKey(state))
            {
                newState = _statesMap[state];

                _previousState = newState.CurrentState;
                _currentState = newState;
            }
            else
            {
                // Any successor without a matching state behaviour routes to the end state.
                _previousState = _currentState.CurrentState;
                _currentState = _endState;
            }

            SetDebugText(_currentState.CurrentState.nameState);
            InitializeState();
        }
    }

    protected void InitializeState()
    {
        // The handler is attached before StartState because states such as the initialize state
        // conclude synchronously inside StartState.
        _currentState.StateConcluded += OnStateConcluded;
        _currentState.SetPreviousState(_previousState);
        _currentState.StartState();
    }


    protected void OnStateConcluded(BaseStateSO state)
    {
        // Detached first so a state that is entered again does not fire this handler twice.
        _currentState.StateConcluded -= OnStateConcluded;
        UpdateState(state);
    }

    protected void OnStateMachineEnded()
    {
        // Runs when the end state raises StateStarted. From then on, the end state concluding
        // reports OnEndedMachine instead of restarting, and every other state is told to conclude.
        _currentState.StateConcluded -= OnStateConcluded;
        _endState.StateStarted -= OnStateMachineEnded;
        _endState.StateConcluded -= RestartStateMachine;
        _endState.StateConcluded += OnEndedMachine;
        SetDebugText(_endState.CurrentState.nameState);

        foreach(BaseStateBehaviour<T> state in _states)
        {
            if (state.CurrentState != endState)
            {
                state.ConcludeState();
            }
        }
    }

    protected void OnEndedMachine(BaseStateSO state)
    {
        _endState.StateConcluded -= OnEndedMachine;
        StateMachineEndedMethod();
    }

    /// <summary>
    /// Runs if the end state concludes before raising StateStarted. It drops the machine's handlers
    /// and concludes the other states without raising StateMachineEnded.
    /// </summary>
    protected void RestartStateMachine(BaseStateSO stateEnded = null)
    {
        _currentState.StateConcluded -= OnStateConcluded;
        _endState.StateStarted -= OnStateMachineEnded;
        _endState.StateConcluded -= RestartStateMachine;

        foreach (BaseStateBehaviour<T> state in _states)
        {
            if (state.CurrentState != endState)
            {
                state.ConcludeState();
            }
        }
    }

    protected void SetDebugText(string text)
    {
        currentState = text;
    }

    public void Testing()
    {
        _currentState.ConcludeState();
    }

    protected void StateMachineStartedMethod()
    {
        StateMachineStarted?.Invoke();
    }

    protected void StateMachineEndedMethod()
    {
        StateMachineEnded?.Invoke();
    }
}
