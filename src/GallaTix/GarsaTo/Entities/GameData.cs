/*
 * Holds serializable save-state records. GameData gathers both currencies, the obtained, picked
 * and chest lists, mission progress and the player's stats. Each nested class stores one id or
 * name with a count, a flag or an int status.
 */
using System.Collections.Generic;

namespace GallaTix.GarsaTo.Entities
{
    [System.Serializable]
    public class GameData
    {
        public int money = 0;
        public int orcMoney = 0;
        public List<ItemObtained> obtainedItems = new List<ItemObtained>();
        public List<ItemPicked> pickedItems = new List<ItemPicked>();
        public List<ChestStoredData> chests = new List<ChestStoredData>();
        /// <summary>
        /// Unlike the lists above, this field has no initializer, so new GameData() leaves it null.
        /// </summary>
        public MissionsData missionsData;
        /// <summary>
        /// New saves start with 360 elapsed time, 30 health, attack 2 and defense 1.
        /// </summary>
        public float timeElapsed = 360f;
        public float health = 30;
        public float attackLevel = 2f;
        public float defenseLevel = 1f;
    }
    [System.Serializable]
    public class ItemObtained
    {
        public string itemId;
        public int quantity;

        public ItemObtained()
        {
            
        }
        public ItemObtained(string itemId, int quantity)
        {
            this.itemId = itemId;
            this.quantity = quantity;
        }
    }

    [System.Serializable]
    public class MissionsData
    {
        public List<StoredMission> missions;
        public List<NPCStoredData> npcs;

        public MissionsData()
        {
            missions = new List<StoredMission>();
            npcs = new List<NPCStoredData>();
        }
    }
     [System.Serializable]
    public class StoredMission
    {
        public string missionId;  
        public int missionStatus;
    }
    [System.Serializable]
    public class NPCStoredData
    {
        public string id;
        public string missionId;  
        /// <summary>
        /// NPC.GetNPCState writes (int)NPCState here: 0 FirstDialoge, 1 WaitingForItemsToComplete,
        /// 2 StandBy.
        /// </summary>
        public int status;
    }

    [System.Serializable]
    public class ItemPicked
    {
        public string name;
        public bool picked;
    }
    [System.Serializable]
    public class ChestStoredData
    {
        public string name;
        public bool isOpened;
    }
    
}
