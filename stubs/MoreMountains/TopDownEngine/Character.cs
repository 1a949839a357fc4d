// Stand-in for TopDownEngine's Character, CharacterStates, CharacterAbility and the abilities src uses (movement, orientation, pause, model switch, inventory), plus LayerManager.
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class CharacterStates
    {
        /// <summary>
        /// Only six movement states exist here, while TopDownEngine's MovementStates also has
        /// values such as Falling, Jumping, Crouching and Pushing.
        /// </summary>
        public enum MovementStates { Null, Idle, Walking, Running, Dashing, Attacking }
        public enum CharacterConditions { Normal, ControlledMovement, Frozen, Paused, Dead, Stunned }
    }

    public static class LayerManager
    {
        public static int ObstaclesLayer = LayerMask.NameToLayer("Obstacles");
        public static int GroundLayer = LayerMask.NameToLayer("Ground");
        public static int PlayerLayer = LayerMask.NameToLayer("Player");
        public static int EnemiesLayer = LayerMask.NameToLayer("Enemies");
        public static LayerMask ObstaclesLayerMask = 1 << ObstaclesLayer;
        public static LayerMask GroundLayerMask = 1 << GroundLayer;
        public static LayerMask PlayerLayerMask = 1 << PlayerLayer;
        public static LayerMask EnemiesLayerMask = 1 << EnemiesLayer;
    }

    /// <summary>Runs its abilities every frame: input, process, late process, animator.</summary>
    public class Character : MonoBehaviour
    {
        public enum CharacterTypes { Player, AI }
        public enum FacingDirections { West, East, North, South }

        public CharacterTypes CharacterType = CharacterTypes.AI;
        public string PlayerID = "";
        /// <summary>
        /// Never read in this stub; in TopDownEngine it makes animator updates check that each
        /// parameter exists before setting it.
        /// </summary>
        public bool RunAnimatorSanityChecks = false;
        // properties, so the loader does not fill them with stray objects
        public Animator CharacterAnimator { get; set; }
        public GameObject CharacterModel { get; set; }
        public Health CharacterHealth { get; set; }
        public HashSet<int> _animatorParameters = new HashSet<int>();

        MMStateMachine<CharacterStates.MovementStates> _movementState;
        MMStateMachine<CharacterStates.CharacterConditions> _conditionState;
        InputManager _linkedInputManager;

        // made on first use (also for a copy, whose copied machine points at the original)
        public MMStateMachine<CharacterStates.MovementStates> MovementState
        {
            get { if (_movementState == null || _movementState.Target != gameObject) _movementState = new MMStateMachine<CharacterStates.MovementStates>(gameObject, true); return _movementState; }
        }
        public MMStateMachine<CharacterStates.CharacterConditions> ConditionState
        {
            get { if (_conditionState == null || _conditionState.Target != gameObject) _conditionState = new MMStateMachine<CharacterStates.CharacterConditions>(gameObject, true); return _conditionState; }
        }

        /// <summary>The InputManager with this PlayerID (or the scene's one); none for AI characters.</summary>
        public InputManager LinkedInputManager
        {
            get
            {
                if (CharacterType != CharacterTypes.Player) return null;
                if (_linkedInputManager == null)
                    _linkedInputManager = FindObjectsOfType<InputManager>().FirstOrDefault(i => i.PlayerID == PlayerID) ?? InputManager.Instance;
                return _linkedInputManager;
            }
        }

        /// <summary>
        /// Looked up anew on every access, and only on this object, so abilities added or removed
        /// at runtime show at once; TopDownEngine caches the ability list at initialization and can
        /// also take abilities from extra child nodes.
        /// </summary>
        protected CharacterAbility[] Abilities => GetComponents<CharacterAbility>();

        protected virtual void Awake()
        {
            if (CharacterHealth == null) CharacterHealth = GetComponent<Health>();
            MovementState.ChangeState(CharacterStates.MovementStates.Idle);
            AssignAnimator(true);
        }

        protected virtual void Update()
        {
            var abilities = Abilities.Where(a => a.enabled && a.AbilityInitialized).ToList();
            foreach (var a in abilities) a.EarlyProcessAbility();
            foreach (var a in abilities) a.ProcessAbility();
            foreach (var a in abilities) a.LateProcessAbility();
            if (CharacterAnimator != null) foreach (var a in abilities) a.UpdateAnimator();
        }

        public virtual void AssignAnimator(bool forceAssignation = false)
        {
            if (CharacterAnimator == null) CharacterAnimator = GetComponent<Animator>();
            if (forceAssignation) _animatorParameters = new HashSet<int>();
        }

        public T FindAbility<T>() where T : CharacterAbility => Abilities.OfType<T>().FirstOrDefault();
        public T[] FindAbilities<T>() where T : CharacterAbility => Abilities.OfType<T>().ToArray();
        public CharacterAbility FindAbilityByString(string abilityName) => Abilities.FirstOrDefault(a => a.GetType().Name == abilityName);

        public virtual void Freeze()
        {
            if (ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead) return;
            ConditionState.ChangeState(CharacterStates.CharacterConditions.Frozen);
            var controller = GetComponent<TopDownController>();
            if (controller != null) controller.SetMovement(Vector3.zero);
        }

        public virtual void UnFreeze()
        {
            if (ConditionState.CurrentState == CharacterStates.CharacterConditions.Frozen)
                ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        }

        public virtual void Reset()
        {
            MovementState.ChangeState(CharacterStates.MovementStates.Idle);
            foreach (var a in Abilities) a.ResetAbility();
        }

        /// <summary>Brings the character back at a position: active, alive, normal.</summary>
        public virtual void RespawnAt(Vector3 position, FacingDirections facingDirection)
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            var controller = GetComponent<TopDownController>();
            if (controller != null) controller.SetMovement(Vector3.zero);
            ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
            if (CharacterHealth != null) CharacterHealth.Revive();
            var orientation = FindAbility<CharacterOrientation2D>();
            if (orientation != null) orientation.CurrentFacingDirection = facingDirection;
            Reset();
        }
    }

    /// <summary>Base of the character's abilities: the character calls HandleInput, ProcessAbility… each frame once Initialization ran.</summary>
    public class CharacterAbility : MonoBehaviour
    {
        public bool AbilityPermitted = true;
        [NonSerialized] public MMFeedbacks AbilityStartFeedbacks;
        [NonSerialized] public MMFeedbacks AbilityStopFeedbacks;
        public bool AbilityInitialized { get; protected set; }

        protected Character _character;
        protected TopDownController _controller;
        protected TopDownController2D _controller2D;
        protected CharacterMovement _characterMovement;
        protected Health _health;
        protected Animator _animator;
        protected InputManager _inputManager => _character != null ? _character.LinkedInputManager : null;
        protected MMStateMachine<CharacterStates.MovementStates> _movement => _character != null ? _character.MovementState : null;
        protected MMStateMachine<CharacterStates.CharacterConditions> _condition => _character != null ? _character.ConditionState : null;

        /// <summary>Permitted, and the character in its normal condition.</summary>
        public virtual bool AbilityAuthorized => AbilityPermitted && _character != null
            && _character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Normal;

        protected virtual void Awake() { _character = GetComponentInParent<Character>(); }
        protected virtual void Start() { Initialization(); }

        protected virtual void Initialization()
        {
            if (_character == null) _character = GetComponentInParent<Character>();
            _controller = GetComponentInParent<TopDownController>();
            _controller2D = _controller as TopDownController2D;
            _characterMovement = _character != null ? _character.FindAbility<CharacterMovement>() : null;
            if (_health == null) _health = FindHealth();
            BindAnimator();
            AbilityInitialized = true;
        }

        public virtual void ForceInitialization() => Initialization();

        Health FindHealth() => _character != null && _character.CharacterHealth != null ? _character.CharacterHealth : GetComponentInParent<Health>();

        /// <summary>Takes the character's current animator and registers this ability's parameters (also the "BindAnimator" message).</summary>
        public virtual void BindAnimator()
        {
            _animator = _character != null ? _character.CharacterAnimator : null;
            if (_animator != null) InitializeAnimatorParameters();
        }

        protected virtual void OnEnable()
        {
            _health = FindHealth();
            if (_health != null) { _health.OnDeath += OnDeath; _health.OnRevive += OnRespawn; }
        }

        protected virtual void OnDisable()
        {
            if (_health != null) { _health.OnDeath -= OnDeath; _health.OnRevive -= OnRespawn; }
        }

        public virtual void EarlyProcessAbility() { if (_inputManager != null) HandleInput(); }
        protected virtual void HandleInput() { }
        public virtual void ProcessAbility() { }
        public virtual void LateProcessAbility() { }
        public virtual void UpdateAnimator() { }
        protected virtual void InitializeAnimatorParameters() { }

        protected virtual void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType, out int parameter)
        {
            parameter = Animator.StringToHash(parameterName);
            // The type argument is ignored and the hash is added whenever an animator exists,
            // whereas TopDownEngine adds it to the character's list only when the animator really
            // has a parameter of that name and type.
            if (_animator != null && _character != null) _character._animatorParameters.Add(parameter);
        }

        public virtual void PermitAbility(bool abilityPermitted) => AbilityPermitted = abilityPermitted;
        public virtual void ResetAbility() { }
        protected virtual void OnDeath() { StopStartFeedbacks(); }
        protected virtual void OnRespawn() { }

        public virtual void PlayAbilityStartFeedbacks() { if (AbilityStartFeedbacks != null) AbilityStartFeedbacks.PlayFeedbacks(); }
        public virtual void StopStartFeedbacks() { if (AbilityStartFeedbacks != null) AbilityStartFeedbacks.StopFeedbacks(); }
        // abilities have no sound of their own here
        public virtual void StopAbilityUsedSfx() { }
    }

    /// <summary>Moves the TopDownController: input (or Set*Movement for AI) times MovementSpeed.</summary>
    public class CharacterMovement : CharacterAbility
    {
        public enum Movements { Free, Strict2DirectionsHorizontal, Strict2DirectionsVertical, Strict4Directions, Strict8Directions, None }
        public Movements Movement = Movements.Free;
        public float WalkSpeed = 6f;
        public bool ScriptDrivenInput = false;
        float? _movementSpeed;
        public float MovementSpeed { get => _movementSpeed ?? WalkSpeed; set => _movementSpeed = value; }
        public Animator Animator => _animator;
        public MMStateMachine<CharacterStates.MovementStates> MovementState => _movement;
        public event Action OnAnimatorUpdated;

        protected float _horizontalMovement, _verticalMovement;
        protected bool _pauseAbility;
        int _walkingParameter, _idleParameter;

        protected override void HandleInput()
        {
            if (ScriptDrivenInput) return;
            var input = _inputManager.PrimaryMovement;
            _horizontalMovement = input.x;
            _verticalMovement = input.y;
        }

        public virtual void SetMovement(Vector2 value) { _horizontalMovement = value.x; _verticalMovement = value.y; }
        public virtual void SetHorizontalMovement(float value) => _horizontalMovement = value;
        public virtual void SetVerticalMovement(float value) => _verticalMovement = value;
        public virtual void SetPauseAbility(bool pause) => _pauseAbility = pause;

        // applied after every ability's ProcessAbility, so abilities that Set*Movement this frame count
        public override void LateProcessAbility()
        {
            if (_controller == null) return;
            if (_condition.CurrentState != CharacterStates.CharacterConditions.Normal || _pauseAbility)
            {
                _controller.SetMovement(Vector3.zero);
                if (_movement.CurrentState == CharacterStates.MovementStates.Walking) _movement.ChangeState(CharacterStates.MovementStates.Idle);
                return;
            }
            if (!AbilityPermitted) return;
            var m = new Vector2(_horizontalMovement, _verticalMovement);
            switch (Movement)
            {
                case Movements.Strict2DirectionsHorizontal: m.y = 0; break;
                case Movements.Strict2DirectionsVertical: m.x = 0; break;
                case Movements.Strict4Directions: if (Mathf.Abs(m.x) >= Mathf.Abs(m.y)) m.y = 0; else m.x = 0; break;
                case Movements.Strict8Directions: m = new Vector2(Mathf.Sign(m.x) * (Mathf.Abs(m.x) > 0.1f ? 1 : 0), Mathf.Sign(m.y) * (Mathf.Abs(m.y) > 0.1f ? 1 : 0)); break;
                case Movements.None: m = Vector2.zero; break;
            }
            if (m.magnitude > 1f) m = m.normalized;
            // The speed applies in full at once, with no acceleration or deceleration ramp as in
            // TopDownEngine's CharacterMovement; for example input (0.3, 0.4) with WalkSpeed 6
            // moves at (1.8, 2.4) on the first frame.
            _controller.SetMovement(m * MovementSpeed);
            bool moving = m.sqrMagnitude > 0.0001f;
            if (moving && _movement.CurrentState == CharacterStates.MovementStates.Idle) _movement.ChangeState(CharacterStates.MovementStates.Walking);
            if (!moving && _movement.CurrentState == CharacterStates.MovementStates.Walking) _movement.ChangeState(CharacterStates.MovementStates.Idle);
        }

        public virtual void RegisterIndividualParameter(string parameterName, AnimatorControllerParameterType parameterType, ref int parameter)
        {
            RegisterAnimatorParameter(parameterName, parameterType, out parameter);
        }

        protected override void InitializeAnimatorParameters()
        {
            // Only Walking and Idle are registered here; TopDownEngine's CharacterMovement also
            // feeds the animator values such as Speed.
            RegisterAnimatorParameter("Walking", AnimatorControllerParameterType.Bool, out _walkingParameter);
            RegisterAnimatorParameter("Idle", AnimatorControllerParameterType.Bool, out _idleParameter);
        }

        public override void UpdateAnimator()
        {
            if (_animator != null)
            {
                _animator.SetBool(_walkingParameter, _movement.CurrentState == CharacterStates.MovementStates.Walking);
                _animator.SetBool(_idleParameter, _movement.CurrentState == CharacterStates.MovementStates.Idle);
            }
            OnAnimatorUpdated?.Invoke();
        }
    }

    /// <summary>Faces the way the controller moves (the dominant axis).</summary>
    public class CharacterOrientation2D : CharacterAbility
    {
        public Character.FacingDirections InitialFacingDirection = Character.FacingDirections.East;
        public Character.FacingDirections CurrentFacingDirection { get; set; }
        protected CharacterHandleWeapon _characterHandleWeapon;

        protected override void Awake() { base.Awake(); CurrentFacingDirection = InitialFacingDirection; }

        protected override void Initialization()
        {
            base.Initialization();
            _characterHandleWeapon = _character != null ? _character.FindAbility<CharacterHandleWeapon>() : null;
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            if (_controller == null) return;
            var m = _controller.CurrentMovement;
            if (m.sqrMagnitude < 0.0001f) return;
            // Only the facing value changes: this stub never flips or rotates the model, which
            // TopDownEngine's CharacterOrientation2D does to match the facing, and the weapon
            // ability it looks up is not used to aim the facing.
            CurrentFacingDirection = Mathf.Abs(m.x) >= Mathf.Abs(m.y)
                ? (m.x > 0 ? Character.FacingDirections.East : Character.FacingDirections.West)
                : (m.y > 0 ? Character.FacingDirections.North : Character.FacingDirections.South);
        }
    }

    /// <summary>The Pause button asks the GameManager to toggle pause (unless canPause is off).</summary>
    public class CharacterPause : CharacterAbility
    {
        public bool canPause = true;

        protected override void HandleInput()
        {
            if (canPause && AbilityPermitted && _inputManager.PauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
                TopDownEngineEvent.Trigger(TopDownEngineEventTypes.TogglePause, null);
        }

        public virtual void PauseCharacter()
        {
            if (!enabled || _condition == null) return;
            if (_condition.CurrentState != CharacterStates.CharacterConditions.Paused) _condition.ChangeState(CharacterStates.CharacterConditions.Paused);
        }

        public virtual void UnPauseCharacter()
        {
            if (_condition != null && _condition.CurrentState == CharacterStates.CharacterConditions.Paused) _condition.RestorePreviousState();
        }
    }

    /// <summary>Shows one of several model objects; the SwitchCharacter button moves to the next (or a random) one.</summary>
    public class CharacterSwitchModel : CharacterAbility
    {
        public enum NextModelChoices { NextInLine, Random }
        public GameObject[] CharacterModels = new GameObject[0];
        public NextModelChoices NextCharacterChoice = NextModelChoices.NextInLine;
        public bool AutoBindAnimator = true;
        protected ParticleSystem _instantiatedVFX;
        public int CurrentIndex { get; set; }
        protected const string _bindAnimatorMessage = "BindAnimator";

        protected override void HandleInput()
        {
            if (_inputManager.SwitchCharacterButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) SwitchModel();
        }

        protected virtual void SwitchModel()
        {
            if (CharacterModels.Length <= 1) return;
            CharacterModels[CurrentIndex].SetActive(false);
            CurrentIndex = NextCharacterChoice == NextModelChoices.Random ? UnityEngine.Random.Range(0, CharacterModels.Length) : (CurrentIndex + 1) % CharacterModels.Length;
            CharacterModels[CurrentIndex].SetActive(true);
            _character.CharacterModel = CharacterModels[CurrentIndex];
            if (AutoBindAnimator)
            {
                _character.CharacterAnimator = CharacterModels[CurrentIndex].GetComponent<Animator>();
                _character.AssignAnimator(true);
                SendMessage(_bindAnimatorMessage, SendMessageOptions.DontRequireReceiver);
            }
            PlayAbilityStartFeedbacks();
        }
    }

    /// <summary>Finds the character's main and weapon inventories (by name and PlayerID) and makes the character their owner;
    /// equips the weapon inventory's item again when that inventory is loaded.</summary>
    public class CharacterInventory : CharacterAbility, MMEventListener<MMInventoryEvent>
    {
        public string MainInventoryName = "MainInventory";
        public string WeaponInventoryName = "WeaponInventory";
        public string PlayerID => _character != null ? _character.PlayerID : "Player1";
        public Inventory MainInventory { get; protected set; }
        public Inventory WeaponInventory { get; protected set; }

        protected override void Initialization()
        {
            base.Initialization();
            Setup();
        }

        protected virtual void Setup()
        {
            MainInventory = Inventory.FindInventory(MainInventoryName, PlayerID);
            WeaponInventory = Inventory.FindInventory(WeaponInventoryName, PlayerID);
            if (MainInventory != null) MainInventory.SetOwner(_character != null ? _character.gameObject : gameObject);
            if (WeaponInventory != null) WeaponInventory.SetOwner(_character != null ? _character.gameObject : gameObject);
        }

        protected override void OnEnable() { base.OnEnable(); this.MMEventStartListening<MMInventoryEvent>(); }
        protected override void OnDisable() { base.OnDisable(); this.MMEventStopListening<MMInventoryEvent>(); }

        public virtual void OnMMEvent(MMInventoryEvent inventoryEvent)
        {
            if (inventoryEvent.InventoryEventType != MMInventoryEventType.InventoryLoaded || inventoryEvent.PlayerID != PlayerID
                || inventoryEvent.TargetInventoryName != WeaponInventoryName) return;
            Setup(); // the inventories may load before this ability starts
            if (WeaponInventory != null && WeaponInventory.Content.Length > 0 && !InventoryItem.IsNull(WeaponInventory.Content[0]))
                WeaponInventory.Content[0].Equip(PlayerID);
        }

        protected override void OnDeath()
        {
            base.OnDeath();
            // the equipped weapon is unequipped on death
            if (WeaponInventory != null && WeaponInventory.Content.Length > 0 && WeaponInventory.Content[0] != null)
                MMInventoryEvent.Trigger(MMInventoryEventType.UnEquipRequest, null, WeaponInventoryName, WeaponInventory.Content[0], 0, 0, PlayerID);
        }
    }
}
