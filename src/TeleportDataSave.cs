/// <summary>
/// One teleporter's saved state, by the teleporter's name.
/// </summary>
[System.Serializable]
public class TeleportDataSave
{
    public string teleportName;
    public int teleportID;
    public bool isActived;
}
