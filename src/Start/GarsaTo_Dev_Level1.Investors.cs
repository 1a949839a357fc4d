using PixelCrushers.DialogueSystem;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>One NPC a deal, a dialogue actor named as the deal's NPC, with the minimap icon that shows once the
    /// player invests with it.</summary>
    void BuildInvestors()
    {
        float x = -6;
        foreach (var deal in investSettings.investData)
        {
            var npc = Placed<DialogueActor>(deal.investData.npc.npcName, x += 3, -6, npcs);
            npc.actor = npc.name;
            npc.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            npc.gameObject.AddComponent<InvestmentCharacter>();
            Add<SpriteRenderer>(npc.name + "Icon", npc.transform).sprite = new Sprite { name = "investment" };
        }
    }
}
