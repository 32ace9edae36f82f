// Stands in for the engine's player loop: the scene's objects, the lifecycle messages, Time, and the host's entry points.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static string dataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "Assets");
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
        public static Action<string> loadScene;
        public static Action quit;
        internal static readonly List<Exception> exceptions = new List<Exception>();
        static float accumulator;

        public static IEnumerable<GameObject> Roots => Scene.roots.ToArray();

        public static void BeginScene() => Scene.building = true;

        public static void EndScene()
        {
            Scene.building = false;
            foreach (var root in Scene.roots.ToArray()) Scene.Sync(root);
        }

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.gameTime += Time.deltaTime;
            Time.realTime += dt;
            accumulator += Time.deltaTime;
            // No catch-up cap: the engine limits a frame's simulated time by
            // Time.maximumDeltaTime, while this loop runs every fixed step the accumulator holds,
            // e.g. 50 for a 1-second frame at timeScale 1.
            while (accumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                accumulator -= Time.fixedDeltaTime;
                FixedStep();
            }
            Scene.RunStarts();
            Scene.Send("Update");
            Coroutines.RunUpdate();
            Scene.Send("LateUpdate");
            Coroutines.RunEndOfFrame();
            var due = Scene.destroyQueue.FindAll(d => d.at <= Time.time + 1e-4f);
            Scene.destroyQueue.RemoveAll(due.Contains);
            foreach (var d in due) Scene.DestroyNow(d.obj);
            if (SceneManager.pending != null)
            {
                string name = SceneManager.pending;
                SceneManager.pending = null;
                UnloadScene();
                loadScene?.Invoke(name);
            }
        }

        public static void FixedStep()
        {
            Time.inFixedStep = true;
            try
            {
                Scene.RunStarts();
                Scene.Send("FixedUpdate");
            }
            finally { Time.inFixedStep = false; }
        }

        public static void UnloadScene()
        {
            foreach (var root in Scene.roots.ToArray()) Scene.DestroyNow(root);
            Scene.destroyQueue.Clear();
            Coroutines.Clear();
        }

        public static void Broadcast(string message, object arg)
        {
            foreach (var mb in Scene.behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Invoke(mb, message, arg);
        }

        // An exception thrown by a script is logged and the loop goes on, as in the engine.
        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    // The loaded scene: root objects in creation order, the script components, pending destroys.
    static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static bool building;
        internal static int suspend;

        // Depth first from go; activeOnly skips inactive objects and what is below them.
        internal static List<GameObject> Tree(GameObject go, bool activeOnly, List<GameObject> into = null)
        {
            into ??= new List<GameObject>();
            if (go.destroyed || activeOnly && !go.activeInHierarchy) return into;
            into.Add(go);
            foreach (var c in go.transform.children.ToArray()) Tree(c.gameObject, activeOnly, into);
            return into;
        }

        internal static List<GameObject> All(bool activeOnly)
        {
            var all = new List<GameObject>();
            foreach (var r in roots.ToArray()) Tree(r, activeOnly, all);
            return all;
        }

        // Brings the scripts below go in line with their active state: Awake, OnEnable, OnDisable.
        internal static void Sync(GameObject go)
        {
            if (building || suspend > 0) return;
            foreach (var g in Tree(go, false))
            {
                bool active = g.activeInHierarchy;
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed || mb.gameObject != g) continue;
                    if (active && !mb.awoken)
                    {
                        mb.awoken = true;
                        Messages.Invoke(mb, "Awake");
                    }
                    if (mb.destroyed) continue;
                    bool on = mb.enabled && g.activeInHierarchy;
                    if (on && !mb.on)
                    {
                        mb.on = true;
                        Messages.Invoke(mb, "OnEnable");
                    }
                    else if (!on && mb.on)
                    {
                        mb.on = false;
                        Messages.Invoke(mb, "OnDisable");
                    }
                    if (!g.activeInHierarchy) Coroutines.Stop(mb, null);
                }
            }
        }

        internal static void RunStarts()
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.on && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Messages.Invoke(mb, "Start");
                }
        }

        internal static void Send(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.on && mb.started && !mb.destroyed) Messages.Invoke(mb, message);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go, false);
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.on)
                        {
                            mb.on = false;
                            Messages.Invoke(mb, "OnDisable");
                        }
                if (go.destroyed) return;
                go.transform.Attach(null);
                roots.Remove(go);
                foreach (var g in tree)
                {
                    foreach (var c in g.components.ToArray()) Remove(c);
                    g.destroyed = true;
                }
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.on)
                {
                    mb.on = false;
                    Messages.Invoke(mb, "OnDisable");
                }
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Remove(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, null);
                behaviours.Remove(mb);
                if (mb.awoken)
                {
                    mb.awoken = false;
                    Messages.Invoke(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Inside FixedUpdate this still gives the frame's game time, already advanced by the whole
        /// frame; the engine gives Time.fixedTime there.
        /// </summary>
        public static float time => (float)gameTime;
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : frameDelta; internal set => frameDelta = value; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Fixed and read-only here; the engine's fixedDeltaTime can be set, with 0.02 as its
        /// default.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float fixedUnscaledDeltaTime => 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static double gameTime, realTime;
        internal static float frameDelta;
        internal static bool inFixedStep;
    }
}
