/*
 * Drives the main mission chain, running one mission at a time from the mainMissions list. Each
 * mission's NPCs are wired to this manager's callbacks as they become active, and the chain moves
 * to the next mission when an NPC reports no further interactors. LoadMission is the entry point:
 * it either starts fresh or restores the in-progress mission and saved NPC states. GetMissionsData
 * writes mission statuses back in list order. missionIndex and currentMission are the shared state
 * that StartMission and SetNextInteractor advance together.
 */
using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GallaTix.GarsaTo.Handlers
{
    public class MissionsManager : MonoBehaviour
    {
        [SerializeField]
        private List<Mission> mainMissions;
        [SerializeField]
        private QuestsManager quests;
        public event Action<bool> OnTalkWithNPC;

        [SerializeField]
        private ItemPicker itemPicker;
        [SerializeField]
        private Inventory gameInventory;
        private Mission currentMission;
        [SerializeField]
        private MissionLog missionLog;
        /// <summary>
        /// Index into mainMissions of the current mission; it can reach mainMissions.Count after
        /// the last mission completes.
        /// </summary>
        private int missionIndex;
        [SerializeField]
        private UnityEngine.UI.Image controlStatusMission;
        private void SetupNPCs(Transform npcsParent)
        {
            // The true argument includes inactive NPCs, so their talk events are forwarded too.
            List<NPC> npcs = new List<NPC>(npcsParent.GetComponentsInChildren<NPC>(true));
            foreach (NPC npc in npcs)
            {
                // Re-raises each NPC's talk notification through this manager's own OnTalkWithNPC
                // event.
                npc.OnTalkWithNPC += talking => OnTalkWithNPC?.Invoke(talking);
            }
        }
        public void LoadMission(MissionsData missionsData, Transform npcsParent)
        {
            SetupNPCs(npcsParent);
            if (missionsData == null)
            {
                missionIndex = 0;
                controlStatusMission.fillAmount = 0;
                StartMission(missionIndex);
            }
            else
            {
                // The restored index is the entry's position in missionsData.missions, which lines
                // up with mainMissions because GetMissionsData writes entries in that order. If no
                // entry is InProgress, no mission is started here.
                int missionIndexCounter = 0;
                foreach (var mi in missionsData.missions)
                {
                    if (mi.missionStatus == (int)MissionStatus.InProgress)
                    {
                        missionIndex = missionIndexCounter;
                        StartMission(missionIndex);
                        break;
                    }
                    else
                    {
                        missionIndexCounter++;
                    }
                }
                foreach (NPCStoredData npcData in missionsData.npcs)
                {
                    Mission mission = mainMissions.Find(m => m.missionId == npcData.missionId);
                    NPCData interactorData = mission?.npcs.Find(n => n.id == npcData.id);
                    if (interactorData != null)
                    {
                        NPCState lastSavedState = (NPCState)npcData.status;
                        interactorData.npc.Clear();
                        // Removing the handler first keeps it from being attached twice when
                        // StartMission has already wired this NPC.
                        interactorData.npc.MainDialogFinished -= OnMainDialogFinished;
                        interactorData.npc.OnMessageShown += MessageShown;
                        interactorData.npc.OnRolePlayed += SetNextInteractor;
                        interactorData.npc.SetData(mission.missionId, interactorData, itemPicker, gameInventory);
                        // Hooked after SetData, as in StartMission and SetNextInteractor: a restored
                        // state past the first talk appends the log now, otherwise that talk's end does.
                        interactorData.npc.MainDialogFinished += OnMainDialogFinished;
                        interactorData.npc.SetInitialState(lastSavedState);
                    }
                    else
                    {
                        // mission is null here when the stored mission id matches no main mission.
                        Debug.LogWarning($"NPC with id {npcData.id} is not registered in mission {mission?.missionId}");
                    }
                }
            }
        }
        private void UpdateBarStatusMission()
        {

        }
        /// <summary>
        /// Example: three main missions with the second in progress save as three entries with
        /// InProgress at index 1, which LoadMission turns back into missionIndex 1.
        /// </summary>
        public MissionsData GetMissionsData()
        {
            MissionsData missionsData = new MissionsData();
            foreach (Mission m in mainMissions)
            {
                StoredMission mData = new StoredMission();
                mData.missionId = m.missionId;
                mData.missionStatus = (int)m.Status;
                missionsData.missions.Add(mData);
            }
            return missionsData;
        }
        private void StartMission(int missionIndex)
        {
            // Example: with three missions, completing index 2 raises missionIndex to 3, which
            // lands here and starts nothing.
            if (missionIndex >= mainMissions.Count)
            {
                Debug.LogWarning($"Mission {missionIndex} has not been added yet");
                return;
            }
            currentMission = mainMissions[missionIndex];
            currentMission.Status = MissionStatus.InProgress;
            Debug.Log($"<Color='cyan'>Start mission: {currentMission.missionId}</Color>");
            // Only the first NPC is wired when a mission starts; the others are wired by
            // SetNextInteractor as earlier NPCs name them. The mission needs at least one NPC
            // entry.
            NPCData firstInteractor = currentMission.npcs[0];
            firstInteractor.npc.Clear();            
            firstInteractor.npc.OnMessageShown += MessageShown;
            firstInteractor.npc.OnRolePlayed += SetNextInteractor;
            firstInteractor.npc.SetData(currentMission.missionId, firstInteractor, itemPicker, gameInventory);
            firstInteractor.npc.MainDialogFinished += OnMainDialogFinished;
        }

        private void OnMainDialogFinished(string missionTitle, NPC currentNPC)
        {
            // Unhooks itself, so each wiring of an NPC appends the mission title to the log once.
            currentNPC.MainDialogFinished -= OnMainDialogFinished;
            missionLog.AppendText(missionTitle);
        }
        private void SetNextInteractor(List<string> nextInteractors)
        {
            // An empty list ends the mission: it is marked completed, its onMissionCompleted event
            // runs, and the next mission in the list is started.
            if (nextInteractors.Count == 0)
            {
                currentMission.Status = MissionStatus.Completed;
                // Actions to do when mission is completed:
                currentMission?.onMissionCompleted.Invoke();
                Debug.Log($"<Color='green'>Mission '{currentMission.missionId}' completed</Color>");
                if (currentMission.Status == MissionStatus.Completed)
                {
                    missionIndex++;
                    UpdateBarStatusMission();
                }
                StartMission(missionIndex);
            }
            else
            {
                // Each named id is looked up among the current mission's NPCs; for example ["b",
                // "c"] makes both NPCs active at once.
                foreach (string interactorId in nextInteractors)
                {
                    NPCData interactorData = currentMission.npcs.Find(n => n.id == interactorId);

                    interactorData.npc.Clear();
                    interactorData.npc.OnMessageShown += MessageShown;
                    interactorData.npc.OnRolePlayed += SetNextInteractor;
                    interactorData.npc.SetData(currentMission.missionId, interactorData, itemPicker, gameInventory);
                    interactorData.npc.MainDialogFinished += OnMainDialogFinished;
                }

            }
        }
        private void MessageShown(string message)
        {
            // Mission messages stay on screen for 5 seconds.
            quests.ShowMessage(message, 5);
        }
    }
}
