/*
 * Runs the settings window. On each showing it loads audio, UI scale, autosave, music timing,
 * display and gameplay options into its controls from GlobleDataMgr, PlayerPrefs and GameWatch.
 * Sliders apply their changes at once through GameWatch, while most toggles and dropdowns are
 * written back only in OnHide. Screen size and window mode are kept in PlayerPrefs. A new screen
 * size sets restchanged, and closing the window then applies the size and quits after a message.
 * Several controls depend on World.Instance: resolution can be chosen only when no world is
 * loaded.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Setting : Window
{
    static Wnd_Setting _Instance;
    public static Wnd_Setting Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new Wnd_Setting();
            return _Instance;
        }
        // Only null is acted on: it hides and disposes the cached window, so the next get builds a
        // fresh one. Non-null assignments are ignored.
        set
        {
            if (value == null)
            {
                if (_Instance != null)
                {
                    _Instance.HideImmediately();
                    _Instance.Dispose();

                    _Instance = null;
                }
                _Instance = value;
            }
        }
    }
    UI_WindowSetting UIInfo;

    /// <summary>
    /// Set when a stored screen size changes while no world is loaded; OnHide then applies it and
    /// quits. Every OnShowUpdate clears it.
    /// </summary>
    bool restchanged = false;

    protected override void OnInit()
    {
        UIInfo = UI_WindowSetting.CreateInstance();
        this.contentPane = this.UIInfo;
        this.closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_save.IntMode = true;
        UIInfo.m_save.onChanged.Add(delegate
        {

            // Slider 0 becomes -1, which turns autosave off and shows the off label. A value such
            // as 5 is passed as is and shown as 5 minutes.
            int sa = (int)UIInfo.m_save.value;
            if (sa == 0)
                sa = -1;
            GameWatch.Instance.ChangeSaveTime(sa);
            if (sa == -1)
            {
                UIInfo.m_n111.text = TFMgr.Get("关闭");
            }
            else
            {
                UIInfo.m_n111.text = string.Format(TFMgr.Get("{0}分钟"), sa);
            }
        });
        UIInfo.m_BGM.onChanged.Add(delegate
        {
            // Rounded to a whole step. 0 shows the continuous label and the slider maximum shows
            // the off label. Otherwise the value is shown divided by 10, so 25 reads as 2.5 days.
            float value = (int)Math.Round(UIInfo.m_BGM.value, 0);
            if (value == 0)
                UIInfo.m_bgmtimetxt.text = TFMgr.Get("持续");
            else if (value == UIInfo.m_BGM.max)
                UIInfo.m_bgmtimetxt.text = TFMgr.Get("关闭");
            else
                UIInfo.m_bgmtimetxt.text = string.Format(TFMgr.Get("{0}天"), (value / 10));
            // Writing the rounded value back snaps the slider to whole steps.
            UIInfo.m_BGM.value = (double)value;
        });
        UIInfo.m_music.onChanged.Add(delegate
        {
            GameWatch.Instance.ChangeMusicVolume((float)UIInfo.m_music.value / 100f, true);
        });
        UIInfo.m_voice.onChanged.Add(delegate
        {
            GameWatch.Instance.ChangeVoiceVolume((float)UIInfo.m_voice.value / 100f);
        });
        UIInfo.m_uiscale.onChanged.Add(delegate
        {
            GameWatch.Instance.ChangeUIScale((float)UIInfo.m_uiscale.value / 100f);
            UIInfo.m_n106.visible = true;
            // Preview size follows the slider: 0 gives 0.6, 50 gives 1.0 and 100 gives 1.4 times
            // normal.
            UIInfo.m_n106.scale = Vector2.one * Mathf.Lerp(0.6f, 1.4f, (float)UIInfo.m_uiscale.value / 100f);
        });
        UIInfo.m_n123.onClick.Add(delegate
        {
            Wnd_Message.Show(TFMgr.Get("确定要重置教学提示吗？"), 2, delegate (string rs)
            {
                if (rs == "1")
                {
                    GlobleDataMgr.Instance.ClearMiniHelp();
                    Wnd_Message.Show(TFMgr.Get("教学提示已经重置！"));
                }
            });
        });
        UIInfo.m_n105.onClick.Add(delegate
        {
            // Reset to defaults: clears the stored keys and applies 0.5 volume, 0.5 UI scale and
            // camera effect 0. When no world is loaded, it also saves a windowed mode of at least
            // 800×600.
            GlobleDataMgr.Instance.DeleteKey("MainMusic");
            GlobleDataMgr.Instance.DeleteKey("MainVoice");
            GlobleDataMgr.Instance.DeleteKey("CameraEffect");
            GlobleDataMgr.Instance.DeleteKey("AudioBackground");
            PlayerPrefs.DeleteKey("UIScale2");
            GameWatch.Instance.ChangeMusicVolume(0.5f, true);
            GameWatch.Instance.ChangeVoiceVolume(0.5f);
            GameWatch.Instance.ChangeUIScale(0.5f);
            if (MapCamera.Instance != null)
            {
                MapCamera.Instance.ChangeCameraEffect(0);
            }
            GlobleDataMgr.Instance.DeleteKey("AutoSave");   
            this.UIInfo.m_n133.selectedIndex = 0;
            this.UIInfo.m_n127.selected = false;
            if (World.Instance == null)
            {
                PlayerPrefs.SetInt("Screen_Width", Mathf.Max(800, Screen.width));
                PlayerPrefs.SetInt("Screen_Height", Mathf.Max(600, Screen.height));
                PlayerPrefs.SetInt("Screen_Wnd", 1);
                PlayerPrefs.Save();
            }
            // Reloads every control from the now-cleared stores; because this clears restchanged,
            // the flag is set again right after it.
            this.OnShowUpdate();
            if (World.Instance == null)
                this.restchanged = true;
            this.UIInfo.m_n106.visible = true;
            this.UIInfo.m_n106.scale = Vector2.one;
            // 10 on the music slider reads as 1 day; Call refreshes that label.
            this.UIInfo.m_BGM.value = 10;
            this.UIInfo.m_BGM.onChanged.Call();
        });
        UIInfo.m_n124.onChanged.Add(ChangeQ);
        UIInfo.m_n113.onChanged.Add(this.ChangeResolutions);
        this.UIInfo.m_n137.selectedIndex = PlayerPrefs.GetInt("Screen_Wnd", 0);
        UIInfo.m_n137.onChanged.Add(ChangeWindowed);
        UIInfo.m_n129.onChanged.Add(delegate()
        {
            Wnd_Message.Show(TFMgr.Get("多线程优化需要重启游戏才能生效。"));
        });
        List<string> wl = new List<string>();
        // Only the first element of each CameraEffect entry is used, as the dropdown label; the
        // selected index is both the effect passed to ChangeCameraEffect and the stored value.
        foreach(var v in GameDefine.CameraEffect)
        {
            wl.Add(v[0]);
        }
        UIInfo.m_n133.items = wl.ToArray();
        UIInfo.m_n133.onChanged.Add(() =>
        {
            if (MapCamera.Instance != null)
            {
                MapCamera.Instance.ChangeCameraEffect(UIInfo.m_n133.selectedIndex);
            }
            GlobleDataMgr.Instance.SetInt("CameraEffect", UIInfo.m_n133.selectedIndex,false);
        });
        modal = true;
        Center();
    }

    void ChangeQ()
    {
        QualitySettings.SetQualityLevel(UIInfo.m_n124.selectedIndex);
        PlayerPrefs.SetInt("UnityGraphicsQuality", UIInfo.m_n124.selectedIndex);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // Resolution can be changed only outside a world, and m_n116 is shown only inside one.
        UIInfo.m_n113.enabled = World.Instance == null;
        UIInfo.m_n113.grayed = !(World.Instance == null);
        UIInfo.m_n116.visible = !(World.Instance == null);
        restchanged = false;
        this.UIInfo.m_n106.visible = false;
        float m = GlobleDataMgr.Instance.GetFloat("Music", 0.5f);
        UIInfo.m_music.value = m * 100;
        float v = GlobleDataMgr.Instance.GetFloat("Voice", 0.5f);
        UIInfo.m_voice.value = v * 100;
        float ui = PlayerPrefs.GetFloat("UIScale2", 0.5f);
        UIInfo.m_uiscale.value = ui * 100;
        UIInfo.m_n106.scale = Vector2.one * Mathf.Lerp(0.6f, 1.4f, ui);
        // Autosave is locked in HardCore games.
        UIInfo.m_save.enabled = World.Instance == null || World.Instance.GameMode != g_emGameMode.HardCore;
        UIInfo.m_save.value = GameWatch.Instance.GetAutoSaveTime();
        // Replaying the handler brings the label in line with the loaded value; for this slider it
        // also passes the value back through ChangeSaveTime.
        UIInfo.m_save.onChanged.Call();
        UIInfo.m_BGM.value = GameWatch.Instance.GetBGMPlayTime();
        UIInfo.m_BGM.onChanged.Call();
        this.UIInfo.m_n117.selected = PlayerPrefs.GetInt("CloseTeachVoice") > 0;
        if (World.Instance != null)
        {
            this.UIInfo.m_n112.text = World.Instance.map.Seed;
        }
        else
        {
            this.UIInfo.m_n112.text = string.Empty;
        }
        this.UIInfo.m_n118.selected = GlobleDataMgr.Instance.GetInt("ShowNpcHud", 0) > 0;
        UIInfo.m_n125.selected = GlobleDataMgr.Instance.GetInt("ShowTitleHud", 1) > 0;
        this.UIInfo.m_n119.selectedIndex = GlobleDataMgr.Instance.GetInt("MaxSpeed", 0);
        this.UIInfo.m_n121.selected = GlobleDataMgr.Instance.GetInt("ShowTime", 0) > 0;
        this.UIInfo.m_n124.selectedIndex = QualitySettings.GetQualityLevel();
        this.UIInfo.m_n133.selectedIndex = GlobleDataMgr.Instance.GetInt("CameraEffect", 0);
        this.UIInfo.m_n127.selected = GlobleDataMgr.Instance.GetInt("AudioBackground", 0) > 0;
        UIInfo.m_n129.selected = GlobleDataMgr.Instance.GetInt("Threading", 1) > 0;
        UIInfo.m_n130.selected = GlobleDataMgr.Instance.GetInt("ShowBuildLine", 0) > 0;
        UIInfo.m_n131.selected = GlobleDataMgr.Instance.GetInt("MemoryBubble", 1) > 0;
        this.UIInfo.m_n135.selectedIndex = GlobleDataMgr.Instance.GetInt("NpcSortType", 0);
        UpdateRes();
    }

    void ChangeWindowed()
    {
        // Mode 0 is fullscreen, 1 is a normal window (switched by a coroutine) and 2 is a
        // borderless window set through WindowsTools. Choosing the mode already stored does
        // nothing.
        int wnd = this.UIInfo.m_n137.selectedIndex;
        int lastwnd = PlayerPrefs.GetInt("Screen_Wnd");
        if (lastwnd == wnd)
            return;
        Screen.fullScreen = (wnd == 0);
        PlayerPrefs.SetInt("Screen_Wnd", wnd);
        PlayerPrefs.Save();
        if ((wnd == 2 || wnd == 1))   
        {
            // The size is at least the monitor's current resolution. For example, a stored 1280 on
            // a 1920-wide monitor gives w 1920, and x is then clamped to 0.
            int w = Mathf.Max(0, Mathf.Max(PlayerPrefs.GetInt("Screen_Width"), Screen.currentResolution.width));
            int h = Mathf.Max(PlayerPrefs.GetInt("Screen_Height"), Screen.currentResolution.height);
            float x = Mathf.Max(0, (Screen.currentResolution.width - w) / 2);
            float y = Mathf.Max(0, (Screen.currentResolution.height - h) / 2);
            if (wnd == 2)
            {
                WindowsTools.SetNoFrameWindow(new Rect(x, y, w, h));
            }    
            else
            {
                GameWatch.Instance.StartCoroutine(_Change2Window());
            }
        }
    }

    IEnumerator _Change2Window()
    {
        // Goes fullscreen first, then leaves it 0.2 seconds later, which makes the game fall back
        // to a window.
        Screen.fullScreen = true;
        yield return new WaitForSeconds(0.2f);
        Screen.fullScreen = false;
    }

    void ChangeResolutions()
    {
        // The dropdown index picks the matching width-height pair, because the items and reslist
        // are built in step by UpdateRes.
        int[] resobj = reslist[this.UIInfo.m_n113.selectedIndex];
        int lastW = PlayerPrefs.GetInt("Screen_Width");
        int lastH= PlayerPrefs.GetInt("Screen_Height");
        if (lastW!=resobj[0] || lastH!= resobj[1])
        {
            PlayerPrefs.SetInt("Screen_Width", resobj[0]);
            PlayerPrefs.SetInt("Screen_Height", resobj[1]);
            PlayerPrefs.Save();
            restchanged = true;
        }       
    }

    /// <summary>
    /// Width and height for each resolution dropdown item, at the same index as its label.
    /// </summary>
    List<int[]> reslist = new List<int[]>();

    void UpdateRes()
    {
        int w = Screen.width;
        int h = Screen.height;
        // This local list of labels shadows the field; the field gets the matching size pairs.
        List<string> reslist = new List<string>();
        int sindex = 0;
        this.reslist.Clear();

        // The current screen size is always item 0.
        reslist.Add(string.Format("{0}×{1}", w, h));
        this.reslist.Add(new int[2] { w, h });
   
        foreach(var v in Screen.resolutions)
        {
            string str = string.Format("{0}×{1}", v.width, v.height);
            // Sizes whose label is already listed are skipped, so labels and pairs stay aligned.
            if (!reslist.Contains(str))
            {
                this.reslist.Add(new int[2] { v.width, v.height });
                reslist.Add(str);
                if (v.width == w && v.height == h)
                {
                    sindex = reslist.Count;
                }
            }
        }       
        this.UIInfo.m_n113.items = reslist.ToArray();
        this.UIInfo.m_n113.selectedIndex = sindex;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        // Toggles and dropdowns are saved only here, when the window closes; SaveData below writes
        // them out.
        PlayerPrefs.SetInt("CloseTeachVoice", this.UIInfo.m_n117.selected ? 1 : 0);
        GlobleDataMgr.Instance.SetInt("ShowNpcHud", this.UIInfo.m_n118.selected ? 1 : 0,false);

        GlobleDataMgr.Instance.SetInt("ShowTitleHud", this.UIInfo.m_n125.selected ? 1 : 0, false);
        GlobleDataMgr.Instance.SetInt("MaxSpeed", this.UIInfo.m_n119.selectedIndex, false);
        GlobleDataMgr.Instance.SetInt("ShowTime", this.UIInfo.m_n121.selected ? 1 : 0,false);
        GlobleDataMgr.Instance.SetInt("AudioBackground", UIInfo.m_n127.selected ? 1 : 0, false);
        GlobleDataMgr.Instance.SetInt("Threading", UIInfo.m_n129.selected ? 1 : 0, false);
        GlobleDataMgr.Instance.SetInt("ShowBuildLine", UIInfo.m_n130.selected ? 1 : 0, false);
        GlobleDataMgr.Instance.SetInt("MemoryBubble", UIInfo.m_n131.selected ? 1 : 0, false);
        GlobleDataMgr.Instance.SetInt("NpcSortType", UIInfo.m_n135.selectedIndex, false);
        if (Wnd_GameMain.Instance != null)
            Wnd_GameMain.Instance.NpcSortType = UIInfo.m_n135.selectedIndex;
        GameWatch.Instance.SetBGMPlayTime((int)UIInfo.m_BGM.value);
        GlobleDataMgr.SaveData();
        if (this.restchanged)
        {
            int num = PlayerPrefs.GetInt("Screen_Width");
            int num2 = PlayerPrefs.GetInt("Screen_Height");
            bool fs = PlayerPrefs.GetInt("Screen_Wnd") == 0;
            // A size below 600×400 is raised to it; for example, a stored 500×300 is applied as
            // 600×400.
            if (num > 0 && num2 > 0)
            {
                Screen.SetResolution(Mathf.Max(600, num), Mathf.Max(400, num2), fs);
                // Whatever button is pressed, the callback quits the game so the new resolution
                // takes effect on the next start.
                Wnd_Message.Show(TFMgr.Get("由于您修改了分辨率，请重新启动游戏。"), 1, delegate (string b)
                {
                    GameWatch.QuitApplication();
                });
            }
        }

    }
}
