// Stand-in for the Pixel Crushers Dialogue System: database, DialogueLua, QuestLog, DialogueManager/DialogueSystemController,
// DialogueActor, DialogueSystemTrigger and Sequencer. A conversation is not played: starting one prints its title and raises
// started and ended.
using System;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public delegate void TransformDelegate(Transform t);
    public delegate void QuestChangedDelegate(string title, QuestState newState);

    public static class DialogueDebug
    {
        public const string Prefix = "Dialogue System";
    }

    // ---------- database ----------

    /// <summary>What a dialogue database asset holds here: actors, quests (items) and variables with their initial values.</summary>
    public class DialogueDatabase : ScriptableObject
    {
        public List<Actor> actors = new List<Actor>();
        public List<Item> items = new List<Item>();
        public List<Variable> variables = new List<Variable>();

        public Actor GetActor(string actorName) => actors.FirstOrDefault(a => a != null && a.Name == actorName);
    }

    [Serializable]
    public class Actor
    {
        public string Name = "";
        public bool IsPlayer;
        public Sprite spritePortrait;
        public List<Sprite> spritePortraits = new List<Sprite>();

        /// <summary>Hands the actor's portrait to the callback.</summary>
        public void AssignPortraitSprite(Action<Sprite> assignSprite) => assignSprite?.Invoke(spritePortrait);
    }

    /// <summary>A quest (the Dialogue System keeps quests in its Item table). State is a quest state string ("active", "returnToNPC"…).</summary>
    [Serializable]
    public class Item
    {
        public string Name = "";
        public string Description = "";
        public string State = "unassigned";
        public bool Track = true;
    }

    [Serializable]
    public class Variable
    {
        public string Name = "";
        /// <summary>bool, number or string.</summary>
        public object InitialValue;
        public Variable() { }
        public Variable(string name, object initialValue) { Name = name; InitialValue = initialValue; }
    }

    // ---------- Lua access ----------

    public static class DialogueLua
    {
        /// <summary>The key a name has in the Lua tables: characters other than letters, digits and '_' become '_'.</summary>
        internal static string StringToTableIndex(string s) =>
            new string((s ?? "").Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray());

        public static global::Lua.Result GetVariable(string variable) =>
            new global::Lua.Result(global::Lua.GlobalTable("Variable").Get(StringToTableIndex(variable)));

        public static void SetVariable(string variable, object value)
        {
            global::Lua.GlobalTable("Variable").Set(StringToTableIndex(variable), global::Lua.ToLua(value));
            LuaWatchers.Notify(LuaWatchFrequency.OnChange);
        }

        /// <summary>The quest's table in Item[], made (unassigned) when asked to.</summary>
        internal static Table QuestTable(string quest, bool create)
        {
            var items = global::Lua.GlobalTable("Item");
            var index = StringToTableIndex(quest);
            var v = items.Get(index);
            if (v.Type == DataType.Table) return v.Table;
            if (!create) return null;
            var t = new Table(global::Lua.Env);
            t.Set("Name", DynValue.NewString(quest));
            t.Set("State", DynValue.NewString("unassigned"));
            items.Set(index, DynValue.NewTable(t));
            return t;
        }

        /// <summary>Adds the database's assets that Lua does not hold yet, with their initial values; existing ones keep theirs.</summary>
        internal static void AddToLua(DialogueDatabase db)
        {
            var env = global::Lua.Env;
            var actors = global::Lua.GlobalTable("Actor");
            foreach (var a in db.actors.Where(a => a != null && !string.IsNullOrEmpty(a.Name)))
            {
                var index = StringToTableIndex(a.Name);
                if (actors.Get(index).Type == DataType.Table) continue;
                var t = new Table(env);
                t.Set("Name", DynValue.NewString(a.Name));
                t.Set("IsPlayer", DynValue.NewBoolean(a.IsPlayer));
                actors.Set(index, DynValue.NewTable(t));
            }
            var items = global::Lua.GlobalTable("Item");
            foreach (var q in db.items.Where(q => q != null && !string.IsNullOrEmpty(q.Name)))
            {
                var index = StringToTableIndex(q.Name);
                if (items.Get(index).Type == DataType.Table) continue;
                var t = new Table(env);
                t.Set("Name", DynValue.NewString(q.Name));
                t.Set("Description", DynValue.NewString(q.Description ?? ""));
                t.Set("State", DynValue.NewString(string.IsNullOrEmpty(q.State) ? "unassigned" : q.State));
                t.Set("Track", DynValue.NewBoolean(q.Track));
                items.Set(index, DynValue.NewTable(t));
            }
            var variables = global::Lua.GlobalTable("Variable");
            foreach (var v in db.variables.Where(v => v != null && !string.IsNullOrEmpty(v.Name)))
            {
                var index = StringToTableIndex(v.Name);
                if (variables.Get(index).IsNil()) variables.Set(index, global::Lua.ToLua(v.InitialValue));
            }
        }
    }

    // ---------- quests ----------

    [Flags]
    public enum QuestState
    {
        Unassigned = 1,
        Active = 2,
        Success = 4,
        Failure = 8,
        Abandoned = 16,
        Grantable = 32,
        ReturnToNPC = 64
    }

    public static class QuestLog
    {
        internal static string StateToString(QuestState state)
        {
            switch (state)
            {
                case QuestState.Active: return "active";
                case QuestState.Success: return "success";
                case QuestState.Failure: return "failure";
                case QuestState.Abandoned: return "abandoned";
                case QuestState.Grantable: return "grantable";
                case QuestState.ReturnToNPC: return "returnToNPC";
                default: return "unassigned";
            }
        }

        internal static QuestState StringToState(string s)
        {
            switch ((s ?? "").Trim().ToLowerInvariant())
            {
                case "active": return QuestState.Active;
                case "success": case "done": return QuestState.Success;
                case "failure": return QuestState.Failure;
                case "abandoned": return QuestState.Abandoned;
                case "grantable": return QuestState.Grantable;
                case "returntonpc": return QuestState.ReturnToNPC;
                default: return QuestState.Unassigned;
            }
        }

        static DynValue Field(string quest, string field) => DialogueLua.QuestTable(quest, false)?.Get(field) ?? DynValue.Nil;

        public static QuestState GetQuestState(string questName) => StringToState(new global::Lua.Result(Field(questName, "State")).AsString);

        public static void SetQuestState(string questName, QuestState state)
        {
            DialogueLua.QuestTable(questName, true).Set("State", DynValue.NewString(StateToString(state)));
            LuaWatchers.Notify(LuaWatchFrequency.OnChange);
            DialogueManager.SendUpdateTracker();
        }

        public static bool IsQuestTrackingEnabled(string questName) => new global::Lua.Result(Field(questName, "Track")).AsBool;

        /// <summary>Names of the quests whose state is one of the flags, sorted by name.</summary>
        public static string[] GetAllQuests(QuestState flags)
        {
            var names = new List<string>();
            foreach (var p in global::Lua.GlobalTable("Item").Pairs)
            {
                if (p.Value.Type != DataType.Table) continue;
                var t = p.Value.Table;
                if (new global::Lua.Result(t.Get("Is_Item")).AsBool) continue;
                if ((StringToState(new global::Lua.Result(t.Get("State")).AsString) & flags) == 0) continue;
                var name = t.Get("Name");
                names.Add(name.Type == DataType.String ? name.String : p.Key.CastToString());
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }

        public static void AddQuestStateObserver(string questName, LuaWatchFrequency frequency, QuestChangedDelegate questChangedHandler) =>
            LuaWatchers.Add($"Item[\"{DialogueLua.StringToTableIndex(questName)}\"].State", frequency,
                (item, value) => questChangedHandler?.Invoke(questName, StringToState(value.AsString))).questHandler = questChangedHandler;

        public static void RemoveQuestStateObserver(string questName, LuaWatchFrequency frequency, QuestChangedDelegate questChangedHandler) =>
            LuaWatchers.Remove($"Item[\"{DialogueLua.StringToTableIndex(questName)}\"].State", frequency, i => Equals(i.questHandler, questChangedHandler));

        internal static string GetQuestTitle(string questName)
        {
            var display = Field(questName, "Display_Name");
            if (display.Type == DataType.String && display.String.Length > 0) return display.String;
            var name = Field(questName, "Name");
            return name.Type == DataType.String ? name.String : questName;
        }

        internal static string GetQuestDescription(string questName)
        {
            var d = Field(questName, "Description");
            return d.Type == DataType.String ? d.String : "";
        }
    }

    // ---------- manager ----------

    [Serializable]
    public class DisplaySettings
    {
        public SubtitleSettings subtitleSettings = new SubtitleSettings();

        [Serializable]
        public class SubtitleSettings
        {
            public enum ContinueButtonMode { Never, Always, Optional }
            public ContinueButtonMode continueButton = ContinueButtonMode.Never;
            public float minSubtitleSeconds = 2f;
        }
    }

    /// <summary>The Dialogue Manager component. Its initial database is added to Lua when it wakes; Lua state itself is static and outlives it.</summary>
    public class DialogueSystemController : MonoBehaviour
    {
        public DialogueDatabase initialDatabase;
        public DisplaySettings displaySettings = new DisplaySettings();

        public event TransformDelegate conversationStarted;
        public event TransformDelegate conversationEnded;

        DisplaySettings.SubtitleSettings.ContinueButtonMode _shownContinue;
        float _shownSeconds;

        protected virtual void Awake()
        {
            DialogueManager.current = this;
            if (initialDatabase != null) DialogueManager.AddDatabase(initialDatabase);
            (_shownContinue, _shownSeconds) = (displaySettings.subtitleSettings.continueButton, displaySettings.subtitleSettings.minSubtitleSeconds);
        }

        /// <summary>Prints "[subtitles] continue button MODE, at least N s a line" when the subtitle settings change.</summary>
        protected virtual void LateUpdate()
        {
            var s = displaySettings.subtitleSettings;
            if (s.continueButton == _shownContinue && s.minSubtitleSeconds == _shownSeconds) return;
            (_shownContinue, _shownSeconds) = (s.continueButton, s.minSubtitleSeconds);
            Console.WriteLine($"[subtitles] continue button {s.continueButton}, at least {s.minSubtitleSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture)} s a line");
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(DialogueManager.current, this)) DialogueManager.current = null;
        }

        internal void RaiseStarted(Transform actor) => conversationStarted?.Invoke(actor);
        internal void RaiseEnded(Transform actor) => conversationEnded?.Invoke(actor);
    }

    public static class DialogueManager
    {
        internal static DialogueSystemController current;
        static readonly List<DialogueDatabase> _loaded = new List<DialogueDatabase>();
        static DialogueDatabase _master;

        /// <summary>The scene's Dialogue Manager, or null if there is none.</summary>
        public static DialogueSystemController instance
        {
            get
            {
                if (current == null) current = UnityEngine.Object.FindObjectOfType<DialogueSystemController>();
                return current;
            }
        }

        /// <summary>Every database loaded so far, merged.</summary>
        public static DialogueDatabase MasterDatabase => _master ?? (_master = new DialogueDatabase { name = "MasterDatabase" });

        public static bool isConversationActive { get; private set; }

        internal static void AddDatabase(DialogueDatabase db)
        {
            if (!_loaded.Contains(db))
            {
                _loaded.Add(db);
                var m = MasterDatabase;
                foreach (var a in db.actors) if (a != null && m.GetActor(a.Name) == null) m.actors.Add(a);
                foreach (var q in db.items) if (q != null && !m.items.Any(x => x.Name == q.Name)) m.items.Add(q);
                foreach (var v in db.variables) if (v != null && !m.variables.Any(x => x.Name == v.Name)) m.variables.Add(v);
            }
            DialogueLua.AddToLua(db);
            LuaWatchers.Notify(LuaWatchFrequency.OnChange);
        }

        /// <summary>Puts Lua back to the initial values of the loaded databases.</summary>
        internal static void ResetDatabase()
        {
            ResetLua();
            LuaWatchers.Notify(LuaWatchFrequency.OnChange);
            SendUpdateTracker();
        }

        internal static void ResetLua()
        {
            global::Lua.ResetTables();
            foreach (var db in _loaded) DialogueLua.AddToLua(db);
        }

        public static void AddLuaObserver(string luaExpression, LuaWatchFrequency frequency, LuaChangedDelegate luaChangedHandler) =>
            LuaWatchers.Add(luaExpression, frequency, luaChangedHandler);

        public static void RemoveLuaObserver(string luaExpression, LuaWatchFrequency frequency, LuaChangedDelegate luaChangedHandler) =>
            LuaWatchers.Remove(luaExpression, frequency, luaChangedHandler);

        /// <summary>"Plays" a conversation: prints its title, then raises started and ended (events, and the
        /// OnConversationStart/OnConversationEnd messages to the participants and the Dialogue Manager).</summary>
        public static void StartConversation(string title, Transform actor = null, Transform conversant = null)
        {
            // Any title is accepted with no database lookup, while the Dialogue System warns and
            // starts nothing when the title names no conversation in its database.
            if (isConversationActive) return;
            Console.WriteLine("[conversation] " + title);
            var dm = instance;
            var receivers = new[] { actor?.gameObject, conversant?.gameObject, dm?.gameObject }.Where(g => g != null).Distinct().ToList();
            isConversationActive = true;
            try
            {
                foreach (var g in receivers) g.SendMessage("OnConversationStart", actor, SendMessageOptions.DontRequireReceiver);
                dm?.RaiseStarted(actor);
                LuaWatchers.Notify(LuaWatchFrequency.EveryDialogueEntry);
            }
            finally { isConversationActive = false; }
            foreach (var g in receivers) if (g != null) g.SendMessage("OnConversationEnd", actor, SendMessageOptions.DontRequireReceiver);
            if (dm != null) dm.RaiseEnded(actor);
            LuaWatchers.Notify(LuaWatchFrequency.EveryDialogueEntry);
            LuaWatchers.Notify(LuaWatchFrequency.EndOfConversation);
            SendUpdateTracker();
        }

        /// <summary>Shows or hides the dialogue panel of the conversation being played; none is ever on screen here.</summary>
        public static void SetDialoguePanel(bool show, bool immediate = false) { }

        /// <summary>Tells every active quest tracker to refresh.</summary>
        public static void SendUpdateTracker()
        {
            foreach (var t in UnityEngine.Object.FindObjectsOfType<StandardUIQuestTracker>()) t.UpdateTracker();
        }
    }

    // ---------- scene components ----------

    /// <summary>Names the actor that a GameObject plays.</summary>
    public class DialogueActor : MonoBehaviour
    {
        public string actor = "";
    }

    public enum DialogueSystemTriggerEvent { None, OnUse, OnStart }

    /// <summary>Runs its Lua code and starts its conversation when its trigger event happens.</summary>
    public class DialogueSystemTrigger : MonoBehaviour
    {
        public DialogueSystemTriggerEvent trigger = DialogueSystemTriggerEvent.OnUse;
        public string conversation = "";
        public string luaCode = "";
        // Not serialized, so the scene loader does not fill them with an unrelated root; a scene sets them by name.
        [NonSerialized] public Transform conversationActor;
        [NonSerialized] public Transform conversationConversant;

        protected virtual void Start()
        {
            if (trigger == DialogueSystemTriggerEvent.OnStart) Fire(null);
        }

        /// <summary>
        /// Always fires with no interactor, so the actor falls back to conversationActor or the
        /// Player-tagged object; the Dialogue System also has OnUse overloads that take the
        /// interactor and use it as the actor, which this stub lacks.
        /// </summary>
        public void OnUse()
        {
            if (trigger == DialogueSystemTriggerEvent.OnUse) Fire(null);
        }

        void Fire(Transform interactor)
        {
            if (!string.IsNullOrEmpty(luaCode)) global::Lua.Run(luaCode);
            if (string.IsNullOrEmpty(conversation)) return;
            var actor = conversationActor != null ? conversationActor : interactor != null ? interactor : GameObject.FindWithTag("Player")?.transform;
            DialogueManager.StartConversation(conversation, actor, conversationConversant != null ? conversationConversant : transform);
        }
    }

    public class Sequencer : MonoBehaviour
    {
        /// <summary>Sends a message to sequences waiting for it; no sequence ever plays here, so no one is waiting.</summary>
        public static void Message(string message) { }
    }
}
