/*
 * Base class for one focusable form element. It identifies itself and its successor by reference
 * assets. Before subclasses activate or deactivate it, it looks up and caches the component of
 * type T on the same GameObject.
 */
using UnityEngine;

public abstract class FormElementReference<T> : MonoBehaviour
{
	[Header("Settings")]
	[SerializeField] protected FormElementReferenceSO elementReference;
	[SerializeField] protected FormElementReferenceSO nextElementReference;

	public FormElementReferenceSO ElementReference => elementReference;
	public FormElementReferenceSO NextElementReference => nextElementReference;
	protected T _formElement;

	public virtual void ActivateFormElement()
	{
		GetFormElement();
	}

	public virtual void DesactivateFormElement()
	{
		GetFormElement();
	}

	protected virtual void GetFormElement()
	{
		if (_formElement == null)
		{
			_formElement = GetComponent<T>();
		}
	}
}
