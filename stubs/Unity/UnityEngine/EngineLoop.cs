// Stand-in for the Unity engine (not Unity's code): the player loop. This class is the stand-in's own API, not Unity's:
// the host and the tests step frames, run for a span of game time, register scenes and reset the world through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        internal class InvokeTimer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> LiveObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> Invokes = new List<InvokeTimer>();
        static readonly List<(Object target, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int deferred;

        /// <summary>Runs each fixed step after FixedUpdate (the physics step of the stand-in hooks in here).</summary>
        public static event Action FixedStep;

        /// <summary>Adds a scene to the build settings' list: loading it by name or index runs <paramref name="build"/>.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        /// <summary>Makes <paramref name="asset"/> (a prefab, say) what Resources.Load(<paramref name="path"/>) returns.</summary>
        public static void RegisterResource(string path, Object asset) => Resources.Registered[path] = asset;

        /// <summary>
        /// A root for prefab assets (the editor's asset database is the host's part): inactive, so that its objects do not run,
        /// and in no scene, as a prefab asset is (their scene is not valid, and scene loads leave them); Reset destroys it.
        /// </summary>
        public static GameObject CreatePrefabRoot(string name)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            root.sceneData = null;
            return root;
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void Step(float deltaTime)
        {
            var outer = System.Threading.SynchronizationContext.Current;
            // The main-thread context is installed only while a frame runs, and the caller's
            // context is put back afterwards. In Unity, the player's main thread keeps its context
            // the whole time.
            System.Threading.SynchronizationContext.SetSynchronizationContext(MainThreadContext.Current);
            try { StepFrame(deltaTime); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(outer); }
        }

        static void StepFrame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            SceneManager.ProcessPending();
            Networking.UnityWebRequest.CompleteFinished();
            RunStarts();
            // Nothing caps the fixed steps in one frame here, unlike Unity's
            // Time.maximumDeltaTime. A delta of 1 second with fixedDeltaTime 0.02 runs 50
            // FixedUpdate passes before Update.
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
            {
                Time.BeginFixedStep();
                foreach (var mb in Running()) Send(mb, "FixedUpdate");
                FixedStep?.Invoke();
                RunCoroutines(Phase.FixedUpdate);
                Time.EndFixedStep();
            }
            foreach (var mb in Running()) Send(mb, "Update");
            RunCoroutines(Phase.Update);
            MainThreadContext.Current.Run();
            RunInvokes();
            foreach (var mb in Running()) Send(mb, "LateUpdate");
            RunCoroutines(Phase.EndOfFrame);
            foreach (var entry in destroyQueue.ToList())
                if (entry.due <= Time.time) { destroyQueue.Remove(entry); DestroyNow(entry.target); }
        }

        /// <summary>Runs frames of <paramref name="deltaTime"/> for <paramref name="seconds"/> of game time, or until Application.Quit.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            double end = Time.unscaledTimeD + seconds - 1e-6;
            while (Time.unscaledTimeD < end && !Application.quitRequested) Step(deltaTime);
        }

        /// <summary>Destroys every object and clears time, scenes, timers and the quit request, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in LiveObjects.ToList()) if (go && go.transform.parent == null) DestroyNow(go);
            foreach (var asset in ScriptableObject.Instances) asset.destroyed = true;
            ScriptableObject.Instances.Clear();
            LiveObjects.Clear(); Behaviours.Clear(); Coroutines.Clear(); Invokes.Clear(); destroyQueue.Clear();
            deferred = 0;
            Time.Reset();
            SceneManager.Reset();
            Application.quitRequested = false;
            Application.targetFrameRate = -1;
            Application.absoluteURL = ""; Application.OpenedURLs.Clear();
            MainThreadContext.Reset();
            Physics.Reset();
            Physics2D.Reset();
            InputSystem.InputSystem.Reset();
            Resources.Reset();
            Screen.Reset(); QualitySettings.Reset(); Cursor.Reset(); Shader.Reset();
            AudioListener.pause = false;
            PlayerPrefs.Reload();
        }

        static IEnumerable<MonoBehaviour> Running() => Behaviours.ToList().Where(mb => mb.enabledCalled && mb.started && !mb.destroyed);

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                var pending = Behaviours.Where(mb => mb.enabledCalled && !mb.started && !mb.destroyed).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.started || !mb.enabledCalled || mb.destroyed) continue;
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var c in Coroutines.ToList())
                if (!c.done && c.Ready(phase)) c.Advance();
        }

        static void RunInvokes()
        {
            foreach (var timer in Invokes.ToList())
            {
                if (timer.due > Time.time || !Invokes.Contains(timer)) continue;
                Invokes.Remove(timer);
                var method = FindMethod(timer.owner.GetType(), timer.method, typeof(object));
                if (method == null) Debug.LogError($"Trying to Invoke method: {timer.owner.GetType().Name}.{timer.method} couldn't be called.");
                else Call(timer.owner, method);
            }
        }

        /// <summary>Calls a message (Awake, Start, Update ...) by name on the behaviour, public or private, as Unity does.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            var method = FindMethod(mb.GetType(), message, typeof(MonoBehaviour));
            if (method == null || method.GetParameters().Length != args.Length) return null;
            return Call(mb, method, args);
        }

        static object Call(object target, MethodInfo method, params object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target as Object); return null; }
        }

        static MethodInfo FindMethod(Type type, string name, Type stop)
        {
            if (messages.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; found == null && t != null && t != stop && t != typeof(object); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return messages[(type, name)] = found;
        }

        internal static IDisposable DeferActivation() => new Deferral();

        sealed class Deferral : IDisposable
        {
            bool disposed;
            public Deferral() { deferred++; }
            public void Dispose() { if (!disposed && deferred > 0) deferred--; disposed = true; }
        }

        /// <summary>Brings each behaviour below <paramref name="go"/> in line with its object's active state (Awake, OnEnable, OnDisable).</summary>
        internal static void Activate(GameObject go)
        {
            if (deferred > 0 || !go) return;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb) UpdateActivation(mb);
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        internal static void UpdateActivation(MonoBehaviour mb)
        {
            if (deferred > 0 || mb.destroyed) return;
            var go = mb.gameObject;
            if (go.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool on = mb.awoken && mb.enabled && go.activeInHierarchy && !mb.destroyed;
            if (on && !mb.enabledCalled) { mb.enabledCalled = true; Send(mb, "OnEnable"); }
            else if (!on && mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
            if (!go.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void QueueDestroy(Object target, float delay) => destroyQueue.Add((target, Time.time + delay));

        internal static void DestroyNow(Object target)
        {
            if (!target) return;
            switch (target)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Subtree(go, all);
                    foreach (var mb in all.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.enabledCalled).ToList())
                    {
                        mb.enabledCalled = false;
                        Send(mb, "OnDisable");
                    }
                    foreach (var mb in all.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.awoken).ToList())
                        Send(mb, "OnDestroy");
                    foreach (var g in all)
                    {
                        foreach (var c in g.components) Forget(c);
                        g.destroyed = true;
                        LiveObjects.Remove(g);
                    }
                    go.transform.parent?.children.Remove(go.transform);
                    break;
                case Transform:
                    Debug.LogError($"Destroying the transform component of '{target.name}' is not permitted. Destroy the game object instead.");
                    break;
                case Component component:
                    if (component is MonoBehaviour behaviour)
                    {
                        if (behaviour.enabledCalled) { behaviour.enabledCalled = false; Send(behaviour, "OnDisable"); }
                        if (behaviour.awoken) Send(behaviour, "OnDestroy");
                    }
                    Forget(component);
                    component.gameObjectField.components.Remove(component);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (!(c is MonoBehaviour mb)) return;
            Behaviours.Remove(mb);
            Coroutines.RemoveAll(co => co.owner == mb);
            Invokes.RemoveAll(i => i.owner == mb);
        }

        static void Subtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform) Subtree(child.gameObject, all);
        }
    }
}
