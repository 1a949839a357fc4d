/*
 * Defines mission configuration. A Mission groups NPCData entries with a completion event. Each
 * NPCData lists its dialogue sets, the items it gives and requires, and the scene objects it
 * enables or disables as it advances.
 */
using System.Collections.Generic;
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.Events;

namespace GallaTix.GarsaTo.Entities
{
    public enum MissionStatus { StandBy, InProgress, Completed }

    [System.Serializable]
    public class ItemToComplete
    {
        public InventoryItem item;
        /// <summary>
        /// NPC counts the requirement as met when the inventory holds at least this many of the
        /// item.
        /// </summary>
        public int quantity;
    }

    [System.Serializable]
    public class NPCData
    {
        public string id;
        public NPC npc;
        public bool isSingle;
        public List<string> mainDialogues;
        public List<string> permanentDialog;
        public List<string> endDialog;
        public string missionTitle;
        public List<InventoryItem> givenItems;
        public List<ItemToComplete> itemsToComplete;
        public List<InventoryItem> givenItemsAfterCompleteMission;
        public List<GameObject> objectsToEnable;
        public List<GameObject> objectsToDisable;
        [Space]
        public List<string> idNextNPCs;

    }
    [System.Serializable]
    public class Mission
    {
        /// <summary>
        /// StandBy (0) is this property's default value.
        /// </summary>
        public MissionStatus Status { get; set; }
        public string missionId;
        public List<NPCData> npcs;
        public UnityEvent onMissionCompleted;
    }
}
