// Stand-in for MoreMountains.Tools' core: the typed event manager, singletons, inspector attributes, button states, cooldowns.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MoreMountains.Tools
{
    public interface MMEventListenerBase { }
    public interface MMEventListener<T> : MMEventListenerBase { void OnMMEvent(T eventType); }

    /// <summary>Typed event bus: each listener of an event type receives every event of that type triggered.</summary>
    public static class MMEventManager
    {
        static readonly Dictionary<Type, List<MMEventListenerBase>> _subscribers = new Dictionary<Type, List<MMEventListenerBase>>();

        public static void AddListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (!_subscribers.TryGetValue(typeof(T), out var list)) _subscribers[typeof(T)] = list = new List<MMEventListenerBase>();
            if (!list.Contains(listener)) list.Add(listener);
        }
        public static void RemoveListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (_subscribers.TryGetValue(typeof(T), out var list)) list.Remove(listener);
        }
        public static void TriggerEvent<T>(T e) where T : struct
        {
            if (!_subscribers.TryGetValue(typeof(T), out var list)) return;
            // Listeners are called first to last over a copy of the list, and any listener removed
            // during the dispatch or any destroyed Unity object is skipped. MoreMountains'
            // MMEventManager walks the live list from last to first and calls each listener
            // without such checks.
            foreach (var l in list.ToList())
                if (list.Contains(l) && !(l is UnityEngine.Object o && !o)) ((MMEventListener<T>)l).OnMMEvent(e);
        }
        public static void StartListening<T>(this MMEventListener<T> caller) where T : struct => AddListener(caller);
        public static void StopListening<T>(this MMEventListener<T> caller) where T : struct => RemoveListener(caller);
    }

    public static class EventRegister
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller) where T : struct => MMEventManager.AddListener(caller);
        public static void MMEventStopListening<T>(this MMEventListener<T> caller) where T : struct => MMEventManager.RemoveListener(caller);
    }

    public struct MMGameEvent
    {
        public string EventName;
        public int IntParameter;
        public Vector2 Vector2Parameter;
        public Vector3 Vector3Parameter;
        public bool BoolParameter;
        public string StringParameter;
        public MMGameEvent(string name, int intParameter = 0, Vector2 vector2Parameter = default, Vector3 vector3Parameter = default, bool boolParameter = false, string stringParameter = "")
        {
            EventName = name; IntParameter = intParameter; Vector2Parameter = vector2Parameter;
            Vector3Parameter = vector3Parameter; BoolParameter = boolParameter; StringParameter = stringParameter;
        }
        public static void Trigger(string name, int intParameter = 0, Vector2 vector2Parameter = default, Vector3 vector3Parameter = default, bool boolParameter = false, string stringParameter = "")
            => MMEventManager.TriggerEvent(new MMGameEvent(name, intParameter, vector2Parameter, vector3Parameter, boolParameter, stringParameter));
    }

    public struct MMStateChangeEvent<T> where T : struct, IComparable, IConvertible, IFormattable
    {
        public GameObject Target;
        public MMStateMachine<T> TargetStateMachine;
        public T NewState;
        public T PreviousState;
        public MMStateChangeEvent(MMStateMachine<T> stateMachine)
        {
            Target = stateMachine.Target; TargetStateMachine = stateMachine;
            NewState = stateMachine.CurrentState; PreviousState = stateMachine.PreviousState;
        }
    }

    /// <summary>A state holder that can raise MMStateChangeEvent when the state changes.</summary>
    public class MMStateMachine<T> where T : struct, IComparable, IConvertible, IFormattable
    {
        public bool TriggerEvents { get; set; }
        public GameObject Target;
        public T CurrentState { get; protected set; }
        public T PreviousState { get; protected set; }
        public delegate void OnStateChangeDelegate();
        public OnStateChangeDelegate OnStateChange;
        public MMStateMachine(GameObject target, bool triggerEvents) { Target = target; TriggerEvents = triggerEvents; }
        public virtual void ChangeState(T newState)
        {
            if (EqualityComparer<T>.Default.Equals(newState, CurrentState)) return;
            PreviousState = CurrentState;
            CurrentState = newState;
            OnStateChange?.Invoke();
            if (TriggerEvents) MMEventManager.TriggerEvent(new MMStateChangeEvent<T>(this));
        }
        public virtual void RestorePreviousState() => ChangeState(PreviousState);
    }

    static class MMSingletonLookup
    {
        /// <summary>The instance in the scene, or a new object holding one.</summary>
        internal static T FindOrCreate<T>() where T : Component
        {
            var found = UnityEngine.Object.FindObjectOfType<T>();
            return found != null ? found : new GameObject(typeof(T).Name + "_AutoCreated").AddComponent<T>();
        }
    }

    /// <summary>One instance a type, found in the scene or made on first use.</summary>
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;
        public static bool HasInstance => _instance != null;
        public static T Current => _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null) _instance = MMSingletonLookup.FindOrCreate<T>();
                return _instance;
            }
        }
        public static T TryGetInstance() => _instance != null ? _instance : FindObjectOfType<T>();
        protected virtual void Awake() => InitializeSingleton();
        protected virtual void InitializeSingleton() { if (Application.isPlaying) _instance = this as T; }
    }

    /// <summary>Singleton that survives scene loads; a later copy destroys itself.</summary>
    public class MMPersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;
        protected bool _enabled;
        public static bool HasInstance => _instance != null;
        public static T Current => _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null) _instance = MMSingletonLookup.FindOrCreate<T>();
                return _instance;
            }
        }
        protected virtual void Awake() => InitializeSingleton();
        protected virtual void InitializeSingleton()
        {
            if (_instance == null)
            {
                _instance = this as T;
                DontDestroyOnLoad(transform.root.gameObject);
                _enabled = true;
            }
            else if (_instance != this) Destroy(gameObject);
            else _enabled = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class MMReadOnlyAttribute : PropertyAttribute { }
    [AttributeUsage(AttributeTargets.Field)] public class MMInformationAttribute : PropertyAttribute
    {
        public enum InformationType { Error, Info, None, Warning }
        /// <summary>
        /// In this stub, these attribute constructors keep none of their arguments. In
        /// MoreMountains Tools, the attributes store their message, condition or method name for
        /// their editor drawers.
        /// </summary>
        public MMInformationAttribute(string message, InformationType type, bool messageAfterProperty) { }
    }
    [AttributeUsage(AttributeTargets.Field)] public class MMConditionAttribute : PropertyAttribute { public MMConditionAttribute(string field, bool hidden = false, bool negative = false) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MMEnumConditionAttribute : PropertyAttribute { public MMEnumConditionAttribute(string field, params int[] values) { } }
    [AttributeUsage(AttributeTargets.Method)] public class MMInspectorButtonAttribute : PropertyAttribute { public MMInspectorButtonAttribute(string method) { } }

    public static class MMInput
    {
        public enum ButtonStates { Off, ButtonDown, ButtonPressed, ButtonUp }
        public enum AxisTypes { Positive, Negative }

        /// <summary>A named input button whose state machine follows the player's input each frame.</summary>
        public class IMButton
        {
            public MMStateMachine<ButtonStates> State { get; protected set; }
            public string ButtonID;
            public delegate void ButtonDownMethodDelegate();
            public ButtonDownMethodDelegate ButtonDownMethod, ButtonPressedMethod, ButtonUpMethod;
            public IMButton(string playerID, string buttonID, ButtonDownMethodDelegate btnDown = null, ButtonDownMethodDelegate btnPressed = null, ButtonDownMethodDelegate btnUp = null)
            {
                // The player ID is ignored here, so ButtonID is only the button name. In
                // MoreMountains Tools, it is the player ID, an underscore and the button name,
                // such as Player1_Jump.
                ButtonID = buttonID;
                ButtonDownMethod = btnDown; ButtonPressedMethod = btnPressed; ButtonUpMethod = btnUp;
                State = new MMStateMachine<ButtonStates>(null, false);
                State.ChangeState(ButtonStates.Off);
            }
            public virtual void TriggerButtonDown() { if (ButtonDownMethod == null) State.ChangeState(ButtonStates.ButtonDown); else ButtonDownMethod(); }
            public virtual void TriggerButtonPressed() { if (ButtonPressedMethod == null) State.ChangeState(ButtonStates.ButtonPressed); else ButtonPressedMethod(); }
            public virtual void TriggerButtonUp() { if (ButtonUpMethod == null) State.ChangeState(ButtonStates.ButtonUp); else ButtonUpMethod(); }
            public bool IsDown => State.CurrentState == ButtonStates.ButtonDown;
            public bool IsPressed => State.CurrentState == ButtonStates.ButtonPressed;
            public bool IsUp => State.CurrentState == ButtonStates.ButtonUp;
            public bool IsOff => State.CurrentState == ButtonStates.Off;
        }
    }

    /// <summary>A consumable duration: Start counts it down, it pauses on empty, then refills.</summary>
    [Serializable]
    public class MMCooldown
    {
        public enum CooldownStates { Idle, Consuming, PauseOnEmpty, Refilling }
        public bool Unlimited = false;
        public float ConsumptionDuration = 2f;
        public float PauseOnEmptyDuration = 1f;
        public float RefillDuration = 1f;
        public bool CanInterruptRefill = true;
        [MMReadOnly] public CooldownStates CooldownState = CooldownStates.Idle;
        [MMReadOnly] public float CurrentDurationLeft;
        public delegate void OnStateChangeDelegate(CooldownStates newState);
        public OnStateChangeDelegate OnStateChange;
        protected float _emptyReachedTimestamp;

        public virtual void Initialization() { CurrentDurationLeft = ConsumptionDuration; ChangeState(CooldownStates.Idle); _emptyReachedTimestamp = 0f; }
        public virtual void Start()
        {
            if (Ready()) ChangeState(CooldownStates.Consuming);
        }
        public virtual void Stop() { if (CooldownState == CooldownStates.Consuming) ChangeState(CooldownStates.PauseOnEmpty); }
        public virtual bool Ready() => Unlimited || CooldownState == CooldownStates.Idle || (CooldownState == CooldownStates.Refilling && CanInterruptRefill);
        public float Progress => ConsumptionDuration == 0 ? 0 : CurrentDurationLeft / ConsumptionDuration;
        public virtual void Update()
        {
            if (Unlimited) return;
            switch (CooldownState)
            {
                case CooldownStates.Consuming:
                    CurrentDurationLeft -= Time.deltaTime;
                    if (CurrentDurationLeft <= 0f) { CurrentDurationLeft = 0f; _emptyReachedTimestamp = Time.time; ChangeState(CooldownStates.PauseOnEmpty); }
                    break;
                case CooldownStates.PauseOnEmpty:
                    if (Time.time - _emptyReachedTimestamp >= PauseOnEmptyDuration) ChangeState(CooldownStates.Refilling);
                    break;
                case CooldownStates.Refilling:
                    CurrentDurationLeft += ConsumptionDuration * Time.deltaTime / Mathf.Max(RefillDuration, 1e-5f);
                    if (CurrentDurationLeft >= ConsumptionDuration) { CurrentDurationLeft = ConsumptionDuration; ChangeState(CooldownStates.Idle); }
                    break;
            }
        }
        protected virtual void ChangeState(CooldownStates s) { CooldownState = s; OnStateChange?.Invoke(s); }
    }
}
