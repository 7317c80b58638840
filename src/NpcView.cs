/*
 * Builds and drives the on-screen body of one Npc: it loads a model asynchronously, clones it into
 * a shadow-only copy, indexes its bones by name, attaches weapons and props to those bones, and
 * turns logical animation names into Animator or legacy Animation states. OnInit registers event
 * handlers and raises needUpdateMod. The next Update calls UpdateModel, which starts a load; the
 * load callback sets inited, re-parents surviving attachments, restarts the blink tween, requeues
 * LastAni and flushes queued helper messages. PlayAnimation only stores a pending request, which
 * Update hands to DoPlayAnimation while the view is visible. Persistent attachments live in
 * StaticBipBind and survive model swaps, while per-animation attachments live in BipBind and are
 * recycled on every state change. The synchronous bind methods assert inited, so before the first
 * load finishes only the async or coroutine binding paths are usable.
 */
using DG.Tweening;
using FairyGUI;
using FoW;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using static XiaWorld.NpcAnimations;

public class NpcView : ThingViewBase
{
    /// <summary>
    /// Bone lookup by exact transform name, holding only transforms whose lowercased name starts
    /// with bip, point or bone or equals dummy001, plus a "RotHandle" entry; UpdateBip replaces the
    /// whole dictionary on each model load, so no entry outlives its model.
    /// </summary>
    private Dictionary<string, Transform> Bipmap = new Dictionary<string, Transform>();
    /// <summary>
    /// Per-animation attachments keyed by bone name; ClearAniBinds recycles every entry and empties
    /// the dictionary each time _PlayAnimation runs.
    /// </summary>
    private Dictionary<string, List<GameObject>> BipBind = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Persistent attachments (hand or back weapons, umbrella, flying mount, leg props) keyed by
    /// bone name; they survive a model swap because RestBind re-parents them onto the new model's
    /// bones.
    /// </summary>
    private Dictionary<string, List<GameObject>> StaticBipBind = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Parent of the "Shadow" clone; Update copies RotHandle's rotation and age scale onto it each
    /// frame, and SetPostion keeps it at z 0.
    /// </summary>
    public Transform ShadowHandle;
    /// <summary>
    /// Parent of the visible "Mod" object; it is turned toward targetdir, scaled by age and lifted
    /// while flying, and GetBip("Root") returns it directly.
    /// </summary>
    public Transform RotHandle;
    public FogOfWarUnit fogunit = null;
    public LineView LineView = null;
    public int ID;
    /// <summary>
    /// Wanted yaw in degrees; the Face2Pos overloads write it, and Update turns RotHandle toward it
    /// a limited step per frame.
    /// </summary>
    public float targetdir;
    public Npc npc;
    public Collider2D col;
    private NpcViewHelperBase NpcViewHelper;
    /// <summary>
    /// Animator pair used by assembled bodies and by prefabs without an Animation component; the
    /// setter methods drive main and shadow together, so a non-null mainanir is treated as meaning
    /// shadowanir exists too.
    /// </summary>
    private Animator mainanir;
    private Animator shadowanir;
    /// <summary>
    /// Legacy Animation pair, set only when the loaded prefab carries an Animation component;
    /// DoPlayAnimation and PauseAni prefer this path when mainani is set.
    /// </summary>
    private Animation mainani;
    private Animation shadowani;
    public GameObject Mod;
    private List<SkinnedMeshRenderer> skinrenders;
    private List<SkinnedMeshRenderer> shadowrenders;
    /// <summary>
    /// Logical animation name last passed to DoPlayAnimation; model callbacks requeue it so a
    /// reloaded body resumes the same action.
    /// </summary>
    private string LastAni;
    /// <summary>
    /// Requested name before mapping to a weapon-, carry- or flight-specific state; SetSpeed and
    /// SetMoveSpeed test it for "Run" to decide who owns playback speed.
    /// </summary>
    private string RealAni;
    public float Zoffset = 0;
    /// <summary>
    /// Layer last applied by SetLayer; 0 means none yet, and the model loaders then fall back to
    /// layer 10.
    /// </summary>
    private int layerid = 0;
    /// <summary>
    /// Cleared by the first completed model load, which then calls OnUpdateNpcWeapon once so the
    /// starting weapon is attached.
    /// </summary>
    private bool bfrist = true;
    private Transform Rhand;
    private Transform Spine;
    private Transform Head;
    public Transform ShieldRoot;
    private ShieldHelper Shield;
    public bool visable = true;
    public bool inited = false;
    /// <summary>
    /// Records a take-off requested before the model existed, so the load callback can start the
    /// flight once bones are available.
    /// </summary>
    private bool flying = false;
    /// <summary>
    /// Looping blink sequence; it targets the eye bone of one specific model, so each reload kills
    /// it and builds a new one.
    /// </summary>
    private Sequence eyetween;
    public Camera ViewCamera;
    public bool needUpdateMod = false;
    public AudioSource Audio;
    public bool JustShow;
    public System.Action OnRenderFinished;
    private GameObject taskflagobj = null;
    /// <summary>
    /// 0 for the assembled body, otherwise the ani_type given to UpdateAnimalModeModel; when it is
    /// 2 every bound prop is turned 180 degrees about X after parenting.
    /// </summary>
    private int ModLoadType = 0;
    private GameObject GongEffect = null;
    /// <summary>
    /// Starts positive so the first OnUpdate enables the fog unit for player-owned npcs, then drops
    /// to 0 so this runs once.
    /// </summary>
    private float fogwait = 1;
    private List<GameObject> GodBall = new List<GameObject>();
    private Wnd_AtkTarget AtkUI = null;
    private float icontime = 0f;
    private GameObject flyobj;
    private Coroutine waitForFly;
    /// <summary>
    /// Messages sent while no NpcViewHelperBase exists; they are replayed in order after a model
    /// load finds the helper.
    /// </summary>
    private List<KeyValuePair<string, object>> ViewHelperMsgs = new List<KeyValuePair<string, object>>();
    /// <summary>
    /// Pending animation request set by PlayAnimation and cleared by DoPlayAnimation; the second
    /// field is the normalized start time to pass along.
    /// </summary>
    private string nextAni;
    private float nextNt;
    /// <summary>
    /// Skin tones indexed by npc.BodyColor in UpdateWisdomModeModel, so that value must lie in 0..4
    /// or the array access throws.
    /// </summary>
    private Color[] BodyColor = { new Color(0.47843137254901963f, 0.2784313725490196f, 0.16862745098039217f)
        , new Color(0.4392156862745098f, 0.32156862745098036f, 0.21176470588235294f)
        , new Color(0.3176470588235294f,0.17254901960784313f,0.08235294117647059f)
        , new Color(0.29411764705882354f,0.24705882352941178f,0.15294117647058825f)
        , new Color(0.2509803921568627f,0.23137254901960785f,0.21568627450980393f) };
    /// <summary>
    /// Umbrella object bound to Bip001 Prop2 by _PlayAnimation; null means no umbrella is shown.
    /// </summary>
    GameObject sanobj = null;
    bool pause = false;
    /// <summary>
    /// True until the first flight; the first take-off snaps to the flying pose and later ones
    /// tween into it.
    /// </summary>
    private bool flyfrist = true;
    /// <summary>
    /// Makes the first Face2Pos(Vector3) call rotate instantly so a new npc does not visibly spin
    /// into place.
    /// </summary>
    private bool fristface = true;
    /// <summary>
    /// Animator speed saved by PauseAni; ContinueAni restores it only when non-zero.
    /// </summary>
    private float oldspeed = 0;
    /// <summary>
    /// Hover countdown reduced by Time.deltaTime every Update; while it is positive the
    /// attack-target widget is drawn in state 1.
    /// </summary>
    public float MouseOver;
    /// <summary>
    /// Per-clip speeds saved by PauseAni on the legacy path, keyed by AnimationState name, for
    /// ContinueAni to restore.
    /// </summary>
    private Dictionary<string, float> anispeed = new Dictionary<string, float>();
    private int lastteachflag = 0;
    private g_emGongStageLevel lastgonglevel;
    /// <summary>
    /// Shared by all views: every 20th assembled-body load calls Resources.UnloadUnusedAssets and
    /// resets the count.
    /// </summary>
    static int UnloadCount = 0;
    /// <summary>
    /// Lets UpdateHair run once while the game is not running, so a paused world still shows hair
    /// colour.
    /// </summary>
    private bool updatehair = false;

    void Start()
    {
    }

    /// <summary>
    /// Falls back to Pos, which has z 0, until a model load has resolved the spine bone.
    /// </summary>
    public Vector3 SpinePos
    {
        get
        {
            if (Spine != null)
            {
                return Spine.position;
            }

            return Pos;
        }
    }


    /// <summary>
    /// Falls back to Pos, which has z 0, until a model load has resolved the head bone.
    /// </summary>
    public Vector3 HeadPos
    {
        get
        {
            if (Head != null)
            {
                return Head.position;
            }

            return Pos;
        }
    }

    /// <summary>
    /// Sends at once when the helper exists, otherwise queues the message; DontRequireReceiver
    /// means a helper without a matching method raises no error.
    /// </summary>
    public void SendMessage2ViewHelper(string name, object v)
    {
        if (NpcViewHelper != null)
        {
            NpcViewHelper.SendMessage(name, v, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            ViewHelperMsgs.Add(new KeyValuePair<string, object>(name, v));
        }
    }


    /// <summary>
    /// Replays queued messages in arrival order, then clears the queue even if no helper was found,
    /// so messages queued for a model without a helper are dropped.
    /// </summary>
    private void DoALLViewHelperMsg()
    {
        if (NpcViewHelper != null)
        {
            foreach (var kv in ViewHelperMsgs)
            {
                NpcViewHelper.SendMessage(kv.Key, kv.Value, SendMessageOptions.DontRequireReceiver);
            }
        }

        ViewHelperMsgs.Clear();
    }

    public void ForeachSkinRenders(System.Action<SkinnedMeshRenderer> action)
    {
        if (skinrenders != null)
        {
            skinrenders.ForEach(action);
        }
    }

    public void ForeachShadowRenders(System.Action<SkinnedMeshRenderer> action)
    {
        if (shadowrenders != null)
        {
            shadowrenders.ForEach(action);
        }
    }

    /// <summary>
    /// Removes DynamicBone components whose root bone has no skin weight. For each skinned renderer
    /// it collects every bone index with non-zero weight on any vertex, maps bone names to indices,
    /// and destroys each DynamicBone under RotHandle whose root is not among those weighted bones,
    /// so a DynamicBone is kept only if its root carries weight in every renderer checked.
    /// </summary>
    public void EnableDynamicBone()
    {
        ForeachSkinRenders((skinrender) =>
        {
            List<int> WeightBoneIndexs = new List<int>();
            // A vertex weighted 1.0 on bone 3 and 0 elsewhere adds only index 3; each index is
            // added once however many vertices use it.
            foreach (var bw in skinrender.sharedMesh.boneWeights)
            {
                if (bw.weight0 > 0 && !WeightBoneIndexs.Contains(bw.boneIndex0))
                {
                    WeightBoneIndexs.Add(bw.boneIndex0);
                }
                if (bw.weight1 > 0 && !WeightBoneIndexs.Contains(bw.boneIndex1))
                {
                    WeightBoneIndexs.Add(bw.boneIndex1);
                }
                if (bw.weight2 > 0 && !WeightBoneIndexs.Contains(bw.boneIndex2))
                {
                    WeightBoneIndexs.Add(bw.boneIndex2);
                }
                if (bw.weight3 > 0 && !WeightBoneIndexs.Contains(bw.boneIndex3))
                {
                    WeightBoneIndexs.Add(bw.boneIndex3);
                }
            }

            Dictionary<string, int> nameweights = new Dictionary<string, int>();
            for (int i = 0; i < skinrender.bones.Length; i++)
            {
                // If two bones share a name, the later index wins, so the weight test uses that
                // bone.
                nameweights[skinrender.bones[i].name] = i;
            }

            foreach (var db in RotHandle.GetComponentsInChildren<DynamicBone>())
            {
                int n = -1;
                // A DynamicBone whose root name is not a bone of this renderer fails the lookup
                // and is destroyed as well.
                if (nameweights.TryGetValue(db.m_Root.name, out n))
                {
                    if (WeightBoneIndexs.Contains(n))
                    {
                        continue;
                    }
                }

                Destroy(db);
            }
        });
    }

    /// <summary>
    /// A null or empty path stops playback and clears the clip; otherwise the clip is loaded from
    /// Resources and played, and a path that does not load an AudioClip leaves clip null so nothing
    /// plays.
    /// </summary>
    public void PlayAudio(string path, bool loop = false)
    {
        if (Audio == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(path))
        {
            Audio.Stop();
            Audio.clip = null;
            return;
        }

        Audio.clip = Resources.Load(path) as AudioClip;
        Audio.loop = loop;
        Audio.Play();
    }

    /// <summary>
    /// Binds this view to the thing, disables the fog unit until the first OnUpdate, sets
    /// needUpdateMod so the next Update starts the model build, and points the view camera at the
    /// shared npc texture. The five handlers registered here are the same ones OnPickUp removes.
    /// </summary>
    protected override void OnInit(Thing t)
    {
        ID = t.ID;
        LineView.View = this;
        npc = t as Npc;
        fogunit.enabled = false;
        fogunit.OwnerID = t.ID;
        needUpdateMod = true;
        ViewCamera.targetTexture = RenderPool.Instance.NpcViewTex;

        TrunOnLight();

        EventMgr.Instance.RegisterEvent(g_emEvent.NpcPropertyChange, OnNpcPropertyModifier);
        EventMgr.Instance.RegisterEvent(g_emEvent.UpdateNpcView, OnUpdateNpcView);
        EventMgr.Instance.RegisterEvent(g_emEvent.UpdateNpcWeapon, OnUpdateNpcWeapon);
        EventMgr.Instance.RegisterEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
        EventMgr.Instance.RegisterEvent(g_emEvent.NpcPracticeChange, OnNpcPracticeChange);
        enabled = true;
        // Bosses lose their collider as well as body parts, so neither can be clicked directly.
        if (npc.IsPart || npc.Race.RaceType == g_emNpcRaceType.Boss)
        {
            //因为部位很多，目前想法是屏蔽点击

            Destroy(col);
        }

        // Body-part npcs get an attack-target widget; Update positions and shows it, and OnDestroy
        // disposes it.
        if (npc.IsPart)
        {
            AtkUI = Wnd_AtkTarget.Show(Pos, npc.GetName());
        }
    }

    /// <summary>
    /// Throttled to one bubble per 3 game seconds: with icontime 10, a call at 12 is skipped
    /// because 2 &lt; 3, and a call at 13 shows a bubble and sets icontime to 13. The bubble is
    /// parented to Dummy001, so it follows the head area of the current model.
    /// </summary>
    public void AddTalk(bool think = false)
    {
        float lastShowSec = World.Instance.TolSecond - icontime;
        if (lastShowSec >= 3)
        {
            icontime = World.Instance.TolSecond;
            GameObject talk = EffectPool.Instance.GetEffect(think ? 90019 : 90018, null, 5, true);
            talk.transform.SetParent(GetBip("Dummy001"));
            talk.transform.localPosition = Vector3.zero;
            talk.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Creates the shield effect lazily, only for elite non-boss npcs with LingV above 0. A
    /// ShieldID of 0 falls back to the built-in default, and a negative one creates nothing. Once
    /// created the shield stays, so later calls return true even if LingV has dropped.
    /// </summary>
    private bool CheckShield()
    {
        if (Shield == null && npc.LingV > 0 && !npc.IsBoss && npc.IsEliteEnemy)
        {
            int effid = npc.PropertyMgr.Practice.ShieldID;
            if (effid == 0)
            {
                effid = 90011;
            }

            if (effid > 0)
            {
                GameObject eff = EffectPool.Instance.GetEffect(effid, null, 0, false);
                Shield = eff.AddMissingComponent<ShieldHelper>();
                eff.transform.SetParent(ShieldRoot);
                eff.transform.localPosition = Vector3.zero;
                eff.transform.localRotation = Quaternion.identity;
            }
        }

        return Shield != null;
    }

    /// <summary>
    /// The hit spark spawns whether or not a shield exists; with no position given it appears at
    /// Pos.
    /// </summary>
    public void ShieldHit(Vector3? pos = null, bool effect = true)
    {
        if (CheckShield())
        {
            Shield.BeHit();
        }

        if (effect)
        {
            //特效
            GameObject sen = EffectPool.Instance.GetEffect(10000, pos.HasValue ? pos : Pos, 2, false);
        }
    }

    /// <summary>
    /// Shows the shield, creating it first when CheckShield's conditions hold.
    /// </summary>
    public void OpenShield()
    {
        if (CheckShield())
        {
            Shield.Show();
        }
    }

    /// <summary>
    /// Does nothing when no shield has been created.
    /// </summary>
    public void CloseShield()
    {
        if (Shield == null)
        {
            return;
        }
        Shield.Hide();
    }

    public void HideShield()
    {
        if (Shield == null)
        {
            return;
        }
        Shield.SetShow(false);
    }

    /// <summary>
    /// Only raises needUpdateMod; the rebuild happens on the next Update, so several view-change
    /// events in one frame cause a single reload.
    /// </summary>
    private void OnUpdateNpcView(Thing t, object[] objs)
    {
        if (t != npc)
        {
            return;
        }

        if ((t as Npc).SelfDestroyFlag)
        {
            return;
        }

        needUpdateMod = true;
    }
    /// <summary>
    /// Ignored until the first model load sets inited, because binding needs bones; that first load
    /// calls this itself. Elite enemies keep whatever is bound and are skipped. Others hold the
    /// weapon in hand only while fighting and able to act, and otherwise carry it on the back.
    /// </summary>
    private void OnUpdateNpcWeapon(Thing t, object[] objs)
    {
        if (t == null || npc == null)
        {
            return;
        }

        if (t != npc)
        {
            return;
        }

        if (!inited)
        {
            return;
        }

        if ((t as Npc).SelfDestroyFlag)
        {
            return;
        }
        if (npc.IsEliteEnemy) return;
        if (npc.FightBody != null && npc.FightBody.IsFighting && npc.CanDoAction)
        {
            HandWeapon();
        }
        else
        {
            HandWeapon(false);
        }
    }

    /// <summary>
    /// Skipped while hidden; writes the same State integer to both animators so the shadow follows
    /// the body.
    /// </summary>
    public void SetAniState(g_emNpcAniKind kind)
    {
        if (mainanir == null || !visable)
        {
            return;
        }
        mainanir.SetInteger("State", (int)kind);
        shadowanir.SetInteger("State", (int)kind);
    }

    /// <summary>
    /// Passing boss = true lets hidden views and boss-race npcs set the value, which ordinary calls
    /// skip. Each animator is written only when it has a controller.
    /// </summary>
    public void SetAniFloat(string key, float v, bool boss = false)
    {
        if (mainanir == null)
            return;
        if (!visable && !boss)
        {
            return;
        }
        if (!boss)
        {
            if (npc.Race.RaceType == g_emNpcRaceType.Boss)
            {
                return;
            }
        }
        if (mainanir.runtimeAnimatorController != null)
        {
            mainanir.SetFloat(key, v);
        }

        if (shadowanir.runtimeAnimatorController != null)
        {
            shadowanir.SetFloat(key, v);
        }
    }

    /// <summary>
    /// Skipped for hidden views and for boss-race npcs.
    /// </summary>
    public void SetAniBool(string key, bool v)
    {
        if (mainanir == null || !visable)
        {
            return;
        }

        if (npc.Race.RaceType == g_emNpcRaceType.Boss)
        {
            return;
        }

        mainanir.SetBool(key, v);
        if (shadowanir.runtimeAnimatorController != null)
        {
            shadowanir.SetBool(key, v);
        }
    }

    /// <summary>
    /// Skipped while RealAni is "Run", because SetMoveSpeed owns playback speed during runs.
    /// </summary>
    public void SetSpeed(float v)
    {
        if (!visable)
        {
            return;
        }

        if (mainanir == null)
        {
            return;
        }

        if (RealAni == "Run")
        {
            return;
        }
        mainanir.speed = v;
        shadowanir.speed = v;
    }

    /// <summary>
    /// Tests the property on the shared material but writes through render.material, which gives
    /// each renderer its own material instance, so only this npc changes.
    /// </summary>
    public void SetMatValue(string name, float f)
    {
        if (skinrenders == null || skinrenders.Count == 0)
        {
            return;
        }
        ForeachSkinRenders((render) =>
        {
            if (render.sharedMaterial.HasProperty(name))
            {
                render.material.SetFloat(name, f);
            }
        });
    }

    public void SetMatValue(string name, Color c)
    {
        if (skinrenders == null || skinrenders.Count == 0)
        {
            return;
        }

        ForeachSkinRenders((render) =>
        {
            if (render.sharedMaterial.HasProperty(name))
            {
                render.material.SetColor(name, c);
            }
        });
    }

    /// <summary>
    /// Reads the first skinned renderer only and returns 0 when there is no renderer or the
    /// material lacks the property.
    /// </summary>
    public float GetMatFloatValue(string name)
    {
        if (skinrenders == null || skinrenders.Count == 0)
        {
            return 0;
        }
        Material mat = skinrenders[0].sharedMaterial;
        if (!mat.HasProperty(name))
        {
            return 0;
        }

        return mat.GetFloat(name);
    }


    /// <summary>
    /// Reads the first skinned renderer only and returns white when there is no renderer or the
    /// property is missing.
    /// </summary>
    public Color GetMatColorValue(string name)
    {
        if (skinrenders == null || skinrenders.Count == 0)
        {
            return Color.white;
        }
        Material mat = skinrenders[0].sharedMaterial;
        if (!mat.HasProperty(name))
        {
            return Color.white;
        }

        return mat.GetColor(name);
    }

    /// <summary>
    /// A race with AutoAniSpeed 0 opts out. On the legacy path the "Run" clip speed becomes v. On
    /// the Animator path a running npc gets Speed = v and playback speed 2 - Scale, so scale 1.2
    /// gives 0.8 and scale 0.5 gives 1.5; any other animation is reset to speed 1.
    /// </summary>
    public void SetMoveSpeed(float v)
    {
        if (!visable)
        {
            return;
        }
        if (npc.Race.AutoAniSpeed == 0)
        {
            return;
        }
        if (mainani != null)
        {
            mainani["Run"].speed = v;
            shadowani["Run"].speed = v;
        }

        if (mainanir == null)
        {
            return;
        }
        if (RealAni == "Run")
        {
            SetAniFloat("Speed", v);
            mainanir.speed = 2 - npc.Scale;
            shadowanir.speed = 2 - npc.Scale;
        }
        else
        {
            mainanir.speed = 1f;
            shadowanir.speed = 1f;
        }
    }


    /// <summary>
    /// Builds the assembled body for Wisdom npcs. Clothes and trousers give a model index and
    /// colour index (0 when the slot is empty), broken bones add mesh parts to hide, and
    /// BuildNpcBodyAsync assembles the body. Its callback swaps the model, builds the shadow,
    /// rebinds attachments and replays the animation.
    /// </summary>
    public void UpdateWisdomModeModel()
    {
        int _clothColorIndex = 0;
        int _trousersColorIndex = 0;
        int _clothModIndex = 0;
        ItemThing cloth = npc.Equip.GetEquip(g_emEquipType.Clothes);
        if (cloth != null)
        {
            _clothModIndex = ThingMgr.Instance.GetClothesModIndex(cloth.def.Item.Equip.ModelID, npc.Sex);
            _clothColorIndex = cloth.StuffDef.Item.BeMaterial.ClothesColorID;
        }

        int _trousersModIndex = 0;
        cloth = npc.Equip.GetEquip(g_emEquipType.Trousers);
        if (cloth != null)
        {
            _trousersModIndex = ThingMgr.Instance.GetClothesModIndex(cloth.def.Item.Equip.ModelID, npc.Sex);
            _trousersColorIndex = cloth.StuffDef.Item.BeMaterial.ClothesColorID;
        }

        g_emNpcSex _sex = npc.Sex;
        List<string> banparts = new List<string>();
        // Each broken bone hides the matching limb meshes; a broken tibia hides the calf, foot and
        // leg pieces of that side.
        if(npc.PropertyMgr.BodyData.PartIsBroken("LeftMetacarpal"))
        {
            banparts.Add("Lhands");
        } 
        if(npc.PropertyMgr.BodyData.PartIsBroken("RightMetacarpal"))
        {
            banparts.Add("Rhands");
        }
        if(npc.PropertyMgr.BodyData.PartIsBroken("LeftRadiusAndUlna"))
        {
            banparts.Add("Larms");
        }
        if(npc.PropertyMgr.BodyData.PartIsBroken("RightRadiusAndUlna"))
        {
            banparts.Add("Rarms");
        }
        if(npc.PropertyMgr.BodyData.PartIsBroken("LeftTibia"))//大小腿 
        {
            banparts.Add("Lfoot1");
            banparts.Add("Lfoot2");
            banparts.Add("Llegs");
        }
        if(npc.PropertyMgr.BodyData.PartIsBroken("RightTibia"))
        {
            banparts.Add("Rfoot1");
            banparts.Add("Rfoot2");
            banparts.Add("Rlegs");
        }

        // Colour sets passed by position: clothes, trousers, then skin tone paired with white.
        List<Color[]> colorAudit = new List<Color[]>() {  ThingMgr.Instance.GetClothesColor(_clothColorIndex , npc.Sex, _clothModIndex),
        ThingMgr.Instance.GetClothesColor(_trousersColorIndex , npc.Sex, _trousersModIndex),
        new Color[]{ BodyColor[npc.BodyColor],Color.white }
        };

        ResourceLoader.Inst.BuildNpcBodyAsync(npc.Race.Name, npc.BodyType, _sex, _clothModIndex, _trousersModIndex, npc.HairID, npc.HuziID,
            (obj) =>
            {
                // The view was torn down while loading, so the new object is discarded.
                if (RotHandle == null)
                {
                    Destroy(obj);
                    return;
                }
                float nt = 0;
                mainanir = obj.GetComponent<Animator>();
                // The new model takes over the old model's animator controller before the old one
                // is destroyed, keeping the same state machine across the swap.
                if (RotHandle.transform.childCount > 0)
                {
                    var oldmodel = RotHandle.transform.Find("Mod");
                    if (oldmodel != null)
                    {
                        mainanir.runtimeAnimatorController = oldmodel.GetComponent<Animator>().runtimeAnimatorController;
                        nt = mainanir.GetCurrentAnimatorStateInfo(0).normalizedTime;

                        Destroy(oldmodel.gameObject);
                    }
                }
                obj.name = "Mod";
                obj.transform.SetParent(RotHandle.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                // GetComponents reads only the root object, so the assembled body's skinned
                // renderers must sit on the root.
                skinrenders = new List<SkinnedMeshRenderer>(obj.GetComponents<SkinnedMeshRenderer>());
                ForeachSkinRenders((skinrender) =>
                {
                    skinrender.receiveShadows = false;
                    skinrender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                });
                // The new renderers start on their prefab layer, so the current layer (or 10) is
                // forced onto them.
                if (layerid > 0)
                {
                    SetLayer(layerid, true);
                }
                else
                {
                    SetLayer(10, true);
                }
                if (ShadowHandle.transform.childCount > 0)
                {
                    var oldobj = ShadowHandle.transform.Find("Shadow");
                    if (oldobj != null)
                    {
                        Destroy(oldobj.gameObject);
                    }
                }
                // The shadow is a clone of the already configured model; its renderers are then
                // switched to shadow-only, lowest skin quality and the shared shadow material.
                GameObject shadowobj = GameObject.Instantiate(obj);

                if (JustShow)
                {
                    shadowobj.SetActive(false);
                }

                shadowobj.name = "Shadow";
                shadowobj.transform.SetParent(ShadowHandle.transform);
                shadowobj.transform.localPosition = Vector3.zero;
                shadowobj.transform.localRotation = Quaternion.identity;
                shadowobj.transform.localScale = Vector3.one;
                shadowanir = shadowobj.GetComponent<Animator>();
                shadowrenders = new List<SkinnedMeshRenderer>(shadowanir.GetComponents<SkinnedMeshRenderer>());
                ForeachShadowRenders((shadowrender) =>
                {
                    shadowrender.receiveShadows = false;
                    shadowrender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
                    shadowrender.quality = SkinQuality.Bone1;
                    shadowrender.sharedMaterial = RenderPool.Instance.ShadowMat;
                    shadowrender.gameObject.layer = 8;//TransParent
                });
                // The shadow copy loses its DynamicBones so only animation moves it.
                foreach (var db in shadowobj.GetComponentsInChildren<DynamicBone>())
                {
                    Destroy(db);
                }
                // The bone map must be rebuilt before any GetBip below, since every later bind and
                // lookup uses it.
                UpdateBip(obj);
                Mod = obj;
                // A take-off requested during loading is started now; inited is set first, so
                // EnterFly's delayed _EnterFly sees a ready model and binds the mount.
                if (!inited && flying)
                {
                    inited = true;
                    EnterFly();
                }
                inited = true;

                // Leg props are dropped and then bound again only for legs that are still broken,
                // so a healed leg loses its prop.
                StaticUnBind("Bip001 L Calf");
                StaticUnBind("Bip001 R Calf");
                // Moves every surviving attachment onto the matching bone of the new model.
                RestBind();
                Rhand = GetBip("Bip001 R Hand");
                Spine = GetBip("Bip001 Spine");
                Head = GetBip("Bip001 Head");

                if(banparts.Contains("Llegs"))
                {
                    StaticBindAsync("Mod/Prop/Other/mod_jiatui001", "Bip001 L Calf");
                }
                   
                if(banparts.Contains("Rlegs"))
                {
                    StaticBindAsync("Mod/Prop/Other/mod_jiatui001", "Bip001 R Calf");
                }
                if (bfrist)
                {
                    bfrist = false;
                    OnUpdateNpcWeapon(npc, null);
                }

                // The old tween targeted the destroyed model's eye bone, so it is killed and a new
                // blink loop is started.
                if (eyetween != null)
                {
                    eyetween.Kill();
                }
                eyetween = null;
                BeginEye();


                // A dying npc restarts its death clip at 90% so it appears already fallen;
                // PlayAnimation only queues the request for Update.
                if (!JustShow && !string.IsNullOrEmpty(LastAni))
                {
                    if (LastAni.ToLower() == "die")
                    {
                        nt = 0.9f;
                    }
                    PlayAnimation(LastAni, nt);
                }

                SetVisable(visable);

                if (JustShow)
                {
                    UpdateHair();
                }

                EnableDynamicBone();

                // Every 20th assembled-body load frees unused assets, spreading that cost out.
                UnloadCount++;
                if (UnloadCount == 20)
                {
                    Resources.UnloadUnusedAssets();
                    UnloadCount = 0;
                }
                // The helper is looked up after the model is parented, since it may come with the
                // model.
                NpcViewHelper = GetComponentInChildren<NpcViewHelperBase>();

                // Reattaches the cultivation aura to the new bones; gods also get the special
                // shader afterward.
                UpdateGongEffect();
                if (npc.IsGod)
                {
                    Change2YiTui();
                }

                DoALLViewHelperMsg();
                if (OnRenderFinished != null)
                {
                    OnRenderFinished();
                }
            }, colorAudit, banparts, true);
    }

    /// <summary>
    /// Pauses blinking and pins the eye bone at the open position used by the blink tween.
    /// </summary>
    public void OpenEye()
    {
        Transform eyeBip = GetBip("point eyes");
        if (eyeBip != null && eyetween != null)
        {
            eyetween.Pause<Sequence>();
            eyeBip.transform.localPosition = new Vector3(-0.1092795f, 0f, 0f);
        }
    }

    /// <summary>
    /// Pauses blinking and pins the eye bone at the closed position used by the blink tween.
    /// </summary>
    public void CloseEye()
    {
        Transform eyeBip = GetBip("point eyes");
        if (eyeBip != null && eyetween != null)
        {
            eyetween.Pause<Sequence>();
            eyeBip.transform.localPosition = new Vector3(-0.0519f, 0.0151f, 0f);
        }
    }

    /// <summary>
    /// The first call builds an endless loop: wait 4 s, close over 0.2 s, open over 0.2 s, about
    /// 4.4 s per cycle. Later calls reset the eye to open and restart the existing sequence. It
    /// does nothing when the model has no "point eyes" bone.
    /// </summary>
    public void BeginEye()
    {
        if (eyetween == null)
        {
            Transform eye = GetBip("point eyes");
            if (eye != null)
            {
                eyetween = DOTween.Sequence();
                eyetween.Append(eye.DOLocalMove(new Vector3(-0.0519f, 0.0151f, 0f), 0.2f).SetDelay(4f));
                eyetween.Append(eye.DOLocalMove(new Vector3(-0.1092795f, 0f, 0f), 0.2f));
                eyetween.SetLoops(-1);
                eyetween.Play();
            }
        }
        else
        {
            Transform eye = GetBip("point eyes");
            if (eye != null)
            {
                eye.transform.localPosition = new Vector3(-0.1092795f, 0f, 0f);
            }
            eyetween.Restart(true);
        }
    }

    /// <summary>
    /// Picks the model source. A reincarnation model is taken first, and a non-empty GetNpcModPath
    /// overrides it. With no path a Wisdom npc gets the assembled body; any other case loads a
    /// prefab with ani_type 2 for Wisdom or Puppet and 1 otherwise, so a Wisdom npc with a
    /// reincarnation model loads as type 2. It returns false only when Race is null, which makes
    /// Update retry every frame.
    /// </summary>
    private bool UpdateModel()
    {
        ModLoadType = 0;
        string bodyMod = null;
        //直接取 转生表里面的参数 
        if (npc.Reaincarnate > 0)
        {
            ReincarnateData rd = NpcMgr.Instance.GetReincarnateDataByID(npc.Reaincarnate);
            if (rd != null && !string.IsNullOrEmpty(rd.Mod))
            {
                bodyMod = rd.Mod;
            }
        }
        if (npc.Race != null)
        {
            string npcModPath = npc.GetNpcModPath();
            if (!string.IsNullOrEmpty(npcModPath))
            {
                //换掉bodyMod
                bodyMod = npcModPath;
            }

            if (bodyMod == null)
            {
                if (npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                {
                    UpdateWisdomModeModel();
                }
                else
                {
                    UpdateAnimalModeModel(bodyMod, (npc.Race.RaceType == g_emNpcRaceType.Wisdom || npc.Race.RaceType == g_emNpcRaceType.Puppet) ? 2 : 1);
                }
            }
            else
            {
                UpdateAnimalModeModel(bodyMod, (npc.Race.RaceType == g_emNpcRaceType.Wisdom || npc.Race.RaceType == g_emNpcRaceType.Puppet) ? 2 : 1);
            }


            return true;
        }
        return false;
    }

    #region 手持武器

    /// <summary>
    /// Hand props are cleared first; with v true and two hands lost it returns there, leaving the
    /// back slots untouched. toolname picks a tool instead of the slot given by type, and
    /// unbindback false keeps the back items. In hand, Sword and Spear go to Prop1 and Bow to
    /// Prop2, with left-handed mirroring; Glove and Double bind one copy per intact forearm without
    /// mirroring. On the back, Spear and Bow use weapon3, Sword uses weapon1, and Glove and Double
    /// use both weapon1 and weapon2.
    /// </summary>
    public void HandWeapon(bool v = true, g_emEquipType type = g_emEquipType.Weapon, string toolname = null, bool unbindback = true)
    {
        //取消这2个手上的东西
        StaticUnBind("Bip001 Prop1");
        StaticUnBind("Bip001 Prop2");
        if (v && npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
        {
            //缺少两只手
            return;
        }
        ItemThing w = null;
        if (!string.IsNullOrEmpty(toolname))
        {
            w = npc.Equip.FindTool(toolname);
        }
        else
        {
            w = npc.Equip.GetEquip(type);
        }

        if (unbindback)
        {
            //去掉背后的东西  
            StaticUnBind("point weapon1");
            StaticUnBind("point weapon2");
            StaticUnBind("point weapon3");
        }

        if (w != null && w.def.Item.Equip.WeaponKind != g_emWeaponKind.None)
        {
            if (v)
            {
                switch (w.def.Item.Equip.WeaponKind)
                {
                    case g_emWeaponKind.Sword:
                    case g_emWeaponKind.Spear:
                        StaticBindAsync(w.GetEquptMod(), "Bip001 Prop1", true, w.GetEquptColor());
                        break;
                    case g_emWeaponKind.Bow:
                        StaticBindAsync(w.GetEquptMod(), "Bip001 Prop2", true, w.GetEquptColor());
                        break;
                    case g_emWeaponKind.Glove:
                    case g_emWeaponKind.Double:
                        if (!npc.PropertyMgr.BodyData.PartIsBroken("LeftRadiusAndUlna"))//小臂没有断
                            StaticBindAsync(w.GetEquptMod(), "Bip001 Prop2", false, w.GetEquptColor());
                        if (!npc.PropertyMgr.BodyData.PartIsBroken("RightRadiusAndUlna"))
                            StaticBindAsync(w.GetEquptMod(), "Bip001 Prop1", false, w.GetEquptColor());
                        break;
                }
            }
            else
            {
                switch (w.def.Item.Equip.WeaponKind)
                {
                    case g_emWeaponKind.Spear:
                        StaticBindAsync(w.GetEquptMod(), "point weapon3", true, w.GetEquptColor());
                        break;
                    case g_emWeaponKind.Sword:
                        StaticBindAsync(w.GetEquptMod(), "point weapon1", true, w.GetEquptColor());
                        break;
                    case g_emWeaponKind.Bow:
                        StaticBindAsync(w.GetEquptMod(), "point weapon3", true, w.GetEquptColor());
                        break;
                    case g_emWeaponKind.Glove:
                        StaticBindAsync(w.GetEquptMod(), "point weapon1", true, w.GetEquptColor());
                        StaticBindAsync(w.GetEquptMod(), "point weapon2", true, w.GetEquptColor());
                        break;
                    case g_emWeaponKind.Double:
                        StaticBindAsync(w.GetEquptMod(), "point weapon1", true, w.GetEquptColor());
                        StaticBindAsync(w.GetEquptMod(), "point weapon2", true, w.GetEquptColor());
                        break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Only removes the references from the persistent lists; the objects are not recycled, so the
    /// caller keeps ownership of them.
    /// </summary>
    public void RemoveBindObj(List<GameObject> toRemove)
    {
        if (toRemove == null || toRemove.Count == 0)
        {
            return;
        }

        foreach (var pair in StaticBipBind)
        {
            if (pair.Value != null)
            {
                pair.Value.RemoveAll((o) =>
                {
                    return toRemove.Contains(o);
                });
            }
        }
    }

    /// <summary>
    /// Toggles body renderers, shadow renderers and persistent attachments, but not the
    /// per-animation BipBind objects; it returns at once when the state is unchanged.
    /// </summary>
    public void SetVisable(bool b)
    {
        if (visable == b)
        {
            return;
        }
        ForeachSkinRenders((skinrender) =>
                {
                    skinrender.enabled = b;
                });

        ForeachShadowRenders((shadowrender) =>
                {
                    shadowrender.enabled = b;
                });


        foreach (var pair in StaticBipBind)
        {
            if (pair.Value != null)
            {
                pair.Value.ForEach((obj) =>
                {
                    if (obj != null)
                    {
                        obj.SetActive(b);
                    }
                });
            }
        }

        visable = b;
    }


    /// <summary>
    /// Post-load steps for type-2 prefabs, matching the assembled-body callback: leg-prop reset,
    /// rebind, bone cache, first weapon, blink restart, animation replay, visibility, hair,
    /// DynamicBone pruning and the god shader.
    /// </summary>
    private void AfterUpdateWisdomModeModel()
    {
        inited = true;

        StaticUnBind("Bip001 L Calf");
        StaticUnBind("Bip001 R Calf");
        RestBind();
        Rhand = GetBip("Bip001 R Hand");
        Spine = GetBip("Bip001 Spine");
        Head = GetBip("Bip001 Head");

        if (bfrist)
        {
            bfrist = false;
            OnUpdateNpcWeapon(npc, null);
        }

        if (eyetween != null)
        {
            eyetween.Kill();
        }
        eyetween = null;
        BeginEye();

        float nt = 0;
        if (!JustShow && !string.IsNullOrEmpty(LastAni))
        {
            if (LastAni.ToLower() == "die")
            {
                nt = 0.9f;
            }
            PlayAnimation(LastAni, nt);
        }

        SetVisable(visable);

        if (JustShow)
        {
            UpdateHair();
        }

        EnableDynamicBone();

        if (npc.IsGod)
        {
            Change2YiTui();
        }
    }

    /// <summary>
    /// Loads a prefab body for non-assembled models. It stores ani_type in ModLoadType so later
    /// binds know whether to flip props, swaps "Mod" and "Shadow" much like the assembled path, and
    /// picks the legacy Animation component when the prefab has one, otherwise the Animator.
    /// </summary>
    private void UpdateAnimalModeModel(string path = null, int ani_type = 0)
    {
        if (!npc.IsValid)
        {
            return;
        }

        ModLoadType = ani_type;

        if (path == null)
        {
            path = npc.Race.Mod;
        }

        ResourceLoader.Inst.NewGameObjectAsync(path, (obj) =>
        {
            if (RotHandle == null)
            {
                Destroy(obj);
                return;
            }
            mainani = obj.GetComponentInChildren<Animation>();
            if (mainani == null)
            {
                mainanir = obj.GetComponentInChildren<Animator>();
            }
            if (RotHandle.transform.childCount > 0)
            {
                var oldmodel = RotHandle.transform.Find("Mod");
                if (oldmodel != null)
                {
                    Destroy(oldmodel.gameObject);
                }
            }
            obj.name = "Mod";
            obj.transform.SetParent(RotHandle.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            // For type 1, a path with a dot after its first character (for example "a.b", where
            // IndexOf gives 1) turns the model 180 degrees about Y; for type 2 the same test lifts
            // the first child 0.5 units.
            if (ani_type == 1 && path.IndexOf('.') > 0)
            {
                obj.transform.localRotation = Quaternion.Euler(0, 180, 0);
            }

            if (ani_type == 2 && path.IndexOf('.') > 0)
            {
                obj.transform.GetChild(0).transform.localPosition = new Vector3(0f, 0.5f, 0f);
            }
            skinrenders = new List<SkinnedMeshRenderer>(obj.GetComponentsInChildren<SkinnedMeshRenderer>());
            ForeachSkinRenders((skinrender) =>
            {
                skinrender.receiveShadows = false;
                skinrender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            });

            if (layerid > 0)
            {
                SetLayer(layerid, true);
            }
            else
            {
                SetLayer(10, true);
            }
            if (ShadowHandle.transform.childCount > 0)
            {
                var oldobj = ShadowHandle.transform.Find("Shadow");
                if (oldobj != null)
                {
                    Destroy(oldobj.gameObject);
                }
            }
            // The shadow is built only when the model has skinned renderers; a prefab without any
            // gets no shadow clone.
            if (skinrenders.Count > 0)
            {
                GameObject shadowobj = GameObject.Instantiate(obj);
                shadowobj.name = "Shadow";
                shadowobj.transform.SetParent(ShadowHandle.transform);
                shadowobj.transform.localPosition = Vector3.zero;
                shadowobj.transform.localRotation = Quaternion.identity;
                shadowobj.transform.localScale = Vector3.one;
                if (ani_type == 1 && path.IndexOf('.') > 0)
                {
                    shadowobj.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }

                shadowani = shadowobj.GetComponentInChildren<Animation>();
                if (shadowani == null)
                {
                    shadowanir = shadowobj.GetComponentInChildren<Animator>();
                }

                shadowrenders = new List<SkinnedMeshRenderer>(shadowobj.GetComponentsInChildren<SkinnedMeshRenderer>());
                ForeachShadowRenders((shadowrender) =>
                {
                    shadowrender.receiveShadows = false;
                    shadowrender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
                    shadowrender.quality = SkinQuality.Bone1;
                    shadowrender.sharedMaterial = RenderPool.Instance.ShadowMat;
                    shadowrender.gameObject.layer = 8;//TransParent
                });
            }
            UpdateBip(obj);
            Mod = obj;

            inited = true;
            // Here a death replay jumps to normalized time 1, the clip's end, while the assembled
            // path uses 0.9.
            if (!string.IsNullOrEmpty(LastAni))
            {
                PlayAnimation(LastAni, LastAni.ToLower() == "die" ? 1 : 0);
            }

            SetVisable(visable);

            // Type-2 prefabs may lack weapon and hand props, so FixBips adds them before the
            // shared post-load steps run; those steps queue LastAni again.
            if (ani_type == 2)
            {
                FixBips();
                AfterUpdateWisdomModeModel();
            }


            NpcViewHelper = GetComponentInChildren<NpcViewHelperBase>();
            DoALLViewHelperMsg();
            if (OnRenderFinished != null)
            {
                OnRenderFinished();
            }
        }, string.Empty, null, ani_type);
    }

    /// <summary>
    /// Adds missing attachment points: weapon1 under Spine1, Prop1 under the right hand and Prop2
    /// under the left hand, each at zero local offset. If any point was added the bone map is
    /// rebuilt, since the new transforms were not indexed.
    /// </summary>
    private void FixBips()
    {
        bool fixone = false;
        var po = GetBip("point weapon1");
        if (po == null)
        {
            var sp = GetBip("Bip001 Spine1");
            if (sp != null)
            {
                var point = ResourceLoader.Inst.NewGameObject("NpcOut/weapon point");
                point.transform.SetParent(sp);
                point.transform.localPosition = Vector3.zero;
                point.transform.localEulerAngles = Vector3.zero;
                fixone = true;
            }
        }
        po = GetBip("Bip001 Prop1");
        if (po == null)
        {
            var hand = GetBip("Bip001 R Hand");
            if (hand != null)
            {
                var point = ResourceLoader.Inst.NewGameObject("NpcOut/Prop1");
                point.transform.SetParent(hand);
                point.transform.localPosition = Vector3.zero;
                point.transform.localEulerAngles = Vector3.zero;
                fixone = true;
            }
        }
        po = GetBip("Bip001 Prop2");
        if (po == null)
        {
            var hand = GetBip("Bip001 L Hand");
            if (hand != null)
            {
                var point = ResourceLoader.Inst.NewGameObject("NpcOut/Prop2");
                point.transform.SetParent(hand);
                point.transform.localPosition = Vector3.zero;
                point.transform.localEulerAngles = Vector3.zero;
                fixone = true;
            }
        }

        if (fixone)
        {
            UpdateBip(Mod);
        }
    }

    /// <summary>
    /// Binds an object synchronously and asserts the model is ready. With onlyone, objects already
    /// on that bone in the chosen dictionary are recycled first. A missing bone is logged and the
    /// object is parented to the view root. Its root goes to layer 10 or to layerid, and its first
    /// renderer gets a material instance tinted with color or white. It returns the new object.
    /// </summary>
    public GameObject BindMod(string path, string bipname, bool isstatic = false, bool checklefthand = true, Color? color = null, bool onlyone = true)
    {
        GException.G_Assert(inited);
        GameObject obj = ResourceLoader.Inst.NewGameObject(path);
        GException.G_Assert(obj != null, path);
        if (obj != null)
        {
            if (onlyone)
            {
                List<GameObject> objs = null;
                if (!isstatic)
                {
                    if (BipBind.TryGetValue(bipname, out objs))
                    {
                        objs.ForEach((old) =>
                        {
                            ResourceLoader.Inst.Recycle(old);
                        });
                        BipBind[bipname].Clear();
                    }
                }
                else
                {
                    if (StaticBipBind.TryGetValue(bipname, out objs))
                    {
                        objs.ForEach((old) =>
                        {
                            ResourceLoader.Inst.Recycle(old);
                        });
                        StaticBipBind[bipname].Clear();
                    }
                }
            }
            obj.layer = 10;
            Transform bip = GetBip(bipname, checklefthand);

            if (bip == null)
            {
                KLog.Err("cant find bip:{0}", bipname);
                bip = transform;
            }
            obj.transform.SetParent(bip);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;

            if (ModLoadType == 2)
            {
                obj.transform.localRotation = Quaternion.Euler(180, 0, 0);
            }

            var render = obj.GetComponentInChildren<Renderer>();
            if (render != null)
            {
                if (color != null)
                {
                    render.material.color = color.Value;
                }
                else
                {
                    render.material.color = Color.white;
                }
            }

            if (layerid > 0)
            {
                obj.layer = layerid;
            }

            if (!isstatic)
            {
                List<GameObject> objs = null;
                if (!BipBind.TryGetValue(bipname, out objs))
                {
                    objs = new List<GameObject>();
                    BipBind[bipname] = objs;
                }

                objs.Add(obj);
            }
            else
            {
                List<GameObject> objs = null;
                if (!StaticBipBind.TryGetValue(bipname, out objs))
                {
                    objs = new List<GameObject>();
                    StaticBipBind[bipname] = objs;
                }

                objs.Add(obj);
            }
        }

        return obj;
    }

    /// <summary>
    /// Async version of BindMod. The previous objects on the bone are recycled only when the new
    /// one arrives, so of two overlapping requests the last to finish remains. Layer is applied to
    /// every child renderer here rather than only the root.
    /// </summary>
    public void BindModAsync(string path, string bipname, bool isstatic = false, bool checklefthand = true, Color? color = null, bool onlyone = true)
    {
        GException.G_Assert(inited);
        ResourceLoader.Inst.NewGameObjectAsync(path, (obj) =>
        {
            GException.G_Assert(obj != null, path);
            if (obj != null)
            {
                if (onlyone)
                {
                    List<GameObject> objs = null;
                    if (!isstatic)
                    {
                        if (BipBind.TryGetValue(bipname, out objs))
                        {
                            objs.ForEach((old) =>
                            {
                                ResourceLoader.Inst.Recycle(old);
                            });
                            BipBind[bipname].Clear();
                        }
                    }
                    else
                    {
                        if (StaticBipBind.TryGetValue(bipname, out objs))
                        {
                            objs.ForEach((old) =>
                            {
                                ResourceLoader.Inst.Recycle(old);
                            });
                            StaticBipBind[bipname].Clear();
                        }
                    }
                }
                int objlayer = 10;
                if (layerid > 0)
                {
                    objlayer = layerid;
                }

                foreach (var rend in obj.GetComponentsInChildren<Renderer>())
                {
                    rend.gameObject.layer = objlayer;
                }
                Transform bip = GetBip(bipname, checklefthand);
                if (GException.G_LogProcessError(bip != null, bipname))
                {

                }
                obj.transform.SetParent(bip);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;

                if (ModLoadType == 2)
                {
                    obj.transform.localRotation = Quaternion.Euler(180, 0, 0);
                }


                var render = obj.GetComponentInChildren<Renderer>();
                if (render != null)
                {
                    if (color != null)
                    {
                        render.material.color = color.Value;
                    }
                    else
                    {
                        render.material.color = Color.white;
                    }
                }


                if (!isstatic)
                {
                    List<GameObject> objs = null;
                    if (!BipBind.TryGetValue(bipname, out objs))
                    {
                        objs = new List<GameObject>();
                        BipBind[bipname] = objs;
                    }

                    objs.Add(obj);
                }
                else
                {
                    List<GameObject> objs = null;
                    if (!StaticBipBind.TryGetValue(bipname, out objs))
                    {
                        objs = new List<GameObject>();
                        StaticBipBind[bipname] = objs;
                    }

                    objs.Add(obj);
                }
            }
        }, string.Empty, null, 0);
    }

    /// <summary>
    /// Advances the enumerator n + 1 times for a random n in [0, Count), so with three bones n = 2
    /// returns the third entry; the "RotHandle" entry can be chosen as well.
    /// </summary>
    public Transform GetRandomBip()
    {
        var e = Bipmap.GetEnumerator();
        int n = UnityEngine.Random.Range(0, Bipmap.Count);
        for (int i = 0; i <= n; i++)
        {
            e.MoveNext();
        }
        return e.Current.Value;
    }

    /// <summary>
    /// Left-handed npcs swap hand and prop bone names unless checklefthand is false, so a
    /// right-hand request lands on the left hand. "Root" returns RotHandle directly, and an unknown
    /// name gives null.
    /// </summary>
    public Transform GetBip(string name, bool checklefthand = true)
    {
        if (checklefthand && npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_LEFTHANDED))
        {
            if (name == "Bip001 R Hand")
            {
                name = "Bip001 L Hand";
            }
            else if (name == "Bip001 L Hand")
            {
                name = "Bip001 R Hand";
            }
            else if (name == "Bip001 Prop2")
            {
                name = "Bip001 Prop1";
            }
            else if (name == "Bip001 Prop1")
            {
                name = "Bip001 Prop2";
            }
        }

        if (name == "Root")
        {
            return RotHandle;
        }
        Transform tran = null;
        Bipmap.TryGetValue(name, out tran);
        return tran;
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so transform names matching the prefixes must be
    /// unique within a model.
    /// </summary>
    private void UpdateBip(GameObject obj)
    {
        Bipmap = new Dictionary<string, Transform>();
        foreach (var tran in obj.transform.GetComponentsInChildren<Transform>())
        {
            string val = tran.name.ToLower();
            if (val.StartsWith("bip") || val.StartsWith("point") || val.StartsWith("bone") || val == "dummy001")
            {
                Bipmap.Add(tran.name, tran);
            }
        }

        Bipmap.Add("RotHandle", RotHandle);
    }

    /// <summary>
    /// Copies the vision radius property onto the fog unit.
    /// </summary>
    public void UpdateData()
    {
        fogunit.radius = npc.PropertyMgr.GetProperty("VisionRadius");
    }

    /// <summary>
    /// Event payload is a bool ignore-fight flag followed by an optional hit position. Bosses,
    /// parts and elites only get the standard spark. For others a normal hit goes through ShieldHit
    /// and an ignore-fight hit spawns the alternate spark, each at the given point or at the npc's
    /// view position.
    /// </summary>
    private void OnFightBodyBeHit(Thing t, object[] objs)
    {
        if (t != npc)
        {
            return;
        }
        bool ignorefight = (bool)objs[0];
        Vector3? p = (Vector3?)objs[1];
        if (npc.IsBoss || npc.IsPart || npc.IsEliteEnemy)
        {
            GameObject sen = EffectPool.Instance.GetEffect(10000, p.HasValue ? p : npc.ViewPos, 2, false);
            return;
        }

        if (!ignorefight)
        {
            ShieldHit(p);
        }
        else
        {
            GameObject sen = EffectPool.Instance.GetEffect(10001, p.HasValue ? p : npc.ViewPos, 2, false);
        }
    }


    /// <summary>
    /// Refreshes the aura only after the first load, because the effects bind to bones.
    /// </summary>
    private void OnNpcPracticeChange(Thing t, object[] objs)
    {
        if (t != npc)
        {
            return;
        }

        if (!inited)
        {
            return;
        }

        UpdateGongEffect();
    }

    /// <summary>
    /// Writes shader, flow texture and colours on the shared material, so every renderer using that
    /// material changes too; the flow colour comes from the element of the npc's current skill.
    /// </summary>
    public void Change2YiTui()
    {
        ForeachSkinRenders((skinrender) =>
        {
            skinrender.sharedMaterial.shader = Shader.Find("DORROTIX/NpcYT");
            skinrender.sharedMaterial.SetTexture("_Flow", Resources.Load<Texture>("Effect/ytflow"));
            skinrender.sharedMaterial.SetColor("_Color", Color.white);
            skinrender.sharedMaterial.SetColor("_FlowColor", GameDefine.GetElementColor(npc.PropertyMgr.Practice.Gong.ElementKind));
        });
    }

    /// <summary>
    /// Unregisters exactly the handlers added in OnInit; the EventMgr check covers shutdown, when
    /// the manager may already be gone.
    /// </summary>
    protected override void OnPickUp()
    {
        TrunOffLight();

        if (EventMgr.Instance != null)
        {
            EventMgr.Instance.RemoveEvent(g_emEvent.NpcPropertyChange, OnNpcPropertyModifier);
            EventMgr.Instance.RemoveEvent(g_emEvent.UpdateNpcView, OnUpdateNpcView);
            EventMgr.Instance.RemoveEvent(g_emEvent.UpdateNpcWeapon, OnUpdateNpcWeapon);
            EventMgr.Instance.RemoveEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
            EventMgr.Instance.RemoveEvent(g_emEvent.NpcPracticeChange, OnNpcPracticeChange);
        }
    }

    private void OnDestroy()
    {
        if (AtkUI != null)
        {
            AtkUI.Dispose();
        }
    }

    /// <summary>
    /// Reacts only to a change whose first argument is "VisionRadius".
    /// </summary>
    private void OnNpcPropertyModifier(Thing t, object[] objs)
    {
        if (t != npc)
        {
            return;
        }

        if (objs.Length > 0)
        {
            string name = (string)objs[0];
            if (name == "VisionRadius")
            {
                fogunit.radius = npc.PropertyMgr.GetProperty("VisionRadius");
            }
        }
    }

    /// <summary>
    /// Boss-race npcs are never relayered. Only skinned renderers change; attachments keep their
    /// layer, but later binds read layerid. forceSet reapplies the same layer to freshly loaded
    /// renderers.
    /// </summary>
    public void SetLayer(int layer, bool forceSet = false)
    {
        if (npc != null && npc.Race != null && npc.Race.RaceType == g_emNpcRaceType.Boss)
        {
            return;
        }
        if (layer == layerid && !forceSet)
        {
            return;
        }
        ForeachSkinRenders((skin) =>
        {
            skin.gameObject.layer = layer;
        });
        layerid = layer;
    }

    //手持物品

    public void ChangeItemInHand(ThingDef def)
    {
        if (def == null)
        {
            npc.SetSpecialFlag(g_emNpcSpecailFlag.CarryKind, 0);
        }
        else
        {

            npc.SetSpecialFlag(g_emNpcSpecailFlag.CarryKind, 1);
        }
    }

    /// <summary>
    /// Depth is derived from height on the map: with y 20, map size 100 and z 0 the view sits at z
    /// -80.1, so npcs lower on screen get smaller z. The shadow stays at z 0; body parts are
    /// positioned elsewhere and skipped here.
    /// </summary>
    public void SetPostion(Vector3 pos)
    {
        if (npc.IsPart)
        {
            return;
        }

        pos.z = pos.y - npc.map.Size - 0.1f + pos.z;
        if (transform != null)
        {
            transform.position = pos;
        }

        pos.z = 0;
        if (ShadowHandle != null && ShadowHandle.transform != null)
        {
            ShadowHandle.transform.position = pos;
        }
    }

    /// <summary>
    /// Falls back to the spine position with z dropped when the right hand is unknown.
    /// </summary>
    public Vector3 HandPos
    {
        get
        {
            if (Rhand != null)
            {
                return Rhand.position;
            }

            return (Vector2)SpinePos;
        }
    }

    /// <summary>
    /// Only x and y are returned; z is always 0.
    /// </summary>
    public Vector3 Pos
    {
        get
        {
            Vector3 pos = RotHandle != null ? (Vector2)RotHandle.position : (Vector2)npc.Pos;
            return pos;
        }
    }

    public void SetCMDIcon(string name)
    {
        SetIcon(name);
    }

    public void RemoveCMDIcon()
    {
        RemoveIcon();
    }

    /// <summary>
    /// Elites always fly; other npcs fly only when they are Wisdom race and not bosses.
    /// </summary>
    private bool SkipFly
    {
        get
        {
            if (npc.IsEliteEnemy)
            {
                return false;
            }
            return npc.Race.RaceType != g_emNpcRaceType.Wisdom || npc.IsBoss;
        }
    }

    IEnumerator WaitToFly(float fWait)
    {
        yield return new WaitForSeconds(fWait);
        _EnterFly();
        waitForFly = null;
    }


    /// <summary>
    /// Delays take-off by 0.2 s and keeps the coroutine so LeaveFly can cancel a take-off that has
    /// not started.
    /// </summary>
    public void EnterFly()
    {
        waitForFly = StartCoroutine(WaitToFly(0.2f));
    }

    /// <summary>
    /// Chooses a mount: a random normal one; with a real weapon there is a 95% chance of a
    /// weapon-kind mount; elites always get the black cloud. The weapon model is placed on the
    /// mount's first child and given the fly material with its own texture. The first flight snaps
    /// into pose and later ones jump and scale over 0.5 s.
    /// </summary>
    public void _EnterFly()
    {
        //飞行器武器
        if (SkipFly)
        {
            return;
        }
        // Before the model exists this only records the wish; the load callback takes off later.
        if (!inited)
        {
            flying = true;
            return;
        }

        ItemThing w = npc.Equip.GetEquipReal(g_emEquipType.Weapon);
        string flyeffect = "Mod/FlyPoint/fly_Normal" + World.RandomRange(1, 12);
        bool need = false;
        if (w != null && World.RandomRate(0.95f))
        {
            need = true;
            switch (w.def.Item.Equip.WeaponKind)
            {
                case g_emWeaponKind.Bow:
                    flyeffect = "Mod/FlyPoint/fly_Bow";
                    break;
                case g_emWeaponKind.Double:
                    flyeffect = "Mod/FlyPoint/fly_Double";
                    break;
                case g_emWeaponKind.Glove:
                    flyeffect = "Mod/FlyPoint/fly_Glove";
                    break;
                case g_emWeaponKind.Spear:
                    flyeffect = "Mod/FlyPoint/fly_Spear";
                    break;
                case g_emWeaponKind.Sword:
                    flyeffect = "Mod/FlyPoint/fly_Sword";
                    break;
                default:
                    need = false;
                    break;
            }
        }

        if (npc.IsEliteEnemy)
        {
            need = true;
            flyeffect = "Mod/FlyPoint/fly_BlackCloud";
        }

        string bip = "Bip001 Spine";
        if (npc.Race.RaceType != g_emNpcRaceType.Wisdom)
        {
            bip = "BipYun";
        }

        // onlyone is true, so a mount still bound from a previous flight is recycled; non-Wisdom
        // npcs carry it on the BipYun bone.
        flyobj = StaticBind(flyeffect, bip, true, null, true);

        if (ModLoadType == 2)
        {
            //飞行器武器扳过来
            flyobj.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }

        string eqmod = null;
        if (npc.IsEliteEnemy)
        {
            //固定武器
            eqmod = "Mod/Prop/Weapon/weapon_dao2";
        }
        else
        {
            eqmod = w != null ? w.GetEquptMod() : null;
        }


        if (need && !string.IsNullOrEmpty(eqmod))
        {
            GameObject back = ResourceLoader.Inst.NewGameObject(eqmod, "WH");
            back.transform.SetParent(flyobj.transform.GetChild(0));
            back.transform.localRotation = Quaternion.identity;
            back.transform.localPosition = Vector3.zero;
            var render = back.GetComponentInChildren<Renderer>();
            if (render != null)
            {
                render.gameObject.layer = 10;
                Texture safe = render.sharedMaterial.mainTexture;
                render.material = RenderPool.Instance.FlyObjMat;
                render.material.mainTexture = safe;
            }

        }

        if (flyfrist)
        {
            flyfrist = false;
            RotHandle.transform.localScale = Vector3.one * 1.3f * npc.AgeScale; //飞起来npc人放大1.3
            RotHandle.transform.localPosition = new Vector3(0, 5, 0);       //飞起来npc人抬起5
            ShadowHandle.transform.localScale = Vector3.one * 0.7f; //阴影缩小



        }
        else
        {
            //飞
            RotHandle.transform.DOScale(1.3f * npc.AgeScale, 0.5f);
            RotHandle.transform.DOLocalJump(new Vector3(0, 5, 0), 2, 1, 0.5f);
            ShadowHandle.transform.DOScale(0.7f, 0.5f);
        }
        // No fog occlusion while airborne; landing restores the mask to layer 28.
        fogunit.lineOfSightMask = 0;
    }

    /// <summary>
    /// Tweens RotHandle to v times the age scale over d seconds.
    /// </summary>
    public void RotHandleScale(float v, float d)
    {
        RotHandle.transform.DOScale(v * npc.AgeScale, d);
    }

    /// <summary>
    /// Lands at once and cancels a take-off still waiting in the 0.2 s delay.
    /// </summary>
    public void LeaveFly()
    {
        _LeaveFly();
        if (waitForFly != null)
        {
            StopCoroutine(waitForFly);
            waitForFly = null;
        }
    }

    public void _LeaveFly()
    {
        if (SkipFly)
        {
            return;
        }
        // Before the model exists this only clears the pending take-off.
        if (!inited)
        {
            flying = false;
            return;
        }
        //落下
        RotHandle.transform.DOScale(1f * npc.AgeScale, 0.5f);
        RotHandle.transform.DOLocalMove(Vector3.zero, 0.5f);
        ShadowHandle.transform.DOScale(1, 0.5f);
        fogunit.lineOfSightMask = 1 << 28;

        // The mount plays its "Leave" state and is destroyed 0.5 s later, matching the landing
        // tweens.
        if (flyobj != null)
        {
            Animator janir = flyobj.GetComponentInChildren<Animator>();
            if (janir != null)
            {
                janir.Play("Leave");
            }
            Destroy(flyobj, 500f / 1000);
            flyobj = null;
        }
    }

    /// <summary>
    /// Yaw is the angle from world up to the target in the XY plane, negated when the cross
    /// product's z is positive: a target to the right gives 90 and one to the left gives -90. The
    /// result is stored in targetdir and npc.Ang, and Update turns toward it unless im applies it
    /// immediately.
    /// </summary>
    public void Face2Pos(Vector3 pos, bool im = false)
    {
        if (fristface)
        {
            fristface = false;
            im = true;
        }
        pos.z = npc.Pos.z;
        Vector3 tarpoint = pos - npc.Pos;
        tarpoint.z = 0;
        float ang = Vector3.Angle(Vector3.up, tarpoint);
        if (Vector3.Cross(Vector3.up, tarpoint).z > 0)
        {
            ang = -ang;
        }

        targetdir = ang;
        npc.Ang = targetdir;
        if (im)
        {
            RotHandle.localEulerAngles = new Vector3(0, targetdir, 0);
            ShadowHandle.transform.localEulerAngles = RotHandle.localEulerAngles;
        }
    }

    /// <summary>
    /// Same bookkeeping for a known angle; unlike the position overload it applies the rotation
    /// immediately by default.
    /// </summary>
    public void Face2Pos(float ang, bool im = true)
    {
        targetdir = ang;
        npc.Ang = targetdir;
        if (im)
        {
            RotHandle.localEulerAngles = new Vector3(0, ang, 0);
            ShadowHandle.transform.localEulerAngles = RotHandle.localEulerAngles;
        }
    }

    #region 动画

    /// <summary>
    /// Only queues the request; Update plays it while the view is visible, and when several calls
    /// arrive first only the last one counts.
    /// </summary>
    public void PlayAnimation(string name, float nt = 0)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        nextAni = name;
        nextNt = nt;
    }

    /// <summary>
    /// Turns a logical name into a concrete state. On the legacy path elite flyers use Idle for
    /// Run, Down plays Die, and a missing clip falls back to Idle, each with a 0.3 s crossfade. On
    /// the Animator path it sets the Mirror, Lame and IsF parameters, then maps the name by flight,
    /// combat weapon, carried load, lost hands or building, and hands the result to _PlayAnimation.
    /// </summary>
    public void DoPlayAnimation(string name, float nt = 0)
    {

        if (npc == null)
        {
            return;
        }

        nextAni = null;
        LastAni = name;
        if (mainani != null)
        {
            RealAni = name;
            if (npc.IsEliteEnemy && name == "Run" && npc.IsFlying)
            {
                name = "Idle";
            }
            if (name == "Down") { name = "Die"; }
            if (mainani.GetClip(name) != null)
            {
                mainani.CrossFade(name, 0.3f);
                if (shadowani != null)
                {
                    shadowani.CrossFade(name, 0.3f);
                }
            }
            else
            {
                mainani.CrossFade("Idle", 0.3f);
                if (shadowani != null)
                {
                    shadowani.CrossFade("Idle", 0.3f);
                }
            }
            return;
        }

        if (mainanir == null || string.IsNullOrEmpty(name))
        {
            return;
        }

        SetAniBool("Mirror", npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_LEFTHANDED));
        SetAniFloat("Lame", npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_LAME) ? 1f : 0);
       
        //设置瘸腿参数
        var isf = npc.GetLogicSex() == g_emNpcSex.Female ? 1 : 0;

        // IsF is 1 for npcs whose logical sex is female.
        SetAniFloat("IsF", isf);
        RealAni = name;
        bool canshan = false;
        if (name == "Run")
        {
            if (npc.IsFlying)
            {
                name = "FlyIdle";
            }
            else if (npc.FightBody != null && npc.FightBody.IsFighting && npc.Equip != null)
            {
                var w = npc.Equip.GetWeapon();
                if (w != null)
                {
                    switch (w.def.Item.Equip.WeaponKind)
                    {
                        case g_emWeaponKind.Sword:
                            name = "LJrun";
                            break;
                        case g_emWeaponKind.Spear:
                            name = "SSrun";
                            break;
                        case g_emWeaponKind.Bow:
                            name = "GGrun";
                            break;
                        case g_emWeaponKind.Double:
                            name = "SDrun";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    name = "SDrun";
                }

                if (npc.BodyPuppet || npc.IsZombie)
                {
                    name = "jswalk";
                }
            }
            else
            {
                // A carried item uses banxiangzi1 for 5 or more materials, 30 or more of anything,
                // or a CarryHold tag, and only when no hand is lost; 4 materials without the tag
                // fall through to banxiangzi2.
                switch ((g_emNpcCarryKind)npc.CheckSpecialFlag(g_emNpcSpecailFlag.CarryKind))
                {
                    case g_emNpcCarryKind.Thing:
                        if (npc.ItemInHand != null)
                        {
                            if ((npc.ItemInHand.def.Item.Kind == g_emItemKind.Material && npc.ItemInHand.Count >= 5) || npc.ItemInHand.Count >= 30 || npc.ItemInHand.TagData.CheckTag("CarryHold") > 0)
                            {
                                if (!npc.HasSpecialFlag(g_emNpcSpecailFlag.LostHand))
                                {
                                    name = "banxiangzi1";
                                    break;
                                }
                            }
                        }
                        name = "banxiangzi2";
                        break;
                    case g_emNpcCarryKind.Npc:
                        name = "bannpc";
                        break;
                    case g_emNpcCarryKind.Water:
                        name = "TSwalk";
                        break;
                    case g_emNpcCarryKind.Explore:
                        name = "carefulWalk";
                        break;
                    case g_emNpcCarryKind.BodyPuppet:
                        name = "jswalk";
                        break;
                    default:
                        break;
                }
            }

            // Every Run variant counts as running, which lets the umbrella appear.
            canshan = true;
        }
        else if (name == "Idle")
        {
            if (npc != null && npc.IsFlying)
            {
                name = "FlyIdle";
            }
            else if (npc != null && npc.FightBody != null && npc.FightBody.IsFighting)
            {
                var e = npc.Equip.GetWeapon();
                if (e != null)
                {
                    switch (e.def.Item.Equip.WeaponKind)
                    {
                        case g_emWeaponKind.Sword:
                            name = "LJIdle";
                            break;
                        case g_emWeaponKind.Spear:
                            name = "SSidle";
                            break;
                        case g_emWeaponKind.Bow:
                            name = "GGidle";
                            break;
                        case g_emWeaponKind.Double:
                            name = "SDidle";
                            break;
                        default:
                            name = "kszdidle";
                            break;
                    }
                }
                else
                {
                    name = "kszdidle";
                }
            }
            else
            {
                // Outside flight and combat, idle resolves to ksxxIdle.
                switch (g_emNpcAniIdleKind.None)
                {
                    case g_emNpcAniIdleKind.Fight:
                        name = "kszdidle";
                        break;
                    case g_emNpcAniIdleKind.RH_Fight:
                        name = "LJIdle";
                        break;
                    case g_emNpcAniIdleKind.DB_Fight:
                        name = "SSidle";
                        break;
                    case g_emNpcAniIdleKind.BOW_FIGHT:
                        name = "GGidle";
                        break;
                    default:
                        name = "ksxxIdle";
                        break;
                }
            }
        }
        else if (name == "Eat")
        {
            // LostHand 1 selects the one-hand variant and 2 the no-hand one; a standing npc with
            // no hands also uses the seated no-hand clip.
            int hand = npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand);
            if (npc.InBuilding != null)
            {
                //坐下来吃
                switch (hand)
                {
                    case 1:
                        name = "sitReat";
                        break;
                    case 2:
                        //双手缺失坐下吃
                        name = "sitNohandeat";
                        break;
                    default:
                        name = "siteat";
                        break;
                }
            }
            else
            {
                switch (hand)
                {
                    case 1:
                        name = "standReat";
                        break;
                    case 2:
                        name = "sitNohandeat";
                        break;
                    default:
                        name = "standeat";
                        break;
                }
            }
        }
        else if (name == "Drink")
        {
            int hand = npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand);
            if (hand >= 2)
            {
                name = "sitNohandeat";
            }
            else if (npc.InBuilding != null)
            {
                name = "sitDrink";
            }
            else
            {
                name = "standDrink";
            }
        }
        else if (name == "EatSmall")
        {
            int hand = npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand);

            if (hand >= 2)
            {
                name = "sitNohandeat";
            }
            else if (npc.InBuilding != null)
            {
                name = "eatsmallsit";
            }
            else
            {
                name = "eatsmallstand";
            }
        }
        else if (name == "Die")
        {
            name = "die";
        }
        else if (name == "Down")
        {
            name = "sleep002";
        }
        else if (name == "Bat")
        {
            var w = npc.Equip.GetWeapon();
            if (w != null)
            {
                switch (w.def.Item.Equip.WeaponKind)
                {
                    case g_emWeaponKind.Sword:
                        name = "LJbeiji";
                        break;
                    case g_emWeaponKind.Spear:
                        name = "SSbeiji";
                        break;
                    case g_emWeaponKind.Bow:
                        name = "GGbeiji1";
                        break;
                    case g_emWeaponKind.Double:
                        name = "SDbeiji1";
                        break;
                    default:
                        name = "kszdbeiji";
                        break;
                }
            }
            else
            {
                name = "kszdbeiji";
            }
        }


        // name is now the key into the animation table; canshan marks run states for layer and
        // umbrella handling.
        _PlayAnimation(name, canshan, nt);

    }
    #endregion

    /// <summary>
    /// Re-parents persistent then per-animation attachments onto the current bones at zero offset,
    /// flipping them for type-2 models; a bone the new model lacks gives a null parent.
    /// </summary>
    private void RestBind()
    {
        foreach (var pair in StaticBipBind)
        {
            var bip = GetBip(pair.Key);
            if (pair.Value != null)
            {
                pair.Value.ForEach((obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    obj.transform.SetParent(bip);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.identity;
                    if (ModLoadType == 2)
                    {
                        obj.transform.localRotation = Quaternion.Euler(180, 0, 0);
                    }
                });
            }
        }

        foreach (var pair in BipBind)
        {
            var bip = GetBip(pair.Key);
            if (pair.Value != null)
            {
                pair.Value.ForEach((obj) =>
                {
                    obj.transform.SetParent(bip);

                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.identity;
                    if (ModLoadType == 2)
                    {
                        obj.transform.localRotation = Quaternion.Euler(180, 0, 0);
                    }
                });
            }
        }
    }

    private void _PlayAnimation(string name, bool isrun, float nt = 0)
    {
        if (npc == null)
        {
            return;
        }

        AniData data = NpcMgr.Instance.AniData.GetAnimationData(name);
        bool cansan = false;
        if (data != null)
        {
            if (!string.IsNullOrEmpty(data.sound))
            {
                PlayAudio(data.sound, data.loop);
            }
            else
            {
                PlayAudio(null, false);
            }
            name = data.ani;
            bool checkf = false;
            if (npc.Sex == g_emNpcSex.Female)
            {
                checkf = !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_F);
            }
            else
            {
                checkf = npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_M);
            }
            //如果需要F动作
            if (data.hasf && checkf)
            {
                //有后缀F的动作
                name += "@F";
            }

            if (npc.BodyPuppet)
            {
                OpenEye();
            }
            else if (data.eye)
            {
                CloseEye();
            }
            else
            {
                BeginEye();
            }
            cansan = data.san;
        }
        if (name == "Run" || name == "Idle")
        {
            cansan = true;
        }
        // Old per-animation props are recycled and the table's props are bound before the new
        // state starts.
        BindAniMod(data);
        mainanir.speed = 1f;
        shadowanir.speed = 1f;
        // A positive nt jumps straight to that normalized time; otherwise the state blends in over
        // 0.1 s.
        if (nt > 0)
        {
            mainanir.Play(name, 0, nt);
            shadowanir.Play(name, 0, nt);
        }
        else
        {
            mainanir.CrossFade(name, 0.1f);
            shadowanir.CrossFade(name, 0.1f);
        }
        // FlyEnter states also play on layer 1; Wisdom npcs otherwise play Run or Idle on layer 1,
        // which gets weight 1 only while running or flying.
        if (name.StartsWith("FlyEnter"))
        {
            if (nt > 0)
            {
                mainanir.Play(name, 0, nt);
                shadowanir.Play(name, 0, nt);
            }
            else
            {
                mainanir.CrossFade(name, 0.1f, 1);
                shadowanir.CrossFade(name, 0.1f, 1);
            }
        }
        else if (npc.Race.RaceType == g_emNpcRaceType.Wisdom)
        {
            if (isrun && !npc.IsFlying)
            {
                mainanir.Play("Run", 1, nt);
                shadowanir.Play("Run", 1, nt);
            }
            else
            {
                mainanir.Play("Idle", 1, nt);
                shadowanir.Play("Idle", 1, nt);
            }
        }

        if (npc.Race.RaceType == g_emNpcRaceType.Wisdom)
        {
            if (isrun || npc.IsFlying)
            {
                mainanir.SetLayerWeight(1, 1);
                shadowanir.SetLayerWeight(1, 1);
            }
            else
            {
                mainanir.SetLayerWeight(1, 0);
                shadowanir.SetLayerWeight(1, 0);
            }
        }
        // The umbrella needs a run state or a table flag, a Wisdom npc outdoors, the umbrella flag
        // and no lost hand. It opens when weather weight exceeds 0.2, or in light above 120 for
        // females or males with the female-motion flag. Layer 2 weight is 1 while it is held.
        if (cansan && npc.Race.RaceType == g_emNpcRaceType.Wisdom && npc.AtRoom == null && npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_HAVEUMBRELLA) && npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) == 0)
        {
            var weather = npc.world.Weather;
            //下雨 或者 (女性 或者 男性和女性动作)且天亮
            if ((weather.CurWeather != g_emWeatherKind.None && weather.CurWeatherWeight > 0.2f) || ((npc.Sex == g_emNpcSex.Female || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_M)) && npc.world.Weather.GetLight() > 120))
            {
                if (sanobj == null)
                {
                    var w = npc.Equip.FindTool("Item_Umbrella");
                    sanobj = StaticBind("Mod/Prop/Other/mod_san", "Bip001 Prop2", true, w.GetEquptColor());
                    mainanir.SetLayerWeight(2, 1);
                    shadowanir.SetLayerWeight(2, 1);
                }

            }
            else
            {
                if (sanobj != null)
                {
                    StaticUnBind("Bip001 Prop2");
                    sanobj = null;
                    mainanir.SetLayerWeight(2, 0);
                    shadowanir.SetLayerWeight(2, 0);
                }
            }
        }
        else
        {
            if (sanobj != null)
            {
                StaticUnBind("Bip001 Prop2");
                sanobj = null;
                mainanir.SetLayerWeight(2, 0);
                shadowanir.SetLayerWeight(2, 0);
            }
        }
    }

    /// <summary>
    /// Picking up parents the carried npc's view to this npc's right hand (mirrored for
    /// left-handers) with a fixed pose and sleep clip; putting down unparents it and snaps it to
    /// its grid cell.
    /// </summary>
    public void OnPickUpNpc(Npc him, bool putdown = false)
    {
        if (him == null || him.view == null || him.view.transform == null)
        {
            return;
        }
        Vector3 handpos = new Vector3(-0.187f, 0.357f, 0.078f);
        if (!putdown)
        {
            //抱起来
            him.view.transform.SetParent(GetBip("Bip001 R Hand"));
            him.view.transform.localPosition = handpos;
            him.view.transform.localEulerAngles = new Vector3(-51.128f, -43.567f, -23.494f);
            him.PlayAnimation("sleep002", true);
        }
        else
        {
            him.view.transform.SetParent(null);
            him.view.transform.localEulerAngles = Vector3.zero;
            him.SetPostion(GridMgr.Inst.Pos2Grid(him.view.transform.position));

        }
    }

    /// <summary>
    /// Asserts that bones are indexed, since every table prop binds to a named bone.
    /// </summary>
    private void BindAniMod(AniData data)
    {
        GException.G_Assert(Bipmap.Count > 0);
        ClearAniBinds();
        if (data != null && data.bind.Count > 0)
        {
            foreach (var bind in data.bind)
            {
                BindModAsync(bind.path, bind.bone, false, true, null, true);
            }
        }
    }

    /// <summary>
    /// Recycles all per-animation props and empties the dictionary, keys included.
    /// </summary>
    private void ClearAniBinds()
    {
        foreach (var pair in BipBind)
        {
            if (pair.Value != null)
            {
                pair.Value.ForEach((obj) =>
                {
                    ResourceLoader.Inst.Recycle(obj);
                });
            }
        }

        BipBind.Clear();
    }

    /// <summary>
    /// Before the model exists the bind waits in a coroutine until inited, so weapon or leg
    /// requests made during loading are not lost.
    /// </summary>
    public void StaticBindAsync(string path, string bip, bool checklefthand = true, Color? color = null)
    {
        if (!inited)
        {
            StartCoroutine(_StaticBindAsync(path, bip, checklefthand, color));
        }
        else
        {
            BindModAsync(path, bip, true, checklefthand, color, true);
        }
    }
    private IEnumerator _StaticBindAsync(string path, string bip, bool checklefthand = true, Color? color = null)
    {
        yield return new WaitUntil(() =>
        {
            return inited;
        });
        BindModAsync(path, bip, true, checklefthand, color, true);
    }


    /// <summary>
    /// Synchronous persistent bind; it needs the model loaded and returns the created object.
    /// </summary>
    public GameObject StaticBind(string path, string bip, bool checklefthand = true, Color? color = null, bool onlyone = true)
    {
        GException.G_Assert(inited);
        return BindMod(path, bip, true, checklefthand, color, onlyone);
    }

    /// <summary>
    /// Recycles the objects on that bone and empties the list, keeping the key so RestBind still
    /// visits it.
    /// </summary>
    public void StaticUnBind(string bip)
    {
        List<GameObject> objs = null;
        if (StaticBipBind.TryGetValue(bip, out objs))
        {
            if (objs != null)
            {
                objs.ForEach((obj) =>
                {
                    ResourceLoader.Inst.Recycle(obj);
                });
            }
            StaticBipBind[bip].Clear();
        }
    }

    /// <summary>
    /// The Animator path stores one speed and returns; the legacy path stores each clip's speed by
    /// name and zeroes main and shadow clips.
    /// </summary>
    public void PauseAni()
    {
        if (Audio != null)
        {
            Audio.Pause();
        }
        if (mainanir != null)
        {
            oldspeed = mainanir.speed;
            mainanir.speed = 0;
            shadowanir.speed = 0;
            return;
        }
        else if (mainani != null)
        {
            foreach (AnimationState st in mainani)
            {
                anispeed[st.name] = st.speed;
                st.speed = 0;
            }
            if (shadowani != null)
            {
                foreach (AnimationState st in shadowani)
                {
                    st.speed = 0;
                }
            }
        }
        pause = true;
    }

    /// <summary>
    /// oldspeed 0 means nothing to restore. On the legacy path shadow clips are looked up by name
    /// in anispeed, so they must share names with the main clips.
    /// </summary>
    public void ContinueAni()
    {
        if (Audio != null)
        {
            Audio.UnPause();
        }
        if (mainanir != null && oldspeed != 0)
        {
            mainanir.speed = oldspeed;
            shadowanir.speed = oldspeed;
            return;
        }
        else if (mainani != null && anispeed.Count > 0)
        {
            foreach (AnimationState st in mainani)
            {
                st.speed = anispeed[st.name];
            }

            if (shadowani != null)
            {
                foreach (AnimationState st in shadowani)
                {
                    st.speed = anispeed[st.name];
                }
            }
        }
        pause = false;
    }

    /// <summary>
    /// The first tick enables fog for player npcs; audio pitch follows time scale so sounds match
    /// game speed; a dead boss hides its shadow.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (fogwait > 0)
        {
            if (npc.IsPlayerThing)
            {
                fogunit.enabled = true;
            }
            fogwait = 0;
        }

        if (Audio != null)
        {
            Audio.pitch = Time.timeScale;
        }

        if (npc.IsDeath && npc.IsBoss)
        {
            ShadowHandle.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Per-frame order matters: rebuild the model if requested, update the attack widget, count
    /// down hover, stop for previews and parts, handle the teach marker, handle visibility or path
    /// lines, then scale, pending animation, turning, tint, shield and hair.
    /// </summary>
    void Update()
    {
        if (MainManager.Instance == null) { return; }

        // needUpdateMod clears only when UpdateModel returns true, so an npc without a race
        // retries every frame.
        if (needUpdateMod && UpdateModel())
        {
            needUpdateMod = false;
        }

        if (AtkUI != null)
        {
            var mode = UILogicMgr.Instance.GetCurMode() as UILogicMode_IndividualCommand;
            AtkUI.visible = mode != null && mode.SelectAttack && npc.IsSelectAble;
            if (AtkUI.visible)
            {
                AtkUI.BringToFront();
                AtkUI.SetState(MouseOver > 0 ? 1 : 0);
                AtkUI.UpdatePos(Pos);
                AtkUI.SetLing(npc.LingV / npc.MaxLing);
            }
        }

        MouseOver -= Time.deltaTime;

        if (JustShow || npc.IsPart)
        {
            return;
        }

        int teachflag = npc.CheckSpecialFlag(g_emNpcSpecailFlag.TeachFlag);
        // Waits for inited because the marker is parented to the Dummy001 bone; the flag change is
        // remembered only then.
        if (teachflag != lastteachflag && inited)
        {
            lastteachflag = teachflag;
            if (teachflag > 0)
            {
                //加入图形感嘆号
                if (taskflagobj == null)
                {
                    taskflagobj = EffectPool.Instance.GetEffect(90033, null, 0, true);
                    taskflagobj.transform.SetParent(GetBip("Dummy001"));
                    taskflagobj.transform.localPosition = Vector3.zero;
                    taskflagobj.transform.localRotation = Quaternion.identity;
                }
            }
            else if (taskflagobj != null)
            {
                ResourceLoader.Inst.Recycle(taskflagobj);
                taskflagobj = null;
            }
        }
        // Non-player, non-boss npcs are visible in lit cells, and also whenever they are warning
        // attackers, fighting or unable to act; in those cases they move to layer 27 in darkness
        // or flight.
        if (!npc.IsPlayerThing && !npc.IsBoss)
        {
            bool vis = visable;
            bool newvis = npc.map.IsInLight(npc.Key);
            if (npc.IsWarningAttacker || npc.FightBody.IsFighting || !npc.CanDoAction)
            {
                if (npc.InDark || npc.IsFlying)
                {
                    SetLayer(27);
                }
                else
                {
                    SetLayer(10);
                }
                newvis = true;
            }
            else
            {
                SetLayer(10);
            }
            if (newvis != vis)
            {
                SetVisable(newvis);
                if (newvis)
                {
                    // On becoming visible the pending request is queued again with start time 0; a
                    // null pending name is ignored.
                    PlayAnimation(nextAni);
                }
            }

            // Hidden npcs skip the rest of Update, so turning and animation wait until they are
            // seen.
            if (!newvis)
            {
                return; //不是视野内的，又不是战斗对象，并且不参与攻击，本身不可见
            }
        }
        else
        {
            if (!MainManager.Instance.Runing && npc.IsSelected && npc.FightBody != null && npc.FightBody.IsFighting && npc.FightBody.Target != null)
            {
                LineView.SetColor(Color.red, 899);
                LineView.SetLine(new List<Vector3>() { npc.FightBody.Target.ViewPos }, 899);
            }
            else
            {
                LineView.SetLine(899);
            }

            if (npc.IsSelected)
            {
                var cmd = npc.CheckCommandSingle("MoveTo") as CommandMoveTo;
                if (cmd != null)
                {
                    LineView.SetColor(Color.green, 898);
                    LineView.SetLine(new List<int>() { cmd.target }, 898);
                }
                else
                {
                    LineView.SetLine(898);
                }
            }
            else
            {
                LineView.SetLine(898);
            }
        }

        if (!npc.IsBoss)
        {
            RotHandle.localScale = Vector3.one * npc.AgeScale; //角色可变大小 乘以老化变化系数
            ShadowHandle.localScale = RotHandle.localScale;
        }

        // Pending animations start only while visible, so a hidden npc keeps its request.
        if (nextAni != null && visable)
        {
            DoPlayAnimation(nextAni, nextNt);
        }

        // Turn speed grows with the gap: rate is the angle difference over 180, and the step is
        // Lerp(10, 30, rate) degrees per frame. A 90 degree gap gives rate 0.5 and 20 degrees per
        // frame; boss-race npcs turn at 0.3 of that, 6 degrees.
        float rate = Mathf.Abs(Mathf.DeltaAngle(RotHandle.localEulerAngles.y, targetdir)) / 180;//设置转向速度 夹角大 转向快
        RotHandle.localEulerAngles = new Vector3(0, Mathf.MoveTowardsAngle(RotHandle.localEulerAngles.y, targetdir, (npc.Race.RaceType == g_emNpcRaceType.Boss ? 0.3f : 1f) * Mathf.Lerp(10f, 30f, rate)), 0);
        ShadowHandle.transform.localEulerAngles = RotHandle.localEulerAngles;
        fogunit.transform.localPosition = RotHandle.localPosition;

        if (npc != null && npc.IsSelected && npc.JobEngine != null && npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.GetCurToil() != null && npc.JobEngine.CurJob.GetCurToil() is ToilGoto)
        {
            ToilGoto tg = npc.JobEngine.CurJob.GetCurToil() as ToilGoto;
            LineView.SetLine(tg.GetCurPath());
        }
        else
        {
            LineView.SetLine(0);
        }

        // Puppets whose race does not keep model colour take their material's main colour; indoors
        // and not flying the colour is multiplied by gray, roughly halving its brightness.
        ForeachSkinRenders((skinrender) =>
         {
             if (skinrender != null)
             {
                 UnityEngine.Color color = UnityEngine.Color.white;
                 // npc当前在室内的话 设置明暗
                 if (npc.Race.KeepModColor == 0 && npc.IsPuppet && npc.StuffDef != null && npc.StuffDef.Item.BeMaterial != null)
                 {
                     color = npc.StuffDef.Item.BeMaterial.ColorWhenBeMain;
                 }
                 skinrender.material.color = npc.AtRoom != null && !npc.IsFlying ? color * UnityEngine.Color.gray : color;
             }
         });
        if (Spine != null)
        {
            ShieldRoot.transform.position = Spine.position;
        }



        UpdateHair();
    }

    /// <summary>
    /// Skips puppets, and zombies unless yt is set. An unchanged stage level returns early except
    /// God2, which always rebuilds because the ball count can change. Old effects are removed
    /// first, and corpses get none unless yt. Dan1 and Dan2 bind to the spine, God only for Wisdom
    /// npcs with a sex-specific effect, and God2 binds one aura plus GodCount balls.
    /// </summary>
    public void UpdateGongEffect(bool yt = false)
    {
        if (npc == null)
        {
            return;
        }

        if (npc.IsPuppet || (npc.IsZombie && !yt))
        {
            return;
        }
        g_emGongStageLevel gl = npc.PropertyMgr.Practice.GongStateLevel;
        if (gl == lastgonglevel && gl != g_emGongStageLevel.God2)
        {
            return;
        }

        lastgonglevel = gl;

        if (GongEffect != null)
        {
            ResourceLoader.Inst.Recycle(GongEffect);
            GongEffect = null;
        }

        foreach (var god in GodBall)
        {
            Destroy(god);
        }

        GodBall.Clear();
        if (npc.IsCorpse && !yt)//无需添加特效
        {
            return;
        }
        switch (gl)
        {
            case g_emGongStageLevel.Dan1:
                GongEffect = EffectPool.Instance.BindEffect(90025, this, "Bip001 Spine", 0, false);
                break;
            case g_emGongStageLevel.Dan2:
                GongEffect = EffectPool.Instance.BindEffect(90026, this, "Bip001 Spine", 0, false);
                break;
            case g_emGongStageLevel.God:
                if (npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                {

                    if (npc.GetLogicSex() == g_emNpcSex.Female)
                    {
                        GongEffect = EffectPool.Instance.BindEffect(90032, this, "RotHandle", 0, false);
                    }
                    else
                    {
                        GongEffect = EffectPool.Instance.BindEffect(90031, this, "RotHandle", 0, false);
                    }
                }
                break;
            case g_emGongStageLevel.God2:
                GongEffect = EffectPool.Instance.BindEffect(90030, this, "RotHandle", 0, false);
                for (int i = 0; i < npc.PropertyMgr.Practice.GodCount; i++)
                {
                    var go = EffectPool.Instance.BindEffect(90027, this, "Bip001 Spine", 0, false);
                    GodBall.Add(go);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes the aura and balls but leaves lastgonglevel, so a later UpdateGongEffect at the same
    /// level returns early unless the level is God2.
    /// </summary>
    public void OnChangeToCorpse()
    {
        if (GongEffect != null)
        {
            ResourceLoader.Inst.Recycle(GongEffect);
            GongEffect = null;
        }

        foreach (var god in GodBall)
        {
            Destroy(god);
        }

        GodBall.Clear();
    }

    /// <summary>
    /// Greys hair with age: rate = (Age - 0.6 * MaxAge) / (0.3 * MaxAge), and Color.Lerp clamps it
    /// to 0..1. With MaxAge 100, age 60 or less stays black, 75 gives 0.25 grey and 90 or more
    /// reaches 0.5 grey. It runs every frame while the game runs, once while paused, or always for
    /// previews, and writes the shared material.
    /// </summary>
    private void UpdateHair()
    {
        ForeachSkinRenders((skinrender) =>
        {
            if (skinrender != null)
            {
                if ((MainManager.Instance != null && (MainManager.Instance.Runing || !updatehair)) || JustShow)
                {
                    updatehair = true;
                    float max = npc.MaxAge;
                    float rate = (npc.Age - max * 0.6f) / (max * 0.3f);
                    skinrender.sharedMaterial.SetColor("_ColorHair", Color.Lerp(Color.black, Color.white * 0.5f, rate));
                }
            }
        });

    }
}
