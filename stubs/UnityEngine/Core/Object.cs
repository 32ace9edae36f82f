// Stands in for the engine's Object base class: identity, destroyed-equals-null, Destroy and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null || o.destroyed);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null) return;
            // Only GameObjects and components wait in the queue; other objects count as destroyed
            // at once and t is ignored, while Unity defers every Destroy until after the current
            // update or t seconds.
            if (obj is GameObject || obj is Component) Scene.destroyQueue.Add((obj, Time.time + t));
            else obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var t = Source(original)?.transform;
            return Clone(original, null, false, t != null ? t.position : Vector3.zero, t != null ? t.rotation : Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var t = Source(original)?.transform;
            return Clone(original, parent, false, t != null ? t.localPosition : Vector3.zero, t != null ? t.localRotation : Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Clone(original, parent, true, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Scene.All(true))
                foreach (var c in go.components)
                    if (c is T t) found.Add(t);
            return found.ToArray();
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Scene.All(true))
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        static GameObject Source(Object o) => o as GameObject ?? (o as Component)?.gameObject;

        // Clones the original's whole hierarchy; world=true puts the clone at position/rotation in world space,
        // otherwise position/rotation are local to the parent (or world when there is none).
        static T Clone<T>(T original, Transform parent, bool world, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = Source(original);
            if (src == null)
            {
                // A shallow copy: reference fields stay shared, while Unity copies such objects
                // through serialization.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Scene.suspend++;
            try
            {
                root = CloneTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c) Cloning.CopyFields(c, (Component)pair.Value, map);
                var tr = root.transform;
                if (parent != null) tr.SetParent(parent, false);
                if (world) { tr.position = position; tr.rotation = rotation; }
                else { tr.localPosition = position; tr.localRotation = rotation; }
            }
            finally { Scene.suspend--; }
            Scene.Sync(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src, src.name);
            map[src] = go;
            foreach (var c in src.components)
            {
                var clone = c.CloneInto(go);
                clone.gameObject = go;
                clone.destroyed = false;
                clone.id = ++lastId;
                if (clone is Transform t) go.components[0] = t;
                else go.components.Add(clone);
                if (clone is MonoBehaviour mb) Scene.behaviours.Add(mb);
                map[c] = clone;
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map).transform.Attach(go.transform);
            return go;
        }
    }
}
