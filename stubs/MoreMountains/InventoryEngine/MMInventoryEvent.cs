// Stand-in for MoreMountains.InventoryEngine's MMInventoryEvent (with the game's customised ItemSourceType source) and its event types.
using MoreMountains.Tools;

namespace MoreMountains.InventoryEngine
{
    /// <summary>
    /// This stub's enum has no Move, Destroy, Redraw or InventoryCloseRequest members, which the
    /// InventoryEngine enum has.
    /// </summary>
    public enum MMInventoryEventType
    {
        Pick, Select, Click, UseRequest, ItemUsed, EquipRequest, ItemEquipped, UnEquipRequest, ItemUnEquipped,
        Drop, Error, ContentChanged, InventoryOpens, InventoryCloses, InventoryLoaded
    }

    /// <summary>Where an item came from (customised): carried by MMInventoryEvent.Source.</summary>
    public enum ItemSourceType
    {
        None, Other, Loot, Pickable, Items, Enemy, NPC, Orc, Puzzle, Shop, StorePurchase, BuyInStore, Exchange, Trader, TreasureChest
    }

    public struct MMInventoryEvent
    {
        public MMInventoryEventType InventoryEventType;
        public InventorySlot Slot;
        public string TargetInventoryName;
        public InventoryItem EventItem;
        public int Quantity;
        public int Index;
        public string PlayerID;
        public ItemSourceType Source;

        public MMInventoryEvent(MMInventoryEventType eventType, InventorySlot slot, string targetInventoryName, InventoryItem eventItem,
            int quantity, int index, string playerID, ItemSourceType source = ItemSourceType.None)
        {
            InventoryEventType = eventType; Slot = slot; TargetInventoryName = targetInventoryName; EventItem = eventItem;
            Quantity = quantity; Index = index; PlayerID = playerID; Source = source;
        }

        public static void Trigger(MMInventoryEventType eventType, InventorySlot slot, string targetInventoryName, InventoryItem eventItem,
            int quantity, int index, string playerID, ItemSourceType source = ItemSourceType.None)
            => MMEventManager.TriggerEvent(new MMInventoryEvent(eventType, slot, targetInventoryName, eventItem, quantity, index, playerID, source));
    }
}
