/*
 * Holds the investment settings and maps an NPC asset or an NPC name to its investment entry. Each
 * lookup dictionary is built from investData on its first call and kept on the asset afterwards.
 * Both lookups fall back to the first entry of investData when the key is not found.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.InventoryEngine;
using System;



[CreateAssetMenu(fileName = "InvestSettings",menuName = "ScriptableObjects/Investment/Settings")]
public class InvestSettingsSO : ScriptableObject
{
   
   
    public int loanInstallments;
    
    public int minLoanRate;

    public int maxLoanRate;

    public string investmentInventoryName;

    public List<InvestmentItem> investData;

    public InventoryItem referenceItem;

    private Dictionary<NPCInvestSO, InvestmentItem> _investNPCDataMap;
    private Dictionary<string, NPCInvestSO> _investStringDataMap;

    public InvestmentItem GetInvestData(NPCInvestSO npc)
    {
        // The first entry is the default, so an empty investData list throws here.
        InvestmentItem result = investData[0];

        if (_investNPCDataMap == null)
        {
            _investNPCDataMap = new Dictionary<NPCInvestSO, InvestmentItem>();

            foreach (var x in investData)
            {
                // Dictionary.Add throws if two entries share the same NPC asset.
                _investNPCDataMap.Add(x.investData.npc, x);
            }
        }

        if (_investNPCDataMap.TryGetValue(npc, out var val))
        {
            result = val;
        }

        return result;
    }

    public NPCInvestSO GetInvestData(string npcName)
    {
        NPCInvestSO result = null;
        if (_investStringDataMap == null)
        {
            _investStringDataMap = new Dictionary<string, NPCInvestSO>();

            foreach (var x in investData)
            {
                // Two entries whose NPCs share a name make this Add throw.
                _investStringDataMap.Add(x.investData.npc.npcName, x.investData.npc);
            }
        }

        if (_investStringDataMap.ContainsKey(npcName))
        {
            result = _investStringDataMap[npcName];
        }
        else
        {
            // An unknown name returns the first entry's NPC rather than null.
            result = investData[0].investData.npc;
        }

        return result;
    }
}


/// <summary>
/// Asset carrying an NPC's name; it is the key type of both lookups above.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "NPC", menuName = "ScriptableObjects/Investment/NPC")]
public class NPCInvestSO : ScriptableObject
{
   public string npcName;
}
