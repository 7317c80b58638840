/*
 * Runs a modal drawing window where the player traces a talisman on the map's paint panel, and
 * reports the result through a callback. Show stores the callback and an optional Npc, then
 * ShowOrUpdate triggers OnShowUpdate. OnShowUpdate pauses the game once, resets and activates the
 * paint panel, and fills the list with a blank entry plus the spell definitions the Npc may use.
 * Picking an entry sets SelectName and the template texture. The confirm button compares the
 * drawing against spell samples, and the quick button reuses a stored value. OnHide deactivates
 * painting and resumes the game only if this window paused it.
 */
using System;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_FuPatinter : Window
{
    private UI_WindowPainter UIInfo;
    private string SelectName;
    /// <summary>
    /// Receives the spell key or null, a score or a fallback key, the sampled drawing, and a flag
    /// that is false when the score came from the picked entry or from QuickP.
    /// </summary>
    private Action<string, float, Texture2D, bool> CallBack;

    private Npc npc;
    /// <summary>
    /// Set when this window paused the game, so repeated shows don't pause twice and OnHide resumes
    /// only a pause it made.
    /// </summary>
    private bool pause;
    /// <summary>
    /// When true, confirm saves the painting instead of matching it; read from the first show
    /// argument, and Show passes none.
    /// </summary>
    private bool drawSave;

    public static Wnd_FuPatinter Instance {
        get {
            return UILogicMgr.GetWindow<Wnd_FuPatinter>();
        }
    }

    protected override void OnInit()
    {
        this.UIInfo = UI_WindowPainter.CreateInstance();
        this.contentPane = this.UIInfo;
        
        this.closeButton = this.UIInfo.m_frame.m_n5;

        UIInfo.m_n25.onClickItem.Add(OnSelectGong);
        UIInfo.m_n62.onClick.Add(QuickP);

        UIInfo.m_n51.onClick.Add(delegate () {

            if (drawSave) {
                MapRender.Instance.PaintPanel.Save();
            } else {
                var tex = MapRender.Instance.PaintPanel.GetPaintMainTexture("Painter");
                // The drawing is reduced to a 32-sized sample; this same sample feeds every
                // comparison and every callback below.
                var sim = CompareTexture.GetSimple(tex, 32);
                if (!string.IsNullOrEmpty(SelectName)) {
                    float s = CompareTexture.Compare(sim, PracticeMgr.Instance.GetSpellSimple(SelectName));
                    
                    Debug.Log(s);
                    // A picked spell is accepted at 0.45 or more. Below that, the name stays set,
                    // so the next block is skipped and the fallback key path runs.
                    if (s >= 0.45f) {
                            if (CallBack != null) {
                                CallBack(SelectName, s, sim, false);
                            }
                        Hide();
                        return;
                    }
                }
                // With no entry picked, every template is tried. CheckNearly returns a name only
                // above 0.7, and the score is recomputed here for the callback.
                if (string.IsNullOrEmpty(SelectName)) {
                    SelectName = CheckNearly(sim);
                    if (!string.IsNullOrEmpty(SelectName)) {
                        float s = CompareTexture.Compare(sim, PracticeMgr.Instance.GetSpellSimple(SelectName));
                        if(CallBack!=null) {
                            CallBack(SelectName, s, sim, true);
                        }
                        Hide();
                        return;
                    }
                }

                // Fallback: an 8-sized sample becomes an integer key, and a key of 0 is replaced
                // by a random one. The callback gets a null name with the key in the float slot,
                // and the window hides even without a callback.
                int rk = CompareTexture.GetKey(CompareTexture.GetSimple(tex, 8));
                if (CallBack != null) {
                    if (rk == 0) 
                        rk = World.RandomRange(1, 4);
                    CallBack(null, rk, sim, true);
                }
                Hide();
            }
        });


        UIInfo.m_n56.onClick.Add(delegate () {
            MapRender.Instance.PaintPanel.ResetPaint();
        });
        this.modal = true;
        // Wraps the paint panel's GameObject so the center graph displays it inside the window.
        GoWrapper wrapper = new GoWrapper(MapRender.Instance.PaintPanel.gameObject);
        UIInfo.m_Center.asGraph.SetNativeObject(wrapper);
        this.Center();
    }

    /// <summary>
    /// CallBack and npc must be set before ShowOrUpdate, because OnShowUpdate reads npc while
    /// building the list.
    /// </summary>
    public static void Show(Action<string, float, Texture2D, bool> cb, Npc n=null) {
        Instance.npc = n;
        Instance.CallBack = cb;
        Instance.ShowOrUpdate();
    }

    /// <summary>
    /// Returns the key of the best match scoring above 0.7, skipping definitions without a
    /// Template; null means none passed. For example, scores 0.65, 0.8 and 0.75 return the 0.8 key,
    /// and an equal later score keeps the earlier key.
    /// </summary>
    string CheckNearly(Texture2D tex) {
        string r = null;
        float maxn = 0;
        foreach(var var in PracticeMgr.Instance.m_mapSpellDefs) {
            var d= PracticeMgr.Instance.GetSpellDef(var.Key);
            if (string.IsNullOrEmpty(d.Template))
                continue;
            var s = CompareTexture.Compare(tex, PracticeMgr.Instance.GetSpellSimple(var.Key));
            if (s > 0.7f) {
                if (s > maxn) {
                    maxn = s;
                    r = var.Key;
                }
            }
        }
        return r;
    }

    /// <summary>
    /// Ignored while grayed, which OnSelectGong keeps whenever the stored value isn't above 0.
    /// Otherwise it reports 95% of the stored value with no texture, so a stored 0.8 gives 0.76.
    /// </summary>
    void QuickP() {
        if (UIInfo.m_n62.grayed) return;
        if (CallBack != null) {
            CallBack(SelectName, GlobleDataMgr.Instance.GetFuValue(SelectName)*0.95f, null, false);
        }
        Hide();
    }

    void OnSelectGong(EventContext context) {
        var b = context.data as GObject;
        var fuName = (string)b.data;
        // Re-clicking the current entry returns early, so the drawing is not cleared.
        if (SelectName == fuName)
            return;
        SelectName = fuName;
        // The blank entry carries null data, so it clears the template overlay and disables the
        // quick button.
        if (string.IsNullOrEmpty(fuName)) {
            MapRender.Instance.PainRender.sharedMaterial.SetTexture("_Temp", null);
            UIInfo.m_n62.grayed = true;
            UIInfo.m_n63.text = null;
        } else {
            var def = PracticeMgr.Instance.GetSpellDef(fuName);
            MapRender.Instance.PainRender.sharedMaterial.SetTexture("_Temp", Resources.Load<Texture2D>(def.Template));
            float v = GlobleDataMgr.Instance.GetFuValue(fuName);
            if (v > 0) {
                UIInfo.m_n62.grayed = false;
                // P0 shows the stored value as a whole percent, so 0.8 displays as 80%.
                UIInfo.m_n63.text = string.Format("{0:P0}", v);
            } else {
                UIInfo.m_n62.grayed = true;
                UIInfo.m_n63.text = null;
            }
        }
        // The drawing is cleared on every template change, so a sketch is never scored against a
        // spell it wasn't drawn for.
        MapRender.Instance.PaintPanel.ResetPaint();
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        // Confirm is enabled only while the panel reports something painted, checked every frame.
        UIInfo.m_n51.enabled = MapRender.Instance.PaintPanel.Painted;
    }

    protected override void OnShowUpdate(params object[] objs) {
        if (!pause) {
            MainManager.Instance.Pause(true);
            pause = true;
        }

        drawSave = false;
        if(objs.Length>0) {
            drawSave = (bool)objs[0];
        }

        UIInfo.m_n62.grayed = true;
        UIInfo.m_n63.text = null;

        MapRender.Instance.PaintPanel.ResetPaint();
        MapRender.Instance.PaintPanel.gameObject.SetActive(true);
        MapRender.Instance.MousePainter.enabled = true;
        
        // Entry 0 is always the blank option with null data, and the spells follow in dictionary
        // order.
        UIInfo.m_n25.RemoveChildrenToPool();
        var b = UIInfo.m_n25.AddItemFromPool().asButton;
        b.title = TFMgr.Get("空白");
        b.data = null;
        b.tooltips = TFMgr.Get("似乎随便画画就可以得到神奇的结果。");
        MapRender.Instance.PainRender.sharedMaterial.SetTexture("_Temp", null);
        foreach (var sd in PracticeMgr.Instance.m_mapSpellDefs) {
            var def = PracticeMgr.Instance.GetSpellDef(sd.Key);
            // A spell with UnLock at or below 0 is hidden only when an Npc is given and its
            // practice spells lack that name; without an Npc every definition is listed.
            if (def.UnLock <= 0 && npc!=null && !npc.PropertyMgr.Practice.Spells.Contains(def.Name)) {
                continue;
            }
            var b1 = UIInfo.m_n25.AddItemFromPool().asButton;
            b1.title = def.DisplayName;
            b1.data = sd.Key;
            b1.tooltips = def.Desc;
        }
        // Cleared to match the blank entry selected at index 0, so a previous show's choice
        // doesn't carry over.
        SelectName = null;
        UIInfo.m_n25.selectedIndex = 0;

        UILogicMgr.Instance.ShowMiniHelp(12, true);
    }

    protected override void OnHide() {
        // Null checks let hiding work even when the paint panel or mouse painter is gone.
        if(MapRender.Instance.PaintPanel!=null)
            MapRender.Instance.PaintPanel.gameObject.SetActive(false);
        if(MapRender.Instance.MousePainter!=null)
            MapRender.Instance.MousePainter.enabled = false;

        if (pause) {
            MainManager.Instance.Play(0f, true);
            pause = false;
        }
    }


}
