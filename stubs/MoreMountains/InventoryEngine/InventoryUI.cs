// Stand-in for MoreMountains.InventoryEngine's UI: InventoryDisplay (prints its inventory through `show`), InventorySlot, InventoryDetails and InventoryInputManager.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoreMountains.InventoryEngine
{
    /// <summary>Shows one inventory: a child slot object per inventory slot, named "&lt;inventory&gt;Slot&lt;index&gt;" (click it to select).</summary>
    public class InventoryDisplay : MonoBehaviour, MMEventListener<MMInventoryEvent>, IShown
    {
        public string TargetInventoryName = "MainInventory";
        public string PlayerID = "Player1";

        protected readonly List<InventorySlot> _slots = new List<InventorySlot>();
        public List<InventorySlot> SlotContainer => _slots;
        public Inventory TargetInventory => Inventory.FindInventory(TargetInventoryName, PlayerID);

        protected virtual void Start() => BuildSlots();
        protected virtual void Update() => BuildSlots();
        protected virtual void OnEnable() => this.MMEventStartListening<MMInventoryEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<MMInventoryEvent>();

        public virtual void OnMMEvent(MMInventoryEvent e)
        {
            if (e.TargetInventoryName == TargetInventoryName && e.PlayerID == PlayerID
                && (e.InventoryEventType == MMInventoryEventType.ContentChanged || e.InventoryEventType == MMInventoryEventType.InventoryLoaded))
                BuildSlots();
        }

        /// <summary>Keeps one slot object a slot of the inventory.</summary>
        protected virtual void BuildSlots()
        {
            var inv = TargetInventory;
            if (inv == null) return;
            _slots.RemoveAll(s => s == null);
            if (_slots.Count == 0) // slots copied along with an instantiated display
                foreach (var s in GetComponentsInChildren<InventorySlot>(true))
                    if (s.ParentInventoryDisplay == this && s.Index == _slots.Count) _slots.Add(s);
            while (_slots.Count < inv.Content.Length)
            {
                var go = new GameObject(TargetInventoryName + "Slot" + _slots.Count);
                go.transform.SetParent(transform, false);
                var slot = go.AddComponent<InventorySlot>();
                slot.Index = _slots.Count;
                slot.ParentInventoryDisplay = this;
                _slots.Add(slot);
            }
            while (_slots.Count > inv.Content.Length)
            {
                Destroy(_slots[_slots.Count - 1].gameObject);
                _slots.RemoveAt(_slots.Count - 1);
            }
        }

        /// <summary>Selects the first slot.</summary>
        public virtual void Focus()
        {
            BuildSlots();
            if (_slots.Count > 0) _slots[0].Select();
        }

        /// <summary>e.g. "inventory KoalaMainInventory: [0]* Coin x3 | [1] -" (* marks the selected slot).</summary>
        public string Show()
        {
            var inv = TargetInventory;
            if (inv == null) return $"inventory {TargetInventoryName}: (no such inventory)";
            var selected = InventorySlot.CurrentlySelected;
            var parts = inv.Content.Select((item, i) =>
            {
                string mark = selected != null && selected.ParentInventoryDisplay == this && selected.Index == i ? "*" : "";
                string label = InventoryItem.IsNull(item) ? "-" : $"{(string.IsNullOrEmpty(item.ItemName) ? item.ItemID : item.ItemName)} x{item.Quantity}";
                return $"[{i}]{mark} {label}";
            });
            return $"inventory {TargetInventoryName}: {string.Join(" | ", parts)}";
        }
    }

    /// <summary>A clickable slot: clicking selects it (Select then Click events); Use/Equip/UnEquip/Drop act on its item.</summary>
    public class InventorySlot : Button, IShown
    {
        public int Index;
        public InventoryDisplay ParentInventoryDisplay { get; set; }

        static InventorySlot _lastSelected;
        /// <summary>The slot the EventSystem has selected, or the last slot selected when there is no EventSystem.</summary>
        internal static InventorySlot CurrentlySelected
        {
            get
            {
                var es = EventSystem.current;
                if (es != null) return es.currentSelectedGameObject != null ? es.currentSelectedGameObject.GetComponent<InventorySlot>() : null;
                return _lastSelected != null ? _lastSelected : null;
            }
        }

        string IShown.Show() => null; // the display prints its slots

        Inventory TargetInventory => ParentInventoryDisplay != null ? ParentInventoryDisplay.TargetInventory : null;
        string InventoryName => ParentInventoryDisplay != null ? ParentInventoryDisplay.TargetInventoryName : "";
        string PlayerID => ParentInventoryDisplay != null ? ParentInventoryDisplay.PlayerID : "Player1";
        public InventoryItem Item
        {
            get { var inv = TargetInventory; return inv != null && Index >= 0 && Index < inv.Content.Length ? inv.Content[Index] : null; }
        }

        public override void OnPointerClick(PointerEventData e)
        {
            if (IsActive() && IsInteractable()) SlotClicked();
            base.OnPointerClick(e);
        }

        public virtual void SlotClicked()
        {
            Select();
            MMInventoryEvent.Trigger(MMInventoryEventType.Click, this, InventoryName, Item, 0, Index, PlayerID);
        }

        public override void Select()
        {
            base.Select();
            _lastSelected = this;
            MMInventoryEvent.Trigger(MMInventoryEventType.Select, this, InventoryName, Item, 0, Index, PlayerID);
        }

        public virtual bool Usable() => !InventoryItem.IsNull(Item) && Item.IsUsable;
        public virtual bool Equippable() => !InventoryItem.IsNull(Item) && Item.IsEquippable && TargetInventory.InventoryType == Inventory.InventoryTypes.Main;
        public virtual bool Unequippable() => !InventoryItem.IsNull(Item) && TargetInventory.InventoryType == Inventory.InventoryTypes.Equipment;
        public virtual bool Droppable() => !InventoryItem.IsNull(Item) && Item.Droppable;

        public virtual void Use() { if (Usable()) MMInventoryEvent.Trigger(MMInventoryEventType.UseRequest, this, InventoryName, Item, 0, Index, PlayerID); }
        public virtual void Equip() { if (Equippable()) MMInventoryEvent.Trigger(MMInventoryEventType.EquipRequest, this, InventoryName, Item, 0, Index, PlayerID); }
        public virtual void UnEquip() { if (Unequippable()) MMInventoryEvent.Trigger(MMInventoryEventType.UnEquipRequest, this, InventoryName, Item, 0, Index, PlayerID); }
        public virtual void Drop() { if (Droppable()) TargetInventory.DropItem(Item, Index, this); }
    }

    /// <summary>Shows the selected (or used) item's name, descriptions, quantity and icon; hides on an empty slot.</summary>
    public class InventoryDetails : MonoBehaviour, MMEventListener<MMInventoryEvent>
    {
        public string TargetInventoryName = "MainInventory";
        public string PlayerID = "Player1";
        /// <summary>Shows items of every inventory, not only TargetInventoryName's.</summary>
        public bool Global = false;
        public bool HideOnEmptySlot = true;
        public Image Icon;
        public Text Title;
        public Text ShortDescription;
        public Text Description;
        public Text Quantity;

        public bool Hidden { get; protected set; }
        protected CanvasGroup _canvasGroup;
        protected float _fadeDelay = 0.2f;

        protected virtual void Awake() => FindGroup();
        void FindGroup()
        {
            if (_canvasGroup != null) return;
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null) _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        protected virtual void Start()
        {
            FindGroup();
            if (HideOnEmptySlot) { _canvasGroup.alpha = 0f; Hidden = true; }
            else StartCoroutine(FillDetailFieldsWithDefaults(0f));
        }

        protected virtual void OnEnable() => this.MMEventStartListening<MMInventoryEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<MMInventoryEvent>();

        public virtual void OnMMEvent(MMInventoryEvent e)
        {
            if (!Global && e.TargetInventoryName != TargetInventoryName) return;
            if (e.PlayerID != PlayerID) return;
            switch (e.InventoryEventType)
            {
                case MMInventoryEventType.Select:
                case MMInventoryEventType.UseRequest:
                    DisplayDetails(e.EventItem);
                    break;
                case MMInventoryEventType.Drop:
                case MMInventoryEventType.InventoryCloses:
                    DisplayDetails(null);
                    break;
            }
        }

        public virtual void DisplayDetails(InventoryItem item)
        {
            FindGroup();
            if (InventoryItem.IsNull(item))
            {
                // Alpha is set at once in this stub, where the InventoryEngine version fades the
                // canvas group over _fadeDelay seconds; _fadeDelay is never read here.
                if (HideOnEmptySlot && !Hidden) { _canvasGroup.alpha = 0f; Hidden = true; }
                if (!HideOnEmptySlot) StartCoroutine(FillDetailFieldsWithDefaults(0f));
            }
            else
            {
                StartCoroutine(FillDetailFields(item, 0f));
                if (HideOnEmptySlot && Hidden) { _canvasGroup.alpha = 1f; Hidden = false; }
            }
        }

        protected virtual IEnumerator FillDetailFields(InventoryItem item, float initialDelay)
        {
            yield return new WaitForSeconds(initialDelay);
            if (Title != null) Title.text = item.ItemName;
            if (ShortDescription != null) ShortDescription.text = item.ShortDescription;
            if (Description != null) Description.text = item.Description;
            if (Quantity != null) Quantity.text = item.Quantity.ToString();
            if (Icon != null) Icon.sprite = item.Icon;
            if (HideOnEmptySlot && !Hidden && item.Quantity == 0) { _canvasGroup.alpha = 0f; Hidden = true; }
        }

        protected virtual IEnumerator FillDetailFieldsWithDefaults(float initialDelay)
        {
            yield return new WaitForSeconds(initialDelay);
            // Fields are blanked here, where the InventoryEngine version fills them from its
            // DefaultTitle, DefaultShortDescription, DefaultDescription, DefaultQuantity and
            // DefaultIcon fields, which this stub lacks.
            if (Title != null) Title.text = "";
            if (ShortDescription != null) ShortDescription.text = "";
            if (Description != null) Description.text = "";
            if (Quantity != null) Quantity.text = "";
            if (Icon != null) Icon.sprite = null;
        }
    }

    /// <summary>Opens and closes an inventory panel with its key and acts on the selected slot with the action keys
    /// while open (key names as the console's `key` command takes them).</summary>
    public class InventoryInputManager : MonoBehaviour
    {
        /// <summary>The panel shown while the inventory is open (alpha 1) and hidden while closed (alpha 0).</summary>
        public CanvasGroup TargetInventoryContainer;
        public InventoryDisplay TargetInventoryDisplay;
        public string ToggleInventoryKey = "I";
        public string CancelKey = "Escape";
        public string UseKey = "End";
        public string EquipKey = "Home";
        public string EquipOrUseKey = "Space";
        public string DropKey = "Delete";
        /// <summary>Customised: while false the toggle key does not open the inventory.</summary>
        public bool canOpenInventory = true;
        /// <summary>Raised when the inventory closes.</summary>
        public UnityEvent OnClose = new UnityEvent();

        public bool InventoryIsOpen { get; protected set; }
        public InventorySlot CurrentlySelectedInventorySlot => InventorySlot.CurrentlySelected;

        public void SetCanOpenInventory(bool canOpen) => canOpenInventory = canOpen;

        protected virtual void Start() => SetContainer(false);

        protected virtual void Update()
        {
            if (Input.GetKeyDown(ToggleInventoryKey))
            {
                if (InventoryIsOpen) CloseInventory();
                else if (canOpenInventory) OpenInventory();
                return;
            }
            if (!InventoryIsOpen) return;
            if (Input.GetKeyDown(CancelKey)) { CloseInventory(); return; }
            var slot = CurrentlySelectedInventorySlot;
            if (slot == null) return;
            if (Input.GetKeyDown(UseKey)) slot.Use();
            else if (Input.GetKeyDown(EquipKey)) { if (slot.Unequippable()) slot.UnEquip(); else slot.Equip(); }
            else if (Input.GetKeyDown(EquipOrUseKey)) { if (slot.Equippable()) slot.Equip(); else if (slot.Usable()) slot.Use(); else if (slot.Unequippable()) slot.UnEquip(); }
            else if (Input.GetKeyDown(DropKey)) slot.Drop();
        }

        public virtual void ToggleInventory()
        {
            if (InventoryIsOpen) CloseInventory(); else OpenInventory();
        }

        public virtual void OpenInventory()
        {
            SetContainer(true);
            if (TargetInventoryDisplay != null) TargetInventoryDisplay.Focus();
            MMInventoryEvent.Trigger(MMInventoryEventType.InventoryOpens, null, DisplayName, null, 0, 0, DisplayPlayer);
        }

        public virtual void CloseInventory()
        {
            SetContainer(false);
            OnClose.Invoke();
            MMInventoryEvent.Trigger(MMInventoryEventType.InventoryCloses, null, DisplayName, null, 0, 0, DisplayPlayer);
        }

        string DisplayName => TargetInventoryDisplay != null ? TargetInventoryDisplay.TargetInventoryName : "";
        string DisplayPlayer => TargetInventoryDisplay != null ? TargetInventoryDisplay.PlayerID : "Player1";

        void SetContainer(bool open)
        {
            InventoryIsOpen = open;
            if (TargetInventoryContainer == null) return;
            // The panel switches at once in this stub, where the InventoryEngine input manager
            // fades its canvas group in and out.
            TargetInventoryContainer.alpha = open ? 1f : 0f;
            TargetInventoryContainer.interactable = open;
            TargetInventoryContainer.blocksRaycasts = open;
        }
    }
}
