// Stands in for the engine's MonoBehaviour: script components, their messages (called by reflection) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, on;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Messages.Find(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, (IEnumerator)Messages.Call(this, m, value), methodName);
        }
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);

        protected internal override Component CloneInto(GameObject target)
        {
            var c = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
            c.gameObject = target;
            c.enabled = enabled;
            return c;
        }
    }

    // Finds and calls a script's messages (public or private, 0 or 1 parameter), cached per type.
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
            return cache[(type, name)] = found;
        }

        internal static object Call(MonoBehaviour target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                else if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
                args = new[] { arg };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { EngineLoop.Report(e.InnerException); return null; }
        }

        // Calls the message when the script has it; true when it has.
        internal static bool Invoke(MonoBehaviour target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            Call(target, m, arg);
            return true;
        }
    }

    // Instantiate's field copying: scripts get their serialized fields, engine components their own fields,
    // with references into the cloned hierarchy pointed at the clones and lists/arrays copied.
    static class Cloning
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool script = src is MonoBehaviour;
            for (var t = src.GetType(); t.Assembly != typeof(Object).Assembly || !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (script && (f.IsInitOnly || !(f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false))
                        || !Serializable(f.FieldType, 0))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, script ? 0 : -1));
                }
        }

        static bool IsCore(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
            || t == typeof(Transform) || t == typeof(RectTransform);

        static bool Serializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), depth);
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0], depth);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            // Plain serializable classes count only down to seven nested levels here; Unity's
            // serializer goes to ten.
            return depth < 7 && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        // depth < 0: engine component field (no serialization rules, plain classes stay shared).
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // Null stays null in the clone; Unity's serializer gives a script's null arrays
                // and lists empty ones and its null plain serializable class fields new instances.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(arr.GetValue(i), map, depth), i);
                    return arr;
            }
            // The copy takes the value's runtime type; Unity's serializer copies a plain class
            // field as its declared type, dropping the data of a derived class.
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(Copy(item, map, depth));
                return list;
            }
            if (depth < 0 || t.IsValueType || !Serializable(t, depth)) return v;
            var copy = t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Flags))
                    if (!f.IsInitOnly && (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, depth + 1))
                        f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
