/*
 * Scales a value by the current day and a multiplier.
 */
using UnityEngine;

[System.Serializable]
public class MoneyItemScalizerValues 
{
   private int _currentDay;

   private float _multiplier;

   public MoneyItemScalizerValues(float multiplier, int currentDay)
   {
      _multiplier = multiplier;
      _currentDay = currentDay;
   }

   public int GetValueScalized(int currentValue)
   {         
      // The product is floored; e.g. value 5, day 3 and multiplier 1.5 give 22.5, returned as 22.
      return Mathf.FloorToInt(currentValue * _currentDay* _multiplier);
   }
}
