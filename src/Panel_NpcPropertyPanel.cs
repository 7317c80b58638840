using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// An npc's properties on the new-game page: name, sex, age and race, the five base values and
/// the potential, the skills (a star marks the best among the candidates), the features and the
/// works the npc can't do. The "door" transition plays when the npc shown changes.
/// </summary>
public class Panel_NpcPropertyPanel : Panel_Base
{
    private UI_NpcPropertyPanel Panel;

    private Npc npc;

    /// <summary>The best skill score among all candidates, per skill.</summary>
    private Dictionary<g_emNpcSkillType, float> MaxSkillScore = new Dictionary<g_emNpcSkillType, float>();

    public Panel_NpcPropertyPanel(UI_NpcPropertyPanel p)
    {
        Panel = p;
    }

    public void SetUpdateNpcsMaxSkillScore(Dictionary<g_emNpcSkillType, float> scores)
    {
        MaxSkillScore = scores ?? new Dictionary<g_emNpcSkillType, float>();
        if (npc != null)
            UpdateSkills();
    }

    /// <summary>Shows n. name and skills: only those parts are refreshed for the npc already shown.</summary>
    public void UpdateData(Npc n, bool name = false, bool skills = false)
    {
        bool all = n != npc || (!name && !skills);
        npc = n;
        if (npc == null)
            return;
        if (all || name)
            UpdateName();
        if (all || skills)
            UpdateSkills();
        if (all)
        {
            UpdateFive();
            UpdateFeatures();
            UpdateCantDo();
        }
    }

    /// <summary>The door closes over the model (false) or opens on the new one (true).</summary>
    public void PlayDoorAni(bool open = true)
    {
        if (open)
            Panel.m_door.Play();
        else
            Panel.m_door.PlayReverse();
    }

    void UpdateName()
    {
        Panel.m_name.text = npc.GetName();
        string sex = npc.Sex == g_emNpcSex.Female ? TFMgr.Get("女") : (npc.Sex == g_emNpcSex.Male ? TFMgr.Get("男") : string.Empty);
        Panel.m_desc.text = string.Format(TFMgr.Get("{0} {1:N0}岁 {2}"), sex, npc.Age, npc.Race.DisplayName);
    }

    void UpdateFive()
    {
        var five = new[] { Panel.m_n80.m_n91, Panel.m_n80.m_n92, Panel.m_n80.m_n93, Panel.m_n80.m_n94, Panel.m_n80.m_n95, Panel.m_n80.m_n96 };
        for (int i = 0; i < 5; i++)
        {
            var t = (g_emNpcBasePropertyType)i;
            float v = npc.PropertyMgr.BaseData.GetValue(t);
            five[i].title = string.Format("{0:N0}", v);
            five[i].tooltips = string.Format("{1}:{2:F2}\n{0}", GameDefine.BasePDesc[i], GameDefine.GetBasePropertyName(t), v);
        }
        float p = npc.PropertyMgr.Practice.Potential;
        five[5].title = string.Format("{0:N0}", p);
        five[5].tooltips = string.Format(TFMgr.Get("{1}:{2:F2}\n{0}"), GameDefine.BasePDesc[5], TFMgr.Get("总值"), p);
    }

    void UpdateSkills()
    {
        GList list = Panel.m_skills;
        list.RemoveChildrenToPool();
        // Fight to Drug are the skills a new npc is judged by, as the new-game page counts them.
        for (g_emNpcSkillType i = g_emNpcSkillType.Fight; i < g_emNpcSkillType._Count; ++i)
        {
            float v = npc.PropertyMgr.SkillData.GetSkillEvaluate(i).x;
            bool best = MaxSkillScore.TryGetValue(i, out float max) && max > 0f && v >= max;
            var item = list.AddItemFromPool();
            item.text = string.Format("{0} {1:N0}{2}", GameDefine.GetSkillName(i, false), v, best ? "★" : string.Empty);
            item.tooltips = GameDefine.GetSkillDesc(i, npc);
        }
    }

    void UpdateFeatures()
    {
        GList list = Panel.m_features;
        list.RemoveChildrenToPool();
        foreach (var feat in npc.PropertyMgr.FeatureList)
        {
            if (feat.HideInUI > 0)
                continue;
            var item = (UI_FeatureItem)list.AddItemFromPool();
            item.title = feat.DisplayName;
            item.tooltips = GameDefine.GetFixedStory(npc, feat.Desc);
            item.m_Mode.selectedIndex = 0;
        }
    }

    void UpdateCantDo()
    {
        GList list = Panel.m_cantdo;
        list.RemoveChildrenToPool();
        foreach (var kv in npc.PropertyMgr.BanJobMap)
        {
            if (kv.Value <= 0)
                continue;
            var item = list.AddItemFromPool();
            item.text = GameDefine.GetWorkName(kv.Key);
        }
    }
}
