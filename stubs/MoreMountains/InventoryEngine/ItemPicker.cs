// Stand-in for MoreMountains.InventoryEngine's ItemPicker: a pickup that puts its item into the picker's inventory through a Pick event.
using System.Reflection;
using UnityEngine;

namespace MoreMountains.InventoryEngine
{
    public class ItemPicker : MonoBehaviour
    {
        public InventoryItem Item;
        /// <summary>Units given by this picker; a negative quantity takes units away.</summary>
        public int Quantity = 1;
        public bool PickableIfInventoryIsFull = false;
        public bool DisableObjectWhenDepleted = true;

        public int RemainingQuantity { get => _remainingQuantity; set => _remainingQuantity = value; }
        protected int _remainingQuantity;
        protected int _pickedQuantity;
        protected Inventory _targetInventory;
        protected bool _initialized;

        protected virtual void Start() => Initialization();

        public virtual void Initialization()
        {
            RemainingQuantity = Quantity;
            _initialized = true;
        }

        /// <summary>Picked when the player walks in: a collider whose own object is tagged Player or carries a player Character component.</summary>
        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider == null || InventoryItem.IsNull(Item)) return;
            if (!IsPlayer(collider.gameObject, out string playerID)) return;
            Pick(Item.TargetInventoryName, playerID);
        }

        public virtual void Pick() => Pick(Item != null ? Item.TargetInventoryName : null);

        public virtual void Pick(string targetInventoryName, string playerID = "Player1")
        {
            FindTargetInventory(targetInventoryName, playerID);
            if (_targetInventory == null) return;
            if (!Pickable()) { PickFail(); return; }
            DetermineMaxQuantity();
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, targetInventoryName, Item, _pickedQuantity, 0, playerID);
            if (Item.Pick(playerID))
            {
                RemainingQuantity -= _pickedQuantity;
                PickSuccess();
                DisableObjectIfNeeded();
            }
        }

        public virtual void FindTargetInventory(string targetInventoryName, string playerID = "Player1")
        {
            if (!_initialized) Initialization();
            _targetInventory = string.IsNullOrEmpty(targetInventoryName) ? null : Inventory.FindInventory(targetInventoryName, playerID);
        }

        /// <summary>False once the picker is used up, or when nothing of the item fits (unless PickableIfInventoryIsFull).</summary>
        public virtual bool Pickable()
        {
            if (InventoryItem.IsNull(Item) || RemainingQuantity == 0) return false;
            if (RemainingQuantity < 0 || PickableIfInventoryIsFull) return true;
            return _targetInventory != null && _targetInventory.SpaceFor(Item) > 0;
        }

        /// <summary>Sets how many units this pick gives: what remains, limited to what fits.</summary>
        protected virtual void DetermineMaxQuantity()
        {
            _pickedQuantity = RemainingQuantity;
            if (_pickedQuantity > 0 && !PickableIfInventoryIsFull && _targetInventory != null)
                _pickedQuantity = Mathf.Min(_pickedQuantity, _targetInventory.SpaceFor(Item));
        }

        protected virtual void PickSuccess() { }
        protected virtual void PickFail() { }

        protected virtual void DisableObjectIfNeeded()
        {
            if (DisableObjectWhenDepleted && RemainingQuantity == 0) gameObject.SetActive(false);
        }

        // No hard dependency on TopDownEngine: a "Character" is found by type name, its PlayerID by reflection.
        static bool IsPlayer(GameObject go, out string playerID)
        {
            playerID = "Player1";
            Component character = null;
            foreach (var c in go.GetComponents<Component>())
                if (IsCharacter(c.GetType())) { character = c; break; }
            if (character == null) return go.CompareTag("Player");
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (character.GetType().GetField("CharacterType", flags)?.GetValue(character)?.ToString() is string type && type != "Player") return false;
            object id = character.GetType().GetField("PlayerID", flags)?.GetValue(character) ?? character.GetType().GetProperty("PlayerID", flags)?.GetValue(character);
            if (id is string s && s.Length > 0) playerID = s;
            return true;
        }

        static bool IsCharacter(System.Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Name == "Character") return true;
            return false;
        }
    }
}
