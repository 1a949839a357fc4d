/*
 * Represents a single fishing spot. Initialize restricts its ButtonActivated to the configured
 * character layer and passes this point's own settings and the mobile buttons to its
 * FishingHandler. StartFishing checks the player's inventory for the configured fishing rod. If at
 * least one rod is held, it starts the handler with the fail and success callbacks, blocks the
 * button until the round ends and raises FishingStarted. On success, the reward is added through
 * an MMInventoryEvent Pick before FishingSuccessed fires; on failure only FishingFailed fires.
 */
using UnityEngine;
using System;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;

public class FishingPoint : MonoBehaviour
{
    public Action FishingStarted;
    public Action FishingSuccessed;
    public Action FishingFailed;
    
    [Header("Settings")]
    [SerializeField] private FishingPointSettingsSO settings;

    private FishingHandler _fishingHandler;
    private ButtonActivated _buttonActivator;
    private LayerMask _characterLayerMask;
    private Character _character;
    private Inventory _mainInventory;

    public FishingHandler FishingHandler => _fishingHandler;
    
    /// <summary>
    /// The parameter settings shadows the serialized field. The layer mask comes from the shared
    /// settings, while the handler receives this.settings, which belongs to the point.
    /// </summary>
    public void Initialize(FishingSettingsSO settings, SimulateKeyPress[] fishingButtons)
    {
        _characterLayerMask = settings.characterLayerMask;
        _buttonActivator = GetComponent<ButtonActivated>();
        _buttonActivator.TargetLayerMask = _characterLayerMask;
        
        if (_fishingHandler == null)
        {
            _fishingHandler = GetComponent<FishingHandler>();
        }
        
        _fishingHandler.Initialize(this.settings,fishingButtons);
    }

    public void StartFishing()
    {
        GetCharacter();
        GetMainInventory();
        
        // With no rod the call does nothing: the handler does not start, no event fires, and the
        // button stays usable.
        int getFishingRodCount = _mainInventory.GetQuantity(settings.fishingRod.ItemID);
        
        if (getFishingRodCount > 0)
        {
            _fishingHandler.FishingStart(FailFishing,SuccessFishing);
            _buttonActivator.Activable = false;
            
            FishingStartedMethod();
        }
    }

    private void GetCharacter()
    {
        if (_character == null)
        _character = LevelManager.Instance.Players[0];
    }
    
    /// <summary>
    /// The inventory is cached after the first lookup, found by the player's ID and the rod's
    /// target inventory name.
    /// </summary>
    private void GetMainInventory()
    {
        if (_mainInventory == null)
        {
            string playerId = _character.PlayerID;
            
            string mainInventoryName = settings.fishingRod.TargetInventoryName; 
            
            _mainInventory = Inventory.FindInventory(mainInventoryName, playerId);
        }
    }

    private void FailFishing()
    {
        _buttonActivator.Activable = true;
        FishingFailedMethod();
    }

    private void SuccessFishing()
    {
        GivePrize();
        // GivePrize raises FishingSuccessed before the button becomes usable again, whereas
        // FailFishing re-enables the button first.
        _buttonActivator.Activable = true;
    }
    
    private void GivePrize()
    {
          string playerId = _character.PlayerID;
        int quantityItemToGive = settings.itemQuantity;
        
        string mainInventoryName = settings.givenItem.TargetInventoryName;

        // Adds itemQuantity of givenItem to the named inventory for this player by raising an
        // inventory-engine event rather than calling the inventory directly.
        MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, mainInventoryName, settings.givenItem, quantityItemToGive, 0, playerId);
        
        FishingSuccessedMethod();
    }

    private void FishingStartedMethod()
    {
        FishingStarted?.Invoke();
    }

    private void FishingSuccessedMethod()
    {
        FishingSuccessed?.Invoke();
    }
    
    private void FishingFailedMethod()
    {
        FishingFailed?.Invoke();
    }
}
