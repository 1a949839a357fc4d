/*
 * Persists the active state of a set of scene objects through MMPersistentBase. OnSave writes each
 * non-null object's activeSelf flag and name into two parallel lists and serializes them to JSON.
 * OnLoad reads the lists back, keys the flags by name, and applies each flag to the object of that
 * name. Because matching is by name, renaming an object, or giving two objects the same name,
 * changes what is restored.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class ElementActiveStateSaver : MMPersistentBase
{
    [Header("ElementsToSave")]
    [SerializeField]
    protected Transform[] elementsToSaveState;

    public override string OnSave()
    {
        ElementActivateStateData resp = new ElementActivateStateData();
        resp.elementsStateList = new SerializableList<bool>();
        resp.elementsStateNames = new SerializableList<string>();
        List<string> tmpcNames = new List<string>();
        List<bool> tmpcState = new List<bool>();

        // Null slots are skipped in both lists, so each flag stays at the same index as its name.
        foreach (Transform element in elementsToSaveState)
        {
            if (element != null)
            {
                bool activeState = element.gameObject.activeSelf;
                string name = element.name;

                tmpcState.Add(activeState);
                tmpcNames.Add(name);

                resp.elementsStateList.AddToList(activeState);
                resp.elementsStateNames.AddToList(name);
            }
        }
        return JsonUtility.ToJson(resp);
    }

    public override void OnLoad(string data)
    {
        // With no data, every object keeps its current state.
        if (data == null) return;

        ElementActivateStateData _data = JsonUtility.FromJson<ElementActivateStateData>(data);

        Dictionary<string, bool> states = new Dictionary<string, bool>();

        List<string> tmpcNames = new List<string>();
        List<bool> tmpcState = new List<bool>();

        foreach (bool element in _data.elementsStateList.GetList())
        {
            tmpcState.Add(element);
        }
        foreach (string name in _data.elementsStateNames.GetList())
        {
            tmpcNames.Add(name);
        }

        // Name i pairs with flag i. A repeated name keeps its first flag: names [Door, Door] with
        // flags [false, true] restore Door as inactive.
        for(int i = 0; i < tmpcNames.Count; i++)
        {
            string elementName = tmpcNames[i];
            bool elementState = tmpcState[i];

            if (!states.ContainsKey(elementName))
            {
                states.Add(elementName, elementState);
            }
        }

        SetElementsState(states);
    }

    protected virtual void SetElementsState(Dictionary<string, bool> states)
    {

        foreach (Transform element in elementsToSaveState)
        {
            if (element == null) continue;

            // Objects with no saved entry are left unchanged.
            if (states.TryGetValue(element.name, out bool elementState))
            {
                element.gameObject.SetActive(elementState);
            }
        }
    }
}
