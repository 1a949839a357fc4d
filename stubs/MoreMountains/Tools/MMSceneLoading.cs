// Stand-in for MoreMountains.Tools' scene loaders: MMLoadScene, MMSceneLoadingManager, MMAdditiveSceneLoadingManager (loading screen, then the scene).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace MoreMountains.Tools
{
    /// <summary>Loads SceneName the chosen way.</summary>
    public class MMLoadScene : MonoBehaviour
    {
        public enum LoadingSceneModes { UnityNative, MMSceneLoadingManager, MMAdditiveSceneLoadingManager }
        public string SceneName;
        public LoadingSceneModes LoadingSceneMode = LoadingSceneModes.UnityNative;
        public string LoadingSceneName = "MMAdditiveLoadingScreen";

        public virtual void LoadScene()
        {
            switch (LoadingSceneMode)
            {
                case LoadingSceneModes.UnityNative: SceneManager.LoadScene(SceneName); break;
                case LoadingSceneModes.MMSceneLoadingManager: Tools.MMSceneLoadingManager.LoadScene(SceneName); break;
                case LoadingSceneModes.MMAdditiveSceneLoadingManager: Tools.MMAdditiveSceneLoadingManager.LoadScene(SceneName, LoadingSceneName); break;
            }
        }
    }

    public class MMSceneLoadingManager : MonoBehaviour
    {
        /// <summary>Loads the scene (at the end of this frame).</summary>
        public static void LoadScene(string sceneToLoad) => SceneManager.LoadScene(sceneToLoad);
    }

    /// <summary>
    /// LoadScene opens the loading screen scene, reports progress over a few frames to the MMAdditiveSceneLoadingManager
    /// components placed in it (OnProgress, 0 to 1), then opens the target scene. The work runs on a hidden object that survives loads.
    /// </summary>
    public class MMAdditiveSceneLoadingManager : MonoBehaviour
    {
        [Serializable] public class ProgressEvent : UnityEvent<float> { }
        /// <summary>Raised on this loading-screen component with the load's progress.</summary>
        public ProgressEvent OnProgress = new ProgressEvent();

        public const int ProgressSteps = 4;
        static GameObject _runner;
        public static bool IsLoading => _runner != null;

        public static void LoadScene(string sceneToLoad, string loadingSceneName = "MMAdditiveLoadingScreen",
            ThreadPriority threadPriority = ThreadPriority.High, bool secureLoad = true)
        {
            if (IsLoading && secureLoad) return;
            _runner = new GameObject("MMAdditiveSceneLoader");
            DontDestroyOnLoad(_runner);
            _runner.AddComponent<Loader>().StartCoroutine(Load(_runner, sceneToLoad, loadingSceneName));
        }

        static IEnumerator Load(GameObject runner, string sceneToLoad, string loadingSceneName)
        {
            yield return SceneManager.LoadSceneAsync(loadingSceneName); // done once the loading screen is in place
            for (int i = 0; i <= ProgressSteps; i++)
            {
                float progress = (float)i / ProgressSteps;
                foreach (var screen in FindObjectsOfType<MMAdditiveSceneLoadingManager>()) screen.OnProgress?.Invoke(progress);
                yield return null;
            }
            yield return SceneManager.LoadSceneAsync(sceneToLoad);
            Destroy(runner);
        }

        class Loader : MonoBehaviour { }
    }
}
