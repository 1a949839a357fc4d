using UnityEngine;

[CreateAssetMenu(fileName = "BlacksmithSettingsUI", menuName = "ScriptableObjects/Crafting/UISettings")]
public class BlacksmithStoreSettingsSO : ScriptableObject
{
    public string initialMessage;
    public string forgedItemMessage;
    public string notEnoughMoneyMessage;
}
