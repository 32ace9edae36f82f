// Stands in for the engine's coroutines: Coroutine, the yield instructions and their scheduling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unlike the engine's version, which is a CustomYieldInstruction with keepWaiting, this has
    /// nothing to poll; Step recognises it by its type and RunUpdate compares real time.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitFor;       // null (next frame), WaitForEndOfFrame, Coroutine or an object with isDone
        internal float until = -1;     // game time (WaitForSeconds) or real time (WaitForSecondsRealtime)
        internal bool realtime;
        internal int frame, tick;      // when it last yielded
    }

    static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static int tick;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { EngineLoop.Report(e); more = false; }
            if (co.done) return;
            if (!more)
            {
                Finish(co);
                foreach (var w in running.ToArray())
                    if (w.waitFor == co && !w.done) Step(w);
                return;
            }
            var y = co.routine.Current;
            co.frame = Time.frameCount;
            co.tick = tick;
            co.until = -1;
            co.waitFor = null;
            switch (y)
            {
                case WaitForSeconds s: co.until = Time.time + s.seconds; co.realtime = false; break;
                case WaitForSecondsRealtime r: co.until = (float)Time.realTime + r.seconds; co.realtime = true; break;
                case IEnumerator e: co.waitFor = Start(co.owner, e, null); break;
                case WaitForEndOfFrame _: case Coroutine _: co.waitFor = y; break;
                default:
                    if (y != null && (y.GetType().GetProperty("keepWaiting") ?? y.GetType().GetProperty("isDone")) != null) co.waitFor = y;
                    break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        // Update phase: resumes what waits for a frame, for time, for another coroutine or for an isDone object.
        internal static void RunUpdate()
        {
            tick++;
            foreach (var co in running.ToArray())
            {
                if (co.done || co.waitFor is WaitForEndOfFrame) continue;
                bool ready = co.waitFor switch
                {
                    null => co.frame < Time.frameCount && (co.until < 0 || (co.realtime ? Time.realTime : Time.gameTime) + 1e-4 >= co.until),
                    Coroutine other => other.done,
                    _ => IsDone(co.waitFor)
                };
                if (ready) Step(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            int phase = ++tick;
            foreach (var co in running.ToArray())
                if (!co.done && co.waitFor is WaitForEndOfFrame && co.tick < phase) Step(co);
        }

        static bool IsDone(object o)
        {
            var t = o.GetType();
            if (t.GetProperty("keepWaiting") is PropertyInfo k) return !(bool)k.GetValue(o);
            return (bool)t.GetProperty("isDone").GetValue(o);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in running.ToArray())
                if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) Finish(co);
        }

        internal static void Clear()
        {
            foreach (var co in running) co.done = true;
            running.Clear();
        }
    }
}
