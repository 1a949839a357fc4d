/*
 * Adds a public virtual method that passes a character object to the inherited Teleport.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class TeleporterExtended : Teleporter
{
    public virtual void TeleportCharacter(GameObject character)
    {
         Teleport(character);
    }
}
