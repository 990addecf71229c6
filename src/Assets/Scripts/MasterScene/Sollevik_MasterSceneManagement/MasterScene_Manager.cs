using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Sollevik.MasterScene
{
    /// <summary>
    /// Lives in the persistent master scene and changes the level scene, which is loaded additively beside it.
    /// A change covers the screen (_onTransistioning 0..1), unloads the current level, loads the next one,
    /// and uncovers the screen again (1..0) once the new level's objects have started.
    /// </summary>
    public class MasterScene_Manager : MonoBehaviour
    {
        #region Instance

        private static MasterScene_Manager instance;

        public static MasterScene_Manager _Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        private static string currentScene = "";

        public static string _CurrentScene
        {
            get
            {
                return currentScene;
            }
        }

        //Invokation
        public delegate void Transistion();
        public delegate void TransistionProgress(float Transistion);
        public static event Transistion _onStartTransistioning;
        public static event TransistionProgress _onTransistioning;
        public static event Transistion _onBeginUnloadingLevel;
        public static event Transistion _onFinishedLoadingLevel;
        public static event Transistion _onFinishTransistioning;

        // Seconds to cover the screen, and again to uncover it
        public float TransistionDuration = 1f;

        private bool isTransistioning;

        private void Awake()
        {
            instance = this;
            currentScene = "";
            SceneRenderSettings.FetchRenderSettings();
        }

        public void _ChangeScene(MasterScene_Selector scene)
        {
            _ChangeScene(scene.SceneName);
        }

        public void _ChangeScene(string sceneName)
        {
            if (isTransistioning)
                return;

            if (!Application.CanStreamedLevelBeLoaded(sceneName))
            {
                Debug.LogError("Error: Scene " + sceneName + " is not in the build settings!");
                return;
            }

            StartCoroutine(ChangeScene(sceneName));
        }

        private IEnumerator ChangeScene(string sceneName)
        {
            isTransistioning = true;
            _onStartTransistioning?.Invoke();
            yield return Transistioning(0, 1);

            _onBeginUnloadingLevel?.Invoke();
            if (SceneManager.GetSceneByName(currentScene).isLoaded)
                yield return SceneManager.UnloadSceneAsync(currentScene);

            // The next level starts from the master scene's lighting.
            SceneRenderSettings.ApplyRenderSettings();
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            currentScene = sceneName;

            // The new level's objects run Start before the world is applied to them.
            yield return null;
            _onFinishedLoadingLevel?.Invoke();

            yield return Transistioning(1, 0);
            _onFinishTransistioning?.Invoke();
            isTransistioning = false;
        }

        private IEnumerator Transistioning(float from, float to)
        {
            for (float time = 0; time < TransistionDuration; time += Time.unscaledDeltaTime)
            {
                _onTransistioning?.Invoke(Mathf.Lerp(from, to, time / TransistionDuration));
                yield return null;
            }
            _onTransistioning?.Invoke(to);
        }
    }
}
