/*
 * Builds the minimap's list of quest entries from the quests handed to Initialize and opens or
 * closes the mission menu each time an OpenMissionsPanel UI event arrives; it listens only between
 * OnEnable and OnDisable. Each entry's click and open events are subscribed here. A click hides
 * every quest marker and then shows the markers whose quest name matches the entry's reference,
 * and an entry's open event is passed on through OnMissionOpen.
 */
using MoreMountains.Tools;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


/// <summary>
/// The minimap's missions: a button that opens and closes the menu of the quests, one entry per quest with its state's
/// icon. Clicking an entry opens its description and shows the quest's marker on the map, if it has one.
/// </summary>
public class MinimapMissionUIView : MonoBehaviour, MMEventListener<UIEvent>
{
    public event Action OnMissionOpen;

    [SerializeField] private BaseElementInteractable openButton;
    [SerializeField] private GameObject missionMenu;
    [SerializeField] private TMP_Text missionTitle;
    [SerializeField] private Transform missionParent;
    [SerializeField] private MinimapMissionsTemplate missionTemplate;
    [SerializeField] private MinimapMissionSettingsSO settings;

    private readonly List<MinimapMissionsTemplate> _missions = new List<MinimapMissionsTemplate>();
    private List<MinimapQuestLocationData> _questLocations = new List<MinimapQuestLocationData>();
    private bool _isOpen;

    private void OnEnable()
    {
        this.MMEventStartListening<UIEvent>();
    }

    /// <summary>
    /// Replaces the entries with one per quest.
    /// </summary>
    public void Initialize(List<QuestsData> quests, List<MinimapQuestLocationData> questLocations)
    {
        // The list itself is kept, not copied, so HideMission and MissionClicked see the caller's
        // locations, including any changes the caller makes later.
        _questLocations = questLocations;
        missionTitle.text = settings.missionTitle;

        // Old entries are destroyed before new ones are built, so calling Initialize again does
        // not stack duplicate entries under missionParent.
        foreach (MinimapMissionsTemplate mission in _missions)
        {
            Destroy(mission.gameObject);
        }
        _missions.Clear();

        foreach (QuestsData quest in quests)
        {
            MinimapMissionsTemplate mission = Instantiate(missionTemplate, missionParent);
            // The reference is the quest's name; MissionClicked compares it with each location's
            // questName, so the two names must match exactly for the marker to appear.
            mission.SetQuestReference(quest.questName);
            mission.SetMissionText(quest.questName);
            mission.SetQuestState(quest.questState);
            mission.SetMissionDescriptionText(quest.questDescription);
            // The icon is chosen by the quest's state, so an entry for a finished quest and one
            // for a pending quest can show different icons.
            mission.SetMissionImage(settings.GetMinimapMissionData(quest.questState).questStateIcon);
            mission.SetBackgroundMissionImage(settings.backgroundSprite);
            mission.SetActive(true);
            mission.OnButtonClicked += MissionClicked;
            mission.OnMissionOpen += MissionOpened;
            _missions.Add(mission);
        }
    }

    /// <summary>
    /// The open button reacts to clicks only while active.
    /// </summary>
    public void SetActiveOpenButton(bool isActive)
    {
        openButton.SetActive(isActive);
    }

    /// <summary>
    /// Hides the quests' markers.
    /// </summary>
    public void HideMission()
    {
        foreach (MinimapQuestLocationData location in _questLocations)
        {
            location.questMarker.SetActive(false);
        }
    }

    public void ShowMissionMenu(bool show)
    {
        missionMenu.SetActive(show);
    }

    public void SetIsOpen(bool isOpen)
    {
        _isOpen = isOpen;
    }

    public void OnMMEvent(UIEvent eventType)
    {
        if (eventType.EventType == UIEventTypes.OpenMissionsPanel)
        {
            // Each event flips the flag and shows the menu to match it: a closed menu opens, and
            // the next event closes it again.
            SetIsOpen(!_isOpen);
            ShowMissionMenu(_isOpen);
        }
    }

    private void MissionClicked(BaseElementInteractable sender)
    {
        // The cast holds because only entries built in Initialize subscribe this handler.
        MinimapMissionsTemplate mission = (MinimapMissionsTemplate)sender;
        mission.OpenDescription();

        // All markers are hidden first, so only the clicked quest's markers stay visible; if no
        // location matches, none is shown, and several locations with the same name all appear.
        HideMission();
        foreach (MinimapQuestLocationData location in _questLocations)
        {
            if (location.questName == mission.QuestReference)
            {
                location.questMarker.SetActive(true);
            }
        }
    }

    private void MissionOpened()
    {
        // Passes the entry's open event on to whatever listens to this view.
        OnMissionOpen?.Invoke();
    }

    private void OnDisable()
    {
        this.MMEventStopListening<UIEvent>();
    }
}
