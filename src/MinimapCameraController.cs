/*
 * Lets the player pan and zoom a minimap camera on this object while the character is paused.
 * Awake records the pixel-perfect camera's starting PPU. Initialize loads speed and limits from
 * settings, and SetPlayer caches the player icon, movement ability and input manager.
 * MinimapCameraActive starts a coroutine that moves the camera each frame from movement input,
 * clamped to a box around the player, and steps the zoom on key presses. MinimapCameraInactive
 * ends that loop and resumes movement.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class MinimapCameraController : MonoBehaviour
{
    public Camera MinimapCamera { get { return GetMinimapCamera(); } }

    private Camera _minimapCamera;
    private PixelPerfectCamera _pixelPerfectCamera;
    private Transform _player;
    private Transform _camera;
    private InputManager _inputManager;
    private CharacterMovement _characterMovement;
    private KeyCode _zoomIn;
    private KeyCode _zoomOut;
    private float _limitX;
    private float _limitY;
    private float _horizontalInput;
    private float _verticalInput;
    private float _speed;
    private float _cameraStepZoom;
    private float _maxCameraZoom;
    private float _minCameraZoom;
    private float _initialZoom;
    private float _zoom;
    private bool _following;

    private void Awake()
    {
        GetMinimapCamera();

        _pixelPerfectCamera = _camera.GetComponent<PixelPerfectCamera>();
        // Zoom is expressed as assets PPU: a higher value draws sprites larger, so adding
        // cameraStepZoom zooms in.
        _initialZoom = _pixelPerfectCamera.assetsPPU;
        _following = false;
    }

    public void Initialize(MinimapSettingsSO settings)
    {
        _speed = settings.movementSpeed;
        _cameraStepZoom = settings.cameraStepZoom;
        _maxCameraZoom = settings.maxCameraZoom;
        _minCameraZoom = settings.minCameraZoom;
        _zoomIn = settings.minimapZoomIn;
        _zoomOut = settings.minimapZoomOut;
        _zoom = _initialZoom;
        _limitX = settings.limitX;
        _limitY = settings.limitY;
    }

    private Camera GetMinimapCamera()
    {
        // Sets _camera on every call; Awake relies on this before reading the PixelPerfectCamera.
        _camera = transform;

        if (_minimapCamera == null)
        {
            _minimapCamera = _camera.GetComponent<Camera>();
        }

        return _minimapCamera;
    }

    /// <summary>
    /// Requires SetPlayer first; it centres on the player at the minimum zoom, stops and pauses
    /// movement, and starts panning and zooming.
    /// </summary>
    public void MinimapCameraActive()
    {
        // Opening always resets to the minimum zoom, the widest view, not the last zoom used.
        _zoom = _minCameraZoom;
        PlayerPosition();     
        SetMinimapZoom();

        _characterMovement.SetMovement(Vector2.zero);
        _characterMovement.SetPauseAbility(true);
        MovingCamera();
    }

    public void MinimapCameraInactive()
    {
        _following = false;
        _characterMovement?.SetPauseAbility(false);
    }

    private void MovingCamera()
    {
        if (!_following)
        {
            _following = true;
            StartCoroutine(SubMovingCamera());
        }
    }

    private void SetMinimapZoom()
    {
        // The value is clamped before the cast, and the cast truncates. With min 16, max 64 and
        // zoom 70, PPU becomes 64; a step of 2.5 from 16 gives 18.
        _zoom = Mathf.Clamp(_zoom, _minCameraZoom, _maxCameraZoom);
        _pixelPerfectCamera.assetsPPU = (int)_zoom;
    }

    private void ZoomIn()
    {
        if (Input.GetKeyDown(_zoomIn))
        {
            _zoom += _cameraStepZoom;
            SetMinimapZoom();
        }
    }

    private void ZoomOut()
    {
        if (Input.GetKeyDown(_zoomOut))
        {
            _zoom -= _cameraStepZoom;
            SetMinimapZoom();
        }
    }

    private System.Collections.IEnumerator SubMovingCamera()
    {
        while (_following)
        {
            _horizontalInput = _inputManager.PrimaryMovement.x;
            _verticalInput = _inputManager.PrimaryMovement.y;

            // Unscaled time keeps panning working when the time scale is zero.
            float moveX = _horizontalInput * Time.unscaledDeltaTime * _speed;
            float moveY = _verticalInput * Time.unscaledDeltaTime * _speed;
                       
            Vector3 newPosition = _camera.position;
            newPosition.x += moveX;
            newPosition.y += moveY;

            // The bounds follow the player's current position each frame: with the player at x 10
            // and limitX 5, the camera's x stays within 5 to 15.
            newPosition.x = Mathf.Clamp(newPosition.x, _player.position.x - _limitX, _player.position.x + _limitX);
            newPosition.y = Mathf.Clamp(newPosition.y, _player.position.y - _limitY, _player.position.y + _limitY);

            _camera.position = newPosition;

            ZoomIn();
            ZoomOut();
            
            // Waits one frame; the loop exits on the first frame after _following is cleared.
            yield return null;
        }
    }

    void PlayerPosition()
    {
        _camera.position = new Vector3(_player.position.x, _player.position.y, _camera.position.z);
    }

    public void SetPlayer(Transform characterIcon)
    {
        // Each dependency is fetched once; later calls keep the first values.
        if (_player == null)
        {
            _player = characterIcon;
        }

        if (_characterMovement == null)
        {
            // The movement ability comes from the first player in LevelManager, not from
            // characterIcon.
            _characterMovement = LevelManager.Instance.Players[0].FindAbility<CharacterMovement>();
        }

        if (_inputManager == null)
        {
            _inputManager = InputManager.Instance;
        }
    }
}
