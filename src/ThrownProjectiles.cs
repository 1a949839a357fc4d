/*
 * A projectile that is set moving once by velocity instead of each frame. It optionally stops
 * after timeThrowing seconds. Pooled reuse works because OnEnable clears the applied flag.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class ThrownProjectiles: Projectile
{
    [Header("Settings")]
    [SerializeField] protected float timeThrowing;

    protected Vector2 _throwingForce;
    protected bool _forceApplied;
    
    protected override void Initialization()
    {
        base.Initialization();
        _rigidBody2D = GetComponent<Rigidbody2D>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _forceApplied = false;
    }

    public override void Movement()
    {
        // Waits for a nonzero Direction, then sets velocity once. For example, direction (1,0)
        // with Speed 8 gives (8,0).
        if (!_forceApplied && Direction != Vector3.zero)
        {
            _throwingForce = Direction * Speed;
            _rigidBody2D.velocity = _throwingForce;

            _forceApplied = true;

            if (timeThrowing > 0)
            {
                // Throwing runs by name after the delay. A timeThrowing of 0 or less means the
                // projectile keeps its velocity.
                Invoke("Throwing", timeThrowing);
            }
        }
    }

    protected virtual void Throwing()
    {
        _rigidBody2D.velocity = Vector3.zero;
    }
   
}
