using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The npc window: one page at a time of the npc's info, mood, health, practice and equipment,
/// picked by the buttons at its top (Info 0, Mood 1, Health 2, Practice 3, Equipment 4). The page
/// shown follows the npc while it lives.
/// </summary>
public class Wnd_NpcInfo : Window
{
    /// <summary>Names of the page buttons, as the thing panel names its own buttons for them.</summary>
    static readonly string[] PageNames = { "Info", "Mood", "Health", "Parctice", "Equpt" };

    public UI_NpcInfo UIInfo;

    private Panel_Base[] Pages;

    private Npc npc;

    private int page = -1;

    public static Wnd_NpcInfo Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_NpcInfo>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_NpcInfo.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        Pages = new Panel_Base[]
        {
            new Panel_NpcInfoPanel(UIInfo.m_NpcInfo),
            new Panel_NpcMood(UIInfo.m_n116),
            new Panel_NpcHealth(UIInfo.m_Heath),
            new Panel_NpcPractice(UIInfo.m_Practice),
            new Panel_NpcEquip(UIInfo.m_equpt),
        };
        string[] titles = { TFMgr.Get("信息"), TFMgr.Get("心情"), TFMgr.Get("健康"), TFMgr.Get("修行"), TFMgr.Get("装备") };
        UIInfo.m_NpcInfoBnts.RemoveChildrenToPool();
        for (int i = 0; i < PageNames.Length; i++)
        {
            GObject bnt = UIInfo.m_NpcInfoBnts.AddItemFromPool();
            bnt.name = PageNames[i];
            bnt.text = titles[i];
        }
        UIInfo.m_NpcInfoBnts.onClickItem.Add(context =>
        {
            ChangePage(UIInfo.m_NpcInfoBnts.GetChildIndex((GObject)context.data));
        });
    }

    /// <summary>Shows npc (objs[0]) on page objs[1] (Info when not given).</summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        var n = objs.Length > 0 ? objs[0] as Npc : null;
        if (n == null)
        {
            Hide();
            return;
        }
        int p = objs.Length > 1 ? (int)objs[1] : 0;
        bool newnpc = n != npc;
        if (newnpc)
            LeavePage();
        npc = n;
        UIInfo.m_frame.title = npc.GetName();
        var title = npc.GetCurTitle();
        UIInfo.m_npctitle.visible = title != null;
        UIInfo.m_n149.title = title != null ? title.GetTitle() : string.Empty;
        if (newnpc)
            page = -1;
        ChangePage(p);
        BringToFront();
    }

    void ChangePage(int p)
    {
        if (p < 0 || p >= PageNames.Length)
            p = 0;
        if (p != page)
            LeavePage();
        page = p;
        UIInfo.m_Mode.selectedIndex = p;
        UIInfo.m_NpcInfoBnts.selectedIndex = p;
        Panel_Base panel = Pages[p];
        if (panel == null)
            return;
        // The data first: a page's OnShow hooks events that compare against its npc.
        UpdatePage(panel);
        panel.OnShow();
    }

    void UpdatePage(Panel_Base panel)
    {
        if (panel is Panel_NpcInfoPanel info)
            info.UpdateData(npc);
        else if (panel is Panel_NpcMood mood)
            mood.UpdateData(npc);
        else if (panel is Panel_NpcHealth health)
            health.UpdateData(npc);
        else if (panel is Panel_NpcPractice practice)
            practice.UpdateData(npc);
        else if (panel is Panel_NpcEquip equip)
            equip.UpdateData(npc);
    }

    void LeavePage()
    {
        if (page >= 0 && Pages[page] != null)
            Pages[page].OnHide();
        page = -1;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // An npc that is gone takes its window with it.
        if (npc == null || !npc.IsValid)
        {
            Hide();
            return;
        }
        if (page >= 0 && Pages[page] != null)
            Pages[page].OnUpdate(Time.deltaTime);
    }

    protected override void OnHide()
    {
        LeavePage();
        npc = null;
    }
}
