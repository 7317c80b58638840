// Stands in for the TriLib model importer: a model file the game finds in a mod loads as a blank
// placeholder object (the file's name, with one empty child for the model), since nothing is drawn here.
using System;
using System.IO;
using UnityEngine;

namespace TriLib
{
    public delegate void ObjectLoadedHandle(GameObject loadedGameObject);

    /// <summary>Load settings; a Unity object, so code tests one as a bool for being there.</summary>
    public class AssetLoaderOptions : UnityEngine.Object
    {
        public bool UseLegacyAnimations;
        public bool ApplyDiffuseTexture;
        public bool AutoPlayAnimations;
        public bool UseOriginalPositionRotationAndScale;
        public bool DontGenerateAvatar;
        public bool ForceAnimationComponents;
        public string MaterialParam;
        public float Scale = 1f;
        public WrapMode AnimationWrapMode = WrapMode.Default;
        public RuntimeAnimatorController AnimatorController;

        public static AssetLoaderOptions CreateInstance()
        {
            return new AssetLoaderOptions();
        }
    }

    public class AssetLoader : IDisposable
    {
        /// <summary>Loads FILENAME as a placeholder under WRAPPER (or a new root); throws when the file is missing.</summary>
        public GameObject LoadFromFile(string filename, AssetLoaderOptions options = null, GameObject wrapperGameObject = null)
        {
            string path = filename.Replace('\\', '/');
            if (!File.Exists(path) && !File.Exists(filename)) throw new FileNotFoundException("Model file not found", filename);
            var root = wrapperGameObject ?? new GameObject(Path.GetFileNameWithoutExtension(path));
            var model = new GameObject("Model");
            model.transform.SetParent(root.transform);
            float scale = options != null ? options.Scale : 1f;
            model.transform.localScale = new Vector3(scale, scale, scale);
            return root;
        }

        public void Dispose() { }
    }

    public class AssetLoaderAsync : IDisposable
    {
        /// <summary>Loads FILENAME as AssetLoader does, then calls ONASSETLOADED (with null when the file is missing).</summary>
        public void LoadFromFile(string filename, AssetLoaderOptions options, GameObject wrapperGameObject, ObjectLoadedHandle onAssetLoaded, Action<float> onProgress = null, Action<Exception> onError = null)
        {
            GameObject loaded = null;
            try
            {
                using (var loader = new AssetLoader())
                {
                    loaded = loader.LoadFromFile(filename, options, wrapperGameObject);
                }
            }
            catch (Exception e)
            {
                if (onError == null) throw;
                onError(e);
            }
            onProgress?.Invoke(1f);
            onAssetLoaded?.Invoke(loaded);
        }

        public void Dispose() { }
    }
}

namespace TriLib.Samples
{
    /// <summary>The importer's sample viewer window: remembers the animation last picked in it.</summary>
    public class AssetLoaderWindow : MonoBehaviour
    {
        public static AssetLoaderWindow Instance { get; private set; }

        public string SelectedAnimation { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void HandleEvent(string animationName)
        {
            SelectedAnimation = animationName;
        }
    }
}
