/*
 * Editor-created asset pairing a button name with a Unity key code, used for fishing input.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ButtonReference", menuName = "ScriptableObjects/Fishing/ButtonReference")]
public class ButtonReferenceSO : ScriptableObject
{
    public string buttonName;
    public KeyCode buttonKeyCode;
}
