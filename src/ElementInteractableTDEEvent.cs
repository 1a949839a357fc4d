/*
 * A button element that, when pressed, raises a TopDownEngine event of the type chosen in the
 * inspector, with no originating character.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class ElementInteractableTDEEvent : BaseElementInteractable
{
    [SerializeField]
    private TopDownEngineEventTypes eventType;

    private void Awake()
    {
        SetActive(true);
    }

    protected override void ButtonPressedMethod()
    {
        TopDownEngineEvent.Trigger(eventType, null);
    }
}
