// Stand-in for the Pixel Crushers save system (SaveSystem, Saver, SaveSystemMethods, CoroutineUtility) and the Dialogue
// System's savers (DialogueSystemSaver, PersistentDataManager). A saved game is one JSON file per slot under
// persistentDataPath/SaveSystem/, holding each Saver's RecordData() string under its key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers
{
    public static class CoroutineUtility
    {
        public static readonly WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
    }

    /// <summary>A component whose state goes into saved games under its key (the type name if none is set).</summary>
    public abstract class Saver : MonoBehaviour
    {
        [SerializeField] string m_key;
        public virtual string key { get => string.IsNullOrEmpty(m_key) ? GetType().Name : m_key; set => m_key = value; }

        public abstract string RecordData();
        public abstract void ApplyData(string s);
        /// <summary>Called when a new game starts over.</summary>
        public virtual void OnRestartGame() { }
    }

    public static class SaveSystem
    {
        [Serializable]
        internal class SaveRecord
        {
            public string key = "";
            public string data = "";
        }

        [Serializable]
        internal class SavedGameData
        {
            public int version = 1;
            public string sceneName = "";
            public List<SaveRecord> m_list = new List<SaveRecord>();
        }

        // The saved game last saved or loaded; savers absent from the scene keep their records in it.
        static SavedGameData _current = new SavedGameData();

        static string SlotPath(int slot) => Path.Combine(Application.persistentDataPath, "SaveSystem", $"save{slot}.json");

        static IEnumerable<Saver> Savers() => UnityEngine.Object.FindObjectsOfType<Saver>().Where(s => s.enabled);

        public static bool HasSavedGameInSlot(int slotNumber) => File.Exists(SlotPath(slotNumber));

        public static void SaveToSlot(int slotNumber)
        {
            foreach (var saver in Savers())
            {
                string data;
                try { data = saver.RecordData() ?? ""; }
                catch (Exception e) { Debug.LogException(e); continue; }
                var record = _current.m_list.FirstOrDefault(r => r.key == saver.key);
                if (record == null) _current.m_list.Add(record = new SaveRecord { key = saver.key });
                record.data = data;
            }
            _current.sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            var path = SlotPath(slotNumber);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonUtility.ToJson(_current, true));
        }

        /// <summary>Reads the slot and hands each saver in the scene its record. The scene is not changed: the game loads its scenes itself.</summary>
        public static void LoadFromSlot(int slotNumber)
        {
            var path = SlotPath(slotNumber);
            if (!File.Exists(path))
            {
                Debug.LogWarning($"Save System: no saved game in slot {slotNumber}");
                return;
            }
            _current = JsonUtility.FromJson<SavedGameData>(File.ReadAllText(path)) ?? new SavedGameData();
            foreach (var saver in Savers())
            {
                var record = _current.m_list.FirstOrDefault(r => r.key == saver.key);
                if (record == null) continue;
                try { saver.ApplyData(record.data); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void DeleteSavedGameInSlot(int slotNumber)
        {
            var path = SlotPath(slotNumber);
            if (File.Exists(path)) File.Delete(path);
        }
    }

    /// <summary>Save system calls for UI events and scripts.</summary>
    public class SaveSystemMethods : MonoBehaviour
    {
        public void SaveSlot(int slotNumber) => SaveSystem.SaveToSlot(slotNumber);
        public void LoadFromSlot(int slotNumber) => SaveSystem.LoadFromSlot(slotNumber);
    }
}

namespace PixelCrushers.DialogueSystem
{
    /// <summary>Saves the Dialogue System's Lua state (variables, quests, actors).</summary>
    public class DialogueSystemSaver : Saver
    {
        public override string RecordData() => PersistentDataManager.GetSaveData();
        public override void ApplyData(string s) => PersistentDataManager.ApplySaveData(s);
        public override void OnRestartGame() => PersistentDataManager.Reset();
    }

    public static class PersistentDataManager
    {
        /// <summary>Lua code that recreates the Variable, Item (quests) and Actor tables.</summary>
        public static string GetSaveData()
        {
            var sb = new StringBuilder();
            foreach (var table in new[] { "Variable", "Item", "Actor" })
                foreach (var p in global::Lua.GlobalTable(table).Pairs)
                {
                    if (p.Key.Type != DataType.String && p.Key.Type != DataType.Number) continue;
                    if (p.Value.Type == DataType.Function || p.Value.Type == DataType.ClrFunction || p.Value.Type == DataType.UserData) continue;
                    sb.Append(table).Append('[').Append(global::Lua.Serialize(p.Key)).Append("]=").Append(global::Lua.Serialize(p.Value)).Append("; ");
                }
            return sb.ToString();
        }

        /// <summary>Puts Lua back to the databases' initial values, then runs the saved data over them.</summary>
        public static void ApplySaveData(string data)
        {
            if (data == null) return;
            DialogueManager.ResetLua();
            global::Lua.Run(data);
            DialogueManager.SendUpdateTracker();
        }

        /// <summary>Puts Lua back to the loaded databases' initial values.</summary>
        public static void Reset() => DialogueManager.ResetDatabase();
    }
}
