using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// The item kinds a storage area takes: one checkbox per item label, grouped by item kind, and one
/// for all. A change takes effect at once: items the area no longer takes are carried away.
/// </summary>
public class Wnd_StorageArea : Window
{
    private UI_WindowStorageArea UIInfo;

    private AreaStorage Area;

    public static Wnd_StorageArea Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_StorageArea>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowStorageArea.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_all.title = TFMgr.Get("全部");
        UIInfo.m_all.onClick.Add(OnClickAll);
    }

    /// <summary>Opens the filter of area.</summary>
    public void Select(AreaStorage area)
    {
        Area = area;
        ShowOrUpdate(area);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_frame.title = string.Format(TFMgr.Get("{0}的储存类型"), Area.Name);
        GList list = UIInfo.m_list;
        list.RemoveChildrenToPool();
        foreach (var kind in GameDefine.ItemKindLinkLables)
        {
            foreach (g_emItemLable lable in kind.Value)
            {
                var item = (UI_Item_Storage)list.AddItemFromPool();
                item.m_title.title = GameDefine.GetItemLalbeName(lable);
                item.m_title.selected = !Area.ExcludeItemLable.Contains((int)lable);
                item.m_title.data = lable;
                item.m_title.onClick.Set(OnClickLable);
            }
        }
        UpdateAll();
        Center();
    }

    void OnClickLable(EventContext context)
    {
        var box = (GButton)context.sender;
        int lable = (int)(g_emItemLable)box.data;
        Area.ExcludeItemLable.Remove(lable);
        if (!box.selected)
            Area.ExcludeItemLable.Add(lable);
        UpdateAll();
        FilterChanged();
    }

    void OnClickAll()
    {
        bool all = UIInfo.m_all.selected;
        for (int i = 0; i < UIInfo.m_list.numChildren; i++)
        {
            var box = ((UI_Item_Storage)UIInfo.m_list.GetChildAt(i)).m_title;
            box.selected = all;
            int lable = (int)(g_emItemLable)box.data;
            Area.ExcludeItemLable.Remove(lable);
            if (!all)
                Area.ExcludeItemLable.Add(lable);
        }
        FilterChanged();
    }

    /// <summary>The filter as changed: recorded for the replay, and what it now leaves out is taken out of the area.</summary>
    void FilterChanged()
    {
        ReplayMgr.Instance.RecordCMD(new ReplayCommandStorageArea(Area, Area.ExcludeItemLable.ConvertAll(l => (g_emItemLable)l)));
        Area.CleanExcludeItems();
    }

    void UpdateAll()
    {
        bool all = true;
        for (int i = 0; i < UIInfo.m_list.numChildren; i++)
            all &= ((UI_Item_Storage)UIInfo.m_list.GetChildAt(i)).m_title.selected;
        UIInfo.m_all.selected = all;
    }

    protected override void OnHide()
    {
        Area = null;
    }
}
