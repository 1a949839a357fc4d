using UnityEngine;


/// <summary>
/// A class to represent the settings of a mission in the minimap.
/// </summary>
[CreateAssetMenu(fileName = "MissionTemplateSettings", menuName = "ScriptableObjects/Minimap/MissionTemplate")]
public class MinimapMissionTemplateSettingsSO : ScriptableObject
{
    public float minHeight;
    /// <summary>
    /// Multiplied by the description's character count to give the expanded height.
    /// </summary>
    public float heightScaler;
}
