/*
 * Builds a grid with one row per living, player-owned npc of the Wisdom race type that is not a
 * visitor. It has one column per work kind that any of these npcs holds in its behaviour settings,
 * plus a leading name column. Each cell carries its npc and work kind as data, so the click
 * handlers and UpdateCell need nothing else. A left click flips that work's enabled state, records
 * it for replays and redraws only that cell. A right click sets or clears the npc's first work and
 * rebuilds the whole table. The time plan panel is shown, ticked and hidden along with the window.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The work table: a row per npc of the school, a column per kind of work. A click on a cell turns
/// that work on or off for the npc; a right click makes it the npc's first work (VIP). Under the
/// table the school's time plan.
/// </summary>
public class Wnd_NpcWork : Window
{
    private UI_WindowNpcWork UIInfo;

    private Panel_TimePlan TimePlan;

    private readonly List<g_emBehaviourWorkKind> Works = new List<g_emBehaviourWorkKind>();

    public static Wnd_NpcWork Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_NpcWork>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowNpcWork.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_frame.title = TFMgr.Get("工作");
        UIInfo.m_n15.defaultItem = UI_ItemTextOnlyWork.URL;
        UIInfo.m_n23.defaultItem = UI_Button_Priority.URL;
        UIInfo.m_n23.layout = ListLayoutType.FlowHorizontal;
        UIInfo.m_n23.selectionMode = ListSelectionMode.None;
        TimePlan = new Panel_TimePlan(UIInfo.m_n24);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UpdateTable();
        TimePlan.OnShow();
        Center();
    }

    List<Npc> GetNpcs()
    {
        var npcs = new List<Npc>();
        foreach (Npc npc in World.Instance.map.Things.m_lisNpcs)
        {
            if (npc != null && !npc.IsDeath && npc.IsPlayerThing && !npc.IsVistor && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                npcs.Add(npc);
        }
        return npcs;
    }

    void UpdateTable()
    {
        var npcs = GetNpcs();
        Works.Clear();
        foreach (Npc npc in npcs)
        {
            foreach (g_emBehaviourWorkKind kind in npc.JobEngine.BehaviouSetting.Keys)
            {
                if (kind != g_emBehaviourWorkKind.None && !Works.Contains(kind))
                    Works.Add(kind);
            }
        }
        // Sorting the union orders the columns by enum value, whatever order the npcs and their
        // dictionaries give.
        Works.Sort();
        GList head = UIInfo.m_n15;
        head.RemoveChildrenToPool();
        // The header gets one more item than Works, matching the name item that starts each table
        // row.
        head.AddItemFromPool().text = TFMgr.Get("角色");
        foreach (g_emBehaviourWorkKind kind in Works)
            head.AddItemFromPool().text = GameDefine.GetWorkName(kind);
        GList table = UIInfo.m_n23;
        table.RemoveChildrenToPool();
        // The table flows horizontally with Works.Count + 1 columns, so each npc's name item and
        // its cells wrap into one row; with three kinds, every fourth item starts a new npc.
        table.columnCount = Works.Count + 1;
        foreach (Npc npc in npcs)
        {
            // The name item is requested by URL because the list's default item is the priority
            // button.
            var name = table.AddItemFromPool(UI_ItemTextOnlyWork.URL);
            name.text = npc.GetName();
            foreach (g_emBehaviourWorkKind kind in Works)
            {
                var cell = (UI_Button_Priority)table.AddItemFromPool();
                cell.data = new KeyValuePair<Npc, g_emBehaviourWorkKind>(npc, kind);
                cell.changeStateOnClick = false;
                cell.onClick.Set(OnClickCell);
                cell.onRightClick.Set(OnRightClickCell);
                UpdateCell(cell);
            }
        }
        UIInfo.m_n25.text = string.Format(TFMgr.Get("点击开关工作，右键设为优先工作。共{0}人"), npcs.Count);
    }

    void UpdateCell(UI_Button_Priority cell)
    {
        var pair = (KeyValuePair<Npc, g_emBehaviourWorkKind>)cell.data;
        JobNpcEngine engine = pair.Key.JobEngine;
        bool has = engine.BehaviouSetting.ContainsKey(pair.Value);
        bool ban = pair.Key.PropertyMgr.IsJobBan(pair.Value) || engine.CheckBehaviourBan(pair.Value);
        // A kind the npc lacks still gets a cell, only hidden, so the grid stays aligned.
        cell.visible = has;
        cell.selected = has && engine.CheckBehaviourEnable(pair.Value);
        cell.grayed = ban;
        cell.title = engine.VipWork == pair.Value ? TFMgr.Get("优先") : string.Empty;
        cell.tooltips = pair.Key.GetName() + " " + GameDefine.GetWorkName(pair.Value) + (ban ? TFMgr.Get("\n[color=#FF0000]无法从事[/color]") : string.Empty);
    }

    void OnClickCell(EventContext context)
    {
        var cell = (UI_Button_Priority)context.sender;
        if (cell.grayed)
            return;
        var pair = (KeyValuePair<Npc, g_emBehaviourWorkKind>)cell.data;
        JobNpcEngine engine = pair.Key.JobEngine;
        // The new state is the opposite of the current one, and it is recorded before the engine
        // applies it.
        bool enable = !engine.CheckBehaviourEnable(pair.Value);
        ReplayMgr.Instance.RecordCMD(new ReplayCommandNpcJob(pair.Key, pair.Value, enable));
        engine.ChangeBehaviourEnable(pair.Value, enable);
        UpdateCell(cell);
    }

    void OnRightClickCell(EventContext context)
    {
        var cell = (UI_Button_Priority)context.sender;
        if (cell.grayed)
            return;
        var pair = (KeyValuePair<Npc, g_emBehaviourWorkKind>)cell.data;
        // A second right click on the first work takes the priority off again.
        JobNpcEngine engine = pair.Key.JobEngine;
        engine.SetVipWork(engine.VipWork == pair.Value ? g_emBehaviourWorkKind.None : pair.Value);
        // The whole table is rebuilt because the cell of the former first work, elsewhere in the
        // row, must lose its mark too.
        UpdateTable();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        TimePlan.OnUpdate(Time.deltaTime);
    }

    protected override void OnHide()
    {
        TimePlan.OnHide();
    }
}
