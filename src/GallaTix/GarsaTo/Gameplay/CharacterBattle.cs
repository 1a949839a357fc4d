/*
 * Adds melee damage and interaction handling to a TopDownEngine character. Each frame
 * ProcessAbility switches a child damage sensor on only while the character's current weapon is in
 * use. That sensor's trigger events go to TryDamageEnemy, which hurts whichever enemy component
 * the touched object carries. A second sensor remembers a nearby ItemPicker, and pressing Interact
 * either hands that picker the character's own collider or calls Interact on every unused
 * IInteractor within _radiusDetection. Fade-in and fade-out events turn the input manager's
 * detection off and back on.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections.Generic;
using UnityEngine;

namespace GallaTix.GarsaTo.Gameplay
{
    public class CharacterBattle : CharacterAbility, MMEventListener<MMFadeInEvent>, MMEventListener<MMFadeOutEvent>
    {
        [Header("Audio Effects")]
        [SerializeField] private AudioSource audioSource = null;
        [SerializeField] private AudioClip audioClip = null;

        [Header("Settings")]
        [SerializeField] private AnimationParameterSO _fightParameterName = null;
        /// <summary>
        /// Damage applied per hit; it stays 0 until ChangeDamageDoneByWeapon sets it, so hits
        /// before then deal zero points.
        /// </summary>
        public float DamageLevel { get; private set; }
        /// <summary>
        /// Radius of the circle searched for IInteractor components when Interact is pressed while
        /// no ItemPicker is stored.
        /// </summary>
        [SerializeField] private float _radiusDetection = 0f;

        [Header("Colliders")]
        [SerializeField] private PhysicsEventSensor2D damageCollider = null;
        [SerializeField] private PhysicsEventSensor2D objectInteractableCollider = null;
        /// <summary>
        /// The character's own collider, passed to pickers so they react as if the character had
        /// walked into them.
        /// </summary>
        private Collider2D _collider = null;

        protected int _fightAnimationParameter;
        private float attackingTime = 0f;

        /// <summary>
        /// Set while the interaction sensor overlaps an object that carries an ItemPicker;
        /// HandleInput gives it priority over the area search.
        /// </summary>
        private ItemPicker _itemPicker;

        public override void ForceInitialization()
        {
            base.ForceInitialization();
        }

        protected override void Awake()
        {
            base.Awake();
            // The damage sensor starts inactive; ProcessAbility turns it on while the equipped weapon is in use.
            damageCollider.gameObject.SetActive(false);
            damageCollider.OnTrigger += TryDamageEnemy;
            objectInteractableCollider.OnTrigger += InteractableObjectDetection;
            _collider = GetComponent<Collider2D>(); 
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Listening starts on each enable, as it stops in OnDisable.
            this.MMEventStartListening<MMFadeInEvent>();
            this.MMEventStartListening<MMFadeOutEvent>();
        }

        /// <summary>
        /// Entering any object also deactivates the damage sensor, which ProcessAbility sets again
        /// when it next runs. Any exit event drops the stored picker, whichever object caused it.
        /// </summary>
        private void InteractableObjectDetection(bool isInside, GameObject interactable)
        {
            if (isInside)
            {
                damageCollider.gameObject.SetActive(false);
                if (interactable.TryGetComponent(out ItemPicker item)) 
                {
                    _itemPicker = item;
                }
            }
            else if (_itemPicker != null) 
            { 
                _itemPicker = null; 
            }
        }

        /// <summary>
        /// Exit events are ignored. An object with DamageOnTouch takes SelfDamage, and
        /// IA_BasicEnemy is tried only when that component is absent, so an object with both is
        /// hurt once, through DamageOnTouch.
        /// </summary>
        private void TryDamageEnemy(bool isInside, GameObject enemy)
        {
            if(isInside)
            {
                if(enemy.TryGetComponent(out DamageOnTouch enemyDamageOnTouch))
                {
                    enemyDamageOnTouch.SelfDamage(DamageLevel, _controller2D);  
                    Debug.Log($"Enemy '{enemy.name}' is damaged in {DamageLevel} points");
                }
                else if (enemy.TryGetComponent(out IA_BasicEnemy enemyIA))
                {
                    enemyIA.GetDamaged(DamageLevel, _controller2D);
                    Debug.Log($"Enemy '{enemy.name}' is damaged in {DamageLevel} points");
                }
            }
        }

        protected override void InitializeAnimatorParameters()
        {
            base.InitializeAnimatorParameters();
        }

        protected override void HandleInput()
        {
            base.HandleInput();
            // Interact input is read only after the base handling and only while the ability is
            // authorized.
            if (!AbilityAuthorized) return;
            if (_inputManager.InteractButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) 
            { 
                if(_itemPicker != null) 
                {
                    // Calling the picker's trigger handler directly with this collider makes it
                    // run its pick-up as if the character had entered it; the return keeps the
                    // area search from also firing on the same press.
                    _itemPicker.OnTriggerEnter2D(_collider);
                    if (_itemPicker.TryGetComponent(out PickableItem item)) item.OnTriggerEnter2D(_collider);
                    return;
                }
                else 
                {
                    // With no picker stored, every collider within _radiusDetection is checked,
                    // and each IInteractor whose IsUsed is false gets Interact, so several nearby
                    // objects can fire on one press.
                    Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, _radiusDetection);
                    List<Collider2D> collidersDetected = new List<Collider2D>(colliders);

                    foreach (Collider2D collide in collidersDetected)
                    {
                        collide.TryGetComponent(out DialogueZone dialogZone);
                        IInteractor interaction;
                        if (collide.TryGetComponent(out interaction) && !interaction.IsUsed)
                        {
                            interaction.Interact();
                        }
                    }
                }
            }
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            // An enemy entering the sensor during a use of the weapon takes DamageLevel once for that use.
            Weapon weapon = _character.FindAbility<CharacterHandleWeapon>()?.CurrentWeapon;
            // When the character has no CharacterHandleWeapon or no current weapon, the null check
            // keeps the sensor off.
            damageCollider.SetEnabled(weapon != null && weapon.WeaponState.CurrentState == Weapon.WeaponStates.WeaponUse);
        }

        public override void UpdateAnimator()
        {
            base.UpdateAnimator();
        }

        private int GetAnimationIndex(string animationName)
        {
            for (int i = 0; i < _animator.runtimeAnimatorController.animationClips.Length; i++)
            {
                if (_animator.runtimeAnimatorController.animationClips[i].name == animationName) return i;
            }
            return -1;
        }

        /// <summary>
        /// Replaces the per-hit damage that TryDamageEnemy uses for all later hits.
        /// </summary>
        public void ChangeDamageDoneByWeapon(float newDamage)
        {
            DamageLevel = newDamage;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.MMEventStopListening<MMFadeInEvent>();
            this.MMEventStopListening<MMFadeOutEvent>();
        }

        /// <summary>
        /// A fade-in blocks all input detection until the matching fade-out event turns it back on.
        /// </summary>
        public void OnMMEvent(MMFadeInEvent eventType)
        {
            _inputManager.InputDetectionActive = false;
        }

        public void OnMMEvent(MMFadeOutEvent eventType)
        {
            _inputManager.InputDetectionActive = true;
        }
    }
}
