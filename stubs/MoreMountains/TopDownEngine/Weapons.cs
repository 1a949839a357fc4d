// Stand-in for TopDownEngine's weapons: CharacterHandleWeapon, Weapon, MeleeWeapon, Projectile, and the InventoryWeapon / InventoryEngineHealth items.
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>Holds the current weapon (a copy of the weapon given, under WeaponAttachment); the Shoot button uses it.</summary>
    public class CharacterHandleWeapon : CharacterAbility
    {
        [NonSerialized] public Weapon InitialWeapon;
        public Transform WeaponAttachment;
        public bool AutomaticallyBindAnimator = true;
        public Animator CharacterAnimator { get; set; }
        public Weapon CurrentWeapon { get; protected set; }
        public delegate void OnWeaponChangeDelegate();
        public OnWeaponChangeDelegate OnWeaponChange;

        protected override void Initialization()
        {
            base.Initialization();
            if (CharacterAnimator == null) CharacterAnimator = _animator;
            if (InitialWeapon != null && CurrentWeapon == null) ChangeWeapon(InitialWeapon, InitialWeapon.name);
        }

        protected override void HandleInput()
        {
            var state = _inputManager.ShootButton.State.CurrentState;
            if (state == MMInput.ButtonStates.ButtonDown) ShootStart();
            else if (state == MMInput.ButtonStates.ButtonUp) ShootStop();
        }

        public virtual void ShootStart()
        {
            if (!AbilityAuthorized || CurrentWeapon == null) return;
            PlayAbilityStartFeedbacks();
            CurrentWeapon.WeaponInputStart();
        }

        public virtual void ShootStop()
        {
            if (CurrentWeapon != null) CurrentWeapon.WeaponInputStop();
        }

        public virtual void ChangeWeapon(Weapon newWeapon, string weaponID, bool combo = false)
        {
            if (CurrentWeapon != null)
            {
                ShootStop();
                Destroy(CurrentWeapon.gameObject);
                CurrentWeapon = null;
            }
            if (newWeapon != null)
            {
                var parent = WeaponAttachment != null ? WeaponAttachment : transform;
                var weapon = Instantiate(newWeapon, parent);
                weapon.name = newWeapon.name;
                weapon.transform.localPosition = Vector3.zero;
                if (!weapon.gameObject.activeSelf) weapon.gameObject.SetActive(true);
                weapon.WeaponID = weaponID;
                weapon.SetOwner(_character, this);
                CurrentWeapon = weapon;
            }
            OnWeaponChange?.Invoke();
        }

        protected override void OnDeath()
        {
            base.OnDeath();
            ShootStop();
            if (CurrentWeapon != null) ChangeWeapon(null, "");
        }
    }

    /// <summary>Idle → WeaponUse (WeaponUse() runs, the state lasts UseDuration) → DelayBetweenUses → Idle.</summary>
    public class Weapon : MonoBehaviour
    {
        public enum WeaponStates { WeaponIdle, WeaponStart, WeaponDelayBeforeUse, WeaponUse, WeaponDelayBetweenUses, WeaponStop }
        public float TimeBetweenUses = 0.5f;
        public string WeaponID { get; set; }
        public Character Owner { get; protected set; }
        public CharacterHandleWeapon CharacterHandleWeapon { get; protected set; }
        MMStateMachine<WeaponStates> _weaponState;
        public MMStateMachine<WeaponStates> WeaponState
        {
            get { if (_weaponState == null || _weaponState.Target != gameObject) _weaponState = new MMStateMachine<WeaponStates>(gameObject, false); return _weaponState; }
        }
        protected virtual float UseDuration => 0f;
        float _stateStart; int _stateFrame;

        public virtual void SetOwner(Character newOwner, CharacterHandleWeapon handleWeapon) { Owner = newOwner; CharacterHandleWeapon = handleWeapon; }

        /// <summary>
        /// Goes straight from idle to WeaponUse and fires at once; TopDownEngine's Weapon first
        /// passes through its WeaponStart and WeaponDelayBeforeUse states, which this stub never
        /// enters.
        /// </summary>
        public virtual void WeaponInputStart()
        {
            if (WeaponState.CurrentState != WeaponStates.WeaponIdle) return;
            SetState(WeaponStates.WeaponUse);
            WeaponUse();
        }

        public virtual void WeaponInputStop() { }
        public virtual void WeaponUse() { }

        void SetState(WeaponStates s) { WeaponState.ChangeState(s); _stateStart = Time.time; _stateFrame = Time.frameCount; }

        protected virtual void Update()
        {
            float elapsed = Time.time - _stateStart;
            if (WeaponState.CurrentState == WeaponStates.WeaponUse && Time.frameCount > _stateFrame && elapsed >= UseDuration) SetState(WeaponStates.WeaponDelayBetweenUses);
            else if (WeaponState.CurrentState == WeaponStates.WeaponDelayBetweenUses && elapsed >= TimeBetweenUses) SetState(WeaponStates.WeaponIdle);
        }
    }

    /// <summary>On use, damages each Health in a box in front of its owner (by the owner's facing).</summary>
    public class MeleeWeapon : Weapon
    {
        public float MinDamageCaused = 10f;
        public float MaxDamageCaused = 10f;
        public Vector2 AreaSize = new Vector2(1f, 1f);
        public float AreaOffset = 1f;
        public float ActiveDuration = 0.2f;
        public float InvincibilityDuration = 0.5f;
        public LayerMask TargetLayerMask = ~0;
        protected override float UseDuration => ActiveDuration;

        /// <summary>
        /// Damages once, at the moment of use, with a single overlap box; TopDownEngine's
        /// MeleeWeapon instead turns on a damage area with DamageOnTouch for ActiveDuration, so
        /// here a target that steps into the box later in that window is not hit.
        /// </summary>
        public override void WeaponUse()
        {
            var origin = Owner != null ? Owner.transform : transform;
            var facing = Owner != null ? Owner.FindAbility<CharacterOrientation2D>() : null;
            Vector2 dir = facing == null ? Vector2.right : facing.CurrentFacingDirection switch
            {
                Character.FacingDirections.West => Vector2.left,
                Character.FacingDirections.North => Vector2.up,
                Character.FacingDirections.South => Vector2.down,
                _ => Vector2.right,
            };
            var center = (Vector2)origin.position + dir * AreaOffset;
            var own = Owner != null ? Owner.CharacterHealth : null;
            var hit = new HashSet<Health>();
            foreach (var c in Physics2D.OverlapBoxAll(center, AreaSize, 0f, TargetLayerMask))
            {
                var h = c.GetComponentInParent<Health>();
                if (h == null || h == own || (Owner != null && h.transform.IsChildOf(Owner.transform)) || !hit.Add(h)) continue;
                h.Damage(UnityEngine.Random.Range(MinDamageCaused, MaxDamageCaused), Owner != null ? Owner.gameObject : gameObject, 0f, InvincibilityDuration, dir);
            }
        }
    }

    /// <summary>Moves along Direction at Speed each frame (Movement), damaging through its DamageOnTouch if any.</summary>
    public class Projectile : MonoBehaviour
    {
        public float Speed = 10f;
        public Vector3 Direction = Vector3.left;
        protected Rigidbody2D _rigidBody2D;

        protected virtual void Awake() => Initialization();
        protected virtual void Initialization() => _rigidBody2D = GetComponent<Rigidbody2D>();
        protected virtual void OnEnable() { }
        protected virtual void FixedUpdate() => Movement();
        /// <summary>
        /// Moves the transform directly even when Initialization found a Rigidbody2D;
        /// TopDownEngine's Projectile moves through its rigidbody when it has one.
        /// </summary>
        public virtual void Movement() => transform.position += Direction * (Speed * Time.deltaTime);
    }

    /// <summary>An inventory item that, equipped, becomes the owner's CharacterHandleWeapon weapon.</summary>
    public class InventoryWeapon : InventoryItem
    {
        public Weapon EquippableWeapon;

        CharacterHandleWeapon HandleWeapon(string playerID)
        {
            var owner = TargetInventory(playerID) != null ? TargetInventory(playerID).Owner : null;
            var character = owner != null ? owner.GetComponentInParent<Character>() : null;
            return character != null ? character.FindAbility<CharacterHandleWeapon>() : null;
        }

        public override bool Equip(string playerID)
        {
            var handle = HandleWeapon(playerID);
            if (handle == null) return false;
            handle.ChangeWeapon(EquippableWeapon, ItemID);
            return true;
        }

        public override bool UnEquip(string playerID)
        {
            var handle = HandleWeapon(playerID);
            if (handle == null) return false;
            if (handle.CurrentWeapon != null && handle.CurrentWeapon.WeaponID == ItemID) handle.ChangeWeapon(null, "");
            return true;
        }
    }

    /// <summary>An inventory item that, used, gives its owner HealthBonus.</summary>
    public class InventoryEngineHealth : InventoryItem
    {
        public float HealthBonus;

        public override bool Use(string playerID)
        {
            base.Use(playerID);
            var inventory = TargetInventory(playerID);
            if (inventory == null || inventory.Owner == null) return false;
            var health = inventory.Owner.GetComponent<Health>();
            if (health == null) return false;
            health.ReceiveHealth(HealthBonus, inventory.gameObject);
            return true;
        }
    }
}
