/*
 * FishingData describes one wave: its ordered buttons, time limit and completion flag.
 * FishingSettingsSO holds the character layer mask given to fishing points.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FishingData
{
    public bool sequenceCompleted;
    public float sequenceTime;
    public List<ButtonReferenceSO> buttonReferences; 
}

[CreateAssetMenu(fileName = "FishingSettings", menuName = "ScriptableObjects/Fishing/GeneralSettings")]
public class FishingSettingsSO : ScriptableObject
{
    public LayerMask characterLayerMask;
}
