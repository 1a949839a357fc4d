/*
 * UI settings asset for the forge, holding a forge-all price and the initial, forged and
 * not-enough-money messages.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BlacksmithSettingsUI", menuName = "ScriptableObjects/Crafting/UISettings")]
public class BlacksmithStoreSettingsSO : ScriptableObject
{
    public int moneyToForgeAll;
    public string initialMessage;
    public string forgedItemMessage;
    public string notEnoughMoneyMessage;
}
