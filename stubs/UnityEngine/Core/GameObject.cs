// Stands in for the engine's GameObject: name, tag, layer, active state, components, Find and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Scene.roots.Add(this);
        }
        internal GameObject(GameObject template, string name)
        {
            this.name = name;
            active = template.active;
            layer = template.layer;
            tag = template.tag;
            components.Add(null);
            Scene.roots.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any int is taken as a layer here; Unity accepts only 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Scene.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t)
            {
                transform.ReplaceBy(t);
                components[0] = t;
                return t;
            }
            components.Add(c);
            if (c is MonoBehaviour mb) Scene.behaviours.Add(mb);
            Scene.Sync(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (var go in Scene.Tree(this, !includeInactive))
                foreach (var c in go.components) if (c is T t) found.Add(t);
            return found.ToArray();
        }

        // "A/B/C" is a path from a root object; a single name is searched among all active objects.
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            if (parts.Length == 1)
            {
                foreach (var go in Scene.All(true)) if (go.name == name) return go;
                return null;
            }
            foreach (var root in Scene.roots)
            {
                if (root.name != parts[0] || root.destroyed) continue;
                var t = root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // Calls the message on each live script of this object; true when one has it.
        internal bool Send(string methodName, object parameter)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Messages.Invoke(mb, methodName, parameter))
                    received = true;
            return received;
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var go in Scene.Tree(this, true))
                received |= go.Send(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
    }
}
