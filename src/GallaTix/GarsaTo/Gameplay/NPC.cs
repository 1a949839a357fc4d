/*
 * Runs one quest giver through a three-state flow. SetData loads its NPCData and starts at
 * FirstDialoge. When the dialogue zone activates, ValidateRecquirements checks the inventory. When
 * dialogue ends, DialogueFinished advances the state, gives or removes items, and through
 * FinishNPCInteraction raises OnRolePlayed with the next NPC ids. GetNPCState saves the state as
 * an int, SetInitialState restores it, and Clear drops the per-mission data.
 */
using System;
using System.Collections.Generic;
using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Handlers;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace GallaTix.GarsaTo.Gameplay
{
    /// <summary>
    /// FirstDialoge is 0, WaitingForItemsToComplete 1 and StandBy 2; these are the values stored in
    /// NPCStoredData.status.
    /// </summary>
    public enum NPCState { FirstDialoge, WaitingForItemsToComplete, StandBy }
    public class NPC : MonoBehaviour
    {
        /// <summary>
        /// A plain delegate field rather than an event. SetDialogues invokes it on every call while
        /// missionTitle is non-empty, and Clear does not reset it.
        /// </summary>
        public Action<string, NPC> MainDialogFinished;
        public event Action<bool> OnTalkWithNPC;
        public event Action<List<string>> OnRolePlayed;
        public event Action<string> OnMessageShown;
        [SerializeField]  private DialogueZone dialogueZone;
        [MMReadOnly]  [SerializeField]  private NPCData npcData;
        private ItemPicker picker;
        private Inventory inventory;
        [MMReadOnly] [SerializeField] private NPCState npcState;
        [MMReadOnly] [SerializeField] private string missionId;
        /// <summary>
        /// Decides whether FirstDialoge leads to WaitingForItemsToComplete or straight to StandBy.
        /// </summary>
        bool hasItemsToComplete;
        /// <summary>
        /// Recomputed each time the zone activates while waiting; DialogueFinished completes the
        /// mission only when it is true.
        /// </summary>
        bool recquiredItemsObtained;
        
        /// <summary>
        /// The listeners are added once here, so a later SetData after Clear reuses them.
        /// </summary>
        private void Start()
        {
            dialogueZone.OnDialogueFinished.AddListener(DialogueFinished);
            dialogueZone.OnActivation.AddListener(ValidateRecquirements);
        }
        
        /// <summary>
        /// Needs npcData.itemsToComplete to be non-null, because its Count sets hasItemsToComplete.
        /// </summary>
        public void SetData(string missionId, NPCData npcData, ItemPicker picker, Inventory inventory)
        {
            gameObject.SetActive(true);
            this.npcData = npcData;
            this.picker = picker;
            this.inventory = inventory;
            this.missionId = missionId;
            npcState = NPCState.FirstDialoge;
            hasItemsToComplete = npcData.itemsToComplete.Count > 0;
            recquiredItemsObtained = false;
            SetDialogues(npcData.mainDialogues);
            dialogueZone.ShowPrompt();
        }
        /// <summary>
        /// For FirstDialoge, the main dialogues loaded by SetData stay in place. Other states load
        /// the permanent dialogue and enable objects. StandBy also disables objects afterwards, so
        /// an object in both lists ends up inactive.
        /// </summary>
        public void SetInitialState(NPCState state)
        {
            npcState = state;
            if(npcState == NPCState.FirstDialoge)
                return; 
            SetDialogues(npcData?.permanentDialog);
            foreach (var item in npcData?.objectsToEnable)
            {
                item.SetActive(true);
            }
            if(npcState == NPCState.StandBy)
            {
                if (hasItemsToComplete)
                {
                    SetDialogues(npcData?.endDialog);
                }
                // Comes after SetDialogues because SetDialogues always shows the prompt again.
                dialogueZone.HidePrompt();
                foreach (var item in npcData?.objectsToDisable)
                {
                    item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Before SetData or after Clear, npcData is null, so this returns a record with a null id
        /// and status 0.
        /// </summary>
        public NPCStoredData GetNPCState()
        {
            var storedNPC = new NPCStoredData();
            if(npcData != null)
            {
                storedNPC.id = npcData.id;
                storedNPC.missionId = missionId;
                storedNPC.status = (int)npcState;
            }
            return storedNPC;
        }
        
        /// <summary>
        /// OnTalkWithNPC, MainDialogFinished and the dialogue zone listeners are kept.
        /// </summary>
        public void Clear()
        {
            npcData = null;
            picker = null;
            inventory = null;
            missionId = string.Empty;
            OnRolePlayed = null;
            OnMessageShown = null;
            hasItemsToComplete = false;
            recquiredItemsObtained = false;
        }

        /// <summary>
        /// The flag starts true and any shortfall clears it; an empty requirement list leaves it
        /// true. Example: requiring 3 wood and 2 stone while holding 3 wood and 1 stone gives
        /// false, so the dialogue stays unchanged.
        /// </summary>
        private void ValidateRecquirements()
        {
            OnTalkWithNPC?.Invoke(true);
            if(npcState == NPCState.WaitingForItemsToComplete)
            {
                recquiredItemsObtained = true;
                foreach (var item in npcData.itemsToComplete)
                {
                    if (inventory.GetQuantity(item.item.ItemID) < item.quantity)
                    {
                        recquiredItemsObtained = false;
                    }
                }
                if(recquiredItemsObtained)
                {
                    SetDialogues(npcData?.endDialog);
                }
            }
        }

        /// <summary>
        /// OnTalkWithNPC(false) is raised at the end whatever the state, matching the true raised
        /// on activation.
        /// </summary>
        private void DialogueFinished()
        {
            if(npcState == NPCState.FirstDialoge)
            {
                // Copied into a local so the message shown 1 second later still has the title even
                // if Clear nulls npcData in the meantime.
                string missionTitle = npcData.missionTitle;
                LeanTween.delayedCall(1f, () =>
                {
                    if (!string.IsNullOrEmpty(missionTitle))
                    {
                        OnMessageShown?.Invoke(missionTitle);
                    }
                });
                SetDialogues(npcData?.permanentDialog);
                foreach (var item in npcData?.objectsToEnable)
                {
                    item.SetActive(true);
                }
                GiveItemsToPlayer(npcData.givenItems);
                // The state is set before FinishNPCInteraction. With no required items it goes
                // straight to StandBy.
                npcState = hasItemsToComplete ? NPCState.WaitingForItemsToComplete : NPCState.StandBy;
                if (!hasItemsToComplete)
                {
                    FinishNPCInteraction();
                }

            }
            else if (npcState == NPCState.WaitingForItemsToComplete)
            {
                if(recquiredItemsObtained)
                {
                    // The required items are taken before the reward is granted.
                    RemoveItemsFromInventory();
                    GiveItemsToPlayer(npcData.givenItemsAfterCompleteMission);
                    npcState = NPCState.StandBy;
                    FinishNPCInteraction();
                }
            }
            else if (npcState == NPCState.StandBy)
            {
                dialogueZone.HidePrompt();
            }
            OnTalkWithNPC?.Invoke(false);
        }

        /// <summary>
        /// Hides the prompt, disables the configured objects and, unless isSingle is set, passes
        /// idNextNPCs to OnRolePlayed.
        /// </summary>
        private void FinishNPCInteraction()
        {
            dialogueZone.HidePrompt();
            foreach (var item in npcData?.objectsToDisable)
            {
                item.SetActive(false);
            }
            if(!npcData.isSingle)
            {
                OnRolePlayed?.Invoke(npcData.idNextNPCs);
            }
        }

        /// <summary>
        /// Each item goes through the shared picker: assign Item, Initialization, then Pick. For
        /// items Sword and Shield the message is "Has recibido:" followed by "\nSword\nShield". An
        /// empty list raises no message.
        /// </summary>
        private void GiveItemsToPlayer(List<InventoryItem> givenItems)
        {
            string textMessage = string.Empty;
            foreach (var item in givenItems)
            {
                picker.Item = item;
                picker.Initialization();
                picker.Pick();
                textMessage = $"{textMessage}\n{item.ItemName}";
            }
            if(!string.IsNullOrEmpty(textMessage))
            {
                OnMessageShown?.Invoke($"Has recibido:{textMessage}");
            }
        }

        private void RemoveItemsFromInventory()
        {
            foreach (var item in npcData.itemsToComplete)
            {
                inventory.RemoveItemByID(item.item.ItemID, item.quantity);
            }
        }

        /// <summary>
        /// Replaces the whole dialogue array with one element per string, in list order.
        /// </summary>
        private void SetDialogues(List<string> dialogues)
        {   
            dialogueZone.Dialogue = new DialogueElement[dialogues.Count];
            // Shows the prompt on every call; callers that want it hidden call HidePrompt
            // afterwards.
            dialogueZone.ShowPrompt();
            for (int i = 0; i < dialogueZone.Dialogue.Length; i++)
            {
                var newDialog = new DialogueElement();
                newDialog.DialogueLine = dialogues[i];
                dialogueZone.Dialogue[i] = newDialog;
            }

            if (!string.IsNullOrEmpty(npcData.missionTitle))
            {
                MainDialogFinished?.Invoke(npcData.missionTitle, this);
            }
               
        }
    }
}
