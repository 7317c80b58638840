/*
 * Draws a flying magic item's tether line from its owner's hand and sets up its model or sprite,
 * height-based scale and trail effects. Update rebuilds the tether each frame as a curve through
 * the hand position, the item position and the target given to SetTarget. Init picks a loaded
 * model or a sprite for the item. The trail setters share traillength and scale, so SetScale and
 * SetTrailLength should run before SetHeight. OnDisable destroys the spawned trail and model.
 */
using System;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;

public class FabaoHelper : MonoBehaviour
{
    public ItemView View;
    public LineRenderer HandLine;
    public FabaoBase fabao;
    /// <summary>
    /// Fly destination used only by Update for its direction and distance; it stays at the zero
    /// vector until SetTarget is called.
    /// </summary>
    Vector3 target;
    public TrailRenderer[] trails;
    /// <summary>
    /// Base trail time: SetTrailLength writes it straight to each trail, and SetHeight multiplies
    /// it again, so it must be set first.
    /// </summary>
    private float traillength;
    private GameObject trailobj;
    public bool IsJieCloud = false;
    Bezier myBezier = new Bezier();
    private float scale = 1;
    GameObject mod;
    // Use this for initialization
    void Start()
    {
        // Twenty positions, matching the twenty samples the Update loop writes.
        HandLine.positionCount = 20;
    }

    // Update is called once per frame
    void Update()
    {
        if (fabao == null || fabao.OwnerNpc == null || fabao.OwnerNpc.view == null)
        {
            HandLine.enabled = false;
            return;
        }
        // The tether is hidden for boss owners, for any mode other than None, and when the target
        // is another magic item flagged IsJieCloud.
        if(fabao.OwnerNpc.Race.RaceType == g_emNpcRaceType.Boss || fabao.Mode!= g_emFaBaoMode.None || 
            (fabao.Target!=null && fabao.Target.FB_Type == g_emFaBaoTargetType.FaBao && (fabao.Target as FabaoBase).IsJieCloud))
        {
            HandLine.enabled = false;
            return;
        }
        else
            HandLine.enabled = true;

        var hand = fabao.OwnerNpc.view.HandPos;
        myBezier.p0 = hand;
        myBezier.p3 = transform.position;

        var vRole = (target - hand).normalized;
        vRole.z = 0f;
        var vLine = (transform.position - hand).normalized;
        vLine.z = 0f;

        float flyDis = Vector2.Distance(target, hand);
        float fabaoDis = Vector2.Distance(transform.position, hand);

        float power = 1;
        float tendsdir = 1;
        // Curve bulge grows with hand-to-item distance: at 3.5 the sine is 0, so the line is
        // straight; at 7 it is sin(0.5)≈0.48, giving power≈3.36. Below 3.5 the sine goes negative
        // and is zeroed below, and so are larger distances where it turns negative again (about
        // 25.5 and up).
        tendsdir = Mathf.Sin(fabaoDis / 7 - 0.5f);
        power = tendsdir * fabaoDis;
        if (tendsdir < 0)
        {
            power = 0;
            tendsdir = 0;
        }
        // p1 comes from the dot and cross products of the target direction and the item direction,
        // so the bend follows the angle between them, scaled by power.
        myBezier.p1 = new Vector3(Vector3.Dot(vRole, vLine) * power, Vector3.Cross(vRole, vLine).z * -power);
        // The relative gap between the target distance and the item distance is clamped to ±5
        // before scaling; for example flyDis 10 and fabaoDis 5 give 1 × tendsdir on both axes.
        myBezier.p2 = new Vector3(Mathf.Clamp((flyDis - fabaoDis) / fabaoDis, -5, 5) * tendsdir, Mathf.Clamp((flyDis - fabaoDis) / fabaoDis, -5, 5) * tendsdir);
        // Positions 0 to 19 sample the curve at t = 0, 0.05, … 0.95.
        for (int i = 1; i <= 20; i++)
        {
            Vector3 p = myBezier.GetPointAtTime((i - 1f) / 20);
            HandLine.SetPosition(i - 1, p);
        }
    }
    public void Init(XiaWorld.ItemThing item)
    {
        // JieCloud items get neither a model nor a sprite here.
        if(!IsJieCloud)
        {
            string modpath = item.GetEquptMod();
            // An equipment model is preferred, and the item's own model path is the fallback; with
            // neither, the sprite branch is used.
            if (string.IsNullOrEmpty(modpath))
                modpath = item.GetModPath();
            if (!string.IsNullOrEmpty(modpath))
            {
                // Runs when the model arrives: it hides the main sprite and halo, parents the
                // model at the origin, and gives its first renderer the shared fly-object material
                // carrying the model's own texture and the optional equipment tint.
                ResourceLoader.Inst.NewGameObjectAsync(modpath, (obj) =>
                {
                    var spr = View.MainSpr;
                    spr.enabled = false;

                    mod = obj;
                    obj.transform.SetParent(transform);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localEulerAngles = new Vector3(-90, 90, 90);
                    obj.transform.localScale = Vector3.one;
                    var mr = obj.GetComponentInChildren<Renderer>();
                    mr.gameObject.layer = 10;
                    var tex = mr.sharedMaterial.mainTexture;
                    mr.material = RenderPool.Instance.FlyObjMat;
                    mr.material.mainTexture = tex;
                    var c = item.GetEquptColor();
                    if (c.HasValue)
                        mr.material.color = c.Value;
                    var def = XiaWorld.ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item, item.Fabao.Oitem);
                    // This layer replaces the one set above, so 27 is the layer the renderer
                    // keeps.
                    mr.gameObject.layer = 27;
                    mr.transform.localScale = Vector3.one * def.ModScale;
                    // Any '.' after the first character of the path swaps in a different local
                    // rotation for the renderer.
                    if (modpath.LastIndexOf('.') > 0)
                        mr.transform.localEulerAngles = new Vector3(90, 0, 90);

                    var haloSpr = View.HaloSpr;
                    haloSpr.enabled = false;
                }, "FB", transform.position);
            }
            else
            {
                var spr = View.MainSpr;
                spr.enabled = true;
                var def = XiaWorld.ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item, item.Fabao.Oitem);
                spr.sprite = RenderPool.Instance.GetSprite(def.GetTexPath(-1));
                spr.color = item.def.Color;
                // The stuff material's colour, when present, overrides the item definition colour.
                if (item.StuffDef != null)
                    spr.color = item.StuffDef.Item.BeMaterial.ColorWhenBeMain;

                var haloSpr = View.HaloSpr;
                haloSpr.enabled = true;
            }
        }
    }
    public void SetTarget(Vector3 pos)
    {
        target = pos;
    }
    public void SetLineEnable(bool v)
    {
        HandLine.enabled = v;
    }
    public void SetHeight(float h)
    {
        // Height 0..10 maps scale 0.5..1.1, trail width 0.2..0.5 and trail time 0.8..1.5 ×
        // traillength; h = 5 gives 0.8 × scale. Lerp clamps, so heights above 10 act as 10.
        transform.localScale = Vector3.one * scale* Mathf.Lerp(0.5f, 1.1f, h/10);
        if(trails!=null)
        {
            foreach(var t in trails)
            {
                t.widthMultiplier = Mathf.Lerp(0.2f, 0.5f, h / 10) ;
                t.time = traillength* Mathf.Lerp(0.8f, 1.5f, h / 10);
            }
        }
    }
    public void SetScale(float s)
    {
        scale = s;
    }
    public void SetTrailLength(float v)
    {
        traillength = v;
        if(trails!=null)
        {
            foreach (var t in trails)
            {
                t.time = traillength;
            }
        }
    }
    public void SetTrailIndex(int index)
    {
        // Indexes below 10 use the normal trail prefab tinted with FabaoTrailMats[index]. Larger
        // ones split into tens and units: 23 gives big 2 and small 3, so ElementFlag[3] is "b" and
        // the prefab path ends in "_02b".
        if (index < 10)
        {
            trailobj = ResourceLoader.Inst.NewGameObject("Effect/dorrotix/Prefab/Fx_feijiantuowei_normal", transform.position);
            trails = trailobj.GetComponentsInChildren<TrailRenderer>();
            foreach (var t in trails)
                t.sharedMaterial = RenderPool.Instance.FabaoTrailMats[index];
        }
        else
        {
            int big = index / 10;
            int small = index - big * 10;
            string flag = ElementFlag[small];
            var path = "Effect/dorrotix/Prefab/Fx_feijiantuowei_0" + big + flag;
            trailobj = ResourceLoader.Inst.NewGameObject(path, transform.position);
            trails = trailobj.GetComponentsInChildren<TrailRenderer>();
        }

        // The new trail is parented at the item's origin, and its old points are cleared so no
        // streak is drawn from the spawn point.
        trailobj.transform.SetParent(transform);
        trailobj.transform.localPosition = Vector3.zero;  
        trailobj.transform.localRotation = Quaternion.identity;
        foreach (var t in trails)
        {
            t.Clear();
        }
    }
    static string[] ElementFlag = { "e", "e", "g", "b", "r", "y", "e" };
    private void OnDisable()
    {
        // Spawned children are destroyed on disable, so after re-enabling, SetTrailIndex and Init
        // must run again.
        if(trailobj!=null)
        {
            GameObject.Destroy(trailobj);
            trailobj = null;
            trails = null;
        }
        if (mod!= null)
        {
            GameObject.Destroy(mod);
            mod = null;
        }
    }
}
