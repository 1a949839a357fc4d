// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy and positions (rotations are stored, their angles read back in 0..360).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        Vector3 _localPosition;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// Local and world rotation share one value here; Unity keeps localRotation relative to the
        /// parent.
        /// </summary>
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Returns the local scale alone; Unity multiplies in the parents' scales.
        /// </summary>
        public Vector3 lossyScale => localScale;
        /// <summary>Read back in 0..360, as Unity reads them from the rotation.</summary>
        public Vector3 eulerAngles
        {
            get { var e = rotation.eulerAngles; return new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360)); }
            set => rotation = Quaternion.Euler(value);
        }
        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 position
        {
            // Parent position plus local offset; Unity also applies the parent's rotation and
            // scale.
            get => _parent == null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent == null ? value : value - _parent.position;
        }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            var world = position;
            bool wasActive = gameObject.activeInHierarchy;
            Player.Reparent(gameObject, p);
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            Player.ActiveChanged(gameObject, wasActive);
        }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void Translate(Vector3 d) => position += d;
        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
        public void Rotate(Vector3 e) => rotation = Quaternion.Euler(eulerAngles + e);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        /// <summary>
        /// Does nothing here; Unity turns the transform to face the target.
        /// </summary>
        public void LookAt(Transform t) { }
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public void SetSiblingIndex(int i) { if (_parent == null) return; _parent.children.Remove(this); _parent.children.Insert(Mathf.Clamp(i, 0, _parent.children.Count), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public bool IsChildOf(Transform p) => this == p || (_parent != null && _parent.IsChildOf(p));
        public Transform Find(string n)
        {
            var parts = n.Split('/');
            Transform t = this;
            foreach (var part in parts) { t = t.children.FirstOrDefault(c => c.name == part); if (t == null) return null; }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public void DetachChildren() { foreach (var c in children.ToList()) c.SetParent(null); }
        public Vector3 TransformPoint(Vector3 p) => position + p;
        public Vector3 InverseTransformPoint(Vector3 p) => p - position;
        /// <summary>
        /// Returns the direction unchanged; Unity rotates it by the transform's rotation.
        /// </summary>
        public Vector3 TransformDirection(Vector3 d) => d;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }
        public new T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public new T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        public new T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = this; t != null; t = t._parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null && (includeInactive || t.gameObject.activeInHierarchy)) return c;
            }
            return default;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// Starts at (0, 0) here; Unity offsets it by the pivot, giving x -50 for width 100 at
        /// pivot 0.5.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        /// <summary>
        /// Fills every corner with the position; Unity gives the rect's four corners.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners) { for (int i = 0; i < corners.Length; i++) corners[i] = position; }
        public enum Axis { Horizontal, Vertical }
    }
}
