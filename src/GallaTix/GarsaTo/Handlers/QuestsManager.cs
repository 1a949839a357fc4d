using GallaTix.GarsaTo.UI;
using MoreMountains.InventoryEngine;
using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GallaTix.GarsaTo.Handlers
{
    [Serializable]
    public class QuestData
    {
        public string questId;
        [TextArea]
        public string description;
        public QuestType questType;
        public List<QuestItem> questItems;
        public bool InProgress { get; set; }
        /// <summary>
        /// A quest with no items counts as completed from the start, so TryFindQuest never
        /// activates it.
        /// </summary>
        public bool Completed => StepsCounter >= questItems.Count;
        /// <summary>
        /// Each finished item adds one step; for example, 2 of 3 items done gives StepsCounter 2,
        /// and the quest is not yet Completed.
        /// </summary>
        public int StepsCounter { get; set; }
    }
    public class QuestsManager : MonoBehaviour
    {
        [SerializeField]
        private List<QuestData> quests;
        [SerializeField]
        private UI_Quests uiQuests;
        private QuestData currentQuest;
        public event Action<QuestData> OnQuestCompleted;

        public void OnDialogeDialogueFinished(string questId)
        {
            TryFindQuest(questId);
        }

        private void TryFindQuest(string questId)
        {
            QuestData questData = quests.Find(q => q.questId == questId);
            // A quest starts only once: unknown ids and quests that are already running or
            // finished are ignored.
            if (questData == null || questData.InProgress || questData.Completed) return;
            // Starting a new quest replaces currentQuest; a step still counts for the quest it belongs to.
            currentQuest = questData;
            ShowMessage(currentQuest.description, 3);
            currentQuest.InProgress = true;
            foreach (QuestItem item in currentQuest.questItems)
            {
                item.OnCompletedStep += CompleteStepOfCurrentQuest;
                item.Setup();
            }
        }

        /// <summary>
        /// Each item is cleared when it reports its step, so the same item is not counted again; the
        /// step counts for the running quest that lists the item.
        /// </summary>
        private void CompleteStepOfCurrentQuest(QuestItem item)
        {
            currentQuest = quests.Find(q => q.InProgress && !q.Completed && q.questItems.Contains(item));
            item.Clear();
            currentQuest.StepsCounter++;
            if (currentQuest.Completed)//If user has complete the quest, call the OnQuestCompleted event
            {
                uiQuests.ShowQuestMessage("¡Mision Completada!", 3);
                OnQuestCompleted?.Invoke(currentQuest);
            }
            else
            {
                uiQuests.ShowQuestMessage($"Completado {currentQuest.StepsCounter}/{currentQuest.questItems.Count}", 3);
            }
        }
        public void ShowMessage(string message, float duration)
        {
            uiQuests.ShowQuestMessage(message, duration);
        }
    }
}
