/*
 * Serializable pairing of a blacksmith recipe set with an integer health level.
 */
using UnityEngine;

[System.Serializable]
public class HealthForgedData
{
    public BlacksmithReceipts itemForged;
    public int healthLevel;
}
