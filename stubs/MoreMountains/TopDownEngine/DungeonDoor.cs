// Stand-in for TopDownEngine's DungeonDoor: a door that ToggleDoor opens when closed and closes when open.
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>A door drawn by one of two objects: ClosedDoor (which blocks the way) while closed, OpenDoor while open.</summary>
    public class DungeonDoor : MonoBehaviour
    {
        public enum DoorStates { Open, Closed }
        public DoorStates CurrentState = DoorStates.Closed;
        public GameObject OpenDoor;
        public GameObject ClosedDoor;

        public virtual void ToggleDoor()
        {
            CurrentState = CurrentState == DoorStates.Closed ? DoorStates.Open : DoorStates.Closed;
            if (OpenDoor != null) OpenDoor.SetActive(CurrentState == DoorStates.Open);
            if (ClosedDoor != null) ClosedDoor.SetActive(CurrentState == DoorStates.Closed);
        }
    }
}
