using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts a fresh world in the engine stand-in, with its own persistent data folder, and keeps the log.</summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// One frame at 60 per second, so RunUntil's default of 10 s of game time allows at most
        /// about 600 steps.
        /// </summary>
        protected const float Frame = 1f / 60f;
        protected readonly List<(string text, LogType type)> Log = new List<(string, LogType)>();
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so every test instance gets its own
        /// folder name.
        /// </summary>
        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            // Each test's persistent data goes to its own folder, so saves from one test never
            // reach another. Dispose deletes the folder.
            Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, dataFolder);
            EngineLoop.Reset();
            ForgetStaticEvents();
            Application.logMessageReceived += Record;
        }

        // As in a fresh start of the program: the game's static events hold no handlers of an earlier test's objects (static
        // classes keep theirs: their static constructors, which subscribed them, do not run again).
        static void ForgetStaticEvents()
        {
            bool assetCacheListens = false;
            foreach (var type in typeof(Sollevik.MasterScene.MasterScene_Manager).Assembly.GetTypes())
                foreach (var e in type.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (type.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic) is FieldInfo field && field.GetValue(null) is Delegate handlers)
                    {
                        // A handler with no target is a static method. Handlers on objects from an
                        // earlier test have a target, so they are dropped here.
                        var kept = Array.FindAll(handlers.GetInvocationList(), h => h.Target == null);
                        assetCacheListens |= Array.Exists(kept, h => h.Method.DeclaringType == typeof(HODLAssetDatabase));
                        // Delegate.Combine of an empty array returns null, so an event that keeps
                        // no static handler ends up with no subscribers.
                        field.SetValue(null, Delegate.Combine(kept));
                    }
            if (assetCacheListens) HODLAssetDatabase.AssetDatabase["Energy"] = 0; // the asset cache starts empty, as in a fresh start
            // ... and its static queues of objects to load or balance are empty.
            ProceduralDatabase.UnloadedContent.Clear();
            ProceduralDatabase._DestroyAllProceduralData(); // no key's meshes made yet
            ProceduralGameBalancerTarget.RequiresBalancingQueue.Clear();
            GamePlayStatics.Settings = new IXRATORSettings(); // no level of the list completed yet
            typeof(HODLController).GetField("introPlayed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false); // no menu shown yet
            typeof(HODLController).GetProperty(nameof(HODLController.UserLoggedIn)).SetValue(null, false);
            Browser.Wallet.Address = null; // no wallet connected
            IXRATORFinalizeGame.Finalize = IXRATORFinalizeGame.FinalizeMode.Default;
        }

        void Record(string text, string stackTrace, LogType type) => Log.Add((text, type));

        public void Dispose()
        {
            // Logging is static, so without this a disposed test's Log would keep collecting the
            // next tests' messages.
            Application.logMessageReceived -= Record;
            EngineLoop.Reset();
            if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
        }

        /// <summary>Registers a scene built by <paramref name="build"/>, loads it alone and runs its first frame.</summary>
        protected static void LoadScene(string name, Action build)
        {
            EngineLoop.RegisterScene(name, build);
            SceneManager.LoadScene(name);
            EngineLoop.Step(Frame);
        }

        /// <summary>The host's start: master scene, splash, main menu, Play, first level.</summary>
        protected static void StartInFirstLevel()
        {
            Host.Scenes.Register();
            SceneManager.LoadScene(Host.Scenes.Master);
            RunUntil(() => Sollevik.MasterScene.MasterScene_Manager._Instance && Sollevik.MasterScene.MasterScene_Manager._CurrentScene == Host.Scenes.FirstLevel);
        }

        protected static void RunUntil(Func<bool> condition, float maxSeconds = 10f)
        {
            // The condition is checked before every step, so a condition that already holds costs
            // no frame.
            for (float t = 0; t < maxSeconds && !condition(); t += Frame) EngineLoop.Step(Frame);
            // The condition is checked once more here, so a timeout fails with this message
            // instead of returning quietly.
            Assert.True(condition(), "condition not reached within " + maxSeconds + " s of game time");
        }

        /// <summary>The servers' stand-in (stubs/Servers) as a process on a free loopback port.</summary>
        protected static System.Diagnostics.Process StartServers(out int port)
        {
            // Port 0 lets the OS choose a free loopback port. The listener is stopped at once so
            // the server process can bind that port.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The servers' build output mirrors the tests' output path, with tests/Game.Tests
            // replaced by stubs/Servers.
            string output = AppContext.BaseDirectory.Replace(Path.Combine("tests", "Game.Tests"), Path.Combine("stubs", "Servers"));
            var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", $"\"{Path.Combine(output, "Servers.dll")}\" --port {port}") { RedirectStandardOutput = true });
            // This blocks until the server's first output line, and the server counts as ready
            // once that line contains "listening".
            Assert.Contains("listening", server.StandardOutput.ReadLine());
            return server;
        }

        /// <summary>The game's menu (the HODL menu, under the master scene) against a fresh servers' stand-in (returned, to be
        /// killed), as `--scene MainMenu` starts it; the test plays the player's part unless the host's flow is kept.</summary>
        protected static System.Diagnostics.Process LoadHODLMenu(out int port, bool keepFlow = false)
        {
            var server = StartServers(out port);
            Host.Scenes.GameServer = $"http://127.0.0.1:{port}";
            Host.Scenes.Register();
            SceneManager.LoadScene(Host.Scenes.MainMenu);
            RunUntil(() => UnityEngine.Object.FindObjectOfType<HODLController>());
            // Without the host's flow, nothing moves the menu on by itself, so each step is the
            // test's own call.
            if (!keepFlow) UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<Host.HostHODLFlow>());
            return server;
        }

        /// <summary>The scene's bullet pool, as a level holds it.</summary>
        protected static void BulletPool()
        {
            var pool = new GameObject("BulletManager").AddComponent<BulletPoolmanager>();
            (pool.root, pool.expirationroot) = (new GameObject("Bullets"), new GameObject("Expired"));
        }

        /// <summary>A bullet prefab (under an inactive root) with its pool container, flying 0.5 along x per fixed step.</summary>
        protected static T BulletPrefab<T>(params Type[] components) where T : BulletScript
        {
            var bullet = Add<T>(typeof(T).Name, EngineLoop.CreatePrefabRoot("Prefabs").transform, components);
            bullet.moveSpeed = 50;
            bullet.Container = ScriptableObject.CreateInstance<BulletContainer>();
            // The container points back at the prefab it pools.
            bullet.Container.OriginalBulletPrefab = bullet;
            return bullet;
        }

        protected static T Add<T>(string name, Transform parent = null, params Type[] components) where T : Component
        {
            var go = new GameObject(name, components);
            // With false, the new object keeps its local position, rotation and scale instead of
            // keeping its world ones.
            if (parent) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
