/*
 * Chest that grants its reward once when interacted with, shows what was obtained for a while, and
 * persists its opened state. Interact either pays a random coin amount or raises an inventory pick
 * event, and both routes end in ChestInteracting. That method flips the sprite, shows the obtained
 * canvas, posts an action record, starts a timer and saves. The chest listens for TimeCounterEvent
 * only from opening until the timer ends, when HideItemPicked hides the canvas. ChestEvent
 * notifications report opening, saving and a full inventory, and OnLoad replays a saved opened
 * state through SetOpened.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using GallaTix.GarsaTo.Handlers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.Gameplay
{
    //Chest cofre que da items al abrirse
    public class Chest : MMPersistentBase, IInteractor, IMinimapInsides, MMEventListener<TimeCounterEvent>
    {
        [Header("Item")]
        [SerializeField] private InventoryItem itemToGive;
        /// <summary>
        /// Quantity handed to the inventory pick; for coin chests, Interact overwrites it with the
        /// random amount.
        /// </summary>
        [SerializeField] private int itemQuantity;
        /// <summary>
        /// Bounds for the integer Random.Range, where maxCoins is exclusive: 5 and 10 give 5 to 9
        /// coins.
        /// </summary>
        [SerializeField] private int minCoins;
        [SerializeField] private int maxCoins;

        [Header("Components")]
        [SerializeField] private SpriteRenderer m_SpriteRenderer;
        [SerializeField] private GameObject obtainedCanvas;
        [SerializeField] private Image obtainedItem;
        [SerializeField] private Text quantityText;
        [SerializeField] private Sprite openedSprite;
        [SerializeField] private Sprite closedSprite;
        [SerializeField] private SpriteRenderer minimapIcon;
        [SerializeField] private Transform chestLight;

        [Header("Audio Effects")]
        [SerializeField] private AudioSource audioSource = null;
        [SerializeField] private AudioClip audioClip = null;

        [Header("Debug")]
        [MMReadOnly][SerializeField] private bool isUsed = false;

        public bool IsUsed => isUsed;

        /// <summary>
        /// Per-chest timer; OnMMEvent compares the event sender to it, so another chest's timer
        /// never hides this chest's canvas.
        /// </summary>
        private TimerCounter _timerCounter;
        private Inventory _currentInventory;

        void Awake()
        {
            _timerCounter  = new TimerCounter();
            _openChest = false;
        }

        void Start()
        {
            _currentInventory = Inventory.FindInventory("KoalaMainInventory", "Player1");
            // The sprite shown at Start is recorded as the closed look that Restart puts back.
            closedSprite = m_SpriteRenderer.sprite;
            obtainedCanvas.SetActive(false);
            SetActiveMinimapIcon(false);

        }

        private bool _openChest = false;

        void Update()
        {
            // The timer advances only after the chest is opened, and stops when HideItemPicked
            // clears the flag.
            if (_openChest) _timerCounter.UpdateTimer();
        }

        /// <summary>
        /// Shows the opened look and reports it without granting anything, as when a saved opened
        /// state is loaded.
        /// </summary>
        public void SetOpened()
        {
            isUsed = true;
            gameObject.SetActive(true);
            m_SpriteRenderer.sprite = openedSprite;
            SetActiveChestLight(false);
            UpdateChestCounter();
        }

        private void UpdateChestCounter() 
        {
            ChestActionType isUsedAction;
            // isUsed is already true on every path that reaches here, so this always sends Open.
            isUsedAction = isUsed switch
            {
                true => ChestActionType.Open,
                false => ChestActionType.Closed,
            };
            ChestEvent.Trigger(this, isUsedAction);
        }

        private void ChestOpenedAndSave()
        {
            OnSave();
            ChestEvent.Trigger(this, ChestActionType.OpenSave);
        }

        public void Interact()
        {
            if (isUsed) return;
            string targetInventoryName = itemToGive.TargetInventoryName;
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            string itemId = itemToGive.ItemID;
            _currentInventory = Inventory.FindInventory(targetInventoryName, playerID);
            // IsFull matters only for non-coin items, because coins go to MoneyHandler instead of
            // the inventory.
            bool currentInventoryIsFull = _currentInventory.IsFull;

            if(itemId == "Coin") 
            {
                itemQuantity = Random.Range(minCoins, maxCoins);
                MoneyHandler.AddMoneyToPlayer(itemQuantity, ItemSourceType.Pickable);
                ChestInteracting();
            }
            else if (currentInventoryIsFull) 
            {
                // A full inventory leaves isUsed false, so the chest can be opened again once
                // space is freed.
                ChestEvent.Trigger(this, ChestActionType.InventoryFilled);
                return;
            }
            else 
            {
                // The pick event carries the target inventory name, the item and itemQuantity for
                // the player at index 0.
                MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, _currentInventory.name, itemToGive, itemQuantity, 0,
                   LevelManager.Instance.Players[0].PlayerID, ItemSourceType.Pickable);
                ChestInteracting();
            }
        }

        private void ChestInteracting() 
        {
            isUsed = true;
            _openChest = true;
            m_SpriteRenderer.sprite = openedSprite;
            obtainedCanvas.SetActive(true);
            obtainedItem.sprite = itemToGive.Icon;
            string dataRequest = JsonUtility.ToJson(new ActionData { type = "Chest", action = "Open", scene = SceneManager.GetActiveScene().name, save_id = GameDataSaveLoaderController.SaveId });
            ApiManager.Instance.PostRequest("actions", dataRequest, response => { return; }, true);
            // Starts listening for TimeCounterEvent, the event this type implements; when the
            // counter started with 4 raises TimerEnded, HideItemPicked stops listening again.
            this.MMEventStartListening();
            _timerCounter.StartCounting(4);
            audioSource.PlayOneShot(audioClip);
            SetActiveChestLight(false);
            ChestOpenedAndSave();
        }

        private void HideItemPicked() 
        {
            _openChest = false;
            this.MMEventStopListening();
            // Listening is stopped before the canvas checks, so a missing or already hidden canvas
            // still ends it.
            if (obtainedCanvas == null) return;
            else if(!obtainedCanvas.activeInHierarchy) return;
            obtainedCanvas.SetActive(false);
        }

        private void SetActiveChestLight(bool isActive) 
        {
            chestLight.gameObject.SetActive(isActive);
        }

        [ContextMenu("Reset")]
        public void Restart()
        {
            m_SpriteRenderer.sprite = closedSprite;
            isUsed = false;
        }

        public void SetActiveInside(bool isActive)
        {
            SetActiveMinimapIcon(isActive);
        }

        private void SetActiveMinimapIcon(bool isActive)
        {
            minimapIcon.gameObject.SetActive(isActive);
        }

        public override string OnSave()
        {
            ChestData data = new ChestData();
            data.isUsedSaved = isUsed;
            return JsonUtility.ToJson(data);
        }

        public override void OnLoad(string data)
        {
            // A null string means nothing was saved, so the chest keeps its scene state.
            if (data == null) return;
            ChestData chestData = JsonUtility.FromJson<ChestData>(data);
            isUsed = chestData.isUsedSaved;
            // SetOpened also turns the light off and raises an Open ChestEvent.
            if (isUsed) SetOpened();
        }

        public void OnMMEvent(TimeCounterEvent eventType)
        {
            if (eventType.EventSender != _timerCounter) return;
            if (eventType.EventType == TimeCounterTypes.TimerEnded) HideItemPicked();
        }
    }
}
