// Stand-in for the Pixel Crushers Dialogue System's Lua layer (Lua, Lua.Result, SymbolExtensions, Lua observers) over MoonSharp.
// `Lua` lives in the global namespace: src/ imports both the class (via `using PixelCrushers.DialogueSystem;`) and a namespace
// `PixelCrushers.DialogueSystem.Lua` (QuestPromptManager names `Result` bare), and one compilation cannot hold a type and a
// namespace of the same full name. The alias below gives that bare `Result` its meaning.
global using Result = Lua.Result;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using MoonSharp.Interpreter;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.Lua { }

/// <summary>The Dialogue System's Lua environment: one shared MoonSharp script whose state outlives scene loads.</summary>
public static class Lua
{
    /// <summary>The value a Lua chunk returned.</summary>
    public struct Result
    {
        internal readonly DynValue value;
        internal Result(DynValue value) { this.value = value; }
        DynValue V => value ?? DynValue.Nil;

        public bool IsNull => V.IsNil();
        public string AsString => V.Type == DataType.String ? V.String : V.IsNil() ? "nil" : V.Type == DataType.Boolean ? (V.Boolean ? "true" : "false") : V.CastToString() ?? V.ToPrintString();
        public bool AsBool => V.Type == DataType.Boolean ? V.Boolean
            : V.Type == DataType.String ? string.Equals(V.String.Trim(), "true", StringComparison.OrdinalIgnoreCase)
            : V.Type == DataType.Number && V.Number != 0;
        public float AsFloat => (float)AsDouble;
        public int AsInt => (int)AsDouble;
        double AsDouble => V.Type == DataType.Number ? V.Number : V.Type == DataType.Boolean ? (V.Boolean ? 1 : 0)
            : V.Type == DataType.String && double.TryParse(V.String, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        public override string ToString() => AsString;
    }

    static Script _script;

    internal static Script Env
    {
        get
        {
            if (_script != null) return _script;
            NotUnity();
            _script = new Script(CoreModules.Preset_SoftSandbox);
            _script.Options.DebugPrint = s => Debug.Log(s);
            ResetTables();
            // Functions that conversation scripts call.
            Register("CurrentQuestState", (c, a) => DynValue.NewString(QuestLog.StateToString(QuestLog.GetQuestState(a[0].CastToString()))));
            Register("SetQuestState", (c, a) => { QuestLog.SetQuestState(a[0].CastToString(), QuestLog.StringToState(a[1].CastToString())); return DynValue.Nil; });
            return _script;
        }
    }

    // MoonSharp takes any loaded UnityEngine.* type (the stand-ins here) for Unity and then fails to load Unity's script
    // loader, printing an error. Its platform detection is marked done, as plain .NET, before it first runs.
    static void NotUnity()
    {
        var t = typeof(Script).Assembly.GetType("MoonSharp.Interpreter.Platforms.PlatformAutoDetector");
        var done = t?.GetField("m_AutoDetectionsDone", BindingFlags.Static | BindingFlags.NonPublic);
        if (done == null || (bool)done.GetValue(null)) return;
        t.GetProperty("IsRunningOnClr4", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(null, true);
        done.SetValue(null, true);
    }

    static void Register(string name, Func<ScriptExecutionContext, CallbackArguments, DynValue> f) =>
        _script.Globals.Set(name, DynValue.NewCallback(new CallbackFunction(f, name)));

    /// <summary>Fresh, empty Actor / Item (= Quest) / Location / Variable / Conversation tables.</summary>
    internal static void ResetTables()
    {
        var g = Env.Globals;
        foreach (var name in new[] { "Actor", "Item", "Location", "Variable", "Conversation" }) g[name] = new Table(_script);
        g["Quest"] = g["Item"];
    }

    internal static Table GlobalTable(string name) => Env.Globals.Get(name).Table;

    /// <summary>Runs a chunk and returns what it returned (nil if nothing); errors are logged, as the Dialogue System does.</summary>
    public static Result Run(string luaCode)
    {
        if (string.IsNullOrWhiteSpace(luaCode)) return new Result(DynValue.Nil);
        var r = Execute(luaCode, true);
        LuaWatchers.Notify(LuaWatchFrequency.OnChange);
        return r;
    }

    public static bool IsTrue(string luaCondition) => string.IsNullOrWhiteSpace(luaCondition) || Run("return " + luaCondition).AsBool;

    internal static Result Execute(string luaCode, bool logErrors)
    {
        try { return new Result(Env.DoString(luaCode)); }
        catch (InterpreterException e)
        {
            if (logErrors) Debug.LogError($"Lua: {e.DecoratedMessage ?? e.Message} in: {luaCode}");
            else throw;
            return new Result(DynValue.Nil);
        }
    }

    /// <summary>Makes a C# method callable from Lua under that name; Lua numbers, strings and booleans convert to its parameter types.</summary>
    public static void RegisterFunction(string functionName, object target, MethodInfo method)
    {
        if (string.IsNullOrEmpty(functionName) || method == null) return;
        var ps = method.GetParameters();
        var fn = DynValue.NewCallback(new CallbackFunction((ctx, args) =>
        {
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = i < args.Count ? ToClr(args[i], ps[i].ParameterType) : ps[i].HasDefaultValue ? ps[i].DefaultValue : Default(ps[i].ParameterType);
            object ret;
            try { ret = method.Invoke(method.IsStatic ? null : target, values); }
            catch (TargetInvocationException e) { throw new ScriptRuntimeException($"{functionName}: {(e.InnerException ?? e).Message}"); }
            return method.ReturnType == typeof(void) ? DynValue.Void : DynValue.FromObject(ctx.GetScript(), ret);
        }, functionName));
        Env.Globals.Set(functionName, fn);
    }

    public static void UnregisterFunction(string functionName)
    {
        if (string.IsNullOrEmpty(functionName)) return;
        Env.Globals.Set(functionName, DynValue.Nil);
    }

    static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

    internal static object ToClr(DynValue v, Type t)
    {
        if (t == typeof(string)) return v.IsNil() ? null : v.Type == DataType.String ? v.String : new Result(v).AsString;
        if (t == typeof(bool)) return new Result(v).AsBool;
        if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v.Type == DataType.Number ? v.Number : new Result(v).AsFloat, t, CultureInfo.InvariantCulture);
        if (t.IsEnum) return v.Type == DataType.String ? Enum.Parse(t, v.String, true) : Enum.ToObject(t, (int)v.CastToNumber().GetValueOrDefault());
        if (t == typeof(object) || t == typeof(DynValue)) return t == typeof(DynValue) ? v : v.ToObject();
        try { return v.ToObject(t); } catch { return Default(t); }
    }

    internal static DynValue ToLua(object value) => value == null ? DynValue.Nil : DynValue.FromObject(Env, value);

    /// <summary>Lua source that recreates a value (tables recursively; functions and userdata become nil).</summary>
    internal static string Serialize(DynValue v, int depth = 0)
    {
        switch (v.Type)
        {
            case DataType.Boolean: return v.Boolean ? "true" : "false";
            case DataType.Number:
                var n = v.Number;
                return double.IsNaN(n) ? "(0/0)" : double.IsInfinity(n) ? (n > 0 ? "math.huge" : "-math.huge") : n.ToString("R", CultureInfo.InvariantCulture);
            case DataType.String: return Quote(v.String);
            case DataType.Table:
                if (depth > 8) return "{}";
                var sb = new StringBuilder("{");
                foreach (var p in v.Table.Pairs)
                {
                    if (p.Key.Type != DataType.String && p.Key.Type != DataType.Number) continue;
                    if (p.Value.Type == DataType.Function || p.Value.Type == DataType.ClrFunction || p.Value.Type == DataType.UserData) continue;
                    sb.Append(IsIdentifier(p.Key) ? p.Key.String : "[" + Serialize(p.Key) + "]").Append('=').Append(Serialize(p.Value, depth + 1)).Append(", ");
                }
                return sb.Append('}').ToString();
            default: return "nil";
        }
    }

    static readonly HashSet<string> _keywords = new HashSet<string> { "and", "break", "do", "else", "elseif", "end", "false", "for", "function",
        "goto", "if", "in", "local", "nil", "not", "or", "repeat", "return", "then", "true", "until", "while" };

    static bool IsIdentifier(DynValue key) => key.Type == DataType.String && key.String.Length > 0 && !char.IsDigit(key.String[0])
        && key.String.All(c => c == '_' || (c < 128 && char.IsLetterOrDigit(c))) && !_keywords.Contains(key.String);

    internal static string Quote(string s)
    {
        var sb = new StringBuilder("\"");
        foreach (var c in s)
            switch (c)
            {
                case '\\': sb.Append("\\\\"); break;
                case '"': sb.Append("\\\""); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default: if (c < 32) sb.Append('\\').Append(((int)c).ToString("000")); else sb.Append(c); break;
            }
        return sb.Append('"').ToString();
    }

    /// <summary>The console command `lua CODE`: runs the code as a conversation line's script would, then prints "[lua] value" if it returned one.</summary>
    internal static void ConsoleCommand(string code)
    {
        Result r;
        try { r = new Result(Env.DoString(code)); }
        catch (SyntaxErrorException)
        {
            // A bare expression (`lua Variable["Bank"]`) is evaluated, as an interactive Lua prompt does.
            try { r = new Result(Env.DoString("return " + code)); }
            catch (InterpreterException) { r = Execute(code, true); }
        }
        catch (InterpreterException e) { Debug.LogError($"Lua: {e.DecoratedMessage ?? e.Message} in: {code}"); r = new Result(DynValue.Nil); }
        var values = r.value == null ? new DynValue[0] : r.value.Type == DataType.Tuple ? r.value.Tuple : new[] { r.value };
        if (values.Any(v => !v.IsNil() && !v.IsVoid())) Console.WriteLine("[lua] " + string.Join(", ", values.Select(v => v.Type == DataType.Table ? Serialize(v) : new Result(v).AsString)));
        // The line's conversation then ends: every kind of observer looks, and quest trackers refresh.
        LuaWatchers.Notify(LuaWatchFrequency.OnChange);
        LuaWatchers.Notify(LuaWatchFrequency.EveryDialogueEntry);
        LuaWatchers.Notify(LuaWatchFrequency.EndOfConversation);
        DialogueManager.SendUpdateTracker();
    }

#pragma warning disable CA2255
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void RegisterConsole() => Player.Commands["lua"] = ConsoleCommand;
#pragma warning restore CA2255
}

namespace PixelCrushers.DialogueSystem
{
    public static class SymbolExtensions
    {
        /// <summary>The method that the lambda's body calls, e.g. GetMethodInfo(() => Foo(0)).</summary>
        public static MethodInfo GetMethodInfo(Expression<Action> expression) =>
            expression.Body is MethodCallExpression call ? call.Method : throw new ArgumentException("Expression is not a method call", nameof(expression));
    }

    /// <summary>When an observer re-evaluates its expression. OnChange: right after any change made through the stand-in (and each frame).</summary>
    public enum LuaWatchFrequency { EveryUpdate, EveryDialogueEntry, EndOfConversation, OnChange }

    public delegate void LuaChangedDelegate(LuaWatchItem luaWatchItem, global::Lua.Result newValue);

    /// <summary>One observed Lua expression with the value it had when last looked at.</summary>
    public class LuaWatchItem
    {
        internal readonly string luaExpression;
        internal readonly LuaWatchFrequency frequency;
        internal readonly LuaChangedDelegate handler;
        internal QuestChangedDelegate questHandler;
        internal string lastValue;
        internal bool removed, warned;

        internal LuaWatchItem(string luaExpression, LuaWatchFrequency frequency, LuaChangedDelegate handler)
        {
            this.luaExpression = luaExpression;
            this.frequency = frequency;
            this.handler = handler;
            lastValue = Key(Evaluate());
        }

        DynValue _chunk;

        internal global::Lua.Result Evaluate()
        {
            try
            {
                // Compiled once; it reads the globals each time it runs.
                if (_chunk == null) _chunk = global::Lua.Env.LoadString("return " + luaExpression);
                return new global::Lua.Result(global::Lua.Env.Call(_chunk));
            }
            catch (InterpreterException e)
            {
                if (!warned) { warned = true; Debug.LogWarning($"Lua observer '{luaExpression}': {e.DecoratedMessage ?? e.Message}"); }
                return new global::Lua.Result(DynValue.Nil);
            }
        }

        static string Key(global::Lua.Result r) => r.value == null ? "nil" : r.value.Type + ":" + (r.value.Type == DataType.Table ? r.value.Table.GetHashCode().ToString() : r.AsString);

        internal void Check()
        {
            if (removed) return;
            var value = Evaluate();
            var key = Key(value);
            if (key == lastValue) return;
            lastValue = key;
            try { handler?.Invoke(this, value); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>The observers, and the hidden object whose Update polls the per-frame ones.</summary>
    internal class LuaWatchers : MonoBehaviour
    {
        static readonly List<LuaWatchItem> _items = new List<LuaWatchItem>();
        static LuaWatchers _runner;
        static int _depth;

        internal static LuaWatchItem Add(string expression, LuaWatchFrequency frequency, LuaChangedDelegate handler)
        {
            var item = new LuaWatchItem(expression, frequency, handler);
            _items.Add(item);
            if (_runner == null)
            {
                var go = new GameObject("[Dialogue System Lua Observers]");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<LuaWatchers>();
            }
            return item;
        }

        internal static void Remove(string expression, LuaWatchFrequency frequency, LuaChangedDelegate handler) =>
            Remove(expression, frequency, i => Equals(i.handler, handler));

        internal static void Remove(string expression, LuaWatchFrequency frequency, Func<LuaWatchItem, bool> match)
        {
            foreach (var i in _items.Where(i => i.luaExpression == expression && i.frequency == frequency && match(i)).ToList())
            {
                i.removed = true;
                _items.Remove(i);
            }
        }

        internal static void Notify(LuaWatchFrequency frequency)
        {
            if (_depth > 8) return;
            _depth++;
            try { foreach (var i in _items.Where(i => i.frequency == frequency).ToList()) i.Check(); }
            finally { _depth--; }
        }

        void Update()
        {
            Notify(LuaWatchFrequency.EveryUpdate);
            Notify(LuaWatchFrequency.OnChange);
        }
    }
}
