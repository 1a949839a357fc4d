/*
 * Moves focus through a chain of form elements found under a parent transform. SetActiveForm
 * activates the configured first element. While the form is active, each release of the
 * switch-character button deactivates the current element and activates the one named by its
 * NextElementReference asset. DesactiveForm turns the cycling off and deactivates every element.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public abstract class FormElementActivatorHandler<T> : MonoBehaviour
{
    [Header("FirstElement")] 
    [SerializeField] protected  FormElementReferenceSO firstElementSelected;
    
    [Header("InputFieldParent")] 
    [SerializeField] protected Transform inputFieldParent;
    
    protected  InputManager _inputManager;
    /// <summary>
    /// Built once from inputFieldParent's children and keyed by each child's ElementReference. A
    /// duplicate key makes Dictionary.Add throw.
    /// </summary>
    protected  Dictionary<FormElementReferenceSO, FormElementReference<T>> _formElementsMap;
    protected  FormElementReference<T>[] _formElements;
    
    [MMReadOnly]
    [SerializeField] protected FormElementReference<T> _currentFormElement; 
    
    [MMReadOnly] 
    [SerializeField] protected bool _isActive;

    protected virtual void Awake()
    {
        _inputManager = InputManager.Instance;
    }

    protected virtual void Update()
    {
        if (_isActive)
        {
            // Acts on the release (ButtonUp) rather than while the button is held.
            if (_inputManager.SwitchCharacterButton.State.CurrentState == MMInput.ButtonStates.ButtonUp)
            {
                SetActiveNextElement();
            }
        }
    }

    public void SetActiveForm()
    {
        SetActiveFirstElement();
        _isActive = true;
    }

    public void DesactiveForm()
    {
        _isActive = false;
        DesactiveFormElements();
    }

    /// <summary>
    /// Clears the current element first. So an asset with no matching child, or a null next
    /// reference at the end of a chain, leaves nothing focused. Cycling then stops until
    /// SetActiveForm runs again.
    /// </summary>
    protected void SetActiveElement(FormElementReferenceSO element)
    {
        _currentFormElement = null;
        CreateFormElementsMap();
        if (_formElementsMap == null || element == null) return;
        if (_formElementsMap.TryGetValue(element, out var elementReference))
        {
            _currentFormElement = elementReference;
            _currentFormElement.ActivateFormElement();
        }
    }

    protected void SetActiveFirstElement()
    {
        SetActiveElement(firstElementSelected);
    }

    protected void SetActiveNextElement()
    {
        if (_currentFormElement != null)
        {
            _currentFormElement.DesactivateFormElement();
            SetActiveElement(_currentFormElement.NextElementReference);
        }
    }

    protected void DesactiveFormElements()
    {
        CreateFormElementsMap();
        foreach (var item in _formElementsMap.Values)
        {
            item.DesactivateFormElement();
        }
    }

    protected void CreateFormElementsMap()
    {
        if (_formElementsMap == null)
        {
            // Children on inactive GameObjects are not found, because GetComponentsInChildren is
            // called without includeInactive.
            _formElements = inputFieldParent.GetComponentsInChildren<FormElementReference<T>>();
            _formElementsMap = new Dictionary<FormElementReferenceSO, FormElementReference<T>>();
            foreach (var inpuField in _formElements)
            {
                // Every element starts deactivated when the map is first built.
                inpuField.DesactivateFormElement();
                _formElementsMap.Add(inpuField.ElementReference, inpuField);
            }
        }
    }
}
