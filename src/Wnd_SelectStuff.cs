using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The stuffs a building can be built of, as a popup beside the build button: a click on one
/// hands its def on, the first entry ("any") hands on null. Closing without a click changes
/// nothing.
/// </summary>
public class Wnd_SelectStuff : Window
{
    private UI_SelectStuffPopupMenu UIInfo;

    private Action<ThingDef> CallBack;

    public static Wnd_SelectStuff Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_SelectStuff>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_SelectStuffPopupMenu.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_list.defaultItem = UI_SelectStuffPopupMenu_item.URL;
        UIInfo.m_list.onClickItem.Add(OnClickItem);
    }

    /// <summary>building: the def of the building to be built; cb: gets the stuff picked.</summary>
    public void Select(ThingDef building, Action<ThingDef> cb)
    {
        CallBack = cb;
        ShowOrUpdate(building);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        var building = (ThingDef)objs[0];
        UIInfo.m_frame.title = string.Format(TFMgr.Get("{0}的材料"), building.ThingName);
        GList list = UIInfo.m_list;
        list.RemoveChildrenToPool();
        var any = (UI_SelectStuffPopupMenu_item)list.AddItemFromPool();
        any.title = TFMgr.Get("任意材料");
        any.icon = "res/Sprs/ui/icon_anything";
        any.tooltips = TFMgr.Get("使用任意可用的材料建造");
        any.data = null;
        foreach (ThingDef def in ThingMgr.Instance.GetBuildingAllStuff(building.Name))
        {
            if (def == null)
                continue;
            var item = (UI_SelectStuffPopupMenu_item)list.AddItemFromPool();
            item.title = def.ThingName;
            item.icon = def.GetTexPath(0);
            item.tooltips = def.ThingName + "\n" + def.Desc;
            item.data = def;
        }
        Center();
    }

    void OnClickItem(EventContext context)
    {
        var def = ((GObject)context.data).data as ThingDef;
        Action<ThingDef> cb = CallBack;
        CallBack = null;
        Hide();
        if (cb != null)
            cb(def);
    }

    protected override void OnHide()
    {
        CallBack = null;
    }
}
