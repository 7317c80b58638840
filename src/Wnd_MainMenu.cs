/*
 * Builds and runs the main menu window. On the first open of the process it moves two old folders,
 * deletes a list of settings files once, and loads settings in a coroutine before the title screen
 * can be left. It then wires the menu buttons to the tutorial, a newbie start, a classic start, a
 * sandbox world, loading a save, or reincarnating from an old save. Most of these paths fill
 * fields on GameWatch.Instance (mode, seed, size level, driver, load file) and then load the
 * "GameWorld" scene asynchronously, so that scene reads its setup from the shared object. Save
 * slots are listed from the saves folder and tagged with a status code in data2, and the load
 * button branches on that code. A background coroutine fetches remote version and update text, and
 * the static _DoModsClose reloads mods and resources only when the requested mod state changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_MainMenu : Window
{
    /// <summary>
    /// Holds the single live menu window. Show disposes any earlier instance before it creates and
    /// shows a new one.
    /// </summary>
    public static Wnd_MainMenu Instance;

    /// <summary>
    /// Static, so it stays true only for the first window built in the process. Only that window
    /// runs the folder migrations and the settings load. Later windows take the else branch in
    /// OnInit.
    /// </summary>
    static bool FristOpen = true;

    UI_GameMenu UIInfo;
    /// <summary>
    /// Controller at index 0 of the menu. The code sets it to 0 from the back buttons and the
    /// newbie start, to 2 when the save list opens, and to 3 for the sandbox page that the start
    /// button checks.
    /// </summary>
    Controller m_Mode;

    string GameKey = null;

    /// <summary>
    /// Remote version number found to be newer than the stored "CurV". When it is above 0, an
    /// update notice is pending. UpdateGotIt stores it and resets it to 0.
    /// </summary>
    public float NeedShow;

    /// <summary>
    /// Counts clicks on m_n45 made while LeftControl is held. At 10 it enables m_n35 without going
    /// through the classic start.
    /// </summary>
    int build;

    /// <summary>
    /// Indexed by m_n16.selectedIndex in DriverChanged, so the driver list must keep exactly these
    /// three positions in the same order. The texts pass through TFMgr.Get once, when the class is
    /// first initialized.
    /// </summary>
    static string[] DriverDesc = new string[] { TFMgr.Get("波澜不惊\n事件发生的概率正常\n修炼难度大幅降低\n生存难度大幅降低\n心境调节更容易\n天劫威力较低\n快速模式仅推荐新手游玩"),
                                                TFMgr.Get("芸芸众生\n事件发生的概率正常\n更快的修炼速度\n更少的参悟消耗\n偶尔会发生危险\n天劫威力正常\n适合大部分玩家"),
                                                TFMgr.Get("大起大落\n事件发生的概率很频繁\n正常的修炼速度\n正常的参悟消耗\n经常发生激烈的战斗或事件\n天劫威力很强\n适合渴望挑战的玩家") };

    public static void Show()
    {
        if (Instance != null)
        {
            Instance.HideImmediately();
            Instance.Dispose();
        }
        Instance = new Wnd_MainMenu();
        Instance.ShowOrUpdate();
    }

    /// <summary>
    /// Created with the window, initialized at the end of OnInit and disposed in Dispose. GetUpdate
    /// and EnterScreen both show it.
    /// </summary>
    Wnd_Update winupdate = new Wnd_Update();

    /// <summary>
    /// Paths are relative to the "Settings/" folder. WegameFix deletes them only once, because the
    /// WG_FILEFIX flag guards it.
    /// </summary>
    List<string> removefiles = new List<string>()
    {
        "Esoterica/Esoteriac_Book.xml",
        "Esoterica/Esoteriac_FightSkill.xml",
        "Esoterica/Esoteriac_Gong.xml",
        "Esoterica/Esoteriac_Magic.xml",
        "Esoterica/Esoteriac_Other.xml",
        "Esoterica/Esoteriac_Spell.xml",
        "MapStories/BuildMode.xml",
        "MapStories/FillingStory.xml",
        "MapStories/FillingStory_Lv2.xml",
        "MapStories/HotCharacterStory.xml",
        "MapStories/MapStoryFlag.xlsx",
        "MapStories/SpecialStory.xml",
        "MapStories/SpecialStory-Gong.xml",
        "MapStories/System.xml",
        "Modifiers/DanModifier.xml",
        "Modifiers/EsoteriacModifier.xml",
        "Modifiers/FeatureModifierBase.xml",
        "Modifiers/Gong1Modifier.xml",
        "Modifiers/Gong9Modifier.xml",
        "Modifiers/GongBaseModifier.xml",
        "Modifiers/MapStoryModifier.xml",
        "Modifiers/SystemModifier.xml",
        "Modifiers/SystemModifier_Gong.xml",
        "Modifiers/SystemModifier_Tool.xml",
        "Modifiers/TestModifier.xml",
        "Modifiers/WeatherModifier.xml",
        "Npc/Race/Animal.xml",
        "Npc/Race/Human.xml",
        "Npc/Race/Other.xml",
        "Practice/Gong/TestGong.xml",
        "Practice/Gong/TestGong2.xml",
        "Ui/NewNpcUIEvent.txt",
        "Ui/NpcUIEvent.txt",
    };

    /// <summary>
    /// Rebuilt from disk by UpdateSaveFile each time the save list opens. Its order is the order of
    /// the list items.
    /// </summary>
    List<SaveMgr.SaveHead> savedatas = new List<SaveMgr.SaveHead>();

    /// <summary>
    /// Deletes each listed file in turn. The caller sets and saves the WG_FILEFIX flag before
    /// calling, so the method is not retried on a later start even if a delete throws partway
    /// through.
    /// </summary>
    void WegameFix()
    {
        foreach (var f in removefiles)
        {
            var path = GFileUtil.LocateFile("Settings/" + f);
            File.Delete(path);
        }
    }

    /// <summary>
    /// Sets RebornSave before showing the notice, so the notice appears at most once for this
    /// global data.
    /// </summary>
    void ShowOldMsg()
    {
        if (!GlobleDataMgr.Instance.RebornSave)
        {
            GlobleDataMgr.Instance.RebornSave = true;
            Wnd_Message.Show(TFMgr.Get("非常抱歉！因为大量数据的改变导致上古之兽版本不再支持之前的存档。\n但我们为上古之兽(0.95)前的版本提供了新的开局模式[color=#D06508][轮回开局][/color]。\n轮回开局会延续旧存档的部分故事和数据，您可以通过读取旧存档开始全新的故事！"));
        }
    }

    /// <summary>
    /// Builds the language picker with the built-in "cn" entry first, followed by each entry in
    /// LagDefs. Items and values both hold the names, so the selected value is a language name that
    /// can be compared with TFMgr.Instance.Language. The picker is hidden when no extra languages
    /// are defined. It runs in OnInit and again after settings finish loading.
    /// </summary>
    void UpdateLanguage()
    {
        TFMgr.Instance.InitLanguages();
        if (TFMgr.Instance.LagDefs.Count > 0)
        {
            UIInfo.m_LagSelect.visible = true;
            List<string> icons = new List<string>() { "cnflag" };
            List<string> names = new List<string>() { "cn" };
            foreach (var def in TFMgr.Instance.LagDefs)
            {
                icons.Add(def.Value.Icon);
                names.Add(def.Value.Name);
            }
            UIInfo.m_LagSelect.items = names.ToArray();
            UIInfo.m_LagSelect.icons = icons.ToArray();
            UIInfo.m_LagSelect.values = names.ToArray();
            UIInfo.m_LagSelect.value = TFMgr.Instance.Language;
        }
        else
        {
            UIInfo.m_LagSelect.visible = false;
        }
    }

    protected override void OnInit()
    {
        // GetUpdate runs immediately only up to its first web request, and that yield comes before
        // any use of UIInfo. UIInfo is therefore assigned below before the coroutine resumes and
        // reads it.
        this.CheckGameVaild();
        RemoteSettings.ForceUpdate();
        GameWatch.Instance.InitUISystem();
        UIInfo = UI_GameMenu.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;
        // The control whose selected state later picks HardCore mode starts disabled. The classic
        // start or ten Ctrl-clicks on m_n45 enable it.
        UIInfo.m_n35.enabled = false;
        GameWatch.Instance.NormalBegin = true;
        UpdateLanguage();

        // The description panel shows only on the first open. The title transition in the m_n38
        // handler hides it.
        UIInfo.m_Desc.visible = FristOpen;

        // Stores the new language only when it differs from the current one. Per the message, the
        // change takes effect after a restart, not in this session.
        UIInfo.m_LagSelect.onChanged.Add(() =>
        {
            var olang = TFMgr.Instance.Language;
            var nlang = UIInfo.m_LagSelect.value;
            if (nlang != olang)
            {
                TFMgr.Instance.SetLanguage(nlang);
                Wnd_Message.Show("你改变了系统语言，重新启动后生效。\nYou changed the system language. It will take effect after restarting game.");
            }
        });

        UIInfo.m_n74.onClick.Add(() =>
        {
            Application.OpenURL("https://social.example/weibo");
        });
        UIInfo.m_qqbnt.onClick.Add(() =>
        {
            // Shows the button's own tooltip text in a message window instead of opening a link.
            Wnd_Message.Show(UIInfo.m_qqbnt.tooltips);
        });
        UIInfo.m_twbnt.onClick.Add(() =>
        {
            Application.OpenURL("https://social.example/twitter");
        });
        UIInfo.m_fbbnt.onClick.Add(() =>
        {
            Application.OpenURL("https://social.example/facebook");
        });
        UIInfo.m_dcbnt.onClick.Add(() =>
        {
            Application.OpenURL("https://social.example/discord");
        });
        // Only clicks made while LeftControl is held count. build is never reset, so the tenth
        // counted click and any later one enable m_n35.
        UIInfo.m_n45.onClick.Add(() =>
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                build++;
                if (build >= 10)
                {
                    UIInfo.m_n35.enabled = true;
                }
            }
        });

        // One-time migrations. Each is guarded by its own PlayerPrefs flag and saved right away,
        // so it runs once per preference store rather than once per window.
        if (FristOpen)
        {
            // Renames the old "Mods/Creat" folder to "Mods/CreateReincarnation". This step must
            // stay before the WG_FILEFIX3 block, which moves that same folder on into saves.
            if (PlayerPrefs.GetInt("WG_FILEFIX2") == 0)
            {
                var oldpath = GFileUtil.LocateFile("Mods/Creat");
                var newpath = GFileUtil.LocateFile("Mods/CreateReincarnation");
                if (Directory.Exists(oldpath))
                {
                    // If the new folder already exists the old one is removed instead of merged,
                    // together with any files it still holds.
                    if (Directory.Exists(newpath))
                    {
                        Directory.Delete(oldpath, true);
                    }
                    else
                    {
                        Directory.Move(oldpath, newpath);
                    }
                }
                PlayerPrefs.SetInt("WG_FILEFIX2", 1);
                PlayerPrefs.Save();
            }

            if (PlayerPrefs.GetInt("WG_FILEFIX3") == 0)
            {
                // Makes sure the saves folder exists first, because Directory.Move needs the
                // parent of its destination to exist.
                var spath = GFileUtil.LocateFile(string.Format("/saves"));
                Directory.CreateDirectory(spath);
                var oldpath = GFileUtil.LocateFile("Mods/CreateReincarnation");
                var newpath = GFileUtil.LocateFile("saves/CreateReincarnation");
                if (Directory.Exists(oldpath))
                {
                    if (Directory.Exists(newpath))
                    {
                        Directory.Delete(oldpath, true);
                    }
                    else
                    {
                        Directory.Move(oldpath, newpath);
                    }
                }
                PlayerPrefs.SetInt("WG_FILEFIX3", 1);
                PlayerPrefs.Save();
            }

            // Runs only in the WG game mode. The flag is saved before WegameFix so the file
            // deletion is attempted once.
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG && PlayerPrefs.GetInt("WG_FILEFIX") == 0)
            {
                PlayerPrefs.SetInt("WG_FILEFIX", 1);
                PlayerPrefs.Save();
                WegameFix();
            }

            // Settings are loaded only on the first open. Later windows reuse them and only build
            // a MainManager when none exists yet.
            this.InitSettings();
        }
        else
        {
            if(MainManager.Instance == null)
            {
                MainManager main = new MainManager();
                main.DoPreInit();
            }
         
        }
        FristOpen = false;
        m_Mode = UIInfo.GetControllerAt(0);
        // The tutorial flag is checked in both GlobleDataMgr and PlayerPrefs, so either store
        // unlocks the classic, newbie and sandbox buttons.
        if (GlobleDataMgr.Instance.GetInt("Teach", 0) > 0 || PlayerPrefs.GetInt("Teach", 0) > 0)
        {
            // Makes sure mods are switched back on. This reloads them only if the tutorial had
            // closed them.
            _DoModsClose(false);
            UIInfo.m_n6.grayed = false;
            UIInfo.m_n6.onClick.Add(() =>
            {
                // A player who has never started a newbie game (NewCount 0) is asked to confirm
                // first. The answer "1" means confirm and opens the custom-game window with a
                // fresh seed.
                if (GlobleDataMgr.Instance.NewCount == 0)
                {
                    Wnd_Message.Show(TFMgr.Get("我们强烈建议您先进行一次[color=#D06508]新人模式[/color]。\n新人模式下会使用我们预制好的地图和角色开局，这会让您更加容易上手并熟悉游戏。\n当然这并不是必须的,确定要使用经典模式吗？"), 2, (rs) =>
                    {
                        if (rs == "1")
                        {
                            // The seed comes from the hash of the current time, made non-negative
                            // with Mathf.Abs and turned into a string by Nums2BigString. It
                            // therefore differs from one start to the next.
                            GameWatch.Instance.Seed = GameUlt.Nums2BigString(Mathf.Abs(DateTime.Now.GetHashCode()));
                            Wnd_GameDIY.ShowWnd(NewGame);
                        }
                    });
                }else
                {
                    GameWatch.Instance.Seed = GameUlt.Nums2BigString(Mathf.Abs(DateTime.Now.GetHashCode()));
                    Wnd_GameDIY.ShowWnd(this.NewGame);
                }
                // These two lines run right after the click whether or not the dialog was
                // confirmed. They refresh the driver description and unlock the m_n35 toggle.
                DriverChanged();
                UIInfo.m_n35.enabled = true;
            });
            UIInfo.m_n64.grayed = false;
            // The newbie start always uses the same setup: size level 0, driver "EasyFate", fixed
            // seed "49589" and Normal mode, with any load or replay file cleared.
            UIInfo.m_n64.onClick.Add(() =>
            {
                _DoModsClose(false);
                GameWatch.Instance.NewbeeMode = true;
                GameWatch.Instance.RealMode = false;
                m_Mode.selectedIndex = 0;
                GameWatch.Instance.SizeLevel = 0;
                GameWatch.Instance.DriverName = "EasyFate";
                GameWatch.Instance.LoadFile = string.Empty;
                GameWatch.Instance.LoadVersion = 0;
                GameWatch.Instance.ReplayFile = string.Empty;

                GameWatch.Instance.Mode = g_emGameMode.Normal;
                GameWatch.Instance.Seed = "49589";
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
            });
            // Opens the sandbox page (mode index 3) with the first driver selected and m_n35
            // cleared. The start button reads index 3 and switches the mode to Build.
            UIInfo.m_n67.onClick.Add(() =>
            {
                _DoModsClose(false);
                GameWatch.Instance.Seed = GameUlt.Nums2BigString(Mathf.Abs(DateTime.Now.GetHashCode()));
                m_Mode.selectedIndex = 3;
                UIInfo.m_n16.selectedIndex = 0;
                UIInfo.m_n54.visible = true;
                UIInfo.m_n53.text = TFMgr.Get("太虚幻境\n无事件发生\n无角色存在\n瞬间完成建造\n虚空造物\n随意调整时间\n随意召唤天气\n适合大部分玩家");
                UIInfo.m_n35.selected = false;
            });
        }
        else
        {
            // Without the tutorial flag, the three start buttons only show a message saying the
            // basic tutorial must be finished first.
            UIInfo.m_n6.onClick.Add(() =>
            {
                Wnd_Message.Show(TFMgr.Get("经典模式需要先完成基础教学才能解锁"));
            });
            UIInfo.m_n64.onClick.Add(() =>
            {
                Wnd_Message.Show(TFMgr.Get("新人模式需要先完成基础教学才能解锁"));
            });
            UIInfo.m_n67.onClick.Add(() =>
            {
                Wnd_Message.Show(TFMgr.Get("太虚幻境需要先完成基础教学才能解锁"));
            });
        }

        UIInfo.m_n64.onClick.Add(() =>
        {
        });

        // Starts the tutorial with mods closed. It sets the Teach flag in both stores and saves
        // global data, so the other start buttons unlock on the next menu build. The special load
        // file ".Teach." is set before the scene load.
        UIInfo.m_n32.onClick.Add(() =>
        {
            _DoModsClose(true);
            GameWatch.Instance.RealMode = false;
            GameWatch.Instance.NewbeeMode = false;
            GlobleDataMgr.Instance.SetInt("Teach", 1, false);
            PlayerPrefs.SetInt("Teach", 1);
            GameWatch.Instance.Mode = g_emGameMode.Normal;
            GlobleDataMgr.SaveData();

            GameWatch.Instance.LoadFile = ".Teach.";
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
        });
        // Switches to the save list page and rescans the saves folder, with mods open.
        UIInfo.m_n8.onClick.Add(() =>
        {
            _DoModsClose(false);
            m_Mode.selectedIndex = 2;
            UpdateSaveFile();
        });
        // Saves global data before quitting, so flags set during this session are written.
        UIInfo.m_n92.onClick.Add(() =>
        {
            GlobleDataMgr.SaveData();
            GameWatch.QuitApplication();
        });

        // Driver index 0 cannot be combined with HardCore, so the selection is cleared again. When
        // the toggle is selected and fewer than five newbie games have been played, a confirmation
        // is asked. Any answer other than "1" clears the toggle.
        UIInfo.m_n35.onClick.Add(() =>
        {
            if (UIInfo.m_n16.selectedIndex == 0)
            {
                Wnd_Message.Show(TFMgr.Get("波澜不惊不能开启真仙模式"));
                UIInfo.m_n35.selected = false;
                return;
            }
            else if (UIInfo.m_n35.selected && GlobleDataMgr.Instance.NewCount < 5)
            {
                Wnd_Message.Show(TFMgr.Get("我们强烈建议您在进行真仙模式前尽可能的熟悉游戏，真仙模式下您将会面临极大的挑战。\n确定要打开真仙模式吗？"), 2, (rs) =>
                {
                    if (rs == "1")
                    {
                        return;
                    }
                    else
                    {
                        UIInfo.m_n35.selected = false;
                    }

                });
            }
        });

        UIInfo.m_n16.onChanged.Add(DriverChanged);

        // Collects the map size from m_n15 and the driver name from m_n16. A selected m_n35 sets
        // HardCore and RealMode. The Build override for the sandbox page is applied last, after
        // RealMode was decided.
        UIInfo.m_n17.onClick.Add(() =>
        {
            GameWatch.Instance.RealMode = false;
            GameWatch.Instance.NewbeeMode = false;
            GameWatch.Instance.SizeLevel = UIInfo.m_n15.selectedIndex;
            GameWatch.Instance.DriverName = UIInfo.m_n16.value;

            GameWatch.Instance.LoadFile = string.Empty;
            GameWatch.Instance.LoadVersion = 0;
            GameWatch.Instance.ReplayFile = string.Empty;

            GameWatch.Instance.Mode = UIInfo.m_n35.selected ? g_emGameMode.HardCore : g_emGameMode.Normal;
            if (GameWatch.Instance.Mode == g_emGameMode.HardCore)
            {
                GameWatch.Instance.RealMode = true;
            }
            if (UIInfo.m_Mode.selectedIndex == 3)
            {
                GameWatch.Instance.Mode = g_emGameMode.Build;
            }

            // Records the chosen mode settings through BuryingPoint before the scene starts
            // loading.
            GameWatch.Instance.BuryingPoint(BuryingPointType.GameMode, new Dictionary<string, object>() {
                { "RealMode", GameWatch.Instance.RealMode },
                { "SizeLevel", GameWatch.Instance.SizeLevel },
                { "DriverName", GameWatch.Instance.DriverName },
                { "Mode", GameWatch.Instance.Mode }
                 });
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
        });

        UIInfo.m_loadbg.m_n5.onClick.Add(() => { m_Mode.selectedIndex = 0; });
        UIInfo.m_bbg.m_n5.onClick.Add(() => { m_Mode.selectedIndex = 0; });
        UIInfo.m_n36.onClick.Add(() => { Wnd_Achievement.ShowWnd(); });
        // Branches on the status written by UpdateSaveFile. Status 1 (version below the threshold)
        // offers reincarnation through DoLoadOld. Status 2 (mod mismatch) asks before loading.
        // Status 3 (unreadable head) only shows a message. Any other value loads directly.
        UIInfo.m_n24.onClick.Add(() =>
        {
            if (UIInfo.m_n22.selectedIndex < 0)
            {
                return;
            }

            // data holds the file name, data3 the save version as a float and data4 the game mode,
            // all set in UpdateSaveFile.
            var item = UIInfo.m_n22.GetChildAt(UIInfo.m_n22.selectedIndex).asButton;

            if ((int)item.data2 == 1)
            {
                Wnd_Message.Show(TFMgr.Get("抱歉，该存档已经不再被支持。但你可以以它为基础轮回新的世界。\n(也可以通过切换游戏分支为0.94使用老版本继续游戏)\n需要轮回吗？\n"), 2, (rs) =>
                {
                    if (rs == "1")
                    {
                        // The coroutine runs on GameWatch.Instance, which starts all of this
                        // window's coroutines.
                        GameWatch.Instance.StartCoroutine(DoLoadOld((string)item.data));
                    }
                }, true, TFMgr.Get("读取存档"));
            }
            else if ((int)item.data2 == 2)
            {
                Wnd_Message.Show(TFMgr.Get("模组数据不匹配，我们无法保证存档数据的正确性，要继续吗？"), 2, (rs) =>
                {
                    if (rs == "1")
                    {
                        GameWatch.Instance.RealMode = false;
                        GameWatch.Instance.NewbeeMode = false;
                        GameWatch.Instance.LoadFile = string.Empty;
                        GameWatch.Instance.LoadFile = (string)item.data;
                        GameWatch.Instance.LoadVersion = (float)item.data3;
                        GameWatch.Instance.Mode = (g_emGameMode)item.data4;
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
                    }
                }, true, TFMgr.Get("读取存档"));
            }
            else if ((int)item.data2 == 3)
            {
                Wnd_Message.Show(TFMgr.Get("错误的存档，建议删除。"), 1, (rs) =>
                {
                }, true, TFMgr.Get("读取存档"));
            }
            else
            {
                GameWatch.Instance.RealMode = false;
                GameWatch.Instance.NewbeeMode = false;
                GameWatch.Instance.LoadFile = string.Empty;
                GameWatch.Instance.LoadFile = (string)item.data;
                GameWatch.Instance.LoadVersion = (float)item.data3;
                GameWatch.Instance.Mode = (g_emGameMode)item.data4;
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
            }
        });

        UIInfo.m_banben.text = Application.version;
        UIInfo.m_n26.onClick.Add(() =>
        {
            winupdate.ShowOrUpdate();
        });
        UIInfo.m_updatebg.m_n5.onClick.Add(() =>
        {
            UIInfo.m_Update.selectedIndex = 0;
        });
        UIInfo.m_n12.onClick.Add(() =>
        {
            Wnd_Setting.Instance.ShowOrUpdate();
        });
        // Acts only once _InitSettings has made m_n42 visible, so the title screen cannot be left
        // while settings are still loading. When transition "t2" ends, the description is hidden
        // and EnterScreen runs.
        UIInfo.m_n38.onClick.Add(() =>
        {
            if (!UIInfo.m_n42.visible)
            {
                return;
            }
            UIInfo.GetTransition("t2").Play(() =>
            {
                UIInfo.m_Desc.visible = false;
                this.EnterScreen();
            });
        });
        UIInfo.m_n59.onClick.Add(() =>
        {
            // Edits the current seed in an input dialog. An empty or null answer keeps the old
            // seed.
            Wnd_Message.Show(GameWatch.Instance.Seed, 2, (rs) =>
        {
            if (string.IsNullOrEmpty(rs))
            {
                return;
            }
            GameWatch.Instance.Seed = rs;
        }, true, TFMgr.Get("地图种子"), 1);
        });
        UIInfo.m_n46.onClick.Add(() =>
        {
            Wnd_WorkShopUIManager.Instance.Show();
        });

        UIInfo.m_CustomEditor.onClick.Add(() => {
            Wnd_OnlineContentUI.Instance.ShownLineMod(true);
        });
        UIInfo.m_n47.onClick.Add(() => {
            Wnd_OnlineContentUI.Instance.ShownLineMod(false);
        });

        MakeFullScreen();
        this.winupdate.Init();
    }

    /// <summary>
    /// Runs only when more than one mod is known and the MODTEACH flag is unset in both stores. It
    /// sets the flag in both before showing the message. After the message, a tutorial mask points
    /// at m_n46, the button that opens the workshop manager.
    /// </summary>
    public void CheckAndShowFristModMsg()
    {
        if (ModsMgr.Instance.AllMods.Count > 1 && PlayerPrefs.GetInt("MODTEACH", 0) <= 0 && GlobleDataMgr.Instance.GetInt("MODTEACH", 0) <= 0)
        {
            PlayerPrefs.SetInt("MODTEACH", 1);
            GlobleDataMgr.Instance.SetInt("MODTEACH", 1, false);
            PlayerPrefs.Save();
            Wnd_Message.Show(TFMgr.Get("您好，模组管理器已经上线，您曾经使用的模组需要手动在管理器进行激活，另外我们强烈建议直接从模组商店重新订阅相关模组。"), 1, (rs) =>
            {
                Wnd_TeachMash mash = new Wnd_TeachMash();
                mash.LockObject(UIInfo.m_n46);
            });
        }
    }

    /// <summary>
    /// Static and false at start, so the first call with false returns without reloading.
    /// </summary>
    static bool _modsclose = false;

    /// <summary>
    /// Returns early when the state is unchanged, because a change reloads mods and resources.
    /// Otherwise it sets close, clears inited so Init runs again, reloads the UI packages, and runs
    /// ResPreInit with ReloadSettings set to true only for that call. For example, the tutorial
    /// sets true, and a later classic or newbie click sets false and triggers a second reload.
    /// </summary>
    public static void _DoModsClose(bool modsclose)
    {
        if (_modsclose == modsclose)
        {
            return;
        }
        _modsclose = modsclose;
        if (_modsclose)
        {
            ModsMgr.Instance.close = true;
        }
        else
        {
            ModsMgr.Instance.close = false;
        }
        ModsMgr.Instance.inited = false;
        ModsMgr.Instance.Init();
        ModsMgr.Instance.LoadUIPackage();
        GameWatch.Instance.ReloadSettings = true;
        MainManager mana = new MainManager();
        mana.ResPreInit();
        GameWatch.Instance.ReloadSettings = false;
    }

    /// <summary>
    /// Callback from the custom-game window. Map size comes from the pack's "MapSize" label, and a
    /// "HardCore" label value of 1 selects HardCore with RealMode. The driver is always "Template".
    /// The pack is kept in DifPack, which OnShowUpdate clears when the menu shows again.
    /// </summary>
    void NewGame(DifficultyMgr.DifficultyPack pack)
    {
        GameWatch.Instance.RealMode = false;
        GameWatch.Instance.NewbeeMode = false;
        GameWatch.Instance.SizeLevel = pack.GetLabelSelect("MapSize");
        GameWatch.Instance.DriverName = "Template";
        GameWatch.Instance.LoadFile = string.Empty;
        GameWatch.Instance.LoadVersion = 0;
        GameWatch.Instance.ReplayFile = string.Empty;
        GameWatch.Instance.Mode = pack.GetLabelSelect("HardCore") == 1 ? g_emGameMode.HardCore : g_emGameMode.Normal;
        GameWatch.Instance.DifPack = pack;
        if (GameWatch.Instance.Mode == g_emGameMode.HardCore)
        {
            GameWatch.Instance.RealMode = true;
        }
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
    }

    /// <summary>
    /// Reads an old save and builds reincarnation data from it: the school, the three
    /// highest-ranked player NPCs, the names of some other disciples and workers, and the best
    /// magic item. It also picks size, driver and mode, then asks before loading the world.
    /// </summary>
    public IEnumerator DoLoadOld(string path)
    {
        var msg = Wnd_Message.Show(TFMgr.Get("读取旧世界数据,请耐心等待…"), 0, null, false);

        // Waits one fixed update so the progress message can appear before the blocking load
        // starts.
        yield return new WaitForFixedUpdate();
        XiaWorld.SaveLoad.SL_OLDGAME data = null;
        // OldLoad is true only during the load call and is reset whether it succeeds or throws. A
        // thrown exception leaves data null, which the next check reports as a failed load.
        GameWatch.Instance.OldLoad = true;
        try
        {
            data = SaveMgr.Load<XiaWorld.SaveLoad.SL_OLDGAME>(path, true, 100);
            GameWatch.Instance.OldLoad = false;
        }
        catch(Exception)
        {
            GameWatch.Instance.OldLoad = false;
        }

        if (data == null)
        {
            msg.Hide();
            Wnd_Message.Show(TFMgr.Get("旧世界读取失败。"), 1, null, false);
            yield break;
        }

        GameWatch.OLDDATA OldData = new GameWatch.OLDDATA();

        int oldSize = data.MapSize;
        string seed = data.Seed;

        // Reincarnation needs a created school and is refused for Build-mode worlds. Each refusal
        // hides the progress message and ends the coroutine.
        if (data.School.Created)
        {
            OldData.SchoolName = data.School.Name;
            OldData.SchoolRank = data.School.PrestigeRank;
            OldData.SchoolMaster = data.School.GrandMaster;
        }
        else
        {
            msg.Hide();
            Wnd_Message.Show(TFMgr.Get("旧世界尚未创建门派，无法轮回。"), 1, null, false);
            yield break;
        }

        if (data.World.world.GameMode == g_emGameMode.Build)
        {
            msg.Hide();
            Wnd_Message.Show(TFMgr.Get("太虚幻境无法轮回。"), 1, null, false);
            yield break;
        }

        msg.UpdateShow(TFMgr.Get("分析中,请耐心等待…"));

        yield return new WaitForFixedUpdate();

        var things = data.World.thing.Things;

        List<Npc> npcs = new List<Npc>();

        ItemThing Fabao = null;
        float FBvalue = 0;

        foreach (var t in things)
        {
            // Keeps player-owned NPCs that are neither in a tomb nor a corpse.
            if (t is Npc && !(t as Npc).InTomb && !(t as Npc).IsCorpse && t.IsPlayerThing)
            {
                npcs.Add(t as Npc);
            }
            else if(t is ItemThing && (t as ItemThing).IsFaBao)
            {
                ItemThing fab = t as ItemThing;
                // Score for the best item, where GodCount dominates, then Rate, then AttackPower.
                // Example: GodCount 2, Rate 5 and AttackPower 30000 give 200000 + 500 + 3 =
                // 200503. The comparison is strict, so ties keep the first item found, and an item
                // scoring 0 is never chosen.
                var fv = fab.Fabao.GodCount * 100000f + fab.tempdata.Rate * 100f + fab.Fabao.GetProperty(XiaWorld.Fight.g_emFaBaoP.AttackPower) / 10000f;
                if(fv > FBvalue)
                {
                    FBvalue = fv;
                    Fabao = fab;
                }
            }
        }

        List<KeyValuePair<float, Npc>> npcsort = new List<KeyValuePair<float, Npc>>();

        // Sorts HotNpc in descending order by its first element, which is also the value matched
        // against npc.ID below.
        data.HotNpc.Sort((rs1, rs2) =>
        {
            return rs2[0].CompareTo(rs1[0]);
        });

        foreach (var npc in npcs)
        {
            float sortv = 0;
            // Rank is the logic stage plus progress within the stage. For example, stage 3 with
            // StageValue 50 of CurStage.Value 200 gives 3.25. Stage 0 scores 0.
            if (npc.PropertyMgr.Practice.LogicStage > 0)
            {
                sortv = npc.PropertyMgr.Practice.LogicStage + npc.PropertyMgr.Practice.StageValue / npc.PropertyMgr.Practice.CurStage.Value;
            }
            else
            {
                sortv = 0;
            }

            var index = data.HotNpc.FindIndex(rs => { return rs[0] == npc.ID; });
            if(index >= 0)
            {
                // Adds the NPC's position in HotNpc, capped at 3. Index 0 adds nothing and index 5
                // adds 3.
                sortv += Mathf.Min(3, index);
            }
            npcsort.Add(new KeyValuePair<float, Npc>(sortv, npc));
        }
        // Descending sort, so the first three entries become the NPCs carried over in full.
        npcsort.Sort((a1, a2) =>
        {
            return a2.Key.CompareTo(a1.Key);
        });
        List<Npc> vipnpcs = new List<Npc>();
        foreach (var npc in npcsort)
        {
            if(vipnpcs.Count < 3)
            {
                vipnpcs.Add(npc.Value);
            }else
            {
                // Of the remaining NPCs, only the name is kept, and only for non-zombie Worker or
                // Disciple NPCs of a Wisdom race that have not reincarnated and are not gods,
                // visitors, in a tomb or corpses. Names stays null when none qualify.
                var nv = npc.Value;
                var race = NpcMgr.Instance.GetRaceDef(nv.RaceDefName);
                if (race.RaceType == g_emNpcRaceType.Wisdom && nv.Reaincarnate == 0 && !nv.IsGod && !nv.IsVistor && !nv.InTomb && !nv.IsCorpse)
                {
                    if (nv.Rank == g_emNpcRank.Worker || nv.Rank == g_emNpcRank.Disciple)
                    {
                        if (!nv.IsZombie)
                        {
                            if (OldData.Names == null)
                            {
                                OldData.Names = new List<string>();
                            }
                            OldData.Names.Add(nv.GetName());
                        }
                    }

                }
            }
        }

        // Seeds World's random generator from the hash of the old seed string before the NPC data
        // is copied.
        World.SetRandomSeed(data.Seed.GetHashCode());
        foreach (var npc in vipnpcs)
        {
            OldData.Npcs.Add(new GameWatch.OLDDATA.OldNpc() { pname = npc.PropertyMgr.PrefixName, sname = npc.PropertyMgr.SuffixName, sex = npc.Sex });
        }
        if (Fabao != null)
        {
            // The rate is raised to at least 10 and the god count capped at 36. A missing StuffDef
            // stores a null stuff name.
            OldData.FBName = Fabao.tempdata.Ss[1];
            OldData.FBOName = Fabao.Fabao.Oitem;
            OldData.FBOStuff = Fabao.StuffDef == null ? null : Fabao.StuffDef.Name;
            OldData.FBRate = Mathf.Max(10, Fabao.tempdata.Rate);
            OldData.FBQ = Fabao.tempdata.Fs[2];
            OldData.FBGod = Mathf.Min(Fabao.Fabao.GodCount, 36);
            OldData.FBMaker = Fabao.Author;
        }
        GameWatch.Instance.RealMode = data.World.world.RealMode;
        GameWatch.Instance.NewbeeMode = false;
        GameWatch.Instance.Seed = seed;
        // Falls back to size level 2 when the old map size is not in MAPSIZES. If several entries
        // match, the last matching index wins.
        int OldSizeLevel = 2;
        for (int i = 0; i < GameDefine.MAPSIZES.Length; i++)
        {
            if (GameDefine.MAPSIZES[i] == oldSize)
            {
                OldSizeLevel = i;
            }
        }
        GameWatch.Instance.SizeLevel = OldSizeLevel;
        GameWatch.Instance.LoadFile = string.Empty;
        GameWatch.Instance.Mode = data.World.world.GameMode;
        // The old save's driver is kept unless the old world was in real mode, which forces
        // "HardFate".
        GameWatch.Instance.DriverName = data.EventDriver.Driver;
        if (GameWatch.Instance.RealMode)
        {
            GameWatch.Instance.DriverName = "HardFate";
        }
        msg.Hide();
        // The size label is read from m_n15 at OldSizeLevel, so that list must have an entry for
        // every MAPSIZES index.
        var msgt = string.Format(TFMgr.Get("你将以以下配置轮回:\n尺寸：{0}\n难度：{1}\n{2}现在进入吗？"), UIInfo.m_n15.items[OldSizeLevel],
        GameEventMgr.Instance.GetDriverDef(GameWatch.Instance.DriverName).DisplayName, GameWatch.Instance.RealMode ? TFMgr.Get("真仙模式\n") : string.Empty);
        // OldData is stored only when the player confirms. Declining clears it, so a later start
        // does not inherit it.
        Wnd_Message.Show(msgt, 2, (rs) =>
        {
            if (rs == "1")
            {
                GameWatch.Instance.OldData = OldData;
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GameWorld");
            }
            else
            {
                GameWatch.Instance.OldData = null;
            }

        }, false);
    }

    /// <summary>
    /// Runs the settings load on GameWatch.Instance.
    /// </summary>
    void InitSettings()
    {
        GameWatch.Instance.StartCoroutine(_InitSettings());
    }

    /// <summary>
    /// Shows the description panel again and reloads mods with ReloadSettings set. _InitSettings
    /// clears that flag when the reload ends.
    /// </summary>
    public void ResetSettings()
    {
        UIInfo.m_Desc.alpha = 1;
        UIInfo.m_Desc.visible = true;
        ModsMgr.Instance.inited = false;
        ModsMgr.Instance.Init();
        ModsMgr.Instance.LoadUIPackage();
        GameWatch.Instance.ReloadSettings = true;
        InitSettings();
    }

    /// <summary>
    /// While PreInit runs, m_n72 is shown with its progress bound to m_n71, and m_n42 is hidden,
    /// which blocks the m_n38 handler. Both are swapped back when loading ends, and the language
    /// picker is rebuilt from the freshly loaded definitions.
    /// </summary>
    IEnumerator _InitSettings()
    {
        UIInfo.m_n72.visible = true;
        UIInfo.m_n42.visible = false;
        MainManager MainManager = new MainManager();

        yield return MainManager.PreInit(UIInfo.m_n71);

        GameWatch.Instance.ReloadSettings = false;
        UIInfo.m_n72.visible = false;
        UIInfo.m_n42.visible = true;
        this.UpdateLanguage();
    }

    /// <summary>
    /// Writes each manager's Instance to the log, which also touches each of those static
    /// properties.
    /// </summary>
    void Check()
    {
        Debug.Log(EventMgr.Instance);
        Debug.Log(LuaMgr.Instance);
        Debug.Log(ReplayMgr.Instance);
        Debug.Log(MapStoryMgr.Instance);
        Debug.Log(SchoolGlobleMgr.Instance);
        Debug.Log(SchoolMgr.Instance);
        Debug.Log(PropertyMgr.Instance);
        Debug.Log(ModifierMgr.Instance);
        Debug.Log(BiomenMgr.Instance);
        Debug.Log(PlacesMgr.Instance);
        Debug.Log(PracticeMgr.Instance);
        Debug.Log(TerrainMgr.Instance);
        Debug.Log(ThingMgr.Instance);
        Debug.Log(AreaMgr.Instance);
        Debug.Log(CommandMgr.Instance);
        Debug.Log(NpcMgr.Instance);
        Debug.Log(EsotericaMgr.Instance);
        Debug.Log(WorldMgr.Instance);
        Debug.Log(JobMgr.Instance);
        Debug.Log(GameEventMgr.Instance);
        Debug.Log(UILogicMgr.Instance);
        Debug.Log(TeachExMgr.Instance);
        Debug.Log(SaveMgr.Instance);
        Debug.Log(MsgMgr.Instance);
    }

    bool enterscreen = false;
    /// <summary>
    /// Shows the update window if a newer version is already known. It also shows page 1 of that
    /// window once, tracked by ShowUpdateBig. Setting enterscreen lets GetUpdate show the window
    /// itself if its reply arrives after this.
    /// </summary>
    void EnterScreen()
    {
        Resolution res = Screen.currentResolution;
        ModsMgr.Instance.ShowMsg();
        if (NeedShow > 0)
        {
            winupdate.ShowOrUpdate();
        }
        if (PlayerPrefs.GetInt("ShowUpdateBig", 0) == 0)
        {
            winupdate.ShowOrUpdate(1);
            PlayerPrefs.SetInt("ShowUpdateBig", 1);
        }
        enterscreen = true;
    }

    /// <summary>
    /// Stores the pending version as "CurV", so the next GetUpdate finds no newer version until the
    /// remote number rises again.
    /// </summary>
    public void UpdateGotIt()
    {
        if (NeedShow > 0)
        {
            GlobleDataMgr.Instance.SetFloat("CurV", NeedShow);
            NeedShow = 0;
        }
    }

    /// <summary>
    /// Ignores a cleared selection (-1). Driver index 0 also clears m_n35, in line with the check
    /// in the m_n35 handler.
    /// </summary>
    void DriverChanged()
    {
        if (UIInfo.m_n16.selectedIndex == -1)
        {
            return;
        }
        KLog.Dbg(UIInfo.m_n16.selectedIndex.ToString());
        UIInfo.m_n54.visible = true;
        UIInfo.m_n53.text = DriverDesc[UIInfo.m_n16.selectedIndex];
        if (UIInfo.m_n16.selectedIndex == 0)
        {
            UIInfo.m_n35.selected = false;
        }
    }

    private void CheckGameVaild()
    {
        GameWatch.Instance.StartCoroutine(this.GetUpdate());
    }

    /// <summary>
    /// Fetches the remote version and then the update text. A remote version above the stored
    /// "CurV" counts as new: stored 1.2 and remote 1.3 set hasNew. The update window is touched
    /// only if the menu still exists and "GameWorld" is not the active scene.
    /// </summary>
    IEnumerator GetUpdate()
    {
        WWW verison_url = new WWW("http://updates.example/update/v.txt");
        yield return verison_url;
        float curv = float.Parse(verison_url.text);
        bool hasNew = GlobleDataMgr.Instance.GetFloat("CurV", 0) < curv;
        UIInfo.m_new.visible = hasNew;
        UIInfo.m_new.text = curv.ToString();

        WWW url = new WWW("http://updates.example/update/update.txt");
        yield return url;
        if (UIInfo == null || SceneManager.GetActiveScene().name == "GameWorld")
        {

        }
        else
        {
            if (hasNew)
            {
                NeedShow = curv;
                if (enterscreen)
                {
                    winupdate.ShowOrUpdate();
                }
            }
            winupdate.SetUpdateText(url.text);
        }
    }

    /// <summary>
    /// Rescans the saves folder and rebuilds the list. If the folder is missing it returns before
    /// clearing, leaving the current list as it was.
    /// </summary>
    void UpdateSaveFile()
    {
        var savepath = GFileUtil.LocateFile("saves");
        if (!Directory.Exists(savepath))
        {
            return;
        }
        savedatas.Clear();
        DirectoryInfo TheFolder = new DirectoryInfo(GFileUtil.LocateFile("saves"));
        var sources = TheFolder.GetFiles("*.save", SearchOption.AllDirectories);

        foreach (FileInfo NextFile in sources)
        {
            // Strips the 5-character ".save" suffix, so "abc.save" becomes "abc".
            var file = NextFile.Name.Remove(NextFile.Name.Length - 5);
            try
            {
                int oldv;
                SaveMgr.SaveHead taga = GameUlt.GetFileHead(GFileUtil.LocateFile(string.Format("/saves/{0}.save", file)), out oldv);
                taga.file = file;
                savedatas.Add(taga);
            }
            catch (Exception exp)
            {
                KLog.Err(exp.ToString());
                // A head that cannot be read still gets an entry, with V set to -1, so the list
                // can show it as broken.
                savedatas.Add(new SaveMgr.SaveHead() { file = file, V = -1 });
            }
        }
        // Sorts newest first by the parsed U timestamp, since b's date is compared with a's. An
        // empty U counts as DateTime.MinValue, so such entries sort last.
        savedatas.Sort((a, b) =>
        {
            var ad = DateTime.MinValue;
            if (!string.IsNullOrEmpty(b.U))
            {
                ad = DateTime.Parse(b.U);
            }

            var bd = DateTime.MinValue;
            if (!string.IsNullOrEmpty(a.U))
            {
                bd = DateTime.Parse(a.U);
            }
            return ad.CompareTo(bd);
        });
        UIInfo.m_n22.RemoveChildrenToPool();

        // Saves with a version below 0.95 are marked status 1 and can only be used for
        // reincarnation.
        float minv = 0.95f;

        foreach (var s in savedatas)
        {
            var item = UIInfo.m_n22.AddItemFromPool() as UI_LoadLable;
            try
            {
                bool canuse = true;

                string displayname = s.file;
                string name = displayname;

                // Broken entries store only the file name, so rename and delete can still act on them.
                if (s.V == -1)
                {
                    item.title = string.Format(TFMgr.Get("{0}[color=#ff0000](错误)[/color]"), name);
                    item.data = displayname;
                    item.data2 = 3;
                    item.m_error.visible = true;
                    item.m_n113.onClick.Add(OnClickDel);
                    item.m_n116.onClick.Add(OnClickChangeName);
                    continue;
                }

                // A name that fails WordCheck is masked only in the title. data keeps the real
                // file name for loading, renaming and deleting.
                if (GameUlt.WordCheck(name))
                {
                    name = "*********";
                }
                if (s.M == g_emGameMode.HardCore)
                {
                    name = string.Format(TFMgr.Get("{0}[color=#9e6404][真仙][/color]"), name);
                }
                if (s.M == g_emGameMode.Build)
                {
                    name = string.Format(TFMgr.Get("{0}[color=#9e6404][幻境][/color]"), name);
                }

                string vdesc = string.Empty;
                if (s.V < minv)
                {
                    item.title = string.Format("{0}[color=#ff0000]({1})[/color]", name, s.V);
                    item.data = displayname;
                    item.data2 = 1;
                    item.data3 = s.V;
                    item.data4 = s.M;
                    vdesc = s.U + TFMgr.Get("\n该存档版本号过低，可以轮回开局。\n");
                    canuse = false;
                }
                else
                {
                    item.title = string.Format("{0}", name);
                    item.data2 = 0;
                    item.data3 = s.V;
                    item.data4 = s.M;
                    item.data = displayname;
                    vdesc = s.U;
                }

                bool match;
                // A mod mismatch turns status 0 into 2 but leaves status 1, so old saves still
                // take the reincarnation path.
                var mods = ModsMgr.Instance.CheckMods(s.Ms, out match);
                if (!match)
                {
                    if ((int)item.data2 == 0)
                    {
                        item.data2 = 2;
                    }
                }
                item.tooltips = vdesc + mods;
                item.m_error.visible = !canuse || !match;
                item.m_n113.onClick.Add(OnClickDel);
                item.m_n116.onClick.Add(OnClickChangeName);
                item.enabled = true;
            }
            catch (Exception exp)
            {
                KLog.Err(exp.ToString());
                item.enabled = false;
            }
        }
    }

    /// <summary>
    /// Renames a save from an input dialog restricted to names without path separators, wildcards,
    /// quotes, angle brackets, pipes or commas. A null or unchanged name does nothing. A free name
    /// moves the file and updates the item in place.
    /// </summary>
    void OnClickChangeName(EventContext context)
    {
        var item = (context.sender as GObject).parent as UI_LoadLable;
        var file = (string)item.data;

        var savepath = GFileUtil.LocateFile(string.Format("/saves"));
        string fileName = string.Format("{0}/{1}.save", savepath, file);
        Wnd_Message.Show("", 2, (rs) =>
        {
            if (rs == null || rs == file)
            {
                return;
            }

            string newName = string.Format("{0}/{1}.save", savepath, rs);

            if (!File.Exists(newName))
            {
                File.Move(fileName, newName);
                item.title = rs;
                item.data = rs;
            }
            else
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("已存在同名文档，确定覆盖原存档吗？这将不可逆转。"), file), 2, (rs2) =>
                {
                    if (rs2 == "1")
                    {
                        // Overwriting first moves the source to a ".tmp" file, deletes the target
                        // and then moves the temp file into place. The list is then rebuilt, since
                        // the overwritten entry must go.
                        string tempName = fileName + ".tmp";
                        File.Move(fileName, tempName);
                        if (File.Exists(newName))
                        {
                            File.Delete(newName);
                        }
                        File.Move(tempName, newName);
                        this.UpdateSaveFile();
                    }
                });

            }
        }, true, "输入存档名", 1, 0, file).SetInputRestrict(@"^[^\\/:*?""<>|,]+$");
    }

    /// <summary>
    /// Deletes the file only after confirmation and removes just that item from the list, without
    /// rescanning the folder.
    /// </summary>
    void OnClickDel(EventContext context)
    {
        var item = (context.sender as GObject).parent;
        var taga = (string)item.data;

        string fileName = GFileUtil.LocateFile(string.Format("/saves/{0}.save", taga));
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要删除存档{0}吗？这将不可逆转。"), taga), 2, (rs) =>
        {
            if (rs == "1")
            {
                File.Delete(fileName);
                UIInfo.m_n22.RemoveChild(item);
            }
        });
    }

    /// <summary>
    /// Clears OldData and DifPack left by an earlier start so the next game does not reuse them. A
    /// pending LoadFail error shows a message once, then resets the error and TempMods. The scene's
    /// "BG" object is wrapped into the background graph on each show.
    /// </summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        GameWatch.Instance.OldData = null;
        GameWatch.Instance.DifPack = null;

        if (GameWatch.Instance.Error == g_emGameError.LoadFail)
        {
            Wnd_Message.Show(TFMgr.Get("非常抱歉！存档读取失败。\n愤怒的您可能会责怪开发团队，您的确有理由这样做，这本不应该发生。\n我们非常抱歉！请尝试检查你的模组配置或者读取旧的存档。\n如果需要支持或者报告问题，请发送邮件至:qa@studio.example。"), 1, null, false);
            GameWatch.Instance.TempMods = null;
            GameWatch.Instance.Error = g_emGameError.None;
        }

        GoWrapper wrapper = new GoWrapper(GameObject.Find("BG"));

        UIInfo.m_BGHelper.asGraph.SetNativeObject(wrapper);
    }

    /// <summary>
    /// Runs each frame. Loading needs a selected save, starting needs both a size and a driver
    /// selected, and the saving indicator follows GameWatch.Instance.Saving.
    /// </summary>
    protected override void OnUpdate()
    {
        UIInfo.m_n24.enabled = UIInfo.m_n22.selectedIndex >= 0;
        UIInfo.m_n17.enabled = !(UIInfo.m_n15.selectedIndex < 0 || (UIInfo.m_n16.selectedIndex < 0));
        UIInfo.m_saving.visible = GameWatch.Instance.Saving;

        base.OnUpdate();
    }

    /// <summary>
    /// Disposes the update window together with the menu.
    /// </summary>
    public override void Dispose()
    {
        winupdate.Dispose();
        base.Dispose();
    }

    protected override void OnHide()
    {
    }
}
