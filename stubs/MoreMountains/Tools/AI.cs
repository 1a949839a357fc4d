// Stand-in for MoreMountains.Tools' AI brain: AIBrain with named AIStates that run AIActions each frame and follow AITransitions chosen by AIDecisions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>Something a state does every frame while it is the brain's current state.</summary>
    public abstract class AIAction : MonoBehaviour
    {
        public enum InitializationModes { EveryTime, OnlyOnce }
        public InitializationModes InitializationMode = InitializationModes.OnlyOnce;
        public string Label;
        public bool ActionInProgress { get; set; }
        protected AIBrain _brain;
        protected bool _initialized;

        public virtual bool ShouldInitialize => InitializationMode == InitializationModes.EveryTime || !_initialized;

        protected virtual void Awake() { if (_brain == null) _brain = GetComponentInParent<AIBrain>(); }
        internal void SetBrain(AIBrain brain) => _brain = brain;
        public virtual void Initialization() => _initialized = true;
        public abstract void PerformAction();
        public virtual void OnEnterState() => ActionInProgress = true;
        public virtual void OnExitState() => ActionInProgress = false;
    }

    /// <summary>A test a transition asks each frame.</summary>
    public abstract class AIDecision : MonoBehaviour
    {
        public string Label;
        public bool DecisionInProgress { get; set; }
        protected AIBrain _brain;

        protected virtual void Awake() { if (_brain == null) _brain = GetComponentInParent<AIBrain>(); }
        internal void SetBrain(AIBrain brain) => _brain = brain;
        public virtual void Initialization() { }
        public abstract bool Decide();
        public virtual void OnEnterState() => DecisionInProgress = true;
        public virtual void OnExitState() => DecisionInProgress = false;
    }

    /// <summary>When Decision decides true the brain goes to TrueState, otherwise to FalseState (an empty name stays).</summary>
    [Serializable]
    public class AITransition
    {
        public AIDecision Decision;
        public string TrueState;
        public string FalseState;
    }

    [Serializable]
    public class AIState
    {
        public string StateName;
        public List<AIAction> Actions = new List<AIAction>();
        public List<AITransition> Transitions = new List<AITransition>();
        protected AIBrain _brain;

        public virtual void SetBrain(AIBrain brain) => _brain = brain;

        public virtual void EnterState()
        {
            foreach (var a in Actions.Where(a => a != null)) a.OnEnterState();
            foreach (var t in Transitions.Where(t => t?.Decision != null)) t.Decision.OnEnterState();
        }

        public virtual void ExitState()
        {
            foreach (var a in Actions.Where(a => a != null)) a.OnExitState();
            foreach (var t in Transitions.Where(t => t?.Decision != null)) t.Decision.OnExitState();
        }

        public virtual void PerformActions()
        {
            foreach (var a in Actions.ToList())
                if (a != null && a.isActiveAndEnabled) a.PerformAction();
        }

        /// <summary>The first transition that names a state to go to wins.</summary>
        public virtual void EvaluateTransitions()
        {
            foreach (var t in Transitions.ToList())
            {
                if (t?.Decision == null) continue;
                string next = t.Decision.Decide() ? t.TrueState : t.FalseState;
                if (string.IsNullOrEmpty(next)) continue;
                _brain.TransitionToState(next);
                return;
            }
        }
    }

    /// <summary>Runs the current state's actions then its transitions each frame; starts in the first state.</summary>
    public class AIBrain : MonoBehaviour
    {
        public List<AIState> States = new List<AIState>();
        public bool BrainActive = true;
        public bool ResetBrainOnStart = true;
        public bool ResetBrainOnEnable;
        [NonSerialized] public GameObject Owner;
        [NonSerialized] public Transform Target;
        public AIState CurrentState { get; protected set; }
        public float TimeInThisState { get; protected set; }

        protected AIAction[] _actions = new AIAction[0];
        protected AIDecision[] _decisions = new AIDecision[0];
        bool _started;

        protected virtual void Awake()
        {
            if (Owner == null) Owner = gameObject;
            Collect();
        }

        /// <summary>The actions and decisions below this brain or named by its states, all told who their brain is.</summary>
        void Collect()
        {
            foreach (var s in States) s?.SetBrain(this);
            var inStates = States.Where(s => s != null).ToList();
            _actions = GetComponentsInChildren<AIAction>(true).Concat(inStates.SelectMany(s => s.Actions)).Where(a => a != null).Distinct().ToArray();
            _decisions = GetComponentsInChildren<AIDecision>(true).Concat(inStates.SelectMany(s => s.Transitions).Where(t => t != null).Select(t => t.Decision))
                .Where(d => d != null).Distinct().ToArray();
            foreach (var a in _actions) a.SetBrain(this);
            foreach (var d in _decisions) d.SetBrain(this);
        }

        protected virtual void Start()
        {
            _started = true;
            if (ResetBrainOnStart) ResetBrain();
        }

        protected virtual void OnEnable() { if (ResetBrainOnEnable && _started) ResetBrain(); }

        protected virtual void Update()
        {
            if (!BrainActive || CurrentState == null || Time.timeScale == 0f) return;
            // Actions and transitions run every frame in this stub, where the MoreMountains brain
            // spaces them by its ActionsFrequency and DecisionFrequency settings, which this stub
            // lacks.
            CurrentState.PerformActions();
            CurrentState.EvaluateTransitions();
            TimeInThisState += Time.deltaTime;
        }

        public virtual void TransitionToState(string newStateName)
        {
            if (CurrentState != null && newStateName == CurrentState.StateName) return;
            var next = FindState(newStateName);
            if (next == null) { Debug.LogWarning($"{name}'s brain has no state named '{newStateName}'"); return; }
            CurrentState?.ExitState();
            CurrentState = next;
            TimeInThisState = 0f;
            CurrentState.EnterState();
        }

        protected AIState FindState(string stateName) => States.FirstOrDefault(s => s != null && s.StateName == stateName);

        /// <summary>Initializes every action and decision, then starts again from the first state.</summary>
        public virtual void ResetBrain()
        {
            // This reset leaves BrainActive and the component's enabled flag as they are, where
            // the MoreMountains brain's reset sets both to true.
            Collect();
            foreach (var a in _actions) if (a != null) a.Initialization();
            foreach (var d in _decisions) if (d != null) d.Initialization();
            CurrentState?.ExitState();
            CurrentState = null;
            TimeInThisState = 0f;
            if (States.Count > 0 && States[0] != null)
            {
                CurrentState = States[0];
                CurrentState.EnterState();
            }
        }
    }
}
