/*
 * Holds the teleporter the player is standing at and points it at a chosen target.
 * SetCurrentTeleport must come first. SetTeleportTarget then either sets the destination and room
 * and fires the jump, or, when the target is the same point, runs the given callback.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

[System.Serializable]
public class TeleporterHandler
{
    protected Teleporter _currentTeleport;

    public void SetCurrentTeleport(Teleporter teleporter) 
    {
        _currentTeleport = teleporter;
    }

    public void SetTeleportTarget(Teleporter targetTeleporter, System.Action CloseTeleportFrame = null) 
    {
        // If either point is missing, nothing happens and the callback is not run.
        if (_currentTeleport != null && targetTeleporter != null) {

            if (DifferentTeleportPoint(targetTeleporter)) 
            {
                _currentTeleport.Destination = targetTeleporter;
                _currentTeleport.TargetRoom = targetTeleporter.CurrentRoom;
                _currentTeleport.TriggerButtonAction();
            }
            else  
            {
                if (CloseTeleportFrame != null) {
                    CloseTeleportFrame();
                }
            }
        }
    }

    public void SetTeleportTarget(TeleporterExtended targetTeleporter, GameObject character) 
    {
        // This overload needs the current point to be a TeleporterExtended; it moves the given
        // character directly and does nothing for the same point.
        if (_currentTeleport as TeleporterExtended && targetTeleporter != null) {
            if (DifferentTeleportPoint(targetTeleporter)) 
            {
                TeleporterExtended teleportExtended = (TeleporterExtended) _currentTeleport;
                teleportExtended.Destination = targetTeleporter;
                teleportExtended.TargetRoom = targetTeleporter.CurrentRoom;
                teleportExtended.TeleportCharacter(character);
            }
        }
    }

    /// <summary>
    /// The destination set for the jump is cleared too, so the next use of that point opens the choice again.
    /// </summary>
    public void RestartTeleporter() 
    {
        if (_currentTeleport != null) _currentTeleport.Destination = null;
        _currentTeleport = null;
    }  

    private  bool DifferentTeleportPoint(Teleporter targetTeleporter) 
    {
        // Compares the objects themselves, not their names.
        return _currentTeleport != targetTeleporter;
    }
}
