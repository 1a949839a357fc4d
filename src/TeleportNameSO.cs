/*
 * Asset whose identity names a teleport point; its string is what gets saved.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TeleportName", menuName = "ScriptableObjects/Teleporter/Name")]
public class TeleportNameSO : ScriptableObject
{
    public string teleportName;
}
