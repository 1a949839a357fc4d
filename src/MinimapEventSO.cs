/*
 * Asset that carries only an event name string.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Event", menuName = "ScriptableObjects/Minimap/Events")]
public class MinimapEventSO : ScriptableObject
{
    public string eventName;
}
