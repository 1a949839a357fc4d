/*
 * Armor item that reports success on equip and unequip without doing any further work.
 */
using System;
using MoreMountains.InventoryEngine;

public class ArmorItemExtended : ArmorItem
{
    public override bool Equip(string playerID)
    {
        return true;
    }

    public override bool UnEquip(string playerID)
    {
        return true;
    }

    public void ForgeArmor(Action OnForgedCompleted)
    {
    }
}
