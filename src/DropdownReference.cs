/*
 * Dropdown element: activating it selects the TMP_Dropdown, and deactivating it closes the
 * dropdown's list.
 */
using TMPro;
using UnityEngine.UI;

public class DropdownReference : FormElementReference<TMP_Dropdown>
{
	public override void ActivateFormElement()
	{
		base.ActivateFormElement();
		_formElement.Select();
	}

	public override void DesactivateFormElement()
	{
		base.DesactivateFormElement();
		_formElement.Hide();
	}
}
