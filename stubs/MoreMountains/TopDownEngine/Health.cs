// Stand-in for TopDownEngine's Health (damage, death, revive, healing), HealthChangeEvent, TypedDamage and DamageOnTouch.
using System;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// TypedDamage has no members in this stub, unlike TopDownEngine, where each entry carries a
    /// damage type and its own minimum and maximum damage.
    /// </summary>
    [Serializable] public class TypedDamage { }

    public struct HealthChangeEvent
    {
        public Health AffectedHealth;
        public float NewHealth;
        public HealthChangeEvent(Health affectedHealth, float newHealth) { AffectedHealth = affectedHealth; NewHealth = newHealth; }
        public static void Trigger(Health affectedHealth, float newHealth) => MMEventManager.TriggerEvent(new HealthChangeEvent(affectedHealth, newHealth));
    }

    public class Health : MonoBehaviour
    {
        [MMReadOnly] public float CurrentHealth;
        public float InitialHealth = 10f;
        public float MaximumHealth = 10f;
        public bool Invulnerable = false;
        public bool ImmuneToDamage = false;
        public MMFeedbacks DamageMMFeedbacks;
        /// <summary>A dead object that is not a player character is deactivated after DelayBeforeDestruction.</summary>
        public bool DestroyOnDeath = true;
        public float DelayBeforeDestruction = 0f;
        public UnityEvent OnDead = new UnityEvent();
        public float LastDamage { get; protected set; }

        public delegate void OnHitDelegate();
        public delegate void OnDeathDelegate();
        public delegate void OnReviveDelegate();
        public OnHitDelegate OnHit;
        public OnDeathDelegate OnDeath;
        public OnReviveDelegate OnRevive;

        protected Character _character;
        protected float _invincibleUntil = -1f;

        protected virtual void Awake() => Initialization();
        protected virtual void Start() { }

        protected virtual void Initialization()
        {
            _character = GetComponentInParent<Character>();
            CurrentHealth = InitialHealth;
        }

        bool CanTakeDamage => enabled && !Invulnerable && !ImmuneToDamage && CurrentHealth > 0 && Time.time >= _invincibleUntil;

        /// <summary>
        /// flickerDuration and typedDamages are ignored in this stub. In TopDownEngine the model
        /// flickers for flickerDuration, and typed damages are added to the hit.
        /// </summary>
        public virtual void Damage(float damage, GameObject instigator, float flickerDuration, float invincibilityDuration, Vector3 damageDirection, List<TypedDamage> typedDamages = null)
        {
            if (!CanTakeDamage || damage <= 0) return;
            LastDamage = damage;
            CurrentHealth = Mathf.Max(0f, CurrentHealth - damage);
            // Invincibility here is only a timer checked by CanTakeDamage, and Invulnerable stays
            // as it was. TopDownEngine instead turns Invulnerable on for invincibilityDuration and
            // back off afterwards.
            if (invincibilityDuration > 0) _invincibleUntil = Time.time + invincibilityDuration;
            OnHit?.Invoke();
            if (DamageMMFeedbacks != null) DamageMMFeedbacks.PlayFeedbacks();
            if (CurrentHealth <= 0) Kill();
            else HealthChangeEvent.Trigger(this, CurrentHealth);
        }

        public virtual void Kill()
        {
            CurrentHealth = 0;
            HealthChangeEvent.Trigger(this, CurrentHealth);
            OnDeath?.Invoke();
            OnDead?.Invoke();
            SetCollisions(false);
            bool player = _character != null && _character.CharacterType == Character.CharacterTypes.Player;
            if (_character != null)
            {
                _character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead);
                _character.Reset();
                if (player) TopDownEngineEvent.Trigger(TopDownEngineEventTypes.PlayerDeath, _character);
            }
            if (DestroyOnDeath && !player)
            {
                if (DelayBeforeDestruction > 0 && gameObject.activeInHierarchy) StartCoroutine(DeactivateLater());
                else gameObject.SetActive(false);
            }
        }

        System.Collections.IEnumerator DeactivateLater()
        {
            yield return new WaitForSeconds(DelayBeforeDestruction);
            if (CurrentHealth <= 0) gameObject.SetActive(false);
        }

        public virtual void Revive()
        {
            CurrentHealth = InitialHealth;
            _invincibleUntil = -1f;
            SetCollisions(true);
            if (_character != null) _character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
            HealthChangeEvent.Trigger(this, CurrentHealth);
            OnRevive?.Invoke();
        }

        /// <summary>A dead object's own collider is off (nothing touches or picks through it) until it revives.</summary>
        protected virtual void SetCollisions(bool on)
        {
            var own = GetComponent<Collider2D>();
            if (own != null) own.enabled = on;
        }

        public virtual void ReceiveHealth(float health, GameObject instigator)
        {
            CurrentHealth = Mathf.Min(CurrentHealth + health, MaximumHealth);
            HealthChangeEvent.Trigger(this, CurrentHealth);
        }

        public virtual void ResetHealthToMaxHealth()
        {
            CurrentHealth = MaximumHealth;
            HealthChangeEvent.Trigger(this, CurrentHealth);
        }

        public virtual void DamageDisabled() => Invulnerable = true;
        public virtual void DamageEnabled() => Invulnerable = false;
    }

    /// <summary>Damages the Health on whatever object it touches (trigger enter/stay) on TargetLayerMask, never its own.</summary>
    public class DamageOnTouch : MonoBehaviour
    {
        public LayerMask TargetLayerMask = ~0;
        public float MinDamageCaused = 10f;
        public float MaxDamageCaused = 10f;
        public float InvincibilityDuration = 0.5f;
        [NonSerialized] public GameObject Owner;
        protected Health _health;

        protected virtual void Awake() => _health = GetComponentInParent<Health>();

        protected virtual void OnTriggerEnter2D(Collider2D collider) => Colliding(collider.gameObject);
        protected virtual void OnTriggerStay2D(Collider2D collider) => Colliding(collider.gameObject);

        public virtual void Colliding(GameObject collider)
        {
            if (!isActiveAndEnabled || collider == null || (TargetLayerMask & (1 << collider.layer)) == 0) return;
            if (collider == gameObject || collider.transform.IsChildOf(transform) || (Owner != null && collider.transform.IsChildOf(Owner.transform))) return;
            var health = collider.GetComponent<Health>();
            if (health == null || health == _health) return;
            var direction = (collider.transform.position - transform.position).normalized;
            health.Damage(UnityEngine.Random.Range(MinDamageCaused, MaxDamageCaused), Owner != null ? Owner : gameObject, 0f, InvincibilityDuration, direction);
        }

        /// <summary>Damages this object's own Health, hit by the given controller's owner.</summary>
        public virtual void SelfDamage(float damage, TopDownController instigator)
        {
            if (_health == null) _health = GetComponentInParent<Health>();
            if (_health == null) return;
            var direction = instigator != null ? (transform.position - instigator.transform.position).normalized : Vector3.zero;
            _health.Damage(damage, instigator != null ? instigator.gameObject : null, 0f, InvincibilityDuration, direction);
        }
    }
}
