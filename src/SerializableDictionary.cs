/*
 * Wraps a Dictionary that is created empty on construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableDictionary<T,U> 
{
   public Dictionary<T,U> dataMap;

   public SerializableDictionary()
   {
      dataMap = new Dictionary<T, U>();
   }

   public void AddValue(T key, U value)
   {
      // A duplicate key is ignored, so the first value added stays.
      if (!dataMap.ContainsKey(key))
      {
         dataMap.Add(key,value);
      }
   }
   
   public void AddValueMap(Dictionary<T,U> values)
   {
      // The given dictionary replaces the map itself, so later changes to it show up here.
      dataMap = values;
   }

   public Dictionary<T,U> GetDataMap()
   {
      return dataMap;
   }
}
