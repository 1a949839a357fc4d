// Stand-in for the Pixel Crushers Dialogue System's quest tracker HUD: StandardUIQuestTracker and StandardUIQuestTrackTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>Lists the tracked quests as copies of a template under a container; refreshes at the end of the frame
    /// after DialogueManager.SendUpdateTracker (quest state set, conversation ended) or when enabled.</summary>
    public class StandardUIQuestTracker : MonoBehaviour
    {
        // Not serialized, so the scene loader does not fill it with an unrelated root; defaults to a child "Container".
        [NonSerialized] public Transform container;
        public bool showContainerIfEmpty = true;
        public StandardUIQuestTrackTemplate questTrackTemplate;
        public bool showActiveQuests = true;
        public bool showCompletedQuests = false;

        protected List<StandardUIQuestTrackTemplate> instantiatedItems = new List<StandardUIQuestTrackTemplate>();
        protected List<StandardUIQuestTrackTemplate> unusedInstances = new List<StandardUIQuestTrackTemplate>();
        protected int siblingIndexCounter;
        protected Coroutine refreshCoroutine;

        protected virtual void Awake()
        {
            if (container == null)
            {
                container = new GameObject("Container").transform;
                container.SetParent(transform, false);
            }
            if (questTrackTemplate != null) questTrackTemplate.gameObject.SetActive(false);
        }

        protected virtual void OnEnable() => UpdateTracker();

        protected virtual void OnDisable()
        {
            // Disabling stops the refresh coroutine, so the next enable may start another.
            refreshCoroutine = null;
        }

        public virtual void UpdateTracker()
        {
            if (refreshCoroutine != null || !isActiveAndEnabled) return;
            refreshCoroutine = StartCoroutine(RefreshAtEndOfFrame());
        }

        protected virtual IEnumerator RefreshAtEndOfFrame()
        {
            yield return CoroutineUtility.endOfFrame;
            unusedInstances.AddRange(instantiatedItems);
            instantiatedItems.Clear();
            siblingIndexCounter = 0;
            int numAdded = 0;
            foreach (var quest in QuestLog.GetAllQuests((showActiveQuests ? (QuestState.Active | QuestState.ReturnToNPC) : 0) |
                                                        (showCompletedQuests ? (QuestState.Success | QuestState.Failure) : 0)))
            {
                if (!QuestLog.IsQuestTrackingEnabled(quest)) continue;
                AddQuestTrack(quest);
                numAdded++;
            }
            if (container != null) container.gameObject.SetActive(showContainerIfEmpty || numAdded > 0);
            foreach (var unused in unusedInstances) if (unused != null) Destroy(unused.gameObject);
            unusedInstances.Clear();
            refreshCoroutine = null;
        }

        protected virtual void AddQuestTrack(string quest)
        {
            if (container == null || questTrackTemplate == null) return;
            var heading = GetQuestHeading(quest);
            StandardUIQuestTrackTemplate instance;
            if (unusedInstances.Count > 0)
            {
                instance = unusedInstances[0];
                unusedInstances.RemoveAt(0);
            }
            else instance = Instantiate(questTrackTemplate.gameObject).GetComponent<StandardUIQuestTrackTemplate>();
            instance.name = heading;
            instance.transform.SetParent(container, false);
            instantiatedItems.Add(instance);
            SetupQuestTrackInstance(instance, quest, heading);
            instance.gameObject.SetActive(true);
            instance.transform.SetSiblingIndex(siblingIndexCounter++);
        }

        protected virtual string GetQuestHeading(string quest) => QuestLog.GetQuestTitle(quest);

        protected virtual void SetupQuestTrackInstance(StandardUIQuestTrackTemplate instance, string quest, string heading)
        {
            instance.Initialize();
            // Only the description and state are set here. The Dialogue System's tracker also
            // lists the quest's entries under the heading.
            instance.SetDescription(QuestLog.GetQuestDescription(quest), QuestLog.GetQuestState(quest));
        }
    }

    /// <summary>One quest's line in the tracker; `show` prints "heading: description (state)".</summary>
    public class StandardUIQuestTrackTemplate : MonoBehaviour, IShown
    {
        string _description = "";
        QuestState _state;

        internal void Initialize()
        {
            _description = "";
            _state = QuestState.Unassigned;
        }

        internal void SetDescription(string description, QuestState state)
        {
            _description = description ?? "";
            _state = state;
        }

        string IShown.Show() => $"{name}: " + (_description.Length > 0 ? _description + " " : "") + $"({QuestLog.StateToString(_state)})";
    }
}
