using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Asset holding the text messages for the blacksmith store UI.
/// </summary>
[CreateAssetMenu(fileName = "BlacksmithStoreSettings_", menuName = "CreateScriptables/BlacksmithStoreSettings")]
public class BlacksmithStoreSettingsSO : ScriptableObject
{
    /// <summary>
    /// Not read by the store view or presenter.
    /// </summary>
    public int moneyToForgeAll;
    public string initialMessage;
    public string notEnoughMoneyMessage;
    public string forgedItemMessage;
}
