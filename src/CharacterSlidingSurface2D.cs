/*
 * Makes the character slide across surfaces on a given layer, taking control of movement until it
 * leaves them. Each authorized, unfrozen frame tests the character's position against that layer.
 * Entering a collider that carries a SlidingSurface disables the movement ability and input
 * detection and picks a direction from the settings, or from input when the surface has none.
 * While sliding, the controller is driven directly along that direction until a wall ahead stops
 * it, after which new input starts the next slide. Leaving the surface restores movement, input
 * and speed after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CharacterSlidingSurface2D : CharacterAbility
{

    [Tooltip("the layer mask to consider as sliding surface")]
    public LayerMask SlidingSurfaceLayerMask = LayerManager.GroundLayerMask;
    [Tooltip("the feedback to play when sliding")]
    public MMFeedbacks SlidingFeedback;
    [MMReadOnly]
    [Tooltip("whether or not the character is in a sliding surface")]
    public bool InSlidingSurface = false;
    [Tooltip("settings for sliding behaviour")]
    public SlidingSurfaceSettingsSO slidingSurfaceSettings;

	protected Collider2D _slidingSurfaceTest;
	protected CharacterMovement.Movements _initialMovementDirections;
	protected Vector3 _initialSpeed;
	/// <summary>
	/// Bool parameter registered below and set from _isSliding on every animator update.
	/// </summary>
	protected const string _slidingAnimationParameterName = "Sliding";
	protected float _speedMovement;
	protected int _slidingAnimationParameter;

    [Header("Debug")]
	[MMReadOnly]
    [SerializeField] protected Vector2 _characterDirection;
    [MMReadOnly]
    [SerializeField] protected Vector2 _characterInput;
    [MMReadOnly]
    [SerializeField] protected SpecialSurfaces slideState;
    [MMReadOnly]
    [SerializeField] protected string surfaceType;
    [MMReadOnly]
    [SerializeField] protected string obstacleUp;
    [MMReadOnly]
    [SerializeField] protected string obstacleRight;
    [MMReadOnly]
    [SerializeField] protected string obstacleDown;
    [MMReadOnly]
    [SerializeField] protected string obstacleLeft;
    [MMReadOnly]
    [SerializeField] protected bool _isSliding;

    protected override void Initialization()
    {
        base.Initialization();

        _speedMovement = slidingSurfaceSettings.speed;
        // Controller speed and allowed movement directions are captured once and written back by
        // SubStopSliding.
        _initialSpeed = _controller2D.Speed;
        _initialMovementDirections = _characterMovement.Movement;
        UpdateSlidingState(SpecialSurfaces.OutOfSurface);
        _isSliding = false;
    }

    protected override void InitializeAnimatorParameters()
    {
        RegisterAnimatorParameter(_slidingAnimationParameterName, AnimatorControllerParameterType.Bool, out _slidingAnimationParameter);
    }

    public override void UpdateAnimator()
    {

      MMAnimatorExtensions.UpdateAnimatorBool(_animator, _slidingAnimationParameter, _isSliding, _character._animatorParameters, _character.RunAnimatorSanityChecks);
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

        CheckForSlidingSurface();
        // Sliding and wall checks run only on frames where a slide is in progress.
        if (!_isSliding) return;
        SlidingCharacter();
        DetectingWalls();
    }

    protected void UpdateSlidingState(SpecialSurfaces state) => slideState = state;

    protected virtual void CheckForSlidingSurface()
	{
        _slidingSurfaceTest = Physics2D.OverlapPoint(transform.position, SlidingSurfaceLayerMask);
        InSlidingSurface = _slidingSurfaceTest != null;
       // Input is copied to a debug field each frame.
       _characterInput = _inputManager.PrimaryMovement;
        
        if (InSlidingSurface)
        {
           
            // A collider on the layer without a SlidingSurface component neither starts a slide
            // nor ends one already running.
            if (_slidingSurfaceTest.TryGetComponent(out SlidingSurface ss))
            {
                surfaceType = slidingSurfaceSettings.GetSurfaceDirection(ss.SurfaceDirection).direction.surfaceName;
               
                // Setup runs once per entry; later frames on the surface leave the slide to
                // SlidingCharacter and DetectingWalls.
                if (!_isSliding)
                {
                    _isSliding = true;
                   
                    _inputManager.InputDetectionActive = false;
                    Vector2 directionMovement = MovementDirection( slidingSurfaceSettings.GetSurfaceDirection(ss.SurfaceDirection).movementDirection);
                    _characterDirection = directionMovement;
                    // Movement directions are set to None and the movement ability is turned off,
                    // so that ability does not drive the character while the slide sets
                    // CurrentMovement directly.
                    _characterMovement.Movement = CharacterMovement.Movements.None;
                    _characterMovement.PermitAbility(false);
                    // No direction yet (arrived with no input, or pushing into a wall): it waits for one as at a wall.
                    _inputManager.InputDetectionActive = directionMovement == Vector2.zero;
                    UpdateSlidingState(directionMovement == Vector2.zero ? SpecialSurfaces.StopMovingOnSurface : SpecialSurfaces.MovingOnSurface);
                }
            }
        }
        else
        {
            if(_isSliding)
            {
                UpdateSlidingState(SpecialSurfaces.OutOfSurface);
                StopSlidingCharacter();
            }
        }
  
    }

    protected virtual Vector2 MovementDirection( Vector2 surfaceDirection)
    {
        Vector2 result = Vector2.zero;

        // A zero direction in the settings marks a free surface, where input picks the direction
        // instead.
        if (surfaceDirection == Vector2.zero)
        {
            result = SlidingOnFreeSurface();
        }
        else
        {
           result= surfaceDirection;
        }

        return result;

    }

   protected virtual void DetectingWalls()
    {
        // Refreshes the obstacle fields read below; SlidingOnFreeSurface reads the same fields
        // when a slide starts, so there they hold the result of the last detection.
        _controller2D.DetectObstacles(.5f, Vector3.zero);

        float verInputLimit = slidingSurfaceSettings.wallInputLimitVer;
        float horInputLimit = slidingSurfaceSettings.wallInputLimitHor;

        if (_controller2D.DetectedObstacleUp != null)
        {
       
            // Only a wall in the direction of travel stops the slide: moving along (0, 1) with
            // wallInputLimitVer 0.7 gives y 1 ≥ 0.7, while a wall below fails its y ≤ -0.7 check
            // and is ignored.
            if (_characterDirection.normalized.y >= verInputLimit)
            {
                obstacleUp = "Found Up";
                obstacleRight = "";
                obstacleDown = "";
                obstacleLeft = "";

                // Input detection comes back on and the stored movement is cleared, so the next
                // direction comes from fresh input.
                _inputManager.InputDetectionActive = true;
                _inputManager.SetMovement(Vector2.zero);
                UpdateSlidingState(SpecialSurfaces.StopMovingOnSurface);

            }

       
        }

        if (_controller2D.DetectedObstacleRight != null)
        {
            if (_characterDirection.normalized.x >= horInputLimit)
            {
                obstacleUp = "";
                obstacleRight = "Found Right";
                obstacleDown = "";
                obstacleLeft = "";
                _inputManager.InputDetectionActive = true;
                _inputManager.SetMovement(Vector2.zero);
                UpdateSlidingState(SpecialSurfaces.StopMovingOnSurface);
            }

        }

        if (_controller2D.DetectedObstacleDown != null)
        {
            if (_characterDirection.normalized.y <= -verInputLimit)
            {

                obstacleUp = "";
                obstacleRight = "";
                obstacleDown = "Found Down";
                obstacleLeft = "";


                _inputManager.InputDetectionActive = true;

                _inputManager.SetMovement(Vector2.zero);
                UpdateSlidingState(SpecialSurfaces.StopMovingOnSurface);
            }

        }

        if (_controller2D.DetectedObstacleLeft != null)
        {
            if (_characterDirection.normalized.x <= -horInputLimit)
            {
                obstacleUp = ""; 
                obstacleRight = "";
                obstacleDown = "";
                obstacleLeft = "Found Left";

                _inputManager.InputDetectionActive = true;
                _inputManager.SetMovement(Vector2.zero);
                UpdateSlidingState(SpecialSurfaces.StopMovingOnSurface);
            }
        }
    }

    protected virtual Vector2 SlidingOnFreeSurface()
    {

        Vector2 result = Vector2.zero;

        float inputLimit = slidingSurfaceSettings.minVerInputLimit;

 
        if (_controller2D.DetectedObstacleUp != null )
        {

            // Exact equality: only input pointing straight up matches, so diagonal input toward
            // this wall falls through to SetInputDirection.
            if (_inputManager.PrimaryMovement.normalized == Vector2.up)
            {

                // A zero result leaves the new slide waiting in StopMovingOnSurface.
                return result;
            }
        }

        if (_controller2D.DetectedObstacleRight != null )
        {


            if (_inputManager.PrimaryMovement.normalized == Vector2.right)
            {
                 
                return result;
            }
        }

        if (_controller2D.DetectedObstacleDown != null )
        {


            if (_inputManager.PrimaryMovement.normalized == Vector2.down)
            {
             

                return result;
            }

        }

        if (_controller2D.DetectedObstacleLeft != null)
        {

            if (_inputManager.PrimaryMovement.normalized == Vector2.left)
            {
               
                return result;

            }

        }


        result = SetInputDirection();

    
        return result;

    }

    /// <summary>
    /// Snaps normalized input to a cardinal direction when only one axis passes its limit. With
    /// both limits 0.5, input (0.9, 0.2) normalizes to about (0.976, 0.217) and becomes right;
    /// (0.7, 0.7) normalizes to about (0.707, 0.707), passes both limits, matches no branch and is
    /// returned as that diagonal.
    /// </summary>
    protected virtual Vector2 SetInputDirection()
    {
        Vector2 result = _inputManager.PrimaryMovement.normalized;
        // Vertical and horizontal limits come from separate settings, so the two axes can need
        // different pushes.
        float verLimit = slidingSurfaceSettings.verticalInputLimit;
        float horLimit = slidingSurfaceSettings.horizontalInputLimit;


        bool isUp = result.y >= verLimit;
        bool isDown = result.y <= -verLimit;
        bool isRight = result.x >= horLimit;
        bool isLeft = result.x <= -horLimit;

        bool isVerPressed = Mathf.Abs(result.y) >= verLimit;
        bool isHorPressed = Mathf.Abs(result.x) >= horLimit;

        if (!isVerPressed && isRight)
        {
            result = Vector2.right;

        }
        else
        if (!isVerPressed && isLeft)
        {
            result = Vector2.left;
        }
        else
        if (!isHorPressed && isUp)
        {
            result = Vector2.up;
        }
        else
        if (!isHorPressed && isDown)
        {
            result = Vector2.down;
        }
        else
        if (!isHorPressed && !isVerPressed )
        {
            // Neither axis past its limit gives zero, which keeps a stopped slide waiting.
            result =  Vector2.zero;
                
        }

        return result;

    }

    protected virtual void SlidingCharacter()
    {
        switch (slideState)
        {
            default:
                break;
            case SpecialSurfaces.MovingOnSurface:

                // Velocity is set directly each frame: the unit direction times the settings
                // speed.
                _controller2D.CurrentMovement = _characterDirection.normalized * _speedMovement;
                break;
            case SpecialSurfaces.OutOfSurface:
                StopSlidingCharacter();
                break;
            case SpecialSurfaces.StopMovingOnSurface:
                // The direction is cleared so the controller stops, then input is polled; a
                // nonzero result restarts the slide with input detection off again.
                _characterDirection = Vector2.zero;
                
                _controller2D.CurrentMovement = _characterDirection.normalized * _speedMovement;
                _characterDirection = SetInputDirection();
         
                if (_characterDirection != Vector2.zero)
                {
                    _inputManager.InputDetectionActive = false;
                    UpdateSlidingState(SpecialSurfaces.MovingOnSurface);
                }
                break;

        }

    }

    protected virtual void StopSlidingCharacter()
	{
        if (_isSliding)
        {
            // _isSliding is cleared before the coroutine starts, so later calls during the same
            // exit start no second coroutine.
            _isSliding = false;
            StartCoroutine(SubStopSliding());
        }
	}

    protected IEnumerator SubStopSliding()
    {
        // Everything below is restored 0.05 s after leaving the surface.
        yield return new WaitForSeconds(0.05f);
        // Restores the values captured in Initialization and zeroes the controller's movement so
        // the last slide velocity does not carry on.
        _characterMovement.Movement = _initialMovementDirections;
        _characterMovement.PermitAbility(true);
        _inputManager.InputDetectionActive = true;
        _controller2D.Speed = _initialSpeed;
        _controller2D.CurrentMovement = Vector2.zero;
        obstacleUp = "";
        obstacleRight = "";
        obstacleDown = "";
        obstacleLeft = "";
    }

}
