using System;
using System.Collections;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// A speaker's words in a panel at the bottom of the screen (the mysterious teacher's lessons).
/// A click on the panel closes it and runs the callback.
/// </summary>
public class Wnd_TalkPanel : Window
{
    private UI_PanelTeach UIInfo;

    private Action CallBack;

    public static Wnd_TalkPanel Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_TalkPanel>();
        }
    }

    /// <summary>Shows what name says; cb runs once the player has read it.</summary>
    public static void Talk(string name, string txt, Action cb)
    {
        Instance.CallBack = cb;
        Instance.ShowOrUpdate(name, txt);
    }

    /// <summary>
    /// The same talk for a coroutine: yielding it waits until the player has closed the panel, or
    /// until the world, whose window it is, has ended.
    /// </summary>
    public static IEnumerator ShowTalk(string name, string txt, Action cb = null)
    {
        Talk(name, txt, cb);
        while (Instance != null && Instance.isShowing)
            yield return null;
    }

    protected override void OnInit()
    {
        UIInfo = UI_PanelTeach.CreateInstance();
        contentPane = UIInfo;
        UIInfo.onClick.Add(Hide);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_title.text = (string)objs[0];
        UIInfo.m_desc.text = (string)objs[1];
        UIInfo.m_Update.Play();
        // Bottom centre, above the main menu bar.
        SetXY((GRoot.inst.width - width) / 2, GRoot.inst.height - height - 120);
        BringToFront();
    }

    protected override void OnHide()
    {
        // Taken before the call, since the callback may start the next talk.
        Action cb = CallBack;
        CallBack = null;
        if (cb != null)
            cb();
    }
}
