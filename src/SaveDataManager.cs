/*
 * Raises save and load requests as MMGameEvents named by two event assets, so listeners can act on
 * them. It does no saving of its own.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class SaveDataManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private SaveDataEventsSO saveGameEventReference;
    [SerializeField]
    private SaveDataEventsSO loadGameEventReference;

    public void SaveGame()
    {
        MMEventManager.TriggerEvent(new MMGameEvent(saveGameEventReference.eventName));
    }

    public void LoadGame()
    {
        MMEventManager.TriggerEvent(new MMGameEvent(loadGameEventReference.eventName));
    }
}
