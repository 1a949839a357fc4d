/*
 * Asset that holds one event name, compared against MMGameEvent names.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "DataEvent",
    menuName = "ScriptableObjects/SaveSystem/Event")]
public class SaveDataEventsSO : ScriptableObject
{
    public string eventName;
}
