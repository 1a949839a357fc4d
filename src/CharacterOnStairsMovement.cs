/*
 * Slows the character and turns horizontal input into vertical movement while its position
 * overlaps a collider on the stairs layer. Each authorized, unfrozen frame tests that overlap; the
 * first frame on stairs divides movement speed by the settings speed, every frame on stairs sets
 * vertical movement, and the first frame off restores the speed captured at initialization.
 */
using MoreMountains.Feedbacks;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Add this ability to a character to have it move up on stairs, enables to control movement verticality.
/// </summary>
public class CharacterOnStairsMovement : CharacterAbility
{

    [Tooltip("the layer mask to consider as stairs surface")]
    public LayerMask StairsSurfaceLayerMask = LayerManager.GroundLayerMask;
    [Tooltip("the feedback to play when is on staris")]
    public MMFeedbacks OnStairsFeedbacks;
    [MMReadOnly]
    [Tooltip("whether or not the character is in a sliding surface")]
    public bool OnStairsSurface = false;
    [Tooltip("settings for on stairs behaviour")]
    public StairsSurfaceSettingsSO onStairsSurfaceSettings;


    protected Collider2D _stairsSurfaceTest;
    protected Vector2 _characterDirection;
    protected float _initialSpeed;
    protected float _speedMovement;
    protected bool _isOnStairs;

    [Header("Debug")]
    [SerializeField] protected SpecialSurfaces slideState;

    protected override void Initialization()
    {
        base.Initialization();

        _speedMovement = onStairsSurfaceSettings.speed;
        // Captured once; leaving the stairs writes this value back, replacing any speed set
        // elsewhere in between.
        _initialSpeed = _characterMovement.MovementSpeed;
        UpdateSurfaceState(SpecialSurfaces.OutOfSurface);
        _isOnStairs = false;
    }

    public override void ProcessAbility()
    {
        base.ProcessAbility();

        if (!AbilityAuthorized)
        {
            return;
        }

        if (_character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Frozen)
        {
            return;
        }

        CheckForStairsSurface();

    }

    protected virtual void CheckForStairsSurface()
    {
        _stairsSurfaceTest = Physics2D.OverlapPoint(transform.position, StairsSurfaceLayerMask);
        OnStairsSurface = _stairsSurfaceTest != null;

        if (OnStairsSurface)
        {
            if (!_isOnStairs)
            {
                _isOnStairs = true;
                // Speed is divided, not multiplied: a walk speed of 6 with a settings speed of 2
                // gives 3 on stairs.
                _characterMovement.MovementSpeed = _initialSpeed/_speedMovement;
                UpdateSurfaceState(SpecialSurfaces.MovingOnSurface);
            }

            UpdateVerticalPosition();

        }
        else
        {

            if (_isOnStairs)
            {
                OutOfStairs();
            }

        }


    }

    protected void UpdateSurfaceState(SpecialSurfaces state) => slideState = state;


    protected virtual void UpdateVerticalPosition()
    {

        // Horizontal input drives vertical motion: input x of 1 with a verticalOffset of 0.5 sets
        // vertical movement 0.5, and input x of -1 gives -0.5.
        float verticalMovement = _inputManager.PrimaryMovement.x * onStairsSurfaceSettings.verticalOffset;
        _characterMovement.SetVerticalMovement(verticalMovement);
    }

    protected virtual void OutOfStairs()
    {

        if (_isOnStairs)
        {
            _isOnStairs = false;

            _characterMovement.MovementSpeed = _initialSpeed;
            // The movement ability is re-enabled on leaving the stairs.
            _characterMovement.PermitAbility(true); 
            UpdateSurfaceState(SpecialSurfaces.OutOfSurface);

        }
    }
}
