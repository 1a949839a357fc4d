/*
 * Component that writes the chosen save slot and the saved flag into a shared slot asset and reads
 * the flag back.
 */
using UnityEngine;

public class SaveSlotSelector : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private SaveSlotSelectorSO _slotSelected;

    public bool GameSaved => _slotSelected.gameSaved;

    public void SetSlot(int slot)
    {
        _slotSelected.slotSelected = slot;
    }

    public void SetSaveGame(bool saveGame)
    {
        _slotSelected.gameSaved = saveGame;
    }
}
