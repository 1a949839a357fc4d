using System;

/// <summary>
/// One teleporter's state: which teleporter it is, its id and whether the player has activated it.
/// </summary>
[Serializable]
public class TeleportData
{
    public TeleportNameSO teleportName;
    public int teleportID;
    public bool isActived;
}
