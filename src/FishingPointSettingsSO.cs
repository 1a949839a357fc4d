/*
 * A per-spot fishing asset holding the reward item and quantity, the required rod, and the waves
 * in fishingData, each with a sequenceCompleted flag. Because the flags live on a ScriptableObject
 * asset, every user of the asset shares them, and only RestartSequence clears them.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using UnityEngine;

[CreateAssetMenu(fileName = "FishingPoint", menuName = "ScriptableObjects/Fishing/FishingPoint")]
public class FishingPointSettingsSO : ScriptableObject
{
    public string fishingPointName;
    public int itemQuantity;
    public InventoryItem givenItem;
    public List<FishingData> fishingData;
    public InventoryItem fishingRod;
    
    private int _fishingSequenceCounter;

    /// <summary>
    /// Counts the waves whose flag is set and reports whether all of them are done. An empty list
    /// counts as completed, because 0 &gt;= 0.
    /// </summary>
    public bool FishingSequenceCompleted()
    {
        _fishingSequenceCounter = 0;
        
        for (int i = 0; i < fishingData.Count; i++)
        {
            if (fishingData[i].sequenceCompleted)
            {
                AddToFishingSequence();
            }
        }

        return FishingHasBeenCompleted();
    }

    public void SetSingleSequenceCompleted(int sequence)
    {
        // Out-of-range indexes are ignored.
        if (sequence >= 0 && sequence < fishingData.Count)
        {
            fishingData[sequence].sequenceCompleted = true;
        }
    }
    
    public void RestartSequence()
    {
        for (int i = 0; i < fishingData.Count; i++)
        {
            fishingData[i].sequenceCompleted = false;
        }
    }
    
    private void AddToFishingSequence()
    {
        _fishingSequenceCounter++;    
    }
    private bool FishingHasBeenCompleted()
    {
        return _fishingSequenceCounter >= fishingData.Count;
    }
}
