// Stands in for Unity: Resources, AssetBundle and WWW. There are no packed assets here: a missing asset is a blank
// placeholder of the type asked for (empty TextAsset, 1x1 Texture2D, silent AudioClip, empty GameObject, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// The same asset for the same path and type: what UnityPlayer.RegisterResource builds for the path, else
        /// a file under Data/Resources (its extension says its type), else a blank placeholder of the type asked for
        /// (a hidden, inactive GameObject when no type is asked).
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance ?? typeof(Object);
            string key = t.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && Object.IsAlive(cached)) return cached;
            Object o = UnityPlayer.BuildResource(path, t) ?? FromFile(path, t) ?? Placeholder(path, t);
            s_Cache[key] = o;
            return o;
        }

        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache() => s_Cache.Clear();

        private static Object FromFile(string path, Type t)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(UnityPlayer.DataFolder, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                Object o = FileAsset(file, name);
                if (o != null && t.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        private static Object FileAsset(string file, string name)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt": case ".bytes": case ".json": case ".xml": case ".csv": case ".lua": case ".html": case ".yaml":
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
                case ".png": case ".jpg": case ".jpeg": case ".tga":
                    Texture2D tex = new Texture2D(1, 1) { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    return tex;
                case ".wav": case ".ogg": case ".mp3":
                    // The file's sound is never read: the clip is one silent sample, whatever the
                    // file holds.
                    return AudioClip.Create(name, 1, 1, 44100, false);
                case ".mixer":
                    return new Audio.AudioMixer { name = name };
                case ".mat":
                    return new Material((Shader)null) { name = name };
                case ".controller":
                    return new RuntimeAnimatorController { name = name };
                case ".anim":
                    return new AnimationClip { name = name };
                case ".prefab":
                    return new PrefabGameObject(name).m_Root;
            }
            return null;
        }

        /// <summary>
        /// Always empty, whereas Unity returns every asset at that path under Resources.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static Object[] LoadAll(string path) => new Object[0];
        public static Object[] LoadAll(string path, Type systemTypeInstance) => new Object[0];

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        /// <summary>The asset is there at the end of the frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { m_Asset = Load(path, type) };
            ResourcesLoads.Add(r);
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        internal static Object Placeholder(string path, Type t)
        {
            string name = string.IsNullOrEmpty(path) ? "" : Path.GetFileName(path);
            if (t == typeof(TextAsset)) return new TextAsset("") { name = name };
            if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (t == typeof(AudioClip)) return AudioClip.Create(name, 1, 1, 44100, false);
            if (t == typeof(GameObject) || t == typeof(Object)) return new PrefabGameObject(name).m_Root;
            if (t == typeof(Material)) return new Material((Shader)null) { name = name };
            if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            if (t == typeof(Shader)) return Shader.Find(name);
            if (typeof(Component).IsAssignableFrom(t))
            {
                GameObject go = new PrefabGameObject(name).m_Root;
                return go.GetComponent(t) ?? go.AddComponent(t);
            }
            if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            {
                Object o = (Object)Activator.CreateInstance(t);
                o.name = name;
                return o;
            }
            return null;
        }

        /// <summary>A prefab is an asset outside every scene (never active, never woken) that Instantiate copies.</summary>
        private sealed class PrefabGameObject
        {
            internal readonly GameObject m_Root;

            internal PrefabGameObject(string name)
            {
                m_Root = new GameObject(name);
                m_Root.m_IsAsset = true;
                m_Root.m_DontDestroyOnLoad = true;
            }
        }
    }

    /// <summary>Resource loads in flight, finished at the end of a frame.</summary>
    internal static class ResourcesLoads
    {
        private static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();

        internal static void Add(AsyncOperation op) => s_Loads.Add(op);

        internal static void Tick()
        {
            if (s_Loads.Count == 0) return;
            AsyncOperation[] now = s_Loads.ToArray();
            s_Loads.Clear();
            foreach (AsyncOperation op in now) op.Finish();
        }

        internal static void Clear() => s_Loads.Clear();
    }

    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest { m_Bundle = new AssetBundle { name = Path.GetFileName(path) } };
            ResourcesLoads.Add(r);
            return r;
        }

        /// <summary>
        /// The file is never read, so a missing file still gives a bundle; Unity returns null when
        /// the bundle can't be loaded.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) => new AssetBundle { name = Path.GetFileName(path) };

        /// <summary>
        /// Any name gives a placeholder of the asked type, where Unity returns null for a name the
        /// bundle lacks.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => (T)Resources.Placeholder(name, typeof(T));
        public Object LoadAsset(string name) => Resources.Placeholder(name, typeof(Object));
        public Object LoadAsset(string name, Type type) => Resources.Placeholder(name, type);
        public string[] GetAllAssetNames() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle => m_Bundle;
    }

    /// <summary>
    /// A download: local files (file:// or a plain path) are read; the network is not reached here: an http(s)
    /// address is answered from the stand-in servers: a page one makes when asked (UnityPlayer.WebPages), else
    /// their folder (UnityPlayer.WebFolder/HOST/PATH), a host
    /// with no folder there can't be reached and other addresses end with an error. Done at the end of
    /// the frame it was made in.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly AsyncOperation m_Op = new AsyncOperation();
        private byte[] m_Bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            string path = LocalPath(url);
            string page = UnityPlayer.WebPage(url);
            if (page != null) m_Bytes = Encoding.UTF8.GetBytes(page);
            else if (path == null) error = "Cannot connect to destination host";
            else if (!File.Exists(path)) error = "404 Not Found";
            else m_Bytes = File.ReadAllBytes(path);
            ResourcesLoads.Add(m_Op);
        }

        /// <summary>
        /// postData is ignored, so this fetches just as the url alone would; Unity sends it as a
        /// POST.
        /// </summary>
        public WWW(string url, byte[] postData) : this(url) { }

        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = url.Substring(7);
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                return p;
            }
            Uri web;
            if (Uri.TryCreate(url, UriKind.Absolute, out web) && (web.Scheme == Uri.UriSchemeHttp || web.Scheme == Uri.UriSchemeHttps))
            {
                string host = Path.Combine(UnityPlayer.WebFolder, web.Host);
                return Directory.Exists(host) ? Path.Combine(host, Uri.UnescapeDataString(web.AbsolutePath).TrimStart('/')) : null;
            }
            if (url.Contains("://")) return null;
            return url;
        }

        public string url { get; }
        public string error { get; private set; }
        public bool isDone => m_Op.isDone;
        public float progress => isDone ? 1f : 0f;
        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(1, 1);
                t.LoadImage(m_Bytes);
                return t;
            }
        }

        public override bool keepWaiting => !isDone;

        public AudioClip GetAudioClip() => GetAudioClip(false, false);
        public AudioClip GetAudioClip(bool threeD) => GetAudioClip(threeD, false);
        /// <summary>
        /// One silent sample, whatever was downloaded, unlike Unity, which decodes the bytes.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) => AudioClip.Create(Path.GetFileNameWithoutExtension(url), 1, 1, 44100, stream);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => GetAudioClip(threeD, stream);

        public void Dispose() { }
    }
}
