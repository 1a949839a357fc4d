/*
 * A UI element that reports hover and click through UIEvent, but only while active. A click first
 * triggers the UIEvent type stored in the assigned action asset and then raises OnButtonClicked
 * with itself as sender. Subclasses override the protected methods to change each reaction.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseElementInteractable : MonoBehaviour, 
    IPointerClickHandler, 
    IPointerEnterHandler, 
    IPointerExitHandler
{
    public delegate void ButtonClickedHandler(BaseElementInteractable sender);
    public event ButtonClickedHandler OnButtonClicked;
    
    [Header("Settings")]
    [SerializeField] protected ButtonInteractableActionSO buttonAction;

    /// <summary>
    /// Starts false, so a new element ignores all pointer input until SetActive(true) is called,
    /// for example by BankStoreUIController.OpenStore.
    /// </summary>
    protected bool _isActive;
    public ButtonInteractableActionSO ButtonAction => buttonAction;
    
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(!_isActive) return;
        
        ButtonPressedMethod();
        OnButtonClicked?.Invoke(this); 
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if(!_isActive) return;
        
        ButtonHoverEnteredMethod();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if(!_isActive) return;
        
        ButtonHoverExitedMethod();
    }

    public void SetButtonAction(ButtonInteractableActionSO _buttonAction) =>
        buttonAction = _buttonAction;

    public void SetActive(bool active) => _isActive = active;

    protected virtual void ButtonHoverEnteredMethod()
    {
        UIEvent.Trigger(UIEventTypes.HoverIn, this);
    }
    
    protected virtual void ButtonHoverExitedMethod()
    {
        UIEvent.Trigger(UIEventTypes.HoverExit, this);
    }
    
    protected virtual void ButtonPressedMethod()
    {
        // The sent event type comes from the action asset, so SetButtonAction changes what later
        // clicks send.
        UIEvent.Trigger(buttonAction.buttonAction, this);
    }
}
