// Stands in for Unity: UnityEngine.SceneManagement (scenes are built by the builders that UnityPlayer.RegisterScene holds).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A Scene here is only a handle; its name, build index, loaded flag and roots are looked up in
    /// UnityPlayer, and every LoadScene overload passes a scene name to UnityPlayer.RequestLoad.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle => m_Handle;
        public string name => UnityPlayer.SceneName(m_Handle);
        /// <summary>
        /// Built from the name under Assets/Scenes in this stub, unlike Unity, which gives the
        /// scene's real asset path.
        /// </summary>
        public string path => "Assets/Scenes/" + name + ".unity";
        public int buildIndex => UnityPlayer.SceneBuildIndex(m_Handle);
        public bool isLoaded => UnityPlayer.SceneLoaded(m_Handle);
        public int rootCount => UnityPlayer.RootsOf(m_Handle).Count;
        public bool IsValid() => m_Handle != 0;
        public GameObject[] GetRootGameObjects() => UnityPlayer.RootsOf(m_Handle).ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(UnityPlayer.RootsOf(m_Handle));
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount
        {
            get
            {
                int n = 0;
                foreach (int h in UnityPlayer.LoadedScenes()) n++;
                return n;
            }
        }

        public static int sceneCountInBuildSettings => UnityPlayer.SceneCountInBuild;

        public static Scene GetActiveScene() => UnityPlayer.SceneOf(UnityPlayer.ActiveSceneHandle);

        public static Scene GetSceneByName(string name)
        {
            foreach (int h in UnityPlayer.LoadedScenes())
                if (UnityPlayer.SceneName(h) == name) return new Scene(h);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => UnityPlayer.RequestLoad(sceneName, mode, null);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => UnityPlayer.RequestLoad(UnityPlayer.SceneNameAt(sceneBuildIndex), mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            UnityPlayer.RequestLoad(sceneName, mode, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(UnityPlayer.SceneNameAt(sceneBuildIndex), mode);

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => UnityPlayer.RaiseSafely(sceneLoaded, scene, mode);

        internal static void ClearEvents()
        {
            sceneLoaded = null;
        }
    }
}
