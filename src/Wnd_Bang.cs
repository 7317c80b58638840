/*
 * Shows a modal thanks window with two name lists, read from tab-separated text files under
 * Settings/Ui. Each file is read once per window instance and cached, then each entry becomes a
 * list item whose tooltip repeats its text.
 */
using Newtonsoft.Json;
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Bang : Window
{
    UI_WindowBang UIInfo;
    string[] thank1;
    public static Wnd_Bang Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_Bang>();
        }
    }
    protected override void OnInit()
    {
        UIInfo = UI_WindowBang.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;
        closeButton = UIInfo.m_frame.m_n5;
        // Children 1 and 2 of m_n53 are disabled, so they can't be selected.
        UIInfo.m_n53.GetChildAt(1).enabled = false;
        UIInfo.m_n53.GetChildAt(2).enabled = false;
        Center();
    }
    string[] thank2;
    protected override void OnShowUpdate(params object[] objs)
    {
        // A file is only read when its array is empty. Later shows rebuild the items from the
        // cached array.
        if(thank1==null)
            thank1 = GFileUtil.ReadTXT("Settings/Ui/Thank1.txt", false).Split('\t');
        UIInfo.m_n57.RemoveChildrenToPool();
        // Each tab-separated entry, including an empty one from a trailing tab, becomes a list
        // item.
        foreach(string str in thank1)
        {
            var item = UIInfo.m_n57.AddItemFromPool();
            item.text = str;
            item.tooltips = str;
        }

        if (thank2 == null)
            thank2 = GFileUtil.ReadTXT("Settings/Ui/Thank2.txt", false).Split('\t');
        UIInfo.m_n60.RemoveChildrenToPool();
        foreach (string str in thank2)
        {
            var item = UIInfo.m_n60.AddItemFromPool();
            item.text = str;
            item.tooltips = str;
        }
    }

    protected override void OnHide()
    {
    }
}
