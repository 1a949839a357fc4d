// Stand-in for UnityEngine.Events and UnityEngine.EventSystems: events that hold listeners, pointer-click handlers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always 0: no inspector-set listeners exist here, which Unity counts.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => _calls.Add(a);
        public void RemoveListener(UnityAction a) => _calls.Remove(a);
        public override void RemoveAllListeners() => _calls.Clear();
        public void Invoke() { foreach (var c in _calls.ToList()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => _calls.Add(a);
        public void RemoveListener(UnityAction<T0> a) => _calls.Remove(a);
        public override void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 a) { foreach (var c in _calls.ToList()) c(a); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        List<UnityAction<T0, T1>> _calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> a) => _calls.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => _calls.Remove(a);
        public override void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 a, T1 b) { foreach (var c in _calls.ToList()) c(a, b); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { public BaseEventData(EventSystem es) { } public GameObject selectedObject { get; set; } }
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public enum InputButton { Left, Right, Middle }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public int clickCount { get; set; } = 1;
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }

    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>
        /// Unity's EventSystem makes itself current when enabled; here the value changes only
        /// through this setter.
        /// </summary>
        public static EventSystem current { get => _current ? _current : null; set => _current = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;
        /// <summary>
        /// Only records the object: Unity also sends OnDeselect to the old selection and OnSelect
        /// to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
        public void SetSelectedGameObject(GameObject go, BaseEventData d) => currentSelectedGameObject = go;
        /// <summary>
        /// Always false, where Unity tells whether the pointer is over an object of the event
        /// system.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
    }
}
