/*
 * Texture-shape comparison helpers, a spawned-effect controller, a table-driven effect pool and an
 * element-area marker. CompareTexture downsamples textures through temporary render textures and
 * scores how closely their per-pixel alpha matches. EffectPool loads effect definitions from a
 * settings table into a lookup by target team, shape and element, picks random IDs from it, and
 * spawns pooled "Effect" objects whose EffectHelper loads the real effect asynchronously.
 * EffectHelper queues messages until its effect is loaded, and it pauses particles, moves and
 * counts down its self-recycle in step with the game's running flag. ElementAreaShow scales a
 * tinted sprite up to show an element radius.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XiaWorld;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace XiaWorld
{
    class CompareTexture
    {
        public static int GetKey(Texture2D tex)
        {
            // Builds one character per pixel: "1" where alpha is above zero and "0" otherwise.
            var cs = tex.GetPixels();
            string s = string.Empty;
            for (int i = 0; i < cs.Length; i++)
            {
                var c = cs[i];
                if (c.a > 0)
                    s += "1";
                else
                    s += "0";
            }
            // Condenses the per-pixel string to about ten chunk flags.
            s = StringFix(s, 10);
            int key = int.Parse(s);
            return 0;
        }
        public static string StringFix(string s, int len)
        {
            string rs = string.Empty;
            // Splits the string into chunks of s.Length / len characters and counts the '1's in
            // each chunk. Characters after the last full chunk are never added, and the output
            // length is s.Length / lenpart, which can exceed len.
            int lenpart = s.Length / len;
            List<int> emptyItems = new List<int>();
            int num = 0;
            int emptyNum = 0;
            int allEmptyNum = 0;
            foreach (char c in s)
            {
                if (c == '1')
                {
                    emptyNum++;
                }
                num++;

                if (num == lenpart)
                {
                    emptyItems.Add(emptyNum);
                    allEmptyNum = allEmptyNum + emptyNum;
                    num = 0;
                    emptyNum = 0;
                }
            }
            int ave = allEmptyNum / emptyItems.Count;
            foreach (var v in emptyItems)
            {
                // A chunk gets "1" only if its count is at least the integer average and is not
                // zero. Example: "110000" with len 3 gives chunks "11","00","00", counts 2,0,0 and
                // average 0, so the result is "100".
                if (v >= ave && v!=0)
                {
                    rs = rs + "1";
                }
                else
                {
                    rs = rs + "0";
                }
            }
            return rs;
        }
        public static Texture2D GetSimple(RenderTexture tex, int size)
        {
            // The blit scales the source to size×size; ReadPixels reads from the active render
            // texture, so the temporary one is made active first, and the previous one is restored
            // before release.
            RenderTexture simple = RenderTexture.GetTemporary(size, size, 0);
            Texture2D tex2d = new Texture2D(size, size);
            Graphics.Blit(tex, simple);
            var oldrt = RenderTexture.active; //临时记录当前活跃的RenderTexture
            RenderTexture.active = simple; //激活当前的RenderTexture为源
            tex2d.ReadPixels(new Rect(0, 0, size, size), 0, 0); //读出当前RenderTexture的像素
            tex2d.Apply(); //应用
            RenderTexture.active = oldrt;
            RenderTexture.ReleaseTemporary(simple);
            return tex2d;

        }
        public static Texture2D GetSimple(Texture2D tex, int size)
        {
            if (tex.texelSize.x == size)
                return tex;
            RenderTexture simple = RenderTexture.GetTemporary(size, size, 0);
            Texture2D tex2d = new Texture2D(size, size);
            Graphics.Blit(tex, simple);
            var oldrt = RenderTexture.active; //临时记录当前活跃的RenderTexture
            RenderTexture.active = simple; //激活当前的RenderTexture为源
            tex2d.ReadPixels(new Rect(0, 0, size, size), 0, 0); //读出当前RenderTexture的像素
            tex2d.Apply(); //应用
            RenderTexture.active = oldrt;
            RenderTexture.ReleaseTemporary(simple);
            return tex2d;
        }
        public static float Compare(RenderTexture t1, Texture2D t2)
        {
            // Both images are reduced to 32×32 so their pixel arrays line up index by index.
            var a = GetSimple(t1, 32);
            var b = GetSimple(t2, 32);
            int sameNum = 0;
            Color[] c1 = a.GetPixels();
            Color[] c2 = b.GetPixels();
            int same = 0;
            for (int i = 0; i < c1.Length; i++)
            {
                var v1 = c1[i];
                var v2 = c2[i];
                // Pixels that are transparent in both images are left out, so only shape area
                // counts; a pair counts as matching when the alphas differ by less than 0.3.
                if (v1.a == 0 && v2.a == 0)
                {
                    continue;
                }
                same++;
                if (Mathf.Abs(v1.a - v2.a) < 0.3f)
                {
                    sameNum++;
                }
            }
            float r = (sameNum * 1f) / same;
            // Scores above 0.8 get a random 0.05–0.1 boost capped at 0.999, and scores below 0.5
            // drop by 0.1 floored at 0. For example 90/100 becomes 0.95–0.999, and 40/100 becomes
            // 0.3.
            if (r > 0.8f) r = Mathf.Clamp(r + World.RandomRange(0.05f, 0.1f), 0, 0.999f);

            if (r < 0.5f)
                r = Mathf.Clamp(r - 0.1f, 0, 1);
            return r;
        }
        public static float Compare(Texture2D t1, Texture2D t2)
        {
            // Same scoring at 128×128, returned without any adjustment.
            var a = GetSimple(t1, 128);
            var b = GetSimple(t2, 128);
            int sameNum = 0;
            Color[] c1 = a.GetPixels();
            Color[] c2 = b.GetPixels();
            int same = 0;
            for (int i = 0; i < c1.Length; i++)
            {
                var v1 = c1[i];
                var v2 = c2[i];
                if (v1.a == 0 && v2.a == 0)
                {
                    continue;
                }
                same++;
                if (Mathf.Abs(v1.a - v2.a) < 0.3f)
                {
                    sameNum++;
                }
            }
            return (sameNum * 1f) / same;
        }
    }
}

public class EffectHelper : MonoBehaviour
{
    public Transform Handle;
    public GameObject effectobj;
    private ParticleSystem[] pars;
    private bool follow = false;
    /// <summary>
    /// Seconds left before the whole object is recycled; 0 means it never recycles itself. It only
    /// counts down while the game is running.
    /// </summary>
    private float destory;
    private float speed = 1;
    private bool play = true;
    /// <summary>
    /// The zero vector means no move target, and Init resets it to that.
    /// </summary>
    private Vector3 nextpos;
    /// <summary>
    /// Messages sent before the effect finishes loading are held by name; a later value for the
    /// same name replaces the earlier one.
    /// </summary>
    private Dictionary<string, object> msgs = new Dictionary<string, object>();
    public void Init(string path, bool followtime = false, float d = 0)
    {
        // Setting follow makes Update pause and resume the particles with the game; the followtime
        // argument is not read.
        follow = true;
        destory = d;
        nextpos = Vector3.zero;
        speed = 1;
        // Any previous effect is returned to the loader before the new one is requested.
        if (effectobj != null)
        {
            ResourceLoader.Inst.Recycle(effectobj);
            effectobj = null;
        }
        // Once loaded, the effect is attached to Handle at its origin. Its particles are stopped,
        // cleared and replayed, and its trails are cleared so nothing carries over from pooled
        // reuse. Then the queued messages are delivered.
        ResourceLoader.Inst.NewGameObjectAsync(path, (obj) =>
        {
            effectobj = obj;
            effectobj.transform.SetParent(Handle);
            effectobj.transform.localPosition = Vector3.zero;
            effectobj.transform.localRotation = Quaternion.identity;

            pars = effectobj.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in pars)
            {
                p.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                p.Play();
            }
            var trails = effectobj.GetComponentsInChildren<TrailRenderer>();
            foreach (var t in trails)
            {
                t.Clear();
            }
            foreach (var v in msgs)
                SendEffectMessage(v.Key, v.Value);
            msgs.Clear();
        });
    }
    public void SendEffectMessage(string name, object value)
    {
        if (effectobj != null)
            effectobj.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
        else
            msgs[name] = value;
    }
    public void Move2Pos(Vector3 pos)
    {
        nextpos = pos;
        // Speed is chosen so the distance is covered in one fixed step: a distance of 1 with a
        // fixedDeltaTime of 0.02 gives 50 units per second.
        speed = Vector3.Distance(nextpos, transform.position) / Time.fixedDeltaTime;
    }

    public void Kill()
    {
        Destroy(gameObject);
    }
    void Start()
    {

    }

    void OnDisable()
    {

    }
    // Update is called once per frame
    void Update()
    {
        if (XiaWorld.MainManager.Instance == null)
            return;
        // Particle play state changes only when the running flag changes, so a pause is not
        // re-issued every frame.
        if (follow && play != XiaWorld.MainManager.Instance.Runing)
        {
            play = XiaWorld.MainManager.Instance.Runing;
            if (play)
            {
                if (pars != null)
                    foreach (var p in pars)
                        p.Play();
            }
            else
            {
                if (pars != null)
                    foreach (var p in pars)
                        p.Pause();
            }
        }
        if (XiaWorld.MainManager.Instance.Runing)
        {
            if (speed > 0 && nextpos != Vector3.zero)
            {
                transform.position = Vector3.MoveTowards(transform.position, nextpos, speed * Time.deltaTime);
            }
            if (destory > 0)
            {
                destory -= Time.deltaTime;
                if (destory <= 0)
                    ResourceLoader.Inst.Recycle(gameObject);
            }
        }

    }
}

namespace XiaWorld
{
    using XiaWorld.Fight;
    public class EffectPool : MonoBehaviour
    {
        public class EffectDef
        {
            public int ID;
            public g_emSkillShape Shape;
            public string Path;
            public g_emFightSkillTargetTeam Feel;
            public g_emElementKind Element;
            public bool Color;
        }
        /// <summary>
        /// Definitions keyed by ID; a duplicate ID makes Add throw, so that row is logged and
        /// skipped in full.
        /// </summary>
        private Dictionary<int, EffectDef> m_mapEffectDefs = new Dictionary<int, EffectDef>();
        /// <summary>
        /// Team → shape → element → list of effect IDs, filled in LoadFile and read by
        /// RandomEffect.
        /// </summary>
        private Dictionary<g_emFightSkillTargetTeam, Dictionary<g_emSkillShape, Dictionary<g_emElementKind, List<int>>>> m_mapEffectMap = new Dictionary<g_emFightSkillTargetTeam, Dictionary<g_emSkillShape, Dictionary<g_emElementKind, List<int>>>>();
        static public EffectPool Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
        }
        void Start()
        {

            // The table loads in Start, so lookups made before then find empty maps.
            LoadFile();
        }
        public void Clear()
        {
            m_mapEffectDefs.Clear();
            m_mapEffectMap.Clear();
            // Clearing also drops the singleton, so callers must not use Instance afterwards.
            EffectPool.Instance = null;
        }
        void LoadFile()
        {
            string file = GFileUtil.LocateFile("Settings/Fight/SkillEffect.txt");
            var txt = GFileUtil.ReadTXT(file.Replace("\\","/"), true);
            var tab = KTabReader.OpenString(txt, Encoding.UTF8);
            // Data starts on row 3. Rows with ID 0 are skipped, and any row that fails to parse is
            // logged with its row number without stopping the load.
            for (int i = 3; i <= tab.Row; i++)
            {
                try
                {
                    EffectDef def = new EffectDef();
                    def.ID = tab.GetValue<int>(i, "ID");
                    if (def.ID == 0)
                        continue;
                    def.Feel = tab.GetValue<g_emFightSkillTargetTeam>(i, "Feel");
                    def.Path = tab.GetValue<string>(i, "Path");
                    def.Color = tab.GetValue<int>(i, "Color") > 0;
                    def.Shape = tab.GetValue<g_emSkillShape>(i, "Shape");
                    def.Element = tab.GetValue<g_emElementKind>(i, "Element");
                    m_mapEffectDefs.Add(def.ID, def);
                    Dictionary<g_emSkillShape, Dictionary<g_emElementKind, List<int>>> shapedic = null;
                    if (!m_mapEffectMap.TryGetValue(def.Feel, out shapedic))
                    {
                        shapedic = new Dictionary<g_emSkillShape, Dictionary<g_emElementKind, List<int>>>();
                        m_mapEffectMap[def.Feel] = shapedic;
                    }
                    Dictionary<g_emElementKind, List<int>> partdic = null;
                    if (!shapedic.TryGetValue(def.Shape, out partdic))
                    {
                        partdic = new Dictionary<g_emElementKind, List<int>>();
                        shapedic[def.Shape] = partdic;
                    }
                    List<int> defs = null;
                    if (!partdic.TryGetValue(def.Element, out defs))
                    {
                        defs = new List<int>();
                        partdic[def.Element] = defs;
                    }
                    defs.Add(def.ID);
                }
                catch (Exception e)
                {
                    KLog.Err(file + "\nROW:" + i + "\n" + e.ToString());
                }
            }
        }

        public int RandomEffect(g_emSkillShape shape, g_emFightSkillTargetTeam feel = g_emFightSkillTargetTeam.None, g_emElementKind element = g_emElementKind.None)
        {
            // Enemy is always treated as None, Friendly falls back to None 30% of the time, and a
            // given element is dropped to None 30% of the time, which widens the pool.
            if (feel == g_emFightSkillTargetTeam.Enemy || (feel == g_emFightSkillTargetTeam.Friendly && World.RandomRate(0.3f)))
                feel = g_emFightSkillTargetTeam.None;
            if (element != g_emElementKind.None && World.RandomRate(0.3f))
                element = g_emElementKind.None;
            Dictionary<g_emSkillShape, Dictionary<g_emElementKind, List<int>>> shapedic = null;
            if (!m_mapEffectMap.TryGetValue(feel, out shapedic))
            {
                // A missing team or shape retries with team None, and that call also resets the
                // element to None; when the team is already None, 0 is returned.
                if (feel != g_emFightSkillTargetTeam.None)
                    return RandomEffect(shape, g_emFightSkillTargetTeam.None);
                return 0;
            }
            Dictionary<g_emElementKind, List<int>> partdic = null;
            if (!shapedic.TryGetValue(shape, out partdic))
            {
                if (feel != g_emFightSkillTargetTeam.None)
                    return RandomEffect(shape, g_emFightSkillTargetTeam.None);
                return 0;
            }
            List<int> defs = null;
            if (!partdic.TryGetValue(element, out defs))
            {
                // A missing element retries with the same team and element None; 0 means no effect
                // was found.
                if (element != g_emElementKind.None)
                    return RandomEffect(shape, feel, g_emElementKind.None);
                return 0;
            }
            var r = defs[World.RandomRange(0, defs.Count)];
            return r;
        }
        public GameObject GetEffect(int id, Vector3? pos = null, float autodestory = 0, bool norot = false)
        {
            if (!m_mapEffectDefs.ContainsKey(id))
            {
                KLog.Err("GetEffect " + id);
                // Unknown IDs are logged and replaced with ID 1, so the table is expected to
                // contain 1.
                id = 1;
            }
            // The pooled wrapper prefab must carry an EffectHelper; the definition path is loaded
            // into it, and autodestory becomes the helper's self-recycle countdown.
            var obj = ResourceLoader.Inst.NewGameObject(norot ? "EffectNoRot":"Effect", pos.HasValue ? pos.Value : Vector3.zero);
            var eh = obj.GetComponent<EffectHelper>();
            var def = m_mapEffectDefs[id];
            eh.Init(def.Path, true, autodestory);
            return obj;
        }
        public GameObject BindEffect(int id, NpcView npcview, string bip, float autodestory = 0, bool norot = false)
        {
            if (npcview == null)
                return null;
            // The effect spawns at the named bone, then is parented to it with zero local offset
            // and rotation so it follows the bone. It returns null when the view or the bone is
            // missing.
            var root = npcview.GetBip(bip, true);
            if (root == null)
                return null;
            var obj = GetEffect(id, root.transform.position, autodestory, norot);
            if (obj != null)
            {
                obj.transform.SetParent(root.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
            }
            return obj;
        }
        public GameObject BindEffect(int id, Npc npc, string bip, float autodestory = 0, bool norot = false)
        {
            if (npc == null)
                return null;
            return BindEffect(id, npc.view, bip, autodestory, norot);
        }

        public GameObject GetEffect(string path, Vector3? pos = null, float autodestory = 0, bool norot = false)
        {
            var obj = ResourceLoader.Inst.NewGameObject(norot ? "EffectNoRot" : "Effect", pos.HasValue ? pos.Value : Vector3.zero);
            var eh = obj.GetComponent<EffectHelper>();
            eh.Init(path);
            if (autodestory>0)
            {
                // This overload hands the delay to the loader's recycle rather than to the
                // helper's countdown.
                ResourceLoader.Inst.Recycle(obj, autodestory);
            }
            return obj;
        }
        public GameObject BindEffect(string path, NpcView npcview, string bip, float autodestory = 0, bool norot = false)
        {
            if (npcview == null)
                return null;
            var root = npcview.GetBip(bip, true);
            if (root == null)
                return null;
            var obj = GetEffect(path, root.transform.position, autodestory, norot);
            if (obj != null)
            {
                obj.transform.SetParent(root.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
            }
            return obj;
        }
        public GameObject BindEffect(string path, Npc npc, string bip, float autodestory = 0, bool norot = false)
        {
            if (npc == null)
                return null;
            return BindEffect(path, npc.view, bip, autodestory, norot);
        }
        private void OnDestroy()
        {
            EffectPool.Instance = null;
            KLog.Dbg("EffectPool Destroy!");
        }

    }
}


public class ElementAreaShow : MonoBehaviour
{
    public SpriteRenderer spr;
    public void Show(XiaWorld.Thing t)
    {
        transform.position = t.Pos;
        float elementR = 0;
        XiaWorld.g_emElementKind elementKind = XiaWorld.g_emElementKind.None;
        if (t != null && t.ElementSource != null)
        {
            elementR = t.ElementSource.realR;
            // The source kind is shifted down by six to get the element kind; a None result shows
            // nothing. A thing without an element source shows radius 0 in the None colour.
            elementKind = (XiaWorld.g_emElementKind)((int)t.ElementSource.kind - 6);
            if (elementKind == XiaWorld.g_emElementKind.None)
                return;
        }
        var c = XiaWorld.GameDefine.GetElementColor(elementKind); ;
        c.a = 0.3f;
        Show(elementR, c);
    }
    public void Show(float r, Color c)
    {
        spr.transform.parent.gameObject.SetActive(true);
        spr.color = c;
        spr.transform.parent.localScale = Vector3.zero;
        // The scale is reset to zero, and any running tween on the parent is killed before the new
        // grow-in starts.
        spr.transform.parent.DOKill(true);

        // The target scale is the diameter: r = 3 gives 6. A radius of exactly 1 is set to scale 1
        // instead of 2.
        float scale = r * 2;
        if (r == 1) scale = 1;
        spr.transform.parent.DOScale(Vector3.one * scale, 0.5f).SetEase(Ease.InBounce);
    }
}
