/*
 * Switches a world element between day and night states. Awake starts with the pop-up and the
 * collider's object hidden. On Day everything returns to that state and the listed day elements
 * show. On Night only the collider comes on and the day elements hide, leaving the pop-up as it
 * was. Other TimeOfDay values change nothing.
 */
using UnityEngine;
using UnityEngine.PlayerLoop;

public class PopUpTimeElement : MonoBehaviour, ITimeOfDayEventElement
{
    [Header("Dependencies")]
    [SerializeField] protected Transform popUpObject;
    [SerializeField] protected Transform[] elementsToDesactivate;
    protected Collider2D _collider;

    private void Awake()
    {
        // Found anywhere under this object; the whole GameObject holding it is toggled, not only
        // the collider.
        _collider = GetComponentInChildren<Collider2D>();
        SetActivePopUpObject(false);
        SetActiveCollider(false);
    }

    protected virtual void SetActivePopUpObject(bool isActive) 
    {
        if (popUpObject != null) 
        {
            popUpObject.gameObject.SetActive(isActive);
        }
    }

    protected virtual void SetActiveCollider(bool isActive) 
    {
        if (_collider != null) 
        {
            _collider.gameObject.SetActive(isActive);
        }
    }

    protected virtual void SetActiveDaysElements(bool isActive) 
    {
        foreach (Transform element in elementsToDesactivate)
        {
            if (element != null) 
            {
                element.gameObject.SetActive(isActive);
            }
        }
    }

    public void TimeofDaySwitch(TimeOfDay timeofDay)
    {
        switch (timeofDay) 
        {
            case TimeOfDay.Day:
                SetActivePopUpObject(false);
                SetActiveCollider(false);
                SetActiveDaysElements(true);
                break;
            case TimeOfDay.Night:
                SetActiveCollider(true);
                SetActiveDaysElements(false);
                break;
        }
    }
}
