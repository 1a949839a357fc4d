using PixelCrushers.DialogueSystem;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A class to represent the data structure for minimap mission settings.
/// </summary>
[CreateAssetMenu(fileName = "MinimapMission", menuName = "ScriptableObjects/Minimap/MissionSettings")]
public class MinimapMissionSettingsSO : ScriptableObject
{
    public string missionTitle;
    public Sprite backgroundSprite;
    public MinimapMissionData[] missionsData;

    private Dictionary<QuestState, MinimapMissionData> _missionDataMap;

    /// <summary>
    /// Retrieves the minimap mission data for the specified quest state.
    /// </summary>
    /// <param name="state">The quest state.</param>
    /// <returns>The minimap mission data.</returns>
    public MinimapMissionData GetMinimapMissionData(QuestState state)
    {
        MinimapMissionData missionData = new MinimapMissionData();

        if (_missionDataMap == null)
        {
            _missionDataMap = new Dictionary<QuestState, MinimapMissionData>();

            foreach (MinimapMissionData quest in missionsData)
            {
                // Add throws if two entries share a quest state.
                _missionDataMap.Add(quest.questState, quest);
            }
        }

        if(_missionDataMap.ContainsKey(state))
        {
            missionData = _missionDataMap[state];
        }
        else
        {
            // Unmapped states fall back to the first entry; this throws when missionsData is
            // empty.
            missionData = missionsData[0];
        }

        return missionData;
    }
}


/// <summary>
/// A class to represent the data structure for minimap mission.
/// </summary>
[Serializable]
public class MinimapMissionData
{
    public QuestState questState;
    public Sprite questStateIcon;
}
