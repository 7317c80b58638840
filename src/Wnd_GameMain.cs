/*
 * Runs the in-game main HUD window. OnInit builds the FairyGUI content pane once, wires its
 * buttons, lists and popup menu to handlers, and registers for speed, weather, task and warehouse
 * events. OnUpdate refreshes HUDs, the hovered-grid readout and the thing panel every frame. It
 * rebuilds the NPC head list and clock at most about every 0.05 real seconds when the world frame
 * has advanced, and redraws the shortage list only after a warehouse change sets WillUpdateNeed.
 * The left main menu drives a two-level build list indexed by listKind and listType into
 * UILogicMgr.MainMenuListDatas, and each entry hands control to UILogicMgr.ChangeMode. NPC
 * filters, sort type and compact mode are loaded from GlobleDataMgr at init, and message rows are
 * tracked in MsgPool by a string key so a repeated message replaces its row.
 */
using DG.Tweening;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_GameMain : Window
{
    /// <summary>
    /// Backing field for NpcHeadSimpleMode. InitNpcShowConditionBnt loads it straight from the
    /// saved setting, so the setter's rebuild and save do not run during init.
    /// </summary>
    public bool _NpcHeadSimpleMode = false;
    /// <summary>
    /// Inverted visibility flags: index 0 true hides disciples, index 1 true hides workers.
    /// ShowDisciple and ShowWorker read them negated, and they are saved as hide_state_0 and
    /// hide_state_1.
    /// </summary>
    private bool[] hide_state = new bool[2];
    /// <summary>
    /// Picks the comparer in UpdateNpcs: 0 by becoming player, 1 by becoming disciple, 2 by master
    /// rank, 3 by stage value. Any other value keeps the default order.
    /// </summary>
    private int _NpcSortType = 0;
    public XiaWorld.UI.InGame.UI_WindowGameMain UIInfo;
    /// <summary>
    /// listKind is the open main menu button name and listType the selected tab title. Together
    /// they index UILogicMgr.MainMenuListDatas[listKind][listType] in the click handlers, and
    /// DisSelect resets both to null.
    /// </summary>
    public string listType;
    public string listKind;
    public Panel_ThingInfo PanelThingInfo;
    private Panel_ResTree ResTree;
    public Panel_MiniMap MiniMap;
    /// <summary>
    /// Tab titles shown in m_MainList.m_ListType. RenderShowListType reads them by index, so this
    /// list is filled before numItems is set.
    /// </summary>
    List<string> ListTypes = new List<string>();
    /// <summary>
    /// Static cache of the item-spawn menu tree. OnInit sets it to null, so UpdateItemMenu rebuilds
    /// it from the current thing defs on first use.
    /// </summary>
    private static List<GM_MenuData> BMRoots;
    /// <summary>
    /// True while star-viewing mode is on. __clickFengshui toggles it, and UpdateGridInfo reads it
    /// to fill the element bars.
    /// </summary>
    public bool openFengshui = false;
    /// <summary>
    /// Sky camera background saved on entering star-viewing mode and restored on leaving it.
    /// </summary>
    private Color skyoldcolor;
    /// <summary>
    /// Text that ChangeHeadMsg restores when it is given an empty string.
    /// </summary>
    private string HeadMsgBase;
    /// <summary>
    /// Name of the main menu button whose panel is open, or empty. __clickSelectMenu compares
    /// against it to toggle, and DisSelect uses it as its default target.
    /// </summary>
    private string curmainname = string.Empty;
    /// <summary>
    /// Every HUD made by CreateThingHUD; UpdateHUD walks this list each frame.
    /// </summary>
    private List<ThingHUD> huds = new List<ThingHUD>();
    /// <summary>
    /// Name of the material last picked in the stuff list. UpdateStuffList preselects it when that
    /// material appears again.
    /// </summary>
    private string LastStuff;
    /// <summary>
    /// Dirty flag, set by the WarehouseItemChange handler and cleared by OnUpdate after UpdateNeed
    /// runs. It starts true, so the first frame draws the shortage list.
    /// </summary>
    private bool WillUpdateNeed = true;
    /// <summary>
    /// lastFrame and lastSecond throttle the NPC list and clock refresh in OnUpdate.
    /// </summary>
    private int lastFrame = -1;
    private float lastSecond;
    /// <summary>
    /// Popup opened from the System button. It is not part of contentPane, so Dispose disposes it
    /// explicitly.
    /// </summary>
    PopupMenu MainMenu = new PopupMenu();
    /// <summary>
    /// Mouse grid key from the previous UpdateGridInfo call; an unchanged key skips the refresh.
    /// </summary>
    private int lastkey;
    #region 通用功能
    public bool ShowDisciple
    {
        get
        {
            return !hide_state[0];
        }
        set
        {
            // Setting the current value does nothing. A different value flips the inverted hide
            // flag, refreshes the filter button, rebuilds the list and saves both flags.
            if (ShowDisciple == value) return;
            hide_state[0] = !value;
            UpdateNpcShowConditionBnt();
            UpdateNpcs();
            SaveNpcSwitchShowCondition();
        }
    }

    public bool ShowWorker
    {
        get
        {
            return !hide_state[1];
        }
        set
        {
            // Same guard and refresh sequence as ShowDisciple, applied to the worker flag at index
            // 1.
            if (ShowWorker == value) return;
            hide_state[1] = !value;
            UpdateNpcShowConditionBnt();
            UpdateNpcs();
            SaveNpcSwitchShowCondition();
        }
    }
    public int NpcSortType
    {
        get
        {
            return _NpcSortType;
        }
        set
        {
            // An equal value is ignored; any change rebuilds the NPC list at once with the new
            // comparer.
            if (_NpcSortType == value) return;
            _NpcSortType = value;
            UpdateNpcs();
        }
    }
    private void UpdateLisNpcLineGap()
    {
        // Compact rows sit 6 apart and full rows 16.
        UIInfo.m_lisNpcs.lineGap = _NpcHeadSimpleMode ? 6 : 16;
    }
    public bool NpcHeadSimpleMode
    {
        get
        {
            return _NpcHeadSimpleMode;
        }
        set
        {
            if (_NpcHeadSimpleMode == value) return;
            _NpcHeadSimpleMode = value;
            // AddNpcHead and AddNpcHeadSimple cast the existing child to their own row type and
            // append a new row when the cast gives null. Rows of the other type would therefore
            // remain, so the list is emptied to the pool before rebuilding.
            UIInfo.m_lisNpcs.RemoveChildrenToPool();
            UpdateLisNpcLineGap();
            UpdateNpcs();
            UpdateNpcShowConditionBnt();
            // Saved as 1 or 0 under the key that InitNpcShowConditionBnt reads.
            GlobleDataMgr.Instance.SetInt("_NpcHeadSimpleMode", value ? 1 : 0);
        }
    }
    public static Wnd_GameMain Instance
    {
        get
        {
            // Resolved through UILogicMgr on every access rather than cached in this class.
            return UILogicMgr.GetWindow<Wnd_GameMain>();
        }
    }
    public void ShowMainMenu()
    {
        Window w = GRoot.inst.GetTopWindow();
        // The popup is suppressed while the story selection window is on top, detected by the
        // window's type name.
        if (w != null && w.GetType().Name == "Wnd_StorySelect")
        {
            return;
        }
        // The popup is anchored to the fifth child of the main menu.
        MainMenu.Show(UIInfo.m_MainMenu.GetChildAt(4));
    }
    #endregion

    protected override void OnInit()
    {
        // Static cache cleared so that the item-spawn tree is rebuilt for this window instance.
        BMRoots = null;
        MainMenu.AddItem(TFMgr.Get("拍照模式"), () => { Wnd_Camera.Instance.Show(); });
        MainMenu.AddItem(TFMgr.Get("问题上报"), () => { Wnd_Bug.Instance.Show(); });
        // Saving is offered only in Normal and Build modes.
        if (World.Instance.GameMode == g_emGameMode.Normal || World.Instance.GameMode == g_emGameMode.Build)
        {
            MainMenu.AddItem(TFMgr.Get("存档"), () => { Wnd_Save.Instance.ShowOrUpdate(); });
        }
        MainMenu.AddItem(TFMgr.Get("自定义快捷键"), () => { Wnd_InputPanel.Instance.Show(); });
        // Difficulty adjustment appears only in Normal mode when a difficulty pack exists. The
        // pack chosen in the dialog is written back through SetDifPack.
        if (World.Instance.GameMode == g_emGameMode.Normal && (GameEventMgr.Instance.GetDifPack() != null))
        {
            MainMenu.AddItem(TFMgr.Get("难度调整"), () => {
                Wnd_GameDIY f = Wnd_GameDIY.ShowWnd(pack => {
                    GameEventMgr.Instance.SetDifPack(pack);
                }, GameEventMgr.Instance.GetDifPack(), true);
            });
        }
        MainMenu.AddItem(TFMgr.Get("系统设置"), () => { Wnd_Setting.Instance.ShowOrUpdate(); });
        // Outside HardCore, return and quit sit behind a confirmation whose callback proceeds only
        // on the answer "1". HardCore instead offers auto-save variants, passing 1 or 2 to
        // DoAutoSave, plus the achievements window.
        if (World.Instance.GameMode != g_emGameMode.HardCore)
        {
            MainMenu.AddItem(TFMgr.Get("返回主菜单"), () =>
            {
                Wnd_Message.Show(TFMgr.Get("返回主菜单将会丢失所有未保存的进度，确定要返回吗？"), 2, (r) =>
                {
                    if (r == "1")
                    {
                        GameWatch.Instance.Back2Menu();
                    }
                });
            });
            MainMenu.AddItem(TFMgr.Get("退出游戏"), () =>
            {
                Wnd_Message.Show(TFMgr.Get("退出将会丢失所有未保存的进度，确定要退出吗？"), 2, (r) =>
                {
                    if (r == "1")
                    {
                        GameWatch.QuitApplication();
                    }
                });
            });
        }
        else
        {
            MainMenu.AddItem(TFMgr.Get("存档并返回"), () =>
            {
                MainManager.Instance.DoAutoSave(1, false);
            });
            MainMenu.AddItem(TFMgr.Get("存档并退出"), () =>
            {
                MainManager.Instance.DoAutoSave(2, false);
            });
            MainMenu.AddItem(TFMgr.Get("数据与成就"), () =>
            {
                Wnd_Achievement.ShowWnd();
            });
        }

        this.bringToFontOnClick = false;
        // The content pane has to exist before all the wiring below, which goes through UIInfo.
        UIInfo = XiaWorld.UI.InGame.UI_WindowGameMain.CreateInstance();
        this.contentPane = UIInfo;
        this.MakeFullScreen();
        this.AddRelation(GRoot.inst, RelationType.Size);
        UIInfo.m_MainMenu.onClickItem.Add(__clickSelectMenu);
        UIInfo.m_TopMenu.onClickItem.Add(__clickSelectTopMenu);
        UIInfo.m_MainList.m_ListType.itemRenderer = RenderShowListType;
        UIInfo.m_MainList.m_ListType.onClickItem.Add(__clickSelectType);
        // With opaque false, clicks on the empty areas of these containers are not blocked and
        // pass to whatever lies beneath.
        UIInfo.m_MainList.m_ListType.opaque = false;
        UIInfo.m_MainList.m_List.onClickItem.Add(__clickSelectList);
        UIInfo.m_MainList.m_List.opaque = false;
        UIInfo.m_ResNeed.opaque = false;
        UIInfo.m_weathers.opaque = false;
        UIInfo.m_ResNeed.m_n77.opaque = false;

        UIInfo.m_resfull.opaque = false;
        UIInfo.m_resfull.m_n76.opaque = false;
        UIInfo.m_task.opaque = false;
        PanelThingInfo = new Panel_ThingInfo(UIInfo.m_thinginfo);

        UIInfo.m_lisNpcs.RemoveChildrenToPool();

        UIInfo.m_gameplay.onClickItem.Add(__clickGamePlayMenu);
        // Starts with the 1x speed button selected; OnGameSpeedChange keeps the selection in step
        // after that.
        UIInfo.m_gameplay.AddSelection(1, false);
        UIInfo.m_lisNpcs.opaque = false;
        UIInfo.m_guanxing.onClick.Add(__clickFengshui);
        // m_n103 toggles the minimap panel m_n102, whose update OnUpdate runs only while it is
        // visible.
        UIInfo.m_n103.onClick.Add(() => { UIInfo.m_n102.visible = !UIInfo.m_n102.visible; });
        EventMgr.Instance.RegisterEvent(g_emEvent.GameSpeedChange, OnGameSpeedChange);
        EventMgr.Instance.RegisterEvent(g_emEvent.WeatherUpdate, OnWeatherChange);
        EventMgr.Instance.RegisterEvent(g_emEvent.TaskUpdate, UpdateTask);
        // Warehouse changes only mark the shortage list dirty, so OnUpdate redraws it at most once
        // per frame however many events arrive.
        EventMgr.Instance.RegisterEvent(g_emEvent.WarehouseItemChange, (t, obs) =>
        {
            WillUpdateNeed = true;
        });
        // The season tooltip is computed when shown, so the remaining day count is current.
        UIInfo.m_sesson.SetTooltip((obj, o) =>
        {
            int days = World.Instance.Weather.GetSeasonDays();
            return string.Format(TFMgr.Get("{1}季\n剩余{0}天"), days, GameDefine.sessontxt[(int)World.Instance.Weather.GetSeason()]);
        });
        // The build button closes the thing panel and opens the Builds list; OpenBuild triggers
        // the same path.
        UIInfo.m_buildbnt.onClick.Add(() =>
        {
            PanelThingInfo.Hide();
            UpdateMainList("Builds");
            UILogicMgr.Instance.ShowMiniHelp(8);
        });


        ResTree = new Panel_ResTree(UIInfo.m_resfull);

        UIInfo.m_ShowElement.onClick.Add(() => { UIInfo.m_n79.visible = !UIInfo.m_n79.visible; });
        // Speed button tooltips are set by list position: pause, 1x, 2x and the variable top
        // speed. The last one is a callback so it follows the current MaxSpeed setting; MaxSpeed 2
        // shows 5.
        for (int i = 0; i < UIInfo.m_gameplay.numItems; i++)
        {
            GObject obj = UIInfo.m_gameplay.GetChildAt(i);
            switch (i)
            {
                case 0:
                    obj.tooltips = TFMgr.Get("游戏 暂停/继续\n[keycode]GamePauseOrPlay[/keycode]");
                    break;
                case 1:
                    obj.tooltips = TFMgr.Get("1倍速\n[keycode]SpeedP[/keycode]  降低速度\n[keycode]SpeedN[/keycode]  提升速度");
                    break;
                case 2:
                    obj.tooltips = TFMgr.Get("2倍速\n[keycode]SpeedP[/keycode]  降低速度\n[keycode]SpeedN[/keycode]  提升速度");
                    break;
                case 3:
                    obj.SetTooltip((o, data) =>
                    {
                        return string.Format(TFMgr.Get("{0}倍速\n[keycode]SpeedP[/keycode]  降低速度\n[keycode]SpeedN[/keycode]  提升速度")
                        , GlobleDataMgr.Instance.GetInt("MaxSpeed", 0) + 3);
                    });
                    break;
            }
        }
        MiniMap = new Panel_MiniMap(UIInfo.m_n102);        
        Wnd_MessageBox.Instance.Show();
        // MessageMgr.UseOldMessage decides whether the old or the new message manager replays its
        // existing messages into the window.
        if (MessageMgr.UseOldMessage)
        {
            MsgMgr.Instance.ShowAll();
        }
        else
        {
            MessageMgr.Instance.ShowAll();
        }
        // In Build mode the first three main menu buttons are disabled.
        if (GameWatch.Instance.Mode == g_emGameMode.Build)
        {
            for (int i = 0; i < 3; i++)
            {
                GObject obj = UIInfo.m_MainMenu.GetChildAt(i);
                obj.enabled = false;
            }
        }
        this.UIInfo.m_buildbnt.SetTooltip(this.BuildBtnToolTip);
        // Each main menu button shares one tooltip callback, which receives the button itself as
        // data.
        foreach (GObject item in UIInfo.m_MainMenu.GetChildren())
        {
            item.SetTooltip(this.MainMenuItemToolTip, item);
        }

        UIInfo.m_buildmenu.visible = GameWatch.Instance.Mode == g_emGameMode.Build;

        // Build mode also fills the build tools list.
        if (GameWatch.Instance.Mode == g_emGameMode.Build)
        {
            UpdateBuildMode();
        }
        // Runs last because it reads saved settings into controls created above.
        InitNpcShowConditionBnt();
    }

    private void InitNpcShowConditionBnt()
    {
        // Values are loaded straight into fields, bypassing the property setters, so nothing is
        // rebuilt or saved again here. Left click on m_n110 cycles visibility and right click
        // toggles compact mode.
        _NpcHeadSimpleMode = GlobleDataMgr.Instance.GetInt("_NpcHeadSimpleMode", 0) == 1;
        UpdateLisNpcLineGap();
        hide_state[0] = GlobleDataMgr.Instance.GetInt("hide_state_0", 0) == 1;
        hide_state[1] = GlobleDataMgr.Instance.GetInt("hide_state_1", 0) == 1;
        _NpcSortType = GlobleDataMgr.Instance.GetInt("NpcSortType", 0);
        UpdateNpcShowConditionBnt();
        UIInfo.m_n110.onClick.Add(__clickNpcSwitchShowCondition);
        UIInfo.m_n110.onRightClick.Add(__rightclickNpcSwitchShowCondition);
        UIInfo.m_n110.SetTooltip(GetNpcShowConditionTip);
    }

    private string BuildBtnToolTip(GObject arg1, object arg2)
    {
        // The build label gets a shortcut line only when a "BuildPanel" key entry exists. That
        // line shows the bound key, or the none label when the entry has no key.
        string ret = TFMgr.Get("建造");
        InputMgr.InputKeyData InputKeyData = InputMgr.Instance.GetInputKeyData("BuildPanel");
        if (InputKeyData != null)
        {
            if (!string.IsNullOrEmpty(InputKeyData.GetKeyCodeStr()))
            {
                ret = string.Format("{0}\n{1}：{2}", ret, TFMgr.Get("快捷键"), InputKeyData.GetKeyCodeStr());
            }
            else
            {
                ret = string.Format("{0}\n{1}：{2}", ret, TFMgr.Get("快捷键"), TFMgr.Get("无"));
            }
        }

        return ret;
    }

    private string MainMenuItemToolTip(GObject arg1, object arg2)
    {
        // Maps each main menu button title to its input key entry ("World", "School", "Work" or
        // "Help") and returns a shortcut line, then appends any text set through SetMainBntMsg.
        // The System button returns null and so shows no tooltip. The cast expects the tooltip to
        // be attached only to UI_WndBnt_Menu items.
        UI_WndBnt_Menu obj = arg1 as UI_WndBnt_Menu;
        if (obj.m_title.text == TFMgr.Get("系统")) return null;
        string inputKeyData = null;
        if (obj.m_title.text == TFMgr.Get("天下"))
        {
            var d = InputMgr.Instance.GetInputKeyData("World");
            if (d != null)
            {
                inputKeyData = d.GetKeyCodeStr();
            }

        }
        if (obj.m_title.text == TFMgr.Get("门派"))
        {
            var d = InputMgr.Instance.GetInputKeyData("School");
            if (d != null)
            {
                inputKeyData = d.GetKeyCodeStr();
            }
        }
        if (obj.m_title.text == TFMgr.Get("工作"))
        {
            var d = InputMgr.Instance.GetInputKeyData("Work");
            if (d != null)
            {
                inputKeyData = d.GetKeyCodeStr();
            }
        }
        if (obj.m_title.text == TFMgr.Get("帮助"))
        {
            var d = InputMgr.Instance.GetInputKeyData("Help");
            if (d != null)
            {
                inputKeyData = d.GetKeyCodeStr();
            }
        }

        // A button with no mapping or no bound key still gets a shortcut line reading none.
        if (!string.IsNullOrEmpty(inputKeyData))
        {
            inputKeyData = string.Format("{0}:{1}", TFMgr.Get("快捷键"), inputKeyData);
        }
        else
        {
            inputKeyData = string.Format("{0}:{1}", TFMgr.Get("快捷键"), TFMgr.Get("无"));
        }
        if (!string.IsNullOrEmpty(obj.tooltips))
        {
            inputKeyData = string.Format("{0}\n{1}", inputKeyData, obj.tooltips);
        }
        return inputKeyData;
    }

    /// <summary>
    /// One build tool: its label, tooltip and click action.
    /// </summary>
    private struct BuildModeBnt
    {
        public string name;
        public string desc;
        public EventCallback0 act;
    }
    /// <summary>
    /// Field initializers cannot reference instance members, so the item action is the static
    /// UpdateItemMenu and the lambdas capture nothing from this window. Labels are translated when
    /// the window object is constructed.
    /// </summary>
    List<BuildModeBnt> BMBnts = new List<BuildModeBnt>()
    {
        new BuildModeBnt(){name=TFMgr.Get("时间变化"),desc=TFMgr.Get("调整当前时间"),act=()=>{MapStoryMgr.Instance.TriggerStorySelection("BuildMode_ChangeTime", null);}},
        new BuildModeBnt(){name=TFMgr.Get("季节变化"),desc=TFMgr.Get("更换当前季节"),act=()=>{MapStoryMgr.Instance.TriggerStorySelection("BuildMode_ChangeSeason", null);}},
        new BuildModeBnt(){name=TFMgr.Get("天气变化"),desc=TFMgr.Get("更换天气"),act=()=>{MapStoryMgr.Instance.TriggerStorySelection("BuildMode_ChangeWeather", null);}},
        new BuildModeBnt(){name=TFMgr.Get("生成物品"),desc=TFMgr.Get("生成随机原材料的物品。"),act=UpdateItemMenu},
        new BuildModeBnt(){name=TFMgr.Get("拍照模式"),desc=TFMgr.Get("拍照模式。"),act=()=>{Wnd_Camera.Instance.Show();}},
    };
    private void UpdateBuildMode()
    {
        // Appends one pooled button per BMBnts entry. OnInit calls it once in Build mode; a second
        // call would add a second set.
        foreach (BuildModeBnt bt in BMBnts)
        {
            GButton go = UIInfo.m_buildmenulist.AddItemFromPool() as GButton;
            go.title = bt.name;
            go.tooltips = bt.desc;
            go.onClick.Add(bt.act);
        }
    }
    private static void UpdateItemMenu()
    {
        // The spawn tree is built once and cached in BMRoots, then opened in Wnd_GM each time.
        // Ordinary entries come from every item def except those flagged NotRandom, those without
        // a texture and those whose name ends in Base. Three fixed entries spawn a random manual,
        // treasure or talisman.
        if (BMRoots == null)
        {
            BMRoots = new List<GM_MenuData>();
            GM_MenuData it = new GM_MenuData(TFMgr.Get("普通物品"), null);
            Dictionary<string, ThingDef> ats = ThingMgr.Instance.m_mapThingDefs[(int)g_emThingType.Item];
            foreach (var item in ats)
            {
                ThingDef itemdef = item.Value;
                if (itemdef.Item.NotRandom == 1 || string.IsNullOrEmpty(itemdef.TexPath))
                {
                    continue;
                }
                if (!itemdef.Name.EndsWith("Base"))
                {
                    // Each click drops a newly randomised instance on a random spawn grid, selects
                    // it and moves the camera there. The lambda captures this iteration's itemdef,
                    // so each entry spawns its own item.
                    it.AddChild(itemdef.ThingName, md =>
                    {
                        int grid = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                        ItemThing itm = ItemRandomMachine.RandomItem(itemdef.Name);
                        WorldMgr.Instance.curWorld.map.DropItem(itm, grid);
                        UILogicMode_Select.Instance.SelectThing(itm);
                        MapCamera.Instance.LookKey(grid);
                    }, null, itemdef.Desc, itemdef.GetTexPath(0));
                }
            }
            BMRoots.Add(it);

            GM_MenuData it2 = new GM_MenuData(TFMgr.Get("特殊物品"), null);
            // The special entries follow the same drop, select and look sequence as the ordinary
            // ones, differing only in how the item is created.
            it2.AddChild(TFMgr.Get("随机秘籍"), md =>
            {
                int grid = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                ItemThing itm = ThingMgr.Instance.AddEsotericaItem(0, World.RandomRange(4, 12), World.Instance.map);
                WorldMgr.Instance.curWorld.map.DropItem(itm, grid);
                UILogicMode_Select.Instance.SelectThing(itm);
                MapCamera.Instance.LookKey(grid);
            }, null, TFMgr.Get("随机生成一本秘籍"), "res/Sprs/object/object_miji01");
            it2.AddChild(TFMgr.Get("随机法宝"), md =>
            {
                int grid = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                ItemThing itm = ItemRandomMachine.RandomItem(g_emItemLable.FightFabao, 1, 13, 0);
                WorldMgr.Instance.curWorld.map.DropItem(itm, grid);
                UILogicMode_Select.Instance.SelectThing(itm);
                MapCamera.Instance.LookKey(grid);
            }, null, TFMgr.Get("随机生成一个法宝"), "res/Sprs/object/building_JJ01");
            it2.AddChild(TFMgr.Get("随机符咒"), md =>
            {
                int grid = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                ItemThing itm = ItemRandomMachine.RandomFu();
                WorldMgr.Instance.curWorld.map.DropItem(itm, grid);
                UILogicMode_Select.Instance.SelectThing(itm);
                MapCamera.Instance.LookKey(grid);
            }, null, TFMgr.Get("随机生成一个符咒"), "res/Sprs/object/object_fuzhou03b");

            BMRoots.Add(it2);
        }

        Wnd_GM.Instance.ShowGM(BMRoots);
        Wnd_GM.Instance.UIInfo.m_frame.title = TFMgr.Get("生成物品");
    }
    private void __clickFengshui(EventContext context)
    {
        // Toggles star-viewing mode. Building views are switched using the state before the flip,
        // so the first click shows feng shui overlays and the next hides them. Buildings that are
        // invalid, not on the ground or without a view are skipped.
        List<Thing> ats = ThingMgr.Instance.GetThingList(g_emThingType.Building);
        if (ats != null)
        {
            foreach (BuildingThing item in ats)
            {
                if (item.IsValid == false || item.AtG == false || item.View == null) continue;
                if (!openFengshui)
                {
                    item.View.ShowFengshui();
                }
                else
                {
                    item.View.CloseShowFengshui();
                }
            }
        }
        openFengshui = !openFengshui;
        // Entering hides roofs, pauses, turns off both lights and whitens the sky. Leaving
        // reverses each step and restores the saved colour, so the two branches must alternate for
        // the colour to come back right.
        if (openFengshui)
        {//进入观星模式
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).IsVisible = false;
            MainManager.Instance.Pause(true);
            UIInfo.m_guanxing.selected = true;
            MapRender.Instance.SunLight.enabled = false;
            MapRender.Instance.ShadowLight.enabled = false;
            // Must be saved before the overwrite on the next line, or leaving the mode could not
            // restore it.
            skyoldcolor = MapRender.Instance.SkyCamera.backgroundColor;
            MapRender.Instance.SkyCamera.backgroundColor = Color.white;

            UIInfo.m_ElementShow.visible = true;
        }
        else
        {//退出观星模式
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).IsVisible = true;
            MainManager.Instance.Play(0f, true);
            UIInfo.m_guanxing.selected = false;
            MapRender.Instance.SunLight.enabled = true;
            MapRender.Instance.ShadowLight.enabled = true;
            MapRender.Instance.SkyCamera.backgroundColor = skyoldcolor;
            UIInfo.m_ElementShow.visible = false;
        }
    }

    private void OnWeatherChange(Thing t, object[] objs)
    {
        this.UpdateWeathers();
    }

    public void OpenBuild()
    {
        // FireClick plays the button's pressed look and onClick.Call runs its handlers, which open
        // the Builds list.
        UIInfo.m_buildbnt.FireClick(true);
        UIInfo.m_buildbnt.onClick.Call();
    }

    private void OnGameSpeedChange(Thing t, object[] objs)
    {
        // Ignored while GameMain.Destorying is set.
        if (GameMain.Instance.Destorying) return;
        // objs[0] must be a boxed float holding the speed; unboxing any other type throws. -1
        // selects the pause button and shows the pause icon, and 1 and 2 select their buttons. Any
        // other value, such as 3 or 5, selects the fast button.
        float star = (float)objs[0];
        switch ((int)star)
        {
            case -1:
                UIInfo.m_gameplay.selectedIndex = 0;
                break;
            case 1:
                UIInfo.m_gameplay.selectedIndex = 1;
                break;
            case 2:
                UIInfo.m_gameplay.selectedIndex = 2;
                break;
            default:
                UIInfo.m_gameplay.selectedIndex = 3;
                break;
        }
        if ((int)star == -1)
        {
            UIInfo.m_pauseicon.visible = true;
        }
        else
        {
            UIInfo.m_pauseicon.visible = false;
        }
    }

    private void __clickLeftMsg(EventContext context)
    {
        GObject obj = (GObject)context.data;
    }

    private void __clickRightMsg(EventContext context)
    {
        GObject obj = (GObject)context.data;
        MessageMgr.MessageData data = obj.data as MessageMgr.MessageData;

        // Messages whose attribute remove type is Lookover are also deleted from MessageMgr. Every
        // clicked message loses its row either way.
        if (MessageMgr.Instance.m_mapMsgArtb[data._AttributID]._RemoveType ==
            MessageMgr.Message_RemoveType.Lookover)
        {
            MessageMgr.Instance.RemoveMessage(data);
        }

        this.RemoveMsg(data);
    }

    private void __clickGamePlayMenu(EventContext context)
    {
        // Maps button names to speeds: pause, play at 1x, fast1 at 2x, and fast2 at the saved
        // MaxSpeed plus 3 (MaxSpeed 0 gives 3x). Unknown names do nothing.
        GButton bnt = (GButton)context.data;

        if (bnt.name == "pause")
        {
            // Pausing is requested only while the game is running.
            if (MainManager.Instance.Runing)
            {
                MainManager.Instance.Pause(false);
            }

            return;
        }
        if (bnt.name == "play")
        {
            MainManager.Instance.Play(1f, false);
            return;
        }
        if (bnt.name == "fast1")
        {
            MainManager.Instance.Play(2f, false);
            return;
        }
        if (bnt.name == "fast2")
        {
            MainManager.Instance.Play(GlobleDataMgr.Instance.GetInt("MaxSpeed", 0) + 3, false);
            return;
        }
    }

    /// <summary>
    /// 减速
    /// </summary>
    public void SpeedP()
    {
        // Steps one button left, clamped to 0..3, so from pause it stays on pause; index 2 (2x)
        // goes to 1 (1x). FireClick and onClick.Call together simulate a real click on that
        // button.
        int seli = UIInfo.m_gameplay.selectedIndex;
        seli = Mathf.Clamp(seli - 1, 0, 3);
        GButton bnt = UIInfo.m_gameplay.GetChildAt(seli) as GButton;
        bnt.FireClick(true);
        bnt.onClick.Call();
    }
    /// <summary>
    /// 加速
    /// </summary>
    public void SpeedN()
    {
        int seli = UIInfo.m_gameplay.selectedIndex;
        // Mirror of SpeedP one step right; from the fast button at index 3 it stays at 3.
        seli = Mathf.Clamp(seli + 1, 0, 3);
        GButton bnt = UIInfo.m_gameplay.GetChildAt(seli) as GButton;
        bnt.FireClick(true);
        bnt.onClick.Call();
    }
    public void CancelSelect()
    {
        if (UIInfo == null) return;
        // Both calls pass nothing, which only releases the camera and clears the panel, so they
        // return before calling CancelSelect again. curmainname is emptied before DisSelect, so
        // DisSelect takes its default branch. That branch clears the build lists and leaves any
        // open Works, School, World or Help window alone.
        ShowThings(null);
        ShowThingInfo();
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;
        curmainname = string.Empty;
        DisSelect();
    }
    public override void Dispose()
    {
        // The popup menu is disposed separately because it lives outside the content pane.
        this.MainMenu.Dispose();
        base.Dispose();
    }

    #region ThingHUD
    public ThingHUD CreateThingHUD(Thing t = null, AreaBase a = null)
    {
        // Shows the new HUD at once and keeps it in huds so UpdateHUD drives it each frame;
        // callers drop it with RemoveHUD.
        ThingHUD hud = new ThingHUD(t, a);
        hud.Show();
        huds.Add(hud);
        return hud;
    }
    public void RemoveHUD(ThingHUD hud)
    {
        // Must not be called while UpdateHUD is iterating huds, since removing from a List during
        // foreach throws InvalidOperationException.
        hud.Dispose();
        huds.Remove(hud);
    }
    private void UpdateHUD()
    {
        // HUDs whose CheckShow fails are hidden but kept; the rest are shown and updated each
        // frame.
        foreach (ThingHUD item in huds)
        {
            if (!item.CheckShow())
            {
                item.Hide();
                continue;
            }
            item.Show();
            item.Update();
        }
    }
    #endregion

    #region 主菜单内容更新
    private void RenderShowListType(int index, GObject obj)
    {
        // Item renderer for the tab list. FairyGUI calls it for each index below numItems, so
        // ListTypes must hold at least that many entries.
        GButton btn = (GButton)obj;
        string str = ListTypes[index];
        btn.title = str;
    }
    public void ShowThingInfo(XiaWorld.Thing t = null, XiaWorld.AreaBase a = null)
    {
        if (UIInfo == null) return;
        // With neither a thing nor an area, it releases the camera lock and clears the panel, each
        // guarded against null. Otherwise CancelSelect closes any open menu list first so the
        // panel shows alone.
        if (t == null && a == null)
        {
            if (MapCamera.Instance != null)
            {
                MapCamera.Instance.LockAtThing(null);
            }
            if (PanelThingInfo != null) PanelThingInfo.ShowThing(null);
            return;
        }
        CancelSelect();
        PanelThingInfo.ShowThing(t, a);
    }
    public void ShowThings(List<XiaWorld.Thing> things)
    {
        if (UIInfo == null) return;
        // A null or empty list is handled like ShowThingInfo with no target.
        if (things == null || things.Count == 0)
        {
            if (MapCamera.Instance != null)
            {
                MapCamera.Instance.LockAtThing(null);
            }
            if (PanelThingInfo != null) PanelThingInfo.ShowThing(null);
            return;
        }
        CancelSelect();
        PanelThingInfo.ShowThings(things);

    }


    private void __clickSelectTopMenu(EventContext context)
    {
        GButton bnt = (GButton)context.data;
        // Toggles the m_TopShow page. Clicking Npcs while page 1 shows returns to page 0;
        // otherwise UpdateNpcs fills the list first and page 1 opens. Test opens the GM window
        // with showIndex 0, so the page always ends at 0.
        int showIndex = 0;
        Action onShow = null;
        switch (bnt.name)
        {
            case "Npcs":
                showIndex = 1;
                onShow = UpdateNpcs;
                break;
            case "Test":
                Wnd_GM.Instance.ShowGM();
                break;
        }
        if (UIInfo.m_TopShow.selectedIndex == showIndex)
        {
            UIInfo.m_TopShow.selectedIndex = 0;
        }
        else
        {
            if (onShow != null)
            {
                onShow();
            }
            UIInfo.m_TopShow.selectedIndex = showIndex;
        }
    }
    /// <summary>
    /// 设置主菜单上按钮的功能信息
    /// </summary>
    /// <param name="index"></param>
    /// <param name="msg"></param>
    public void SetMainBntMsg(int index, string msg = null)
    {
        // A non-empty msg becomes the button's tooltip text, which MainMenuItemToolTip appends
        // below the shortcut, and turns its message icon on. Null or empty clears both, and a
        // child that is not a UI_WndBnt_Menu is ignored.
        if (UIInfo == null || UIInfo.m_MainMenu == null) return;
        UI_WndBnt_Menu item = UIInfo.m_MainMenu.GetChildAt(index) as UI_WndBnt_Menu;
        if (item == null) return;
        item.tooltips = msg;
        item.m_MsgIcon.selectedIndex = string.IsNullOrEmpty(msg) ? 0 : 1;
    }
    #endregion

    #region Npc列表相关逻辑处理
    /// <summary>
    /// 检查需要显示的问题
    /// </summary>
    /// <param name="npc"></param>
    /// <returns></returns>
    private int CheckNpcHasProblem(Npc npc)
    {
        // Returns a bit set: 1 when the NPC has bad messages, 2 when it has good ones, 3 for both,
        // and 0 for none or no counts.
        int ret = 0;
        int[] counts = MsgMgr.Instance.CheckNpcMsgCount(npc);
        if (counts != null)
        {
            if (counts[(int)MsgMgr.MsgDef.Kinds.Bad] > 0) ret++;
            if (counts[(int)MsgMgr.MsgDef.Kinds.Good] > 0) ret += 2;
        }
        return ret;
    }
    private static int NpcSortFunc_Default(Npc n1, Npc n2)
    {
        // Sorts descending by a key of 900000000 for disciples, minus the ID. Disciple ID 5 gets
        // 899999995 and worker ID 3 gets -3, so the disciple comes first; within a group, lower
        // IDs come first.
        int v2 = (n2.IsDisciple ? 900000000 : 0) - n2.ID;
        int v1 = (n1.IsDisciple ? 900000000 : 0) - n1.ID;
        return v2.CompareTo(v1);
    }
    private static int NpcSortFunc_BecomePlayer(Npc a, Npc b)
    {
        // Disciples come before non-disciples, then earlier BecomePlayerTime first. A zero time
        // counts as float.MaxValue and sorts last, and equal times fall back to the default order.
        float a1 = a.BecomePlayerTime;
        float b1 = b.BecomePlayerTime;
        a1 = a1 == 0 ? float.MaxValue : a1;
        b1 = b1 == 0 ? float.MaxValue : b1;
        int a2 = a.IsDisciple ? 0 : 1;
        int b2 = b.IsDisciple ? 0 : 1;
        if (a2 != b2) return a2.CompareTo(b2);
        return a1 == b1 ? NpcSortFunc_Default(a, b) : a1.CompareTo(b1);
    }
    private static int NpcSortFunc_BecomeDisciplePlayer(Npc a, Npc b)
    {
        // Same rules as NpcSortFunc_BecomePlayer, using BecomePlayerDiscipleTime.
        float a1 = a.BecomePlayerDiscipleTime;
        float b1 = b.BecomePlayerDiscipleTime;
        a1 = a1 == 0 ? float.MaxValue : a1;
        b1 = b1 == 0 ? float.MaxValue : b1;
        int a2 = a.IsDisciple ? 0 : 1;
        int b2 = b.IsDisciple ? 0 : 1;
        if (a2 != b2) return a2.CompareTo(b2);
        return a1 == b1 ? NpcSortFunc_Default(a, b) : a1.CompareTo(b1);
    }
    private static int NpcSortFunc_MasterRank(Npc a, Npc b)
    {
        // Lower MasterRank comes first within each group. A non-disciple with rank 0 is treated as
        // 9999 and goes after ranked non-disciples, while a disciple keeps 0 and sorts first.
        int a1 = a.PropertyMgr.Practice.MasterRank;
        int b1 = b.PropertyMgr.Practice.MasterRank;
        a1 = (a1 == 0 && !a.IsDisciple) ? 9999 : a1;
        b1 = (b1 == 0 && !b.IsDisciple) ? 9999 : b1;
        int a2 = a.IsDisciple ? 0 : 1;
        int b2 = b.IsDisciple ? 0 : 1;
        if (a2 != b2) return a2.CompareTo(b2);
        return a1 == b1 ? NpcSortFunc_Default(a, b) : a1.CompareTo(b1);
    }
    private static int NpcSortFunc_StageValue(Npc a, Npc b)
    {
        // Disciples come first, then higher LogicStageP first because b1 is compared with a1; ties
        // use the default order.
        float a1 = a.PropertyMgr.Practice.LogicStageP;
        float b1 = b.PropertyMgr.Practice.LogicStageP;
        int a2 = a.IsDisciple ? 0 : 1;
        int b2 = b.IsDisciple ? 0 : 1;
        if (a2 != b2) return a2.CompareTo(b2);
        return a1 == b1 ? NpcSortFunc_Default(a, b) : b1.CompareTo(a1);
    }
    /// <summary>
    /// 更新Npc列表
    /// </summary>
    public void UpdateNpcs()
    {
        // Skipped in teach mode or without a loaded map. With both groups hidden the list is
        // empty, so the trim at the end removes every row.
        if (GameMain.Instance.TeachMode || WorldMgr.Instance == null || WorldMgr.Instance.curWorld == null || WorldMgr.Instance.curWorld.map == null) return;
        List<Npc> npcs = null;
        if (!(ShowDisciple || ShowWorker))
        {
            npcs = new List<Npc>();
        }
        else
        {
            npcs = WorldMgr.Instance.curWorld.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            // Filtering uses ShowAsDisciple, the same test the row loop applies, so rank alone
            // does not decide the group.
            if (ShowDisciple && ShowWorker == false)
            {
                npcs = npcs.FindAll(ShowAsDisciple);
            }
            else if (ShowDisciple == false && ShowWorker)
            {
                npcs = npcs.FindAll(npc => { return !ShowAsDisciple(npc); });
            }
            npcs.Sort(NpcSortFunc_Default);
        }
        // The chosen comparer replaces the default order just applied; unknown sort types keep the
        // default.
        switch (NpcSortType)
        {
            case 0:
                npcs.Sort(NpcSortFunc_BecomePlayer);
                break;
            case 1:
                npcs.Sort(NpcSortFunc_BecomeDisciplePlayer);
                break;
            case 2:
                npcs.Sort(NpcSortFunc_MasterRank);
                break;
            case 3:
                npcs.Sort(NpcSortFunc_StageValue);
                break;
            default:
                npcs.Sort(NpcSortFunc_Default);
                break;
        }
        // Row i is reused in place when possible. Handlers are cleared before being added again,
        // because reused rows keep their earlier listeners across refreshes that happen several
        // times a second.
        for (int i = 0; i < npcs.Count; i++)
        {
            Npc npc = npcs[i];
            bool showasdisciple = ShowAsDisciple(npc);
            if (showasdisciple && (!ShowDisciple)) continue;
            if (!showasdisciple && (!ShowWorker)) continue;
            GObject add = null;
            if (_NpcHeadSimpleMode)
            {
                add = AddNpcHeadSimple(i, npc);
            }
            else
            {
                add = AddNpcHead(i, npc);
            }
            add.onClick.Clear();
            add.onRightClick.Clear();
            add.SetTooltip(GetNpcHeadTip, npc);
            // With LeftControl held, SelectNpc is tried first. Without Ctrl, or if it returns
            // false, clicking the NPC that is already selected releases the camera lock and
            // centres on it, and clicking another NPC selects it.
            add.onClick.Add(() =>
            {
                if (!Input.GetKey(KeyCode.LeftControl) || !UILogicMode_Select.Instance.SelectNpc(npc))
                {
                    if (UILogicMode_Select.Instance.CurSelectThing == npc)
                    {
                        MapCamera.Instance.LockAtThing(null);
                        MapCamera.Instance.LookKey(npc.Key);
                    }
                    else
                    {
                        UILogicMode_Select.Instance.SelectThing(npc);
                    }
                }
            });
            // Right click selects the NPC and locks the camera to follow it.
            add.onRightClick.Add(() =>
            {
                UILogicMode_Select.Instance.SelectThing(npc);
                MapCamera.Instance.LockAtThing(npc);
            });
        }
        // Rows beyond npcs.Count go back to the pool by repeatedly removing the child at that
        // index; 10 rows and 7 NPCs removes index 7 three times.
        if (UIInfo.m_lisNpcs.numItems > npcs.Count)
        {
            int count = UIInfo.m_lisNpcs.numItems - npcs.Count;
            int idx = npcs.Count;
            for (int i = 0; i < count; i++)
            {
                UIInfo.m_lisNpcs.RemoveChildToPoolAt(idx);
            }
        }
    }
    private void UpdateNpcShowConditionBnt()
    {
        // Filter button states: 3 both shown, 2 disciples only, 1 workers only, 0 none. m_n111
        // turns yellow in compact mode.
        if (ShowDisciple && ShowWorker)
        {
            UIInfo.m_n110.m_Mode.selectedIndex = 3;
        }
        else if (ShowDisciple)
        {
            UIInfo.m_n110.m_Mode.selectedIndex = 2;
        }
        else if (ShowWorker)
        {
            UIInfo.m_n110.m_Mode.selectedIndex = 1;
        }
        else
        {
            UIInfo.m_n110.m_Mode.selectedIndex = 0;
        }
        UIInfo.m_n111.color = NpcHeadSimpleMode ? Color.yellow : Color.white;
    }
    private void __clickNpcSwitchShowCondition(EventContext context)
    {
        // Flag 0 becomes the XOR of both flags before flag 1 flips. This cycles through all four
        // states: (false,false) both shown, (false,true) disciples only, (true,false) workers
        // only, (true,true) none, then back.
        hide_state[0] = hide_state[0] ^ hide_state[1];
        hide_state[1] = !hide_state[1];
        UpdateNpcShowConditionBnt();
        UpdateNpcs();
        SaveNpcSwitchShowCondition();
    }
    private void SaveNpcSwitchShowCondition()
    {
        GlobleDataMgr.Instance.SetInt("hide_state_0", this.hide_state[0] ? 1 : 0);
        GlobleDataMgr.Instance.SetInt("hide_state_1", this.hide_state[1] ? 1 : 0);
    }
    private string GetNpcShowConditionTip(GObject a, object __)
    {
        // Shows on/off for each filter and for compact mode with their bound keys. GetKeyCodeStr
        // is called directly on the SwitchNMShow, SwitchWMShow and SimpleMode entries, so those
        // bindings are expected to exist.
        return string.Format(TFMgr.Get("角色按钮显示\n左键点击:\n显示内门:{0}(切换快捷键:{1})\n显示外门:{2}(切换快捷键:{3})\n\n右键点击:\n简易模式:{4}(切换快捷键:{5})）")
            , ShowDisciple ? TFMgr.Get("开") : TFMgr.Get("关"), InputMgr.Instance.GetInputKeyData("SwitchNMShow").GetKeyCodeStr(), ShowWorker ? TFMgr.Get("开") : TFMgr.Get("关"), InputMgr.Instance.GetInputKeyData("SwitchWMShow").GetKeyCodeStr(), NpcHeadSimpleMode ? TFMgr.Get("开") : TFMgr.Get("关"), InputMgr.Instance.GetInputKeyData("SimpleMode").GetKeyCodeStr());
    }
    private void __rightclickNpcSwitchShowCondition(EventContext context)
    {
        // Goes through the property, so the list is rebuilt and the setting saved.
        NpcHeadSimpleMode = !NpcHeadSimpleMode;
    }

    private UI_Bnt_NpcHead AddNpcHead(int i, Npc npc)
    {
        // Reuses the child at index i when it is a full head row, otherwise appends one from the
        // pool.
        UI_Bnt_NpcHead item = null;
        if (UIInfo.m_lisNpcs.numItems > i)
        {
            item = UIInfo.m_lisNpcs.GetChildAt(i) as UI_Bnt_NpcHead;
        }
        if (item == null)
        {
            item = UIInfo.m_lisNpcs.AddItemFromPool("ui://0xrxw6g7ubwd34") as UI_Bnt_NpcHead;
        }
        UpdateNpcHead(item, npc);
        if (npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.jobdef != null)
        {
            // The job tip state is 2 for JobFree, 1 for any other job and 0 with no job.
            item.m_Tip.selectedIndex = npc.JobEngine.CurJob.jobdef.Name == "JobFree" ? 2 : 1;
            item.m_n11.text = npc.JobEngine.CurJob.GetDesc();
            ToilBase toil = npc.JobEngine.CurJob.GetCurToil();
            if (toil != null && toil.Progress > 0)
            {
                // The bar shows remaining work, so a toil at 0.25 progress gives scaleX 0.75; zero
                // or no progress leaves it full.
                item.m_TipP.scaleX = 1 - toil.Progress;
            }
            else
            {
                item.m_TipP.scaleX = 1;
            }
        }
        else
        {
            item.m_Tip.selectedIndex = 0;
        }
        int showmsg = MessageMgr.Instance.GetNpcTipsShow(npc);
        item.m_MsgInfo.selectedIndex = showmsg;
        return item;
    }
    private UI_Bnt_NpcHeadSimple AddNpcHeadSimple(int i, Npc npc)
    {
        // Compact counterpart of AddNpcHead, with the same reuse, job state and progress bar but
        // no job description text.
        UI_Bnt_NpcHeadSimple item = null;
        if (UIInfo.m_lisNpcs.numItems > i)
        {
            item = UIInfo.m_lisNpcs.GetChildAt(i) as UI_Bnt_NpcHeadSimple;
        }
        if (item == null)
        {
            item = UIInfo.m_lisNpcs.AddItemFromPool("ui://0xrxw6g7kg5fvnv") as UI_Bnt_NpcHeadSimple;
        }
        UpdateNpcHead(item, npc);
        if (npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.jobdef != null)
        {
            item.m_Tip.selectedIndex = npc.JobEngine.CurJob.jobdef.Name == "JobFree" ? 2 : 1;
            ToilBase toil = npc.JobEngine.CurJob.GetCurToil();
            if (toil != null && toil.Progress > 0)
            {
                item.m_TipP.scaleX = 1 - toil.Progress;
            }
            else
            {
                item.m_TipP.scaleX = 1;
            }
        }
        else
        {
            item.m_Tip.selectedIndex = 0;
        }
        int showmsg = MessageMgr.Instance.GetNpcTipsShow(npc);
        item.m_MsgInfo.selectedIndex = showmsg;
        return item;
    }
    public static bool ShowAsDisciple(Npc npc)
    {
        // Counts an NPC as a disciple for display when it is ranked Disciple or carries the
        // WorkBroken flag, so such an NPC is filtered and drawn with the disciples.
        return npc.Rank == g_emNpcRank.Disciple || npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken);
    }
    public static void UpdateNpcHead(UI_Bnt_NpcHead item, Npc npc)
    {
        // Health is scaled by 100 for the bar. The job bar is zeroed here and set again by
        // AddNpcHead when a job exists.
        item.title = npc.Name;
        item.m_Sex.selectedIndex = npc.Sex == g_emNpcSex.Male ? 0 : 1;
        item.m_n9.value = npc.HealthValue * 100;
        item.m_Nei.selectedIndex = ShowAsDisciple(npc) ? 1 : 0;
        item.m_TipP.scaleX = 0;
        if (item.m_Nei.selectedIndex == 1)
        {
            item.m_plus.visible = npc.PropertyMgr.Practice.TreeActived;
            // The spirit bar is LingV / MaxLing clamped to 0..1; a MaxLing of zero or less gives
            // an empty bar instead of a division by zero.
            if (npc.MaxLing > 0)
            {
                item.m_ling.scaleX = Mathf.Clamp(npc.LingV / npc.MaxLing, 0, 1);
            }
            else
            {
                item.m_ling.scaleX = 0;
            }
        }
        item.m_Mood.value = npc.PropertyMgr.MoodData.RealMoodValue;
        item.m_Vistor.selectedIndex = npc.IsVistor ? 1 : 0;
    }
    public static void UpdateNpcHead(UI_Bnt_NpcHeadSimple item, Npc npc)
    {
        // Compact fill with the same health, visitor and spirit rules. It resets the job tip to 0
        // before AddNpcHeadSimple sets it.
        item.title = npc.Name;
        item.m_n9.value = npc.HealthValue * 100;
        item.m_Vistor.selectedIndex = npc.IsVistor ? 1 : 0;
        item.m_Tip.selectedIndex = 0;
        item.m_Nei.selectedIndex = ShowAsDisciple(npc) ? 1 : 0;
        if (item.m_Nei.selectedIndex == 1)
        {
            if (npc.MaxLing > 0)
            {
                item.m_ling.scaleX = Mathf.Clamp(npc.LingV / npc.MaxLing, 0, 1);
            }
            else
            {
                item.m_ling.scaleX = 0;
            }
        }
    }
    private string GetNpcHeadTip(GObject gobj, object obj)
    {
        // Building this tooltip has side effects: a player NPC gains a hot point each time it is
        // shown, and MsgMgr.LookAllMsg marks all of the NPC's messages as looked.
        string ret = null;
        Npc npc = obj as Npc;
        if (npc.IsPlayerThing)
        {
            NpcMgr.Instance.AddNpcHotPoint(npc.ID, 1);
        }
        // The test uses Rank directly, so a WorkBroken NPC that is not a disciple gets this
        // shorter tooltip although it is listed with the disciples. Food and water are capped at
        // 100, and {1:P0} prints the health fraction as a whole percent, 0.85 giving 85.
        if (npc.Rank != g_emNpcRank.Disciple)
        {
            ret = string.Format(TFMgr.Get("{0}{6}\n健康:{1:P0}\n饥饿:{2:N0}\n口渴:{3:N0}\n精力:{4:N0}\n情绪:{5:N0}"), npc.GetName(), npc.PropertyMgr.BodyData.HealthValue, Mathf.Min(100f, npc.Needs.GetNeedValue(g_emNeedType.Food)), Mathf.Min(100f, npc.Needs.GetNeedValue(g_emNeedType.Water)), npc.Needs.GetNeedValue(g_emNeedType.Rest), npc.PropertyMgr.MoodData.RealMoodValue
                , npc.IsVistor ? TFMgr.Get("(访客)") : string.Empty);
        }
        else
        {
            // A disciple out exploring shows only a short status and skips the message lists
            // below.
            if (npc.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
            {
                return TFMgr.Get("历练中");
            }
            ret = string.Format(TFMgr.Get("{0}[{7}]\n灵气:{8:N0}\n健康:{1:P0}\n心境:{6:N0}\n饥饿:{2:N0}\n口渴:{3:N0}\n精力:{4:N0}\n情绪:{5:N0}"), npc.GetName(), npc.PropertyMgr.BodyData.HealthValue, Mathf.Min(100f, npc.Needs.GetNeedValue(g_emNeedType.Food)), Mathf.Min(100f, npc.Needs.GetNeedValue(g_emNeedType.Water)), npc.Needs.GetNeedValue(g_emNeedType.Rest), npc.PropertyMgr.MoodData.RealMoodValue, npc.Needs.GetNeedValue(g_emNeedType.MindState), GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel], npc.LingV,npc.IsVistor ? TFMgr.Get("(访客)") : string.Empty);
        }
        bool br = false;
        // Every mood whose total is -10 or lower is listed in red under one header, which is added
        // before the first match.
        foreach (var item in npc.PropertyMgr.MoodData.MoodValueTol)
        {
            if (item.Value <= -10f)
            {
                if (!br)
                {
                    br = true;
                    ret += TFMgr.Get("\n重要情绪:");
                }
                NpcMoodDef nmd = NpcMgr.Instance.GetMoodDef(item.Key);
                ret += string.Format("\n[color=#651919][{0}]</color>", nmd.DisplayName);
            }
        }
        ret += "\n\n" + MessageMgr.Instance.GetNpcMsgs(npc);
        MsgMgr.Instance.LookAllMsg(npc);
        return ret;
    }
    #endregion

    #region 建筑建造和 区域选择
    private void __clickSelectMenu(EventContext context)
    {
        // System opens the popup menu. Another button first closes the open panel, then opens its
        // own and records its name. Clicking the open button again closes it, clears the name and
        // returns to Select mode.
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;
        GButton bnt = (GButton)context.data;
        if (bnt.name == "System")
        {
            this.ShowMainMenu();
            return;
        }
        if (curmainname != bnt.name)
        {
            if (!string.IsNullOrEmpty(curmainname)) DisSelect(curmainname);
            UpdateMainList(bnt.name);
            curmainname = bnt.name;
        }
        else
        {
            DisSelect(bnt.name);
            curmainname = string.Empty;
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select, null, false);
        }
    }
    public void BeginHeadMsg(string basetxt)
    {
        // Shows the header and stores the base text that ChangeHeadMsg falls back to.
        UIInfo.m_HeadMsg.visible = true;
        HeadMsgBase = basetxt;
        UIInfo.m_HeadMsg.title = HeadMsgBase;
    }
    public void ChangeHeadMsg(string txt)
    {
        // Empty or null text restores the base set by BeginHeadMsg.
        if (string.IsNullOrEmpty(txt))
        {
            UIInfo.m_HeadMsg.title = HeadMsgBase;
        }
        else
        {
            UIInfo.m_HeadMsg.title = txt;
        }
    }
    public void EndHeadMsg()
    {
        // Returns quietly when the pane or its header is null.
        if (UIInfo == null || UIInfo.m_HeadMsg == null)
        {
            return;
        }
        UIInfo.m_HeadMsg.visible = false;
    }
    public void ShowTeachPanel(string title, string desc = null)
    {
        UIInfo.m_TeachPanel.visible = true;
        UIInfo.m_TeachPanel.title = title;
        UIInfo.m_TeachPanel.m_desc.text = desc;
        // Replays the panel's "Update" transition each time new text is shown.
        UIInfo.m_TeachPanel.GetTransition("Update").Play();
    }
    public void HideTeachPanel()
    {
        UIInfo.m_TeachPanel.visible = false;
    }
    private void __clickSelectType(EventContext context)
    {
        // A tab click rebuilds the entry list for that tab title and returns to the entry page.
        GButton bnt = (GButton)context.data;
        UpdateList(bnt.title);
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;
    }
    private void __clickSelectList(EventContext context)
    {
        GButton bnt = (GButton)context.data;
        // A grayed entry, one with no usable material, drops back to Select mode and empties the
        // material list.
        if (bnt.grayed)
        {
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select, null, false);
            UIInfo.m_MainList.m_StuffList.RemoveChildrenToPool();
            return;
        }
        string curtype = listType;
        List<UIMainMenuListDef_Data> lists = UILogicMgr.Instance.MainMenuListDatas[listKind][curtype];
        // bnt.data holds the entry's index in the unfiltered data list, as stored by
        // UpdateMainList. CMDType chooses material selection, area mode or command mode. Area and
        // Command parse ObjName as a g_emUICommandType, and Enum.Parse throws if the name is not a
        // member.
        int idx = (int)bnt.data;
        UIMainMenuListDef_Data data = lists[idx];
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;
        switch (data.CMDType)
        {
            case "Build":
                this.UpdateStuffList(data);
                break;
            case "Area":
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Area, data, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), data.ObjName));
                break;
            case "Command":
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, data, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), data.ObjName));
                break;
        }
    }
    private void UpdateStuffList(UIMainMenuListDef_Data data)
    {
        //选择物品
        UIInfo.m_MainList.m_Stuff.selectedIndex = 1;
        // Candidates are the made item defs the warehouse can supply, or every valid material in
        // quick build.
        UIInfo.m_MainList.m_StuffList.opaque = false;
        UIInfo.m_MainList.m_StuffList.RemoveChildrenToPool();
        ThingDef buildef = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
        List<ThingDef> ts = WorldMgr.Instance.curWorld.Warehouse.FindMadeItemDefByThingDef(buildef, false);
        if (GameMain.Instance.QuickBuild)
        {
            ts = ThingMgr.Instance.GetBuildingAllStuff(buildef.Name);
        }
        if (ts != null && ts.Count > 0)
        {
            // Sorted by ElementKind * 10 + Rate, so kind 1 rate 9 (19) comes before kind 2 rate 3
            // (23).
            ts.Sort((def1, def2) =>
            {
                return ((int)def1.ElementKind * 10 + def1.Rate).CompareTo((int)def2.ElementKind * 10 + def2.Rate);
            });
            int idxs = 0;
            int idxx = 0;
            ThingDef another = null;
            foreach (ThingDef m in ts)
            {
                UI_Bnt_Stuff bnt = UIInfo.m_MainList.m_StuffList.AddItemFromPool() as UI_Bnt_Stuff;
                string name = m.Item.BeMaterial.NamePrefix;
                if (string.IsNullOrEmpty(name))
                {
                    name = m.ThingName;
                }
                // another starts as the first candidate and is replaced if the remembered
                // LastStuff is found; idxs records that candidate's position.
                if (idxx == 0)
                {
                    another = m;
                }
                if (LastStuff == m.Name)
                {
                    idxs = idxx;
                    another = m;
                }
                bnt.title = m.ThingName;
                bnt.icon = string.Format("thing://{0},{1},{2}", (int)m.Type, m.Name, null);
                UnityEngine.Color col = m.Item.BeMaterial.ColorWhenBeMain;
                bnt.m_icon.color = col;
                bnt.onClick.Add(__clickSelectStuffList);
                bnt.data = m;
                int have = World.Instance.Warehouse.GetItemCount(m.Name);
                int need = m.Item.BeMaterial.GetCostCount(buildef.Building.BeMade.CostStuffCount);
                bnt.m_count.text = "x" + need;
                bnt.m_icon.tooltips = string.Format("{1} {0} ({2})\n", m.ThingName, bnt.m_count.text, have);
                // The cost shows white when the warehouse holds enough and red otherwise; a need
                // of 8 with 5 held is red.
                if (need <= have)
                {
                    bnt.m_count.color = UnityEngine.Color.white;
                }
                else
                {
                    bnt.m_count.color = UnityEngine.Color.red;
                }
                bnt.title = m.ThingName;
                bnt.m_n16.RemoveChildrenToPool();
                bnt.m_Fouls.m_Fouls.selectedIndex = (int)m.ElementKind;
                bnt.m_Fouls.visible = (int)m.ElementKind != 0 || m.NoElementKind > 0;
                bnt.m_Mode.selectedIndex = 0;
                // Extra cost items are listed on each button. A named item shows its name, count
                // and held amount and is flagged when short; a tag-only cost shows the count with
                // its tag and level range. m_Mode 1 marks buttons that have such a list.
                if (buildef.Building.BeMade.CostItems != null && buildef.Building.BeMade.CostItems.Count > 0)
                {
                    for (int i = 0; i < buildef.Building.BeMade.CostItems.Count; i++)
                    {
                        ItemCostData itm = buildef.Building.BeMade.CostItems[i];
                        UI_Lable_icon_text lab = bnt.m_n16.AddItemFromPool() as UI_Lable_icon_text;
                        if (!string.IsNullOrEmpty(itm.name))
                        {
                            ThingDef itemdef = ThingMgr.Instance.GetDef(g_emThingType.Item, itm.name);
                            lab.title = string.Format("{0}x{1}", itemdef.ThingName, itm.count);
                            have = World.Instance.Warehouse.GetItemCount(itm.name);
                            lab.m_Mode.selectedIndex = itm.count <= have ? 0 : 1;
                            lab.icon = itemdef.GetTexPath();//只起到显示图片的作用
                            lab.m_icon.color = itemdef.Color;
                            have = World.Instance.Warehouse.GetItemCount(itm.name);
                            lab.tooltips = string.Format("{1} {0} ({2})\n", itemdef.ThingName, itm.count, have);
                        }
                        else
                        {
                            lab.icon = null;
                            lab.title = "x" + itm.count;
                            lab.tooltips = string.Format("Tag:{0}({1}-{2})", itm.tag, itm.minlevel, itm.maxlevel);
                        }
                    }
                    bnt.m_Mode.selectedIndex = 1;
                }
                idxx++;
            }
            // Selects the preselected material and puts it into the icon of the main list's
            // selected building button. Build mode then starts with that material.
            UIInfo.m_MainList.m_StuffList.AddSelection(idxs, true);
            UI_bnt_building btn = UIInfo.m_MainList.m_List.GetChildAt(UIInfo.m_MainList.m_List.selectedIndex) as UI_bnt_building;
            ThingDef thingdef = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
            btn.icon = string.Format("thing://{0},{1},{2}", (int)thingdef.Type, thingdef.Name, another.Name);
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, another);
        }
        else
        {
            // With no candidates, Build mode starts without a material.
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, null);
        }
    }
    private void __clickSelectStuffList(EventContext context)
    {
        UI_Bnt_Stuff bnt = (UI_Bnt_Stuff)context.sender;
        ThingDef def = (ThingDef)bnt.data;
        // Remembered so the next UpdateStuffList preselects this material.
        LastStuff = def.Name;
        string curtype = listType;
        List<UIMainMenuListDef_Data> lists = UILogicMgr.Instance.MainMenuListDatas[listKind][curtype];
        int i = UIInfo.m_MainList.m_List.selectedIndex;
        GObject add = UIInfo.m_MainList.m_List.GetChildAt(i);
        // The building entry is resolved from the selected main list button's stored index, the
        // same way __clickSelectList does.
        UIMainMenuListDef_Data data = lists[(int)add.data];
        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, def);

        UI_bnt_building btn = UIInfo.m_MainList.m_List.GetChildAt(i) as UI_bnt_building;
        ThingDef thingdef = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
        btn.icon = string.Format("thing://{0},{1},{2}", (int)thingdef.Type, thingdef.Name, def.Name);
    }

    public string GetBaseSprPath(ThingDef stuff, string name)
    {
        // Wood materials use the name with _Wood appended when RenderPool has that texture. Any
        // other material, or a missing wood variant, keeps the plain name.
        if (stuff.Item.Lable == g_emItemLable.Wood)
        {
            string tp = name + "_Wood";
            Texture2D tex2 = RenderPool.Instance.GetTexture2D(tp);
            if (tex2 != null)
            {
                return tp;
            }
        }
        return name;
    }
    private void UpdateNeed()
    {
        // idx starts at -1 so idx + 1 is the number of rows used. Rows are reused by position, and
        // extras are trimmed after the loop.
        int idx = -1;
        GList glist = UIInfo.m_ResNeed.m_n77;
        foreach (var item in World.Instance.Warehouse.m_mapItemsAtGround)
        {
            // Only items whose second count exceeds the first are listed; counts 3 and 10 give a
            // title of -7 and a tooltip showing 3 and -10.
            if (item.Value[1] <= item.Value[0]) continue;

            ThingDef itemdef = ThingMgr.Instance.GetDef(g_emThingType.Item, item.Key);
            // Water items are never listed.
            if (itemdef.Item.IsWater > 0) continue;
            idx++;
            UI_bnt_resneed nr = null;
            if (glist.numChildren <= idx && itemdef.Name != "Item_Water")
            {
                nr = glist.AddItemFromPool() as UI_bnt_resneed;
            }
            else
            {
                nr = glist.GetChildAt(idx) as UI_bnt_resneed;
            }
            nr.title = "-" + (item.Value[1] - item.Value[0]).ToString();
            nr.icon = string.Format("thing://{0},{1},{2}", (int)itemdef.Type, itemdef.Name, null);
            nr.m_icon.color = itemdef.Color;
            nr.tooltips = string.Format("{0}:{1}[color=#ff0000](-{2})[/color]", itemdef.ThingName, item.Value[0], item.Value[1]);
        }
        while (glist.numChildren > idx + 1)
        {
            glist.RemoveChildToPoolAt(idx + 1);
        }
    }
    private void SelectStuff(EventContext context)
    {
        UI_bnt_building button = context.sender as UI_bnt_building;
        // The entry is found from the clicked button's position in the list.
        int bidx = UIInfo.m_MainList.m_List.GetChildIndex(button);

        string curtype = listType;
        List<UIMainMenuListDef_Data> lists = UILogicMgr.Instance.MainMenuListDatas[listKind][curtype];
        UIMainMenuListDef_Data data = lists[bidx];
        Wnd_SelectStuff.Instance.Select(ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName), (def) =>
        {
            // A picked def is stored on the entry data, shown as the icon and used to start Build
            // mode. Cancelling clears it and shows the generic icon.
            if (def != null)
            {
                button.icon = def.GetTexPath(-1);
                data.Def = def;
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, data.Def);
            }
            else
            {
                data.Def = null;
                button.icon = "res/Sprs/ui/icon_anything";
            }
        });
    }

    private void UpdateList(string type)
    {
        // listType is updated before the lookup, so it holds the new tab even when the kind or tab
        // has no data and nothing is rebuilt.
        listType = type;
        Dictionary<string, List<UIMainMenuListDef_Data>> d = null;
        UILogicMgr.Instance.MainMenuListDatas.TryGetValue(listKind, out d);
        if (d == null) return;
        List<UIMainMenuListDef_Data> datas = null;
        if (!d.TryGetValue(listType, out datas)) return;
        UpdateMainList(datas);
    }
    /// <summary>
    /// 更新菜单列表
    /// </summary>
    private void UpdateMainList(List<UIMainMenuListDef_Data> datas)
    {
        GList glist = UIInfo.m_MainList.m_List;
        // Rebuilds the entry list from the pool. Entries are skipped when locked above the school
        // unlock level (unless in quick build), and when BuildMode is -1 in Build game mode or 1
        // outside it. A building is also skipped when it neither auto-unlocks nor is in the school
        // unlock list.
        glist.RemoveChildrenToPool();
        for (int i = 0; i < datas.Count; i++)
        {
            UIMainMenuListDef_Data data = datas[i];
            if (data.Unlock > SchoolMgr.Instance.UnLockLevel && !GameMain.Instance.QuickBuild)
            {
                continue;
            }
            if (data.BuildMode == -1 && World.Instance.GameMode == g_emGameMode.Build)
            {
                continue;
            }
            if (data.BuildMode == 1 && World.Instance.GameMode != g_emGameMode.Build)
            {
                continue;
            }
            if (data.CMDType == "Build")
            {
                ThingDef build = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
                if (build.Building.AutoUnLock <= 0 && (!SchoolMgr.Instance.IsBuildingInUnLockList(data.ObjName)) && !GameMain.Instance.QuickBuild)
                {
                    continue;
                }
            }
            UI_bnt_building add = glist.AddItemFromPool() as UI_bnt_building;
            // Stores the index into the unfiltered datas rather than the row position, so click
            // handlers index the same list even when entries were skipped.
            add.data = i;
            // Reused buttons keep their previous state, so each field is reset before being set
            // for this entry. SelectStuff is removed so a reused button never holds it twice or
            // keeps it for a non-building.
            add.icon = string.Empty;
            add.title = "Error";
            add.m_Need.selectedIndex = 0;
            add.grayed = false;
            add.icon = data.Def == null ? string.Empty : data.Def.GetTexPath();
            add.onRightClick.Remove(SelectStuff);
            add.tooltips = string.Empty;
            add.m_Element.m_Fouls.selectedIndex = 0;
            add.m_Element.visible = false;
            add.m_wegame.visible = false;
            switch (data.CMDType)
            {
                case "Build":
                    ThingDef b = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
                    add.title = b.ThingName;
                    add.m_wegame.visible = GameWatch.Instance.WG_P && !string.IsNullOrEmpty(data.ExName);
                    string beginttip = b.Desc;
                    if (b.Building.NoFengshui <= 0 && World.Instance.Fengshui)
                    {
                        beginttip += TFMgr.Get("\n[color=#009600]风水建筑[/color]");
                    }
                    beginttip = beginttip + "\n" + GameDefine.GetBeMadeTip(b.Building.BeMade);
                    // Products are listed until the first leftover-material product, which adds
                    // one generic label and ends the list.
                    if (b.Building.Produces != null && b.Building.Produces.Count > 0)
                    {
                        beginttip += TFMgr.Get("\n[color=#B65704]产出:[/color]");
                        foreach (BuildingProduceMenuData bpd in b.Building.Produces)
                        {
                            ThingDef itemd = ThingMgr.Instance.GetDef(g_emThingType.Item, bpd.ThingDef);
                            if (itemd.Item.Lable != g_emItemLable.LeftoverMaterial)
                            {
                                beginttip = beginttip + "\n" + itemd.ThingName;
                            }
                            else
                            {
                                beginttip = beginttip + "\n" + TFMgr.Get("角料");
                                break;
                            }
                        }
                    }
                    add.tooltips = beginttip;
                    add.onRightClick.Add(SelectStuff);
                    List<ThingDef> ts = WorldMgr.Instance.curWorld.Warehouse.FindMadeItemDefByThingDef(b, false);
                    // With no material found, the entry is marked as needing stuff and grayed,
                    // which __clickSelectList treats as unusable. Quick build never grays.
                    if (ts == null&& !GameMain.Instance.QuickBuild)
                    {
                        add.m_Need.selectedIndex = 1;
                        add.grayed = true;
                    }
                    else
                    {
                        add.m_Need.selectedIndex = 0;
                        add.grayed = false;
                    }
                    add.icon = string.Format("thing://{0},{1},{2}", (int)b.Type, b.Name, (b.Building.IsFloor > 0 || b.Building.IsRoof > 0) ? "Item_Wood" : (ts != null && ts.Count > 0) ? ts[0].Name : string.Empty);
                    if ((int)b.ElementKind != 0)
                    {
                        add.m_Element.m_Fouls.selectedIndex = (int)b.ElementKind;
                    }
                    add.m_Element.visible = (int)b.ElementKind != 0 || b.NoElementKind > 0;
                    break;
                case "Area":
                    add.title = data.ObjName;
                    break;
                case "Command":
                    add.title = data.ObjName;
                    break;
            }
            // Entry data is applied last. An empty title falls back to ObjName, then Display, Icon
            // and Desc replace the title, icon and tooltip when given.
            if (string.IsNullOrEmpty(add.title))
            {
                add.title = data.ObjName;
            }
            if (!string.IsNullOrEmpty(data.Display))
            {
                add.title = data.Display;
            }
            if (!string.IsNullOrEmpty(data.Icon))
            {
                add.icon = data.Icon;
            }
            if (!string.IsNullOrEmpty(data.Desc))
            {
                add.tooltips = data.Desc;
            }
        }
    }
    public void DisSelect(string name = null)
    {
        // Closes the panel for name, defaulting to the current one. Works hides its window only
        // outside teach mode, and School, World and Help hide theirs. Any other name empties the
        // tab and entry lists and shows the None page.
        if (string.IsNullOrEmpty(name))
        {
            name = curmainname;
        }
        switch (name)
        {
            case "Works":
                if (Wnd_NpcWork.Instance.isShowing && (!GameMain.Instance.TeachMode))
                {
                    Wnd_NpcWork.Instance.Hide();
                }
                break;
            case "School":
                if (Wnd_School.Instance.isShowing)
                {
                    Wnd_School.Instance.Hide();
                }
                break;
            case "World":
                if (Wnd_World.Instance.isShowing)
                {
                    Wnd_World.Instance.Hide();
                }
                break;
            case "Help":
                if (Wnd_Help.Instance.isShowing)
                {
                    Wnd_Help.Instance.Hide();
                }
                break;
            default:
                UIInfo.m_MainList.m_ListType.numItems = 0;
                UIInfo.m_MainList.m_List.numItems = 0;
                ListTypes.Clear();
                listType = null;
                listKind = null;
                UIInfo.m_MainList.m_Mode.SetSelectedPage("None");
                break;
        }

        // The menu selection and curmainname are cleared whichever branch ran.
        UIInfo.m_MainMenu.selectedIndex = -1;
        curmainname = string.Empty;
    }
    private void UpdateMainList(string name)
    {

        // Works, School, World and Help open their own windows. Any other name becomes listKind,
        // and its tabs are gathered from MainMenuListDatas. Tabs rejected by CheckBuildKindUnlock
        // are skipped unless quick build is on. An unknown kind returns after the lists are
        // cleared.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        switch (name)
        {
            case "Works":
                Wnd_NpcWork.Instance.ShowOrUpdate();
                break;
            case "School":
                Wnd_School.Instance.ShowOrUpdate();
                break;
            case "World":
                Wnd_World.Instance.ShowOrUpdate();
                break;
            case "Help":
                Wnd_Help.Instance.ShowOrUpdate();
                break;
            default:
                listKind = name;
                UIInfo.m_MainList.m_ListType.numItems = 0;
                UIInfo.m_MainList.m_List.numItems = 0;
                Dictionary<string, List<UIMainMenuListDef_Data>> type = null;
                UILogicMgr.Instance.MainMenuListDatas.TryGetValue(listKind, out type);
                if (type == null)
                {
                    return;
                }
                ListTypes.Clear();
                foreach (string r in type.Keys)
                {
                    if (!GameMain.Instance.QuickBuild && !UILogicMgr.Instance.CheckBuildKindUnlock(listKind, r))
                    {
                        continue;
                    }
                    ListTypes.Add(r);
                }

                // numItems is assigned after ListTypes is filled because setting it calls
                // RenderShowListType for each tab; the first tab's entries are then shown.
                UIInfo.m_MainList.m_Mode.SetSelectedPage("ObjSelectWithType");
                UIInfo.m_MainList.m_ListType.numItems = ListTypes.Count;
                UpdateList(ListTypes[0]);
                UIInfo.m_MainList.m_ListType.ResizeToFit(ListTypes.Count, 4);
                break;
        }
    }
    #endregion

    #region 界面信息更新
    protected override void OnShowUpdate(object[] objs)
    {
        // Runs each time the window is shown, refreshing command icons, weather, the resource tree
        // and teach tasks.
        this.UpdateCMDS();
        this.UpdateWeathers();

        this.ResTree.Init();
        this.ResTree.OnShow(null);
        this.UpdateTask(null, null);
    }

    private void UpdateTask(Thing t, object[] objs)
    {
        // The task panel shows only for new players below teach level 3. TaskTitle has one title
        // for each of levels 0, 1 and 2.
        if (!World.Instance.NewBee)
        {
            UIInfo.m_n94.visible = false;
            return;
        }
        UIInfo.m_task.RemoveChildrenToPool();
        int step = TeachMgr.Instance.GetLevel();
        if (step >= 3)
        {
            UIInfo.m_n94.visible = false;
            return;
        }
        UIInfo.m_n94.visible = true;
        UIInfo.m_n98.text = TaskTitle[step];
        foreach (var item in TeachMgr.Instance.Tasks)
        {
            // Step s shows tasks keyed strictly between s*10 and s*10+10, so step 1 shows keys 11
            // to 19.
            if (item.Key >= (step * 10 + 10) || item.Key <= step * 10) continue;
            UI_TaskItem hicon = UIInfo.m_task.AddItemFromPool() as UI_TaskItem;
            hicon.text = item.Value[0];//名字
            hicon.tooltips = item.Value[1];
            // Completed tasks use mode 1.
            if (TeachMgr.Instance.CheckTask(item.Key))
            {
                hicon.m_Mode.selectedIndex = 1;
            }
            else
            {
                hicon.m_Mode.selectedIndex = 0;
            }
        }
    }

    private string[] TaskTitle = new string[] { TFMgr.Get("生存目标"), TFMgr.Get("门派建设"), TFMgr.Get("修行进阶") };
    private void UpdateClock()
    {
        // The real-time clock shows only when ShowTime is positive.
        if (GlobleDataMgr.Instance.GetInt("ShowTime", 0) > 0)
            UIInfo.m_n100.text = DateTime.Now.ToString("HH:mm");
        else
            UIInfo.m_n100.text = null;
        // The season value is offset by one to give the controller index.
        UIInfo.m_sesson.m_sesson.selectedIndex = (int)World.Instance.Weather.GetSeason() - 1;
        float per = World.Instance.Weather.GetSeasonV();
        // During the first 30% of a season the new season art fades in over the old; at 0.15 both
        // alphas are 0.5.
        if (per < 0.3f)
        {
            float aa = per / 0.3f;
            UIInfo.m_sesson.m_sesson_2.alpha = aa;
            UIInfo.m_sesson.m_sessonbg.alpha = 1 - aa;
        }
        else
        {
            UIInfo.m_sesson.m_sesson_2.alpha = 1;
            UIInfo.m_sesson.m_sessonbg.alpha = 0;
        }
        UIInfo.m_n90.text = string.Format("{0:N0}℃", World.Instance.map.GetGlobleTemperature());
        // Hour and minute come from the fractional DayHour, so 13.75 gives 13:45. DayCount is
        // shown 1-based, and the day of the year wraps every 28.
        int a = Mathf.FloorToInt(World.Instance.DayHour);
        UIInfo.m_n43.text = string.Format(TFMgr.Get("第{0}天 {1:D2}:{2:D2} {3}"), World.Instance.DayCount + 1, a, (int)((World.Instance.DayHour - a) * 60), GameDefine.TimePlanTxt[SchoolMgr.Instance.GetTimePlanning()]);
        UIInfo.m_n99.text = string.Format(TFMgr.Get("天苍{0}年 {1} 第{2}日"), World.Instance.YearCount + 246, GameDefine.sessontxt[(int)World.Instance.Weather.GetSeason()], World.Instance.YearDayCount % 28 + 1);
        float hour = World.Instance.DayHour;
        // The clock strip slides from -16 at hour 3 to -600 at hour 24 (hour 13.5 gives -308),
        // then from -600 to -685 over hours 0 to 3.
        if (hour > 3f && hour <= 24f)
        {
            UIInfo.m_Clock.m_n47.m_n47.x = Mathf.Lerp(-16f, -600f, (hour - 3f) / 21f);
        }
        else
        {
            UIInfo.m_Clock.m_n47.m_n47.x = Mathf.Lerp(-600f, -685f, hour / 3f);
        }
        // Light below 30 selects state 0 of m_ms, otherwise state 1.
        if (World.Instance.Weather.GetLight() < 30)
        {
            UIInfo.m_Clock.m_ms.m_Mode.selectedIndex = 0;
        }
        else
        {
            UIInfo.m_Clock.m_ms.m_Mode.selectedIndex = 1;
        }
    }
    private void UpdateWeathers()
    {
        // Rebuilds one icon per active weather whose def has an icon. The tooltip callback
        // receives the weather data, so the remaining time is computed on hover.
        UIInfo.m_weathers.RemoveChildrenToPool();
        foreach (XiaWorld.WeatherMapData.WeatherData item in World.Instance.Weather.Weathers)
        {
            WeatherDef wd = GameEventMgr.Instance.GeWeatherDef(item.Name);
            if (string.IsNullOrEmpty(wd.Icon)) continue;
            UI_Com_Weather a = UIInfo.m_weathers.AddItemFromPool() as UI_Com_Weather;
            a.SetTooltip(GetWeatherTip, item);
            a.tooltips = wd.DisplayName;
            a.icon = wd.Icon;
        }
    }
    private string GetWeatherTip(GObject gobj, object obj)
    {
        WeatherMapData.WeatherData wd = obj as WeatherMapData.WeatherData;
        WeatherDef wdd = GameEventMgr.Instance.GeWeatherDef(wd.Name);

        // The remaining time is EndTime minus the world's total seconds, formatted by
        // GameDefine.Time2String.
        return string.Format(TFMgr.Get("{0}\n剩余：{1}"), wdd.DisplayName, GameDefine.Time2String(wd.EndTime - World.Instance.TolSecond));
    }
    public void InitResTree()
    {
        ResTree.Init();
    }
    protected override void OnUpdate()
    {
        // The feng shui button shows only outside teach mode when a FengShui building exists, with
        // the school rating as its state.
        UIInfo.m_guanxing.visible = !GameMain.Instance.TeachMode && World.Instance.Warehouse.GetBuildingCount("FengShui") > 0;
        if (UIInfo.m_guanxing.visible)
        {
            UIInfo.m_guanxing.m_Fs.selectedIndex = (int)SchoolMgr.Instance.FengShui;
            UIInfo.m_guanxing.tooltips = string.Format(TFMgr.Get("门派风水：{0}"), GameDefine.SchoolFengshuiTxts[(g_emFengshuiRank)SchoolMgr.Instance.FengShui]);
        }

        // The NPC list and clock refresh at most every 0.05 real seconds, and only when
        // World.FrameCount has moved since the last refresh.
        if ((Time.realtimeSinceStartup - lastSecond) > 0.05f)
        {
            lastSecond = Time.realtimeSinceStartup;
            if (lastFrame < World.Instance.FrameCount)
            {
                lastFrame = World.Instance.FrameCount;
                this.UpdateNpcs();
                this.UpdateClock();
            }
        }
        // Work done every frame without throttling: HUDs, the hovered grid text, and the shortage
        // list when flagged.
        this.UpdateHUD();
        UpdateGridInfo();
        if (WillUpdateNeed)
        {
            this.UpdateNeed();
            WillUpdateNeed = false;
        }

        if (ResTree != null)
        {
            ResTree.OnUpdate(Time.deltaTime);
        }

        if (MiniMap != null && UIInfo.m_n102.visible)
        {
            this.MiniMap.OnUpdate(Time.deltaTime);
        }

        // Speed buttons stop taking input while MainManager.syspause is positive.
        UIInfo.m_gameplay.touchable = MainManager.Instance.syspause <= 0;
        PanelThingInfo.OnUpdate(Time.deltaTime);
        UIInfo.m_saving.visible = GameWatch.Instance.Saving;
        base.OnUpdate();
    }
    /// <summary>
    /// 鼠标信息更新
    /// </summary>
    private void UpdateGridInfo()
    {
        // Refreshes only when the mouse grid key changes.
        if (UI_WorldLayer.Instance == null) return;
        int k = UI_WorldLayer.Instance.MouseGridKey;
        if (lastkey == k) return;
        lastkey = k;
        Map map = WorldMgr.Instance.curWorld.map;
        if (GridMgr.Inst.KeyVaild(k))
        {
            // An explored grid shows terrain, fertility, beauty, light, temperature band, a room
            // tag, and an ice tag for water with snow of at least 200. Invalid or dark grids show
            // the unexplored label.
            if (!map.IsInDark(k, true))
            {
                float temp = map.GetTemperature(k);
                string extxt = map.Terrain.GetTerrainName(k);
                TerrainDef td = map.Terrain.GetTerrain(k);
                UIInfo.m_n32.text = string.Format("{0}{8}{6}\n{1}\n{2}\n{4}\n{3}{5}({7:f1}℃)", map.Terrain.GetTerrainName(k, false), GameDefine.GetValueByMap<string>(GameDefine.FertilityDesc, map.GetFertility(k)), GameDefine.GetValueByMap<string>(GameDefine.BeautyDesc, map.GetBeauty(k)), GameDefine.GetValueByMap<string>(GameDefine.TemperatureDesc, temp), GameDefine.GetValueByMap<string>(GameDefine.LightDesc, map.GetLight(k)), AreaMgr.Instance.CheckArea(k, "Room") != null ? TFMgr.Get("(室)") : string.Empty, string.IsNullOrEmpty(extxt) ? string.Empty : "(" + extxt + ")", temp, (td.IsWater && map.Snow.GetSnow(k) >= 200) ? TFMgr.Get("(冰)") : string.Empty);
            }
            else
            {
                UIInfo.m_n32.text = TFMgr.Get("未探索");
            }
        }
        else
        {
            UIInfo.m_n32.text = TFMgr.Get("未探索");
        }

        // In star-viewing mode, proportions from index 1 to Length - 2 fill bars E0 onward; a
        // 7-value array fills E0 to E4. Build mode also shows the grid's spirit value.
        if (openFengshui && GridMgr.Inst.KeyVaild(k))
        {
            float[] vs = map.GetElementProportion(k);
            for (int i = 1; i < vs.Length - 1; i++)
            {
                UIInfo.m_ElementShow.GetChild("E" + (i - 1)).asProgress.value = vs[i] * 100;
            }
            if (GameWatch.Instance.Mode == g_emGameMode.Build)
            {
                UIInfo.m_ElementShow.m_n101.visible = true;
                UIInfo.m_ElementShow.m_n101.text = string.Format(TFMgr.Get("灵气:{0}"), GameUlt.GetPlusFlagString(map.GetLing(k), 50f, 5f));
            }
        }
    }
    private void UpdateMsg()
    {

    }
    #endregion

    #region 提示消息附加
    /// <summary>
    /// Maps a message key to its row in m_msg so a repeated message replaces or updates its row.
    /// Both message systems share this pool, each with its own key format.
    /// </summary>
    private Dictionary<string, GObject> MsgPool = new Dictionary<string, GObject>();
    public void AddMsg(MsgMgr.MsgData data)
    {
        if (UIInfo == null)
        {
            return;
        }
        MsgMgr.MsgDef mdef = MsgMgr.Instance.GetMsgDef(data.id);
        // The key is tid followed by the def type, joined as a string. Any existing row under it
        // is removed first, so one row stays per key.
        string k = data.tid + mdef.Type;
        if (MsgPool.ContainsKey(k))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[k]);
            MsgPool.Remove(k);
        }
        UI_Button_GlobleMsg add = UIInfo.m_msg.AddItemFromPool() as UI_Button_GlobleMsg;
        string msg = data.GetDesc();
        add.tooltips = data.GetDesc(true);
        add.data = data;
        add.title = msg;
        add.data2 = 30f;
        // Kind 1 splits into 1 for auto-removing messages and 2 for the rest; other kinds pass
        // through unchanged.
        int msgkindtype = mdef.Kind;
        if (msgkindtype == 1)
        {
            msgkindtype = mdef.AutoRemove ? 1 : 2;
        }
        add.m_n6.m_Kind.selectedIndex = msgkindtype;
        // Messages with a positive tid play enter, the rest enter2.
        if (data.tid > 0)
        {
            add.GetTransition("enter").Play();
        }
        else
        {
            add.GetTransition("enter2").Play();
        }
        MsgPool[k] = add;
        // Scrolls so the newest row, appended last, is in view.
        if (UIInfo.m_msg.numItems > 0)
        {
            UIInfo.m_msg.ScrollToView(UIInfo.m_msg.numItems - 1);
        }
    }
    public void AddMsg(MessageMgr.MessageData data)
    {
        if (UIInfo == null)
        {
            return;
        }
        MessageMgr.MessageAttribute attb = MessageMgr.Instance.GetMessageAttribute(data._AttributID);
        string tidstring = string.Empty;
        foreach (var item in data._ThingID)
        {
            tidstring += item;
        }
        // The key is the attribute id followed by each thing id; attribute 5 with things 12 and 3
        // gives 5123. An existing row under that key is replaced, and data3 starts at 0.
        string k = data._AttributID + tidstring;
        if (MsgPool.ContainsKey(k))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[k]);
            MsgPool.Remove(k);
        }
        UI_MessageItem add = UIInfo.m_msg.AddItemFromPool() as UI_MessageItem;
        string msg = data.GetDesc(descMax: true);

        add.tooltips = data.GetDesc(descMax: true);
        add.data = data;
        add.m_n6.text = msg;
        add.data2 = 30f;
        add.data3 = 0;
        MsgPool[k] = add;
        if (UIInfo.m_msg.numItems > 0)
        {
            UIInfo.m_msg.ScrollToView(UIInfo.m_msg.numItems - 1);
        }
    }


    public void RemoveMsg(MessageMgr.MessageData data)
    {
        MessageMgr.MessageAttribute attb = MessageMgr.Instance.GetMessageAttribute(data._AttributID);
        string tidstring = string.Empty;
        foreach (var item in data._ThingID)
        {
            tidstring += item;
        }
        // Rebuilds the same key as the MessageData overload of AddMsg and removes the row if
        // present; an unknown key is ignored.
        string k = data._AttributID + tidstring;
        if (MsgPool.ContainsKey(k))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[k]);
            MsgPool.Remove(k);
        }
    }

    public void RemoveMsg(MsgMgr.MsgData data)
    {
        MsgMgr.MsgDef mdef = MsgMgr.Instance.GetMsgDef(data.id);
        // Same key as the MsgData overload of AddMsg; a missing row is ignored.
        string k = data.tid + mdef.Type;
        if (MsgPool.ContainsKey(k))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[k]);
            MsgPool.Remove(k);
        }
    }
    public void UpdateMsg(MsgMgr.MsgData data)
    {
        MsgMgr.MsgDef mdef = MsgMgr.Instance.GetMsgDef(data.id);
        string k = data.tid + mdef.Type;
        // An existing row has both entry transitions stopped at their end, replays enter and
        // stores the current level time in data2. A missing row is added fresh. The cast expects
        // the row to come from the MsgData overload of AddMsg.
        if (MsgPool.ContainsKey(k))
        {
            (MsgPool[k] as UI_Button_GlobleMsg).GetTransition("enter2").Stop(true, true);
            (MsgPool[k] as UI_Button_GlobleMsg).GetTransition("enter").Stop(true, true);
            (MsgPool[k] as UI_Button_GlobleMsg).GetTransition("enter").Play();
            (MsgPool[k] as UI_Button_GlobleMsg).data2 = Time.timeSinceLevelLoad;
            if (UIInfo.m_msg.numItems > 0)
            {
                UIInfo.m_msg.ScrollToView(UIInfo.m_msg.numItems - 1);
            }
        }
        else
        {
            this.AddMsg(data);
        }
    }
    #endregion

    #region 命令相关
    /// <summary>
    /// 更新命令界面
    /// </summary>
    public void UpdateCMDS()
    {
        // Command icons come from the "Main" list of the "Commands" kind. The same BuildMode rule
        // as the entry list hides entries, but locked ones stay visible and disabled.
        List<UIMainMenuListDef_Data> lists = UILogicMgr.Instance.MainMenuListDatas["Commands"]["Main"];
        UIInfo.m_cmds.RemoveChildrenToPool();
        foreach (UIMainMenuListDef_Data data in lists)
        {
            if (data.BuildMode == -1 && World.Instance.GameMode == g_emGameMode.Build)
            {
                continue;
            }
            if (data.BuildMode == 1 && World.Instance.GameMode != g_emGameMode.Build)
            {
                continue;
            }
            UI_cmd_icon add = UIInfo.m_cmds.AddItemFromPool() as UI_cmd_icon;
            if (data.Unlock > SchoolMgr.Instance.UnLockLevel && !GameMain.Instance.QuickBuild)
            {
                add.enabled = false;
            }
            else
            {
                add.enabled = true;
            }
            add.title = data.Display;
            add.SetTooltip(SetCommandTip, data);
            add.icon = data.Icon;
            // foreach gives each lambda its own data. The click parses ObjName as a
            // g_emUICommandType and enters command mode.
            add.onClick.Add(() => { UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, data, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), data.ObjName)); });
        }
    }

    private string SetCommandTip(GObject arg1, object arg2)
    {
        UIMainMenuListDef_Data data = arg2 as UIMainMenuListDef_Data;
        string beginttip = null;

        // The tooltip is just the entry's Desc.
        beginttip = data.Desc;

        return beginttip;
    }
    public void SelectCMD(string name)
    {
        List<UIMainMenuListDef_Data> lists = UILogicMgr.Instance.MainMenuListDatas["Commands"]["Main"];
        // Enters command mode for the main command whose ObjName matches, only when it is unlocked
        // or quick build is on; no match does nothing.
        UIMainMenuListDef_Data dt = lists.Find((d) => { return d.ObjName == name; });
        if (dt != null)
        {
            if (dt.Unlock <= SchoolMgr.Instance.UnLockLevel || GameMain.Instance.QuickBuild)
            {
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, dt, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), dt.ObjName));
            }
        }
    }
    #endregion
}
