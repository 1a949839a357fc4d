using System;
using UnityEngine;

/// <summary>
/// Save form of a station: the name is held as JSON text so the record stays plain data.
/// </summary>
[Serializable]
public class TeleportTrainData
{
	public int teleportID;
	public string teleportName;
	public bool isActived;
}
