using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// Picks between min and max of the player's npcs. The callback gets the picked npcs' ids when the
/// player confirms (an empty list when nothing is picked and that is allowed), or null when the
/// window is closed without confirming.
/// </summary>
public class Wnd_SelectNpc : Window
{
    private UI_WindowSelectNpc UIInfo;

    private Action<List<int>> CallBack;

    private List<int> Result;

    private int Min;

    private int Max;

    private bool AllowEmpty;

    private Func<Npc, string> TipFunc;

    public static Wnd_SelectNpc Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_SelectNpc>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowSelectNpc.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        UIInfo.m_n25.defaultItem = UI_Bnt_SelectNpcItem.URL;
        UIInfo.m_n25.onClickItem.Add(OnClickItem);
        UIInfo.m_n27.title = TFMgr.Get("确定");
        UIInfo.m_n27.onClick.Add(OnClickOK);
    }

    /// <summary>
    /// rank: Normal offers every rank, another rank only npcs of it (ignored when anyRank);
    /// selected: ids picked at the start; filter: which npcs are offered; title: the window title;
    /// tip: extra text per npc (such as a success rate); desc: a line under the list; allowEmpty:
    /// confirming with nothing picked is allowed even when min asks for more; npcs: the candidates
    /// instead of the map's npcs; race: the race kind offered; preselect: which npcs start picked.
    /// </summary>
    public void Select(Action<List<int>> cb, g_emNpcRank rank, int min, int max, List<int> selected = null,
        Func<Npc, bool> filter = null, string title = null, Func<Npc, string> tip = null, string desc = null,
        bool allowEmpty = false, List<Npc> npcs = null, bool anyRank = false,
        g_emNpcRaceType race = g_emNpcRaceType.Wisdom, Func<Npc, bool> preselect = null)
    {
        CallBack = cb;
        Min = min;
        Max = max;
        AllowEmpty = allowEmpty;
        TipFunc = tip;
        var list = new List<Npc>();
        foreach (Npc npc in npcs ?? World.Instance.map.Things.m_lisNpcs)
        {
            if (npc == null || npc.IsDeath || !npc.IsPlayerThing || npc.Race.RaceType != race)
                continue;
            if (!anyRank && rank != g_emNpcRank.Normal && npc.Rank != rank)
                continue;
            if (filter != null && !filter(npc))
                continue;
            list.Add(npc);
        }
        var picked = new List<int>();
        foreach (Npc npc in list)
        {
            // preselect is asked for every candidate, since callers note the answers as they go.
            bool pick = preselect != null && preselect(npc);
            if (pick || (selected != null && selected.Contains(npc.ID)))
                picked.Add(npc.ID);
        }
        ShowOrUpdate(list, picked, title, desc);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        Result = null;
        var npcs = (List<Npc>)objs[0];
        var picked = (List<int>)objs[1];
        UIInfo.m_frame.title = string.IsNullOrEmpty(objs[2] as string) ? TFMgr.Get("选择角色") : (string)objs[2];
        UIInfo.m_n35.text = objs[3] as string ?? string.Empty;
        GList list = UIInfo.m_n25;
        list.selectionMode = Max > 1 ? ListSelectionMode.Multiple_SingleClick : ListSelectionMode.Single;
        list.RemoveChildrenToPool();
        list.ClearSelection();
        for (int i = 0; i < npcs.Count; i++)
        {
            Npc npc = npcs[i];
            var item = (UI_Bnt_SelectNpcItem)list.AddItemFromPool();
            item.title = npc.GetName();
            item.data = npc.ID;
            item.tooltips = TipFunc != null ? TipFunc(npc) : npc.GetName();
            if (picked.Contains(npc.ID))
                list.AddSelection(i, false);
        }
        UpdateCount();
        Center();
    }

    void OnClickItem(EventContext context)
    {
        int i = UIInfo.m_n25.GetChildIndex((GObject)context.data);
        if (UIInfo.m_n25.GetSelection().Count > Max)
            UIInfo.m_n25.RemoveSelection(i);
        UpdateCount();
    }

    bool CountOK(int count)
    {
        return (count >= Min || (AllowEmpty && count == 0)) && count <= Max;
    }

    void UpdateCount()
    {
        int count = UIInfo.m_n25.GetSelection().Count;
        UIInfo.m_n34.text = string.Format(TFMgr.Get("已选择:{0}/{1}"), count, Max);
        UIInfo.m_n27.enabled = CountOK(count);
    }

    void OnClickOK()
    {
        var sel = UIInfo.m_n25.GetSelection();
        if (!CountOK(sel.Count))
            return;
        Result = new List<int>();
        foreach (int i in sel)
            Result.Add((int)UIInfo.m_n25.GetChildAt(i).data);
        Hide();
    }

    protected override void OnHide()
    {
        Action<List<int>> cb = CallBack;
        List<int> rs = Result;
        CallBack = null;
        Result = null;
        TipFunc = null;
        if (cb != null)
            cb(rs);
    }
}
