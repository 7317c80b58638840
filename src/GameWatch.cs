/*
 * Keeps one persistent MonoBehaviour that starts the game process and then acts as a hub for
 * audio, settings, bug reports and quit handling. Awake reads the launch mode, loads saved
 * settings, builds the audio sources on a mixer, and applies volume and UI scale. It also sets up
 * achievements, JSON converters and mods, and registers global-event and scene callbacks. Sound
 * requests run as coroutines that load a clip from Resources first and from mod files second,
 * sharing currBGM and isloadBGM. Scene loads, quit requests and bug submissions pause, save or
 * clean up through MainManager and GlobleDataMgr, while NoConfirmQuit and TrueQuit let a confirmed
 * exit through.
 */
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using rail;
using SevenZip;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Unity.Cloud.BugReporting;
using Unity.Cloud.BugReporting.Plugin;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using XiaWorld;
using XiaWorld.JsonConver;
using XiaWorld.UI.InGame;

public class GameWatch : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; Awake overwrites it unconditionally with the component that is
    /// waking, so the last component to run Awake wins.
    /// </summary>
    private static GameWatch _Instance;

    /// <summary>
    /// Minimum levels handed to KLog.SimpleInit in Awake for console and file output respectively.
    /// </summary>
    public KLogLevel ConsoleLevel = 0;

    public KLogLevel FileLevel = 0;

    public bool NormalBegin;

    public int SizeLevel;

    public g_emGameMode Mode;

    public GameMain GameMain;

    public g_emGameError Error;

    public string FaildMsg;

    private AudioSource BgmAudio;

    private AudioSource VoiceAudio;

    private AudioSource BossVoiceAudio;

    public string TempMods;

    public AudioSource UnderAudio;

    public AudioSource UnderAudio2;

    public AudioSource UIAudio;

    public AudioMixer AudioMixer;

    public float LoadVersion;

    /// <summary>
    /// When false, Awake skips KLog.SimpleInit entirely.
    /// </summary>
    public bool LogEnable = true;

    public string LoadFile = string.Empty;

    public string ReplayFile = string.Empty;

    public string DriverName = "NormalFate";

    public string Seed;

    /// <summary>
    /// Title passed to the progress window whenever CoroutineTip is set to non-empty text; it is
    /// translated through TFMgr when the field is initialized.
    /// </summary>
    public string TipTitle = TFMgr.Get("读取存档");

    private string m_szCoroutineTip;

    public bool WG_P;

    /// <summary>
    /// Static, so it is shared across instances and built only once per process, by the first
    /// Awake; it holds one instance of every type found in the XiaWorld.JsonConver namespace.
    /// </summary>
    public static JsonSerializerSettings JsonSetting = null;

    private UnityBugReportingUpdater unityBugReportingUpdater;

    private bool isCreatingBugReport;

    public bool isSubmitting;

    public bool NewbeeMode = false;

    public bool RealMode = false;

    private Wnd_Console Console;

    public bool NewConsole = true;

    public bool Saving = false;

    public bool SaveMsg = false;

    public bool ReloadSettings = false;

    public OLDDATA OldData;

    public DifficultyMgr.DifficultyPack DifPack;

    public bool Online;

    /// <summary>
    /// Parsed from Application.version in Awake, so that string must be a valid float, for example
    /// "1.2" gives 1.2f; otherwise float.Parse throws and the rest of Awake does not run.
    /// </summary>
    public static float AppVersion = 0;

    /// <summary>
    /// Lines of the mini-tip text file, read once; one line is picked at random each time a new
    /// progress window opens.
    /// </summary>
    private string[] MiniTips;

    /// <summary>
    /// Tip line reused by every UpdateShow call until the progress window is closed through
    /// CoroutineTip.
    /// </summary>
    private string tip = string.Empty;

    private Wnd_Message MessageWnd;

    /// <summary>
    /// Windows opened while MainManager is running, collected by OnOpenWindow so that Back2Menu can
    /// dispose them and a MainMenu scene load can hide them.
    /// </summary>
    private List<Window> lisGamingWindow = new List<Window>();

    private Vector2 screensize;

    private bool initui;

    /// <summary>
    /// Set only from the first command-line argument in Awake; if it is still None after that
    /// check, Awake calls QuitApplication.
    /// </summary>
    public GMode gmod = GMode.None;

    public bool OldLoad;

    /// <summary>
    /// Stays false until Awake completes, so a quit raised before then skips the confirmation
    /// dialog in OnApplicationQuit.
    /// </summary>
    private bool AwakeFinish;

    /// <summary>
    /// Set once the mode-quit dialog is confirmed, so later OnModeQuit events open no further
    /// dialog.
    /// </summary>
    private bool quit;

    private AssetBundleCreateRequest asset;

    /// <summary>
    /// Name of the last clip requested through _PlaySound on any source; compared there to avoid
    /// restarting the same looping BGM.
    /// </summary>
    private string currBGM;

    /// <summary>
    /// True from the start of a _PlaySound request until its clip starts playing; it stays true if
    /// no clip could be loaded.
    /// </summary>
    private bool isloadBGM;

    /// <summary>
    /// Set by QuitApplication so that OnApplicationQuit lets the quit proceed without asking.
    /// </summary>
    public bool NoConfirmQuit;

    /// <summary>
    /// Set once the HardCore quit path has started its autosave, so the next quit request in that
    /// mode is no longer cancelled.
    /// </summary>
    public bool TrueQuit;

    /// <summary>
    /// Stops a second confirmation dialog from opening while one is already shown.
    /// </summary>
    private bool InQuitConfirm;

    public static GameWatch Instance
    {
        // Lazily creates a host GameObject named "_GameWatch" when no instance exists;
        // AddComponent runs Awake at once, and Awake itself assigns _Instance.
        get
        {
            if (_Instance == null)
            {
                GameObject gameObject = new GameObject("_GameWatch");
                _Instance = gameObject.AddComponent<GameWatch>();
            }
            return _Instance;
        }
    }

    public AchievementMgr Achievement
    {
        get;
        private set;
    }

    public BugReport CurrentBugReport
    {
        get;
        private set;
    }

    public string CoroutineTip
    {
        get
        {
            return this.m_szCoroutineTip;
        }
        // Only a change in value does any work. A null or empty value closes and forgets the
        // progress window and its tip. Any other text opens the window, or updates it in place,
        // using TipTitle. Setting an empty value when no window is open only stores it.
        set
        {
            if (value != this.m_szCoroutineTip)
            {
                this.m_szCoroutineTip = value;
                if (string.IsNullOrEmpty(this.m_szCoroutineTip))
                {
                    if (this.MessageWnd != null)
                    {
                        this.tip = null;
                        this.MessageWnd.Close();
                        this.MessageWnd = null;
                        return;
                    }
                }
                else
                {
                    this.ShowCoroutine(this.m_szCoroutineTip, this.TipTitle);
                }
            }
        }
    }

    /// <summary>
    /// Order matters here. _Instance is assigned first so the later Instance calls in this method
    /// return this component instead of creating another one. The launch mode must be known before
    /// SaveSamething writes it, and the mixer must be loaded before the volume calls use it.
    /// </summary>
    private void Awake()
    {
        _Instance = this;
        AppVersion = float.Parse(Application.version);

        HtmlButton.resource = "ui://0xrxw6g7hdhl18";
        HtmlSelect.resource = "ui://0xrxw6g7hdhl1i";

        if (Console == null)
        {
            Console = gameObject.AddComponent<Wnd_Console>();
            Console.enabled = false;
        }

        if (LogEnable)
            KLog.SimpleInit("XiaWorld", "logs", true, ConsoleLevel, true, FileLevel, true);

        UpdateFont();

        // Languages other than "cn" load a UI string table from TFMgr's file; a parse failure is
        // logged and the default strings stay in place.
        if (TFMgr.Instance.Language != "cn" && !string.IsNullOrEmpty(TFMgr.Instance.UIFilePath) && File.Exists(TFMgr.Instance.UIFilePath))
        {
            XML xml = null;
            try
            {
                xml = new XML(GFileUtil.ReadTXT(TFMgr.Instance.UIFilePath, true));
            }
            catch (Exception ex)
            {
                KLog.Err(ex.ToString());
            }
            if (xml != null)
                UIPackage.SetStringsSource(xml);
        }
        DontDestroyOnLoad(this.gameObject);
        Application.runInBackground = true;
        Application.targetFrameRate = 60;

        //判断状态
        Resolution res = Screen.currentResolution;
        // A current resolution under 400 pixels on either side falls back to a 1024x768 window.
        if (res.height < 400 || res.width < 400)
        {
            Screen.SetResolution(1024, 768, false);
        }
        // A saved Screen_Wnd of 2 restores a windowed size from PlayerPrefs, clamped to at least
        // 1024x768 (a stored 800x600 becomes 1024x768). The flag is then rewritten to 1, so the
        // restore happens once each time the flag is set to 2.
        if (PlayerPrefs.GetInt("Screen_Wnd") == 2)
        {
            Screen.fullScreen = false;
            int width = Mathf.Max(1024, PlayerPrefs.GetInt("Screen_Width"));
            int height = Mathf.Max(768, PlayerPrefs.GetInt("Screen_Height"));
            Screen.SetResolution(width, height, false);
            PlayerPrefs.SetInt("Screen_Wnd", 1);
            PlayerPrefs.Save();
        }

        //改为通过启动参数判断WG/ST
        string cmd = Environment.CommandLine;
        string[] argArray = Environment.GetCommandLineArgs();
        // Only the first argument after the executable is checked, case-insensitively; "-st" and
        // "-wg" set the mode, and anything else leaves it None.
        if (argArray != null)
        {
            if (argArray.Length > 1)
            {
                if (argArray[1].ToLower() == "-st")
                {
                    gmod = GMode.ST;
                }
                if (argArray[1].ToLower() == "-wg")
                {
                    gmod = GMode.WG;
                }
            }
        }
        if (gmod == GMode.ST)
        {
            if (SteamManager.Initialized)
            {
            }
        }
        else
        {
            if (gmod == GMode.WG)
            {
                // In WG mode with an initialized RailManager, the DLC check starts asynchronously
                // and its result arrives later through OnDlcReadlyEvent.
                if (RailManager.Initialized)
                {
                    RailManager.Instance.RegisterCallback(RAILEventID.kRailEventDlcCheckAllDlcsStateReadyResult, OnDlcReadlyEvent);
                    RailResult result = rail_api.RailFactory().RailDlcHelper().AsyncCheckAllDlcsStateReady("");
                    Debug.Log(result);
                }
            }
        }

        // QuitApplication sets NoConfirmQuit before Application.Quit, so OnApplicationQuit will
        // not cancel this exit; the rest of Awake still runs in this call.
        if (gmod == GMode.None)
        {
            QuitApplication();
        }
        GlobleDataMgr.LoadData();

        // Every scene load goes through SceneManager_sceneLoaded, and global event 2 passes each
        // newly opened window to OnOpenWindow.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        GlobleEvent.Instance.RegisterEvent((g_emGlobleEventType)2, OnOpenWindow);

        screensize = new Vector2(Screen.width, Screen.height);

        // Each AudioSource is routed to the first mixer group matching its path; an empty match
        // array would make the index throw.
        AudioMixer = Resources.Load("NormalMixer") as AudioMixer;
        UnderAudio = this.gameObject.AddComponent<AudioSource>();
        UnderAudio.outputAudioMixerGroup = AudioMixer.FindMatchingGroups("Music/底噪/底噪")[0];
        UnderAudio2 = this.gameObject.AddComponent<AudioSource>();
        UnderAudio2.outputAudioMixerGroup = AudioMixer.FindMatchingGroups("Music/底噪/底噪2")[0];
        UIAudio = this.gameObject.AddComponent<AudioSource>();
        UIAudio.outputAudioMixerGroup = AudioMixer.FindMatchingGroups("UI")[0];

        UnderAudio.loop = true;
        UnderAudio2.loop = true;

        BgmAudio = this.gameObject.AddComponent<AudioSource>();
        BgmAudio.outputAudioMixerGroup = AudioMixer.FindMatchingGroups("Music/BGM")[0];
        VoiceAudio = this.gameObject.AddComponent<AudioSource>();
        VoiceAudio.outputAudioMixerGroup = AudioMixer.FindMatchingGroups("Voice/Talk")[0];
        BossVoiceAudio = this.gameObject.AddComponent<AudioSource>();
        BossVoiceAudio.outputAudioMixerGroup = AudioMixer.FindMatchingGroups("Voice/Boss")[0];

        float music = GlobleDataMgr.Instance.GetFloat("Music", 0.5f);
        ChangeMusicVolume(music, true);

        float voice = GlobleDataMgr.Instance.GetFloat("Voice", 0.5f);
        ChangeVoiceVolume(voice);

        // UIScale2 defaults to 0.5, which ChangeUIScale maps to a 1440x900 reference size.
        var uiscale = PlayerPrefs.GetFloat("UIScale2", 0.5f);
        ChangeUIScale(uiscale, true);

        unityBugReportingUpdater = new UnityBugReportingUpdater();

        Achievement = new AchievementMgr();
        Achievement.Init();

        SaveSamething();

        Seed = DateTime.Now.Millisecond.ToString();

        // Each class in XiaWorld.JsonConver is created through Activator.CreateInstance, so each
        // needs a public parameterless constructor. Nulls are omitted, and default values are
        // skipped on write and filled in on read.
        if (JsonSetting == null)
        {
            JsonSetting = new JsonSerializerSettings();
            JsonSetting.NullValueHandling = NullValueHandling.Ignore;
            JsonSetting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            JsonSetting.DefaultValueHandling = DefaultValueHandling.Ignore | DefaultValueHandling.Populate;
            List<Type> types = new List<Type>();
            Assembly assembly = Assembly.GetExecutingAssembly();
            var ts = assembly.GetTypes();
            foreach (Type t in ts)
            {
                if (t.Namespace == "XiaWorld.JsonConver")
                {
                    JsonSetting.Converters.Add(Activator.CreateInstance(t) as JsonConverter);
                }
            }
        }

        LoadMiniTip();

        // In WG mode, Online comes from the rail platform state, and being online also starts
        // WeGameDataDeal.DoInitData; in ST mode, Online comes from the Steam persona state.
        if (Instance.gmod == GMode.WG)
        {
            IRailSystemHelper helper = rail_api.RailFactory().RailSystemHelper();
            RailSystemState state = helper.GetPlatformSystemState();
            Instance.Online = !(state == RailSystemState.kSystemStatePlatformOffline);
            if (Instance.Online)
            {
                StartCoroutine(WeGameDataDeal.DoInitData());
            }
        }

        if (Instance.gmod == GMode.ST)
        {
            Instance.Online = SteamFriends.GetPersonaState() != EPersonaState.k_EPersonaStateOffline;
        }

        ModsMgr.Instance.Init();
        ModsMgr.Instance.LoadUIPackage();

        // Event 4 routes to OnModeQuit; AwakeFinish is set last so that quit confirmation applies
        // only after this setup has run.
        GlobleEvent.Instance.RegisterEvent((g_emGlobleEventType)4, OnModeQuit);
        AwakeFinish = true;
    }

    /// <summary>
    /// Plain data holder with public fields; only Npcs starts initialized, so Names is null until
    /// assigned.
    /// </summary>
    public class OLDDATA
    {
        public string SchoolName;

        public string SchoolMaster;

        public g_emPrestigeRank SchoolRank;

        public string FBName;

        public string FBOName;

        public string FBOStuff;

        public string FBMaker;

        public int FBGod;

        public int FBRate;

        public float FBQ;

        public List<string> Names;

        public List<OldNpc> Npcs = new List<OldNpc>();

        public class OldNpc
        {
            public string pname;

            public string sname;

            public g_emNpcSex sex;
        }
    }

    /// <summary>
    /// With the old console, this toggles the Wnd_Console component. With the new one, it flips
    /// DoShowing, which scene loads re-apply, then shows or hides the window depending on whether
    /// it is showing now.
    /// </summary>
    public void ShowHideConsole()
    {
        if (!this.NewConsole)
        {
            Console.enabled = !Console.enabled;
        }
        else
        {
            Wnd_ConsoleWindow.Instance.DoShowing = !Wnd_ConsoleWindow.Instance.DoShowing;

            if (Wnd_ConsoleWindow.Instance.isShowing)
            {
                Wnd_ConsoleWindow.Instance.Hide();
            }
            else
            {
                Wnd_ConsoleWindow.Instance.Show();
            }
        }
    }

    /// <summary>
    /// Mutes or unmutes all six sources, skipping any that have not been created yet.
    /// </summary>
    public void SetAudioMute(bool b)
    {
        if (BgmAudio != null)
            BgmAudio.mute = b;
        if (VoiceAudio != null)
            VoiceAudio.mute = b;
        if (BossVoiceAudio != null)
            BossVoiceAudio.mute = b;
        if (UnderAudio != null)
            UnderAudio.mute = b;
        if (UnderAudio2 != null)
            UnderAudio2.mute = b;
        if (UIAudio != null)
            UIAudio.mute = b;
    }

    private void UpdateFont()
    {
        // A default font that is already set is left unchanged; otherwise a language or mod
        // override in Settings/font.txt wins over the built-in fallback name.
        if (!string.IsNullOrEmpty(UIConfig.defaultFont)) return;

        var text = ModsMgr.Instance.OpenTextLanguageOveride("Settings/font.txt");
        if (!string.IsNullOrEmpty(text))
        {
            UIConfig.defaultFont = text;
        }
        else
        {
            UIConfig.defaultFont = "Microsoft YaHei";
        }
    }

    private void LoadMiniTip()
    {
        // Loaded only once; later calls keep the existing array.
        if (MiniTips == null)
        {
            string text = ModsMgr.Instance.OpenTextLanguageOveride("Settings/Ui/MiniTip.txt");
            MiniTips = text.Split(new char[1] { '\n' });
        }
    }

    /// <summary>
    /// The dialog callback calls DoAutoSave when the GameWorld scene is active and quits directly
    /// elsewhere; repeat dialogs are blocked only after the first one is confirmed.
    /// </summary>
    private void OnModeQuit(params object[] objs)
    {
        if (!this.quit)
        {
            Wnd_Message.Show(TFMgr.Get("抱歉，WeGame异常导致游戏即将退出。"), 1, delegate (string r)
            {
                KLog.Err("MQuit!");
                this.quit = true;
                if (SceneManager.GetActiveScene().name == "GameWorld")
                    MainManager.Instance.DoAutoSave(2, true);
                else
                    QuitApplication();
            }, true);
        }
    }

    public void OnDlcReadlyEvent(RAILEventID id, EventBase data)
    {
        // WG_P records whether the single DLC ID checked here is installed, once the rail helper
        // reports all DLC states ready.
        WG_P = rail_api.RailFactory().RailDlcHelper().IsDlcInstalled(new RailDlcID(2000812uL));
    }

    private void SaveSamething()
    {
        // Writes a marker file next to the data assets only when it is missing. It holds the
        // launch mode and user key as "mode key", encrypted with Assets.USecurity.AES; an existing
        // file is not rewritten here.
        string text = GFileUtil.LocateFile("Amazing Cultivation Simulator_Data/sharedassets.asset");
        if (!File.Exists(text))
        {
            StreamWriter streamWriter = new StreamWriter(text);
            string content = Assets.USecurity.AES.Encrypt(string.Format("{0} {1}", gmod.ToString(), GlobleDataMgr.Instance.GetUserKey()), "<AES_KEY>");
            streamWriter.Write(content);
            streamWriter.Close();
        }
    }

    /// <summary>
    /// Zero maps to -80 dB on MainMusic; other values interpolate between -20 and 10 dB, so 0.5
    /// gives -5 dB. Mathf.Lerp clamps, so values above 1 still give 10 dB. The value is stored only
    /// when save is true.
    /// </summary>
    public void ChangeMusicVolume(float f, bool save = true)
    {
        if (f == 0)
        {
            AudioMixer.SetFloat("MainMusic", -80);
        }
        else
        {
            AudioMixer.SetFloat("MainMusic", Mathf.Lerp(-20f, 10, f));
        }
        if (save)
            GlobleDataMgr.Instance.SetFloat("Music", f);
    }

    /// <summary>
    /// Uses the same mapping as ChangeMusicVolume, on the MainVoice parameter, but always stores
    /// the value.
    /// </summary>
    public void ChangeVoiceVolume(float f)
    {
        if (f == 0)
        {
            AudioMixer.SetFloat("MainVoice", -80);
        }
        else
        {
            AudioMixer.SetFloat("MainVoice", Mathf.Lerp(-20f, 10, f));
        }
        GlobleDataMgr.Instance.SetFloat("Voice", f);
    }

    /// <summary>
    /// HardCore mode fixes the interval at 15 whatever the stored AutoSave value is; otherwise the
    /// stored value is used, with a default of 15.
    /// </summary>
    public float GetAutoSaveTime()
    {
        if (World.Instance != null && World.Instance.GameMode == g_emGameMode.HardCore)
        {
            return 15f;
        }
        float autoSaveTimer = GlobleDataMgr.Instance.GetFloat("AutoSave", 15);
        return autoSaveTimer;
    }

    /// <summary>
    /// Applies the value to the live weather when a world exists, and always persists it.
    /// </summary>
    public void SetBGMPlayTime(int BGMPlayTime)
    {
        if (World.Instance != null && World.Instance.Weather != null)
        {
            World.Instance.Weather.BGMPlayTime = BGMPlayTime;
        }
        GlobleDataMgr.Instance.SetInt("BGMPlayTime", BGMPlayTime, true);
    }

    public float GetBGMPlayTime()
    {
        // Stored as an int with a default of 10, and returned widened to float.
        float time = GlobleDataMgr.Instance.GetInt("BGMPlayTime", 10);
        return time;
    }

    /// <summary>
    /// Maps f to a reference resolution used with MatchWidth: f = 0 gives 1728x1260, 0.5 gives
    /// 1440x900 and 1 gives 1152x540. A higher f therefore means a smaller reference size and a
    /// larger UI. The value is stored even when apply is false.
    /// </summary>
    public void ChangeUIScale(float f, bool apply = true)
    {
        if (apply)
        {
            GRoot.inst.SetContentScaleFactor(Mathf.CeilToInt((1440) * Mathf.Lerp(1.2f, 0.8f, f)), Mathf.CeilToInt((900) * Mathf.Lerp(1.4f, 0.6f, f)), UIContentScaler.ScreenMatchMode.MatchWidth);
        }
        PlayerPrefs.SetFloat("UIScale2", f);
    }

    public void ChangeSaveTime(int v)
    {
        GlobleDataMgr.Instance.SetFloat("AutoSave", v);
    }

    public void InitUISystem()
    {
        // Runs once; later calls return before binding again.
        if (initui) return;

        UIObjectFactory.SetLoaderExtension(typeof(GMyLoader)); // assign custom Loader

        InGameBinder.BindAll();
        initui = true;
    }

    /// <summary>
    /// objs[0] must be the opened Window; windows opened while no game is running are not tracked.
    /// </summary>
    private void OnOpenWindow(params object[] objs)
    {
        Window window = objs[0] as Window;
        if (MainManager.Instance != null && MainManager.Instance.Runing)
        {
            lisGamingWindow.Add(window);
        }
    }

    public void StartMonoCoroutine(IEnumerator m)
    {
        StartCoroutine(m);
    }

    /// <summary>
    /// A random tip is picked only when the window is first created, so later updates keep the same
    /// tip. Random.Range with ints excludes the upper bound, so every index is valid.
    /// </summary>
    public void ShowCoroutine(string txt, string title = "")
    {
        if (MessageWnd == null)
        {
            if (MiniTips != null && MiniTips.Length > 0)
            {
                tip = MiniTips[UnityEngine.Random.Range(0, MiniTips.Length)];
            }
            MessageWnd = Wnd_Message.Show(txt, 0, null, true, title, 0, 0, string.Empty);
            MessageWnd.UpdateShow(txt, 0, null, title, 0, 0, string.Empty, tip);
        }
        else
        {
            MessageWnd.UpdateShow(txt, 0, null, title, 0, 0, string.Empty, tip);
        }
    }

    public void PlayUIAudio(string name)
    {
        StartCoroutine(_PlayResourceSound(this.UIAudio, name));
    }

    /// <summary>
    /// Names are resolved under Sound/BGM/ unless full is set; BGM calls fade and take part in the
    /// currBGM duplicate check.
    /// </summary>
    public void PlayBGM(string name, bool loop = false, bool full = false)
    {
        StartCoroutine(_PlaySound(BgmAudio, (full ? name : "Sound/BGM/" + name), loop, true, true));
    }

    public void StopBGM(bool fade = true)
    {
        StartCoroutine(_StopBGM(BgmAudio, fade));
    }

    /// <summary>
    /// Does nothing if the source is not playing; otherwise it fades to zero over 10 seconds, or
    /// stops at once, then clears the clip and currBGM.
    /// </summary>
    private IEnumerator _StopBGM(AudioSource source, bool fade = true)
    {
        if (source.isPlaying)
        {
            if (fade)
            {
                var tween = source.DOFade(0, 10);
                yield return tween.WaitForCompletion();
                BgmAudio.Stop();
                BgmAudio.clip = null;
                currBGM = null;
            }
            else
            {
                BgmAudio.Stop();
                BgmAudio.clip = null;
                currBGM = null;
            }
        }
    }

    /// <summary>
    /// Boss voice plays without fading and without the BGM duplicate check.
    /// </summary>
    public void PlayBossVoice(string name, bool loop = false)
    {
        StartCoroutine(_PlaySound(BossVoiceAudio, name, loop, false, false));
    }

    /// <summary>
    /// A positive CloseTeachVoice preference suppresses voice lines entirely.
    /// </summary>
    public void PlayVoice(string name)
    {
        if (PlayerPrefs.GetInt("CloseTeachVoice") > 0)
            return;
        StartCoroutine(_PlaySound(VoiceAudio, name, false, false, false));
    }

    /// <summary>
    /// Both ambient layers loop with fading and count as BGM for the duplicate check, so they share
    /// currBGM with the music source.
    /// </summary>
    public void PlayUnder(string name)
    {
        StartCoroutine(_PlaySound(UnderAudio, "Sound/BGM/" + name, true, true));
    }

    public void PlayUnder2(string name)
    {
        StartCoroutine(_PlaySound(UnderAudio2, "Sound/BGM/" + name, true, true));
    }

    /// <summary>
    /// Uses a pooled empty-sound object and returns it to the pool after the clip's length; the
    /// clip must exist under Resources, or source.clip.length throws.
    /// </summary>
    public void PlaySound(Vector3 pos, string path)
    {
        GameObject pSound = ResourceLoader.Inst.NewGameObject("Sound/EmptySound", String.Empty);
        AudioSource source = pSound.GetComponent<AudioSource>();
        UnityEngine.Object o = Resources.Load(path);
        source.clip = o as AudioClip;
        source.Play();
        ResourceLoader.Inst.Recycle(pSound, source.clip.length);
    }

    //播放Resources下的音效。
    private IEnumerator _PlayResourceSound(AudioSource source, string path)
    {
        //先加载Resources下的音效
        var clip = Resources.LoadAsync(path);
        yield return clip;
        if (clip.asset != null)
            source.clip = clip.asset as AudioClip;
        else
        {
            //再加载Mod下的音效
            path = ModsMgr.Instance.GetFilePathExiset("Resources/" + path);
            if (!string.IsNullOrEmpty(path))
            {
                WWW www = new WWW(path);
                yield return www;
                source.clip = www.GetAudioClip();
            }
        }
        source.Play();
    }

    private IEnumerator _PlaySound(AudioSource source, string name, bool loop = false, bool fade = true, bool bgm = false)
    {
        // An empty name acts as a stop request for that source.
        if (string.IsNullOrEmpty(name))
        {
            source.Stop();
            source.clip = null;
            yield break;
        }

        // A repeat request for the current looping BGM name is ignored so the track does not
        // restart. For every other request, currBGM is overwritten, including voice and ambient
        // ones.
        if (currBGM == name && loop && bgm)
            yield break;
        currBGM = name;
        isloadBGM = true;

        if (source == null)
        {
            yield break;
        }

        source.loop = loop;

        // A playing source fades to silence over 10 seconds before the clip swap, or is paused
        // when fade is off.
        if (source.isPlaying)
        {
            if (fade)
            {
                var tween = source.DOFade(0, 10);
                yield return tween.WaitForCompletion();
            }
            else
            {
                source.Pause();
            }
        }

        string path = name;

        var clip = Resources.LoadAsync<AudioClip>(path);
        yield return clip;
        if (clip.asset != null)
            source.clip = clip.asset as AudioClip;
        else
        {
            path = ModsMgr.Instance.GetFilePathExiset("Resources/" + path);
            if (!string.IsNullOrEmpty(path))
            {
                WWW www = new WWW(path);
                yield return www;
                source.clip = www.GetAudioClip(!bgm, bgm);
            }
        }
        // Without a clip the coroutine ends here, leaving isloadBGM set.
        if (source.clip == null) yield break;
        source.loop = loop;
        source.Play();
        isloadBGM = false;
        // A fade-in starts at volume 0.2 and reaches 1 over 5 seconds. Without fading, volume is
        // reset to 1 because an earlier fade-out may have left it at 0.
        if (fade)
        {
            source.volume = 0.2f;
            var sequence = source.DOFade(1, 5);
        }
        else
        {
            source.volume = 1;
        }
    }

    public bool IsPlayingBGM()
    {
        return this.BgmAudio.isPlaying;
    }

    public bool IsLoadingBGM()
    {
        return isloadBGM;
    }

    /// <summary>
    /// Pauses the game, then disposes every tracked in-game window and destroys MainManager inside
    /// a try block, so a failure there still lets audio stop and the menu scene load.
    /// </summary>
    public void Back2Menu()
    {
        MainManager.Instance.Pause(true);

        Wnd_GameMain.Instance.Hide();
        Wnd_Setting.Instance = null;

        try
        {
            foreach (Window window in lisGamingWindow)
            {
                window.Hide();
                window.Dispose();
            }
            lisGamingWindow.Clear();

            MainManager.Instance.Destroy();
        }
        catch (Exception e)
        {
            KLog.Err(e.ToString());
        }

        UnderAudio.Stop();
        UnderAudio2.Stop();
        VoiceAudio.Stop();
        BossVoiceAudio.Stop();
        BgmAudio.Stop();
        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
    }

    /// <summary>
    /// Loading MainMenu clears the progress window, tracked windows, GameMain and effects, and
    /// unlocks the cursor. Every scene load then saves settings, closes all windows, unloads
    /// assets, collects garbage and re-applies the console's DoShowing state.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (arg0.name == "MainMenu")
        {
            CoroutineTip = null;
            foreach (Window window in lisGamingWindow)
            {
                window.Hide();
            }
            lisGamingWindow.Clear();

            if (this.GameMain != null)
            {
                UnityEngine.Object.Destroy(this.GameMain);
                this.GameMain = null;
            }

            if (EffectPool.Instance != null)
            {
                EffectPool.Instance.Clear();
            }

            Cursor.lockState = CursorLockMode.None;
        }

        GlobleDataMgr.SaveData();
        PlayerPrefs.Save();
        GRoot.inst.CloseAllWindows();
        Resources.UnloadUnusedAssets();
        GC();
        if (Wnd_ConsoleWindow.Instance.isShowing != Wnd_ConsoleWindow.Instance.DoShowing)
        {
            if (Wnd_ConsoleWindow.Instance.DoShowing)
            {
                Wnd_ConsoleWindow.Instance.Show();
            }
            else
            {
                Wnd_ConsoleWindow.Instance.Hide();
            }
        }
    }

    public void CreateBugReport(string t, string desc, bool pic = false, string lx = null)
    {
        // Only one report is created at a time; the flag is cleared only inside the report
        // callback.
        if (isCreatingBugReport) return;

        isCreatingBugReport = true;
        // Screenshots are full screen when pic is set and 100x100 otherwise.
        UnityBugReporting.CurrentClient.TakeScreenshot(pic ? Screen.width : 100, pic ? Screen.height : 100, delegate (BugReportScreenshot s)
        {
            UnityBugReporting.CurrentClient.CreateBugReport(delegate (BugReport br)
            {
                if (string.IsNullOrEmpty(br.ProjectIdentifier))
                {
                    Debug.LogWarning("The bug report's project identifier is not set. Please setup cloud services using the Services tab or manually specify a project identifier when calling UnityBugReporting.Configure().");
                }

                // Platform and Version metadata are joined into one dimension, for example "PC"
                // and "1.2" give "PC.1.2"; missing entries fall back to Unknown and 0.0.
                string platform = "Unknown";
                string version = "0.0";
                foreach (BugReportNamedValue item in br.DeviceMetadata)
                {
                    if (item.Name == "Platform")
                    {
                        platform = item.Value;
                    }
                    if (item.Name == "Version")
                    {
                        version = item.Value;
                    }
                }
                br.Dimensions.Add(new BugReportNamedValue("Platform.Version", $"{platform}.{version}"));
                br.Dimensions.Add(new BugReportNamedValue("Platform.GameKey", PlayerPrefs.GetString("GameKey")));
                br.Dimensions.Add(new BugReportNamedValue("Contacts", lx));

                CurrentBugReport = br;
                isCreatingBugReport = false;

                StartCoroutine(SubmitBugReport(t, desc));
            });
        });
    }

    /// <summary>
    /// Needs a report from CreateBugReport and no submission in progress. The game pauses while a
    /// "_Bug" save is written; that save is compressed to .7z and attached, both files are deleted,
    /// and play resumes before sending.
    /// </summary>
    public IEnumerator SubmitBugReport(string t, string desc)
    {
        if (isSubmitting || CurrentBugReport == null) yield break;

        MainManager.Instance.Pause(true);

        isSubmitting = true;
        CurrentBugReport.Summary = t;

        yield return MainManager.Instance.Save(false, "_Bug", true);

        // Any exception while compressing or attaching is caught and ignored, so the report is
        // still sent, without the save file.
        try
        {
            string path = GFileUtil.LocateFile(string.Format("/saves/_Bug.save"));
            //压缩存档
            SevenZipHelper.Zip(path, path.Replace(".save", ".7z"), null);
            //添加附件
            FileStream fileStream = new FileStream(path.Replace(".save", ".7z"), FileMode.Open);
            byte[] buf = new byte[fileStream.Length];
            fileStream.Read(buf, 0, buf.Length);
            CurrentBugReport.Attachments.Add(new BugReportAttachment("SaveFile.7z", "SaveFile.7z", "text/plain", buf));
            fileStream.Close();
            fileStream.Dispose();
            //处理完成以后,删除压缩文件
            File.Delete(path.Replace(".save", ".7z"));
            File.Delete(path);
        }
        catch (Exception) { }

        if (!string.IsNullOrEmpty(desc))
        {
            var value = new BugReportNamedValue { Name = "Description", Value = desc };
            CurrentBugReport.Fields.Add(value);
        }

        MainManager.Instance.Play(0, true);

        // The callback runs whatever the result, clearing the report and the flag so that a new
        // report can be made.
        UnityBugReporting.CurrentClient.SendBugReport(CurrentBugReport, (success, br) =>
        {
            CurrentBugReport = null;
            isSubmitting = false;
            if (Wnd_Bug.Instance != null && Wnd_Bug.Instance.isShowing)
            {
                Wnd_Bug.Instance.FinishSubmitting();
            }
        });
    }

    public void PlayOrPauseBossVoice(bool play)
    {
        if (BossVoiceAudio != null)
        {
            if (play)
                BossVoiceAudio.UnPause();
            else
                BossVoiceAudio.Pause();
        }
    }

    private void Update()
    {
        KLog.Update();
        // The bug-reporting updater is reset and started again as a coroutine every frame.
        if (unityBugReportingUpdater != null)
        {
            unityBugReportingUpdater.Reset();
            StartCoroutine(unityBugReportingUpdater);
        }

        if (BossVoiceAudio != null)
        {
            // Boss voice pitch follows game speed, for example a timeScale of 2 plays it at double
            // pitch.
            BossVoiceAudio.pitch = Time.timeScale;
        }

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F8))
        {
            ShowHideConsole();
        }

        // The save message is posted once and the flag is cleared; other code sets the flag to
        // request it.
        if (SaveMsg && XiaWorld.MsgMgr.Instance != null)
        {
            XiaWorld.MessageMgr.Instance.AddMessage(53);
            SaveMsg = false;
        }
    }

    /// <summary>
    /// Configures the bug-reporting client only if no client exists yet.
    /// </summary>
    private void Start()
    {
        if (UnityBugReporting.CurrentClient == null)
            UnityBugReporting.Configure();
    }

    /// <summary>
    /// In the GameWorld scene, regaining focus confines the cursor to the window unless
    /// GameMain.Paint is set.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (SceneManager.GetActiveScene().name == "GameWorld")
        {
            if (hasFocus && !this.GameMain.Paint)
            {
                Cursor.lockState = CursorLockMode.Confined;
            }
        }
    }

    private void GC()
    {
        System.GC.Collect();
    }

    /// <summary>
    /// Waits one frame before clearing StageEngine.beingQuit after a cancelled quit.
    /// </summary>
    private IEnumerator RestoreStateEngine()
    {
        yield return null;
        StageEngine.beingQuit = false;
    }

    private void OnApplicationQuit()
    {
        // An unconfirmed quit is cancelled and a confirmation dialog opens. Answer "1" calls
        // QuitApplication, which sets NoConfirmQuit so the next OnApplicationQuit skips this
        // block. This branch does not return, so the HardCore check and SaveData below still run
        // in the same call.
        if (!NoConfirmQuit && AwakeFinish)
        {
            //只要不是点击确认了，一律要求返回、取消退出
            Application.CancelQuit();
            StartCoroutine(RestoreStateEngine());

            if (!InQuitConfirm)
            {
                InQuitConfirm = true;
                Wnd_Message.Show(TFMgr.Get("是否确定退出游戏"), 2, delegate (string s)
                {
                    InQuitConfirm = false;
                    if (s != "1")
                    {
                        StageEngine.beingQuit = false;
                        return;
                    }
                    else
                    {
                        QuitApplication();
                    }

                });
            }
        }

        // In HardCore mode the first permitted quit is also cancelled and replaced by
        // DoAutoSave(2, false), with TrueQuit set. If a save is already being written, only a
        // message is shown and TrueQuit stays false.
        if (World.Instance != null && World.Instance.GameMode == g_emGameMode.HardCore && !TrueQuit)
        {
            Application.CancelQuit();
            if (Instance.Saving)
            {
                Wnd_Message.Show(TFMgr.Get("上个存档正在写入，目前还不能再次存档。"), 1, null);
                return;
            }
            MainManager.Instance.DoAutoSave(2, false);
            TrueQuit = true;
            return;
        }

        GlobleDataMgr.SaveData();
    }

    /// <summary>
    /// Static so it works with or without an instance; NoConfirmQuit is set first so that
    /// OnApplicationQuit does not cancel the quit.
    /// </summary>
    public static void QuitApplication()
    {
        if (_Instance != null)
        {
            _Instance.NoConfirmQuit = true;
        }

        Application.Quit();
    }

    /// <summary>
    /// Flushes preferences and shuts KLog down when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        PlayerPrefs.Save();
        KLog.UnInitialize();
    }

    /// <summary>
    /// Adds a "Type" entry to the given dictionary, changing it in place. A dictionary that already
    /// has a Type key makes Add throw before the try block; only the analytics call is guarded.
    /// </summary>
    public void BuryingPoint(BuryingPointType type, Dictionary<string, object> objs = null)
    {
        if (objs == null)
        {
            objs = new Dictionary<string, object>();
        }
        objs.Add("Type", type.ToString());
        try
        {
            AnalyticsEvent.Custom("Points", objs);
        }
        catch (Exception ex)
        {
            KLog.Err(ex.ToString());
        }
    }

    /// <summary>
    /// Wraps a single value under "Value" and sends it through the other overload, which adds the
    /// Type entry.
    /// </summary>
    public void BuryingPoint(BuryingPointType type, object v)
    {
        var objs = new Dictionary<string, object>();
        objs.Add("Value", v);
        BuryingPoint(type, objs);
    }

    /// <summary>
    /// 游戏类型
    /// </summary>
    public enum GMode
    {
        None,
        ST,
        WG,
        Normal
    }
}
