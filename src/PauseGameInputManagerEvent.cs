/*
 * Holds the input state for pause, inventory and minimap toggling, set from outside through
 * Initialize, SetIsActive and SetMinimapOpened. Protected helpers read either legacy keys or the
 * TopDownEngine switch-weapon button, and convert toggle requests into named MMGameEvents.
 * PauseMenuController listens for these events and performs the actual opening and closing. Update
 * is empty, so polling happens only where the protected helpers are called.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class PauseGameInputManagerEvent : MonoBehaviour
{
    #region DEPENDENCIES
    [Header("MinimapUI")]
    [SerializeField]
    private MinimapUIController minimapUIController;
    #endregion


    /// <summary>
    /// Assigned only by Initialize. ToggleInventory and InputManagerEnable dereference it, so
    /// Initialize must be called before either of them.
    /// </summary>
    protected InventoryInputManager _inventoryInputManager;


    [Header("Debug")]
    [MMReadOnly]
    [SerializeField]
    protected bool _inventoryTogglePressed;
    [MMReadOnly]
    [SerializeField]
    protected bool _mapTogglePressed;
    [MMReadOnly]
    [SerializeField]
    protected bool _isActive;
    [MMReadOnly]
    [SerializeField]
    protected bool _minimapOpened;

    protected bool _initialized;

    #region UNITY
    private void Awake()
    {
        _initialized = false;
    }

    protected void Update()
    {

    }
    #endregion

    #region CONTROL
    public void Initialize(InventoryInputManager inventoryInputManager)
    {
        _initialized = true;
        _inventoryInputManager = inventoryInputManager;
    }

    /// <summary>
    /// Call to set input state for pause or inventory interaction
    /// </summary>
    /// <param name="isActive"></param>
    public void SetIsActive(bool isActive)
    {
        _isActive = isActive;
    }

    /// <summary>
    /// Call to set input state for Map interaction
    /// </summary>
    /// <param name="minimapOpened"></param>
    public void SetMinimapOpened(bool minimapOpened)
    {
        _minimapOpened = minimapOpened;
    }
    #endregion

    #region INVENTORY
    protected void ToggleInventory()
    {
        // The event name follows the current state: an open inventory sends "inventoryClosing", a
        // closed one sends "inventoryOpenning". The listener then calls ToggleInventory on the
        // input manager.
        if (_inventoryInputManager.InventoryIsOpen)
        {
            MMGameEvent.Trigger("inventoryClosing");
        }
        else
        {
            MMGameEvent.Trigger("inventoryOpenning");
        }
    }
    #endregion

    #region MINIMAP

    protected void ToggleMinimap()
    {
        // Map toggling does nothing until SetMinimapOpened(true) has been called.
        if (!_minimapOpened)
            return;

        if (minimapUIController.MinimapView.IsActive) // is Open
        {
            MMGameEvent.Trigger("MinimapClosed");
        }
        else
        { 
            MMGameEvent.Trigger("MinimapOpenning");
        }
    }
    #endregion

    #region LEGACY_INPUTS
    protected bool InventoryKeyCode(KeyCode inventory, KeyCode inventoryAlt)
    {
        // This is true only on the frame either key goes down. The result is also cached in the
        // read-only debug field.
        _inventoryTogglePressed = Input.GetKeyDown(inventory) || Input.GetKeyDown(inventoryAlt);
        return _inventoryTogglePressed;
    }

    protected bool MapKeyCode()
    {
        // The map toggle is bound to the switch-weapon button and is true only on the frame its
        // state is ButtonDown.
        _mapTogglePressed = InputManager.Instance.SwitchWeaponButton.State.CurrentState == MMInput.ButtonStates.ButtonDown;
        return _mapTogglePressed;
    }

    protected bool InputManagerEnable()
    {
        return _inventoryInputManager.enabled;
    }
    #endregion
}
