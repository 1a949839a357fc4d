/*
 * Focus cycler for TMP_Dropdown elements; all of its behaviour is inherited.
 */
using TMPro;

public class DropdownActivatorHandler : FormElementActivatorHandler<TMP_Dropdown>
{
	
}
