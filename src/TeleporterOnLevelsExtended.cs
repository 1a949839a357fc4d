/*
 * A teleporter tagged with a name asset, by which TeleportManager finds it from a button press.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class TeleporterOnLevelsExtended : Teleporter
{
    [Header("Settings")]
    [SerializeField] protected TeleportNameSO teleportReference;
    public TeleportNameSO TeleportReference => teleportReference;
}
