// Stand-in for the Unity engine: SceneManager and Scene (scenes are builders the host registers).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly string m_Name;
        readonly int m_Index;

        internal Scene(string name, int index) { m_Name = name; m_Index = index; }

        public string name { get { return m_Name ?? ""; } }
        /// <summary>
        /// The stub builds the path from the name under Assets/Scenes, whereas Unity returns the
        /// real path of the scene asset, wherever it is stored.
        /// </summary>
        public string path { get { return m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity"; } }
        public bool IsValid() { return m_Name != null; }

        /// <summary>
        /// Unity lists only the roots that belong to this scene. This stub returns every parentless
        /// object outside DontDestroyOnLoad for any scene with another name.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> r = new List<GameObject>();
            bool ddol = m_Name == "DontDestroyOnLoad";
            foreach (GameObject go in Engine.AllGameObjects())
                if ((object)go.m_Transform.m_Parent == null && go.m_DontDestroy == ddol) r.Add(go);
            return r.ToArray();
        }

        /// <summary>
        /// Scenes compare equal by name alone in this stub. Unity compares scene handles, so there
        /// two additive loads of one scene are distinct.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
        public bool Equals(Scene o) { return m_Name == o.m_Name; }
        public override bool Equals(object o) { return o is Scene && Equals((Scene)o); }
        public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
    }

    public static class SceneManager
    {
        static Scene s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>Runs at the end of the frame: drops every root not kept by DontDestroyOnLoad, then the scene's builder.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return;
            Engine.RequestScene(sceneName, mode == LoadSceneMode.Additive, null);
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine._sceneOrder.Count)
            {
                Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            LoadScene(Engine._sceneOrder[sceneBuildIndex], mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return null;
            AsyncOperation op = new AsyncOperation(false);
            Engine.RequestScene(sceneName, mode == LoadSceneMode.Additive, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine._sceneOrder.Count)
            {
                Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return LoadSceneAsync(Engine._sceneOrder[sceneBuildIndex]);
        }

        static bool Check(string sceneName)
        {
            if (sceneName != null && Engine._scenes.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\n" +
                "To add a scene to the build settings use the menu File->Build Settings...");
            return false;
        }

        internal static Scene Activate(string name, bool additive)
        {
            Scene old = s_Active;
            Scene scene = new Scene(name, Engine._sceneOrder.IndexOf(name));
            if (!additive)
            {
                s_Active = scene;
                if (activeSceneChanged != null)
                {
                    try { activeSceneChanged(old, scene); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            return scene;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            try { sceneLoaded(scene, mode); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ResetState()
        {
            s_Active = default(Scene);
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
