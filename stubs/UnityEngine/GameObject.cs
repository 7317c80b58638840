// Stands in for Unity: UnityEngine.GameObject, holding its Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal int m_Scene;
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            m_Scene = UnityPlayer.ActiveSceneHandle;
            m_IsAsset = UnityPlayer.s_BuildingAsset;
            UnityPlayer.Register(this);
            foreach (Type c in components) AddComponent(c);
        }

        // Used by cloning: no registration until the copy is complete.
        private GameObject(bool bare) { }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public SceneManagement.Scene scene => UnityPlayer.SceneOf(m_Scene);

        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf || t.gameObject.m_IsAsset) return false;
                return true;
            }
        }

        [Obsolete("use activeSelf")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) UnityPlayer.Activate(this);
            else UnityPlayer.Deactivate(this);
        }

        // ---- components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            // Only the requested type is added: RequireComponent dependencies are not added too,
            // unlike Unity, which adds them.
            if (c is Behaviour b && activeInHierarchy) UnityPlayer.Wake(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.m_Destroyed) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> r = new List<T>();
            GetComponents(r);
            return r.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> r = new List<Component>();
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) r.Add(c);
            return r.ToArray();
        }

        private void Collect<T>(List<T> r, bool includeInactive, bool first)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    r.Add(t);
                    if (first) return;
                }
            }
            foreach (Transform child in transform.m_Children)
            {
                child.gameObject.Collect(r, includeInactive, first);
                if (first && r.Count > 0) return;
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            Collect(r, includeInactive, true);
            return r.Count > 0 ? r[0] : default(T);
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            Collect(r, includeInactive, false);
            return r.Find(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            Collect(r, includeInactive, false);
            return r.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(results, includeInactive, false);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> r = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents<T>());
            return r.ToArray();
        }

        // ---- messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !c.m_Destroyed) received |= UnityPlayer.SendTo(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        /// <summary>
        /// The options argument is ignored, so a missing receiver is never reported here, unlike
        /// Unity, which logs an error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
                UnityPlayer.SendTo(mb, methodName, parameter, true);
        }

        /// <summary>
        /// The options argument is ignored, and each level is sent with DontRequireReceiver, so no
        /// missing-receiver error is ever logged, unlike Unity under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finding

        /// <summary>Finds an active game object by name, or by a path of names from a root ("/A/B" or "A/B").</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (GameObject go in UnityPlayer.LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0)
                {
                    if (go.name == path) return go;
                }
                else if (go.transform.parent == null && go.name == path.Substring(0, slash))
                {
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// Tags are not checked against any list of defined tags: an unknown tag simply gives null
        /// here, unlike Unity, which throws. FindGameObjectsWithTag likewise gives an empty array.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in UnityPlayer.LiveGameObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in UnityPlayer.LiveGameObjects())
                if (go.activeInHierarchy && go.tag == tag) r.Add(go);
            return r.ToArray();
        }

        // ---- cloning (Instantiate)

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(true);
            go.name = src.name;
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Scene = UnityPlayer.ActiveSceneHandle;
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform st)
                {
                    Transform t = new Transform();
                    t.m_LocalPosition = st.m_LocalPosition;
                    t.m_LocalRotation = st.m_LocalRotation;
                    t.m_LocalScale = st.m_LocalScale;
                    copy = t;
                }
                else
                {
                    copy = (Component)c.ShallowCopy();
                    copy.Renew();
                    if (copy is Behaviour b)
                    {
                        b.m_Awoken = false;
                        b.m_Started = false;
                        b.m_EnableCalled = false;
                    }
                }
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            UnityPlayer.Register(go);
            foreach (Transform child in src.transform.m_Children.ToArray())
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            // Fields of the copies that pointed into the original now point into the copy.
            foreach (Component c in go.m_Components)
                if (!(c is Transform)) UnityPlayer.RemapFields(c, map);
            return go;
        }

        internal static void WakeTree(GameObject go)
        {
            if (go.activeInHierarchy) UnityPlayer.Activate(go);
        }
    }
}
