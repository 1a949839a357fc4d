/*
 * A button element that, when pressed, broadcasts a MoreMountains game event named after its
 * configured action.
 */
using MoreMountains.Tools;

public class ElementInteractableGameEvent : BaseElementInteractable
{
    private void Awake()
    {
        SetActive(true);
    }

    protected override void ButtonPressedMethod()
    {
        MMGameEvent.Trigger(buttonAction.actionName);
    }
}
