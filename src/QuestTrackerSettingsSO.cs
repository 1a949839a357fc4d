/*
 * Asset that holds quest tracker timings: how long it shows and how long to wait before showing it
 * again.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "QuestTracker",
    menuName = "ScriptableObjects/Quest/QuestTracker")]
public class QuestTrackerSettingsSO : ScriptableObject
{
    public float timeShowing;
    public float timeUntilShowAgain;
}
