// Stand-in for the Unity engine's player loop: simulated frames, lifecycle messages, coroutines and destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static event Action OnBeginFrame, OnUpdate, OnLateUpdate, OnEndOfFrame;
        /// <summary>
        /// Each frame advances a fixed sixtieth of a second, where Unity's frame time follows real
        /// rendering.
        /// </summary>
        public const float FrameLength = 1f / 60f;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(float time, Object obj)> delayedDestroy = new List<(float, Object)>();
        static readonly List<GameObject> deferred = new List<GameObject>();
        static int deferDepth;

        /// Builds objects without running their lifecycle until the returned scope ends (as a scene load does).
        public static IDisposable Defer()
        {
            deferDepth++;
            return new Scope(() =>
            {
                if (--deferDepth > 0) return;
                var list = deferred.ToList();
                deferred.Clear();
                foreach (var go in list)
                    if (go != null && !go.isAsset && go.transform.parent == null) go.Wake();
            });
        }

        internal static bool IsDeferred => deferDepth > 0;
        internal static void DeferWake(GameObject go) => deferred.Add(go);

        sealed class Scope : IDisposable
        {
            Action end;
            public Scope(Action end) { this.end = end; }
            public void Dispose() { end?.Invoke(); end = null; }
        }

        /// Advances one frame of simulated time.
        public static void Step()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainThread);
            try { StepFrame(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        static void StepFrame()
        {
            Time.Advance(FrameLength);
            SceneManagement.SceneManager.ProcessPending();
            InputSystem.Keyboard.current.BeginFrame();
            Raise(OnBeginFrame, h => h());
            RunStarts();
            // One physics step a frame while game time runs (none while paused), with its trigger messages, before Update as in Unity.
            if (Time.deltaTime > 0)
            {
                foreach (var b in behaviours.ToArray())
                    if (b.started && b.isActiveAndEnabled) b.Send("FixedUpdate");
                Collider2D.SendTriggerEnters();
            }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) b.Send("Update");
            Coroutine.TickAll(false);
            MainThread.RunPending();
            Raise(OnUpdate, h => h());
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) b.Send("LateUpdate");
            Raise(OnLateUpdate, h => h());
            // Unity resumes these after the frame is rendered; here nothing is drawn, so they
            // follow LateUpdate straight away.
            Coroutine.TickAll(true);
            ProcessDestroys();
            Raise(OnEndOfFrame, h => h());
        }

        /// Calls each handler of an event the frame raises: what one throws is logged and the frame goes on, as in Unity.
        internal static void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers != null)
                foreach (T h in handlers.GetInvocationList())
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// Steps frames until the simulated time has advanced by the given seconds.
        public static void StepSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-5f) Step();
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = behaviours.Where(b => !b.started && b.isActiveAndEnabled).ToArray();
                if (todo.Length == 0) return;
                foreach (var b in todo)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    var r = b.Send("Start");
                    if (r is System.Collections.IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        internal static void ProcessDestroys()
        {
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (delayedDestroy[i].time <= Time.time)
                {
                    pendingDestroy.Add(delayedDestroy[i].obj);
                    delayedDestroy.RemoveAt(i);
                }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) Object.DestroyNow(o);
            }
        }

        /// Destroys every object and clears all state (tests start from a clean engine).
        public static void Reset()
        {
            // Objects made while the others are torn down (a singleton asked for in an OnDestroy) go too.
            for (int pass = 0; pass < 10 && gameObjects.Count > 0; pass++)
            {
                var roots = gameObjects.Where(g => g.transform.parent == null).ToArray();
                foreach (var go in roots) if (go.activeInHierarchy) go.Sleep();
                foreach (var go in roots) Object.DestroyNow(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            delayedDestroy.Clear();
            deferred.Clear();
            deferDepth = 0;
            Coroutine.all.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            InputSystem.Keyboard.Reset();
            Application.ResetQuit();
            MainThread.Clear();
            Cysharp.Threading.Tasks.PlayerLoopHelper.Reset();
            DG.Tweening.DOTween.Reset();
            I2.Loc.LocalizationManager.Reset();
            FMODUnity.RuntimeManager.Reset();
        }

        /// Async continuations posted on the main thread resume in the frame loop; escaping exceptions are logged, as Unity does.
        static readonly FrameContext MainThread = new FrameContext();

        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
            internal void Clear() { lock (posted) posted.Clear(); }
            internal void RunPending()
            {
                (SendOrPostCallback, object)[] now;
                lock (posted) { now = posted.ToArray(); posted.Clear(); }
                foreach (var (d, state) in now)
                    try { d(state); }
                    catch (Exception e) { Debug.LogException(e); }
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static object SendMessage(object target, string message)
        {
            var m = FindMessage(target.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                if (m != null) break;
            }
            messageCache[(type, name)] = m;
            return m;
        }
    }
}
