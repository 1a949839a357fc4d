// Stand-in for UnityEngine.SceneManagement: scenes load through the player, at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        public string name => Player.HandleName(_handle);
        public int buildIndex => Player.BuildIndex(name);
        /// <summary>
        /// isLoaded is just IsValid in this stub; in Unity a valid scene that is still loading
        /// reads false.
        /// </summary>
        public bool isLoaded => _handle != 0;
        public bool IsValid() => _handle != 0;
        public int handle => _handle;
        public GameObject[] GetRootGameObjects() { int h = _handle; return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Player.Roots(), g => g.sceneHandle == h)); }
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        public static int sceneCountInBuildSettings => Player.BuildOrder.Count;
        public static Scene GetActiveScene() => new Scene(Player.activeSceneHandle);
        public static void LoadScene(string sceneName) => Player.RequestScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Player.RequestScene(sceneName, mode);
        public static void LoadScene(int buildIndex) => LoadScene(Player.SceneName(buildIndex));
        public static AsyncOperation LoadSceneAsync(string sceneName) => Player.RequestScene(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Player.RequestScene(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int buildIndex) => LoadSceneAsync(Player.SceneName(buildIndex));
    }
}
