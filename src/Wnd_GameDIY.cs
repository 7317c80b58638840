/*
 * Builds a modal window for custom difficulty, where each difficulty label is a slider whose
 * choice is written into the working pack. Confirm hands that pack to the callback given to
 * ShowWnd. ShowWnd sets CallBack, CurPack and justview before Show, because OnInit reads CurPack
 * to seed the sliders and justview to lock them. UpdateData rebuilds the group and event sliders
 * from TolItem and the Template event driver, and group sliders also refresh their group's total
 * bar. Share codes are the pack as JSON, encrypted with AES and exchanged via the clipboard or a
 * prompt. The hardcore toggle swaps in a built-in pack and hides the sliders.
 */
using System;
using System.Collections.Generic;
using Assets.USecurity;
using FairyGUI;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_GameDIY : Window
{
    UI_WindowGameDiy UIInfo;
    /// <summary>
    /// True while the pointer is over a slider; while set, OnUpdate doesn't count down the tooltip
    /// hide delay.
    /// </summary>
    bool tiphide;
    bool pause;
    public Wnd_GameDIY() { }
    /// <summary>
    /// Each call makes a fresh window, which OnHide disposes, and returns it to the caller.
    /// </summary>
    public static Wnd_GameDIY ShowWnd(Action<DifficultyMgr.DifficultyPack> cb, DifficultyMgr.DifficultyPack pack = null, bool view = false) {
        Wnd_GameDIY game = new Wnd_GameDIY();
        game.CallBack = cb;
        game.CurPack = pack;
        game.justview = view;
        game.Show();
        return game;
    }
    /// <summary>
    /// Pack whose selections replace label defaults when sliders are built; null leaves the
    /// defaults.
    /// </summary>
    DifficultyMgr.DifficultyPack CurPack;
    /// <summary>
    /// Copy of pack taken when hardcore is switched on; it becomes CurPack again when hardcore is
    /// switched off.
    /// </summary>
    DifficultyMgr.DifficultyPack TempPack;
    Action<DifficultyMgr.DifficultyPack> CallBack;
    bool justview;
    /// <summary>
    /// Working pack that every slider writes into; it survives UpdateData and is what confirm and
    /// share codes use.
    /// </summary>
    DifficultyMgr.DifficultyPack pack = new DifficultyMgr.DifficultyPack();
    /// <summary>
    /// Three groups of four labels filling m_nandu, m_jiezou and m_pinlv in that order. UpdateTol
    /// weighs each label at 0.25, so a full group sums to 1.
    /// </summary>
    List<string[]> TolItem = new List<string[]>() {
       new string[]{"ThunderAddion" ,
        "FightDifficultCoefficient" ,
        "LiveDifficulty" ,
        "BaseMood"},

        new string[]{
            "WorkAddp",
        "PracticeAddp",
        "MapExploringAddp",
        "TreeExpAddtion" },
    new string[]{

        "AverageTimePerEvent" ,
        "DoubleRate" ,
        "TripleRate" ,
        "BlankWeight" }
    };

    protected override void OnInit() {
        UIInfo = UI_WindowGameDiy.CreateInstance();
        this.contentPane = UIInfo;
        this.closeButton = UIInfo.m_frame.m_n5;
        this.modal = true;
        // The MapSize slider is built once here, outside the groups, and UpdateData does not
        // rebuild it.
        InitDiyItem(UIInfo.m_n169, "MapSize");
        UpdateData();

        UIInfo.m_n183.onClick.Add(delegate () {
            UIInfo.m_More.selectedIndex = UIInfo.m_More.selectedIndex == 0 ? 1 : 0;

        });
        UIInfo.m_n35.onClick.Add(delegate () {
            // Hardcore is stored in the pack as label selection 1 or 0.
            pack.SetLabelSelect("HardCore", UIInfo.m_n35.selected ? 1 : 0);
        });
        UIInfo.m_n175.onClick.Add(delegate () {
            if (CallBack != null) {
                CallBack(pack);
            }
            Hide();
        });
        UIInfo.m_n176.onClick.Add(delegate () {
            Hide();
        });

        UIInfo.m_n190.title = GameWatch.Instance.Seed;
        UIInfo.m_n188.onClick.Add(delegate () {
            // An empty answer leaves the seed unchanged; otherwise the new seed is stored and
            // shown on the button.
            Wnd_Message.Show(GameWatch.Instance.Seed,2,delegate(string rs) {
                if (string.IsNullOrEmpty(rs)) {
                    return;
                }
                GameWatch.Instance.Seed = rs;
                UIInfo.m_n190.title = GameWatch.Instance.Seed;
            }, true, TFMgr.Get("地图种子"), 1);
        });

        UIInfo.m_n35.onChanged.Add(delegate () {
            if (UIInfo.m_n35.selected) {
                string config = HardConfig;
                // The current pack is copied to TempPack before UpdateData, because rebuilding the
                // sliders writes CurPack's values into pack.
                config = AES.Decrypt2Str(config, "<AES_KEY>");
                TempPack = new DifficultyMgr.DifficultyPack(); pack.CopyTo(TempPack);
                CurPack = JsonConvert.DeserializeObject<DifficultyMgr.DifficultyPack>(config, GameWatch.JsonSetting);
                UpdateData();
                HardMode(true);
            } else {
                // Restores the settings copied when hardcore was turned on and shows the sliders
                // again.
                CurPack = TempPack;
                UpdateData();
               HardMode(false);
            }
           
        });

        // 复制
        UIInfo.m_n186.onClick.Add(delegate () {
            // The seed is stored in the pack so the share code carries the map seed too.
            pack.Seed = GameWatch.Instance.Seed;
            string config = JsonConvert.SerializeObject(pack, GameWatch.JsonSetting);            
            config = AES.Encrypt(config, "<AES_KEY>");
            GUIUtility.systemCopyBuffer = config;

            Wnd_Message.Show(TFMgr.Get("已将分享码复制到粘贴板中。"), 1);
       
        });

        UIInfo.m_n187.onClick.Add(delegate () {
            Wnd_Message.Show(string.Empty, 2, delegate (string rs) {
                if (string.IsNullOrEmpty(rs))
                    return;
                // A decrypt or parse failure shows an invalid-code message and changes nothing.
                DifficultyMgr.DifficultyPack pack = null;
                try
                {
                    rs = AES.Decrypt2Str(rs, "<AES_KEY>");
                    pack = JsonConvert.DeserializeObject<DifficultyMgr.DifficultyPack>(rs, GameWatch.JsonSetting);
                }
                catch (Exception) {
                    Wnd_Message.Show(TFMgr.Get("分享码无效。"), 1);
                    return;
                }
                if (pack != null) {
                    CurPack = pack;
                    GameWatch.Instance.Seed = pack.Seed;
                    UpdateData();
                    // UpdateData skips MapSize, so its slider is set by hand and onChanged is
                    // fired to write the value into pack.
                    UIInfo.m_n169.m_n113.value = pack.GetLabelSelect("MapSize");
                    UIInfo.m_n169.m_n113.onChanged.Call();
                }
            }, true, TFMgr.Get("分享码"), 1);
        });
        this.Center();
        // Applied after all sliders exist so their rows can be hidden.
        if (justview) {
            ViewMode();
        }
    }

    /// <summary>
    /// Hides the event rows and map size, and disables the hardcore toggle and import while confirm
    /// stays usable. Group sliders are locked separately in InitDiyItem.
    /// </summary>
    void ViewMode() {
        foreach(UI_diy_eventitem key in  UIInfo.m_n182.GetChildren()) {
            key.m_Hide.selectedIndex = 1;
        }
        UIInfo.m_n188.visible = false;
        UIInfo.m_n169.m_Hide.selectedIndex = 1;
        UIInfo.m_n35.enabled = false;
        UIInfo.m_n175.enabled = true;
        UIInfo.m_n187.enabled = false;
    }

    /// <summary>
    /// Hides every group and event slider, and disables both share buttons, while hardcore is on.
    /// </summary>
    void HardMode(bool b) {
        foreach (UI_Diy_item m in UIInfo.m_nandu.GetChildren()) {
            m.m_Hide.selectedIndex = b ? 1 : 0;
        }
        foreach (UI_Diy_item m in UIInfo.m_pinlv.GetChildren()) {
            m.m_Hide.selectedIndex = b ? 1 : 0;
        }

        foreach (UI_Diy_item m in UIInfo.m_jiezou.GetChildren()) {
            m.m_Hide.selectedIndex = b ? 1 : 0;
        }
        foreach(UI_diy_eventitem m in UIInfo.m_n182.GetChildren()) {
            m.m_Hide.selectedIndex = b ? 1 : 0;
        }
        UIInfo.m_n187.enabled = !b;
        UIInfo.m_n186.enabled = !b;
    }



    /// <summary>
    /// Each label adds selection / (value count − 1) × 0.25. For example, four 5-value labels at 4,
    /// 2, 0, 2 give 0.25 + 0.125 + 0 + 0.125 = 0.5, so the bar is set to 50 and the text shows 0.5
    /// × 2 as 100%.
    /// </summary>
    void UpdateTol(int type) {
        UI_NormalProgressBar_Diy diy = null;
        switch (type) {
            case 0:
                diy = UIInfo.m_n131;
                break;
            case 1:
                diy = UIInfo.m_n153;
                break;
            case 2:
                diy = UIInfo.m_n161;
                break;
        }
        float value = 0;
        foreach (var n in TolItem[type]) {
            int s = pack.GetLabelSelect(n);
            var def = DifficultyMgr.Instance.GetLabelDef(n);
            value += (s * 1f / (def.Values.Count - 1f)) * 0.25f;
        }
        diy.value = value * 100;
        diy.m_txt.text = string.Format("{0:P0}", value * 2);
    }

    /// <summary>
    /// Removes and recreates all group and event sliders from pack state. Each event slider gets
    /// its driver type's Desc in data4, which the tooltip appends.
    /// </summary>
    void UpdateData() {
        UIInfo.m_nandu.RemoveChildren();
        foreach (var n in TolItem[0]) {
            UIInfo.m_nandu.AddChild(CreateDiyItem(n, 0));
        }
        UIInfo.m_jiezou.RemoveChildren();
        foreach (var n in TolItem[1]) {
            UIInfo.m_jiezou.AddChild(CreateDiyItem(n, 1));
        }
        UIInfo.m_pinlv.RemoveChildren();
        foreach (var n in TolItem[2]) {
            UIInfo.m_pinlv.AddChild(CreateDiyItem(n, 2));
        }

        var def = GameEventMgr.Instance.GetDriverDef("Template");
        UIInfo.m_n182.RemoveChildren();
        foreach(var v in def.Types) {
            var item = CreateDiyEventItem(v);
            UIInfo.m_n182.AddChild(item);
            item.m_n182.data4 = v.Desc;
            item.m_n183.data4 = v.Desc;
            item.m_n184.data4 = v.Desc;
        }

        UIInfo.m_n190.title = GameWatch.Instance.Seed;
    }

    /// <summary>
    /// Seeds the value from v, or from the label default, with CurPack taking precedence. The value
    /// is then written into pack, and onChanged is called so the value-name text appears. Unknown
    /// labels leave the item untouched.
    /// </summary>
    void InitDiyEventItem(UI_Diy_Event_item item, string name, int v = -1) {
        var def = DifficultyMgr.Instance.GetLabelDef(name);
        if (def == null)
            return;
        item.m_n123.text = def.DisplayName;
        item.m_n113.max = def.Values.Count - 1;
        item.m_n113.IntMode = true;
        item.m_n113.m_Mode.selectedPage = def.Values.Count.ToString();
        item.data = name;
        item.m_n113.onChanged.Add(delegate () {
            int value = (int)item.m_n113.value;

            pack.SetLabelSelect(name, value);
            item.m_n121.text = def.Values[value].Name;
        });
        if (v == -1)
            v = def.Default;
        if (CurPack != null) {
            v = CurPack.GetLabelSelect(name);
        }
        item.m_n113.value = v;
        pack.SetLabelSelect(name, v);
        item.m_n113.onChanged.Call();
        item.m_n113.m_grip.onPositionChanged.Add(UpdateTipOver2);
        item.m_n113.onRollOver.Add(UpdateTipOver);
        item.onRollOut.Add(UpdateTipEnd);
    }

    /// <summary>
    /// Each event type gets three sliders, named by its Name with _ProtectTime, _IntervalMin and
    /// _IntervalMax appended.
    /// </summary>
    UI_diy_eventitem CreateDiyEventItem(EventDriverTypeData data) {
        var item = (UIPackage.CreateObjectFromURL("ui://0xrxw6g7qx12vnr")) as UI_diy_eventitem;
        item.m_title.text = data.DisplayName;
        InitDiyEventItem(item.m_n182, data.Name + "_ProtectTime");
        InitDiyEventItem(item.m_n183, data.Name + "_IntervalMin");
        InitDiyEventItem(item.m_n184, data.Name + "_IntervalMax");
        return item;
    }
    /// <summary>
    /// Returns null when the label has no definition.
    /// </summary>
    UI_Diy_item CreateDiyItem(string name, int updatep = -1) {
        var def = DifficultyMgr.Instance.GetLabelDef(name);
        if (def == null)
            return null;
        UI_Diy_item item = UIPackage.CreateObjectFromURL("ui://0xrxw6g7fak9vnp") as UI_Diy_item;
        InitDiyItem(item, name, updatep: updatep);
        return item;
    }

    /// <summary>
    /// Same seeding order as InitDiyEventItem. In addition, updatep names the TolItem group whose
    /// total is refreshed on change, and view mode locks the slider.
    /// </summary>
    void InitDiyItem(UI_Diy_item item, string name, int v = -1, int updatep = -1) {
        var def = DifficultyMgr.Instance.GetLabelDef(name);
        if (def == null)
            return;
        item.m_n122.text = def.DisplayName;
        item.m_n113.max = def.Values.Count - 1;
        item.m_n113.IntMode = true;
        item.m_n113.m_Mode.selectedPage = def.Values.Count.ToString();
        item.data = name;
        item.m_n113.onChanged.Add(delegate () {
            int value = (int)item.m_n113.value;

            pack.SetLabelSelect(name, value);
            item.m_n121.text = def.Values[value].Name;
            if (updatep >= 0) {
                UpdateTol(updatep);
            }
        });
        if (v == -1)
            v = def.Default;
        if (CurPack != null) {
            v = CurPack.GetLabelSelect(name);
        }
        item.m_n113.value = v;
        pack.SetLabelSelect(name, v);
        if (justview) {
            item.m_n113.m_bar_lock.visible = true;
            // In view mode, the lock bar covers v/max and MoveRange runs from v to max; for
            // example, v 2 of max 4 covers half.
            item.m_n113.m_bar_lock.scaleX = v * 1f / (int)item.m_n113.max;
            item.m_n113.MoveRange = new Vector2(v, (int)item.m_n113.max);
        }
        // Fired once so the value text and the group total reflect the starting value.
        item.m_n113.onChanged.Call();
        item.m_n113.m_grip.onPositionChanged.Add(UpdateTipOver2);
        item.m_n113.onRollOver.Add(UpdateTipOver);
        item.onRollOut.Add(UpdateTipEnd);
    }

    /// <summary>
    /// The sender is the grip and its parent is the slider. Re-firing the slider's rollover redraws
    /// the tooltip as the value is dragged.
    /// </summary>
    void UpdateTipOver2(EventContext context) {
        var b = context.sender as GObject;
        b = b.parent;
        b.onRollOver.Call();
    }

    /// <summary>
    /// The sender is the slider; its parent item holds the label name in data and an optional
    /// description in data4.
    /// </summary>
    void UpdateTipOver(EventContext context) {
        var b = context.sender as GObject;
        b = b.parent;
        string name = (string)b.data;
        var def = DifficultyMgr.Instance.GetLabelDef(name);
        int s = pack.GetLabelSelect(name);
        UIInfo.m_tip.title =string.Format("\n[align=center]{0}({3})[/align][color=#D06508][align=center]({2})[/align][/color][align=center]{1}[/align]{4}", def.DisplayName, def.Desc, def.Values[s].Desc,def.Values[s].Name,
            b.data4==null?string.Empty: "\n\n"+(string)(b.data4));

        Vector2 pos = GRoot.inst.GetPoupPosition(UIInfo.m_tip);
        UIInfo.m_tip.SetPosition(pos.x - this.x, pos.y - this.y, 0);
        UIInfo.m_tip.visible = true;
        tiphide = true;
    }

    /// <summary>
    /// The tooltip isn't hidden at once; OnUpdate hides it after 0.4 seconds unless another
    /// rollover sets tiphide first.
    /// </summary>
    void UpdateTipEnd(EventContext context) {
        tiphide = false;
        hidedt = 0.4f;

    }

    float hidedt = 0.2f;

    protected override void OnShowUpdate(params object[] objs) {
        // Pauses only when a world exists, and only once per window.
        if (!pause && World.Instance != null) {
            MainManager.Instance.Pause(true);
            pause = true;
        }
    }

    protected override void OnUpdate() {
        if (hidedt > 0 && !tiphide) {
            hidedt -= Time.deltaTime;
            if (hidedt <= 0)
                UIInfo.m_tip.visible = false;
        }
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        if (pause && World.Instance != null) {
            pause = false;
            MainManager.Instance.Play(0f, true);
        } 
        // The window is disposed on every hide, so ShowWnd always creates a new one.
        Dispose();
    }

    /// <summary>
    /// The built-in hardcore pack as encrypted JSON, decrypted with the same key that share codes
    /// use.
    /// </summary>
    static string HardConfig = "qa82QvZEDiW7bqgbyY0GiPpTBJMXuevKpN/JM5lUeufao1EVKwK8kHqYHJkuFVmSQyb8ydkxj2SKMTC73OEbB08Rdwz4wua3DRVh0Q2n3YCXDMtr2Ey6H+GeG+9eObBq7hYv3xa6kbsgh+llUBIemUVwToUQufJEUA17slqOA/A0JQ4OuNrxXeDnq5iT+IYcJvpukZ3yL7dV3zA7YhcPDxpB1l71qrTRA7BDkour7MBtQ5JNZVb3nFU63WEs8Bl6fk6ArRnffGq1I3ZANyfteVbTDIooCWARZnIx93gubSpjEbNVca5fSQPTpoXxV5rJVkmavc7kGJe6GdGNOK+GDB2CTezFqcjdXR4AUtz3MUGylS22KkRjtzEhqFF2h2EastgKKLQEnA+ji6Oh1P9yF+jSOXe8CH5dfQ9u4whDPT8IHDQJ+xEsacyd/uB86JL6wN3dIvdb3NgE74m4CC7fODMaXqgDT7wbyDEVNCcU8rQDDhstudm79bAYDtwtb1fOTaVUKVFa4/SyjqMhzpBLLraof6+RpGJRqPpA9mhwNla8vHYGvwHVjYawOkx1A5dAMZGYvDdsl9bHp3SbWEtVCuBwrbdi+qYWfxi9VaIr30Y/kVQF+j++OnpFJ8EbJ5X4t50ByJN7Ck8jCLZFtyKH4vmmgQ6x7lLeIlaVWWKsSjAmhkUH0SHDAxbp1g7fBKrJEP1HTZ1ub9afoLc3M8hxTRheY5NbWcsaaDM6mAGEIwpv8NLdGBrFX3O80vDAl9fGfiFW2zztnTati9dre5OEbxpyr/cZBrpOCaM3DgTXjaK3ElpD4YHjMGjKTQiVsJroDo9ndo1py/k2lig4q8I8z90t7bjb9hJgHMmktbOfNyyVw2yvnNxO/bMmH4oGDM/WXU/HH+uZsOMpbfrPir/tQeQIXswRDUdrPoOn1NhrBeA1m5GwegfIOcWtTN6ARKi6T1DGDk1j4llsGdm5S4eRk4iFQTESrI0Ttphbkl+946n9gALO2/pTqcmPck52YE4TppA+sNeGOK3wtJfqD6BzVNnFL6HxoGd14U7camvjYStNYa6DLYzyrkch+dOMUOUd";
}
