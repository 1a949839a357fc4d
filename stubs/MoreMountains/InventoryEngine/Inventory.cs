// Stand-in for MoreMountains.InventoryEngine's Inventory (slots of items, add/remove/use/equip/drop, MMInventoryEvent requests, save/load) and SerializedInventory.
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.InventoryEngine
{
    [Serializable]
    public class SerializedInventory
    {
        public string InventoryName;
        public string[] ContentType;
        public int[] ContentQuantity;
    }

    public class Inventory : MonoBehaviour, MMEventListener<MMInventoryEvent>, MMEventListener<MMGameEvent>
    {
        public enum InventoryTypes { Main, Equipment }

        /// <summary>Folder (under MMData) that inventories save into; the game's own inventories add the user's folder to it.</summary>
        public static string _saveFolderName = "InventoryEngine/";
        protected const string _saveFileExtension = ".inventory";
        static readonly List<Inventory> _registered = new List<Inventory>();

        public string PlayerID = "Player1";
        public InventoryItem[] Content;
        public InventoryTypes InventoryType = InventoryTypes.Main;
        /// <summary>Saves on the "Save" game event and loads on "Load".</summary>
        public bool Persistent = true;

        public GameObject Owner { get; set; }
        public virtual void SetOwner(GameObject newOwner) => Owner = newOwner;

        public int NumberOfFilledSlots { get { int n = 0; foreach (var i in Content) if (!InventoryItem.IsNull(i)) n++; return n; } }
        public int NumberOfFreeSlots => Content.Length - NumberOfFilledSlots;
        public bool IsFull => NumberOfFreeSlots <= 0;

        /// <summary>The registered inventory of that name and player, or null.</summary>
        public static Inventory FindInventory(string inventoryName, string playerID)
        {
            if (inventoryName == null) return null;
            foreach (var inv in _registered)
                if (inv != null && inv.name == inventoryName && inv.PlayerID == playerID) return inv;
            return null;
        }

        protected virtual void Awake()
        {
            Content ??= new InventoryItem[0];
            if (!_registered.Contains(this)) _registered.Add(this);
        }
        protected virtual void OnDestroy() => _registered.Remove(this);
        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMInventoryEvent>();
            this.MMEventStartListening<MMGameEvent>();
        }
        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMInventoryEvent>();
            this.MMEventStopListening<MMGameEvent>();
        }

        // ---------- content ----------
        public int GetQuantity(string searchedItemID)
        {
            int total = 0;
            foreach (var i in Content) if (!InventoryItem.IsNull(i) && i.ItemID == searchedItemID) total += i.Quantity;
            return total;
        }

        /// <summary>Indexes of the slots holding that item.</summary>
        public List<int> InventoryContains(string searchedItemID)
        {
            var list = new List<int>();
            for (int i = 0; i < Content.Length; i++)
                if (!InventoryItem.IsNull(Content[i]) && Content[i].ItemID == searchedItemID) list.Add(i);
            return list;
        }

        /// <summary>How many more units of the item fit: free slots, room left in its stacks, its maximum quantity.</summary>
        internal int SpaceFor(InventoryItem item)
        {
            int stack = Math.Max(1, item.MaximumStack);
            long space = 0;
            foreach (var i in Content)
                if (InventoryItem.IsNull(i)) space += stack;
                else if (i.ItemID == item.ItemID) space += Math.Max(0, stack - i.Quantity);
            if (item.MaximumQuantity > 0) space = Math.Min(space, Math.Max(0, item.MaximumQuantity - GetQuantity(item.ItemID)));
            return (int)Math.Min(space, int.MaxValue);
        }

        /// <summary>Adds copies of the item, filling its stacks then free slots; true if all of it fitted.</summary>
        public virtual bool AddItem(InventoryItem itemToAdd, int quantity)
        {
            if (InventoryItem.IsNull(itemToAdd) || quantity <= 0) return false;
            int toAdd = Math.Min(quantity, SpaceFor(itemToAdd));
            if (toAdd <= 0) return false;
            int left = toAdd, stack = Math.Max(1, itemToAdd.MaximumStack);
            for (int i = 0; i < Content.Length && left > 0; i++)
                if (!InventoryItem.IsNull(Content[i]) && Content[i].ItemID == itemToAdd.ItemID && Content[i].Quantity < stack)
                {
                    int n = Math.Min(left, stack - Content[i].Quantity);
                    Content[i].Quantity += n; left -= n;
                }
            for (int i = 0; i < Content.Length && left > 0; i++)
                if (InventoryItem.IsNull(Content[i]))
                {
                    int n = Math.Min(left, stack);
                    Content[i] = itemToAdd.Copy();
                    Content[i].Quantity = n; left -= n;
                }
            ContentChanged();
            return toAdd == quantity;
        }

        /// <summary>Adds to one slot: an empty one, or one holding the same item.</summary>
        public virtual bool AddItemAt(InventoryItem itemToAdd, int quantity, int destinationIndex)
        {
            if (InventoryItem.IsNull(itemToAdd) || quantity <= 0 || destinationIndex < 0 || destinationIndex >= Content.Length) return false;
            int stack = Math.Max(1, itemToAdd.MaximumStack);
            int room = itemToAdd.MaximumQuantity > 0 ? Math.Max(0, itemToAdd.MaximumQuantity - GetQuantity(itemToAdd.ItemID)) : int.MaxValue;
            var slot = Content[destinationIndex];
            int n;
            if (InventoryItem.IsNull(slot))
            {
                n = Math.Min(Math.Min(quantity, stack), room);
                if (n <= 0) return false;
                Content[destinationIndex] = itemToAdd.Copy();
                Content[destinationIndex].Quantity = n;
            }
            else if (slot.ItemID == itemToAdd.ItemID)
            {
                n = Math.Min(Math.Min(quantity, stack - slot.Quantity), room);
                if (n <= 0) return false;
                slot.Quantity += n;
            }
            else return false;
            ContentChanged();
            return n == quantity;
        }

        public virtual bool RemoveItem(int i, int quantity)
        {
            if (!Take(i, quantity)) return false;
            ContentChanged();
            return true;
        }

        /// <summary>Removes that many units of the item, from the first slots on; true if there were enough.</summary>
        public virtual bool RemoveItemByID(string itemID, int quantity)
        {
            if (quantity <= 0) return false;
            int left = quantity;
            for (int i = 0; i < Content.Length && left > 0; i++)
                if (!InventoryItem.IsNull(Content[i]) && Content[i].ItemID == itemID)
                {
                    int n = Math.Min(left, Content[i].Quantity);
                    Take(i, n); left -= n;
                }
            if (left < quantity) ContentChanged();
            return left == 0;
        }

        public virtual void EmptyInventory()
        {
            Content = new InventoryItem[Content.Length];
            ContentChanged();
        }

        bool Take(int i, int quantity)
        {
            if (i < 0 || i >= Content.Length || InventoryItem.IsNull(Content[i]) || quantity <= 0) return false;
            // a slot emptied keeps its item object as it was, so events about it still tell its quantity
            if (quantity >= Content[i].Quantity) Content[i] = null;
            else Content[i].Quantity -= quantity;
            return true;
        }

        void ContentChanged() => MMInventoryEvent.Trigger(MMInventoryEventType.ContentChanged, null, name, null, 0, 0, PlayerID);
        void Error(InventorySlot slot, InventoryItem item, int index) => MMInventoryEvent.Trigger(MMInventoryEventType.Error, slot, name, item, 0, index, PlayerID);

        // ---------- use, equip, drop ----------
        /// <summary>Uses the item of the first slot holding that ID.</summary>
        public virtual bool UseItem(string itemID)
        {
            var slots = InventoryContains(itemID);
            return slots.Count > 0 && UseItem(Content[slots[0]], slots[0]);
        }

        /// <summary>Calls the item's Use; if it worked, raises ItemUsed and a consumable loses its ConsumeQuantity.</summary>
        public virtual bool UseItem(InventoryItem item, int index, InventorySlot slot = null)
        {
            if (InventoryItem.IsNull(item)) { Error(slot, item, index); return false; }
            if (!item.IsUsable || !item.Use(PlayerID)) return false;
            MMInventoryEvent.Trigger(MMInventoryEventType.ItemUsed, slot, name, item, 0, index, PlayerID);
            if (item.Consumable && item.ConsumeQuantity > 0)
            {
                if (index >= 0 && index < Content.Length && !InventoryItem.IsNull(Content[index]) && Content[index].ItemID == item.ItemID) RemoveItem(index, item.ConsumeQuantity);
                else RemoveItemByID(item.ItemID, item.ConsumeQuantity);
            }
            return true;
        }

        /// <summary>From a main inventory: moves the item's stack into its equipment inventory (a full one gives its
        /// first item back) and equips it. On an equipment inventory: equips the item in place.</summary>
        public virtual bool EquipItem(InventoryItem item, int index, InventorySlot slot = null)
        {
            if (InventoryItem.IsNull(item)) { Error(slot, item, index); return false; }
            if (InventoryType == InventoryTypes.Equipment)
            {
                if (!item.Equip(PlayerID)) return false;
                MMInventoryEvent.Trigger(MMInventoryEventType.ItemEquipped, slot, name, item, item.Quantity, index, PlayerID);
                return true;
            }
            if (!item.IsEquippable) return false;
            var equipment = item.TargetEquipmentInventory(PlayerID);
            if (equipment == null) { Error(slot, item, index); return false; }
            bool here = index >= 0 && index < Content.Length && !InventoryItem.IsNull(Content[index]) && Content[index].ItemID == item.ItemID;
            int quantity = here ? Content[index].Quantity : Math.Max(1, item.Quantity);
            if (here) Take(index, quantity);
            if (equipment.SpaceFor(item) < quantity && equipment.Content.Length > 0 && !InventoryItem.IsNull(equipment.Content[0]))
            {
                var old = equipment.Content[0];
                int oldQuantity = old.Quantity;
                if (old.UnEquip(PlayerID))
                {
                    equipment.Take(0, oldQuantity);
                    (old.TargetInventory(PlayerID) ?? this).AddItem(old, oldQuantity);
                    MMInventoryEvent.Trigger(MMInventoryEventType.ItemUnEquipped, null, equipment.name, old, oldQuantity, 0, PlayerID);
                }
            }
            if (equipment.SpaceFor(item) < quantity || !item.Equip(PlayerID))
            {
                if (here) AddItemAt(item, quantity, index);
                Error(slot, item, index);
                return false;
            }
            equipment.AddItem(item, quantity);
            if (here) ContentChanged();
            MMInventoryEvent.Trigger(MMInventoryEventType.ItemEquipped, slot, name, item, quantity, index, PlayerID);
            return true;
        }

        /// <summary>From an equipment inventory: unequips the item and moves it back to its target inventory.</summary>
        public virtual bool UnEquipItem(InventoryItem item, int index, InventorySlot slot = null)
        {
            if (InventoryItem.IsNull(item)) { Error(slot, item, index); return false; }
            if (InventoryType != InventoryTypes.Equipment) return false;
            var target = item.TargetInventory(PlayerID);
            bool here = index >= 0 && index < Content.Length && !InventoryItem.IsNull(Content[index]) && Content[index].ItemID == item.ItemID;
            int quantity = here ? Content[index].Quantity : Math.Max(1, item.Quantity);
            if (target == null || target.SpaceFor(item) < quantity) { Error(slot, item, index); return false; }
            if (!item.UnEquip(PlayerID)) return false;
            if (here) RemoveItem(index, quantity); else RemoveItemByID(item.ItemID, quantity);
            target.AddItem(item, quantity);
            MMInventoryEvent.Trigger(MMInventoryEventType.ItemUnEquipped, slot, name, item, quantity, index, PlayerID);
            return true;
        }

        /// <summary>Drops the whole stack: it leaves the inventory and its prefab (if any) appears beside the player.</summary>
        public virtual bool DropItem(InventoryItem item, int index, InventorySlot slot = null)
        {
            if (InventoryItem.IsNull(item)) { Error(slot, item, index); return false; }
            if (!item.Droppable || !item.Drop(PlayerID)) return false;
            bool here = index >= 0 && index < Content.Length && !InventoryItem.IsNull(Content[index]) && Content[index].ItemID == item.ItemID;
            int quantity = here ? Content[index].Quantity : item.Quantity;
            if (item.Prefab != null)
            {
                // it lands beside the owner of the item's target inventory (the library spawns it 1 to 2 units around
                // there), not under it to be picked again
                var target = item.TargetInventory(PlayerID);
                var owner = target != null && target.Owner != null ? target.Owner : Owner;
                var at = (owner != null ? owner.transform.position : transform.position) + new Vector3(1.5f, 0f, 0f);
                var dropped = Instantiate(item.Prefab, at, Quaternion.identity);
                var picker = dropped.GetComponent<ItemPicker>();
                if (picker != null) { picker.Quantity = quantity; picker.Initialization(); }
            }
            if (here) RemoveItem(index, quantity); else RemoveItemByID(item.ItemID, quantity);
            MMInventoryEvent.Trigger(MMInventoryEventType.Drop, slot, name, item, quantity, index, PlayerID);
            return true;
        }

        // ---------- events ----------
        /// <summary>Acts on events aimed at this inventory: Pick adds (a negative quantity removes), use/equip/unequip requests.</summary>
        public virtual void OnMMEvent(MMInventoryEvent e)
        {
            if (e.TargetInventoryName != name || e.PlayerID != PlayerID) return;
            switch (e.InventoryEventType)
            {
                case MMInventoryEventType.Pick:
                    if (InventoryItem.IsNull(e.EventItem)) return;
                    if (e.Quantity < 0) RemoveItemByID(e.EventItem.ItemID, -e.Quantity);
                    else if (e.EventItem.ForceSlotIndex) AddItemAt(e.EventItem, e.Quantity, e.EventItem.TargetIndex);
                    else AddItem(e.EventItem, e.Quantity);
                    break;
                case MMInventoryEventType.UseRequest: UseItem(e.EventItem, e.Index, e.Slot); break;
                case MMInventoryEventType.EquipRequest: EquipItem(e.EventItem, e.Index, e.Slot); break;
                case MMInventoryEventType.UnEquipRequest: UnEquipItem(e.EventItem, e.Index, e.Slot); break;
            }
        }

        public virtual void OnMMEvent(MMGameEvent e)
        {
            if (!Persistent) return;
            if (e.EventName == "Save") SaveInventory();
            else if (e.EventName == "Load") LoadSavedInventory();
        }

        // ---------- save and load ----------
        protected virtual string DetermineSaveName() => gameObject.name + "_" + PlayerID + _saveFileExtension;

        public virtual void SaveInventory()
        {
            var serialized = new SerializedInventory();
            FillSerializedInventory(serialized);
            MMSaveLoadManager.Save(serialized, DetermineSaveName(), _saveFolderName);
        }

        public virtual void LoadSavedInventory()
        {
            var serialized = (SerializedInventory)MMSaveLoadManager.Load(typeof(SerializedInventory), DetermineSaveName(), _saveFolderName);
            ExtractSerializedInventory(serialized);
            MMInventoryEvent.Trigger(MMInventoryEventType.InventoryLoaded, null, name, null, 0, 0, PlayerID);
        }

        protected virtual void FillSerializedInventory(SerializedInventory serializedInventory)
        {
            serializedInventory.InventoryName = name;
            serializedInventory.ContentType = new string[Content.Length];
            serializedInventory.ContentQuantity = new int[Content.Length];
            for (int i = 0; i < Content.Length; i++)
            {
                bool empty = InventoryItem.IsNull(Content[i]);
                serializedInventory.ContentType[i] = empty ? "" : Content[i].ItemID;
                serializedInventory.ContentQuantity[i] = empty ? 0 : Content[i].Quantity;
            }
        }

        /// <summary>Rebuilds the slots from a save (nothing happens for a missing save); items are found by ID.</summary>
        protected virtual void ExtractSerializedInventory(SerializedInventory serializedInventory)
        {
            if (serializedInventory?.ContentType == null) return;
            Content = new InventoryItem[serializedInventory.ContentType.Length];
            for (int i = 0; i < Content.Length; i++)
            {
                string id = serializedInventory.ContentType[i];
                if (string.IsNullOrEmpty(id)) continue;
                // The stub looks the ID up among InventoryItem instances already in memory, unlike
                // the library, which loads the item asset by ID from a Resources folder, so an
                // item not yet loaded is skipped here with a warning.
                var item = InventoryItem.FindByID(id);
                if (item == null) { Debug.LogWarning($"InventoryEngine: no item with ID {id} to load into {name}"); continue; }
                Content[i] = item.Copy();
                Content[i].Quantity = serializedInventory.ContentQuantity != null && i < serializedInventory.ContentQuantity.Length ? serializedInventory.ContentQuantity[i] : 1;
            }
        }
    }
}
