/*
 * Asset listing, by name, the abilities a mount item forbids or permits.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MountAbility", menuName = "ScriptableObjects/Mounts/Abilities")]
public class MountsAbilitiesDataSO : ScriptableObject
{
    public List<MountsAbilitiesData> abilitiesData;
}
