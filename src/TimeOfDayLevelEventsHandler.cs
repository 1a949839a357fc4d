/*
 * While enabled, passes each TimeOfDayEvent's type to every listed element that carries an
 * ITimeOfDayEventElement component. Elements without one are skipped, so the same array can mix
 * reacting and inert objects.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TimeOfDayLevelEventsHandler : MonoBehaviour, MMEventListener<TimeOfDayEvent>
{
    [Header("Elements")] 
    [SerializeField] protected Transform[] timeEventElements;

    protected virtual void OnEnable()
    {
        this.MMEventStartListening<TimeOfDayEvent>();
    }

    public void OnMMEvent(TimeOfDayEvent eventType)
    {
        foreach (var eventElement in timeEventElements)
        {

            // TryGetComponent looks only on that element's own GameObject, not its children.
            if (eventElement.TryGetComponent(out ITimeOfDayEventElement timeEvent))
            {
                timeEvent.TimeofDaySwitch(eventType.EventType);
            }        
        }
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<TimeOfDayEvent>();
    }
}
