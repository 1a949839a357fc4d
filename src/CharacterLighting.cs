/*
 * Runs an oil lamp as a fuel state machine driven by frame updates and three event streams. While
 * the light item sits in the light inventory, ProcessAbility dispatches on the current state and
 * advances a private TimerCounter. Equipping spends one oil item and starts that timer, and its
 * TimerEnded event fills the fuel and switches to Using. Using drains fuel through a
 * DropVariableHandler; its update events mirror the value into _currentFuel and the fuel bar, and
 * its end event moves to Empty, where another oil item starts Recharging or, lacking one, the lamp
 * goes dark in NoOil.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;


public class CharacterLighting : CharacterAbility, MMEventListener<TimeCounterEvent>, MMEventListener<DropValuEvent>, MMEventListener<PlayerOnRoomEvent>
{
    [Header("Dependencies")]
    [SerializeField] protected Light2D lampLight;

    [Header("Settings")]
    [SerializeField] protected CharacterLightSettingsSO settings;

    protected Inventory _mainInventory;
    protected Inventory _lightInventory;
    protected TimerCounter _timerCounter;
    protected DropVariableHandler _dropVariableHandler;

    protected string _playerID;
    protected string _lightInventoryString;
    protected string _mainInventoryString;

    protected float _maxFuelValue;
    protected float _limitFuelRecharge;
    protected float _minFuelValue;
    protected float _dropValueMultiplier;
    protected float _addValueMultiplier;
    protected float _innerRadiusLight;

    protected bool _lightEquiped;
    protected bool _isEquiped;
    protected bool _countingTime;
    protected bool playerOnRoom;


    [Header("Debug")]
    [MMReadOnly]
    [SerializeField] protected OilLightStates lightStates;
    [MMReadOnly]
    [SerializeField] protected float _currentFuel;


    /// <summary>
    /// Inventories are looked up again here on a later enable; Initialization looks them up first.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        this.MMEventStartListening<TimeCounterEvent>();
        this.MMEventStartListening<DropValuEvent>();
        this.MMEventStartListening<PlayerOnRoomEvent>();

        GetInventories();


    }

    protected override void Initialization()
    {
        base.Initialization();
        // Inventory lookups and fuel bar updates use the first registered player's ID.
        _playerID = LevelManager.Instance.Players[0].PlayerID;
        _lightInventoryString = settings.lightItem.TargetEquipmentInventoryName;
        _mainInventoryString = settings.oilFuelItem.TargetInventoryName;
        GetInventories();
        _timerCounter = new TimerCounter();
        _maxFuelValue = settings.maxLightValue;
        _limitFuelRecharge = settings.limitToRechargeFuel;
        // Fuel starts at the minimum and reaches the maximum only when the equip timer ends.
        _currentFuel = settings.minLightValue;
        _minFuelValue = settings.minLightValue;
        _dropValueMultiplier = settings.dropValueMultiplier;
        _addValueMultiplier = settings.addValueMultiplier;
        _innerRadiusLight = 0f;
        // The handler is seeded with the starting fuel; later StartDropValue calls reseed it.
        _dropVariableHandler = new DropVariableHandler(_currentFuel);
        _lightEquiped = false;
        _countingTime = false;
        _isEquiped = false;
        UpdateLightState(OilLightStates.None);

    }

    public override void ProcessAbility()
    {
        if (_lightInventory == null)
        {
            return;
        }

        // Checked every frame: removing the light item halts the state machine and the timer where
        // they are, without changing the state.
        _lightEquiped = (_lightInventory.GetQuantity(settings.lightItem.ItemID) > 0);

        if (!_lightEquiped)
        {
            return;
        }

        SetLightIntensity();
        CountingTime();

    }

    protected virtual void GetInventories()
    {
        if (_mainInventory == null)
        {
            _mainInventory = Inventory.FindInventory(_mainInventoryString, _playerID);
        }

        if (_lightInventory == null)
        {
            _lightInventory = Inventory.FindInventory(_lightInventoryString, _playerID);
        }

    }

    protected virtual void CountingTime()
    {
        if (_countingTime)
        {
            _timerCounter.UpdateTimer();
        }
    }

    protected virtual void SetLightIntensity()
    {


        // None and Unequipped do nothing here, so the lamp keeps whatever intensity it last had.
        switch (lightStates)
        {
            default:
                break;
            case OilLightStates.Using:
                UsingLight();
                break;
            case OilLightStates.Recharging:
                Recharging();
                break;
            case OilLightStates.Empty:
                EmptyLight();
                break;
            case OilLightStates.NoOil:
                CharacterHasNoOil();
                break;
            case OilLightStates.Equiped:
                LightEquiped();
                break;
            case OilLightStates.Unequipped:
                break;

        }


    }

    public virtual void EquipLight()
    {
        UpdateLightState(OilLightStates.Equiped);
    }

    protected virtual void LightEquiped()
    {
        // _isEquiped guards against repeats: only the first frame with oil after EquipLight spends
        // an item and starts the equip timer. With no oil the state stays Equiped and this check
        // repeats each frame.
        if ((_mainInventory.GetQuantity(settings.oilFuelItem.ItemID) > 0) && !_isEquiped == true)
        {
            _isEquiped = true;
            this.MMEventStartListening<TimeCounterEvent>();
            _countingTime = true;
            _timerCounter.StartCounting(settings.timeEquipingLight);
            _mainInventory.RemoveItemByID(settings.oilFuelItem.ItemID, 1);

        }
    }

    protected virtual void UsingLight()
    {
        _dropVariableHandler.DroppingValue(_dropValueMultiplier * Time.deltaTime);
        lampLight.intensity = _currentFuel;

        // Inner radius scales linearly with fuel: fuel 0.5 with maxInnerRadius 2 and maximum 1
        // gives 0.5 × 2 / 1 = 1.
        _innerRadiusLight = _currentFuel * settings.maxInnerRadius / _maxFuelValue;
        lampLight.pointLightInnerRadius = _innerRadiusLight;

    }

    protected virtual void Recharging()
    {

        // The handler is reseeded with the maximum on every frame of Recharging, and the negative
        // amount below is then passed to DroppingValue.
        _dropVariableHandler.StartDropValue(_maxFuelValue);

        _dropVariableHandler.DroppingValue(-_addValueMultiplier * Time.deltaTime);

        // Fuel is clamped to the maximum before going back to Using.
        if (_currentFuel >= _maxFuelValue)
        {
            _currentFuel = _maxFuelValue;
            UpdateLightState(OilLightStates.Using);
        }
    }

    protected virtual void EmptyLight()
    {

        if (_mainInventory.GetQuantity(settings.oilFuelItem.ItemID) > 0)
        {

            // The handler restarts from zero and one oil item is spent for the refill.
            _dropVariableHandler.StartDropValue(0);
            _mainInventory.RemoveItemByID(settings.oilFuelItem.ItemID, 1);
            UpdateLightState(OilLightStates.Recharging);

        }
        else
        {
            UpdateLightState(OilLightStates.NoOil);
            // Called at once so the lamp goes dark in this frame instead of the next.
            CharacterHasNoOil();
        }

    }

    protected virtual void CharacterHasNoOil()
    {
        lampLight.intensity = 0f;
        lampLight.pointLightInnerRadius = 0f;


        // While in NoOil this runs every frame, so oil gained later restarts a recharge from zero.
        if (_mainInventory.GetQuantity(settings.oilFuelItem.ItemID) > 0)
        {
            _dropVariableHandler.StartDropValue(0);
            _mainInventory.RemoveItemByID(settings.oilFuelItem.ItemID, 1);
            UpdateLightState(OilLightStates.Recharging);
        }
    }

    public virtual void RechargeManually()
    {

        // A manual recharge happens only at or below limitToRechargeFuel; otherwise one oil item
        // is added to the main inventory instead.
        if (CheckCurrentFuel())
        {
            UpdateLightState(OilLightStates.Recharging);
        }
        else
        {
            _mainInventory.AddItem(settings.oilFuelItem, 1);
        }
    }

    protected virtual bool CheckCurrentFuel()
    {
        return _currentFuel <= _limitFuelRecharge;
    }

    public virtual void UnequipLight()
    {
        UpdateLightState(OilLightStates.Unequipped);
        // Clearing _isEquiped lets the next EquipLight spend oil and start the timer again.
        _isEquiped = false;
    }

    protected void UpdateLightState(OilLightStates state) => lightStates = state;

    public void OnMMEvent(TimeCounterEvent eventType)
    {
        // Events from other TimerCounter instances are ignored.
        if (eventType.EventSender != _timerCounter) return;

        if (eventType.EventType == TimeCounterTypes.TimerEnded)
        {

            // A TimerEnded only fills the lamp while still equipping. An unequip during the timer
            // cancels the fill.
            if (_isEquiped == true && lightStates == OilLightStates.Equiped)
            {
                // The handler is reseeded with the full value so draining in Using starts from the
                // top.
                _currentFuel = _maxFuelValue;
                _dropVariableHandler.StartDropValue(_currentFuel);
                UpdateLightState(OilLightStates.Using);
            }



        }

    }

    public void OnMMEvent(DropValuEvent eventType)
    {
        if (eventType.EventType == DropValueTypes.DroppingUpdated)
        {
            // The handler's value is mirrored into _currentFuel, which UsingLight and Recharging
            // read, and the fuel bar is redrawn with the same numbers.
            _currentFuel = eventType.CurrentValue;
            GUIManagerExtended.Instance.UpdateFuelBar(_currentFuel, _minFuelValue, _maxFuelValue, _playerID);
        }

        if (eventType.EventType == DropValueTypes.DropEnded)
        {
            // The next frame's dispatch then runs EmptyLight.
            UpdateLightState(OilLightStates.Empty);
        }

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.MMEventStopListening<TimeCounterEvent>();
        this.MMEventStopListening<DropValuEvent>();
        this.MMEventStopListening<PlayerOnRoomEvent>();

    }

    public void OnMMEvent(PlayerOnRoomEvent eventType)
    {
        playerOnRoom = eventType.playerOnRoom;
        // The lamp object is hidden while the player is in a room and shown again when the event
        // reports otherwise.
        lampLight.gameObject.SetActive(!playerOnRoom);
    }
}
