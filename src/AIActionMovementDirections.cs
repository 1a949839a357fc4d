/*
 * AI action that writes the chosen movement mode into the character's CharacterMovement on every
 * frame while its state is active. When changeVelocity is on, it also sets MovementSpeed to
 * movementSpeed on entering the state and writes back the cached walk speed on leaving it.
 * Initialization finds the Character in this object or a parent, and its movement ability, only
 * once; the other methods rely on those references.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class AIActionMovementDirections : MoreMountains.Tools.AIAction
{
    [Header("Settings")]
    /// <summary>
    /// Selecciona el tipo de movimiento que tendra el personaje
    /// </summary>
    [SerializeField] protected CharacterMovement.Movements characterMovementDirection;
    /// <summary>
    /// Selecciona la velocidad del movimiento del personaje
    /// </summary>
    [SerializeField] protected float movementSpeed;
    [SerializeField] protected bool changeVelocity;


    protected Character _character;
    protected CharacterMovement _characterMovement;
    protected float _initialSpeed;

    public override void Initialization()
    {
        if (!ShouldInitialize) return;

        base.Initialization();

        if (_character == null)
        {
            _character = gameObject.GetComponentInParent<Character>();
            _characterMovement = _character?.FindAbility<CharacterMovement>();
            // This walk speed, read once, is what OnExitState restores, so speed changes made
            // during the state do not outlast it.
            _initialSpeed = _characterMovement.WalkSpeed;
        }
    }

    public override void OnEnterState()
    {
        base.OnEnterState();
        SetWalkSpeed(movementSpeed);
    }

    public override void OnExitState()
    {
        base.OnExitState();
        SetWalkSpeed(_initialSpeed);
    }

    public override void PerformAction()
    {
        SelectMovementDirection();
    }

    protected virtual void SelectMovementDirection()
    {
        _characterMovement.Movement = characterMovementDirection;
    }

    protected virtual void SetWalkSpeed(float speed)
    {
        if (changeVelocity) _characterMovement.MovementSpeed = speed;
    }
}
