/*
 * Input-field element that also opens the TMP_Dropdown on its GameObject when activated and closes
 * it when deactivated. It caches that dropdown the first time it is needed.
 */
using TMPro;
using UnityEngine;

public class DropdownInInputfieldReference : FormElementReference<TMP_InputField>
{
	private  TMP_Dropdown _dropDown;

	public override void ActivateFormElement()
	{
		base.ActivateFormElement();
		_dropDown.Show();
	}

	public override void DesactivateFormElement()
	{
		base.DesactivateFormElement();
		_dropDown.Hide();
	}
	

	protected override void GetFormElement()
	{
		base.GetFormElement();
		if (_dropDown == null)
		{
			_dropDown = GetComponent<TMP_Dropdown>();
		}
	}
}
