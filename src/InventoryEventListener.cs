/*
 * Listens for inventory engine events while the component is enabled and mirrors item and currency
 * changes to a backend through ApiManager. OnMMEvent filters each event by type, item and
 * quantity. It then sends coin items to ReportTransaction, which posts a transaction record, and
 * every other item to ReportItem, which posts or deletes an article record. Every request carries
 * the current save id and the application version; transactions also carry the active scene and
 * the coin balance read from MoneyHandler.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
public class InventoryEventListener : MonoBehaviour, MMEventListener<MMInventoryEvent>
{
    /// <summary>
    /// Registration is paired with the removal in OnDisable, so a disabled listener receives no
    /// inventory events.
    /// </summary>
    void OnEnable()
    {
        MoreMountains.Tools.EventRegister.MMEventStartListening<MMInventoryEvent>(this);
    }

    void OnDisable()
    {
        MoreMountains.Tools.EventRegister.MMEventStopListening<MMInventoryEvent>(this);
    }

    public void OnMMEvent(MMInventoryEvent inventoryEvent)
    {
        // An ItemUsed event with quantity 0 is counted as one unit, so it gets past the
        // zero-quantity check below and is reported.
        if (inventoryEvent.InventoryEventType == MMInventoryEventType.ItemUsed && inventoryEvent.Quantity == 0)
        {
            inventoryEvent.Quantity = 1;
        }

        // An event without an item or with a zero quantity produces no request.
        if (inventoryEvent.EventItem == null || inventoryEvent.Quantity == 0)
            return;
        
        // Only these five event types are reported; any other type returns here before any request
        // is built.
        if (inventoryEvent.InventoryEventType != MMInventoryEventType.Pick &&
            inventoryEvent.InventoryEventType != MMInventoryEventType.Drop &&
            inventoryEvent.InventoryEventType != MMInventoryEventType.ContentChanged &&
            inventoryEvent.InventoryEventType != MMInventoryEventType.UseRequest &&
            inventoryEvent.InventoryEventType != MMInventoryEventType.ItemUsed)
        {
            return;
        }

        if (IsCurrency(inventoryEvent.EventItem))
        {
            ReportTransaction(inventoryEvent);
        }
        else
        {
            ReportItem(inventoryEvent);
        }
    }

    /// <summary>
    /// Matching is by case-sensitive substring, so any item ID containing "Coin" is treated as
    /// currency and goes to ReportTransaction.
    /// </summary>
    private bool IsCurrency(InventoryItem item)
    {
        return item.ItemID.Contains("Orc_Coin") || item.ItemID.Contains("Coin");
    }

    private void ReportTransaction(MMInventoryEvent inventoryEvent)
    {
        // CashIn is the default, so Pick with a positive quantity, ContentChanged, UseRequest and
        // ItemUsed all report CashIn; only a negative Pick or any Drop becomes CashOut.
        var actionType = ActionType.CashIn;

        if (inventoryEvent.InventoryEventType == MMInventoryEventType.Pick)
        {
            if (inventoryEvent.Quantity > 0)
            {
                actionType = ActionType.CashIn;
            }
            else if (inventoryEvent.Quantity < 0)
            {
                actionType = ActionType.CashOut;
            }
        }
        else if (inventoryEvent.InventoryEventType == MMInventoryEventType.Drop)
        {
            actionType = ActionType.CashOut;
        }

        // The direction is carried by actionType, so the value is sent unsigned: a Pick with
        // quantity -5 becomes CashOut with value 5.
        int amount = inventoryEvent.Quantity < 0 ? -inventoryEvent.Quantity : inventoryEvent.Quantity;
        // Only the exact ID "Orc_Coin" reports the Orc currency; any other coin ID reports Common.
        string currencyCode = inventoryEvent.EventItem.ItemID == "Orc_Coin" ? 
            CurrencyType.Orc.ToString() : 
            CurrencyType.Common.ToString();

        // A source that matches none of the branches below keeps Other as the entity and
        // Consumables as the type.
        string entity = TransactionEntity.Other.ToString();
        string transactionType = TransactionTypes.Consumables.ToString();

        if (inventoryEvent.Source == ItemSourceType.NPC)
        {
            entity = TransactionEntity.NPC.ToString();
            transactionType = TransactionTypes.Quest.ToString();
        }
        else if (inventoryEvent.Source == ItemSourceType.TreasureChest)
        {
            entity = TransactionEntity.Chest.ToString();
            transactionType = TransactionTypes.Pickup.ToString();
        }
        else if (inventoryEvent.Source == ItemSourceType.Trader)
        {
            entity = TransactionEntity.Trader.ToString();
            transactionType = TransactionTypes.Merchants.ToString();
        }
        else if (inventoryEvent.Source == ItemSourceType.Orc)
        {
            entity = TransactionEntity.Orc.ToString();
            transactionType = TransactionTypes.Merchants.ToString();
        }
        else if (inventoryEvent.Source == ItemSourceType.Enemy)
        {
            entity = TransactionEntity.Enemy.ToString();
            transactionType = TransactionTypes.Pickup.ToString();
        }
        else if (inventoryEvent.Source == ItemSourceType.Puzzle)
        {
            entity = TransactionEntity.Puzzle.ToString();
            transactionType = TransactionTypes.Pickup.ToString();
        }
        else if (inventoryEvent.Source == ItemSourceType.Shop)
        {
            return; // Exclude shop source
        }

        var transactionData = new TransactionData
        {
            type = transactionType,
            entity = entity,
            action = actionType.ToString(),
            value = amount,
            currency_type = currencyCode,
            scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
            save_id = GameDataSaveLoaderController.SaveId,
            sourceId = Application.version,
            balance = GallaTix.GarsaTo.Handlers.MoneyHandler.instance.CoinsQuantity
        };

        string json = JsonUtility.ToJson(transactionData);
        ApiManager.Instance.PostRequest("transactions", json, null, true);
    }

    private void ReportItem(MMInventoryEvent inventoryEvent)
    {
        // Drops, uses and negative quantities remove articles through a DELETE whose query string
        // carries the item ID, save id and unsigned quantity; all other reported events add
        // articles through a POST.
        if (inventoryEvent.InventoryEventType == MMInventoryEventType.Drop || 
            inventoryEvent.InventoryEventType == MMInventoryEventType.ItemUsed || 
            inventoryEvent.Quantity < 0)
        {
            int quantity = inventoryEvent.Quantity < 0 ? -inventoryEvent.Quantity : inventoryEvent.Quantity;
            string endpoint = $"articles?id_game={inventoryEvent.EventItem.ItemID}&save_id={GameDataSaveLoaderController.SaveId}&quantity={quantity}";
            ApiManager.Instance.DeleteRequest(endpoint, null, true);
        }
        else
        {
            int quantity = inventoryEvent.Quantity < 0 ? -inventoryEvent.Quantity : inventoryEvent.Quantity;
            // Reaching this branch means the quantity is positive, since zero was filtered out in
            // OnMMEvent and negatives take the DELETE path above.
            var articleData = new ArticleData
            {
                value = quantity,
                name = inventoryEvent.EventItem.ItemName,
                id_game = inventoryEvent.EventItem.ItemID,
                save_id = GameDataSaveLoaderController.SaveId,
                sourceId = Application.version
            };

            string json = JsonUtility.ToJson(articleData);
            ApiManager.Instance.PostRequest("articles", json, null, true);
        }
    }
}
