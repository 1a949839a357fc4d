/*
 * Lets the teleporter on this object be used only by day; any other time of day makes it unusable,
 * and without a teleporter nothing changes.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class TeleporterTimeElement : MonoBehaviour, ITimeOfDayEventElement
{
    protected Teleporter _teleporter;

    private void Awake()
    {
        _teleporter = GetComponent<Teleporter>();
    }
    public void TimeofDaySwitch(TimeOfDay timeofDay)
    {
        if (_teleporter != null) 
        {
            _teleporter.Activable = timeofDay == TimeOfDay.Day;
        }
    }
}
