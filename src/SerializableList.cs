/*
 * Wraps a List that every accessor recreates if it has become null.
 */
using System.Collections.Generic;

[System.Serializable]
public class SerializableList<T> 
{
   public List<T> data;

   public SerializableList()
   {
      data = new List<T>();
   }
   
   public void AddSingleDataToList(T value)
   {
      // data is public and may have been set to null, so it is recreated before use.
      if (data == null)
      {
         data = new List<T>();
      }
      
      // Contains uses equality, so a value already in the list is not added again.
      if (!data.Contains(value))
      {
         data.Add(value);
      }
   }
   
   public void AddToList(T value)
   {
      if (data == null)
      {
         data = new List<T>();
      }
      // Unlike AddSingleDataToList, duplicates are appended.
      data.Add(value);
   }
   
   public void AddList(List<T> values)
   {
      if (data == null)
      {
         data = new List<T>();
      }
      
      // The current contents are replaced by a copy of values; a null argument throws in the
      // foreach.
      data.Clear();
      foreach (var item in values)
      {
         data.Add(item);
      }
   }
   
   public List<T> GetList()
   {
      if (data == null)
      {
         data = new List<T>();
      }
      return data;
   }
}
