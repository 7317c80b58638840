/*
 * Runs the start-of-game team creation window. An NpcRandomMechine's npcs array holds the starting
 * team, which the window shows as a button list, a property panel for the selected npc and a
 * rendered 3D model, and lets the player reroll, rename or hand-enter an npc. Slot-count events
 * raised while an npc is being generated are buffered in newslot under the randoming flag, then
 * applied by ClearNpcSolt. OnShowUpdate pauses the game, locks tutorial input and registers the
 * slot event, and OnHide undoes each of these and destroys the model view. Entering the game
 * assigns the NeedFix and NeedFix2 work kinds across the team before hiding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using XiaWorld.UI.InGame;
using XiaWorld;
using UnityEngine.Rendering;

public class Wnd_NpcGentrate : Window
{
    UI_NpcGenerate UIInfo;
    UI_NpcPropertyPanel PPanel;
    Dictionary<int, string[]> Names = new Dictionary<int, string[]>();
    Dictionary<int, int> Sexs = new Dictionary<int, int>();
    public NpcRandomMechine Mechine;
    /// <summary>
    /// Highest GetSkillEvaluate x per skill type across the current team, rebuilt by
    /// UpdateNpcsMaxSkillScore and handed to the property panel.
    /// </summary>
    Dictionary<g_emNpcSkillType, float> NpcsMaxSkillScore = new Dictionary<g_emNpcSkillType, float>();
    /// <summary>
    /// Characters trimmed from both ends of typed names in __clickInputNpc.
    /// </summary>
    char[] cs = new char[] {'\n','\0', '\t' };
    /// <summary>
    /// Work kinds that EnterGame gives to at most one npc each, chosen mainly by skill evaluation.
    /// </summary>
    List<g_emBehaviourWorkKind> NeedFix = new List<g_emBehaviourWorkKind>() { g_emBehaviourWorkKind.Build,
                                                                                  g_emBehaviourWorkKind.Cooking,
                                                                                  g_emBehaviourWorkKind.Mine,
                                                                                  g_emBehaviourWorkKind.Hunting,

                                                                                g_emBehaviourWorkKind.Plant,
                                                                                  g_emBehaviourWorkKind.Sew,
                                                                                  g_emBehaviourWorkKind.Smithing,
                                                                                  g_emBehaviourWorkKind.Treat,

                                                                              };

    /// <summary>
    /// Work kinds that EnterGame gives to the npc holding the fewest NeedFix assignments.
    /// </summary>
    List<g_emBehaviourWorkKind> NeedFix2 = new List<g_emBehaviourWorkKind>() { g_emBehaviourWorkKind.Cutoff };

    /// <summary>
    /// Story ids applied by InitData to reincarnated npcs, indexed by the npc's position in the old
    /// data.
    /// </summary>
    int[] OldStory = new int[] { 100007, 100008, 100009 };
    /// <summary>
    /// Countdown in seconds before OnUpdate rebuilds the model; the small starting value makes the
    /// first update build it almost at once.
    /// </summary>
    private float updateMod = 0.001f;
    /// <summary>
    /// Records whether this window paused MainManager, so OnHide resumes only a pause it made
    /// itself.
    /// </summary>
    private bool pause;
    Panel_NpcPropertyPanel NpcPropertyPanel;
    /// <summary>
    /// Read from the first OnShowUpdate argument; when true, EnterGame calls
    /// World.Instance.PlayerReady.
    /// </summary>
    public bool Frist;
    NpcView ModView;
    private Npc lastnpc;
    /// <summary>
    /// True only while Mechine.RandomNpc runs, so OnNpcSlotChanged buffers slot changes instead of
    /// applying them mid-generation.
    /// </summary>
    bool randoming;
    /// <summary>
    /// Net slot change buffered during generation; ClearNpcSolt(0) applies it and resets it to
    /// zero.
    /// </summary>
    int newslot;
    public static Wnd_NpcGentrate Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_NpcGentrate>();
        }
    }

    /// <summary>
    /// Builds the UI and hooks its buttons. The back button closes the map cameras before returning
    /// to the menu.
    /// </summary>
    protected override void OnInit()
    {
        UIInfo = UI_NpcGenerate.CreateInstance();
        base.contentPane = UIInfo;
        UIInfo.m_n67.onClickItem.Add(__clickSelectIndex);
        UIInfo.m_entergame.onClick.Add(__clickOK);
        UIInfo.m_back.onClick.Add(() =>
        {
            MapCamera.Instance.CloseCamaeras();
            GameWatch.Instance.Back2Menu();
        });
        NpcPropertyPanel = new Panel_NpcPropertyPanel(UIInfo.m_PropertyPanel);

        UIInfo.m_PropertyPanel.m_n48.onClick.Add(__clickRandom);
        UIInfo.m_PropertyPanel.m_Mode.SetSelectedIndex(0);
        UIInfo.m_PropertyPanel.m_n78.onClick.Add(__clickInputNpc);
        UIInfo.m_PropertyPanel.m_n76.onClick.Add(SetName);

        // The model texture shows NpcViewTex, the render target that UpdateMod points the preview
        // camera at.
        UIInfo.m_PropertyPanel.m_mod.texture = new FairyGUI.NTexture(RenderPool.Instance.NpcViewTex);
        modal = true;
        MakeFullScreen();
    }

    /// <summary>
    /// For each skill type from Fight up to _Count, keeps the largest evaluation x among all npcs,
    /// starting from 0. A skill where every npc scores negative therefore records 0; scores 12, 30
    /// and 7 record 30.
    /// </summary>
    void UpdateNpcsMaxSkillScore()
    {
        NpcsMaxSkillScore.Clear();
        for (g_emNpcSkillType i = g_emNpcSkillType.Fight; i < g_emNpcSkillType._Count; ++i)
        {
            float mxm = 0;
            foreach (Npc npc in Mechine.npcs)
            {
                float f = npc.PropertyMgr.SkillData.GetSkillEvaluate(i).x;
                if (f > mxm)
                {
                    mxm = f;
                }
            }
            NpcsMaxSkillScore[i] = mxm;
        }
        NpcPropertyPanel.SetUpdateNpcsMaxSkillScore(NpcsMaxSkillScore);
    }

    private void OnSexChange()
    {
    }

    private void OnNameChange()
    {
    }

    /// <summary>
    /// Renames the selected npc in place without rerolling it. Npcs with ComeNpc set or a
    /// SpecailDesc, which InitData gives reincarnated npcs, are refused.
    /// </summary>
    private void SetName()
    {
        if (Mechine.npcs[UIInfo.m_n67.selectedIndex].ComeNpc || !string.IsNullOrEmpty(Mechine.npcs[UIInfo.m_n67.selectedIndex].SpecailDesc))
        {
            Wnd_Message.Show(TFMgr.Get("轮回者不能改变姓名。"));
            return;
        }
        // The npc's current prefix and suffix are passed along with the callback. The callback
        // rejects a full name already used by another team member and text flagged by WordCheck.
        Wnd_InputNpc.Instance.InputName((f, l, n, sex) =>
        {
            var m = UIInfo.m_n67.selectedIndex;
            foreach (var item in Mechine.npcs)
            {
                if (item.PropertyMgr.PrefixName == f && item.PropertyMgr.SuffixName == l && item != Mechine.npcs[m])
                {
                    Wnd_Message.Show(TFMgr.Get("这个姓名已经存在了"));
                    return;
                }
            }
            if (GameUlt.WordCheck(f + l))
            {
                Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"));
                return;
            }

            Mechine.npcs[m].PropertyMgr.ChangeName(f, l);
            Mechine.npcs[m].SetName(null);
            NpcPropertyPanel.UpdateData(Mechine.npcs[m], true, true);
            // Passing false refreshes the button titles and tooltips without scheduling a model
            // rebuild, since only the name changed.
            UpdateHead(false);
        }, Mechine.npcs[UIInfo.m_n67.selectedIndex].PropertyMgr.PrefixName, Mechine.npcs[UIInfo.m_n67.selectedIndex].PropertyMgr.SuffixName);
    }

    /// <summary>
    /// Lets the player type a name, nickname and sex and regenerates the selected slot from them.
    /// This is blocked in newbee mode and when reincarnation data is present.
    /// </summary>
    private void __clickInputNpc()
    {
        if (GameWatch.Instance.NewbeeMode)
        {
            Wnd_Message.Show(TFMgr.Get("新人模式下不能改变角色，请直接进入游戏。"));
            return;
        }
        if (GameWatch.Instance.OldData != null)
        {
            Wnd_Message.Show(TFMgr.Get("轮回模式下不能改变角色，请直接进入游戏。"));
            return;
        }
        Wnd_InputNpc.Instance.Show((f, l, n, sex) =>
        {
            f = f.Trim(cs);
            l = l.Trim(cs);
            var m = UIInfo.m_n67.selectedIndex;
            foreach (var item in Mechine.npcs)
            {
                if (item.PropertyMgr.PrefixName == f && item.PropertyMgr.SuffixName == l && item != Mechine.npcs[m])
                {
                    Wnd_Message.Show(TFMgr.Get("这个姓名已经存在了"));
                    return;
                }
            }
            if (GameUlt.WordCheck(f + l))
            {
                Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"));
                return;
            }

            // The control characters are stripped so that the same typed values always produce the
            // same StableHash seed.
            var str = f + l + n + sex;//它应该是唯一的
            str = str.Replace("\n", "");
            str = str.Replace("\0", "");
            str = str.Replace("\t", "");
            // For the lead slot the team is first set to three slots, then ClearNpcSolt(0) applies
            // whatever slot changes the new lead raised during generation.
            if (m == 0)
            {
                ClearNpcSolt(3);
            }
            randoming = true;
            Npc npc = Mechine.RandomNpc(m, true, sex, GameUlt.StableHash(str), m == 0, f, l, true, false);
            if (m == 0)
            {
                ClearNpcSolt(0);
            }
            randoming = false;
            npc.Nick = n;
            // A new lead goes through RefreshNpcCount, which rebuilds the whole list because the
            // team size may have changed. Other slots refresh only the scores, panel and heads.
            if (m == 0)
            {
                npc.IsLead = true;
                RefreshNpcCount();
            }
            else
            {
                UpdateNpcsMaxSkillScore();

                NpcPropertyPanel.UpdateData(Mechine.npcs[m], true, true);
                UpdateHead();
            }
        });
    }

    /// <summary>
    /// Adds or removes slots until the team has count npcs, with 0 meaning the current length plus
    /// newslot. For example, length 3 with newslot -1 gives count 2 and diff -1, so RemoveNpcSlot
    /// is called once. newslot is then cleared.
    /// </summary>
    void ClearNpcSolt(int count = 0)
    {
        if (count == 0)
        {
            count = Mechine.npcs.Length + newslot;
        }
        var diff = count - Mechine.npcs.Length;
        var max = Mathf.Abs(diff);
        for (var i = 0; i < max; i++)
        {
            if (diff > 0)
            {
                Mechine.AddNpcSlot();
            }
            else
            {
                Mechine.RemoveNpcSlot();
            }
        }
        newslot = 0;
    }

    /// <summary>
    /// Turns every npc into a Worker, places them, and assigns jobs in three passes before
    /// optionally signalling PlayerReady and hiding.
    /// </summary>
    private void EnterGame()
    {
        foreach (var item in Mechine.npcs)
        {
            item.ChangeRank(g_emNpcRank.Worker);
        }
        Mechine.PutDownAllNpc();

        // First pass, skill-only: for each NeedFix kind with a linked skill, finds the npc with
        // the best evaluation, skipping banned skills and jobs. It records the kinds each npc
        // would win, for use later as a load estimate.
        var workFixDic = new Dictionary<int, List<g_emBehaviourWorkKind>>();
        for(int i = 0; i < NeedFix.Count; ++i)
        {
            var fix = NeedFix[i];
            if (GameDefine.BehaviourLinkSkill.ContainsKey(fix))
            {
                Npc maxNpc = null;
                float maxEva = -100;
                var st = GameDefine.BehaviourLinkSkill[fix];
                for (var j = 0; j < Mechine.npcs.Length; ++j)
                {
                    var npc = Mechine.npcs[j];
                    var skill = npc.PropertyMgr.SkillData.GetSkill(st);
                    if (skill.Ban)
                    {
                        continue;
                    }
                    if (npc.PropertyMgr.IsJobBan(fix))
                    {
                        continue;
                    }
                    var eva = npc.PropertyMgr.SkillData.GetSkillEvaluate(st).x;
                    if (eva > maxEva)
                    {
                        maxNpc = npc;
                        maxEva = eva;
                    }
                }

                if (maxNpc != null)
                {
                    if (workFixDic.ContainsKey(maxNpc.ID))
                    {
                        workFixDic[maxNpc.ID].Add(fix);
                    }
                    else
                    {
                        workFixDic[maxNpc.ID] = new List<g_emBehaviourWorkKind> { fix };
                    }
                }
            }
        }

        // Second pass: each kind is disabled on every npc and then enabled only on the winner of
        // an adjusted score. fixnpcs counts the kinds each npc actually received.
        var fixnpcs = new Dictionary<int, int>();
        for (var i = 0; i < NeedFix.Count; ++i)
        {
            var fix = NeedFix[i];
            if (GameDefine.BehaviourLinkSkill.ContainsKey(fix))
            {
                Npc maxNpc = null;
                float maxEva = -100;
                var st = GameDefine.BehaviourLinkSkill[fix];
                for (var j = 0; j < Mechine.npcs.Length; ++j)
                {
                    var npc = Mechine.npcs[j];
                    npc.JobEngine.ChangeBehaviourEnable(fix, false);
                    var skill = npc.PropertyMgr.SkillData.GetSkill(st);
                    if (skill.Ban)
                    {
                        continue;
                    }
                    if (npc.PropertyMgr.IsJobBan(fix))
                    {
                        continue;
                    }
                    var eva = npc.PropertyMgr.SkillData.GetSkillEvaluate(st).x;
                    // Adjusted score is the evaluation plus Love times 3 plus a random
                    // World.RandomRange(-10, 10) offset, so close candidates can swap.
                    eva = eva + skill.Love * 3 + World.RandomRange(-10, 10);
                    List<g_emBehaviourWorkKind> oldjob = null;
                    // An npc that won other kinds in the first pass but not this one loses 5 per
                    // first-pass kind beyond three. For example, five such kinds gives (5 - 3) * 5
                    // = 10.
                    if (workFixDic.TryGetValue(npc.ID, out oldjob) && !oldjob.Contains(fix))
                    {
                        eva -= Mathf.Max(0, (oldjob.Count - 3)) * 5;
                    }
                    if (eva > maxEva)
                    {
                        maxNpc = npc;
                        maxEva = eva;
                    }
                }

                // If every candidate is banned or scores -100 or less, maxNpc stays null and the
                // kind remains disabled for everyone.
                if (maxNpc != null)
                {
                    maxNpc.JobEngine.ChangeBehaviourEnable(fix);
                    if (fixnpcs.ContainsKey(maxNpc.ID))
                    {
                        fixnpcs[maxNpc.ID]++;
                    }
                    else
                    {
                        fixnpcs[maxNpc.ID] = 1;
                    }
                }
            }
        }

        // Third pass: each NeedFix2 kind goes to the npc with the fewest second-pass assignments,
        // with ties going to the earliest. Npcs with none count as 999, which never beats the
        // starting minimum of 999, so only npcs that already hold a job can win.
        foreach (var fix in NeedFix2)
        {
            Npc maxNpc = null;
            int minN = 999;
            for (var j = 0; j < Mechine.npcs.Length; ++j)
            {
                var npc = Mechine.npcs[j];
                npc.JobEngine.ChangeBehaviourEnable(fix, false);
                if (npc.PropertyMgr.IsJobBan(fix))
                {
                    continue;
                }
                int wn = 999;
                if (fixnpcs.ContainsKey(npc.ID))
                {
                    wn = fixnpcs[npc.ID];
                }
                if (wn < minN)
                {
                    maxNpc = npc;
                    minN = wn;
                }
            }
            if (maxNpc != null)
            {
                maxNpc.JobEngine.ChangeBehaviourEnable(fix);
                if (fixnpcs.ContainsKey(maxNpc.ID))
                {
                    fixnpcs[maxNpc.ID]++;
                }
                else
                {
                    fixnpcs[maxNpc.ID] = 1;
                }
            }
        }
        if (Frist)
        {
            World.Instance.PlayerReady();
        }
        Resources.UnloadUnusedAssets();
        Hide();
    }

    /// <summary>
    /// QuickEnter skips every prompt. Otherwise, if the lead has no experience and no reincarnation
    /// data is present, a dialog must be answered "1" before the team-size check.
    /// </summary>
    public void __clickOK( EventContext context = null)
    {
        if (WorldDebugValue.QuickEnter)
        {
            EnterGame();
            return;
        }
        if (UIInfo.m_NeedEPoint.visible && GameWatch.Instance.OldData == null)
        {
            Wnd_Message.Show(TFMgr.Get("主要角色未选择经历,确定要直接进入游戏吗？"), 2, (rs) =>
            {
                if (rs == "1")
                {
                    ConfirmTeamSizeThenEnter();
                }
            });
        }
        else
        {
            ConfirmTeamSizeThenEnter();
        }
    }

    /// <summary>
    /// Only players with a NewCount of 3 or less are warned, and only about teams smaller than 2 or
    /// larger than 4. Answering "1" enters anyway, and without a warning the game is entered
    /// directly.
    /// </summary>
    private void ConfirmTeamSizeThenEnter()
    {
        var s = string.Empty;
        if (GlobleDataMgr.Instance.NewCount <= 3)
        {
            if (Mechine.npcs.Length < 2)
            {
                s = TFMgr.Get("初始人员偏少，可能会因为人手的不足带来生存的压力。");
            }
            if (Mechine.npcs.Length > 4)
            {
                s = TFMgr.Get("初始人员偏多，可能会因为物资不够而带来生存的压力。");
            }
        }
        if (s != string.Empty)
        {
            Wnd_Message.Show($"{s}{TFMgr.Get("\n因为你尚未完全熟悉游戏,建议使用二到四人开局。\n要直接进入吗？")}", 2, (rs) =>
            {
                if (rs == "1")
                {
                    EnterGame();
                }
            });
        }
        else
        {
            EnterGame();
        }
    }

    /// <summary>
    /// Rebuilds the list and panels from the same machine through InitData.
    /// </summary>
    public void RefreshNpcCount()
    {
        InitData(Mechine);
    }

    /// <summary>
    /// Stores the machine, fills the team for newbee or reincarnation mode, then rebuilds the
    /// button list with slot 0 as lead and selected.
    /// </summary>
    public void InitData(NpcRandomMechine mechine)
    {
        Mechine = mechine;
        if (GameWatch.Instance.NewbeeMode)
        {

            // Newbee mode generates four fixed npcs from GameDefine.NewbeeNpcs entries laid out as
            // sex, name and suffix, each seeded from its own name and sex.
            for (var i = 0; i < 4; ++i)
            {
                randoming = true;
                var ns = GameDefine.NewbeeNpcs[i];
                var name = ns[1];
                var sname = ns[2];
                var s = (g_emNpcSex)int.Parse(ns[0]);
                var str = name + sname + s;//它应该是唯一的
                str = str.Replace("\n", "");
                str = str.Replace("\0", "");
                str = str.Replace("\t", "");
                var npc = Mechine.RandomNpc(i, true, (g_emNpcSex)int.Parse(ns[0]), GameUlt.StableHash(str), i == 0, ns[1], ns[2]);
                randoming = false;
                if (i == 0)
                {
                    // Once the lead exists the team is forced to four slots, so indexes 1 to 3 are
                    // valid for the later iterations.
                    ClearNpcSolt(4);
                }
                if (i == 0)
                {
                    npc.IsLead = true;
                }
            }
        }
        else if (GameWatch.Instance.OldData != null)//注入特定的npc
        {
            // Each old npc keeps its prefix name with a random suffix. It gets a Reincarnation
            // relation naming its former self, a SpecailDesc and the matching OldStory entry.
            var oldnpcs = GameWatch.Instance.OldData.Npcs;
            for (var i = 0; i < oldnpcs.Count; ++i)
            {
                randoming = true;
                var oldnpc = oldnpcs[i];
                var name = oldnpc.pname;
                var suffix = NpcMgr.Instance.GetRandomSuffixName("Human", oldnpc.sex);
                var s = oldnpc.sex;
                var str = name + suffix + s;//它应该是唯一的
                str = str.Replace("\n", "");
                str = str.Replace("\0", "");
                str = str.Replace("\t", "");
                var npc = Mechine.RandomNpc(i, true, oldnpc.sex, GameUlt.StableHash(str), i == 0, name, suffix, false, i == 0);
                npc.PropertyMgr.RelationData.AddOrEditorNameCacheData(s, "Reincarnation", oldnpc.pname, oldnpc.sname, 0, 0, false, false);
                npc.SpecailDesc = string.Format(TFMgr.Get("{0}{1}的转世"), oldnpc.pname, oldnpc.sname);
                npc.PropertyMgr.EffectStory(NpcMgr.Instance.GetStory(OldStory[i]), false);
                randoming = false;
                if (i == 0)
                {
                    // After the lead is generated the team is sized to the old npc count, so every
                    // later index has a slot.
                    ClearNpcSolt(oldnpcs.Count);
                }
                if (i == 0)
                {
                    npc.IsLead = true;
                }
            }
        }


        // Buttons are returned to the pool and re-added, one per npc, so the list always matches
        // npcs.Length.
        UIInfo.m_n67.RemoveChildrenToPool();
        for (var i = 0; i < Mechine.npcs.Length; ++i)
        {
            var btn = UIInfo.m_n67.AddItemFromPool();
            btn.asButton.title = Mechine.npcs[i].GetName();
            if (i == 0)
            {
                Mechine.npcs[i].IsLead = true;
            }
        }
        UIInfo.m_n67.selectedIndex = 0;
        UpdateHead();
        UpdateNpcsMaxSkillScore();
        NpcPropertyPanel.UpdateData(Mechine.npcs[0]);
    }

    /// <summary>
    /// Refreshes every button's title, lead mark and tooltip. With mod true it also shows the
    /// loading marker and schedules a model rebuild 0.2 seconds later through OnUpdate.
    /// </summary>
    private void UpdateHead(bool mod = true)
    {
        var npc = Mechine.npcs[UIInfo.m_n67.selectedIndex];
        if (mod)
        {
            updateMod = 0.2f;
            UIInfo.m_loading.visible = true;
        }
        for (var i = 0; i < Mechine.npcs.Length; ++i)
        {
            var child = UIInfo.m_n67.GetChildAt(i) as UI_WndBnt_NpcGenerate;
            var npc2 = Mechine.npcs[i];
            child.title = npc2.Name;
            child.m_Mode.selectedIndex = npc2.IsLead ? 1 : 0;

            //感情基础,
            var relation = npc.PropertyMgr.RelationData.GetRelationData(npc2);
            if (relation != null)
            {
                var value = 0f;
                var s = string.Empty;
                foreach (var labels in relation.FavourLables)
                {
                    for (var j = 0; j < labels.Value.Count; j++)
                    {
                        var label = labels.Value[j];

                        // GetRealDef receives the running total, so a label's effective definition
                        // can depend on the labels summed before it.
                        var def = label.def.GetRealDef(value);
                        if (def.Value != 0)
                        {
                            value += def.Value;

                            var ext = string.Empty;
                            if (!string.IsNullOrEmpty(label.ExTxt))
                            {
                                ext = "(" + label.ExTxt + ")";
                            }
                            // Positive values get a plus sign and negatives keep their minus, so 5
                            // shows as "+5" and -3 as "-3". Zero-valued definitions are skipped
                            // entirely.
                            s += $"[{GameDefine.GetFixedStory(npc, def.DisplayName, npc2, label.ExTxt)}] {(def.Value > 0 ? "+": string.Empty)}{def.Value}\n";
                        }
                    }
                }

                s = string.Format(TFMgr.Get("{0}与{1}感情基础\n{2}"), npc.GetName(), npc2.GetName(), s);
                child.tooltips = s;
            }
            else
            {
                child.tooltips = string.Empty;
            }
        }
    }

    /// <summary>
    /// Creates the NpcShow preview once, sending its camera to NpcViewTex and subscribing
    /// OnRenderFinished. Each call hides the model, scales it to npc.Scale, flags a rebuild and
    /// closes the panel's door animation until rendering finishes.
    /// </summary>
    private void UpdateMod(int index)
    {
        var npc = Mechine.npcs[index];
        if (ModView == null)
        {
            var nd = UnityEngine.Object.Instantiate(Resources.Load("NpcShow")) as GameObject;
            nd.transform.localPosition = Vector3.zero;
            nd.transform.localScale = Vector3.one;
            nd.GetComponentInChildren<Camera>().targetTexture = RenderPool.Instance.NpcViewTex;
            ModView = nd.AddComponent<NpcView>();
            ModView.OnRenderFinished += OnRenderFinished;
            ModView.JustShow = true;
            ModView.RotHandle = ModView.transform;
            ModView.ShadowHandle = ModView.transform;
        }

        ModView.SetLayer(0);
        ModView.SetVisable(false);
        ModView.transform.localScale = Vector3.one * npc.Scale;
        ModView.npc = npc;
        ModView.needUpdateMod = true;
        NpcPropertyPanel.PlayDoorAni(false);
    }

    /// <summary>
    /// Reveals the finished model, plays Idle with IsF set to 1 for a female logic sex and 0
    /// otherwise, resets skin materials to white, hides the loading marker and opens the door
    /// animation.
    /// </summary>
    void OnRenderFinished()
    {
        ModView.SetVisable(true);
        var sex = ModView.npc.GetLogicSex() == g_emNpcSex.Female ? 1 : 0;
        ModView.DoPlayAnimation("Idle", 0f);
        ModView.SetAniFloat("IsF", sex);
        ModView.ForeachSkinRenders(r =>
        {
            r.sharedMaterial.color = Color.white;
        });
        ModView.SetLayer(10);
        UIInfo.m_loading.visible = false;
        NpcPropertyPanel.PlayDoorAni();
    }

    /// <summary>
    /// The npc index is the clicked button's position in the list, which matches npcs because
    /// InitData builds the list in the same order.
    /// </summary>
    private void __clickSelectIndex(EventContext context)
    {
        var item = (GButton)context.data;
        var index = UIInfo.m_n67.GetChildIndex(item);
        NpcPropertyPanel.UpdateData(Mechine.npcs[index]);
        UpdateHead();
    }

    /// <summary>
    /// Same mode restrictions as manual input, then rerolls the selected slot.
    /// </summary>
    private void __clickRandom(EventContext context)
    {
        if (GameWatch.Instance.NewbeeMode)
        {
            Wnd_Message.Show(TFMgr.Get("新人模式下不能改变角色，请直接开始游戏。"));
            return;
        }
        if (GameWatch.Instance.OldData != null)
        {
            Wnd_Message.Show(TFMgr.Get("轮回模式下不能改变角色，请直接进入游戏。"));
            return;
        }
        var index = UIInfo.m_n67.selectedIndex;
        RandomNpc(index);
    }
    /// <summary>
    /// Rerolling slot 0 resizes the team to three, applies buffered slot changes and rebuilds the
    /// list. Other slots are rerolled alone and only the scores, panel and heads are refreshed.
    /// </summary>
    public void RandomNpc(int index)
    {
        if (index == 0)
        {
            ClearNpcSolt(3);
        }
        randoming = true;
        var npc = Mechine.RandomNpc(index);
        randoming = false;
        if (index == 0)
        {
            ClearNpcSolt(0);
        }
        if (index == 0)
        {
            npc.IsLead = true;
        }
        if (index == 0)
        {
            RefreshNpcCount();
        }
        UpdateNpcsMaxSkillScore();
        NpcPropertyPanel.UpdateData(Mechine.npcs[index]);
        UpdateHead();
    }

    /// <summary>
    /// Unsubscribes before destroying the preview object, resumes the game only if this window
    /// paused it, unlocks input, drops the slot event and restores the far clip plane to 1000.
    /// </summary>
    protected override void OnHide()
    {
        if (ModView != null)
        {
            ModView.OnRenderFinished -= OnRenderFinished;
            UnityEngine.Object.Destroy(ModView.gameObject);
            ModView = null;
        }
        if (pause)
        {
            MainManager.Instance.Play();
            pause = false;
        }
        if (TeachExMgr.Instance != null)
        {
            TeachExMgr.Instance.UnLockInput();
        }
        EventMgr.Instance.RemoveEvent(g_emEvent.NpcSlotChanged, OnNpcSlotChanged);
        if (MapCamera.Instance != null)
        {
            MapCamera.Instance.MainCamera.farClipPlane = 1000;
        }
        base.OnHide();
    }


    protected override void OnShown(params object[] objs)
    {
        base.OnShown(objs);
        BringToFront();
    }

    /// <summary>
    /// Counts down updateMod and rebuilds the selected model once it reaches zero. Every frame it
    /// also shows the experience warning while the lead has no experiences.
    /// </summary>
    protected override void OnUpdate()
    {
        if(updateMod > 0)
        {
            updateMod -= Time.deltaTime;
            if(updateMod <= 0)
            {
                updateMod = 0;
                UpdateMod(UIInfo.m_n67.selectedIndex);
            }
        }
        UIInfo.m_NeedEPoint.visible = Mechine.npcs[0].PropertyMgr.ExperienceList.Count == 0;
        base.OnUpdate();
    }

    /// <summary>
    /// Resets the per-show state and takes Frist from the first argument. It pauses the game once,
    /// locks tutorial input and shrinks the main camera's far clip plane until OnHide restores it.
    /// </summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        base.OnShowUpdate(objs);
        Names.Clear();
        Sexs.Clear();
        Frist = false;
        if (objs.Length > 0)
        {
            Frist = (bool)objs[0];
        }
        if (!pause)
        {
            MainManager.Instance.Pause();
            pause = true;
        }
        TeachExMgr.Instance.LockInput();
        MapCamera.Instance.MainCamera.farClipPlane = 0.31f;

        EventMgr.Instance.RegisterEvent(g_emEvent.NpcSlotChanged, OnNpcSlotChanged);
    }

    /// <summary>
    /// objs[0] is a signed slot change. During generation it is added to newslot; otherwise it is
    /// applied immediately one slot at a time, so -2 calls RemoveNpcSlot twice.
    /// </summary>
    void OnNpcSlotChanged(Thing t, object[] objs)
    {
        var c = (int)objs[0];
        if(randoming)
        {
            newslot += c;
        }
        else
        {
            var max = Mathf.Abs(c);
            for (var i = 0; i < max; i++)
            {
                if (c > 0)
                {
                    Mechine.AddNpcSlot();
                }
                else
                {
                    Mechine.RemoveNpcSlot();
                }
            }
        }
    }
}
