/*
 * Shows an NPC's profile: race name, age and lifespan, comfort and tolerance temperatures, vision,
 * speed, hit and dodge chances, a radar graph of five base stats plus potential, skill bars, and a
 * list of backstories, relations and traits. UpdateData stores the NPC and fills everything,
 * calling UpdateSkill for the skills. While the panel is shown, property-change events for that
 * NPC rerun UpdateData, while health-change events refresh only the skills. The radar view is
 * created on the first UpdateData and reused after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Panel_NpcInfoPanel : Panel_Base
{
    /// <summary>
    /// Skill order for non-disciples; position i here drives row i of the skill list.
    /// </summary>
    static g_emNpcSkillType[] skills = new g_emNpcSkillType[]
    {
        g_emNpcSkillType.Mining,
        g_emNpcSkillType.Farming,
        g_emNpcSkillType.Building,
        g_emNpcSkillType.Manual,
        g_emNpcSkillType.SocialContact,
        g_emNpcSkillType.Art,
        g_emNpcSkillType.Cooking,
        g_emNpcSkillType.Medicine,
        g_emNpcSkillType.Fight,
        g_emNpcSkillType.Qi,
        g_emNpcSkillType.DouFa,
        g_emNpcSkillType.DanQi,
        g_emNpcSkillType.Fabao,
        g_emNpcSkillType.FightSkill,
        g_emNpcSkillType.Barrier,
    };

    /// <summary>
    /// Shorter skill order used for disciples; rows past its length are hidden.
    /// </summary>
    static g_emNpcSkillType[] Dskills = new g_emNpcSkillType[]
    {
        g_emNpcSkillType.Fight,
        g_emNpcSkillType.SocialContact,
        g_emNpcSkillType.Art,
        g_emNpcSkillType.Qi,
        g_emNpcSkillType.Manual,
        g_emNpcSkillType.Medicine,
        g_emNpcSkillType.Fabao,
        g_emNpcSkillType.FightSkill,
        g_emNpcSkillType.Barrier,
    };

    List<g_emNpcSkillType> WorkNotHave = new List<g_emNpcSkillType>() { g_emNpcSkillType.Cooking, g_emNpcSkillType.Building, g_emNpcSkillType.Farming, g_emNpcSkillType.Mining, g_emNpcSkillType.DouFa, g_emNpcSkillType.DanQi };

    StarofDavid SoDObj;
    UI_panel_NpcInfo Panel;
    Npc npc;

    public Panel_NpcInfoPanel(UI_panel_NpcInfo p)
    {
        Panel = p;
        // Hidden rows then take no space, which matters when the disciple array has fewer skills
        // than there are rows.
        Panel.m_n98.foldInvisibleItems = true;
    }

    public override void OnShow(object[] objs = null)
    {
        EventMgr.Instance.RegisterEvent(g_emEvent.NpcHealthChanged, OnNpcHealthChanged);
        EventMgr.Instance.RegisterEvent(g_emEvent.NpcPropertyChange, OnNpcPropertyChange);
    }

    void OnNpcHealthChanged(Thing t, object[] objs)
    {
        if (t != npc) return;
        UpdateSkill();
    }

    void OnNpcPropertyChange(Thing t, object[] objs)
    {
        if (t != npc) return;
        UpdateData(npc);
    }

    public override void OnHide()
    {
        EventMgr.Instance.RemoveEvent(g_emEvent.NpcHealthChanged, OnNpcHealthChanged);
        EventMgr.Instance.RemoveEvent(g_emEvent.NpcPropertyChange, OnNpcPropertyChange);
    }


    string GetTip(GObject gobj, object obj)
    {
        g_emNpcSkillType data = (g_emNpcSkillType)obj;

        return GameDefine.GetSkillDesc(data, npc);
    }

    void UpdateSkill()
    {
        // The list is visible only for the Wisdom race, but its rows are still filled for other
        // races.
        Panel.m_n98.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
        var s = npc.IsDisciple ? Dskills : skills;
        Panel.m_n98.layout = npc.IsDisciple ? ListLayoutType.FlowHorizontal : ListLayoutType.FlowVertical;
        for (int i = 0; i < Panel.m_n98.numItems; i++)
        {
            var item = Panel.m_n98.GetChildAt(i) as UI_SkillProgressBarDouble;
            // Rows beyond the chosen array's length are hidden, so the list can hold more rows
            // than either array has entries.
            if (i >= s.Length)
            {
                item.visible = false;
                continue;
            }

            g_emNpcSkillType key = s[i];

            item.visible = true;
            var v = npc.PropertyMgr.SkillData.GetSkillEvaluate(key);
            NpcSkillData.NpcSkillUnit skill = npc.PropertyMgr.SkillData.GetSkill(key);
            // Without skill data the row is left as it was, apart from being made visible.
            if (skill == null)
                continue;
            // The evaluation's y sets the main bar against a max of 50, while x drives the second
            // bar as x / 50 clamped to 0..1 and also sets the level text: x = 20 gives a scale of
            // 0.4, and x = 75 gives 1.
            item.value = v.y;
            item.max = 50;
            item.m_bar2.scaleX = Mathf.Clamp(v.x / 50f, 0, 1);
            item.SetTooltip(GetTip, key);

            item.m_level.text = string.Format("{0:N0}", v.x);
            item.m_text.text = GameDefine.GetSkillName(key, npc.IsDisciple);
            item.m_icon.url = GameDefine.GetSkillIcon(key, npc.IsDisciple);
            item.m_Love.SetSelectedIndex(skill.Love);
            item.m_Ban.SetSelectedIndex(skill.Ban ? 1 : 0);
            // 技能被禁用时
            if (skill.Ban)
            {
                // Because these run last, they override the love index, bar value and level set
                // above, so the row shows an empty bar and a dash.
                item.m_Love.SetSelectedIndex(0);
                item.value = 0;
                item.m_level.text = "-";
            }
        }
    }

    public void UpdateData(Npc n)
    {
        npc = n;
        RaceDef race = npc.Race;
        // The title is the race's name for the NPC's sex, not a personal name.
        string name = npc.Sex == g_emNpcSex.Female ? race.FemaleName : race.MaleName;
        Panel.m_n81.title = name;

        Panel.m_n85.title = string.Format("{0:N0}", npc.Age);
        // For disciples, the lifespan shown is never below the current age: MaxAge 80.6 with Age
        // 92.3 shows 92. Others show a placeholder.
        Panel.m_n87.title = npc.IsDisciple ? Mathf.FloorToInt(Mathf.Max(npc.MaxAge, npc.Age)).ToString() : "??";
        Panel.m_n131.title = npc.IsDisciple ? npc.PropertyMgr.Practice.GetDaoHang(true).ToString() : "-";

        float min = npc.GetProperty("ComfyTMin");
        float max = npc.GetProperty("ComfyTMax");
        float tmin = npc.GetProperty("ToleranceTMin");
        float tmax = npc.GetProperty("ToleranceTMax");
        Panel.m_n101.title = string.Format(TFMgr.Get("{0:N0}℃至{1:N0}℃"), min, max);
        Panel.m_n116.title = string.Format(TFMgr.Get("{0:N0}℃至{1:N0}℃"), tmin, tmax);

        Panel.m_n119.title = string.Format(TFMgr.Get("{0:N1}米"),npc.GetProperty("VisionRadius"));
        Panel.m_n122.title = string.Format(TFMgr.Get("{0:N1}米"), npc.PropertyMgr.GetProperty("MoveSpeed",true,false));

        Panel.m_n125.title = string.Format("{0:P0}", npc.GetProperty("NpcFight_BaseHitChance"));
        Panel.m_n128.title = string.Format("{0:P0}", npc.GetProperty("NpcFight_BaseDodgeChance"));
        // Six radar values: the first five base properties scaled by a tenth, so 7.5 becomes 0.75,
        // and in slot 5 the potential converted for the UI.
        float[] values = new float[6];
        for (int i = 0; i < 5; i++)
        {
            float v = npc.PropertyMgr.BaseData.GetValue((g_emNpcBasePropertyType)i);
            values[i] = v / 10;
        }
        float potential = npc.PropertyMgr.Practice.Potential;
        values[5] = GameDefine.Potential2UiValue(potential);
        UI_TxtFive[] titems = new UI_TxtFive[] { Panel.m_n89.m_n91, Panel.m_n89.m_n92, Panel.m_n89.m_n93, Panel.m_n89.m_n94, Panel.m_n89.m_n95, Panel.m_n89.m_n96 };
        // The loop stops at Length - 1, so only the five base items get tooltips here; the sixth,
        // potential, is set below with its base and added parts.
        for (int i = 0; i < titems.Length - 1; i++)
        {
            var bkind = (g_emNpcBasePropertyType)i;
            float v = npc.PropertyMgr.BaseData.GetValue(bkind);
            titems[i].tooltips = string.Format("{1}:{2:F2}\n{0}", GameDefine.BasePDesc[i], GameDefine.GetBasePropertyName(bkind), v);
        }
        titems[5].tooltips = string.Format(TFMgr.Get("{1}:{2:F2}\n(先天:{3:F2} 后天:{4:F2})\n{0}"), GameDefine.BasePDesc[5],
            TFMgr.Get("总值"), potential, npc.PropertyMgr.Practice.PotentialBase,npc.GetProperty("PotentialOfBasepracticeAddValue"));



        // The radar view is built, wrapped and attached to the graph only once; later calls only
        // feed it new values.
        if (SoDObj == null)
        {
            SoDObj = StarofDavid.NewView(new Color32(255, 142, 0, 230), 1.0f);
            SoDObj.transform.localPosition = Vector3.zero;
            SoDObj.transform.localScale = Vector3.one * 60;
            GoWrapper obj = new GoWrapper(SoDObj.gameObject);
            Panel.m_n89.m_FiveBase.asGraph.SetNativeObject(obj);
        }
        // Potential is capped at 1 before drawing, while the base values are passed as they are.
        values[5] = Mathf.Min(1, values[5]);
        SoDObj.UpdateData(values, null);

        UpdateSkill();
        // Entries are rebuilt from the pool in a fixed order: backstories with mode 2, then
        // relations with mode 1, then visible traits with mode 0.
        Panel.m_n99.RemoveChildrenToPool();
        foreach (NpcBackstoryData back in npc.PropertyMgr.BackStory)
        {
            if (back == null)
                continue;
            var cs = Panel.m_n99.AddItemFromPool() as UI_FeatureItem;
            cs.title = back.Name;
            // Escaped \n sequences in the description become real line breaks before the story
            // text is filled in for this NPC and the logic description is appended.
            cs.tooltips = GameDefine.GetFixedStory(npc, string.IsNullOrEmpty(back.Desc) ? string.Empty : back.Desc.Replace("\\n", "\n")) + GameDefine.GetBackStoryLogicDesc(back);
            cs.m_Mode.selectedIndex = 2;
        }
        foreach (var kv in npc.PropertyMgr.RelationData.m_mapRelationShips)
        {
            NpcRelationDef def = NpcMgr.Instance.GetRelationDef(kv.Key);
            // The key's relation is swapped for its opposite, and that def decides both hiding and
            // the name, so each title reads as the other NPC's relation to this one.
            def = NpcMgr.Instance.GetRelationDef(def.Opposite);
            if (def.Hide > 0) continue;
            for (int i = 0; i < kv.Value.Count; i++)
            {
                Npc other = kv.Value[i];
                if (other == null) continue;
                var cs = Panel.m_n99.AddItemFromPool() as UI_FeatureItem;
                cs.title = string.Format(TFMgr.Get("{0}的{1}"), other.GetName(), def.GetRelationName(other, npc));
                cs.tooltips = string.Format(TFMgr.Get("{0}是{1}"), npc.GetName(), cs.title);
                cs.m_Mode.selectedIndex = 1;
            }
        }
        for (int i = 0; i < npc.PropertyMgr.FeatureList.Count; i++)
        {
            var feat = npc.PropertyMgr.FeatureList[i];
            if (feat.HideInUI > 0) continue;
            var cs = Panel.m_n99.AddItemFromPool() as UI_FeatureItem;
            cs.title = feat.DisplayName;
            cs.tooltips = GameDefine.GetFixedStory(npc, feat.Desc);
            cs.m_Mode.selectedIndex = 0;
        }
    }
}
