/*
 * Plays every listed timeline whose gender equals the selected gender value. If several match, all
 * of them play, and if none matches, nothing plays.
 */
using UnityEngine;

public class TimelineManager : MonoBehaviour
{
    [SerializeField] private CharacterGenderSelectedSO mGenderSelectedSO; 
    [SerializeField] private TimelineController[] timelineControllers;

    public void PlayTimelineAccordingGenre()
    {
        foreach (var timeline in timelineControllers)
        {
            if (timeline.TimelineGender() == mGenderSelectedSO.genderSelection)
            {
                timeline.PlayTimeline();
            }
        }
    }
}
