/*
 * Builds a map of every quest the Dialogue System quest log reports and watches each quest's
 * state. When a quest becomes active, it stores a start time in PlayerPrefs. On success or
 * abandonment it posts the elapsed time to the API and clears the stored times. After each change
 * it recomputes the share of successful quests for the wealth bar and autosaves through the bed
 * controller. Incoming QuestEvent messages set states in the quest log, which reach the same
 * observers. The observers are registered in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuestManagerWithDialogueSystem : MonoBehaviour, MMEventListener<QuestEvent>
{
    /// <summary>
    /// Builds a new list from the map on each read, so changing the list leaves the map alone, but
    /// its QuestsData objects are the ones the map holds.
    /// </summary>
    public List<QuestsData> Quests => GetQuests();

    [SerializeField] private BedController bedController;
    
    /// <summary>
    /// Keyed by quest name. OnQuestStateChanged updates these entries in place, so Quests reflects
    /// the latest states.
    /// </summary>
    private Dictionary<string, QuestsData> _questsMap;
    private QuestsData _currentQuest;
    
    /// <summary>
    /// These counters are floats so that the division in UpdateWealthyBar gives a fraction instead
    /// of integer 0.
    /// </summary>
    private float _maxQuests;
    private float _questCounter;
    private float _percentage;

    protected string _playerID;
    
    private void OnEnable()
    {
        this.MMEventStartListening();
    }

    private void Start()
    {
        InitializeQuests();
    }

    private void InitializeQuests()
    {
        // The map is built only once. Later calls only refresh the bar.
        if (_questsMap == null)
        {
            _questsMap = new Dictionary<string, QuestsData>();

            // Every QuestState value is queried, so every quest the log lists is covered. A quest
            // returned under more than one state keeps only its first entry.
            foreach (QuestState state in System.Enum.GetValues(typeof(QuestState)))
            {
                string[] statusQuests = QuestLog.GetAllQuests(state);

                foreach (string quest in statusQuests)
                {
                    QuestsData questData = new QuestsData();
                    questData.questName = quest;
                    questData.questDescription = quest;
                    questData.questState = QuestLog.GetQuestState(quest);
                    questData.questTrackable = QuestLog.IsQuestTrackingEnabled(quest);
                    
                    // Uses OnChange frequency, so the callback fires when the quest's state
                    // changes and not on every check.
                    QuestLog.AddQuestStateObserver(quest, LuaWatchFrequency.OnChange, OnQuestStateChanged);

                    if (!_questsMap.ContainsKey(quest))
                    {
                        _questsMap.Add(quest, questData);
                    }
                }
            }
            
        }
        
        UpdateWealthyBar();

    }

    private void OnQuestStateChanged(string quest, QuestState questState)
    {
        // Quests missing from the map are ignored, and no time, bar update or save happens for
        // them.
        if (_questsMap.TryGetValue(quest, out QuestsData questsData))
        {
            _currentQuest = questsData;
            _currentQuest.questState = questState;

            float currentTime = Time.time; 

            switch (_currentQuest.questState)
            {
                case QuestState.Active:
                    // Each activation overwrites the stored start, so a reactivated quest is timed
                    // from its latest start.
                    PlayerPrefs.SetFloat(quest + "_startTime", currentTime);
                    break;
                case QuestState.Success:
                    float startTime = PlayerPrefs.GetFloat(quest + "_startTime");
                    // When the clock is below the stored start, the two are added. For example,
                    // start 500 and now 120 give an end of 620 and a difference of 120, not a
                    // negative value.
                    float successEndTime = currentTime < startTime ? startTime + currentTime : currentTime;
                    PlayerPrefs.SetFloat(quest + "_endTime", successEndTime);
                    SendQuestCompletionTime(quest, successEndTime);
                    break;
                case QuestState.Abandoned:
                    float abandonedStartTime = PlayerPrefs.GetFloat(quest + "_startTime");
                    float abandonedEndTime = currentTime < abandonedStartTime ? abandonedStartTime + currentTime : currentTime;
                    PlayerPrefs.SetFloat(quest + "_endTime", abandonedEndTime); 
                    SendQuestCompletionTime(quest, abandonedEndTime);
                    break;
            }
            
            UpdateWealthyBar();
            
            // Each handled state change triggers an autosave, including changes to states other
            // than the three handled above.
            SaveGame();
        }
    
    }
    
    private void UpdateWealthyBar()
    {
        // The fraction is successful quests over mapped quests. For example, 3 of 12 gives 0.25;
        // an empty map gives 0.
        _maxQuests = _questsMap.Count;
        _questCounter = QuestLog.GetAllQuests(QuestState.Success).Length;
        _percentage = 0;
        _percentage = _maxQuests > 0 ? _questCounter / _maxQuests : 0;
                
        DropValuEvent.Trigger(DropValueTypes.Percentage, _percentage);
        GUIManagerExtended.Instance.UpdateWealthBar(_percentage, 0, 1);
    }
    
    private void SaveGame()
    {
        bedController.AutoSave();
    }

    private void UpdateQuestState(string questName, QuestState state)
    {
        QuestLog.SetQuestState(questName, state);
    }
    
    private List<QuestsData> GetQuests()
    {
        List<QuestsData> questsInfoList = new List<QuestsData>();

        foreach (var quest in _questsMap)
        {
            questsInfoList.Add(quest.Value);
        }

        return questsInfoList;
    }

    /// <summary>
    /// Only sets the state in the quest log. Any resulting change comes back through
    /// OnQuestStateChanged.
    /// </summary>
    public void OnMMEvent(QuestEvent eventType)
    {
        UpdateQuestState(eventType.QuestName, eventType.EventType);
    }
    

    private void OnDisable()
    {
        this.MMEventStopListening();
    }

    private void OnDestroy()
    {
        // The quest log outlives this object, so its observers go with it.
        if (_questsMap != null)
            foreach (string quest in _questsMap.Keys)
                QuestLog.RemoveQuestStateObserver(quest, LuaWatchFrequency.OnChange, OnQuestStateChanged);
    }

    /// <summary>
    /// Posts a "Mission" time record when a start time is stored. For example, start 100 and end
    /// 190 give a difference of 90 s, minutes 1.5, and init 90 s before now, in round-trip "o"
    /// format. The scene field joins the active scene name and the quest name.
    /// </summary>
    private void SendQuestCompletionTime(string quest, float endTime) {
        if (PlayerPrefs.HasKey(quest + "_startTime")) {
            float startTime = PlayerPrefs.GetFloat(quest + "_startTime");
            float difference = endTime - startTime;
            

            string nameScene = SceneManager.GetActiveScene().name + "_" + quest;
            
            TimeData data = new TimeData {
                type = "Mission",
                init = System.DateTime.Now.AddSeconds(-difference).ToString("o"),
                end = System.DateTime.Now.ToString("o"),
                minutes = difference / 60f, 
                scene = nameScene,
                save_id = GameDataSaveLoaderController.SaveId
            };
            
            string jsonData = JsonUtility.ToJson(data);
            
            ApiManager.Instance.PostRequest("time", jsonData, null,true);

            // Both keys are removed after posting, so a second success or abandonment without a
            // new activation sends nothing.
            PlayerPrefs.DeleteKey(quest + "_startTime");
            PlayerPrefs.DeleteKey(quest + "_endTime");
        }
    }


}

/// <summary>
/// A quest entry as exposed by Quests. questDescription holds the quest name as given by the log.
/// </summary>
[System.Serializable]
public class QuestsData
{
    public string questName;
    public string questDescription;
    public QuestState questState;
    public bool questTrackable;
}
