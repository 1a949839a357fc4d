using PixelCrushers.DialogueSystem;
using UnityEngine;

public partial class GarsaTo_Dev_Level2
{
    /// <summary>The banker, whose conversation opens the bank (Lua BankLoan); an investment character too, as the
    /// investment controller looks one up when an investment is sold.</summary>
    void BuildBank()
    {
        var banker = Placed<DialogueActor>("Banquero", 3, -6, npcs);
        banker.actor = banker.name;
        banker.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        banker.gameObject.AddComponent<InvestmentCharacter>();
    }
}
