/*
 * Shows a popup list of thing definitions and returns the player's pick through a callback. Select
 * stores the callback, the quick-select flag and an optional render hook, then passes the names,
 * thing type and title to OnShowUpdate. OnShowUpdate rebuilds the list and opens it as a popup.
 * When the popup is closed, the window hides, and OnHide passes the clicked definition name to the
 * callback, or null if nothing was clicked.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_SelectThing : Window
{
    UI_WindowSelectThing UIInfo;

    Action<string> CallBack;

    string selectname;

    /// <summary>
    /// When true, one click closes the popup, so the choice is returned at once.
    /// </summary>
    bool Quick = false;

    Action<UI_ThingSelectItem, int> RenderFunc;

    public static Wnd_SelectThing Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_SelectThing>();
        }
    }

    protected override void OnInit()
    {
        this.UIInfo = UI_WindowSelectThing.CreateInstance();
        this.contentPane = this.UIInfo;
        this.UIInfo.m_things.onClickItem.Add(this.OnClickItem);
    }

    void OnClickItem(EventContext context)
    {
        UI_ThingSelectItem item = context.data as UI_ThingSelectItem;
        // item.data holds def.Name, set in OnShowUpdate, so this is the definition key and not the
        // display title.
        selectname = (string)item.data;
        if (Quick)
            GRoot.inst.HidePopup(contentPane);
    }

    public void Select(List<string> selects, Action<string> cb, string title = "", g_emThingType type = g_emThingType.Item,bool quickselect=false, Action<UI_ThingSelectItem, int> render = null)
    {
        this.CallBack = cb;
        this.Quick = quickselect;
        this.RenderFunc = render;
        this.ShowOrUpdate(new object[] { selects,type,title });
    }

    protected override void OnShowUpdate(object[] objs)
    {
        // Cleared on each showing, so the callback never gets a name picked during an earlier
        // showing.
        selectname = null;
        List<string> selects= objs[0] as List<string>;
        g_emThingType type = (g_emThingType)objs[1];
        this.UIInfo.m_frame.title = (string)objs[2];
        UIInfo.m_things.RemoveChildrenToPool();
        for (int i=0;i< selects.Count;i++)
        {
            ThingDef def= ThingMgr.Instance.GetDef(type, selects[i]);
            UI_ThingSelectItem item = this.UIInfo.m_things.AddItemFromPool() as UI_ThingSelectItem;           
            item.title = def.ThingName;
            item.m_element.m_Fouls.selectedIndex = (int)def.ElementKind;
            item.m_element.visible = def.ElementKind != g_emElementKind.None;
            item.icon = def.GetTexPath(0);
            item.m_icon.color = def.Color;
            item.tooltips = def.ThingName + "\n"+def.Desc;
            item.data = def.Name;
            // Runs after the default fields are filled, so the hook can override any of them; i is
            // the position in selects.
            if (RenderFunc != null)
                RenderFunc(item,i);
        }
        GRoot.inst.ShowPopup(contentPane);
        // Removing the popup from the stage hides the window, and OnHide then fires the callback.
        contentPane.onRemovedFromStage.Add(Hide);
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (CallBack!=null)
        CallBack(selectname);
    }

    void UpdateData()
    {

    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

}
