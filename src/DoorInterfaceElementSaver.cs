/*
 * Loads a door's state from saved element JSON: if the first saved active flag is false, it
 * toggles the door once. Save does nothing.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class DoorInterfaceElementSaver : IElementSaver
{
    private DungeonDoor _dungeonDoor;

    public DoorInterfaceElementSaver(DungeonDoor dungeonDoor)
    {
        _dungeonDoor = dungeonDoor;
    }

    public void Save<T>(T data) 
    {
    }

    public void Load<T>(T data)
    {
        string json = data as string;
        ElementActivateStateData _data = new ElementActivateStateData();
        _data.elementsStateList = new SerializableList<bool>();

        _data = JsonUtility.FromJson<ElementActivateStateData>(json);

        // Only the first saved flag is read, so that element's entry decides. If it is true, the
        // door is left as it is.
        if (!_data.elementsStateList.GetList()[0])
        { 
            _dungeonDoor.ToggleDoor();
        }
    }
}
