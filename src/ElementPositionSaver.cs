/*
 * Persists the world positions of a set of scene objects through MMPersistentBase. OnSave stores
 * each non-null object's position, as a SerializableVector3, and its name in two parallel lists
 * serialized to JSON. OnLoad rebuilds a name-to-position map and moves each listed object to its
 * saved position. Objects are matched by name, so renamed objects stay where they are, and objects
 * that share a name all move to the first saved position for that name.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class ElementPositionSaver : MMPersistentBase
{
    [Header("ElementsToSave")]
    [SerializeField]
    protected Transform[] elementsToSaveState;

    public override string OnSave()
    {
        ElementPositionData resp = new ElementPositionData();
        resp.elementsStateList = new SerializableList<SerializableVector3>();
        resp.elementsStateNames = new SerializableList<string>();
        List<string> tmpcNames = new List<string>();
        List<SerializableVector3> tmpcState = new List<SerializableVector3>();

        foreach (Transform element in elementsToSaveState)
        {
            if (element != null)
            {
                // The world position is stored, not the local one, and it is set back as a world
                // position on load.
                SerializableVector3 position = new SerializableVector3();
                position.SetVector3(element.position);
                string name = element.name;

                tmpcState.Add(position);
                tmpcNames.Add(name);

                resp.elementsStateList.AddToList(position);
                resp.elementsStateNames.AddToList(name);
            }
        }
        return JsonUtility.ToJson(resp);
    }

    public override void OnLoad(string data)
    {
        // With no data, every object stays where it is.
        if (data == null) return;

        ElementPositionData _data = JsonUtility.FromJson<ElementPositionData>(data);

        Dictionary<string, SerializableVector3> states = new Dictionary<string, SerializableVector3>();

        List<string> tmpcNames = new List<string>();
        List<SerializableVector3> tmpcState = new List<SerializableVector3>();

        foreach (SerializableVector3 element in _data.elementsStateList.GetList())
        {
            tmpcState.Add(element);
        }
        foreach (string name in _data.elementsStateNames.GetList())
        {
            tmpcNames.Add(name);
        }

        // Name i pairs with position i. A repeated name keeps the first position saved for it:
        // names [Box, Box] with positions A and B map Box to A.
        for (int i = 0; i < tmpcNames.Count; i++)
        {
            string elementName = tmpcNames[i];
            SerializableVector3 elementState = tmpcState[i];

            if (!states.ContainsKey(elementName))
            {
                states.Add(elementName, elementState);
            }
        }

        SetElementsState(states);
    }

    protected virtual void SetElementsState(Dictionary<string, SerializableVector3> states)
    {
        foreach (Transform element in elementsToSaveState)
        {
            if (element == null) continue;

            // Objects with no saved entry are not moved.
            if (states.TryGetValue(element.name, out SerializableVector3 elementPosition))
            {
                element.position = elementPosition.GetVector3();
            }
        }
    }
}
