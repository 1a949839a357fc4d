/*
 * Input-field element: activating it starts editing in the TMP_InputField, and deactivating it
 * ends editing.
 */
using TMPro;

public class InputFieldReference : FormElementReference<TMP_InputField>
{
	public override void ActivateFormElement()
	{
		base.ActivateFormElement();
		_formElement.ActivateInputField();
	}

	public override void DesactivateFormElement()
	{
		base.DesactivateFormElement();
		_formElement.DeactivateInputField(false);
	}
}
