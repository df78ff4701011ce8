// Stand-in for Unity's UnityEngine API (Unity cannot run here): MonoBehaviour lifecycle, coroutines, time, scenes and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal Lifecycle lc;
        internal bool awoken, started;

        internal override void OnAttach() { if (lc == null) lc = Lifecycle.For(GetType()); }
        internal override void ResetCopy(GameObject owner)
        {
            base.ResetCopy(owner);
            awoken = started = false;
        }

        /// <summary>
        /// Unlike Unity, this stub starts the routine whatever the state of the GameObject; Unity
        /// refuses to start a coroutine on an inactive GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            c.Step();
            if (!c.done) EngineLoop.routines.Add(c);
            return c;
        }
    }

    // The lifecycle methods of one MonoBehaviour type, found once by reflection.
    sealed class Lifecycle
    {
        static readonly Dictionary<Type, Lifecycle> cache = new Dictionary<Type, Lifecycle>();
        /// <summary>
        /// Only these five messages are looked up, so OnEnable, OnDisable, OnDestroy, LateUpdate
        /// and FixedUpdate are never called in this stub, though Unity calls each of them.
        /// </summary>
        internal MethodInfo awake, start, update, pause, quit;

        internal static Lifecycle For(Type type)
        {
            if (cache.TryGetValue(type, out Lifecycle l)) return l;
            l = new Lifecycle
            {
                awake = Find(type, "Awake", Type.EmptyTypes),
                start = Find(type, "Start", Type.EmptyTypes),
                update = Find(type, "Update", Type.EmptyTypes),
                pause = Find(type, "OnApplicationPause", new[] { typeof(bool) }),
                quit = Find(type, "OnApplicationQuit", Type.EmptyTypes),
            };
            cache[type] = l;
            return l;
        }

        static MethodInfo Find(Type type, string name, Type[] args)
        {
            for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                MethodInfo m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null) return m;
            }
            return null;
        }

        // Runs a lifecycle method; an exception is logged, as Unity does, and the loop goes on.
        internal static void Call(MonoBehaviour b, MethodInfo m, params object[] args)
        {
            try
            {
                object r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogError(e); }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// In this stub WaitForEndOfFrame falls to the plain ready branch of Resume, so the routine
    /// goes on in the next frame's coroutine pass; Unity resumes it at the end of the same frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object wait;
        double resumeAt;
        long stepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Step()
        {
            stepFrame = EngineLoop.frame;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e) { Debug.LogError(e); done = true; return; }
            wait = routine.Current;
            if (wait is WaitForSeconds w) resumeAt = Time.timeD + w.seconds;
            else if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
        }

        // One resume check per frame; false once the routine is over.
        internal bool Resume()
        {
            // In this stub only destroying the owner ends a routine; in Unity, deactivating the
            // owner's GameObject also stops its coroutines.
            if (done || owner.destroyed) { done = true; return false; }
            bool ready;
            if (wait is WaitForSeconds) ready = Time.timeD >= resumeAt - 1e-9;
            else if (wait is AsyncOperation op) ready = op.isDone;
            else if (wait is Coroutine c) ready = c.done;
            else ready = true;
            if (ready && stepFrame < EngineLoop.frame) Step();
            return !done;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        /// <summary>
        /// Time in this stub is the frame count at a fixed 60 frames a second, so after 120 ticks
        /// Time.time is exactly 2 and deltaTime is always 1/60, whatever the wall clock; Unity's
        /// time and deltaTime follow real elapsed time, scaled by timeScale.
        /// </summary>
        internal static double timeD { get { return EngineLoop.frame / 60.0; } }
        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get { return 1f / 60f; } }
    }

    // Host-facing (stand-in only): the frame loop that Unity's player would run.
    public static class EngineLoop
    {
        internal static long frame;
        internal static int pendingRequests;
        internal static readonly LiveList<GameObject> objects = new LiveList<GameObject>();
        internal static readonly List<MonoBehaviour> tracked = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static int deferDepth;

        public static bool IsLoading { get { return loads.Count > 0; } }
        public static int PendingRequests { get { return Volatile.Read(ref pendingRequests); } }
        public static int PendingCoroutines { get { return routines.FindAll(c => !c.done).Count; } }

        public static void Tick()
        {
            if (loads.Count > 0)
            {
                AsyncOperation op = loads[0];
                op.progress = 0.9f;
                if (op.allowSceneActivation)
                {
                    loads.RemoveAt(0);
                    LoadScene(op.sceneIndex);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            frame++;
            MonoBehaviour[] snap = tracked.ToArray();
            foreach (MonoBehaviour b in snap)
            {
                if (b.started || b.destroyed || !b.enabled || !b.go.activeInHierarchy) continue;
                b.started = true;
                if (b.lc.start != null) Lifecycle.Call(b, b.lc.start);
            }
            foreach (MonoBehaviour b in snap)
            {
                if (b.started && b.lc.update != null && !b.destroyed && b.enabled && b.go.activeInHierarchy) Lifecycle.Call(b, b.lc.update);
            }
            tracked.RemoveAll(b => b.destroyed || (b.started && b.lc.update == null));
            foreach (Coroutine c in routines.ToArray()) c.Resume();
            routines.RemoveAll(c => c.done);
        }

        public static void SendApplicationPause(bool paused) { Broadcast(l => l.pause, paused); }
        public static void SendApplicationQuit() { Broadcast(l => l.quit); }

        static void Broadcast(Func<Lifecycle, MethodInfo> pick, params object[] args)
        {
            foreach (GameObject g in objects.items.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.destroyed && pick(b.lc) is MethodInfo m) Lifecycle.Call(b, m, args);
                }
            }
        }

        internal static void RequestAwake(MonoBehaviour b)
        {
            if (b.awoken) return;
            if (deferDepth > 0) deferred.Add(b);
            else RunAwake(b);
        }

        static void RunAwake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.go.activeInHierarchy) return;
            b.awoken = true;
            if (b.lc.start != null || b.lc.update != null) tracked.Add(b);
            if (b.lc.awake != null) Lifecycle.Call(b, b.lc.awake);
        }

        // The object just became active in hierarchy: wake what has not woken below it.
        internal static void AwakeTree(GameObject g)
        {
            List<MonoBehaviour> sleeping = null;
            CollectSleeping(g, ref sleeping);
            if (sleeping != null) foreach (MonoBehaviour b in sleeping) RequestAwake(b);
        }
        static void CollectSleeping(GameObject g, ref List<MonoBehaviour> into)
        {
            foreach (Component c in g.components)
                if (c is MonoBehaviour b && !b.awoken) (into ??= new List<MonoBehaviour>()).Add(b);
            foreach (Transform child in g.tr.children)
                if (child.go.active) CollectSleeping(child.go, ref into);
        }

        internal static void RequestLoad(int index)
        {
            if (!SceneManager.scenes.ContainsKey(index)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded: it is not registered."); return; }
            loads.Add(new AsyncOperation { sceneIndex = index });
        }

        static void LoadScene(int index)
        {
            foreach (GameObject g in objects.items.ToArray())
            {
                if (!g.destroyed && g.tr.parentT == null && !g.keep && !g.isAsset) Object.Destroy(g);
            }
            SceneManager.ActiveSceneName = SceneManager.scenes[index].Key;
            Debug.Log("[Scene] " + SceneManager.ActiveSceneName + " loaded at " + Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s");
            deferDepth++;
            try { SceneManager.scenes[index].Value(); }
            catch (Exception e) { Debug.LogError(e); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            MonoBehaviour[] pending = deferred.ToArray();
            deferred.Clear();
            foreach (MonoBehaviour b in pending) RunAwake(b);
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// In Unity, version, identifier and productName are read-only and come from the player
        /// settings; in this stub they are fixed defaults that any code may set.
        /// </summary>
        public static string version { get; set; } = "0.1";
        public static string identifier { get; set; } = "com.Company.ProductName";
        public static string productName { get; set; } = "Game";

        /// <summary>
        /// Unlike Unity, which uses a fixed per-platform folder, this stub takes
        /// PERSISTENT_DATA_PATH when it is set, else a folder named after productName under local
        /// application data, and creates the folder on each read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void LoadLevel(int index) { EngineLoop.RequestLoad(index); }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in SceneManager.scenes)
            {
                if (s.Value.Key != levelName) continue;
                EngineLoop.RequestLoad(s.Key);
                return EngineLoop.loads[EngineLoop.loads.Count - 1];
            }
            Debug.LogError("Scene '" + levelName + "' couldn't be loaded: it is not registered.");
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly SortedDictionary<int, KeyValuePair<string, Action>> scenes = new SortedDictionary<int, KeyValuePair<string, Action>>();

        // Host-facing: the scene with this build index and name is built by build().
        public static void Register(int buildIndex, string name, Action build) { scenes[buildIndex] = new KeyValuePair<string, Action>(name, build); }
        public static string ActiveSceneName { get; internal set; } = "";
    }
}
