// Stand-in for UnityEngine.JsonUtility over Newtonsoft.Json, with Unity's field rules: public or [SerializeField]
// fields (no properties, no [NonSerialized]), nested [Serializable] classes never null, enums as numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : ToToken(obj, obj.GetType(), 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var token = Parse(json);
            if (!(token is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            var target = New(type);
            Populate(o, target, 0);
            return target;
        }
        public static void FromJsonOverwrite(string json, object target)
        {
            if (!string.IsNullOrEmpty(json)) Populate((JObject)Parse(json), target, 0);
        }
        // Strings that look like dates stay strings, as in Unity.
        static JToken Parse(string json) => JToken.ReadFrom(new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None });

        // As Unity, a class with no parameterless constructor is made without running one.
        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        static bool IsList(Type t, out Type element)
        {
            element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return element != null;
        }

        static bool Supported(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsList(t, out _) || Player.IsPlainSerializable(t);

        static JToken ToToken(object v, Type t, int depth)
        {
            if (t == typeof(string)) return new JValue((string)v ?? "");
            if (t.IsEnum) return new JValue(Convert.ToInt64(v));
            if (t.IsPrimitive) return new JValue(v);
            if (typeof(Object).IsAssignableFrom(t)) return new JObject { ["instanceID"] = v is Object uo && uo ? uo.GetInstanceID() : 0 };
            if (IsList(t, out var el))
            {
                var a = new JArray();
                if (v != null) foreach (var e in (IEnumerable)v) a.Add(ToToken(e, el, depth + 1));
                return a;
            }
            var o = new JObject();
            if (depth > 10) return o;
            if (v == null) v = New(t);
            foreach (var f in Player.SerializedFields(t))
                if (Supported(f.FieldType)) o[f.Name] = ToToken(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static void Populate(JObject o, object target, int depth)
        {
            foreach (var f in Player.SerializedFields(target.GetType()))
            {
                if (!Supported(f.FieldType)) continue;
                if (o.TryGetValue(f.Name, out var tok)) f.SetValue(target, FromToken(tok, f.FieldType, f.GetValue(target), depth + 1));
                else if (f.GetValue(target) == null && Player.IsPlainSerializable(f.FieldType) && depth < 10)
                    f.SetValue(target, FromToken(new JObject(), f.FieldType, null, depth + 1));
            }
        }

        static object FromToken(JToken tok, Type t, object current, int depth)
        {
            if (t == typeof(string)) return tok.Type == JTokenType.Null ? "" : tok.Type == JTokenType.String ? (string)tok : tok.ToString(Formatting.None);
            if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok) : Enum.ToObject(t, tok.ToObject<long>());
            if (t.IsPrimitive) return tok.Type == JTokenType.Null ? Activator.CreateInstance(t) : tok.ToObject(t);
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (IsList(t, out var el))
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
                if (tok is JArray a) foreach (var e in a) list.Add(FromToken(e, el, null, depth + 1));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(el, list.Count); list.CopyTo(arr, 0); return arr;
            }
            var target = t.IsValueType && current != null ? current : New(t);
            if (depth < 10) Populate(tok as JObject ?? new JObject(), target, depth);
            return target;
        }
    }
}
