// Stands in for the engine's JsonUtility: the serialized fields of [Serializable] classes as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // Null fields are written as empty values, as the engine has no null for them.
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj, obj.GetType(), 0);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object obj = Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc) Read(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite, 0);
        }

        // A new instance the way the engine makes one: the parameterless constructor when there is one,
        // otherwise no constructor at all.
        internal static object Create(Type t)
        {
            // A ScriptableObject type gets a fresh instance here, so FromJson succeeds for it.
            // Unity's FromJson rejects types derived from UnityEngine.Object and leaves them to
            // FromJsonOverwrite.
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
            if (t.IsValueType || t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Supported(Type t, bool listAllowed)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            var e = Element(t);
            if (e != null) return listAllowed && Supported(e, false);
            if (t.IsGenericType || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Public and [SerializeField] fields, base class first; the engine's own classes add none.
        static List<FieldInfo> Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var list)) return list;
            list = new List<FieldInfo>();
            for (var bt = t; bt != null && bt != typeof(object) && (bt.IsValueType || bt.Assembly != typeof(Object).Assembly); bt = bt.BaseType)
            {
                int at = 0;
                foreach (var f in bt.GetFields(Flags))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Supported(f.FieldType, true))
                        list.Insert(at++, f);
            }
            return fieldCache[t] = list;
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            else if (Element(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (var item in (IEnumerable)v) Write(w, item, e, depth + 1);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                if (depth <= MaxDepth)
                {
                    v ??= Create(t);
                    foreach (var f in Fields(t))
                    {
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(v), f.FieldType, depth + 1);
                    }
                }
                w.WriteEndObject();
            }
        }

        // Reads e as type t; cur is the field's present value (filled in place for objects).
        static object Read(JsonElement e, Type t, object cur, int depth)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? cur : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
                return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (Element(t) is Type el)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray()) list.Add(Read(item, el, null, depth + 1));
                if (!t.IsArray) return list;
                var array = Array.CreateInstance(el, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            var obj = cur ?? Create(t);
            if (e.ValueKind == JsonValueKind.Object && depth <= MaxDepth)
                foreach (var f in Fields(t))
                    if (e.TryGetProperty(f.Name, out var p)) f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj), depth + 1));
            return obj;
        }
    }
}
