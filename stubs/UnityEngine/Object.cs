// Stands in for Unity: UnityEngine.Object, the base of every engine object (destroyed objects compare equal to null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId = 1;
        private int m_InstanceID = s_NextId++;
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? "";
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && !IsAlive(this));
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive && !yAlive) return true;
            if (!xAlive || !yAlive) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        /// <summary>Destroys the object at the end of the current frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            UnityPlayer.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void DestroyImmediate(Object obj) => UnityPlayer.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so every object is destroyed at once.
        /// Unity refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => UnityPlayer.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object that is not a root, this stub marks its root to be kept. Unity only
            // warns for such an object and keeps nothing.
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in UnityPlayer.AllObjectsOfType(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> r = new List<T>();
            foreach (Object o in UnityPlayer.AllObjectsOfType(typeof(T), false)) r.Add((T)o);
            return r.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) => new List<Object>(UnityPlayer.AllObjectsOfType(type, false)).ToArray();

        // ---- Instantiate: a copy of a game object with its children and components (fields copied).

        public static Object Instantiate(Object original) => CloneObject(original, null, false, Vector3.zero, Quaternion.identity, false);
        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => CloneObject(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => CloneObject(original, null, true, position, rotation, true);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => CloneObject(original, parent, true, position, rotation, true);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        private static Object CloneObject(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation, bool worldSpace)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An object with no game object is copied by MemberwiseClone, so reference-type
                // fields such as lists stay shared with the original. Unity's Instantiate copies
                // their serialized contents into the new object.
                Object copy = (Object)original.MemberwiseClone();
                copy.Renew();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            GameObject.WakeTree(clone);
            return original is GameObject ? clone : map[original];
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        internal void Renew()
        {
            m_InstanceID = s_NextId++;
            m_Destroyed = false;
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
