/*
 * When the player dies, drops every coin the player carried as one pickup at the player's position
 * and takes that count back out of the inventory. The ability listens to engine events while
 * enabled, and runs the drop on a PlayerDeath event only if it is permitted. The coin item's ID
 * and target inventory come from the serialized coin. The player is always the first entry in the
 * level's player list.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CharacterDeadLoot : CharacterAbility, MMEventListener<TopDownEngineEvent>
{
    #region Fields

    [Header("Coins")]
    [SerializeField] private InventoryItem coin;

    #endregion

    #region MonoBehaviour Methods

    protected override void OnEnable()
    {
        base.OnEnable();
        this.MMEventStartListening<TopDownEngineEvent>();
    }

    #endregion

    #region Methods

    private void CharacterDead()
    {
        var itemID = coin.ItemID;
        var inventoryName = coin.TargetInventoryName;
        var playerData = LevelManager.Instance.Players[0];
        var playerId = playerData.PlayerID;
        
        Inventory knapsack = Inventory.FindInventory(inventoryName, playerId);
        var itemQuantity = knapsack.GetQuantity(itemID);

        // With no coins carried, nothing spawns and no event is raised.
        if (itemQuantity > 0)
        {
            // The spawned pickup carries the whole carried amount: holding 37 coins makes a picker
            // of 37.
            GameObject coinItem = Instantiate(coin.Prefab, playerData.transform.position, Quaternion.identity);
            if (coinItem.TryGetComponent(out ItemPicker itemPicker))
            {
                itemPicker.Quantity = itemQuantity;
            }

            // The negated count goes out with a Pick event for the coin's inventory, so holding 37
            // sends -37.
            var newQuantity = -itemQuantity;
            
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, inventoryName, coin, newQuantity, 0, LevelManager.Instance.Players[0].PlayerID);
        }
    }

    #endregion

    #region MMEventListener

    public void OnMMEvent(TopDownEngineEvent eventType)
    {
        if (eventType.EventType == TopDownEngineEventTypes.PlayerDeath)
        {
            if (AbilityPermitted)
            {
                CharacterDead();
            }
        }
    }

    #endregion

    #region MonoBehaviour Methods

    protected override void OnDisable()
    {
        base.OnDisable();
        this.MMEventStopListening<TopDownEngineEvent>();
    }

    #endregion
}
