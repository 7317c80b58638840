using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// Picks between min and max entries of a list of names. The callback gets the picked indexes
/// when the player confirms (an empty list when nothing is picked and min allows it), or null
/// when the window is closed without confirming.
/// </summary>
public class Wnd_SelectCommon : Window
{
    private UI_WindowSelectCommon UIInfo;

    private Action<List<int>> CallBack;

    private List<int> Result;

    private int Min;

    private int Max;

    private List<bool> Enables;

    public static Wnd_SelectCommon Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_SelectCommon>();
        }
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowSelectCommon.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        UIInfo.m_n25.defaultItem = UI_ThingSelectItem.URL;
        UIInfo.m_n25.onClickItem.Add(OnClickItem);
        UIInfo.m_n27.title = TFMgr.Get("确定");
        UIInfo.m_n27.onClick.Add(OnClickOK);
    }

    /// <summary>
    /// names are the entries; selected the indexes picked at the start; icons, descs and enables,
    /// where given, are per entry (a disabled entry can't be picked); render may restyle each item
    /// after it is filled, with its index.
    /// </summary>
    public void Select(List<string> names, Action<List<int>> cb, int min = 1, int max = 1, List<int> selected = null,
        List<string> icons = null, List<string> descs = null, List<bool> enables = null, string title = null,
        Action<UI_ThingSelectItem, int> render = null)
    {
        CallBack = cb;
        Min = min;
        Max = max;
        Enables = enables;
        ShowOrUpdate(names ?? new List<string>(), selected, icons, descs, title, render);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        Result = null;
        var names = (List<string>)objs[0];
        var selected = objs[1] as List<int>;
        var icons = objs[2] as List<string>;
        var descs = objs[3] as List<string>;
        var title = objs[4] as string;
        var render = objs[5] as Action<UI_ThingSelectItem, int>;
        UIInfo.m_frame.title = string.IsNullOrEmpty(title) ? TFMgr.Get("请选择") : title;
        GList list = UIInfo.m_n25;
        list.selectionMode = Max > 1 ? ListSelectionMode.Multiple_SingleClick : ListSelectionMode.Single;
        list.RemoveChildrenToPool();
        for (int i = 0; i < names.Count; i++)
        {
            var item = (UI_ThingSelectItem)list.AddItemFromPool();
            item.title = names[i];
            item.icon = icons != null && i < icons.Count ? icons[i] : null;
            item.tooltips = descs != null && i < descs.Count ? descs[i] : names[i];
            item.m_element.visible = false;
            item.grayed = !IsEnable(i);
            item.data = i;
            if (render != null)
                render(item, i);
        }
        list.ClearSelection();
        if (selected != null)
        {
            foreach (int i in selected)
            {
                // Callers may hand -1 for "none picked yet".
                if (i >= 0 && i < names.Count)
                    list.AddSelection(i, false);
            }
        }
        UpdateCount();
        Center();
    }

    bool IsEnable(int i)
    {
        return Enables == null || i >= Enables.Count || Enables[i];
    }

    void OnClickItem(EventContext context)
    {
        var item = (GObject)context.data;
        int i = UIInfo.m_n25.GetChildIndex(item);
        // A disabled entry, or one more than max, is taken back out at once.
        if (!IsEnable(i) || UIInfo.m_n25.GetSelection().Count > Max)
            UIInfo.m_n25.RemoveSelection(i);
        UpdateCount();
    }

    void UpdateCount()
    {
        int count = UIInfo.m_n25.GetSelection().Count;
        UIInfo.m_n34.text = string.Format(TFMgr.Get("已选择:{0}/{1}"), count, Max);
        UIInfo.m_n27.enabled = count >= Min && count <= Max;
    }

    void OnClickOK()
    {
        var sel = UIInfo.m_n25.GetSelection();
        if (sel.Count < Min || sel.Count > Max)
            return;
        Result = new List<int>(sel);
        Hide();
    }

    protected override void OnHide()
    {
        // Taken before the call: the callback may open this window again for the next pick.
        Action<List<int>> cb = CallBack;
        List<int> rs = Result;
        CallBack = null;
        Result = null;
        if (cb != null)
            cb(rs);
    }
}
