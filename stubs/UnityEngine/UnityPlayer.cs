// Stands in for Unity: the player's internals (objects, life cycle, frame loop, scenes, keys, folders).
// Used by stubs/Player, the tests and other stand-ins; the game's code never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        internal enum Phase { Update, Fixed, EndOfFrame }

        public const float FrameTime = 1f / 60f;

        private static string s_DataFolder;
        private static string s_UserFolder;

        /// <summary>The game's Data/ folder (Application.dataPath answers it).</summary>
        public static string DataFolder
        {
            get
            {
                if (s_DataFolder == null) s_DataFolder = FindDataFolder();
                return s_DataFolder;
            }
            set => s_DataFolder = value;
        }

        /// <summary>The writable user folder (saves, logs, PlayerPrefs, user data); Application.persistentDataPath answers it.</summary>
        public static string UserFolder
        {
            get
            {
                if (s_UserFolder == null)
                {
                    string env = Environment.GetEnvironmentVariable("XIAWORLD_USER");
                    s_UserFolder = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".xiaworld");
                }
                Directory.CreateDirectory(s_UserFolder);
                return s_UserFolder;
            }
            set
            {
                s_UserFolder = value;
                PlayerPrefs.Forget();
            }
        }

        private static string FindDataFolder()
        {
            string env = Environment.GetEnvironmentVariable("XIAWORLD_DATA");
            if (!string.IsNullOrEmpty(env)) return env;
            return FindProjectFolder("Data");
        }

        /// <summary>The folder of the stand-in web servers (stubs/WebServers/HOST/PATH), which WWW answers http(s) addresses from.</summary>
        public static string WebFolder
        {
            get
            {
                if (s_WebFolder == null) s_WebFolder = FindProjectFolder(Path.Combine("stubs", "WebServers"));
                return s_WebFolder;
            }
        }

        private static string s_WebFolder;

        /// <summary>
        /// The pages a stand-in server makes when asked, by HOST/PATH (the WeGame mods table, stubs/Rail):
        /// WWW and UnityWebRequest answer them before the files of the web folder.
        /// </summary>
        public static readonly Dictionary<string, Func<string>> WebPages = new Dictionary<string, Func<string>>();

        /// <summary>The page a stand-in server makes for this http(s) address; null when none makes it.</summary>
        internal static string WebPage(string url)
        {
            Uri web;
            Func<string> make;
            if (Uri.TryCreate(url, UriKind.Absolute, out web) && (web.Scheme == Uri.UriSchemeHttp || web.Scheme == Uri.UriSchemeHttps)
                && WebPages.TryGetValue(web.Host + Uri.UnescapeDataString(web.AbsolutePath), out make)) return make();
            return null;
        }

        /// <summary>The folder at this path under the project's root (the folder holding src/XiaWorld.csproj), found from the working folder or the program's.</summary>
        private static string FindProjectFolder(string relative)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, relative);
                    if (Directory.Exists(candidate) && File.Exists(Path.Combine(d.FullName, "src", "XiaWorld.csproj"))) return candidate;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), relative);
        }

        /// <summary>Set at the end of the frame in which Application.Quit was asked, when no OnApplicationQuit cancelled it.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Raised at the end of every frame (FairyGUI timers and tweens hook in here).</summary>
        public static event Action AfterFrame;

        // ---- objects

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static bool s_InFrame;

        internal static void Register(GameObject go) => s_Objects.Add(go);

        internal static List<GameObject> LiveGameObjects()
        {
            List<GameObject> r = new List<GameObject>(s_Objects.Count);
            foreach (GameObject go in s_Objects)
                if (!go.m_Destroyed && !go.transform.root.gameObject.m_IsAsset) r.Add(go);
            return r;
        }

        internal static IEnumerable<Object> AllObjectsOfType(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        private static List<T> Live<T>() where T : Component
        {
            List<T> r = new List<T>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is T t && !c.m_Destroyed) r.Add(t);
            }
            return r;
        }

        // ---- life cycle messages, found by name as Unity does (public or private, no parameters)

        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + paramCount;
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        private static bool Call(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour mb)) return false;
            return SendTo(mb, message, null, false);
        }

        /// <summary>Calls the named method of a behaviour (with value when it takes one); a coroutine method is started.</summary>
        internal static bool SendTo(MonoBehaviour mb, string method, object value, bool allowParameter)
        {
            MethodInfo m = null;
            object[] args = null;
            if (allowParameter) 
            {
                m = FindMethod(mb.GetType(), method, 1);
                if (m != null) args = new[] { value };
            }
            if (m == null) m = FindMethod(mb.GetType(), method, 0);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, args);
                if (r is IEnumerator e && !mb.m_Destroyed) StartRoutine(mb, e, method);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static void Wake(Behaviour b)
        {
            if (b.m_Awoken || b.m_Destroyed) return;
            b.m_Awoken = true;
            Call(b, "Awake");
            if (!b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy) CallEnable(b);
        }

        internal static void CallEnable(Behaviour b)
        {
            if (b.m_EnableCalled) return;
            b.m_EnableCalled = true;
            Call(b, "OnEnable");
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            Call(b, "OnDisable");
        }

        /// <summary>The object and its active children became active in the hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour b) || c.m_Destroyed) continue;
                if (!b.m_Awoken) Wake(b);
                else if (b.enabled) CallEnable(b);
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        /// <summary>The object and its children became inactive in the hierarchy: OnDisable, coroutines end.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour b) || c.m_Destroyed) continue;
                CallDisable(b);
                if (b is MonoBehaviour mb) StopRoutines(mb, r => true);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        // ---- destroying

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go, true);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                if (b.m_GameObject != null && b.m_GameObject.activeInHierarchy) CallDisable(b);
                if (b is MonoBehaviour mb) StopRoutines(mb, r => true);
                if (b.m_Awoken) Call(b, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go, bool detach)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Component c in go.m_Components.ToArray())
                if (!(c is Transform)) DestroyComponent(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyGameObject(child.gameObject, false);
            go.transform.m_Destroyed = true;
            go.m_Destroyed = true;
            if (detach && go.transform.m_Parent != null)
            {
                go.transform.m_Parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            s_Objects.Remove(go);
        }

        private static void RunDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(p => p.Value <= Time.time);
            s_DestroyQueue.RemoveAll(p => p.Value <= Time.time || !Object.IsAlive(p.Key));
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        // ---- cloning support: fields of copied components that point into the original point into the copy

        internal static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object nv)) f.SetValue(c, nv);
                }
            }
        }

        // ---- coroutines

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            c.Run();
            if (!c.m_Done) s_Routines.Add(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Routines)
                if (c.m_Owner == (object)owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        private static void TickRoutines(Phase phase)
        {
            foreach (Coroutine c in s_Routines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (c.Ready(phase)) c.Run();
            }
            s_Routines.RemoveAll(c => c.m_Done);
        }

        // ---- keys

        private static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        /// <summary>The key goes down for the next frame (and up the frame after).</summary>
        public static void PressKey(KeyCode key) => s_Pending.Add(key);

        private static Vector3? s_Mouse;

        /// <summary>
        /// Where the mouse is, in screen pixels from the bottom left (Input.mousePosition answers it);
        /// the centre of the screen until it is moved.
        /// </summary>
        public static Vector3 MousePosition
        {
            get => s_Mouse ?? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            set => s_Mouse = value;
        }

        // ---- scenes

        private sealed class SceneInfo
        {
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        private static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        private static readonly List<string> s_SceneOrder = new List<string>();
        private static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        private static int s_NextScene = 1;
        private static int s_ActiveScene;
        private static readonly List<Tuple<string, LoadSceneMode, AsyncOperation>> s_SceneLoads = new List<Tuple<string, LoadSceneMode, AsyncOperation>>();

        /// <summary>Registers how a scene is built; scenes are numbered (build index) in order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_SceneBuilders.ContainsKey(name)) s_SceneOrder.Add(name);
            s_SceneBuilders[name] = build;
        }

        internal static int ActiveSceneHandle => s_ActiveScene;

        internal static Scene SceneOf(int handle) => new Scene(handle);

        internal static string SceneName(int handle) => s_Scenes.TryGetValue(handle, out SceneInfo i) ? i.Name : (handle == 0 ? "" : "DontDestroyOnLoad");
        internal static int SceneBuildIndex(int handle) => s_Scenes.TryGetValue(handle, out SceneInfo i) ? i.BuildIndex : -1;
        internal static bool SceneLoaded(int handle) => s_Scenes.TryGetValue(handle, out SceneInfo i) && i.Loaded;
        internal static int SceneCountInBuild => s_SceneOrder.Count;

        internal static string SceneNameAt(int buildIndex) => buildIndex >= 0 && buildIndex < s_SceneOrder.Count ? s_SceneOrder[buildIndex] : null;

        internal static bool HasScene(string name) => name != null && s_SceneBuilders.ContainsKey(name);

        internal static List<GameObject> RootsOf(int handle)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in LiveGameObjects())
                if (go.transform.parent == null && go.m_Scene == handle && !go.m_DontDestroyOnLoad) r.Add(go);
            return r;
        }

        internal static IEnumerable<int> LoadedScenes()
        {
            foreach (KeyValuePair<int, SceneInfo> p in s_Scenes)
                if (p.Value.Loaded) yield return p.Key;
        }

        /// <summary>Loads a scene now when no frame is running, else at the end of the current frame, as Unity does.</summary>
        internal static void RequestLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (!HasScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (op == null && !s_InFrame) LoadNow(name, mode);
            else s_SceneLoads.Add(Tuple.Create(name, mode, op));
        }

        private static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in LiveGameObjects())
                    if (go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_Destroyed) DestroyGameObject(go, true);
                foreach (SceneInfo i in s_Scenes.Values) i.Loaded = false;
            }
            int handle = s_NextScene++;
            s_Scenes[handle] = new SceneInfo { Name = name, BuildIndex = s_SceneOrder.IndexOf(name), Loaded = true };
            int previous = s_ActiveScene;
            s_ActiveScene = handle;
            Time.s_LevelLoadTime = Time.time;
            try
            {
                s_SceneBuilders[name]?.Invoke();
            }
            finally
            {
                if (mode == LoadSceneMode.Additive && previous != 0 && SceneLoaded(previous)) s_ActiveScene = previous;
            }
            SceneManager.RaiseSceneLoaded(new Scene(handle), mode);
        }

        private static void RunSceneLoads()
        {
            while (s_SceneLoads.Count > 0)
            {
                Tuple<string, LoadSceneMode, AsyncOperation> l = s_SceneLoads.Find(x => x.Item3 == null || x.Item3.allowSceneActivation);
                if (l == null) return;
                s_SceneLoads.Remove(l);
                LoadNow(l.Item1, l.Item2);
                l.Item3?.Finish();
            }
        }

        // ---- resources the game loads by path (its prefabs, mixers, ...), built on demand

        private static readonly List<KeyValuePair<string, Func<string, Object>>> s_Resources = new List<KeyValuePair<string, Func<string, Object>>>();

        /// <summary>
        /// Registers how Resources.Load builds the asset at a path (a path ending in '/' covers everything under
        /// it; the builder gets the full path). Resources.Load keeps what it built for later loads of that path.
        /// </summary>
        public static void RegisterResource(string path, Func<string, Object> build)
        {
            s_Resources.RemoveAll(p => p.Key == path);
            s_Resources.Add(new KeyValuePair<string, Func<string, Object>>(path, build));
        }

        internal static bool s_BuildingAsset;

        internal static Object BuildResource(string path, Type type)
        {
            if (path == null) return null;
            KeyValuePair<string, Func<string, Object>> best = default(KeyValuePair<string, Func<string, Object>>);
            foreach (KeyValuePair<string, Func<string, Object>> p in s_Resources)
            {
                bool match = p.Key == path || (p.Key.EndsWith("/") && path.StartsWith(p.Key, StringComparison.Ordinal));
                if (match && (best.Key == null || p.Key.Length > best.Key.Length)) best = p;
            }
            if (best.Key == null) return null;
            // What the builder makes is an asset (a prefab): outside every scene, never woken; Instantiate copies it.
            bool outer = s_BuildingAsset;
            s_BuildingAsset = true;
            Object o;
            try
            {
                o = best.Value(path);
            }
            finally
            {
                s_BuildingAsset = outer;
            }
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        // ---- the frame

        /// <summary>
        /// One frame: time advances 1/60 s (times timeScale for scaled time); Start for new behaviours,
        /// Update, coroutines, FixedUpdate steps, LateUpdate, end-of-frame coroutines, scene loads,
        /// AfterFrame, destroys; then the key states roll.
        /// </summary>
        public static void Frame()
        {
            RunPendingQuit();
            if (QuitRequested) return;
            s_InFrame = true;
            try
            {
                // Every frame adds exactly FrameTime, however much real time has passed, unlike
                // Unity, which measures the real time between frames; with timeScale 1 and
                // fixedDeltaTime 0.02, six frames bring time to 0.1 s and the loop below runs five
                // fixed steps, none on the first frame.
                Time.Advance(FrameTime);

                s_Up.Clear();
                foreach (KeyCode k in s_Held)
                    if (!s_Pending.Contains(k)) s_Up.Add(k);
                s_Down.Clear();
                s_Held.Clear();
                foreach (KeyCode k in s_Pending) { s_Down.Add(k); s_Held.Add(k); }
                s_Pending.Clear();

                foreach (MonoBehaviour mb in Live<MonoBehaviour>())
                {
                    if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
                Each("Update");
                TickRoutines(Phase.Update);

                // The fixed steps come after Update and its coroutines, unlike Unity, which runs
                // them before Update; nothing caps how many run in one frame, unlike Unity, where
                // maximumDeltaTime limits them.
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
                {
                    Time.BeginFixed();
                    try
                    {
                        Each("FixedUpdate");
                        TickRoutines(Phase.Fixed);
                    }
                    finally
                    {
                        Time.EndFixed();
                    }
                }

                Each("LateUpdate");
                TickRoutines(Phase.EndOfFrame);
                ResourcesLoads.Tick();
                RunSceneLoads();
                RaiseSafely(AfterFrame);
                RunDestroyQueue();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        /// <summary>Calls each handler; an exception is logged, as Unity does with the game's callbacks.</summary>
        internal static void RaiseSafely(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static void Each(string message)
        {
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Call(mb, message);
        }

        // ---- quitting

        private static bool s_QuitCancelled;
        private static bool s_QuitPending;

        /// <summary>Application.Quit: the quit happens when the current frame is over.</summary>
        internal static void Quit() => s_QuitPending = true;

        /// <summary>
        /// At the end of the frame in which Quit was asked: OnApplicationQuit on every behaviour;
        /// unless one cancels, QuitRequested is set and every object is ended (OnDisable, OnDestroy).
        /// </summary>
        private static void RunPendingQuit()
        {
            if (!s_QuitPending) return;
            s_QuitPending = false;
            s_QuitCancelled = false;
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
                if (!mb.m_Destroyed) Call(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            if (!s_QuitCancelled)
            {
                QuitRequested = true;
                PlayerPrefs.Save();
                foreach (GameObject go in LiveGameObjects())
                    if (go.transform.parent == null && !go.m_Destroyed) DestroyGameObject(go, true);
            }
        }

        internal static void CancelQuit() => s_QuitCancelled = true;

        /// <summary>For tests: destroys every object, forgets scenes, coroutines, keys and time.</summary>
        public static void Reset()
        {
            foreach (GameObject go in LiveGameObjects())
                if (go.transform.parent == null) DestroyGameObject(go, true);
            s_Objects.Clear();
            s_Routines.Clear();
            s_DestroyQueue.Clear();
            s_SceneBuilders.Clear();
            s_SceneOrder.Clear();
            s_Scenes.Clear();
            s_SceneLoads.Clear();
            s_ActiveScene = 0;
            s_Pending.Clear();
            s_Down.Clear();
            s_Held.Clear();
            s_Up.Clear();
            s_Mouse = null;
            QuitRequested = false;
            s_QuitPending = false;
            SceneManager.ClearEvents();
            Time.ResetAll();
            PlayerPrefs.Forget();
            Screen.Forget();
            QualitySettings.Forget();
            ResourcesLoads.Clear();
            Resources.ClearCache();
            s_Resources.Clear();
        }
    }
}
