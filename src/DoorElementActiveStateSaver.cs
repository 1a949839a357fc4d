/*
 * Restores the saved active states of elements through the base class. It then passes the same
 * saved JSON to a door loader, created on first load, which sets the linked door's state.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class DoorElementActiveStateSaver : ElementActiveStateSaver
{
    [Header("Dependencies")]
    [SerializeField]
    protected DungeonDoor dungeonDoor;

    protected IElementSaver _storageDoor;

    void Awake()
    {
    }

    public override void OnLoad(string data)
    {
        base.OnLoad(data);

        if(_storageDoor == null)
        {
            _storageDoor = new DoorInterfaceElementSaver(dungeonDoor);
        }

        _storageDoor.Load(data);
    }
}
