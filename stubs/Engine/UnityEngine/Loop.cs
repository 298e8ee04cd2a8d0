// Stand-in for the Unity engine's player loop: a frame loop with its own clock (Time), Start/Update/LateUpdate,
// Invoke and InvokeRepeating, coroutines, delayed Destroy, and a queue for callbacks from other threads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Unity's fixedTime moves in fixed-timestep steps, but here it always equals time.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float unscaledDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// Unity scales time and deltaTime by timeScale, but Loop.Step never reads this field, so
        /// it neither slows nor stops the clock, and unscaledDeltaTime is simply deltaTime.
        /// </summary>
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal float resumeAt;
        internal Func<bool> waitFor;
        internal bool endOfFrame, done;
    }

    /// <summary>The frame loop. The Player steps it at about real speed; tests step it fast.</summary>
    public static class Loop
    {
        class InvokeEntry { public MonoBehaviour mb; public string method; public float at; public float repeat; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        static int pending;

        /// <summary>How many web requests are under way (the tests wait for them before moving the clock on).</summary>
        public static int Pending { get { return System.Threading.Volatile.Read(ref pending); } }
        internal static void BeginWork() { System.Threading.Interlocked.Increment(ref pending); }
        internal static void EndWork() { System.Threading.Interlocked.Decrement(ref pending); }

        /// <summary>Queues an action from any thread; the next frame runs it on the main thread.</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        internal static void After(float seconds, Action a) { timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, a)); }
        internal static void Register(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }
        internal static void ScheduleStart(MonoBehaviour mb) { if (!toStart.Contains(mb)) toStart.Add(mb); }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            while (posted.TryDequeue(out var a)) Safe(a);
            foreach (var t in timers.Where(t => t.Key <= Time.time).ToList()) { timers.Remove(t); Safe(t.Value); }
            foreach (var mb in toStart.ToArray())
            {
                toStart.Remove(mb);
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                LifeCycle.Call(mb, "Start");
            }
            // As in the engine, a behaviour enabled during this pass gets its first Update next frame.
            foreach (var mb in behaviours.Where(b => b.started && b.isActiveAndEnabled).ToArray())
                if (mb.isActiveAndEnabled) CallIfPresent(mb, "Update");
            RunInvokes();
            foreach (var c in coroutines.ToArray()) if (!c.endOfFrame) Advance(c);
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) CallIfPresent(mb, "LateUpdate");
            foreach (var c in coroutines.ToArray()) if (c.endOfFrame) { c.endOfFrame = false; Resume(c); }
            FlushDestroy();
            Input.EndFrame();
        }

        /// <summary>Runs frames of dt seconds until the clock has moved on by seconds.</summary>
        public static void Run(float seconds, float dt = 0.05f)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Step(dt);
        }

        /// <summary>Drops every object, invoke and coroutine (tests start each scene afresh).</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToArray()) g.OnEngineDestroy();
            GameObject.all.Clear();
            behaviours.Clear(); toStart.Clear(); invokes.Clear(); coroutines.Clear(); toDestroy.Clear(); timers.Clear();
            while (posted.TryDequeue(out _)) { }
            Time.time = 0f; Time.frameCount = 0;
        }

        static void CallIfPresent(MonoBehaviour mb, string name) { if (LifeCycle.Has(mb, name)) LifeCycle.Call(mb, name); }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (LifeCycle.Find(mb.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { mb = mb, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return invokes.Any(i => i.mb == (object)mb && (method == null || i.method == method)); }

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.at <= Time.time).OrderBy(i => i.at).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (i.repeat > 0f && !i.mb.isActiveAndEnabled) continue;
                LifeCycle.Call(i.mb, i.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine c, IEnumerator e)
        {
            foreach (var x in coroutines.Where(x => x.owner == (object)mb && (c == null || x == c) && (e == null || x.root == e)).ToList())
            {
                x.done = true;
                coroutines.Remove(x);
            }
        }

        static void Advance(Coroutine c)
        {
            if (c.done) return;
            if (c.waitFor != null) { if (!c.waitFor()) return; c.waitFor = null; }
            if (c.resumeAt > Time.time) return;
            Resume(c);
        }

        static void Resume(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                if (c.owner.destroyed) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y == null) return;
                if (y is WaitForSeconds w) { c.resumeAt = Time.time + w.seconds; return; }
                if (y is WaitForEndOfFrame) { c.endOfFrame = true; return; }
                if (y is Coroutine inner) { c.waitFor = () => inner.done; return; }
                if (y is CustomYieldInstruction cy) { if (cy.keepWaiting) { c.waitFor = () => !cy.keepWaiting; return; } continue; }
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                return;
            }
            if (c.stack.Count == 0) Finish(c);
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static void QueueDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }

        static void FlushDestroy()
        {
            var list = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (var o in list) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = g.transform.Subtree().ToList();
                foreach (var x in all)
                    foreach (var c in x.components.ToArray()) DestroyComponent(c, x.activeInHierarchy);
                g.transform.DetachQuiet();
                foreach (var x in all) { x.transform.OnEngineDestroy(); x.OnEngineDestroy(); }
            }
            else if (o is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.Remove(c); }
            else o.OnEngineDestroy();
        }

        static void DestroyComponent(Component c, bool active)
        {
            // A Transform is skipped here without any message, whereas Unity refuses to destroy a
            // Transform and logs an error asking for the GameObject to be destroyed instead.
            if (c is Transform) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) LifeCycle.Call(mb, "OnDisable");
                LifeCycle.Call(mb, "OnDestroy");
            }
            if (c is MonoBehaviour m2) { behaviours.Remove(m2); CancelInvoke(m2, null); StopCoroutine(m2, null, null); }
            c.OnEngineDestroy();
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && LifeCycle.Has(mb, "OnApplicationPause")) LifeCycle.Call(mb, "OnApplicationPause", paused);
        }
    }
}
