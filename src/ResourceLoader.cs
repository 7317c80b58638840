/*
 * Spawns, pools and loads Unity objects by resource path, and assembles NPC bodies from part
 * meshes. Objects created by NewGameObject or NewGameObjectAsync are named with the key "path|ex"
 * and tagged "CacheObject". Recycle deactivates them and queues them in cacheMap under that name,
 * parented to the "_ObjCache" root, so later spawns with the same key reuse them. Update trims
 * idle queues gradually using cacheTime. Load and _LoadAsync try Resources first, then a mod file
 * located through ModsMgr and loaded with TriLib. BuildBody swaps clothing, body, hand, head, hair
 * and ornament meshes into a race's base skeleton through ChangePart, tints their mask textures
 * and can merge them with Combine.
 */
using System.Collections;
using System.Collections.Generic;
using TriLib;
using UnityEngine;
using XiaWorld;

public class ResourceLoader : MonoBehaviour
{
    /// <summary>
    /// Parent for pooled, inactive objects; created in Start, and _Recycle_IM returns early while
    /// it is null.
    /// </summary>
    private GameObject cacheroot;
    private Transform cacheroottransform;
    /// <summary>
    /// Accumulates Time.deltaTime in Update; a trim pass runs when it reaches 10, then it resets to
    /// zero.
    /// </summary>
    private float removet;
    /// <summary>
    /// Created on first use by GetAssetLoaderOptions and shared by Load and by _LoadAsync when
    /// ani_type is 0.
    /// </summary>
    private AssetLoaderOptions assetLoaderOptions;
    /// <summary>
    /// Pool of inactive instances keyed by "path|ex"; a spawned object's name holds its key, so
    /// Recycle can file it back under the same entry.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> cacheMap = new Dictionary<string, Queue<GameObject>>();
    /// <summary>
    /// Per pool key, the stamp of its last use or refresh; Update compares it with
    /// World.Instance.TolSecond to decide when to shrink the pool.
    /// </summary>
    private Dictionary<string, float> cacheTime = new Dictionary<string, float>();
    /// <summary>
    /// Parts fetched with the Up id in BuildBody; all of them share one tinted material.
    /// </summary>
    private List<string> UpPart = new List<string>() { "clothes", "Larms", "Rarms" };
    /// <summary>
    /// Parts fetched with the Down id in BuildBody; all of them share one tinted material.
    /// </summary>
    private List<string> DownPart = new List<string>() { "Lfoot1", "Lfoot2", "Rfoot1", "Rfoot2", "Llegs", "Rlegs", "trousers" };
    /// <summary>
    /// Roots loaded from mod files by TriLib, keyed by the Resources-relative path, so each file is
    /// imported once.
    /// </summary>
    private Dictionary<string, Object> mapOutsideObj = new Dictionary<string, Object>();
    /// <summary>
    /// Results of Load, including null, so a path found nowhere is not searched again; e.g. a
    /// missing "x" is stored as null and later calls return null at once.
    /// </summary>
    private Dictionary<string, Object> loadCache = new Dictionary<string, Object>();
    /// <summary>
    /// Scratch list for Update: keys to drop from cacheTime, collected during enumeration and
    /// applied afterwards.
    /// </summary>
    private List<string> removelist = new List<string>();
    /// <summary>
    /// Scratch list for Update: keys whose stamp is refreshed after one pooled object was
    /// destroyed.
    /// </summary>
    private List<string> relist = new List<string>();
    /// <summary>
    /// Paths whose mod file an _LoadAsync coroutine is importing; other coroutines for the same
    /// path wait until it is removed.
    /// </summary>
    private List<string> AsyncLoading = new List<string>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static Destroy calls through it, so it must be
    /// set before that is used.
    /// </summary>
    public static ResourceLoader Inst
    {
        get;
        private set;
    }

    private void Awake()
    {
        Inst = this;
    }
    void Start()
    {
        // Cache root sits at the origin with unit scale and no rotation, so pooled children keep
        // their world values when reparented.
        cacheroot = new GameObject("_ObjCache");
        Transform root = cacheroot.transform;
        root.position = Vector3.zero;
        root.localScale = Vector3.one;
        root.rotation = Quaternion.identity;
        cacheroottransform = root;
    }

    private void OnDestroy()
    {
        // Only the lookup tables are cleared here; mapOutsideObj and cacheTime are not cleared in
        // this method.
        loadCache.Clear();
        cacheMap.Clear();
        Inst = null;
    }

    // Http
    public void GetHTTPText(string url, System.Action<string> Callback)
    {
        // The callback runs from the coroutine once the request finishes and receives the response
        // body as text.
        StartCoroutine(_GetHTTPText(url, Callback));
    }


    IEnumerator _GetHTTPText(string url, System.Action<string> Callback)
    {
        WWW w = new WWW(url);
        yield return w;
        Callback(w.text);

    }

    public void Preloading(List<string> paths)
    {
        // Warms Unity's resource loading only; results are discarded and neither loadCache nor
        // mapOutsideObj is filled.
        StartCoroutine(_Preloading(paths));
    }

    IEnumerator _Preloading(List<string> paths)
    {
        foreach (string path in paths)
        {
            // Each request is awaited before the next starts, so paths load one after another in
            // list order.
            yield return Resources.LoadAsync(path);
        }

    }
    public void NewGameObjectAsync(string path, System.Action<GameObject> Callback, string ex = "", Vector3? pos = null, int ani_type = 0)
    {
        // On a pool hit the callback runs before this method returns; on a miss it runs later from
        // the coroutine, or not at all if the asset cannot be loaded.
        Queue<GameObject> objs = null;
        string key = path + "|" + ex;
        if (cacheMap.TryGetValue(key, out objs) && objs.Count > 0)
        {
            GameObject tmp = objs.Dequeue();
            // A reused object keeps its old rotation and, when pos is absent, its old position
            // too.
            if (pos.HasValue)
            {
                tmp.transform.position = pos.Value;
            }

            tmp.SetActive(true);
            if (Callback != null)
            {
                Callback(tmp);
            }

            // This path stamps with World.Instance.DayCount, while the synchronous NewGameObject
            // stamps with TolSecond.
            cacheTime[key] = World.Instance.DayCount;
        }
        else
        {
            // An empty queue is registered up front so the key exists in cacheMap before the
            // instance is recycled.
            if (objs == null)
            {
                objs = new Queue<GameObject>();
                cacheMap[key] = objs;
            }
            cacheTime[key] = World.Instance.DayCount;
            StartCoroutine(_NewGameObjectAsync(path, Callback, ex, pos, ani_type));
        }
    }

    IEnumerator _NewGameObjectAsync(string path, System.Action<GameObject> Callback, string ex = "", Vector3? pos = null,int ani_type = 0)
    {
        // _LoadAsync resolves the asset; the lambda below runs only after that load completes.
        yield return _LoadAsync(path, (obj) =>
        {
            // On a null asset the assertion reports the path and the callback is never invoked.
            GException.G_Assert(obj != null, path);
            if (obj != null)
            {
                GameObject go = null;
                if (pos.HasValue)
                {
                    go = Instantiate(obj, pos.Value, Quaternion.identity) as GameObject;
                }
                else
                {
                    go = Instantiate(obj, Vector3.zero * 10000000f, Quaternion.identity) as GameObject;
                }
                go.SetActive(true);
                // The name must equal the pool key so Recycle queues the instance under the same
                // entry it would be dequeued from.
                go.name = path + "|" + ex;
                go.tag = "CacheObject";
                if (Callback != null)
                {
                    Callback(go);
                }
            }
        },ani_type);
    }

    public GameObject NewGameObject(string path,string ex = "")
    {
        // Spawns at the origin with no rotation, using the ex suffix to select a separate pool.
        return NewGameObject(path, Vector3.zero, Quaternion.identity, ex);
    }

    /// <summary>
    /// Spawns at POSITION, unrotated.
    /// </summary>
    public GameObject NewGameObject(string path, Vector3 position)
    {
        return NewGameObject(path, position, Quaternion.identity);
    }

    public bool CheckPath(string path)
    {
        // Goes through Load, so checking also caches the result and may import a mod file.
        return Load(path) != null;
    }

    public GameObject NewGameObject(string path, Vector3 position, Quaternion rotation,string ex = "")
    {
        // Example: path "Fx/Hit" with no ex gives key "Fx/Hit|"; a queued instance is moved to
        // position and rotation, activated and returned.
        Queue<GameObject> objs = null;
        string key = path + "|" + ex;
        if (cacheMap.TryGetValue(key, out objs) && objs.Count > 0)
        {
            GameObject tmp = objs.Dequeue();
            tmp.transform.SetPositionAndRotation(position, rotation);
            tmp.SetActive(true);
            cacheTime[key] = World.Instance.TolSecond;
            return tmp;
        }
        else
        {
            if (objs == null)
            {
                objs = new Queue<GameObject>();
                cacheMap[key] = objs;
            }
            // The key is stamped on a miss as well, so Update starts timing it from this spawn.
            cacheTime[key] = World.Instance.TolSecond;
        }



        // A null result from Load is returned as null and no instance is created.
        Object obj = Load(path);
        if (obj == null)
        {
            return null;
        }
        GameObject go = Instantiate(obj, position, rotation) as GameObject;
        go.name = key; //临时名字，当Recycle的时候会一起回收
        go.tag = "CacheObject";
        return go;

    }

    /// <summary>
    /// Routes destruction of any GameObject through the pool; needs Inst to be set.
    /// </summary>
    public static void Destroy(GameObject obj, float t = 0.0f)
    {
        if (obj == null)
        {
            return;
        }
        Inst.Recycle(obj, t);

    }

    /// <summary>
    /// Objects without the "CacheObject" tag are destroyed normally after t seconds; tagged ones
    /// are pooled now or after t seconds.
    /// </summary>
    public void Recycle(GameObject obj, float t = 0.0f)
    {
        if (obj == null)
        {
            return;
        }

        if (!obj.CompareTag("CacheObject"))
        {
            Object.Destroy(obj, t);
            return;
        }

        // Exactly zero recycles in the same call; any other value starts a coroutine that waits t
        // seconds first.
        if (t == 0)
        {
            _Recycle_IM(obj);
        }
        else
            StartCoroutine(_Recycle(obj, t));

    }


    //Immediately
    void _Recycle_IM(GameObject obj)
    {
        // Unity's null check also catches an object destroyed while a delayed recycle was waiting.
        if (obj == null)
        {
            return;
        }

        if (cacheroot == null)
        {
            return;
        }

        // The object is queued under its current name, so renaming a pooled object files it under
        // a different key; an unknown name gets a new queue.
        Queue<GameObject> objs = null;
        if (!cacheMap.TryGetValue(obj.name, out objs))
        {
            objs = new Queue<GameObject>();
            cacheMap[obj.name] = objs;
        }

        if (obj.transform == null)
        {
            return;
        }

        if (objs != null)
        {
            // Reparenting is skipped when already under the cache root, avoiding a redundant
            // hierarchy change.
            if (obj.transform.parent != cacheroottransform)
            {
                obj.transform.SetParent(cacheroottransform);
            }

            // Queued first, then deactivated, so the next spawn with this key receives an inactive
            // object and reactivates it.
            objs.Enqueue(obj);
            obj.SetActive(false);

        }
        obj = null;

    }

    IEnumerator _Recycle(GameObject obj, float t = 0.0f)
    {
        // WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale.
        yield return new WaitForSeconds(t);
        _Recycle_IM(obj);
    }

    /// <summary>
    /// 尽可能使用LoadAsyn
    /// </summary>
    public Object Load(string path)
    {
        // Lookup order: loadCache, then Resources.Load, then a mod file under "Resources/" found
        // by ModsMgr, reusing mapOutsideObj before importing with TriLib.
        Object obj = null;
        if (loadCache.TryGetValue(path, out obj))
        {
            return obj;
        }
        else
        {
            obj = Resources.Load(path);
            if (obj == null)
            {
                string filename = ModsMgr.Instance.GetFileExist("Resources/" + path);
                if (!string.IsNullOrEmpty(filename))
                {
                    // An already imported mod root is returned here without being added to
                    // loadCache.
                    if (mapOutsideObj.TryGetValue(path, out obj))
                    {
                        return obj;
                    }

                    using (AssetLoader loader = new AssetLoader())
                    {
                        try
                        {
                            // Forward slashes are replaced with backslashes before the path goes
                            // to TriLib.
                            GameObject root = loader.LoadFromFile(filename.Replace("/", "\\"), GetAssetLoaderOptions());
                            if (root != null)
                            {
                                // The first child of the imported root is turned to (-90, 180, 0);
                                // the async path uses (-180, 0, 0) instead.
                                root.transform.GetChild(0).localEulerAngles = new Vector3(-90, 180, 0);
                                obj = root;
                                mapOutsideObj.Add(path, obj);
                            }

                        }
                        catch (System.Exception e)
                        {
                            // After a failed import obj stays null, and that null is cached below.
                            Debug.LogError(e.ToString());
                        }
                    }

                }
            }
            // Stored even when null, which makes later lookups of a missing path return
            // immediately.
            loadCache[path] = obj;
        }
        return obj;

    }

    // 删除一个,成功了返回是否还有
    private bool RemoveCacheObj(string name)
    {
        // Example: a queue of 3 loses one object and returns true (2 left); a queue of 1 loses it
        // and returns false; an empty or unknown key returns false.
        Queue<GameObject> objs = null;
        if (cacheMap.TryGetValue(name, out objs) && objs.Count > 0)
        {
            GameObject go = objs.Dequeue();
            Object.Destroy(go);
            return objs.Count > 0;
        }
        return false;
    }

    /// <summary>
    /// Seconds of World.Instance.TolSecond a key may go without use before Update starts destroying
    /// its pooled objects.
    /// </summary>
    static float KILLTIME = 120;

    void Update()
    {
        // Trimming pauses while MainManager is missing or not running.
        if (MainManager.Instance == null || !MainManager.Instance.Runing)
            return;

        removet += Time.deltaTime;
        if (removet >= 10)
        {
            removet = 0.0f;
            // Example: a key idle 130 seconds with 3 pooled objects loses one and is re-stamped,
            // so the next loss comes 120 seconds later; with 1 object it loses it and is dropped
            // from cacheTime; its cacheMap queue remains.
            foreach (var vv in cacheTime)
            {
                if (World.Instance.TolSecond - vv.Value >= KILLTIME)
                {
                    // 做个渐进释放
                    if (!RemoveCacheObj(vv.Key))
                    {
                        removelist.Add(vv.Key);
                    }
                    else
                    {
                        relist.Add(vv.Key);
                    }
                }
            }
            // Changes are applied after the loop because modifying a Dictionary while enumerating
            // it throws.
            foreach (string str in removelist)
            {
                cacheTime.Remove(str);
            }
            removelist.Clear();
            foreach (string str in relist)
            {
                cacheTime[str] = World.Instance.TolSecond;
            }
            relist.Clear();

        }


    }

    //utility
    #region utility
    public void LoadAsync(string path, System.Action<Object> Callback)
    {
        // Uses ani_type 0, so the shared default TriLib options apply to mod files.
        StartCoroutine(_LoadAsync(path, Callback,0));
    }


    AssetLoaderOptions GetAssetLoaderOptions()
    {
        // Uses the Unity object truth test, so an instance destroyed elsewhere is created again.
        if (!assetLoaderOptions)
        {
            assetLoaderOptions = AssetLoaderOptions.CreateInstance();
            assetLoaderOptions.UseLegacyAnimations = true;
            assetLoaderOptions.ApplyDiffuseTexture = true;
            assetLoaderOptions.AutoPlayAnimations = true;
            assetLoaderOptions.UseOriginalPositionRotationAndScale = false;
            assetLoaderOptions.MaterialParam = "Object";
            // Models are scaled by 0.01 on import.
            assetLoaderOptions.Scale = 0.01f;
        }
        return assetLoaderOptions;

    }

    IEnumerator _LoadAsync(string path, System.Action<Object> Callback,int ani_type = 0)
    {
        Object obj = null;
        // The Resources asset wins when present; the mod-file branch runs only if it is null.
        ResourceRequest load = Resources.LoadAsync(path);
        yield return load;
        if (load.asset == null)
        {
            bool ok = false;
            string filename = ModsMgr.Instance.GetFileExist("Resources/" + path);
            if (!string.IsNullOrEmpty(filename))
            {
                // If another coroutine is importing this path, wait until it finishes, then check
                // mapOutsideObj again; repeat if a third has started meanwhile.
                bool found = mapOutsideObj.TryGetValue(path, out obj);
                while (!found && AsyncLoading.Contains(path))
                {
                    yield return new WaitUntil(() => !AsyncLoading.Contains(path));
                    found = mapOutsideObj.TryGetValue(path, out obj);
                }
                if (!found)
                {
                    // Claims the path before the import so concurrent callers take the waiting
                    // loop above.
                    AsyncLoading.Add(path);
                    using (AssetLoaderAsync loader = new AssetLoaderAsync())
                    {
                        try
                        {
                            GameObject rootobj = null;
                            var AssLoaderOption = GetAssetLoaderOptions();
                            //roleAniamtor
                            if (ani_type == 2)
                            {
                                // For ani_type 2 the model is loaded into a pooled "NpcRoot"
                                // instance, whose Animator controller is passed to TriLib; that
                                // root becomes the cached template.
                                rootobj = NewGameObject("NpcRoot", string.Empty);
                                AssLoaderOption = AssetLoaderOptions.CreateInstance();
                                AssLoaderOption.UseLegacyAnimations = false;
                                AssLoaderOption.DontGenerateAvatar = true;
                                AssLoaderOption.MaterialParam = "Npc";
                                AssLoaderOption.Scale = 0.01f;
                                AssLoaderOption.AnimatorController = rootobj.GetComponent<Animator>().runtimeAnimatorController;
                            }
                            // ani_type 1 keeps legacy animations but forces animation components;
                            // any other value except 2 uses the shared default options.
                            if(ani_type == 1)
                            {
                                AssLoaderOption = AssetLoaderOptions.CreateInstance();
                                AssLoaderOption.UseLegacyAnimations = true;
                                AssLoaderOption.ApplyDiffuseTexture = true;
                                AssLoaderOption.AnimationWrapMode = WrapMode.Default;
                                AssLoaderOption.ForceAnimationComponents = true;
                                AssLoaderOption.UseOriginalPositionRotationAndScale = false;
                                AssLoaderOption.MaterialParam = "Npc";
                                AssLoaderOption.Scale = 0.01f;
                            }
                            // TriLib reports completion through the callback, which sets ok; the
                            // coroutine waits for it below rather than assuming the load finished
                            // synchronously.
                            loader.LoadFromFile(filename.Replace("/", "\\"), AssLoaderOption, rootobj, (loadedGameObject) =>
                            {
                                if (loadedGameObject != null)
                                {
                                    loadedGameObject.transform.GetChild(0).localEulerAngles = new Vector3(-180, 0, 0);

                                }

                                if (rootobj != null)
                                {
                                    // The root is built as an avatar and then deactivated, so the
                                    // cached template stays hidden.
                                    obj = rootobj;
                                    MyAvatarLoader.BuildAvatar(rootobj);
                                    rootobj.SetActive(false);
                                }
                                else
                                {
                                    obj = loadedGameObject;
                                }
                                ok = true;
                            }, null, null);
                        }
                        catch (System.Exception e)
                        {
                            // ok is set on failure too, so the wait below ends; obj stays null and
                            // that null is cached.
                            ok = true;
                            Debug.LogError(e.ToString());
                            AsyncLoading.Remove(path);
                        }
                    }

                    yield return new WaitUntil(() => ok);

                    // The indexer replaces any entry a synchronous Load stored meanwhile; the
                    // AsyncLoading guard above keeps two async loads of one path from both reaching here.
                    mapOutsideObj[path] = obj;
                    AsyncLoading.Remove(path);

                }

            }
        }
        else
        {
            obj = load.asset;
        }

        // Callback is invoked unconditionally, with null when no source held the asset, so it must
        // be non-null.
        Callback(obj);
    }

    string GetName(string n)
    {
        // Returns the text after the last underscore: "man001_head" gives "head"; without an
        // underscore LastIndexOf returns -1 and the whole string is returned.
        return n.Substring(n.LastIndexOf('_') + 1);
    }

    public void BuildNpcBodyAsync(string race, g_emNpcBodyType bodytype, g_emNpcSex sex, int Up, int Down, int hair, int other, System.Action<GameObject> CallBack, List<Color[]> colors, List<string> banparts = null,bool combie = true)
    {
        // Body type is passed as an int so it can be zero-padded in resource paths.
        StartCoroutine(BuildBody(race, (int)bodytype, sex, Up, Down, hair, other, CallBack, colors, banparts,combie));

    }

    IEnumerator BuildBody(string race, int bodytype, g_emNpcSex sex, int Up, int Down, int hair, int other, System.Action<GameObject> CallBack, List<Color[]> colors, List<string> banparts = null,bool combie = true)
    {
        // Slots 0–1 come from colors[0] (upper parts), 2–3 from colors[1] (lower parts), 4–5 from
        // colors[2] (body), so colors needs at least three arrays of at least two colours.
        Color[] Colorss = new Color[6];
        Color[] UpTexColor = new Color[0];
        Color[] UpMaskColor = new Color[0];
        Color[] DownTexColor = new Color[0];
        Color[] DownMaskColor = new Color[0];
        Color[] BodyMaskColor = new Color[0];

        float startTime = Time.realtimeSinceStartup;

        Dictionary<string, SkinnedMeshRenderer> mapBaseRenderers = new Dictionary<string, SkinnedMeshRenderer>();
        Dictionary<string, Transform> mapBones = new Dictionary<string, Transform>();

        // The base prefab provides the skeleton and placeholder renderers that ChangePart
        // replaces.
        ResourceRequest baseload = Resources.LoadAsync(string.Format("Mod/Npc/{0}/Base", race));
        yield return baseload;
        GameObject root = Instantiate(baseload.asset) as GameObject;
        // Placeholders are keyed by the suffix after their last underscore; two with the same
        // suffix make Add throw.
        foreach (var rd in root.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            var nn = GetName(rd.name);
            mapBaseRenderers.Add(nn, rd);
        }
        foreach (var t in root.GetComponentsInChildren<Transform>())
        {
            // Only transforms named "Bip…", "Bone…" or "point eyes" are available for bone
            // remapping.
            if (t.name.StartsWith("Bip") || t.name.StartsWith("Bone") || t.name == "point eyes")
                mapBones.Add(t.name, t);
        }


        Color skincolor = colors[2][0];

        Colorss[0] = colors[0][0];
        Colorss[1] = colors[0][1];
        Colorss[2] = colors[1][0];
        Colorss[3] = colors[1][1];
        Colorss[4] = colors[2][0];
        Colorss[5] = colors[2][1];
        // A colour with zero alpha means unset and falls back to the skin colour colors[2][0].
        if (Colorss[0].a == 0)
        {
            Colorss[0] = skincolor;
        }
        if (Colorss[1].a == 0)
        {
            Colorss[1] = skincolor;
        }
        if (Colorss[2].a == 0)
        {
            Colorss[2] = skincolor;
        }
        if (Colorss[3].a == 0)
        {
            Colorss[3] = skincolor;
        }
        if (Colorss[4].a == 0)
        {
            Colorss[4] = skincolor;
        }
        if (Colorss[5].a == 0)
        {
            Colorss[5] = skincolor;
        }
        Material dmat = null;
        // Banned names are skipped; the first part loaded creates dmat, and every later upper part
        // reuses it.
        foreach (var name in UpPart)
        {
            if (banparts != null && banparts.Contains(name))
                continue;
            // Yielding the nested coroutine waits for each part before requesting the next.
            yield return GetBodyPartAsync(race, bodytype, sex, Up, name, (t) =>
            {
                GException.G_Assert(t != null, race + bodytype + sex + Up + name);

                var tmp = t.gameObject;
                var ret = ChangePart(mapBaseRenderers, mapBones, tmp, race, bodytype, sex);
                var bp = ret.GetComponent<SkinnedMeshRenderer>();
                if (dmat == null)
                {
                    dmat = new Material(bp.sharedMaterial);
                    dmat.name = "UpPart";
                    // Only for Up 0 is the main texture copied into a texture of at least 32×32;
                    // otherwise the source texture stays shared.
                    if (Up == 0)
                    {
                        var tex = bp.sharedMaterial.mainTexture as Texture2D;
                        var dtextex = new Texture2D(Mathf.Max(32, tex.width), Mathf.Max(32, tex.height), tex.format, false);
                        Graphics.CopyTexture(tex, dtextex);
                        dtextex.Apply();
                        dmat.mainTexture = dtextex;
                    }

                    var masktex = bp.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
                    if (masktex != null)
                    {
                        Texture2D maskdtextex = new Texture2D(Mathf.Max(32, masktex.width), Mathf.Max(32, masktex.height));
                        UpMaskColor = masktex.GetPixels();
                        var c1 = Colorss[0];
                        var c2 = Colorss[1];
                        // Mix the two colours by mask alpha: with c1.r 1, c2.r 0.2 and a 0.25 the
                        // result is 0.25 + 0.15 = 0.4; alpha is then cleared to 0.
                        for (int i = 0; i < UpMaskColor.Length; i++)
                        {
                            float a = UpMaskColor[i].a;
                            UpMaskColor[i].r = c1.r * a + (1 - a) * c2.r;
                            UpMaskColor[i].g = c1.g * a + (1 - a) * c2.g;
                            UpMaskColor[i].b = c1.b * a + (1 - a) * c2.b;
                            UpMaskColor[i].a = 0;
                        }
                        maskdtextex.SetPixels(UpMaskColor);
                        maskdtextex.Apply();
                        dmat.SetTexture("_MaskTex", maskdtextex);
                    }


                }
                bp.sharedMaterial = dmat;
            });

        }
        Material umat = null;
        foreach (var name in DownPart)
        {
            if (banparts != null && banparts.Contains(name))
                continue;
            yield return GetBodyPartAsync(race, bodytype, sex, Down, name, (t) =>
            {
                // Lower parts that fail to load are skipped, while upper parts go through the
                // assertion.
                if (t != null)
                {
                    var tmp = t.gameObject;
                    var ret = ChangePart(mapBaseRenderers, mapBones, tmp, race, bodytype, sex);
                    var bp = ret.GetComponent<SkinnedMeshRenderer>();
                    if (umat == null)
                    {
                        // Unlike the upper parts, the lower material always gets its own copy of
                        // the main texture.
                        umat = new Material(bp.sharedMaterial);

                        var tex = bp.sharedMaterial.mainTexture as Texture2D;
                        var dtextex = new Texture2D(Mathf.Max(32, tex.width), Mathf.Max(32, tex.height), tex.format, false);
                        Graphics.CopyTexture(tex, dtextex);
                        dtextex.Apply();

                        umat.mainTexture = dtextex;

                        var masktex = bp.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
                        if (masktex != null)
                        {
                            Texture2D maskdtextex = new Texture2D(Mathf.Max(32, masktex.width), Mathf.Max(32, masktex.height));
                            DownMaskColor = masktex.GetPixels();
                            var c1 = Colorss[2];
                            var c2 = Colorss[3];
                            for (int i = 0; i < DownMaskColor.Length; i++)
                            {
                                float a = DownMaskColor[i].a;
                                DownMaskColor[i].r = c1.r * a + (1 - a) * c2.r;
                                DownMaskColor[i].g = c1.g * a + (1 - a) * c2.g;
                                DownMaskColor[i].b = c1.b * a + (1 - a) * c2.b;
                                DownMaskColor[i].a = 0;
                            }
                            maskdtextex.SetPixels(DownMaskColor);
                            maskdtextex.Apply();
                            umat.SetTexture("_MaskTex", maskdtextex);
                        }
                    }

                    bp.sharedMaterial = umat;
                }

            });

        }
        Material bmat = null;

        // Example: race R, female, body type 1 loads "Mod/Npc/R/lady/lady001_body" and looks for
        // child "lady001_body"; males use folder "Man" and child prefix "man".
        ResourceRequest la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_body", race, sex == g_emNpcSex.Female ? "lady" : "Man", bodytype));
        yield return la;
        GameObject obj = la.asset as GameObject;

        // When the body asset is missing bmat stays null, so hands and head below receive a null
        // material.
        if (obj != null)
        {
            GameObject bodypart = obj.transform.Find(string.Format("{0}{1:000}_body", sex == g_emNpcSex.Female ? "lady" : "man", bodytype)).gameObject;
            var go = ChangePart(mapBaseRenderers, mapBones, bodypart, race, bodytype, sex);
            SkinnedMeshRenderer bp = go.GetComponent<SkinnedMeshRenderer>();
            bmat = new Material(bp.sharedMaterial);

            var masktex = bp.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
            if (masktex != null)
            {
                Texture2D maskdtextex = new Texture2D(Mathf.Max(32, masktex.width), Mathf.Max(32, masktex.height));

                BodyMaskColor = masktex.GetPixels();
                var c1 = Colorss[4];
                var c2 = Colorss[5];
                for (int i = 0; i < BodyMaskColor.Length; i++)
                {
                    float a = BodyMaskColor[i].a;
                    BodyMaskColor[i].r = c1.r * a + (1 - a) * c2.r;
                    BodyMaskColor[i].g = c1.g * a + (1 - a) * c2.g;
                    BodyMaskColor[i].b = c1.b * a + (1 - a) * c2.b;
                    BodyMaskColor[i].a = 0;
                }
                maskdtextex.SetPixels(BodyMaskColor);
                maskdtextex.Apply();
                bmat.SetTexture("_MaskTex", maskdtextex);
            }
            bp.sharedMaterial = bmat;
        }

        la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_hand", race, sex == g_emNpcSex.Female ? "lady" : "Man", bodytype));
        yield return la;
        obj = la.asset as GameObject;
        // Precedence makes this "no bans, or neither hand nor arm banned"; banning either part
        // skips that hand.
        if (banparts == null || !banparts.Contains("Lhands") && !banparts.Contains("Larms"))
        {

            var bodypart = obj.transform.Find(string.Format("{0}{1:000}_Lhands", sex == g_emNpcSex.Female ? "lady" : "man", bodytype)).gameObject;
            var go = ChangePart(mapBaseRenderers, mapBones, bodypart, race, bodytype, sex);
            var bp = go.GetComponent<SkinnedMeshRenderer>();
            bp.sharedMaterial = bmat;
        }
        if (banparts == null || !banparts.Contains("Rhands") && !banparts.Contains("Rarms"))
        {
            var bodypart = obj.transform.Find(string.Format("{0}{1:000}_Rhands", sex == g_emNpcSex.Female ? "lady" : "man", bodytype)).gameObject;
            var go = ChangePart(mapBaseRenderers, mapBones, bodypart, race, bodytype, sex);
            var bp = go.GetComponent<SkinnedMeshRenderer>();
            bp.sharedMaterial = bmat;
        }

        // The head asset path has no body type, but the child name inside it does.
        la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}_head", race, sex == g_emNpcSex.Female ? "lady" : "Man"));
        yield return la;
        obj = la.asset as GameObject;
        var bodypart2 = obj.transform.Find(string.Format("{0}{1:000}_head", sex == g_emNpcSex.Female ? "lady" : "man", bodytype)).gameObject;
        var go1 = ChangePart(mapBaseRenderers, mapBones, bodypart2, race, bodytype, sex);
        var brender = go1.GetComponent<SkinnedMeshRenderer>();
        brender.sharedMaterial = bmat;

        // With hair, go1 becomes the hair piece, so hmat copies the hair material and the head
        // keeps bmat; without hair, the head's bmat is copied into hmat.
        if (hair > 0)
        {
            la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}_hair", race, sex == g_emNpcSex.Female ? "lady" : "Man"));
            yield return la;
            obj = la.asset as GameObject;
            var bodypart3 = obj.transform.Find(string.Format("{0}_hair{1:000}", sex == g_emNpcSex.Female ? "lady" : "man", hair)).gameObject;
            var go3 = ChangePart(mapBaseRenderers, mapBones, bodypart3, race, bodytype, sex, "hair");
            go1 = go3;
        }
        brender = go1.GetComponent<SkinnedMeshRenderer>();
        Material hmat = null;
        hmat = new Material(brender.sharedMaterial);
        var hmask = brender.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
        if (hmask != null)
        {
            // The copy reuses the same mask texture; it is not tinted.
            hmat.SetTexture("_MaskTex", hmask);
        }

        brender.sharedMaterial = hmat;

        // Ornaments load only for males and use a two-digit id, e.g. other 3 gives
        // "man_zhuangshi03".
        if (other > 0 && sex == g_emNpcSex.Male)
        {
            la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}_zhuangshi", race, sex == g_emNpcSex.Female ? "lady" : "Man"));
            yield return la;
            obj = la.asset as GameObject;
            var bodypart4 = obj.transform.Find(string.Format("{0}_zhuangshi{1:00}", sex == g_emNpcSex.Female ? "lady" : "man", other)).gameObject;
            var go4 = ChangePart(mapBaseRenderers, mapBones, bodypart4, race, bodytype, sex, "zhuangshi");
            brender = go4.GetComponent<SkinnedMeshRenderer>();
            brender.sharedMaterial = hmat;
        }
        // Logs assembly time in milliseconds since the coroutine began.
        KLog.Dbg(TFMgr.Get(TFMgr.Get("拼装耗时 : ")) + (Time.realtimeSinceStartup - startTime) * 1000 + " ms");
        if (combie)
        {
            // Merged first, then the intermediate materials are destroyed; Combine builds its own
            // material from the first active renderer's.
            Combine(root.transform);
            Object.Destroy(umat);
            Object.Destroy(dmat);
            Object.Destroy(bmat);
            Object.Destroy(hmat);
        }

        // The callback gets the base root, with parts attached or merged into one renderer.
        CallBack(root);
    }

    GameObject ChangePart(Dictionary<string, SkinnedMeshRenderer> renders, Dictionary<string, Transform> bones, GameObject part, string race, int bodytype, g_emNpcSex sex, string name = null)
    {
        // The placeholder is chosen by the part's name suffix or by the explicit name, e.g.
        // "hair"; a missing key throws.
        var render = renders[name == null ? GetName(part.name) : name];
        var tmp = GameObject.Instantiate<GameObject>(part);
        // The new part takes the placeholder's parent and world pose.
        tmp.transform.SetParent(render.transform.parent);

        tmp.transform.SetPositionAndRotation(render.transform.position, render.transform.rotation);
        tmp.gameObject.SetActive(true);

        var newrender = tmp.GetComponent<SkinnedMeshRenderer>();
        List<Transform> tl = new List<Transform>();
        // Bones are remapped by name onto the base skeleton; names absent from the map are left
        // out of the new array.
        foreach (var bt in newrender.bones)
        {
            if (bones.ContainsKey(bt.name))
            {
                tl.Add(bones[bt.name]);
            }
        }
        newrender.bones = tl.ToArray();
        newrender.rootBone = render.rootBone;


        // DestroyImmediate removes the placeholder at once, so later child searches, including
        // Combine's, no longer see it.
        Object.DestroyImmediate(render.gameObject);
        return tmp;
    }

    Transform GetBodyPart(string race, int bodytype, g_emNpcSex sex, int id, string part)
    {
        // Synchronous form of GetBodyPartAsync, with the same asset and child naming.
        var obj = Resources.Load(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_{3}", race, sex == g_emNpcSex.Female ? "lady" : "Man", bodytype, id)) as GameObject;

        return obj.transform.Find(string.Format("{0}{1:000}_{2}_{3}", sex == g_emNpcSex.Female ? "lady" : "man", bodytype, id, part));
    }

    IEnumerator GetBodyPartAsync(string race, int bodytype, g_emNpcSex sex, int id, string part, System.Action<Transform> CallBack)
    {
        // Example: race R, male, body type 2, id 5 loads "Mod/Npc/R/Man/Man002_5"; the id is not
        // zero-padded.
        ResourceRequest la = Resources.LoadAsync(string.Format("Mod/Npc/{0}/{1}/{1}{2:000}_{3}", race, sex == g_emNpcSex.Female ? "lady" : "Man", bodytype, id));

        yield return la;
        GameObject obj = la.asset as GameObject;

        // The child for part "clothes" in that example would be "man002_5_clothes".
        Transform rd = obj.transform.Find(string.Format("{0}{1:000}_{2}_{3}", sex == g_emNpcSex.Female ? "lady" : "man", bodytype, id, part)) as Transform;
        if (rd == null)
        {
            // A missing child is logged, and the callback still runs with null.
            KLog.Err(string.Format("race:{0} body:{1} sex:{2} id:{3} part:{4}", race, bodytype, sex, id, part));
        }
        CallBack(rd);
    }


    public void Combine(Transform root, Transform[] transforms, bool mask = false)
    {

        // Start time is recorded; only disabled renderers, inactive objects and renderers without
        // a shared material are skipped.
        float time = Time.realtimeSinceStartup;
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        Material newmat = null;

        List<Transform> bs = new List<Transform>();
        List<Texture2D> textures = new List<Texture2D>();
        List<Texture2D> masktexs = new List<Texture2D>();
        var texmaingx = 0;
        var texmaingy = 0;

        var vertextCount = 0;
        List<Vector2[]> vs = new List<Vector2[]>();
        foreach (var rd in root.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if (!rd.enabled || !rd.gameObject.activeSelf || rd.sharedMaterial == null)
            {
                continue;
            }
            if (newmat == null)
            {
                newmat = UnityEngine.Object.Instantiate(rd.sharedMaterial);
            }

            // One CombineInstance per submesh; UVs are collected per renderer in the same order.
            for (int j = 0; j < rd.sharedMesh.subMeshCount; j++)
            {
                CombineInstance combineInstance;
                combineInstance = new CombineInstance();
                combineInstance.mesh = rd.sharedMesh;
                combineInstance.subMeshIndex = j;
                combineInstances.Add(combineInstance);
            }
            vs.Add(rd.sharedMesh.uv);
            vertextCount += rd.sharedMesh.uv.Length;

            if (rd.material.mainTexture != null)
            {
                var r = rd.GetComponent<Renderer>();
                textures.Add(r.sharedMaterial.mainTexture as Texture2D);

                var masktex = r.sharedMaterial.GetTexture("_MaskTex") as Texture2D;
                masktexs.Add(masktex);


                // Atlas size is estimated from the summed widths and summed heights of all main
                // textures.
                texmaingx += r.sharedMaterial.mainTexture.width;
                texmaingy += r.sharedMaterial.mainTexture.height;
            }
            //read bones
            foreach (var t in rd.bones)
            {
                var k = t as Transform;
                foreach (var tt in transforms)
                {
                    if (tt.name == k.name)
                    {
                        bs.Add(tt);
                        break;
                    }
                }
            }
            // Sources are deactivated so only the merged renderer on root draws.
            rd.gameObject.SetActive(false);
        }
        //set new mesh to render
        var render = root.gameObject.GetComponent<SkinnedMeshRenderer>();

        if (!render)
        {
            render = root.gameObject.AddComponent<SkinnedMeshRenderer>();
        }
        render.sharedMesh = new Mesh();
        // All submeshes merge into one and vertices are taken without transforming them by their
        // renderers' matrices.
        render.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, false);
        render.bones = bs.ToArray();
        render.material = newmat;

        //merge texture
        var packtex = new Texture2D(get2Pow(texmaingx), get2Pow(texmaingy));
        // PackTextures returns each texture's rectangle in 0–1 atlas coordinates, indexed like
        // textures.
        var packrects = packtex.PackTextures(textures.ToArray(), 0);


        var packvs = new Vector2[vertextCount];
        var maskpacktex = new Texture2D(packtex.width, packtex.height);
        // The mask atlas is packed separately, and its returned rectangles are not used; UVs are
        // remapped only through packrects.
        maskpacktex.PackTextures(masktexs.ToArray(), 0);
        int packi = 0;
        for (int i = 0; i < vs.Count; ++i)
        {
            foreach (var v in vs[i])
            {
                // Each UV is mapped into its atlas rectangle: with xMin 0.5, xMax 0.75 and v.x 0.2
                // the result is 0.55.
                packvs[packi].x = Mathf.Lerp(packrects[i].xMin, packrects[i].xMax, v.x);
                packvs[packi].y = Mathf.Lerp(packrects[i].yMin, packrects[i].yMax, v.y);
                packi++;
            }
        }
        render.material.mainTexture = packtex;
        render.material.SetTexture("_MaskTex", maskpacktex);
        render.sharedMesh.uv = packvs;
    }


    public void Combine(Transform root)
    {
        // Every descendant of root is a candidate bone, matched by name.
        Transform[] transforms = root.GetComponentsInChildren<Transform>();
        Combine(root, transforms, false);
    }

    public int get2Pow(int into)
    {
        // Returns the smallest power of two strictly above into, capped at 1024: 0 gives 2, 512
        // gives 1024, 3000 gives 1024.
        int outof = 1;
        for (int i = 0; i < 10; i++)
        {
            outof = outof * 2;
            if (outof > into)
                break;
        }
        return outof;
    }

    #endregion


}
