using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The school's gongs (cultivation methods): each with its name, element and description, the
/// given one picked. With a callback a click on a gong picks it, hands its name on and closes the
/// window; without one the window only shows them (for the npc, or the school at its start).
/// </summary>
public class Wnd_SelectGongs2 : Window
{
    private UI_WindowSelectGong2 UIInfo;

    private Action<string> CallBack;

    public static Wnd_SelectGongs2 Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_SelectGongs2>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowSelectGong2.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_n59;
        modal = true;
        UIInfo.m_list.defaultItem = UI_ThingSelectItem.URL;
        UIInfo.m_list.onClickItem.Add(OnClickItem);
    }

    /// <summary>npc: whose gong is shown (null for the school's); gong: the gong picked at the start.</summary>
    public void Select(Npc npc, Action<string> cb, string gong)
    {
        CallBack = cb;
        ShowOrUpdate(npc, gong);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        var npc = objs[0] as Npc;
        var gong = objs[1] as string;
        UIInfo.m_title.text = npc != null ? string.Format(TFMgr.Get("{0}的功法"), npc.GetName()) : TFMgr.Get("门派功法");
        var names = new List<string>(SchoolMgr.Instance.GongList);
        if (!string.IsNullOrEmpty(gong) && !names.Contains(gong))
            names.Insert(0, gong);
        GList list = UIInfo.m_list;
        list.RemoveChildrenToPool();
        list.ClearSelection();
        for (int i = 0; i < names.Count; i++)
        {
            var def = PracticeMgr.Instance.GetGongDef(names[i]);
            if (def == null)
                continue;
            var item = (UI_ThingSelectItem)list.AddItemFromPool();
            item.title = def.DisplayName;
            item.tooltips = def.DisplayName + "\n" + def.Desc;
            item.m_element.m_Fouls.selectedIndex = (int)def.ElementKind;
            item.m_element.visible = def.ElementKind != g_emElementKind.None;
            item.data = names[i];
            if (names[i] == gong)
                list.AddSelection(list.numChildren - 1, true);
        }
        Center();
    }

    void OnClickItem(EventContext context)
    {
        if (CallBack == null)
            return;
        var name = (string)((GObject)context.data).data;
        Action<string> cb = CallBack;
        CallBack = null;
        Hide();
        cb(name);
    }

    protected override void OnHide()
    {
        CallBack = null;
    }
}
