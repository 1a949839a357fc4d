/*
 * Serializable shapes for country, state and city lists; each list type wraps its entries in a
 * data field.
 */
using UnityEngine;

[System.Serializable]
public class Country
{
    public string Nombre_ISO;
}
[System.Serializable]

public class State
{
    public string name;
}

[System.Serializable]
public class City
{
    /// <summary>
    /// Each city nests its state as an object, not a plain string.
    /// </summary>
    public State Departamento;
    public string Name;
}


[System.Serializable]
public class CityData
{
    public System.Collections.Generic.List<City> data;
}

[System.Serializable]
public class CountryData
{
   public System.Collections.Generic.List<Country> data;
}
