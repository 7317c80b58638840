using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Opens and closes views that are not Window classes of their own: the component named res in
/// package pkg is created and laid under every window on the root, kept until CloseUI.
/// </summary>
public static class UIMgr
{
    static readonly Dictionary<string, GObject> s_mapOpened = new Dictionary<string, GObject>();

    /// <summary>
    /// Views whose binder lives outside the UI packages' namespaces, so they are made by their URL:
    /// the touch layer over the map.
    /// </summary>
    static readonly Dictionary<string, string> s_mapURLs = new Dictionary<string, string>
    {
        { "worldlayer/worldlayer", XiaWorld.UI_WorldLayer.URL },
    };

    static string Key(string pkg, string res)
    {
        return pkg + "/" + res;
    }

    public static GObject OpenDynmicWnd(string pkg, string res)
    {
        GObject obj;
        string key = Key(pkg, res);
        if (s_mapOpened.TryGetValue(key, out obj) && obj != null)
        {
            return obj;
        }
        string url;
        obj = s_mapURLs.TryGetValue(key, out url) ? UIPackage.CreateObjectFromURL(url) : UIPackage.CreateObject(pkg, res);
        if (obj == null)
        {
            KLog.Warn("UIMgr: no view {0}", key);
            return null;
        }
        GRoot.inst.AddChildAt(obj, 0);
        s_mapOpened[key] = obj;
        return obj;
    }

    public static void CloseUI(string pkg, string res)
    {
        GObject obj;
        string key = Key(pkg, res);
        if (!s_mapOpened.TryGetValue(key, out obj))
        {
            return;
        }
        s_mapOpened.Remove(key);
        if (obj != null)
        {
            GRoot.inst.RemoveChild(obj, true);
        }
    }
}
