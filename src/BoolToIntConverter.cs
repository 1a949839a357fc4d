/*
 * Packs a bool array into an int by adding powBase raised to the index of each true entry. With
 * base 2, {true, false, true} gives 1 + 4 = 5.
 */
using UnityEngine;

public class BoolToIntConverter
{
    private int _powBase;
    
    public BoolToIntConverter(int powBase)
    {
        this._powBase = powBase;
    }
    
    public int ConvertBool(bool[] bools)
    {
        int newInt = 0;
        
        for (int i = 0; i < bools.Length; i++)
        {
            if (bools[i])
            {
                newInt = newInt + (int)CalculatePowValue(i);
            }
        }
        
        return newInt;
    }
    
    private float CalculatePowValue(int value)
    {
        return Mathf.Pow(_powBase, value);
    }
}
