/*
 * Asset holding the price of one orc coin in common coins.
 */
using UnityEngine;
using MoreMountains.InventoryEngine;

[CreateAssetMenu(fileName = "MoneyExchanger",menuName = "ScriptableObjects/Money/Exchanger")]
public class MoneyExchangerSettingsSO : ScriptableObject
{
   public int exchangeRate;
}
