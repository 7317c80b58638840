/*
 * Shows one of two pages of the school window, chosen by whether the school is founded, and
 * refreshes it each time the window opens or the school has just been founded. The founding button
 * opens a naming dialog. Its callback ignores an empty name; otherwise it stores the picked name
 * as prefix and the name plus suffix as full name, then creates the school. UpdateData fills the
 * founded page from SchoolMgr: titles, counts and score, then three pooled lists of gongs, tangs
 * and related schools.
 */
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The school window. Before the school is founded (Mode 0) it offers to found it under a name the
/// player picks; after (Mode 1) it shows the school's level, prestige, score, disciples, gongs,
/// tangs and its relations with the other schools.
/// </summary>
public class Wnd_School : Window
{
    private UI_WindowSchool UIInfo;

    public static Wnd_School Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_School>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowSchool.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_create.title = TFMgr.Get("创建门派");
        UIInfo.m_create.onClick.Add(OnClickCreate);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UpdateData();
        Center();
    }

    void OnClickCreate()
    {
        Wnd_Message.ShowSchoolNamed((name, suffix) =>
        {
            if (string.IsNullOrEmpty(name))
                return;
            SchoolMgr.Instance.Prefix = name;
            SchoolMgr.Instance.Name = name + suffix;
            SchoolMgr.Instance.CreateSchool();
            // The callback may run after the window was closed, so the redraw happens only while
            // it is showing.
            if (isShowing)
                UpdateData();
        });
    }

    void UpdateData()
    {
        SchoolMgr school = SchoolMgr.Instance;
        UIInfo.m_Mode.selectedIndex = school.Created ? 1 : 0;
        if (!school.Created)
        {
            UIInfo.m_frame.title = TFMgr.Get("门派");
            UIInfo.m_createtip.text = TFMgr.Get("你的势力还没有名号。创建门派以后才能招收内门弟子。");
            return;
        }
        UIInfo.m_frame.title = school.Name;
        // Level and prestige texts come from lookup tables, and a value with no entry leaves the
        // title empty.
        UIInfo.m_n94.title = GameDefine.SchoolLevelTxts.TryGetValue(school.Level, out string level) ? level : string.Empty;
        UIInfo.m_n95.title = GameDefine.PrestigeTxts.TryGetValue(school.PrestigeRank, out string prestige) ? prestige : string.Empty;
        UIInfo.m_n104.title = string.Format(TFMgr.Get("内门弟子:{0}/{1}"), school.GetSchoolData(g_emSchoolData.NumDisciple), school.GetDiscipleMax());
        UIInfo.m_n110.title = string.Format(TFMgr.Get("掌门:{0}"), GetMasterName(school));
        UIInfo.m_n97.text = string.Format(TFMgr.Get("门派评分:{0:N0}"), school.Score);

        // The gongs the school teaches.
        UIInfo.m_n31.RemoveChildrenToPool();
        foreach (string name in school.GongList)
        {
            var def = PracticeMgr.Instance.GetGongDef(name);
            // Gong names with no def are skipped rather than shown blank.
            if (def == null)
                continue;
            var item = UIInfo.m_n31.AddItemFromPool();
            item.text = def.DisplayName;
            item.tooltips = def.Desc;
        }

        // The tangs and their masters.
        UIInfo.m_n46.RemoveChildrenToPool();
        foreach (SchoolMgr.Tang tang in school.Tangs)
        {
            var item = UIInfo.m_n46.AddItemFromPool();
            Thing master = ThingMgr.Instance.FindThingByID(tang.Master);
            item.text = tang.Name;
            // A tang whose master ID finds no thing shows the none text as its master in the
            // tooltip.
            item.tooltips = string.Format(TFMgr.Get("{0}\n堂主：{1}\n成员：{2}"), tang.Name, master == null ? TFMgr.Get("无") : master.GetName(), tang.Npcs.Count);
        }

        // The other schools, by how they stand with this one.
        UIInfo.m_relation.RemoveChildrenToPool();
        // The keys are copied and sorted so the list is ordered by school ID; IDs with no school
        // data are skipped.
        var ids = new List<int>(school.Relations.Keys);
        ids.Sort();
        foreach (int id in ids)
        {
            SchoolData data = SchoolGlobleMgr.Instance.GetSchoolData(id);
            if (data == null)
                continue;
            var item = UIInfo.m_relation.AddItemFromPool();
            // N0 shows the relation value with group separators and no decimals; under an English
            // culture 12345.6 shows as 12,346.
            item.text = string.Format("{0}: {1:N0}", data.Name, school.Relations[id]);
        }
    }

    static string GetMasterName(SchoolMgr school)
    {
        Thing master = ThingMgr.Instance.FindThingByID(school.MasterID);
        return master != null ? master.GetName() : TFMgr.Get("无");
    }
}
