/*
 * Asset that shares the selected save slot number and whether a game is saved.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "SlotSelector",
    menuName = "ScriptableObjects/SaveSystem/Slot")]
public class SaveSlotSelectorSO : ScriptableObject
{
    public int slotSelected;
    public bool gameSaved;
}
