/*
 * Shows a window listing the given mods, one row per mod, with name and version as the title and
 * the author added in the tooltip. ShowActiveMods keeps a single live instance: it disposes any
 * earlier window before creating a new one with the supplied list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_ActiveModList : Window
{
    UI_ActiveModList UIInfo;
    List<ModsMgr.ModData> ModDatas;
    /// <summary>
    /// This holds the most recently opened window, so the next call can close it first.
    /// </summary>
    public static Wnd_ActiveModList Instance;
    protected override void OnInit()
    {
        base.OnInit();
        UIInfo = UI_ActiveModList.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        Center();

    }
    protected override void OnShown(params object[] objs)
    {
        base.OnShown(objs);
        UIInfo.m_modlist.RemoveChildrenToPool();
        string str = string.Empty;
        // This rebuilds the list on every show. For example, version 1.5 is written as "v1.50".
        foreach(var mod in ModDatas)
        {
            UI_CModtxt body= UIInfo.m_modlist.AddItemFromPool() as UI_CModtxt;
            str = string.Format("{0} v{1:F2}", mod.DisplayName, mod.Version);
            body.title = str;
            str = string.Format("{0} \nBy:{1}", str, mod.Author);
            body.tooltips = str;
        }

    }
    void Close(EventContext context)
    {
        Hide();
    }
    public static void ShowActiveMods(List<ModsMgr.ModData> modDatas)
    {
        if (Instance != null)
        {
            Instance.HideImmediately();
            Instance.Dispose();
        }
        // ModDatas must be set before ShowOrUpdate, because OnShown reads it.
        Instance = new Wnd_ActiveModList() { ModDatas= modDatas };
        Instance.ShowOrUpdate();
    }
}
