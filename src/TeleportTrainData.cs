using System;
using UnityEngine;

/// <summary>
/// Save form of a station: the name is held as the name asset's string so the record stays plain data.
/// </summary>
[Serializable]
public class TeleportTrainData
{
	public int teleportID;
	public string teleportName;
	public bool isActived;
}
