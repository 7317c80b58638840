/*
 * Generic modal window driven by Lua. CreateWindow makes the window, and Init asks the
 * SimpleWindow mod for a new Lua class instance and stores the window in it as window; the Lua
 * table is returned. Lifecycle hooks, and events from HTML buttons and added objects, are
 * forwarded to Lua functions of the same names.
 */
using XiaWorld.UI.InGame;
using FairyGUI;
using UnityEngine;
using XLua;
using System;
using XiaWorld;


[LuaCallCSharp(GenFlag.No)]
public class Wnd_Simple : Window
{

    UI_WindowEmpty UIInfo;
    private GLuaTable LuaBase;
    static string[] Listeners = { "onClick", "onKeyDown", "onClickLink", "onRightClick" };
    public Wnd_Simple()
    {
    }

    public static LuaTable CreateWindow(string name)
    {
        Wnd_Simple window = new Wnd_Simple();
        window.Init(name);
        // OnInit calls the Lua Init and needs LuaBase, so Init(name) must run before the window is
        // first shown.
        return window.LuaBase.GetTable();
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowEmpty.CreateInstance();
        this.contentPane = UIInfo;

        UIInfo.opaque = false;
        UIInfo.m_html.onClickLink.Add(this.OnEventListener);
        this.closeButton = UIInfo.m_frame.m_n5;
        this.modal = true;

        LuaBase.CallFunctionNoRs("Init");

    }

    public void SetTitle(string t)
    {
        UIInfo.m_frame.title = t;
    }

    public void SetHtml(string text)
    {
        UIInfo.m_html.text = text;
        // Each HtmlButton in the new rich text gets the forwarded listeners.
        int num = UIInfo.m_html.richTextField.htmlElementCount;
        for (int i = 0; i < num; i++)
        {
            FairyGUI.Utils.HtmlElement element = UIInfo.m_html.richTextField.GetHtmlElementAt(i) as FairyGUI.Utils.HtmlElement;
            if (element.htmlObject != null && element.htmlObject is FairyGUI.Utils.HtmlButton)
            {
                AddEventListener(((FairyGUI.Utils.HtmlButton)element.htmlObject).button);
            }
        }
    }

    private void AddEventListener(GObject obj)
    {
        foreach (var v in Listeners)
        {
            obj.AddEventListener(v, this.OnEventListener);
        }
    }

    public void AddObj(GObject obj, float x, float y)
    {
        contentPane.AddChild(obj);
        obj.SetXY(x, y);
        AddEventListener(obj);
    }

    private void OnEventListener(EventContext context)
    {
        LuaBase.CallFunctionNoRs("OnEventListener", context);
    }

    public void Init(string name)
    {
        // The name goes into a single-quoted Lua string. Backslashes are escaped first, then
        // quotes and line breaks, since escaping backslashes later would double the ones just
        // added. A null name becomes empty.
        string safeName = name == null ? string.Empty : name.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        object[] objs = XiaWorld.LuaMgr.Instance.Env.DoString("return GameMain:GetMod('SimpleWindow'):NewClass('" + safeName + "')");

        if (objs == null || objs.Length == 0)
        {
            // On failure the error is logged and LuaBase stays null.
            KLog.Err(name + " Error");
            return;
        }
        LuaBase = new GLuaTable((LuaTable)objs[0]);
        LuaBase.Set("window", this);
    }

    protected override void OnShown(params object[] objs)
    {
        LuaBase.CallFunctionNoRs("OnShown");
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        LuaBase.CallFunctionNoRs("OnShowUpdate");
    }

    protected override void OnUpdate()
    {
        // The Lua OnUpdate receives the frame's deltaTime.
        LuaBase.CallFunctionNoRs("OnUpdate", Time.deltaTime);
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        if (LuaBase != null)
            LuaBase.CallFunctionNoRs("OnHide");
    }

    public override void Dispose()
    {
        LuaBase.Destory();
        LuaBase = null;
        base.Dispose();
    }

}
