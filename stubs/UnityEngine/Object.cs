// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId = 1;
        readonly int _id = _nextId++;
        internal bool destroyed;
        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => _id;
        public override string ToString() => name;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            if (IsNull(b)) return false;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;

        public static void Destroy(Object obj, float t = 0f) => Player.Destroy(obj, t);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Player.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Player.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => (T)Player.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Player.Clone(original, parent, null, null);
        /// <summary>
        /// worldPositionStays is ignored here, while in Unity true keeps the clone's world position
        /// under the new parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Player.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Player.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Player.Clone(original, parent, position, rotation);
        public static Object Instantiate(Object original) => Player.Clone(original, null, null, null);

        public static T FindObjectOfType<T>() where T : Object => Player.FindAll<T>(false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => Player.FindAll<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Player.FindAll<T>(false).ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Player.FindAll<T>(includeInactive).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        /// <summary>
        /// The sort mode is ignored in this stub; in Unity, InstanceID sorts the result by instance
        /// ID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => FindObjectsOfType<T>();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal int sceneHandle;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every GameObject gets a RectTransform in this stub, whereas Unity gives a plain
            // Transform unless a RectTransform is added.
            transform = new RectTransform();
            transform.Attach(this);
            this.components.Add(transform);
            Player.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(sceneHandle);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            Player.ActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Player.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
        public bool TryGetComponent<T>(out T c) { c = GetComponent<T>(); return c != null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => transform.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
        { foreach (var c in components.OfType<MonoBehaviour>().ToList()) Player.Call(c, method, value); }

        public static GameObject Find(string name) => Player.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => Player.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Player.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        GameObject _go;
        internal void Attach(GameObject go) { _go = go; name = go.name; }
        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;
        public new string name { get => _go != null ? _go.name : base.name; set { if (_go != null) _go.name = value; else base.name = value; } }
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string t) => _go.tag == t;
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type t) => _go.GetComponent(t);
        public bool TryGetComponent<T>(out T c) => _go.TryGetComponent(out c);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => _go.SendMessage(method, value, o);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Player.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string method) => Player.StartCoroutine(this, (IEnumerator)Player.Call(this, method, null));
        public void StopCoroutine(Coroutine c) { if (c != null) c.stopped = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines) if (c.Contains(routine)) c.stopped = true; }
        /// <summary>
        /// Does nothing in this stub; Unity stops coroutines started with this method name.
        /// </summary>
        public void StopCoroutine(string method) { }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.stopped = true; }
        public void Invoke(string method, float time) => Player.StartCoroutine(this, Player.Delayed(time, () => Player.Call(this, method, null)));
        public void InvokeRepeating(string method, float time, float repeat) => Player.StartCoroutine(this, Player.Repeat(time, repeat, () => Player.Call(this, method, null)));
        /// <summary>
        /// Stops every coroutine in this stub, while Unity's CancelInvoke cancels only Invoke calls
        /// and leaves coroutines running.
        /// </summary>
        public void CancelInvoke() => StopAllCoroutines();
        /// <summary>
        /// Does nothing in this stub; Unity cancels pending invokes of this method.
        /// </summary>
        public void CancelInvoke(string method) { }
        /// <summary>
        /// Always false in this stub; Unity reports true while an invoke of the method is pending.
        /// </summary>
        public bool IsInvoking(string method) => false;
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            so.name = t.Name;
            Player.Call(so, "Awake", null);
            Player.Call(so, "OnEnable", null);
            return so;
        }
    }
}
