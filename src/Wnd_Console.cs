using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IMGUI debug console that shows colour-coded log messages and runs typed Lua.
/// </summary>
public class Wnd_Console : MonoBehaviour
{

	#region Public Data

	/// <summary>
	/// Key for opening / closing the debug console
	/// </summary>
	public KeyCode toggleKey = KeyCode.BackQuote;

	/// <summary>
	/// Whether pull down from the top of the screen to open the debug console
	/// </summary>
	public bool shakeToOpen = true;

	/// <summary>
	/// The 'strength' of the pull down gesture used to open the debug console
	/// (3 = hard, 1 = soft)
	/// </summary>
	public float shakeAcceleration = 3f;

	/// <summary>
	/// Whether the number of log entries is restricted
	/// </summary>
	public bool restrictLogCount = false;

	/// <summary>
	/// Maximum number of log entries before the oldest ones are removed
	/// </summary>
	public int maxLogs = 1000;

	#endregion



	#region Variables

	Vector2 scrollPosition;

	bool visible, collapse;

	// Visual elements:

	static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>
	{
		{ LogType.Assert, Color.white },
		{ LogType.Error, Color.red },
		{ LogType.Exception, Color.red },
		{ LogType.Log, Color.white },
		{ LogType.Warning, Color.yellow },
	};

	const string windowTitle = "Console";
	const int margin = 20;
	static readonly GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
	static readonly GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");

	/// <summary>
	/// Width 10000 makes the drag area span the title bar at any window width.
	/// </summary>
	readonly Rect titleBarRect = new Rect(0, 0, 10000, 20);
	Rect windowRect = new Rect(margin, margin, Screen.width - (margin * 2), Screen.height / 2);

	string lasttxt = string.Empty;

    string luatxt;

	#endregion



	#region Unity Messages
	void OnEnable()
	{
        // Opening the console ends hardcore mode for both the session and the world.
        if (GameWatch.Instance.Mode == XiaWorld.g_emGameMode.HardCore)
        {
            Wnd_Message.Show(TFMgr.Get("你已经离开硬核模式"));
            GameWatch.Instance.Mode = XiaWorld.g_emGameMode.Normal;
            XiaWorld.World.Instance.GameMode = XiaWorld.g_emGameMode.Normal;
        }

        // The main-thread event, so the log list is not changed while OnGUI reads it.
        Application.logMessageReceived += HandleLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

    struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }
    void OnGUI()
	{
        // 123456 is the IMGUI window id and must differ from other GUI.Window ids. The cap leaves
        // 100 px of screen free.
        windowRect = GUILayout.Window(123456, windowRect, DrawConsoleWindow, windowTitle, GUILayout.MaxHeight(Screen.height - 100));
    }
	#endregion



	#region GUI
	void DrawConsoleWindow(int windowID)
	{

		DrawLogsList();
		DrawToolbar();

		// Allow the window to be dragged by its title bar:
		GUI.DragWindow(titleBarRect);
	}

	void DrawLogsList()
	{
		// Begin:
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.MinHeight(300));        

        // Iterate through the recorded logs:
        for (var i = 0; i < logs.Count; i++)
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


			// Change color of log based on type:
			GUI.contentColor = logTypeColors[log.type];

			GUILayout.Label(log.message);

		}

		// End:
		if (logs != null && logs.Count > 0)
		{
			// Jumps to the bottom only when a new last message arrives, so manual scrolling is
			// kept otherwise. IMGUI clamps 999999 to the end of the content.
			if(lasttxt != logs[logs.Count - 1].message)
			{
				lasttxt = logs[logs.Count - 1].message;
				scrollPosition.y = 999999f;
			}
		}
		GUILayout.EndScrollView();
		// Reset so later IMGUI drawing is not tinted.
		GUI.contentColor = Color.white;
	}

	void DrawToolbar()
	{
		GUILayout.BeginHorizontal();

		if (GUILayout.Button(clearLabel))
		{
			logs.Clear();
		}


        if (GUILayout.Button(TFMgr.Get("重载所有脚本")))
        {
            XiaWorld.LuaMgr.Instance.LoadAll();
            KLog.Warn(TFMgr.Get("重载脚本结束"));
        }

        collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(false));

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();

        GUILayout.Label("Lua:", GUILayout.ExpandWidth(false));

        if (GUILayout.Button("DO", GUILayout.ExpandWidth(false)))
        {
            if (XiaWorld.LuaMgr.Instance != null)
            {
                XiaWorld.LuaMgr.Instance.DoString(luatxt);
            }
            else
            {
                KLog.Warn(TFMgr.Get("游戏中才能执行Lua"));
            }
        }

        luatxt = GUILayout.TextArea(luatxt, GUILayout.MaxHeight(300));

        GUILayout.EndHorizontal();
    }
    #endregion



    #region Logging

    readonly List<Log> logs = new List<Log>();

    void HandleLog(string message, string stackTrace, LogType type)
	{
        logs.Add(new Log
		{
			message = message,
			stackTrace = stackTrace,
			type = type,
		});

		TrimExcessLogs();
	}

	void TrimExcessLogs()
	{
		if (!restrictLogCount)
		{
			return;
		}

		// For example, 1005 entries with maxLogs 1000 removes the 5 oldest.
		var amountToRemove = Mathf.Max(logs.Count - maxLogs, 0);

		if (amountToRemove == 0)
		{
			return;
		}

		logs.RemoveRange(0, amountToRemove);
	}

	#endregion

}
