/*
 * Focus cycler for TMP_InputField elements; all of its behaviour is inherited.
 */
using TMPro;

public class InputFieldActivatorHandler : FormElementActivatorHandler<TMP_InputField>
{
}
