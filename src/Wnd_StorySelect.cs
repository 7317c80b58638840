using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// A story or event that pops up: its title, its text and the choices under it. Picking a choice
/// runs the callback with the choice's index; the text it gives back, if any, replaces the story
/// and leaves one choice to close. A story without choices closes with "ok". Each story gets its
/// own window, so stories that come together stack.
/// </summary>
public class Wnd_StorySelect : Window
{
    private UI_WindowStorySelect UIInfo;

    private Func<int, string> CallBack;

    private StoryLuaHelper Helper;

    private bool Ended;

    /// <summary>
    /// title and txt: the story; cb: runs for the chosen index and returns the outcome text;
    /// selects: the choices (a null entry is a choice not shown, so the indexes stay those of the
    /// story's list); helper: the story's Lua helper, set as the global "story" while a choice
    /// runs; npc: the npc the story is about (its text comes already made for it).
    /// </summary>
    public static Wnd_StorySelect Select(string title, string txt, Func<int, string> cb = null, List<string> selects = null,
        StoryLuaHelper helper = null, Npc npc = null)
    {
        var wnd = new Wnd_StorySelect();
        wnd.CallBack = cb;
        wnd.Helper = helper;
        wnd.ShowOrUpdate(title, txt, selects);
        return wnd;
    }

    /// <summary>Points the camera at the grid key the story happens at.</summary>
    public void SetTarget(int key)
    {
        if (MapCamera.Instance != null)
            MapCamera.Instance.LookKey(key);
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowStorySelect.CreateInstance();
        contentPane = UIInfo;
        modal = true;
        UIInfo.m_list.onClickItem.Add(OnClickItem);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_frame.title = (string)objs[0];
        UIInfo.m_desc.text = (string)objs[1];
        var selects = objs[2] as List<string>;
        Ended = false;
        GList list = UIInfo.m_list;
        list.RemoveChildrenToPool();
        if (selects != null)
        {
            for (int i = 0; i < selects.Count; i++)
            {
                if (selects[i] == null)
                    continue;
                var item = list.AddItemFromPool();
                item.text = selects[i];
                item.data = i;
            }
        }
        if (list.numChildren == 0)
            AddClose();
        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");
        Center();
    }

    void AddClose()
    {
        Ended = true;
        var item = UIInfo.m_list.AddItemFromPool();
        item.text = TFMgr.Get("确定");
        item.data = -1;
    }

    void OnClickItem(EventContext context)
    {
        if (Ended)
        {
            Hide();
            return;
        }
        int index = (int)((GObject)context.data).data;
        string result = null;
        if (CallBack != null)
        {
            if (Helper != null)
                LuaMgr.Instance.SetGlobal("story", Helper);
            try
            {
                result = CallBack(index);
            }
            finally
            {
                if (Helper != null)
                    LuaMgr.Instance.SetGlobal("story", null);
            }
        }
        if (string.IsNullOrEmpty(result))
        {
            Hide();
            return;
        }
        // The outcome replaces the story; the only choice left closes it.
        UIInfo.m_desc.text = result;
        UIInfo.m_list.RemoveChildrenToPool();
        AddClose();
    }

    protected override void OnHide()
    {
        CallBack = null;
        Helper = null;
    }
}
