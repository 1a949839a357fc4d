/*
 * An editor-created asset that pairs a button label with the UIEvent type a click sends.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ButtonAction", menuName = "ScriptableObjects/UI/ButtonAction")]
public class ButtonInteractableActionSO : ScriptableObject
{
    public string actionName;
    public UIEventTypes buttonAction;
}
