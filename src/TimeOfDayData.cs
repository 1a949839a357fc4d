/*
 * Saved time-of-day state: stored time, saved flag and period.
 */
using UnityEngine;

[System.Serializable]
public class TimeOfDayData 
{
    public float currentTimeSaved;
    
    public bool timeSaved;

    public TimeOfDay currentTime;
}
