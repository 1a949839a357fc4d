using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps each gender asset to the index the character selection stores.
/// </summary>
[CreateAssetMenu(fileName = "SelectGenderUISettings", menuName = "ScriptableObjects/UI/SelectGenderUISettings")]
public class SelectGenderUISettingsSO : ScriptableObject
{
    [SerializeField] private List<GenderUIData> genders = new List<GenderUIData>();

    public GenderUIData GetGenderData(GenderNameSO gender)
    {
        return genders.Find(data => data.genderName == gender);
    }
}

[Serializable]
public class GenderUIData
{
    public GenderNameSO genderName;
    public int genderIndex;
}
