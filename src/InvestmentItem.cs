/*
 * Inventory item that carries an InvestData record as its payload.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;

[CreateAssetMenu(fileName = "InvestItem", menuName = "MoreMountains/InventoryEngine/Investment", order = 5)]
public class InvestmentItem : InventoryItem
{
    public InvestData investData;
}
