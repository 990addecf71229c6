// Stand-in for the Unity engine (not Unity's code): scenes and the SceneManager, written from Unity's documented behaviour.
// A scene is code registered under its name (EngineLoop.RegisterScene); loading it runs that code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneManager.SceneData data;
        internal Scene(SceneManager.SceneData data) { this.data = data; }

        public string name => data?.name;
        /// <summary>
        /// The path is built from the name under Assets/Scenes, wherever the scene would sit in a
        /// Unity project.
        /// </summary>
        public string path => data == null ? null : "Assets/Scenes/" + data.name + ".unity";
        public int buildIndex => data?.buildIndex ?? -1;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && data.isLoaded;
        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects()
        {
            var scene = data;
            return EngineLoop.LiveObjects.Where(g => g.transform.parent == null && g.sceneData == scene).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object other) => other is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            static int nextHandle = 1;
            public string name;
            public int buildIndex;
            public readonly int handle = nextHandle++;
            public bool isLoaded;
        }

        static readonly List<(string name, Action build)> buildSettings = new List<(string, Action)>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<(AsyncOperation operation, Action work)> pending = new List<(AsyncOperation, Action)>();
        static SceneData active, loading;
        internal static SceneData DontDestroyScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => Reset();

        internal static SceneData CreationScene => loading ?? active;

        internal static void Register(string name, Action build) => buildSettings.Add((name, build));
        internal static int IndexOf(string name) => buildSettings.FindIndex(s => s.name == name || s.name.EndsWith("/" + name));

        internal static void Reset()
        {
            buildSettings.Clear(); loaded.Clear(); pending.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            active = new SceneData { name = "Untitled", buildIndex = -1, isLoaded = true };
            loaded.Add(active);
            loading = null;
        }

        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(loaded.FirstOrDefault(s => s.buildIndex == buildIndex));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            var previous = new Scene(active);
            active = scene.data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = IndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return LoadSceneAsync(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildSettings.Count)
            {
                Debug.LogError($"Scene with build index: {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add((operation, () => Load(sceneBuildIndex, mode)));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // No check keeps one scene loaded here, so unloading the last loaded scene leaves no
            // active scene. Unity refuses to unload the last scene and returns no operation.
            if (!scene.isLoaded) throw new ArgumentException("Scene to unload is invalid");
            var operation = new AsyncOperation();
            pending.Add((operation, () => Unload(scene.data)));
            return operation;
        }

        // Done at the start of the next frame, as Unity finishes a load in a later frame.
        internal static void ProcessPending()
        {
            foreach (var entry in pending.ToList())
            {
                if (!entry.operation.allowSceneActivation) continue;
                pending.Remove(entry);
                entry.work();
                entry.operation.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in loaded.ToList()) Unload(scene);
                RenderSettings.Reset(); // the lighting is the new scene's
            }
            var data = new SceneData { name = buildSettings[index].name, buildIndex = index };
            loaded.Add(data);
            var outer = loading;
            loading = data;
            using (EngineLoop.DeferActivation()) buildSettings[index].build();
            loading = outer;
            data.isLoaded = true;
            if (mode == LoadSceneMode.Single || active == null) SetActiveScene(new Scene(data));
            foreach (var root in new Scene(data).GetRootGameObjects()) EngineLoop.Activate(root);
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData data)
        {
            foreach (var root in new Scene(data).GetRootGameObjects()) EngineLoop.DestroyNow(root);
            loaded.Remove(data);
            data.isLoaded = false;
            if (active == data) active = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }
    }
}
