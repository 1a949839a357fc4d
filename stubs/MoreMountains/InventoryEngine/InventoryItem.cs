// Stand-in for MoreMountains.InventoryEngine's InventoryItem (item definitions and their virtual use/equip/pick/drop hooks), ItemClasses and the shipped ArmorItem/BaseItem.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.InventoryEngine
{
    public enum ItemClasses { Neutral, Weapon, Armor }

    [Serializable]
    public class InventoryItem : ScriptableObject
    {
        public string ItemID;
        public string TargetInventoryName = "MainInventory";
        public bool ForceSlotIndex = false;
        public int TargetIndex = 0;
        public bool Usable = false;
        public bool Consumable = true;
        public int ConsumeQuantity = 1;
        public bool Equippable = false;
        public bool Droppable = true;
        public int Quantity = 1;
        public string ItemName;
        public string ShortDescription;
        public string Description;
        public Sprite Icon;
        public GameObject Prefab;
        public int MaximumStack = 1;
        /// <summary>Most units of this item one inventory holds; 0 or less means no limit.</summary>
        public int MaximumQuantity = 0;
        public ItemClasses ItemClass;
        public string TargetEquipmentInventoryName;
        /// <summary>Customised: the item's price in the game's stores.</summary>
        public int PrizeInStore;

        // Every item made (asset or copy) is known here, so a loaded save can find the item of an ID.
        static readonly List<WeakReference<InventoryItem>> _all = new List<WeakReference<InventoryItem>>();
        [NonSerialized] bool _isCopy;

        public InventoryItem() { lock (_all) { if (_all.Count > 256) _all.RemoveAll(w => !w.TryGetTarget(out _)); _all.Add(new WeakReference<InventoryItem>(this)); } }

        /// <summary>The item (not an inventory's copy, when there is one) with that ID.</summary>
        internal static InventoryItem FindByID(string id)
        {
            InventoryItem copy = null;
            lock (_all)
                foreach (var w in _all)
                    if (w.TryGetTarget(out var item) && !item.destroyed && item.ItemID == id)
                    {
                        if (!item._isCopy) return item;
                        copy ??= item;
                    }
            return copy;
        }

        public virtual bool IsUsable => Usable;
        public virtual bool IsEquippable => Equippable;

        public static bool IsNull(InventoryItem item) => item == null || string.IsNullOrEmpty(item.ItemID);

        /// <summary>A separate instance with the same values and name, as held in inventory slots.</summary>
        public virtual InventoryItem Copy()
        {
            var clone = Instantiate(this);
            clone.name = name;
            clone._isCopy = true;
            return clone;
        }

        public virtual Inventory TargetInventory(string playerID) =>
            string.IsNullOrEmpty(TargetInventoryName) ? null : Inventory.FindInventory(TargetInventoryName, playerID);
        public virtual Inventory TargetEquipmentInventory(string playerID) =>
            string.IsNullOrEmpty(TargetEquipmentInventoryName) ? null : Inventory.FindInventory(TargetEquipmentInventoryName, playerID);

        public virtual bool Pick(string playerID) => true;
        public virtual bool Use(string playerID) => true;
        public virtual bool Equip(string playerID) => true;
        public virtual bool UnEquip(string playerID) => true;
        public virtual bool Drop(string playerID) => true;
    }

    /// <summary>The library's plain demo item.</summary>
    [Serializable]
    public class BaseItem : InventoryItem { }

    /// <summary>The library's armor item: which armor the wearer shows.</summary>
    [Serializable]
    public class ArmorItem : InventoryItem
    {
        public int ArmorIndex;
    }
}
