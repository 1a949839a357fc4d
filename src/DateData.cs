using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// Holds the day, month and year lists for a date picker; each list stays in the order the JSON
/// gives.
/// </summary>
[System.Serializable]
public class DateData
{
    public List<string> days;
    public List<Month> months;
    public List<string> years;
}

[System.Serializable]
public class Month
{
    public string id; 
    public string name; 
}
