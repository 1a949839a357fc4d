// Stand-in for TopDownEngine's TopDownController / TopDownController2D: moves its object by CurrentMovement (plus knockback) each frame, stopped by obstacle colliders.
using System.Linq;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class TopDownController : MonoBehaviour
    {
        public LayerMask ObstaclesLayerMask = LayerManager.ObstaclesLayerMask;
        public float ImpactFalloff = 5f;
        /// <summary>The velocity the character asks for (units per second).</summary>
        public Vector3 CurrentMovement { get; set; }
        /// <summary>The velocity it actually moved at last frame.</summary>
        public Vector3 Speed { get; set; }
        public GameObject DetectedObstacleUp { get; protected set; }
        public GameObject DetectedObstacleRight { get; protected set; }
        public GameObject DetectedObstacleDown { get; protected set; }
        public GameObject DetectedObstacleLeft { get; protected set; }
        protected Vector3 _impact;

        public virtual void SetMovement(Vector3 movement) => CurrentMovement = movement;
        public virtual void AddForce(Vector3 force) => _impact += force;
        public virtual void DetectObstacles(float distance, Vector3 offset) { }
    }

    public class TopDownController2D : TopDownController
    {
        protected Collider2D _collider;

        protected virtual void Awake() => _collider = GetComponent<Collider2D>();

        // after every Update, so this frame's movement counts before the physics step
        protected virtual void LateUpdate()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            var start = transform.position;
            var delta = (CurrentMovement + _impact) * dt;
            _impact = Vector3.Lerp(_impact, Vector3.zero, Mathf.Clamp01(ImpactFalloff * dt));
            if (delta.x != 0 && !Blocked(new Vector2(delta.x, 0))) transform.position += new Vector3(delta.x, 0, 0);
            if (delta.y != 0 && !Blocked(new Vector2(0, delta.y))) transform.position += new Vector3(0, delta.y, 0);
            Speed = (transform.position - start) / dt;
        }

        bool Solid(Collider2D c) => !c.isTrigger && c.gameObject != gameObject && !c.transform.IsChildOf(transform);

        /// <summary>True when the own (non-trigger) collider, moved by delta, would overlap an obstacle.</summary>
        protected virtual bool Blocked(Vector2 delta)
        {
            if (_collider == null || _collider.isTrigger || !_collider.enabled) return false;
            var b = _collider.bounds;
            var size = new Vector2(Mathf.Max(b.size.x - 0.02f, 0.01f), Mathf.Max(b.size.y - 0.02f, 0.01f));
            return Physics2D.OverlapBoxAll((Vector2)b.center + delta, size, 0f, ObstaclesLayerMask).Any(Solid);
        }

        /// <summary>Rays from the centre in the four directions, reaching `distance` past the collider's edge.</summary>
        public override void DetectObstacles(float distance, Vector3 offset)
        {
            Vector2 origin = (_collider != null ? _collider.bounds.center : transform.position) + offset;
            Vector2 half = _collider != null ? (Vector2)_collider.bounds.extents : Vector2.zero;
            DetectedObstacleUp = Cast(origin, Vector2.up, half.y + distance);
            DetectedObstacleRight = Cast(origin, Vector2.right, half.x + distance);
            DetectedObstacleDown = Cast(origin, Vector2.down, half.y + distance);
            DetectedObstacleLeft = Cast(origin, Vector2.left, half.x + distance);
        }

        GameObject Cast(Vector2 origin, Vector2 direction, float length)
        {
            var hit = Physics2D.RaycastAll(origin, direction, length, ObstaclesLayerMask).FirstOrDefault(h => Solid(h.collider));
            return hit.collider != null ? hit.collider.gameObject : null;
        }
    }
}
