// Stand-in for MoreMountains.Tools' persistence system: MMPersistenceManager, MMPersistentBase, their data and events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MoreMountains.Tools
{
    public enum MMPersistenceEventType { DataSavedToMemory, DataLoadedFromMemory, DataSavedFromMemoryToFile, DataLoadedFromFileToMemory }

    public struct MMPersistenceEvent
    {
        public MMPersistenceEventType PersistenceEventType;
        public string PersistenceID;
        public MMPersistenceEvent(MMPersistenceEventType eventType, string persistenceID) { PersistenceEventType = eventType; PersistenceID = persistenceID; }
        public static void Trigger(MMPersistenceEventType eventType, string persistenceID) =>
            MMEventManager.TriggerEvent(new MMPersistenceEvent(eventType, persistenceID));
    }

    /// <summary>A dictionary kept as two serialized lists, so JsonUtility can write it.</summary>
    [Serializable]
    public class MMSerializableDictionary<TKey, TValue>
    {
        /// <summary>
        /// Keys and values are kept as parallel lists searched one by one, so each lookup scans the
        /// keys. In MoreMountains Tools, this class derives from Dictionary and copies into lists
        /// only around serialization.
        /// </summary>
        [SerializeField] List<TKey> _keys = new List<TKey>();
        [SerializeField] List<TValue> _values = new List<TValue>();
        public int Count => _keys.Count;
        public IEnumerable<TKey> Keys => _keys;
        public bool ContainsKey(TKey key) => _keys.Contains(key);
        public bool TryGetValue(TKey key, out TValue value)
        {
            int i = _keys.IndexOf(key);
            value = i >= 0 ? _values[i] : default;
            return i >= 0;
        }
        public TValue this[TKey key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException(key?.ToString());
            set { int i = _keys.IndexOf(key); if (i >= 0) _values[i] = value; else { _keys.Add(key); _values.Add(value); } }
        }
        public void Add(TKey key, TValue value) { if (ContainsKey(key)) throw new ArgumentException("duplicate key " + key); this[key] = value; }
        public bool Remove(TKey key) { int i = _keys.IndexOf(key); if (i < 0) return false; _keys.RemoveAt(i); _values.RemoveAt(i); return true; }
        public void Clear() { _keys.Clear(); _values.Clear(); }
    }

    [Serializable] public class DictionaryStringString : MMSerializableDictionary<string, string> { }
    [Serializable] public class MMPersistenceSceneData { public DictionaryStringString ObjectDatas = new DictionaryStringString(); }
    [Serializable] public class DictionaryStringSceneData : MMSerializableDictionary<string, MMPersistenceSceneData> { }

    /// <summary>What the persistence manager writes to its file.</summary>
    [Serializable]
    public class MMPersistenceManagerData
    {
        public string PersistenceID;
        public string SaveDate;
        public DictionaryStringSceneData SceneDatas;
    }

    /// <summary>An object whose state the persistence manager saves (OnSave) and restores (OnLoad), keyed by ID.</summary>
    public class MMPersistentBase : MonoBehaviour
    {
        /// <summary>Unique in its scene; when left empty, the object's hierarchy path and type are used.</summary>
        public string ID;
        public virtual string OnSave() => "";
        public virtual void OnLoad(string data) { }

        internal string PersistenceKey()
        {
            if (!string.IsNullOrEmpty(ID)) return ID;
            var path = new List<string>();
            for (var t = transform; t != null; t = t.parent) path.Insert(0, t.name);
            return string.Join("/", path) + ":" + GetType().Name;
        }
    }

    /// <summary>
    /// Keeps every MMPersistentBase's saved string per scene in memory, and writes/reads that memory as one file.
    /// The MMGameEvent "Save" saves the loaded scenes to memory then to file; "Load" reads the file then restores the loaded scenes.
    /// </summary>
    public class MMPersistenceManager : MMPersistentSingleton<MMPersistenceManager>, MMEventListener<MMGameEvent>
    {
        public string PersistenceID = "MMPersistency";
        public DictionaryStringSceneData SceneDatas = new DictionaryStringSceneData();
        protected string _saveFolderName = "MMPersistence";
        protected string _saveFileExtension = ".persistence";

        protected virtual string DetermineSaveName() => PersistenceID + _saveFileExtension;
        public virtual string GetUserFolderName() => _saveFolderName;

        static IEnumerable<MMPersistentBase> Persistents() =>
            FindObjectsOfType<MMPersistentBase>(true).Where(p => p.gameObject != null);

        public virtual void SaveToMemory()
        {
            SceneDatas ??= new DictionaryStringSceneData();
            foreach (var p in Persistents())
            {
                string scene = p.gameObject.scene.name;
                if (!SceneDatas.TryGetValue(scene, out var data) || data == null) SceneDatas[scene] = data = new MMPersistenceSceneData();
                data.ObjectDatas ??= new DictionaryStringString();
                data.ObjectDatas[p.PersistenceKey()] = p.OnSave();
            }
            MMPersistenceEvent.Trigger(MMPersistenceEventType.DataSavedToMemory, PersistenceID);
        }

        public virtual void LoadFromMemory()
        {
            if (SceneDatas != null)
                foreach (var p in Persistents().ToList())
                {
                    if (!p) continue; // destroyed by an earlier OnLoad
                    if (SceneDatas.TryGetValue(p.gameObject.scene.name, out var data) && data?.ObjectDatas != null
                        && data.ObjectDatas.TryGetValue(p.PersistenceKey(), out var json))
                        p.OnLoad(json);
                }
            MMPersistenceEvent.Trigger(MMPersistenceEventType.DataLoadedFromMemory, PersistenceID);
        }

        public virtual void SaveFromMemoryToFile()
        {
            MMSaveLoadManager.Save(new MMPersistenceManagerData { PersistenceID = PersistenceID, SaveDate = DateTime.Now.ToString(), SceneDatas = SceneDatas },
                DetermineSaveName(), GetUserFolderName());
            MMPersistenceEvent.Trigger(MMPersistenceEventType.DataSavedFromMemoryToFile, PersistenceID);
        }

        public virtual void LoadFromFileToMemory()
        {
            var data = (MMPersistenceManagerData)MMSaveLoadManager.Load(typeof(MMPersistenceManagerData), DetermineSaveName(), GetUserFolderName());
            if (data?.SceneDatas != null) SceneDatas = data.SceneDatas;
            MMPersistenceEvent.Trigger(MMPersistenceEventType.DataLoadedFromFileToMemory, PersistenceID);
        }

        /// <summary>Forgets the memory and deletes the save file.</summary>
        public virtual void ResetPersistence()
        {
            SceneDatas = new DictionaryStringSceneData();
            MMSaveLoadManager.DeleteSave(DetermineSaveName(), GetUserFolderName());
        }

        public virtual void OnMMEvent(MMGameEvent gameEvent)
        {
            if (!_enabled) return; // a duplicate that is about to destroy itself
            switch (gameEvent.EventName)
            {
                case "Save": SaveToMemory(); SaveFromMemoryToFile(); break;
                case "Load": LoadFromFileToMemory(); LoadFromMemory(); break;
            }
        }

        protected virtual void OnEnable() => this.MMEventStartListening<MMGameEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<MMGameEvent>();
    }
}
