/*
 * Saves and restores one game snapshot as a JSON string under the PlayerPrefs key DATA_KEY. Awake
 * reads the stored snapshot or starts a blank GameData. Start then waits for the first frame to
 * end and pushes the snapshot into the scene in this order: attack level and inventory on the
 * player, opened chests, missions and NPCs, then picked-up items. SaveAllGame goes the other way:
 * it rebuilds GameData from the live scene and overwrites the key. Chests and pickables are
 * matched between save and scene by GameObject name only, so renaming or duplicating those objects
 * changes what is restored.
 */
using System.Collections;
using System.Collections.Generic;
using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Gameplay;
using GallaTix.GarsaTo.UI;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;
using Inventory = MoreMountains.InventoryEngine.Inventory;

namespace GallaTix.GarsaTo.Handlers
{
    public class LocalStorageHandler : MonoBehaviour
    {
        [SerializeField] private List<InventoryItem> availableItems;
        [SerializeField] private TimeOfDayHandler timeOfDayHandler;
        [SerializeField] private MoneyHandler moneyHandler;
        [SerializeField] private MissionsManager missionsManager;
        [SerializeField] private Inventory inventory;
        [SerializeField] private EquipablesHandler equipablesHandler;
        [SerializeField] private UI_Quests uiQuests;

        [Header("Component Parents")]
        [SerializeField] private Transform chestsParent;
        [SerializeField] private Transform npcsParent;
        [SerializeField] private Transform pickableItemsParent;

        /// <summary>
        /// Assigned only in LoadPlayerFeatures, and read by SavePlayerAttributes, so saving relies
        /// on Start's load having run first.
        /// </summary>
        private CharacterBattle characterBattle;
        private Health playerHealth;

        private GameData gameData;
        
        public const string DATA_KEY = "Player_Data";
        
        void Awake()
        {
            // The early return means a fresh GameData is created only when nothing has been stored
            // under the key.
            if (PlayerPrefs.HasKey(DATA_KEY))
            {
                string data = PlayerPrefs.GetString(DATA_KEY);
                gameData = JsonUtility.FromJson<GameData>(data);
                Debug.Log("Loading data: " + data);
                return;
            }

            // Create a new one
            gameData = new GameData();
        }

        [ContextMenu("Clear saved data")]
        public void ClearSavedData()
        {
            // Only the stored key is removed; the gameData already in memory stays, so this
            // session keeps using it and the next SaveAllGame writes it back.
            PlayerPrefs.DeleteKey(DATA_KEY);
        }

        IEnumerator Start()
        {
            // Waiting for the end of the first frame lets other components finish their Start
            // before the inventory owner and scene objects are touched.
            yield return new WaitForEndOfFrame();
            LoadPlayerFeatures();
            LoadChests();
            missionsManager.LoadMission(gameData.missionsData, npcsParent);

            LoadCollectables();
        }

        private void LoadPlayerFeatures()
        {
            playerHealth = inventory.Owner.GetComponent<Health>();
            characterBattle = inventory.Owner.GetComponent<CharacterBattle>();
            characterBattle.ChangeDamageDoneByWeapon(gameData.attackLevel);
            
            foreach (ItemObtained item in gameData.obtainedItems)
            {
                // Saved IDs with no matching entry in availableItems are skipped rather than
                // stopping the load.
                InventoryItem availableItem = availableItems.Find(i => i.ItemID == item.itemId);
                
                if(availableItem == null) continue;

                // Items that equipablesHandler reports as default items are left out of the
                // inventory add; all others are added with their saved quantity.
                if (!equipablesHandler.HasDefaultItem(availableItem.ItemID, out InventoryItem equipableItem))
                {
                    inventory.AddItem(availableItem, item.quantity);
                }
            }
        }

        private void LoadChests()
        {
            // Passing true includes inactive chests, so a chest that is hidden at load time is
            // still matched by name.
            List<Chest> chestsAux = new List<Chest>(chestsParent.GetComponentsInChildren<Chest>(true));
            foreach (ChestStoredData chest in gameData.chests)
            {
                Chest storedChest = chestsAux.Find(c => c.name == chest.name);
                // A chest is opened only when it was saved as opened and is not already used; with
                // duplicate names, Find takes the first match.
                if (storedChest != null && chest.isOpened && !storedChest.IsUsed)
                {
                    storedChest.SetOpened();
                }
            }
        }

        private void LoadCollectables()
        {
            List<PickableItem> itemsAux = new List<PickableItem>(pickableItemsParent.GetComponentsInChildren<PickableItem>(true));
            foreach (ItemPicked itemPicked in gameData.pickedItems)
            {
                PickableItem storedItem = itemsAux.Find(p => p.name == itemPicked.name);
                if (storedItem != null && itemPicked.picked)
                {
                    storedItem.SetPicked();
                }
            }
        }

        public void SaveAllGame()
        {
            // Because this starts from a new GameData, anything the five save steps below do not
            // write is dropped rather than carried over from the loaded snapshot.
            gameData = new GameData();
            
            SavePlayerAttributes();

            SaveInventoryItems();
        
            SaveCollectables();
        
            SaveChests();
            
            SaveMissions();
            
            // The second argument pretty-prints the JSON, which only affects the stored string and
            // the debug log.
            string data = JsonUtility.ToJson(gameData, true);
            
            PlayerPrefs.SetString(DATA_KEY, data);
            
            uiQuests.ShowQuestMessage("Juego Guardado", 2f);
            
            Debug.Log("Data Saved: " + data);
        }

        private void SavePlayerAttributes()
        {
            gameData.money = moneyHandler.CoinsQuantity;
            gameData.timeElapsed = timeOfDayHandler.ElapsedTime;
            gameData.health = playerHealth.CurrentHealth;
            gameData.attackLevel = characterBattle.DamageLevel;
        }

        private void SaveInventoryItems()
        {
            // Null slots and zero-quantity stacks are skipped; a stack split over several slots
            // gives one entry per slot, and each entry is added again on load.
            foreach (InventoryItem item in inventory.Content)
            {
                if(item == null) continue;
                if(item.Quantity <= 0) continue;
                
                gameData.obtainedItems.Add(new ItemObtained(item.ItemID, item.Quantity));
            }
        }
    
    private void SaveCollectables()
        {
            // Every pickable is stored with its current flag, picked or not, but LoadCollectables
            // only acts on entries whose picked flag is true.
            List<PickableItem> itemsAux = new List<PickableItem>(pickableItemsParent.GetComponentsInChildren<PickableItem>(true));
            foreach (PickableItem item in itemsAux)
            {
                ItemPicked itemPicked = new ItemPicked();
                itemPicked.name = item.name;
                itemPicked.picked = item.IsPicked;
                
                gameData.pickedItems.Add(itemPicked);
            }
        }

        private void SaveChests()
        {
            List<Chest> chestsAux = new List<Chest>(chestsParent.GetComponentsInChildren<Chest>(true));
            foreach (Chest chest in chestsAux)
            {
                ChestStoredData chestStoredData = new ChestStoredData();
                
                chestStoredData.name = chest.name;
                // IsUsed is stored as isOpened, the flag that LoadChests tests.
                chestStoredData.isOpened = chest.IsUsed;
                
                gameData.chests.Add(chestStoredData);
            }
        }

        private void SaveMissions()
        {
            gameData.missionsData =  missionsManager.GetMissionsData();

            // Without the true argument only active NPCs are returned, so inactive NPCs are not
            // saved.
            List<NPC> npcsAux = new List<NPC>(npcsParent.GetComponentsInChildren<NPC>());
            foreach (NPC npc in npcsAux)
            {
                NPCStoredData npcStoredData = npc.GetNPCState();
                
                // NPC states are appended to the missionsData object just returned by
                // missionsManager; LoadMission later receives it together with npcsParent.
                gameData.missionsData.npcs.Add(npcStoredData);
            }
        }
    }
}
