/*
 * Shows a debug command menu built from a tree of GM_MenuData nodes. List m_n53 holds the root
 * nodes, and clicking an entry in either list runs its Action and, if it has children, refills
 * list m_n54 with them. Typing in m_n55 fills m_n54 with matching leaves instead. OnShowUpdate
 * reads Roots and the first root's children, so Roots is set through ShowGM first.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_GM : Window
{
    public UI_WindowGM UIInfo;
    public List<GM_MenuData> Roots;
    public static Wnd_GM Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_GM>(); }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowGM.CreateInstance();
        contentPane = UIInfo;

        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n53.opaque = true;
        // Both lists share one handler, so root and child entries behave alike: Action first, then
        // descent into Childs.
        UIInfo.m_n53.onClickItem.Add(__clickMainBnt);
        UIInfo.m_n54.onClickItem.Add(__clickMainBnt);

        UIInfo.m_n55.onChanged.Add(() => { Seach(Roots, UIInfo.m_n55.text); });
        Center();
    }
    private void __clickMainBnt(EventContext context)
    {
        var btn = context.data as GButton;
        var md = btn.data as GM_MenuData;
        if (md.Action != null) md.Action(md);
        if (md.Childs != null && md.Childs.Count > 0) ShowList(md.Childs);
    }

    private void ShowList(List<GM_MenuData> data)
    {
        UIInfo.m_n54.RemoveChildrenToPool();
        for (int i = 0; i < data.Count; i++)
        {
            var md = data[i];
            GButton btn = UIInfo.m_n54.AddItemFromPool() as GButton;
            btn.title = md.name;
            btn.tooltips = md.desc;
            btn.icon = md.icon;
            btn.data = md;
        }
    }
    public void ShowGM(List<GM_MenuData> data = null)
    {
        if (data != null) Roots = data;
        if (Roots != null)
        {
            ShowOrUpdate();
        }
    }

    private void OnClickLable(EventContext context)
    {
    }

    public void Seach(List<GM_MenuData> root,string key,bool f = true)
    {
        // Only the outermost call clears the list; recursive calls pass false so matches from
        // every branch build one flat list.
        if (f) UIInfo.m_n54.RemoveChildrenToPool();
        foreach(var md in root)
        {
            // A node with non-null Childs is only descended into, never matched itself.
            if (md.Childs != null) Seach(md.Childs, key, false);
            else
            {
                // IndexOf with an empty key returns 0, so clearing the search box lists every
                // leaf.
                if (md.name.IndexOf(key)<0) continue;
                var m = md;
                GButton btn = UIInfo.m_n54.AddItemFromPool() as GButton;
                btn.title = m.name;
                btn.data = m;
                btn.tooltips = m.desc;
                btn.icon = m.icon;
            }
        }
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // Opening the GM window drops a hardcore game to Normal in both GameWatch and World and
        // tells the player.
        if (GameWatch.Instance.Mode == g_emGameMode.HardCore)
        {
            Wnd_Message.Show(TFMgr.Get("你已经离开硬核模式"), 1, null, true);
            GameWatch.Instance.Mode = g_emGameMode.Normal;
            World.Instance.GameMode = g_emGameMode.Normal;
        }
        UIInfo.m_n53.RemoveChildrenToPool();
        for(int i = 0;i< Roots.Count;i++)
        {
            var md = Roots[i];
            GButton btn = UIInfo.m_n53.AddItemFromPool() as GButton;
            btn.title = md.name;
            btn.data = md;
        }
        ShowList(Roots[0].Childs);
    }
}

public class GM_MenuData
{
    public List<GM_MenuData> Childs;
    public string name;
    public string desc;
    public string icon;
    public Action<GM_MenuData> Action;
    public object param;
    public GM_MenuData(string n,Action<GM_MenuData> act = null)
    {
        name = n;
        Action = act;
    }

    /// <summary>
    /// Returns the parent, not the new child, so chained calls add siblings:
    /// root.AddChild(a).AddChild(b) gives root two children.
    /// </summary>
    public GM_MenuData AddChild(GM_MenuData md)
    {
        if (Childs == null) Childs = new List<GM_MenuData>();
        Childs.Add(md);
        return this;
    }
    public GM_MenuData AddChild(string n, Action<GM_MenuData> act, object param = null, string desc = null, string icon = null)
    {
        if (Childs == null) Childs = new List<GM_MenuData>();
        var data = new GM_MenuData(n, act);
        data.param = param;
        data.desc = desc;
        data.icon = icon;
        return AddChild(data);
    }
}
