/*
 * Drives a simple chasing enemy from a per-frame coroutine instead of Update. After the first
 * frame it finds the object tagged Player. Each frame it then measures its own velocity and runs
 * the step for its state: Idle waits for the player within detectionRadius, Moving steers toward
 * the player axis by axis, Attacking hits Health components in a circle above the enemy, and
 * Damaged waits out invencibleTime. GetDamaged, called from outside, applies health damage and
 * knockback and forces the Damaged state. On death the loop ends, and two seconds later the enemy
 * drops loot, pays money and destroys itself.
 */
using MoreMountains.TopDownEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GallaTix.GarsaTo.Handlers;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;

namespace GallaTix.GarsaTo.Gameplay
{
    public class IA_BasicEnemy : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField] private Health _health;
        [SerializeField] private Character _character;
        [SerializeField] private CharacterMovement _characterMovement;
        [SerializeField] private TopDownController _topDownController;
        [SerializeField] private PickableItem itemToPick;
        [SerializeField] private DamageOnTouch _damageOnTouch;
        [SerializeField] private Rigidbody2D _rigidbody;
        [SerializeField] private int givenMoneyAmount;

        [Header("Parameters")]
        [SerializeField] [Range(0, 20f)] private float detectionRadius = 3f;
        /// <summary>
        /// Time spent in the Damaged state before returning to Idle, accumulated by GettingDamaged.
        /// </summary>
        [SerializeField] [Range(0.1f, 2f)] private float invencibleTime = 1f;
        /// <summary>
        /// Per-axis gap below which movement on that axis stops; when both gaps are under it, an
        /// attack starts.
        /// </summary>
        [SerializeField] [Range(0f, 2f)] private float minimumDistance = 0.5f;
        [SerializeField] [Range(0.1f, 3)] private float attackRadius = 1f;
        /// <summary>
        /// Only its magnitude survives a hit, because GetDamaged turns it toward the direction
        /// built from the attacker's speed.
        /// </summary>
        [SerializeField] private Vector3 _knockBackForce;
        private float damagedTime = 0f;
        protected const string attackParameterName = "Attacking";
        private int fightParameter;

        private Transform Target;
        /// <summary>
        /// Computed as last position minus current position per second, so it points opposite to
        /// the enemy's motion: a move from x 1 to x 1.1 in 0.1 seconds gives x -1.
        /// </summary>
        private Vector3 _velocity;
        private Vector3 _lastPosition;
        private Vector3 _lastDamagePosition;

        [MMReadOnly] [SerializeField] private EnemyState state;

        public event Action<IA_BasicEnemy> OnEnemyDestroyed;

        private bool isAlive;

        /// <summary>
        /// True from a landed hit until ResetAttack runs 0.5 seconds later; while it is set,
        /// AttackAction checks no colliders.
        /// </summary>
        private bool impactPlayer;

        /// <summary>
        /// While true, the loop keeps the enemy still and its state does not change.
        /// </summary>
        [MMReadOnly] [SerializeField] private bool isStanding;

        IEnumerator Start()
        {
            state = EnemyState.Idle;
            isAlive = true;
            impactPlayer = false;
            _health.OnDead.AddListener(TriggerDead);
            _characterMovement.OnAnimatorUpdated += _characterMovement_OnAnimatorUpdated;
            _characterMovement.RegisterIndividualParameter(attackParameterName, AnimatorControllerParameterType.Bool, ref fightParameter);
            // Target is looked up only after the first frame ends, and the loop starts only once
            // Target is set.
            yield return new WaitForEndOfFrame();
            Target = GameObject.FindGameObjectWithTag("Player").transform;
            StartCoroutine(SimulateUpdate());
        }

        public void SetStanding(bool isStanding)
        {
            this.isStanding = isStanding;
        }

        private void TriggerDead() 
        {
            isAlive = false;
            Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
            foreach (Collider2D collider in colliders) collider.enabled = false;
            // Setting isAlive to false stops SimulateUpdate at its next check.
            // GetComponentsInChildren includes this object, so the enemy's own colliders and its
            // children's colliders are all disabled during the two-second delay.
            LeanTween.delayedCall(gameObject, 2f, Die);
        }

        private void Die()
        {
            // Loot spawns only if a PickableItem prefab is set; the money is paid either way.
            if(itemToPick != null) Instantiate(itemToPick, transform.position, itemToPick.transform.rotation);
            MoneyHandler.AddMoneyToPlayer(givenMoneyAmount, ItemSourceType.Enemy);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Unity calls this on any destruction, so listeners also hear when the enemy goes away
            // with its scene, not only after Die.
            OnEnemyDestroyed?.Invoke(this);    
        }

        private void _characterMovement_OnAnimatorUpdated()
        {
            // Each time the movement ability updates the animator, this copies the Attacking
            // movement state into the registered bool parameter.
            MMAnimatorExtensions.UpdateAnimatorBool(_characterMovement.Animator, fightParameter, _characterMovement.MovementState.CurrentState == CharacterStates.MovementStates.Attacking, _character._animatorParameters, _character.RunAnimatorSanityChecks);
        }

        private IEnumerator SimulateUpdate()
        {
            while (isAlive)
            {
                ComputeVelocity();
                if (!isStanding)
                {
                    if (state == EnemyState.Idle) WaitingForAnEnemy();
                    else if (state == EnemyState.Moving) MoveAgainsTarget();
                    else if (state == EnemyState.Attacking) AttackAction();
                    else if (state == EnemyState.Damaged) GettingDamaged();
                }
                else Still();
                yield return null;
            }
        }

        private void WaitingForAnEnemy()
        {
            // Uses straight-line distance; the enemy starts moving on the first frame the player
            // comes within detectionRadius.
            if (Vector3.Distance(transform.position, Target.position) < detectionRadius) state = EnemyState.Moving;
        }

        private void MoveAgainsTarget()
        {
            // Each axis first gets full input toward the target, then is zeroed if that axis gap
            // is under minimumDistance. With minimumDistance 0.5, the enemy at (0,0) and the
            // player at (0.3,2), horizontal input becomes 0 and vertical input stays 1.
            if (transform.position.x < Target.position.x) _characterMovement.SetHorizontalMovement(1f);
            else _characterMovement.SetHorizontalMovement(-1f);
            if (transform.position.y < Target.position.y) _characterMovement.SetVerticalMovement(1);
            else _characterMovement.SetVerticalMovement(-1);
            if (Mathf.Abs(transform.position.x - Target.position.x) < minimumDistance)
                _characterMovement.SetHorizontalMovement(0f);
            if (Mathf.Abs(transform.position.y - Target.position.y) < minimumDistance)
                _characterMovement.SetVerticalMovement(0);

            float distance = Vector3.Distance(transform.position, Target.position);
            // Attacking starts once both gaps are under minimumDistance, where the movement stops.
            if (Mathf.Abs(transform.position.x - Target.position.x) < minimumDistance
                && Mathf.Abs(transform.position.y - Target.position.y) < minimumDistance)
            {
                Still();
                state = EnemyState.Attacking;
            }
            else if (distance > detectionRadius)
            {
                Still();
                state = EnemyState.Idle;
            }
        }

        private void Still()
        {
            _characterMovement.SetHorizontalMovement(0f);
            _characterMovement.SetVerticalMovement(0);
        }

        private void AttackAction()
        {
            _characterMovement.MovementState.ChangeState(CharacterStates.MovementStates.Attacking);
            if (impactPlayer) return;
            // The circle is centred one unit above the enemy, matching the red gizmo. Every
            // collider carrying Health is hit, and each hit schedules its own ResetAttack.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position + Vector3.up, attackRadius);
            foreach (Collider2D collider in colliders)
            {
                if (collider.TryGetComponent(out Health health))
                {
                    _damageOnTouch.Colliding(collider.gameObject);
                    impactPlayer = true;
                    LeanTween.delayedCall(gameObject, 0.5f, ResetAttack);
                }
            }
            // An attack that finds no Health returns to Idle at once, so the chase resumes on the
            // next frame.
            if (!impactPlayer) state = EnemyState.Idle;
        }

        private void ResetAttack()
        {
            impactPlayer = false;
            state = EnemyState.Idle;
        }

        public void GetDamaged(float damage, TopDownController _colliderTopDownController)
        {
            // Health damage is applied even when no knockback follows; the state changes to
            // Damaged only when both controllers exist.
            Vector3 damageDir = Vector3.up;
            _health.Damage(damage, gameObject, 0, 1.0f, damageDir);
            if (_topDownController != null && _colliderTopDownController != null)
            {
                // RotateTowards with 10 radians, more than any angle between two vectors, and zero
                // magnitude change gives the knockback magnitude in this direction: a force of
                // (3,0,0) aimed toward (0,-2,0) becomes (0,-3,0).
                Vector3 enemyPlayerForceDir = (_colliderTopDownController.Speed + _velocity);
                Vector3 finalKnockBackForce = Vector3.RotateTowards(_knockBackForce, enemyPlayerForceDir.normalized, 10f, 0.0f);
                Still();
                _topDownController.AddForce(finalKnockBackForce);
                // Resetting the timer makes each new hit restart the full invencibleTime wait.
                damagedTime = 0f;
                state = EnemyState.Damaged;
            }
        }

        private void ComputeVelocity()
        {
            // A frame with zero deltaTime is skipped, which avoids dividing by zero and keeps the
            // previous velocity.
            if (Time.deltaTime != 0f)
            {
                _velocity = (_lastPosition - transform.position) / Time.deltaTime;
                if ((Vector3.Distance(_lastDamagePosition, transform.position)) > 0.5f)
                {
                    _lastDamagePosition = transform.position;
                }
                _lastPosition = transform.position;
            }
        }

        private void GettingDamaged()
        {
            damagedTime += Time.deltaTime;
            // With invencibleTime 1, the state returns to Idle on the first frame where the
            // accumulated time passes one second.
            if (damagedTime > invencibleTime)
                state = EnemyState.Idle;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, detectionRadius);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position + Vector3.up, attackRadius);
        }
    }
}
