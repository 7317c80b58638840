/*
 * Builds and drives a window for one NPC that lists its equipped and already-learned esoterica,
 * five basic skills it can raise, and the node tree of its current Gong, and spends the NPC's
 * TreeExp when the player confirms a click. ShowTree sets the NPC and shows the window.
 * OnShowUpdate then rebuilds every list through UpdateDate and subscribes to equip and
 * esoterica-changed events, which OnHide removes. While the window is showing, OnUpdate refreshes
 * in place about once a second, reusing existing list children instead of clearing them. The three
 * click handlers act only on buttons whose State controller UpdateDate set to 0. Each asks for
 * confirmation, calls a Practice learning method and then rebuilds everything.
 */
using System;
using System.Collections.Generic;
using XiaWorld;
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;
using UnityEngine.UI;
using XiaWorld.UI;

/// <summary>
/// Window subclass whose content pane comes from the generated UI_WindowSkillTree component. The
/// npc field must be set through ShowTree before the window is shown, updated or hidden, because
/// every one of those paths reads it without a null check.
/// </summary>
public class Wnd_SkillTree : Window
{
    /// <summary>
    /// Root UI component, created once in OnInit and reused for every NPC shown afterwards.
    /// </summary>
    private UI_WindowSkillTree UIInfo;
    /// <summary>
    /// NPC whose data fills the window. It is set by ShowTree and read by every handler.
    /// </summary>
    private Npc npc;
    /// <summary>
    /// Seconds accumulated since the last in-place refresh. OnUpdate resets it to zero once it
    /// reaches 1.
    /// </summary>
    private float latupdatedate;
    /// <summary>
    /// Order matters: entry i fills the i-th child of m_workskill and takes skillicons[i], so this
    /// list and skillicons must have the same length, and m_workskill needs at least this many
    /// children.
    /// </summary>
    List<g_emNpcSkillType> AddSkills = new List<g_emNpcSkillType>() {
        g_emNpcSkillType.Fabao,
        g_emNpcSkillType.FightSkill,
        g_emNpcSkillType.Barrier,
        g_emNpcSkillType.Medicine,
        g_emNpcSkillType.Manual
    };

    /// <summary>
    /// Icon paths parallel to AddSkills, indexed by the same position.
    /// </summary>
    string[] skillicons = new string[] { "res/Sprs/ui/icon_jichuyujian", "res/Sprs/ui/icon_jichushufa", "res/Sprs/ui/icon_jichuhuti", "res/Sprs/ui/icon_jichuliandan", "res/Sprs/ui/icon_jichulianqi" };


    /// <summary>
    /// Gets the window through UILogicMgr.GetWindow instead of a static field.
    /// </summary>
    public static Wnd_SkillTree Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_SkillTree>(); }

    }
    protected override void OnInit()
    {
        UIInfo = UI_WindowSkillTree.CreateInstance();
        this.contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;

        // Each child of m_tree is one row of tree nodes. The click handler is attached here once,
        // not per refresh.
        foreach (UI_SkillTreeRow lv1 in UIInfo.m_tree.GetChildren())
        {
            // Hidden nodes keep their slots in the row, so a node's Index always maps to the same
            // column even when earlier slots are invisible.
            lv1.m_n144.foldInvisibleItems = false;
            lv1.m_n144.onClickItem.Add(OnClickItem);
        }

        // m_workskill holds the basic skills, and m_equptskill holds the equipped books followed
        // by the already-learned esoterica.
        UIInfo.m_workskill.onClickItem.Add(OnClickSkillItem);
        UIInfo.m_equptskill.onClickItem.Add(OnClickEquptItem);

        this.Center();
    }

    /// <summary>
    /// 点击装备的秘籍，增加经验
    /// </summary>
    /// <param name="context"></param>
    private void OnClickEquptItem(EventContext context)
    {
        UI_BntSkillTree btn = (UI_BntSkillTree)context.data;
        ItemThing thing = (ItemThing)btn.data;
        // State 0 means UpdateDate found every requirement met. 1 means a requirement is missing
        // and 2 means already learned, so both are ignored.
        if (btn.m_State.selectedIndex != 0)
            return;
        // Visitors and NPCs not owned by the player can be inspected, but nothing is spent on
        // them.
        if (!npc.IsPlayerThing || npc.IsVistor)
            return;
        EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(thing.EsotericaID);
        // Uses the same cost formula as the tooltip in UpdateDate: the element-adjusted difficulty
        // when the NPC has a Gong, otherwise the raw Difficulty. This keeps the prompt's number
        // equal to the tooltip's.
        float exp = npc.PropertyMgr.Practice.GetTreeExpNeed(npc.PropertyMgr.Practice.Gong != null ? esoterica.GetRealDifficulty(npc.PropertyMgr.Practice.Gong.ElementKind) : esoterica.Difficulty);
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要消耗{0:F0}点参悟值领悟{1}么？\n这将消耗掉这本秘籍。"), exp, esoterica.DisplayName), 2, (rs) =>
        {
            // The dialog callback receives "1" for the confirming choice. Any other result leaves
            // everything unchanged.
            if (rs == "1")
            {
                if (World.Instance.NewBee)
                    TeachMgr.Instance.FinishTask(23);
                // The prompt text tells the player that learning consumes the book. After that the
                // lists are rebuilt so the new state and the remaining TreeExp show at once.
                npc.PropertyMgr.Practice.LearnTreeEquptNode(thing);
                OnShowUpdate();

            }
        });
    }

    public void ShowTree(Npc n)
    {
        // The NPC must be stored before the window shows, because OnShowUpdate and UpdateDate read
        // it immediately.
        npc = n;
        ShowOrUpdate();

        UIInfo.m_frame.title = string.Format(TFMgr.Get("秘籍参悟({0})"), npc.GetName());
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // Runs on each show and also after every successful learn, because the click handlers call
        // it directly.
        UILogicMgr.Instance.ShowMiniHelp(39);
        UpdateDate();
        EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.EquipUpdate, OnEquipUpdate);
        EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.EsotericaChanged, OnEquipUpdate);
    }
    /// <summary>
    /// With updatevalue false, the equipped list is cleared and refilled from the pool. With true,
    /// existing children are reused by position and new ones are added only when the list is too
    /// short, which is how the once-a-second refresh runs.
    /// </summary>
    private void UpdateDate(bool updatevalue = false)
    {
        // Non-disciples have nothing to show, so the window closes itself and skips the rebuild.
        if (!npc.IsDisciple)
        {
            Hide();
            return;
        }
        if (!updatevalue)
        {
            UIInfo.m_equptskill.RemoveChildrenToPool();
        }
        // Slot counter shared by the equipped-book loop and the learned-esoterica loop, so both
        // fill one list in sequence. For example, two equipped books take slots 0 and 1, and the
        // first learned entry goes into slot 2.
        int used = 0;
        //更新装备的秘籍
        for (g_emEquipType e = g_emEquipType.Tool1; e < g_emEquipType._ToolEnd; e++)
        {
            // Walks the tool slots from Tool1 up to, but not including, _ToolEnd. Empty slots and
            // items that are not esoterica books take no list slot.
            ItemThing thing = npc.GetEquip(e);
            if (thing == null)
                continue;
            if (!thing.IsEsoterica)
                continue;
            EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(thing.EsotericaID);
            UI_BntSkillTree item = null;
            if (!updatevalue)
            {
                item = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
            }
            else
            {
                if (used < UIInfo.m_equptskill.numItems)
                {
                    item = UIInfo.m_equptskill.GetChildAt(used) as UI_BntSkillTree;
                }
                else
                {
                    item = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
                }
            }
            used++;

            item.title = esoterica.DisplayName;
            EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
            float exp = npc.PropertyMgr.Practice.GetTreeExpNeed(npc.PropertyMgr.Practice.Gong != null ? esoterica.GetRealDifficulty(npc.PropertyMgr.Practice.Gong.ElementKind) : esoterica.Difficulty);
            string tips = string.Format(TFMgr.Get("提高道行: {0}\n"), npc.PropertyMgr.Practice.Gong != null ? esoterica.GetRealDifficultyDesc(npc.PropertyMgr.Practice.Gong.ElementKind) : esoterica.Difficulty.ToString());
            if (esoterica.Element != g_emElementKind.None)
            {
                item.m_five.visible = true;
                item.m_five.m_Fouls.selectedIndex = (int)esoterica.Element;
            }
            else
            {
                item.m_five.visible = false;
            }
            tips += TFMgr.Get("秘籍内容:\n");
            item.m_icon.url = def.GetIcon();
            // The star level is clamped into 0..2 before being used as a Level controller index.
            item.m_Level.selectedIndex = Mathf.Clamp(def.StarLevel, 0, 2);
            // State 0 needs all four conditions: enough TreeExp, a required GLevel no higher than
            // the current GongStateLevel, a passing CheckDaoHang for the raw difficulty, and a
            // living NPC. Failing any one gives state 1.
            item.m_State.selectedIndex = (exp <= npc.PropertyMgr.Practice.TreeExp && esoterica.GLevel <= npc.PropertyMgr.Practice.GongStateLevel && npc.PropertyMgr.Practice.CheckDaoHang(esoterica.Difficulty) && !npc.IsDeath) ? 0 : 1;
            // An esoterica already learned overrides the computed state with 2, whatever the cost
            // check said.
            if (npc.PropertyMgr.Practice.CheckIsLearnedEsoteric(esoterica.Name))
                item.m_State.selectedIndex = 2;


            // The lines below each prepend to tips. The finished tooltip reads top to bottom:
            // daohang-limit warning, required realm, TreeExp cost, daohang gain, then the content.
            tips += string.Format("[{2}]\n<font color=#9e6404>{0}</font>\n{1}",
                GameDefine.GetFixedStory(null, def.GetEffectDesc(esoterica, null)),
                esoterica.Desc, esoterica.DisplayName);
            // The cost line turns red when the NPC's TreeExp is below the cost, for example 120
            // needed against 80 held.
            if (exp > npc.PropertyMgr.Practice.TreeExp)
            {
                tips = string.Format(TFMgr.Get("[color=#ff0000]参悟值：{0:F0}/{1:F0}[color]\n{2}"),
                 exp, npc.PropertyMgr.Practice.TreeExp,
                 tips);
            }
            else
            {
                tips = string.Format(TFMgr.Get("参悟值：{0:F0}/{1:F0}\n{2}"),
                    exp, npc.PropertyMgr.Practice.TreeExp,
                    tips);
            }
            if (esoterica.GLevel > npc.PropertyMgr.Practice.GongStateLevel)
            {
                // GongStageLevelTxt is indexed directly by the book's GLevel. The line is red when
                // that level is above the NPC's current level.
                tips = string.Format(TFMgr.Get("[color=#ff0000]所需境界：{0}[color]\n{1}"),
                       GameDefine.GongStageLevelTxt[esoterica.GLevel], tips);
            }
            else
            {
                tips = string.Format(TFMgr.Get("所需境界：{0}\n{1}"),
                     GameDefine.GongStageLevelTxt[esoterica.GLevel], tips);
            }
            if (!npc.PropertyMgr.Practice.CheckDaoHang(esoterica.Difficulty))
            {
                tips = string.Format(TFMgr.Get("[color=#ff0000]已达到道行上限[color]\n{0}"), tips);
            }
            item.tooltips = tips;
            // OnClickEquptItem reads the book back from data.
            item.data = thing;
        }

        //ES
        if (npc.PropertyMgr.Practice.EsotericaList != null)
        {
            foreach (var v in npc.PropertyMgr.Practice.EsotericaList)
            {
                EsotericaData esoterica = EsotericaMgr.Instance.GetEsoterica(v);
                EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                // Templates with Hide above zero are skipped entirely and take no slot.
                if (def.Hide > 0)
                    continue;
                UI_BntSkillTree item = null;
                if (!updatevalue)
                {
                    item = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
                }
                else
                {
                    if (used < UIInfo.m_equptskill.numItems)
                    {
                        item = UIInfo.m_equptskill.GetChildAt(used) as UI_BntSkillTree;
                    }
                    else
                    {
                        item = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
                    }
                }
                used++;
                item.m_icon.url = def.GetIcon();
                item.m_Level.selectedIndex = Mathf.Clamp(def.StarLevel, 0, 2);
                // Always state 2, so OnClickEquptItem returns early for these entries.
                item.m_State.selectedIndex = 2;
                item.title = esoterica.DisplayName;
                item.m_five.visible = true;
                item.m_five.m_Fouls.selectedIndex = (int)esoterica.Element;
                // Collects prerequisite and mutually exclusive template names, each followed by a
                // space, for the end of the tooltip.
                string prev = string.Empty;
                if (def.PreNeed != null && def.PreNeed.Count > 0)
                {
                    prev += string.Format(TFMgr.Get("\n[color=#9e6404]前置条件：[/color]"));
                    foreach (var rrr in def.PreNeed)
                    {
                        prev += EsotericaMgr.Instance.GetEsotericaTemplate(rrr).DisplayName + " ";
                    }
                }
                if (def.Mutex != null && def.Mutex.Count > 0)
                {
                    prev += string.Format(TFMgr.Get("\n[color=#9e6404]不能共存：[/color]"));
                    foreach (var rrr in def.Mutex)
                    {
                        prev += EsotericaMgr.Instance.GetEsotericaTemplate(rrr).DisplayName + " ";
                    }
                }
                string tips = TFMgr.Get("[color=#0000FF]已参悟[/color]\n");
                tips += string.Format(TFMgr.Get("提高道行: {0}\n"), npc.PropertyMgr.Practice.Gong != null ? esoterica.GetRealDifficultyDesc(npc.PropertyMgr.Practice.Gong.ElementKind) : esoterica.Difficulty.ToString());
                tips += string.Format(TFMgr.Get("[{2}]\n所需境界:{3}{4}\n<font color=#9e6404>{0}</font>\n{1}"),
               GameDefine.GetFixedStory(null, def.GetEffectDesc(esoterica, null)),
               esoterica.Desc, esoterica.DisplayName, GameDefine.GongStageLevelTxt[esoterica.GLevel], prev);
                item.tooltips = tips;
            }
        }

        // Fills the fixed children of m_workskill by index. Unlike the equipped list, this one is
        // never cleared or grown.
        for (int i = 0; i < AddSkills.Count; i++)
        {
            UI_BntSkillTree item = UIInfo.m_workskill.GetChildAt(i) as UI_BntSkillTree;
            int l = npc.PropertyMgr.SkillData.GetSkillLevel(AddSkills[i]);
            item.title = string.Format("{0}({1})", GameDefine.GetSkillName(AddSkills[i], npc.IsDisciple), l);
            item.data = AddSkills[i];
            item.m_icon.url = skillicons[i];
            item.m_five.visible = false;
            int maxl = npc.PropertyMgr.SkillData.GetSkillMaxLevel(AddSkills[i]);
            string tips = GameDefine.GetSkillDesc(AddSkills[i], npc);
            // A skill already at its maximum level shows state 2, and its tooltip is only the
            // skill description.
            if (l >= maxl)
            {
                item.m_State.selectedIndex = 2;
            }
            else
            {
                // Cost tier for the next level: ceil((l+1)/5). Levels 0 to 4 give tier 1, 5 to 9
                // give tier 2, and so on. For example, l=4 gives ceil(1.0)=1 and l=5 gives
                // ceil(1.2)=2.
                int nl = Mathf.CeilToInt((l + 1) / 5f);
                float exp = npc.PropertyMgr.Practice.GetTreeExpNeed(nl);
                // A love value of 1 cuts the cost to 71% and a value of 2 cuts it to 33%. For
                // example, a base cost of 100 becomes 71 or 33. Any other value leaves the cost
                // unchanged.
                int love = npc.PropertyMgr.SkillData.GetSkillLove(AddSkills[i]);
                if (love == 1)
                    exp *= 0.71f;
                if (love == 2)
                    exp *= 0.33f;
                // The tier also serves as the daohang check value and appears as the daohang gain
                // in the tooltip.
                item.m_State.selectedIndex = (exp <= npc.PropertyMgr.Practice.TreeExp && !npc.IsDeath && npc.PropertyMgr.Practice.CheckDaoHang(nl)) ? 0 : 1;
                if (item.m_State.selectedIndex == 1)
                {
                    tips = string.Format(TFMgr.Get("[color=#ff0000]下一级参悟值：{0:F0}/{1:F0}[color]\n提高道行: {3}\n{2}"),
                    exp, npc.PropertyMgr.Practice.TreeExp,
                    tips, nl);
                }
                else
                {
                    tips = string.Format(TFMgr.Get("下一级参悟值：{0:F0}/{1:F0}\n提高道行: {3}\n{2}"),
                     exp, npc.PropertyMgr.Practice.TreeExp,
                     tips, nl);
                }
                if (!npc.PropertyMgr.Practice.CheckDaoHang(nl))
                {
                    tips = string.Format(TFMgr.Get("[color=#ff0000]已达到道行上限[color]\n{0}"), tips);
                }
            }
            item.tooltips = tips;
        }
        // Without a Gong the tree section and the TreeExp label below are both skipped.
        if (npc.PropertyMgr.Practice.Gong == null)
            return;


        string aa1 = npc.PropertyMgr.Practice.Gong.Name;
        // Node names belonging to the current Gong's tree. A null result leaves every node hidden
        // after the reset below.
        List<string> names = PracticeMgr.Instance.SkillTree.GetGongTree(aa1);
        int curlv = 0;
        foreach (UI_SkillTreeRow lf in UIInfo.m_tree.GetChildren())
        {
            lf.m_n144.foldInvisibleItems = false;
            // Row k (counting from 0) is grayed while GongStateLevel is at most k. For example, at
            // level 2 rows 0 and 1 are active and row 2 onward is grayed.
            lf.grayed = (int)npc.PropertyMgr.Practice.GongStateLevel <= curlv;

            // Every node is hidden and its data cleared first, so only nodes of the current Gong
            // appear and stale data from another Gong cannot be clicked.
            foreach (UI_BntSkillTree lq in lf.m_n144.GetChildren())
            {
                lq.visible = false;
                lq.data = null;
            }
            curlv++;
        }
        if (names != null)
        {
            foreach (var v in names)
            {
                NpcSkillTreeDef node = PracticeMgr.Instance.SkillTree.GetDef(v);
                NpcSkillTreeDef mdnode = node;
                // Level 0 nodes are skipped, because placement below uses row Level-1.
                if (node.Level == 0)
                    continue;
                // Counts learned steps of a layered node: 0 if the base node is not learned,
                // otherwise 1 plus the consecutive learned layers from the start. For example,
                // with layers [A,B,C] where A and B are learned, the count is 3.
                int realbudai = 0;
                if (node.Layers != null && npc.PropertyMgr.Practice.IsLearnedTreeUnit(v))
                {
                    realbudai = 1;
                    for (int i = 0; i < node.Layers.Count; i++)
                    {
                        if (npc.PropertyMgr.Practice.IsLearnedTreeUnit(node.Layers[i]))
                            realbudai++;
                        else
                            break;
                    }
                }
                // The row comes from node.Level-1 and the column from node.Index, both taken from
                // the tree definition.
                UI_SkillTreeRow lv1 = UIInfo.m_tree.GetChildAt((int)node.Level - 1) as UI_SkillTreeRow;
                UI_BntSkillTree item = lv1.m_n144.GetChildAt(node.Index) as UI_BntSkillTree;

                if (node.Layers != null)
                {
                    item.m_layer.visible = true;
                    int usude = -1;
                    // One pip per step, meaning the base plus each layer (Layers.Count+1 pips).
                    // The first realbudai pips are selected, and surplus pooled pips beyond the
                    // last index are removed from the end.
                    for (int i = 0; i < node.Layers.Count + 1; i++)
                    {
                        usude++;
                        UI_SkillTreeLayer layer = null;
                        if (item.m_layer.numChildren <= usude)
                            layer = item.m_layer.AddItemFromPool() as UI_SkillTreeLayer;
                        else
                            layer = item.m_layer.GetChildAt(usude) as UI_SkillTreeLayer;

                        layer.selected = i < realbudai;
                    }
                    if (item.m_layer.numChildren > usude + 1)
                    {
                        for (int i = item.m_layer.numChildren - 1; i > usude; i--)
                            item.m_layer.RemoveChildToPoolAt(i);
                    }
                }
                else
                    item.m_layer.visible = false;
                // Shows the next unlearned layer, or the last layer once all are learned. For
                // example, a count of 1 shows Layers[0], a count of 3 shows Layers[2], and with
                // three layers all learned the count is 4, which is clamped to Layers[2].
                // realbudai above zero only happens when Layers is not null.
                if (realbudai > 0)
                    node = PracticeMgr.Instance.SkillTree.GetDef(node.Layers[Mathf.Min(realbudai - 1, node.Layers.Count - 1)]);

                item.visible = true;
                // Mode 0 marks a node tied to an esoterica and gets an icon, a tooltip and a
                // state. Mode 1 is a plain node, and OnClickItem ignores it.
                item.m_Mode.selectedIndex = string.IsNullOrEmpty(node.Esoterica) ? 1 : 0;
                if (item.m_Mode.selectedIndex == 0)
                {
                    // If the lookup fails, only an error is logged, and the icon, level and
                    // element keep whatever the pooled button last showed.
                    EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(node.Esoterica);
                    if (esoterica == null)
                    {
                        KLog.Err("cant find esoterica:" + node.Esoterica);
                    }
                    else
                    {
                        EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                        item.m_Level.selectedIndex = def.StarLevel;
                        item.m_icon.url = def.GetIcon();
                        if (esoterica.Element != g_emElementKind.None)
                        {
                            item.m_five.visible = true;
                            item.m_five.m_Fouls.selectedIndex = (int)esoterica.Element;
                        }
                        else
                        {
                            item.m_five.visible = false;
                        }
                    }
                }
                // data is the step being displayed. For layered nodes, data2 holds the base
                // definition and data3 the learned-step count; GetTip reads both.
                item.data = node;
                item.title = node.DisplayName;
                if (mdnode.Layers != null)
                {
                    item.data2 = PracticeMgr.Instance.SkillTree.GetDef(v);
                    item.data3 = realbudai;
                }
                else
                {
                    item.data2 = null;
                    item.data3 = null;
                }

                // Connectors come from the base node's Line, so they stay the same whichever layer
                // is displayed.
                UpdateUniteLine(item, mdnode.Line);

                if (item.m_Mode.selectedIndex == 0)
                {
                    item.SetTooltip(GetTip);

                    // CheckTreeUnitCanLearn gives 0 for learned (state 2), a negative value for
                    // not learnable (state 1) and a positive value for learnable (state 0).
                    int checklearn = npc.PropertyMgr.Practice.CheckTreeUnitCanLearn(node.Name);
                    if (checklearn == 0)
                    {
                        item.m_State.selectedIndex = 2;
                    }
                    else if (checklearn < 0)
                    {
                        item.m_State.selectedIndex = 1;
                    }
                    else
                    {
                        item.m_State.selectedIndex = 0;
                    }
                }
                else
                {
                    item.SetTooltip(null);
                }
            }
        }
        UIInfo.m_n155.text = string.Format(TFMgr.Get("参悟值：{0:F0}"), npc.PropertyMgr.Practice.TreeExp);
    }
    private void OnEquipUpdate(Thing t, object[] objs)
    {
        // These events fire for any Thing, so changes to other NPCs are ignored.
        if (t != npc)
            return;
        UpdateDate();
    }

    /// <summary>
    /// 显示tip
    /// </summary>
    /// <param name="gobj"></param>
    /// <param name="obj"></param>
    /// <returns></returns>
    private string GetTip(GObject gobj, object obj)
    {
        // data, data2 and data3 are the values UpdateDate stored on the button. data3 is only read
        // when data2 is set, that is, for layered nodes.
        UI_BntSkillTree gb = gobj as UI_BntSkillTree;
        NpcSkillTreeDef curnode = gobj.data as NpcSkillTreeDef;
        NpcSkillTreeDef topNode = gobj.data2 as NpcSkillTreeDef;
        int reallv = 0;
        if (topNode != null)
            reallv = (int)gobj.data3;


        string tipsed = string.Empty;
        string tipsunlearn = string.Empty;
        #region 层级
        if (topNode != null)
        {
            // Step list is the base name followed by each layer. Steps before the learned count go
            // to the learned section and the rest to the unlearned one, each numbered with
            // GameUlt.Num2BigString(i+1).
            List<string> levnames = new List<string>();
            levnames.Add(topNode.Name);
            levnames.AddRange(topNode.Layers);
            for (int i = 0; i < levnames.Count; i++)
            {
                NpcSkillTreeDef node = PracticeMgr.Instance.SkillTree.GetDef(levnames[i]);
                EsotericaData esoterica = EsotericaMgr.Instance.GetSysEsoterica(node.Esoterica);
                EsotericaDef def = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica.TID);
                if (i < reallv)
                    tipsed += string.Format("\n[size=10]{3}.[{0}]\n{1}{2}[/size]\n", def.DisplayName, string.IsNullOrEmpty(esoterica.Desc) ? string.Empty : def.Desc + "\n", GameDefine.GetFixedStory(null, def.GetEffectDesc(esoterica, null)), GameUlt.Num2BigString(i + 1));
                else
                    tipsunlearn += string.Format("\n[size=10]{3}.[{0}]\n{1}{2}[/size]\n", def.DisplayName, string.IsNullOrEmpty(esoterica.Desc) ? string.Empty : def.Desc + "\n", GameDefine.GetFixedStory(null, def.GetEffectDesc(esoterica, null)), GameUlt.Num2BigString(i + 1));
            }
        }

        #endregion

        EsotericaData esoterica2 = EsotericaMgr.Instance.GetSysEsoterica(curnode.Esoterica);
        EsotericaDef def2 = EsotericaMgr.Instance.GetEsotericaTemplate(esoterica2.TID);
        string tps = string.Empty;
        // The button's state from the last refresh decides the header: the cost against current
        // TreeExp while unlearned, or a learned label for state 2.
        if (gb.m_State.selectedIndex != 2)
            tps = string.Format(TFMgr.Get("[{2}]\n参悟值：{0:F0}/{1:F0}"), npc.PropertyMgr.Practice.GetTreeExpNeed(curnode), npc.PropertyMgr.Practice.TreeExp, def2.DisplayName);
        else
            tps = string.Format(TFMgr.Get("[{0}][color=#0000FF](已参悟)[/color]"), def2.DisplayName);
        // Gong is dereferenced without a check. Tree tooltips are only assigned after UpdateDate
        // has passed its Gong null check.
        tps += string.Format(TFMgr.Get("\n提高道行: {0}"), esoterica2.GetRealDifficultyDesc(npc.PropertyMgr.Practice.Gong.ElementKind));
        // The exclusion list merges tree-unit exclusions and esoterica-template exclusions under
        // one heading.
        if ((curnode.MutexUnit != null && curnode.MutexUnit.Count > 0) || (def2.Mutex != null && def2.Mutex.Count > 0))
        {
            tps = string.Format(TFMgr.Get("{0}\n[color=#9e6404]不能共存：[/color]"), tps);
            if (curnode.MutexUnit != null)
            {
                foreach (var aa in curnode.MutexUnit)
                {
                    tps += PracticeMgr.Instance.SkillTree.GetDef(aa).DisplayName + " ";
                }
            }
            if (def2.Mutex != null)
            {
                foreach (var aa in def2.Mutex)
                {
                    tps += EsotericaMgr.Instance.GetEsotericaTemplate(aa).DisplayName + " ";
                }
            }
            tps += "\n";
        }
        // The unlearned layout adds the red reason text from GetTreeUnitCanLearnString. The
        // learned layout omits it and puts the description first.
        if (gb.m_State.selectedIndex != 2)
            return string.Format(
               "{3}\n{2}{0}\n[color=#ff0000]{1}[/color]\n{4}{5}",
            GameDefine.GetFixedStory(null, def2.GetEffectDesc(esoterica2, null)),
            npc.PropertyMgr.Practice.GetTreeUnitCanLearnString(curnode.Name),
            string.IsNullOrEmpty(def2.Desc) ? string.Empty : def2.Desc + "\n", tps,
            string.IsNullOrEmpty(tipsed) ? string.Empty : TFMgr.Get("\n[align=center][color=#9e6404]----已参悟----[/color][/align]") + tipsed,
            string.IsNullOrEmpty(tipsunlearn) ? string.Empty : TFMgr.Get("\n[align=center][color=#9e6404]----未参悟----[/color][/align]") + tipsunlearn);
        else
            return string.Format("{2}\n{0}{1}\n{3}{4}",
                   string.IsNullOrEmpty(def2.Desc) ? string.Empty : def2.Desc + "\n",
                 GameDefine.GetFixedStory(null, def2.GetEffectDesc(esoterica2, null)),
                  tps,
                  string.IsNullOrEmpty(tipsed) ? string.Empty : TFMgr.Get("\n[align=center][color=#9e6404]----已参悟----[/color][/align]") + tipsed,
                  string.IsNullOrEmpty(tipsunlearn) ? string.Empty : TFMgr.Get("\n[align=center][color=#9e6404]----未参悟----[/color][/align]") + tipsunlearn);
    }
    private void UpdateUniteLine(UI_BntSkillTree unit, string line)
    {
        // Connector order is fixed: B0 to B3, then S0 to S3. Entry i of the comma-separated line
        // string drives lines[i].
        List<UI_TreeLine> lines = new List<UI_TreeLine>() {
            unit.m_B0,
            unit.m_B1,
            unit.m_B2,
            unit.m_B3,
            unit.m_S0,
            unit.m_S1,
            unit.m_S2,
            unit.m_S3,
        };
        // Every connector is hidden first, so a pooled button does not keep connectors from a node
        // it showed before.
        foreach (var v in lines)
        {
            v.visible = false;
        }

        if (string.IsNullOrEmpty(line))
            return;
        string[] vs = line.Split(',');

        for (int i = 0; i < vs.Length; i++)
        {
            var v = vs[i];
            // "0" leaves the connector hidden, "1" shows it with arrow page 0, and any other value
            // shows page 1. For example, "0,1,2" hides B0, shows B1 on page 0, shows B2 on page 1
            // and leaves the rest hidden.
            if (v != "0")
            {
                lines[i].visible = true;
                lines[i].m_Arraw.selectedIndex = v == "1" ? 0 : 1; ;
            }
        }
    }
    /// <summary>
    /// 提升规则技能
    /// </summary>
    /// <param name="context"></param>
    private void OnClickSkillItem(EventContext context)
    {
        UI_BntSkillTree btn = (UI_BntSkillTree)context.data;
        g_emNpcSkillType skill = ((g_emNpcSkillType)btn.data);
        // Accepts only state 0, which UpdateDate sets when the skill is below its maximum and the
        // cost and daohang checks pass.
        if (btn.m_State.selectedIndex != 0)
            return;
        if (!npc.IsPlayerThing || npc.IsVistor)
            return;
        int lv = npc.PropertyMgr.SkillData.GetSkillLevel(skill);
        // Recomputes the same tiered, love-discounted cost as UpdateDate, so the prompt matches
        // the tooltip.
        float exp = npc.PropertyMgr.Practice.GetTreeExpNeed(Mathf.CeilToInt((lv + 1) / 5f));
        int love = npc.PropertyMgr.SkillData.GetSkillLove(skill);

        if (love == 1)
            exp *= 0.71f;
        if (love == 2)
            exp *= 0.33f;

        Wnd_Message.Show(string.Format(TFMgr.Get("确定要消耗{0:F0}点参悟值提高{1}等级么？"), exp, GameDefine.GetSkillName(skill, true)), 2, (rs) =>
      {
          if (rs == "1")
          {
              if (World.Instance.NewBee)
                  TeachMgr.Instance.FinishTask(23);

              npc.PropertyMgr.Practice.LearnTreeSkillNode(skill, 1f);

              // The level shown is the lv captured before learning, plus one.
              Wnd_Message.Show(string.Format(TFMgr.Get("成功将{0}提升到{1}级！"), GameDefine.GetSkillName(skill, true), lv + 1), 1, null, true, TFMgr.Get("参悟"));
              OnShowUpdate();
          }
      });
    }

    /// <summary>
    /// 学习规则节点
    /// </summary>
    /// <param name="context"></param>
    private void OnClickItem(EventContext context)
    {
        UI_BntSkillTree btn = (UI_BntSkillTree)context.data;
        NpcSkillTreeDef tree = btn.data as NpcSkillTreeDef;

        // Only nodes tied to an esoterica (Mode 0) that are currently learnable (State 0) proceed.
        if (btn.m_Mode.selectedIndex != 0)
            return;
        if (btn.m_State.selectedIndex != 0)
            return;
        if (!npc.IsPlayerThing || npc.IsVistor)
            return;

        // The cost comes from GetTreeExpNeed for the displayed step, which for layered nodes is
        // the next unlearned layer.
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要消耗{0:F0}点参悟值参悟{1}么？"), npc.PropertyMgr.Practice.GetTreeExpNeed(tree), tree.DisplayName), 2, (rs) =>
        {
            if (rs == "1")
            {
                npc.PropertyMgr.Practice.LearnTreeNode(tree);
                if (XiaWorld.World.Instance.NewBee)
                    TeachMgr.Instance.FinishTask(23);
                OnShowUpdate();

            }
        });

    }

    protected override void OnUpdate()
    {
        // Nothing refreshes while the window is hidden or the main manager is not running.
        if (!isShowing || !MainManager.Instance.Runing)
            return;
        latupdatedate += Time.deltaTime;
        if (latupdatedate >= 1)
        {
            // In-place refresh with updatevalue true, so existing equipped-list children are
            // reused instead of cleared.
            UpdateDate(true);
            latupdatedate = 0f;
        }
        base.OnUpdate();
    }
    protected override void OnHide()
    {
        // RefuseTreeActive is called only for disciples, the same condition UpdateDate requires.
        if (npc.IsDisciple)
            npc.PropertyMgr.Practice.RefuseTreeActive();
        // Removes the handlers registered in OnShowUpdate.
        EventMgr.Instance.RemoveEvent(g_emEvent.EquipUpdate, OnEquipUpdate);
        EventMgr.Instance.RemoveEvent(g_emEvent.EsotericaChanged, OnEquipUpdate);
    }
}
