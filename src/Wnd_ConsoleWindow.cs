/*
 * Provides an in-game console window that shows Unity log messages as color-tagged text, runs
 * typed Lua, and offers buttons that reload game data managers. Log capture happens only while the
 * window is shown: OnShown subscribes HandleLog and OnHide unsubscribes it. Every message rebuilds
 * the whole text from the logs list. Button labels are the keys of Bnts, and a click looks up its
 * action by the button's title.
 */
using XiaWorld;
using XiaWorld.UI.InGame;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;
using System;
using XiaWorld.Fight;

public class Wnd_ConsoleWindow : Window
{
    private static Wnd_ConsoleWindow _Instance = null;
    /// <summary>
    /// Created lazily on first access and cached in _Instance.
    /// </summary>
    public static Wnd_ConsoleWindow Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new Wnd_ConsoleWindow();
            }
            return _Instance;
        }
    }

    #region Public Data
    public UI_ConsoleWindow ConsoleWindow;
    bool doShowing = false;
    /// <summary>
    /// Whether the message popup is showing
    /// </summary>
    public bool DoShowing
    {
        get { return doShowing; }
        set
        {
            doShowing = value;
        }
    }

    /// <summary>
    /// Changing this only affects the text on the next incoming log, because the toggle handler
    /// does not rebuild the text.
    /// </summary>
    public bool collapse;

	/// <summary>
	/// Whether the number of log entries is restricted
	/// </summary>
	public bool restrictLogCount = false;

	/// <summary>
	/// Maximum number of log entries before the oldest ones are removed
	/// </summary>
	public int maxLogs = 1000;

    #endregion

    private Dictionary<string, Func<bool>> Bnts;

    void InitBnts()
    {
        // Keys are localized labels and must be distinct, or the initializer throws. Each data
        // reload sets ReloadSettings around its Init call.
        Bnts = new Dictionary<string, Func<bool>>
        {
            { TFMgr.Get("重载Lua"), () =>
            {
                if (LuaMgr.Instance != null)
                {
                    LuaMgr.Instance.LoadAll();
                    return true;
                }
                KLog.Warn(TFMgr.Get("游戏中才能执行Lua"));
                return false;
            } },
            { TFMgr.Get("重载Thing"), () =>
            {
                GameWatch.Instance.ReloadSettings = true;
                ThingMgr.Instance.Init();
                GameWatch.Instance.ReloadSettings = false;
                return true;
            } },
            { TFMgr.Get("重载MapStory"), () =>
            {
                GameWatch.Instance.ReloadSettings = true;
                MapStoryMgr.Instance.Init();
                GameWatch.Instance.ReloadSettings = false;
                return true;
            }},
            { TFMgr.Get("重载SkillTree"), () =>
            {
                GameWatch.Instance.ReloadSettings = true;
                PracticeMgr.Instance.SkillTree.Init();
                GameWatch.Instance.ReloadSettings = false;
                return true;
            }},
            { TFMgr.Get("重载Modifier"), () =>
            {
                GameWatch.Instance.ReloadSettings = true;
                ModifierMgr.Instance.Init();
                GameWatch.Instance.ReloadSettings = false;
                return true;
            }},
            { TFMgr.Get("重载Skill"), () =>
            {
                GameWatch.Instance.ReloadSettings = true;
                FightMgr.Instance.Init();
                GameWatch.Instance.ReloadSettings = false;
                return true;
            }},
            {  TFMgr.Get("重载FightDriver"), () =>
            {
                GameWatch.Instance.ReloadSettings = true;
                FightDriverMgr.Instance.Init();
                GameWatch.Instance.ReloadSettings = false;
                return true;
            }}
        };                
    }

    protected override void OnInit()
    {
        InitBnts();
        ConsoleWindow = UI_ConsoleWindow.CreateInstance() as UI_ConsoleWindow;
        contentPane = ConsoleWindow;
        this.closeButton = ConsoleWindow.m_closeButton;
        this.contentArea = ConsoleWindow.m_contentArea;
        // Sorting order 1000 keeps the console above lower-ordered windows.
        ShowModalWait();
        Center();
        sortingOrder = 1000;

        ConsoleWindow.m_Clear.onClick.Add(()=> {
            logs.Clear();
            ConsoleWindow.m_context.title = string.Empty;
        });

        // Running Lua leaves hardcore mode, and both GameWatch and World are switched to Normal.
        ConsoleWindow.m_DO.onClick.Add(() => {
            if (LuaMgr.Instance != null)
            {
                if (GameWatch.Instance.Mode == XiaWorld.g_emGameMode.HardCore)
                {
                    Wnd_Message.Show(TFMgr.Get("你已经离开硬核模式"));
                    GameWatch.Instance.Mode = XiaWorld.g_emGameMode.Normal;
                    XiaWorld.World.Instance.GameMode = XiaWorld.g_emGameMode.Normal;
                }
                LuaMgr.Instance.DoString(ConsoleWindow.m_n119.m_title.text);
            }
            else
            {
                KLog.Warn(TFMgr.Get("游戏中才能执行Lua"));
            }
        });

        ConsoleWindow.m_Collapse.onClick.Add(()=> {
            collapse = ConsoleWindow.m_Collapse.selected;
        });

        // Uses Unity's TextEditor to reach the system clipboard. The copied text includes the
        // [color] tags.
        ConsoleWindow.m_copy.onClick.Add(() => {
            TextEditor te = new TextEditor();
            te.text = ConsoleWindow.m_context.title;
            te.OnFocus();
            te.Copy();
        });

        ConsoleWindow.m_function.RemoveChildrenToPool();
        foreach (var kv in Bnts)
        {
            UI_ConsoleBtn c = ConsoleWindow.m_function.AddItemFromPool() as UI_ConsoleBtn;
            c.title = kv.Key;
        }
        ConsoleWindow.m_function.onClickItem.Add(__clickSelectMenu);
        base.OnInit();
    }

    void __clickSelectMenu(EventContext context)
    {
        GButton c = (GButton)context.data;
        // The title always matches a key, because the list items were titled from Bnts' keys in
        // OnInit.
        Func<bool> f = Bnts[c.title];
        if (f != null)
        {
            KLog.Warn(c.title);
            if (f())
            {
                KLog.Warn(TFMgr.Get("成功！"));
            }
            else
            {
                KLog.Err(TFMgr.Get("失败！"));
            }
        }
    }

    struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }

    private static readonly Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>
	{
		{ LogType.Assert, "#FFFFFF" },
		{ LogType.Error, "#FF0000" },
		{ LogType.Exception, "#FF0000" },
		{ LogType.Log, "#FFFFFF" },
		{ LogType.Warning, "#FFFF00" },
	};
    private readonly List<Log> logs = new List<Log>();

    string lasttxt = string.Empty;

    void HandleLog(string message, string stackTrace, LogType type)
    {
        try
        {
            logs.Add(new Log
            {
                message = message,
                stackTrace = stackTrace,
                type = type,
            });

            TrimExcessLogs();
            lasttxt = string.Empty;
            // Collapse skips only consecutive repeats: with collapse on, "A", "A", "B" shows as
            // "A", "B". Newlines are stripped so each entry stays on one line.
            for (int i = 0; i < logs.Count; i++)
            {
                var log = logs[i];

                // Combine identical messages if collapse option is chosen.
                if (collapse && i > 0)
                {
                    var previousMessage = logs[i - 1].message;

                    if (log.message == previousMessage)
                    {
                        continue;
                    }
                }
                lasttxt += $"[color={logTypeColors[log.type]}]{log.message.Replace("\n", string.Empty)}[/color]\n";
            }
            ConsoleWindow.m_context.title = lasttxt;
            ConsoleWindow.m_context.scrollPane.ScrollDown();
        }
        catch (Exception)
        {
            // Unsubscribing around the warning keeps it from re-entering this handler if it
            // reaches Unity's log.
            Application.logMessageReceived -= HandleLog;
            KLog.Warn("Console show txt error : {0}", logs[logs.Count - 1].message);
            Application.logMessageReceived += HandleLog;
        }
    }

    void TrimExcessLogs()
    {
        if (!restrictLogCount)
        {
            return;
        }

        // Drops the oldest entries first; for example, 1003 logs with maxLogs 1000 removes the
        // first 3.
        var amountToRemove = Mathf.Max(logs.Count - maxLogs, 0);

        if (amountToRemove == 0)
        {
            return;
        }

        logs.RemoveRange(0, amountToRemove);
    }

    protected override void OnShown(params object[] objs)
    {
        ConsoleWindow.m_Collapse.selected = collapse;

        // Paired with the removal in OnHide, so showing the window again does not add a second
        // subscription.
        Application.logMessageReceived += HandleLog;

        base.OnShown(objs);
    }

    protected override void OnHide()
    {
        Application.logMessageReceived -= HandleLog;
        
        base.OnHide();
    }
}
