/*
 * Editor-created asset holding tuning values for a character light: value and inner-radius ranges,
 * timings, drop and add multipliers, a recharge limit, and the fuel and light items.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;

[CreateAssetMenu(fileName = "LightSettings", menuName = "ScriptableObjects/Abilities/Light")]
public class CharacterLightSettingsSO : ScriptableObject
{
    public float minLightValue;
    public float maxLightValue;
    public float minInnerRadius;
    public float maxInnerRadius;
    public float timeTurnOffLight;
    public float timeEquipingLight;
    public float dropValueMultiplier;
    public float addValueMultiplier;
    public float limitToRechargeFuel;

    public InventoryItem oilFuelItem;
    public InventoryItem lightItem;
}
