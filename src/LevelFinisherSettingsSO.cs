/*
 * Asset storing a single next-level name, created from the Teleporter menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FinisherLevel", menuName = "ScriptableObjects/Teleporter/LevelFinisher")]
public class LevelFinisherSettingsSO : ScriptableObject
{
    public string nextLevelName;
}
