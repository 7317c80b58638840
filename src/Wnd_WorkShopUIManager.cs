/*
 * Drives the in-game mod list window: it merges platform subscription results, local mods from
 * ModsMgr and saved settings from GlobleDataMgr into workShopInfos, shows them as sorted rows, and
 * fills a detail panel for the selected mod. OnShown starts the flow. For ST it asks
 * SteamWorkShopDown for the subscribed list, and for WG it calls CallBackSubscribedList directly.
 * That method builds the data and calls ResWorkShopInfoList, which rebuilds the rows and renumbers
 * Sort. Row handlers open details, toggle Enable, reorder or vote, and CloseMod writes order and
 * enable flags back and decides whether mods reload. The static coroutine DoUpLoadMod hands
 * publishing to STWorkShopUpload or WGWorkShopUpload, which rewrite the mod's Info.json through
 * UpdateFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using FairyGUI;

using Newtonsoft.Json;
using Steamworks;
using XiaWorld.UI.InGame;
using rail;
using XiaWorld;

/// <summary>
/// FairyGUI window used as a singleton: the object lives in a static field, so workShopInfos,
/// pairs, the row map and the current selection carry over from one showing to the next.
/// </summary>
public class Wnd_WorkShopUIManager : Window
{

    #region Par
    /// <summary>
    /// Maps each WorkShopTag name to its localized label from TFMgr.Get. It is built once when the
    /// class is first touched, so labels keep the language that was active at that moment.
    /// </summary>
    public static Dictionary<string, string> WorkShopTags = new Dictionary<string, string>
    {
        { WorkShopTag.OtherWorld.ToString(),TFMgr.Get("万界天宫") },
        { WorkShopTag.Beautify.ToString(),TFMgr.Get("外观美化") },
        { WorkShopTag.Function.ToString(),TFMgr.Get("功能增强") },
        { WorkShopTag.Usability.ToString(),TFMgr.Get("易用性") },
        { WorkShopTag.Integrated.ToString(),TFMgr.Get("大型综合") },
        { WorkShopTag.Reincarnation.ToString(),TFMgr.Get("轮回者") },
        { WorkShopTag.Gong.ToString(),TFMgr.Get("功法") },
        { WorkShopTag.Esoterica.ToString(),TFMgr.Get("秘籍") },
        { WorkShopTag.Elixir.ToString(),TFMgr.Get("丹药") },
        { WorkShopTag.Item.ToString(),TFMgr.Get("物品") },
        { WorkShopTag.Equipment.ToString(),TFMgr.Get("装备") },
        { WorkShopTag.Building.ToString(),TFMgr.Get("建筑") },
        { WorkShopTag.Language.ToString(),TFMgr.Get("语言") },
        { WorkShopTag.ExcludeRealmsHeaven.ToString(),TFMgr.Get("非万界天宫") },
    };
    /// <summary>
    /// ID 《==》 MOD信息
    /// </summary>
    private Dictionary<int, ModsMgr.ModData> workShopInfos = new Dictionary<int, ModsMgr.ModData>();
    /// <summary>
    /// 位置 《==》 ID
    /// </summary>
    private Dictionary<int,int> pairs = new Dictionary<int, int>();
    /// <summary>
    /// Backing field for Instance; once created it is never cleared in this class.
    /// </summary>
    private static Wnd_WorkShopUIManager instance;

    /// <summary>
    /// Creates the window on first access and returns that same object on every later call.
    /// </summary>
    public static Wnd_WorkShopUIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Wnd_WorkShopUIManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Tags missing from WorkShopTags fall back to the localized unknown label, so a mod carrying a
    /// custom tag still shows a chip instead of throwing.
    /// </summary>
    public static string GetTagStr(string tag)
    {
        if (WorkShopTags.ContainsKey(tag))
        {
            return WorkShopTags[tag];
        }

        return TFMgr.Get("未知");
    }

    /// <summary>
    /// 当前的MOD
    /// </summary>
    private ModsMgr.ModData currWorkShopInfo;
    /// <summary>
    /// 是否有需要 取消激活的MOD操作
    /// </summary>
    private int havaCancelActive = 0;
    /// <summary>
    /// MOD下载大小
    /// </summary>
    private ulong punBytesDownloaded = 0;
    /// <summary>
    /// MOD下载比例
    /// </summary>
    private ulong punBytesTotal = 0;
    /// <summary>
    /// Byte count from the previous OnUpdate poll; the progress text is only rebuilt when the new
    /// count differs from it.
    /// </summary>
    private ulong oldBytesDownloaded = 0;
    /// <summary>
    /// Seconds spent while the download byte count has not changed; OnUpdate adds Time.deltaTime on
    /// each poll with no change.
    /// </summary>
    private float downtimer = 0;
    /// <summary>
    /// Set the first time downtimer reaches 20 seconds, so the timer reset in OnUpdate happens at
    /// most once; nothing in this class clears it.
    /// </summary>
    private bool fristerr = false;
    /// <summary>
    /// Message box opened by the update button; _downCallBack and OnUpdate write progress and
    /// results into it.
    /// </summary>
    private Wnd_Message wnd;
    /// <summary>
    /// True between a WG update request and its callback; OnUpdate returns at once while it is
    /// false.
    /// </summary>
    private bool downing;
    private UI_ModMainWindow modMainWindow;
    /// <summary>
    /// List row for each Modhash shown in the current list, rebuilt by ResWorkShopInfoList;
    /// OpenModContent uses it to move the selection highlight between rows.
    /// </summary>
    private Dictionary<int,UI_ModListItem> m_modListItem = new Dictionary<int, UI_ModListItem>();

    #endregion
    /// <summary>
    /// Runs once when the window is first built. Each handler reads currWorkShopInfo when it is
    /// clicked, not when it is wired, so every button acts on whichever mod is open at that time.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        // The window's whole UI is this one package component; all later member access goes
        // through modMainWindow.
        this.modMainWindow = UIPackage.CreateObject("InGame", "ModMainWindow") as UI_ModMainWindow;
        this.contentPane = this.modMainWindow;

        #region 查看Steam网页
        modMainWindow.m_modUp.visible = true;
        modMainWindow.m_modUp.onClick.Add(() =>
        {
            Wnd_WorkShopEdit.Instance.ReadyUpLoadMod(currWorkShopInfo);
        });
        modMainWindow.m_back.onClick.Add(() =>
        {
            CloseMod(true);
        });
        modMainWindow.m_openModUrl.visible = true;
        modMainWindow.m_openModUrl.onClick.Add(() =>
        {
            // Both platform checks are independent and each also needs its manager initialized, so
            // nothing opens when the active platform's SDK is not ready.
            if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
            {
                SteamFriends.ActivateGameOverlayToWebPage(string.Format("steam://url/CommunityFilePage/{0}", currWorkShopInfo.uID));
            }
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
            {
                WeGameUserSpeceDown.Instance.OpenBrowser(currWorkShopInfo.Url);
            }
        });
        #endregion
        modMainWindow.m_more.onClick.Add(() => {
            Wnd_OnlineContentUI.Instance.ShownLineMod(false);
        });
        // Only the WG mode runs an in-game update. downing is set before the request so that
        // OnUpdate starts polling progress, and the callback is registered before DownItem so that
        // a finished download is not missed.
        modMainWindow.m_upmod.onClick.Add(() => {
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
            {
                downing = true;
                WeGameUserSpeceDown.Instance.SetDonwBack(_downCallBack);
                WeGameUserSpeceDown.Instance.DownItem(currWorkShopInfo.uID);
                wnd = Wnd_Message.Show("正在更新，请耐心等待...", 0);
            }
        });
        #region 跳转Steam游戏主页

        // The game page button is wired only in ST mode and hidden in every other mode.
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST)
        {
            modMainWindow.m_game.onClick.Add(() =>
            {
                if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
                {
                    SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/app/955900/");
                }
                if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
                {
                    WeGameUserSpeceDown.Instance.OpenBrowser("https://www.wegame.com.cn/store/2000722");
                }
            });
        }
        else
        {
            modMainWindow.m_game.visible = false;
        }

        #endregion
        #region 取消MOD激活
        modMainWindow.m_cancelsub.onClick.Add(this.CancelSub);
        #endregion

        // A modal window blocks input to the windows behind it while the mod list is open.
        this.modal = true;

        modMainWindow.Center();
    }

    /// <summary>
    /// Download callback for the WG update: arg2 is the success flag. Setting havaCancelActive to 2
    /// makes the next CloseMod take the full ResetSettings path, so the updated files are reloaded.
    /// </summary>
    private void _downCallBack(ulong arg1, bool arg2)
    {
        if (arg2)
        {
            wnd.UpdateShow("更新完成", 1);
        }
        else
        {
            wnd.UpdateShow("更新失败", 1);
        }
        downing = false;
        havaCancelActive = 2;
    }

    /// <summary>
    /// Unsubscribes and deletes the open mod. havaCancelActive counts what CloseMod must do: the
    /// first cancel moves it from 0 to 1, and cancelling an active mod adds one more. For example,
    /// cancelling an active mod first gives 0 → 1 → 2 (full reset on close), while cancelling only
    /// inactive mods leaves it at 1 (ModsMgr re-init only).
    /// </summary>
    private void CancelSub()
    {
        if (currWorkShopInfo == null)
        {
            return;
        }
        if (havaCancelActive == 0)
        {
            havaCancelActive = 1;
        }
        if (currWorkShopInfo.IsActive)
        {
            havaCancelActive++;
        }
        #region ST取消订阅
        // ST path: unsubscribe, remove the mod folder if it has a path, drop it from workShopInfos
        // by Modhash, and mark the shared online entry as unsubscribed and not installed so other
        // windows reading Wnd_OnlineContentUI.mods agree.
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
        {
            SteamWorkShopDown.Instance.UnsubscribeItem(new PublishedFileId_t(currWorkShopInfo.uID));
            if (!string.IsNullOrEmpty(currWorkShopInfo.Path))
            {
                FileTools.DeleDirectory(currWorkShopInfo.Path);
            }
            workShopInfos.Remove(currWorkShopInfo.Modhash);
            if (Wnd_OnlineContentUI.mods.ContainsKey(currWorkShopInfo.uID))
            {
                Wnd_OnlineContentUI.mods[currWorkShopInfo.uID].IsSub = 0;
                Wnd_OnlineContentUI.mods[currWorkShopInfo.uID].IsInstall = false;
            }
        }
        #endregion
        #region WG取消订阅
        // WG path does the same cleanup, but unsubscribes by passing a one-item SpaceWorkID list
        // with false to SubscribeMod.
        if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
        {
            List<SpaceWorkID> spaceWorkIDs = new List<SpaceWorkID>();
            spaceWorkIDs.Add(new SpaceWorkID(currWorkShopInfo.uID));
            //取消订阅
            WeGameUserSpeceDown.Instance.SubscribeMod(spaceWorkIDs, false);
            if (!string.IsNullOrEmpty(currWorkShopInfo.Path))
            {
                FileTools.DeleDirectory(currWorkShopInfo.Path);
            }
            workShopInfos.Remove(currWorkShopInfo.Modhash);
            if (Wnd_OnlineContentUI.mods.ContainsKey(currWorkShopInfo.uID))
            {
                Wnd_OnlineContentUI.mods[currWorkShopInfo.uID].IsSub = 0;
                Wnd_OnlineContentUI.mods[currWorkShopInfo.uID].IsInstall = false;
            }
        }
        // Rebuilding with openfirst true opens the first remaining row, which replaces the
        // cancelled mod as currWorkShopInfo.
        ResWorkShopInfoList(true);
        #endregion
    }
    /// <summary>
    /// Each showing hides the detail panel and the vote bar until a mod is opened, and clears the
    /// old rows before the data is fetched again.
    /// </summary>
    protected override void OnShown(params object[] objs)
    {
        base.OnShown(objs);
        modMainWindow.m_n110.visible = false;
        modMainWindow.m_vote.visible = false;
        m_modListItem.Clear();
        modMainWindow.m_n85.RemoveChildrenToPool();
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST)
        {
            // Asynchronous ST query of the user's subscribed items, newest update first;
            // CallBackSubscribedList runs when the results arrive.
            SteamWorkShopDown.Instance.CreateQueryUserUGCRequest(this.CallBackSubscribedList, 0, null, null, EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc, EUserUGCList.k_EUserUGCList_Subscribed);
        }
        else if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
        {
            // WG has no subscription query here, so an empty dictionary is passed and only local
            // mods plus the cached online data fill the list.
            CallBackSubscribedList(new Dictionary<ulong, ModsMgr.ModData>());
        }
        else
        {
        }
        // Warns when neither platform manager reports a valid session; the list is still built
        // from local data.
        if (!SteamManager.IsVaild && !RailManager.IsVaild)
        {
            Wnd_Message.Show(TFMgr.Get("模组只在WeGame和Steam平台提供。\n开发不易，请支持正版。感谢！"), 1);
        }
    }
    /// <summary>
    /// Works in two passes. The first pass merges query results into the shared cache
    /// Wnd_OnlineContentUI.mods, keyed by uID. The second pass rebuilds workShopInfos from
    /// ModsMgr's local mods only, laying saved settings and online fields over a clone of each one.
    /// Subscription results therefore reach the list only through the shared cache.
    /// </summary>
    public void CallBackSubscribedList(Dictionary<ulong, ModsMgr.ModData> obj)
    {
        workShopInfos.Clear();
        // The saved store is created on first use, so the ContainsKey lookups below and in
        // CloseMod cannot hit a null dictionary.
        if (GlobleDataMgr.Instance.WorkShopInfos == null)
        {
            GlobleDataMgr.Instance.WorkShopInfos = new Dictionary<int, GlobleDataMgr.ModData>();
        }
        // Works on a clone, so the Enable and Sort overrides below change only this window's
        // copies.
        Dictionary<int,ModsMgr.ModData> modInfo = ModsMgr.Instance.GetModsForIDClone();
        //线上mod数据
        foreach (var item in obj)
        {
            if (Wnd_OnlineContentUI.mods.ContainsKey(item.Key))
            {
                ModsMgr.ModData online = Wnd_OnlineContentUI.mods[item.Key];
                ModsMgr.ModData old = item.Value;
                //投票
                uint myvote = 0;
                // The user's own vote counts 5 when MyVote is 1 and 2 otherwise. For example, with
                // online.Vote 15 and MyVote 1, 15 − 5 = 10. If old.Vote is 0 and differs from 10,
                // old takes 15; in every other case the online entry takes old.Vote.
                if (online.MyVote != 0)
                {
                    myvote = (uint)(online.MyVote == 1 ? 5 : 2);
                }
                if (online.Vote - myvote != old.Vote && old.Vote == 0)
                {
                    old.Vote = online.Vote;
                }
                else
                {
                    online.Vote = old.Vote;
                }
                ulong voteplay = online.Voteplay;
                int i = 0;
                if (online.MyVote != 0) i = 1;
                // Same reconciliation for Voteplay, where the user's own vote counts 1. For
                // example, online 8 with MyVote set compares 7 with old.Voteplay.
                if (voteplay - (ulong)i != old.Voteplay && old.Voteplay == 0)
                {
                    old.Voteplay = online.Voteplay;
                }
                else
                {
                    online.Voteplay = old.Voteplay;
                }

                // Name and description always come from the query result, replacing the cached
                // text.
                online.Desc = old.Desc;
                online.Name = old.Name;
            }
            else
            {
                // Items not yet cached are stored as returned by the query.
                Wnd_OnlineContentUI.mods.Add(item.Key, item.Value);
            }
        }
        //线下mod数据
        foreach (var item in modInfo)
        {
            #region 只取本地数据 到此为止
            // Saved enable and sort settings, keyed by Modhash, override the clone's defaults, so
            // the order and checkboxes chosen before are restored.
            ModsMgr.ModData clone = ModsMgr.ModData.GetWorkShopInfoClone(item.Value);
            //取本地储存信息
            if (GlobleDataMgr.Instance.WorkShopInfos.ContainsKey(item.Value.Modhash))
            {
                GlobleDataMgr.ModData mod = GlobleDataMgr.Instance.WorkShopInfos[item.Value.Modhash];
                clone.Enable = mod.enble;
                clone.Sort = mod.sort;
            }

            //取在线储存信息
            if (Wnd_OnlineContentUI.mods.ContainsKey(item.Value.uID))
            {
                // Online-only fields (links, votes, subscriber count, versions) are copied onto
                // the clone when the cache has an entry for this uID.
                clone.Url = Wnd_OnlineContentUI.mods[item.Value.uID].Url;
                clone.PreviewUrl = Wnd_OnlineContentUI.mods[item.Value.uID].PreviewUrl;
                clone.MyVote = Wnd_OnlineContentUI.mods[item.Value.uID].MyVote;
                clone.Vote = Wnd_OnlineContentUI.mods[item.Value.uID].Vote;
                clone.Voteplay = Wnd_OnlineContentUI.mods[item.Value.uID].Voteplay;
                clone.SubNum = Wnd_OnlineContentUI.mods[item.Value.uID].SubNum;
                clone.LocalVersion = Wnd_OnlineContentUI.mods[item.Value.uID].LocalVersion;
                clone.OnlineVersion = Wnd_OnlineContentUI.mods[item.Value.uID].OnlineVersion;
            }
            // The clone replaces or creates the cache entry, so later lookups by uID in the vote
            // and cancel code see the same object as workShopInfos.
            Wnd_OnlineContentUI.mods[item.Value.uID] = clone;
            workShopInfos[item.Value.Modhash] = clone;
            #endregion
        }

        // openfirst true makes the first row open its details as soon as the data is ready.
        ResWorkShopInfoList(true);
    }
    /// <summary>
    /// Rebuilds the rows and renumbers Sort. Mods are read in stored Sort order, and null entries
    /// and OtherWorld-tagged mods are skipped. Each remaining mod gets the next position from 0,
    /// and pairs maps that position back to its key. For example, stored Sort values 3, 7 and 10
    /// become 0, 1 and 2. Skipped mods keep their old Sort and stay out of pairs.
    /// </summary>
    public void ResWorkShopInfoList(bool openfirst)
    {
        // While the window is hidden only the data changes; rows are rebuilt the next time the
        // list is built.
        if (!isShowing)
        {
            return;
        }
        m_modListItem.Clear();
        pairs.Clear();

        modMainWindow.m_n85.RemoveChildrenToPool();
        // OrderBy sorts the whole sequence before it yields the first item, so rewriting info.Sort
        // inside the loop does not change the order of this pass.
        var lists = workShopInfos.OrderBy(d => d.Value.Sort);
        int index = 0;
        foreach (var item in lists)
        {
            var info = item.Value;
            if (info == null)
            {
                continue;
            }
            var pretags = info.Tags == null ? new List<string>() : new List<string>(info.Tags);
            if (pretags.Contains(WorkShopTag.OtherWorld.ToString()))
            {
                continue;
            }
            info.Sort = index;
            index++;
            pairs[info.Sort] = item.Key;
            var listItem = modMainWindow.m_n85.AddItemFromPool() as UI_ModListItem;
            listItem.m_n4.data = info;
            // The checkbox works only for mods that are installed or local and also valid; any
            // other mod gets button state 4 and color 1 instead of a toggle.
            listItem.m_n1.enabled = (info.IsInstall || info.Local) && info.IsValid;
            listItem.m_n4.title = GetShearText(9, info.DisplayName);
            listItem.tooltips = info.DisplayName;
            if (listItem.m_n1.enabled)
            {
                listItem.m_n1.data = info;
                listItem.m_n1.selected = info.IsActive;
                // Toggling the checkbox reaches ActiveModOrClose, with the row's ModData in data.
                listItem.m_n1.onChanged.Add(ActiveModOrClose);
                listItem.m_n1.m_color.selectedIndex = 0;
            }
            else
            {
                listItem.m_n1.m_button.selectedIndex = 4;
                listItem.m_n1.m_color.selectedIndex = 1;
            }
            listItem.m_n4.onClick.Add(ModClick);
            listItem.onRollOver.Add(MouseOver);
            listItem.onRollOut.Add(MouseOut);

            //设置上下按钮
            listItem.m_up.data = info;
            // Both move buttons carry the row's ModData; the handlers use its Sort as the current
            // position in pairs.
            listItem.m_up.onClick.Add(ListItemUp);
            listItem.m_down.data = info;
            listItem.m_down.onClick.Add(ListItemDown);

            // The local and remote controllers are always set as opposites from info.Local.
            listItem.m_local.selectedIndex = info.Local ? 1 : 0;
            listItem.m_remote.selectedIndex = info.Local ? 0 : 1;
            listItem.m_move.selectedIndex = 0;
            listItem.m_n4.m_select.selectedIndex = 0;
            // Rows are keyed by Modhash so OpenModContent can find the row for any mod it opens.
            m_modListItem[item.Value.Modhash] = listItem;
            // Firing the first row's click goes through ModClick into OpenModContent; openfirst is
            // then cleared so only one row opens.
            if (openfirst)
            {
                listItem.m_n4.onClick.Call();
                openfirst = false;
            }
        }
    }

    /// <summary>
    /// Moves a row one place down by swapping Sort with the row below. The last position,
    /// pairs.Count − 1, returns early.
    /// </summary>
    private void ListItemDown(EventContext context)
    {
        if (workShopInfos==null)
        {
            return;
        }
        var btn = context.sender as UI_ModMoveBtn;
        var data = btn.data as ModsMgr.ModData;
        if (data.Sort >= pairs.Count-1)
        {
            return;
        }
        // The clicked mod is found by the hash of Name + ID + Local flag, the same key string
        // built elsewhere in this class.
        string key = data.Name + data.ID + (data.Local ? 1 : 0);
        int hascode = key.GetHashCode();
        // For example, with the clicked mod at 2, the mod at 3 gets Sort 2 and the clicked mod
        // gets 3; the rebuild then sorts them and renumbers every row from 0.
        workShopInfos[(pairs[data.Sort + 1])].Sort = data.Sort;
        workShopInfos[(hascode)].Sort++;
        ResWorkShopInfoList(false);
    }

    /// <summary>
    /// Mirror of ListItemDown: position 0 returns early, otherwise the clicked mod swaps Sort with
    /// the row above.
    /// </summary>
    private void ListItemUp(EventContext context)
    {
        if (workShopInfos == null)
        {
            return;
        }
        var btn = context.sender as UI_ModMoveBtn;
        var data = btn.data as ModsMgr.ModData;
        if (data.Sort <= 0)
        {
            return;
        }
        string key = data.Name + data.ID + (data.Local ? 1 : 0);
        int hascode = key.GetHashCode();
        workShopInfos[(pairs[data.Sort - 1])].Sort = data.Sort;
        workShopInfos[(hascode)].Sort--;
        ResWorkShopInfoList(false);
    }

    private void MouseOut(EventContext context)
    {
        UI_ModListItem item = context.sender as UI_ModListItem;
        item.m_move.selectedIndex = 0;
    }

    private void MouseOver(EventContext context)
    {
        UI_ModListItem item = context.sender as UI_ModListItem;
        item.m_move.selectedIndex = 1;
    }

    /// <summary>
    /// Writes the checkbox state into the mod's Enable in memory only; CloseMod is what saves it
    /// and decides whether mods reload.
    /// </summary>
    private void ActiveModOrClose(EventContext context)
    {
        var modCheckbox = context.sender as UI_ModCheckbox;
        ModsMgr.ModData mod = (ModsMgr.ModData)modCheckbox.data;
        mod.Enable = modCheckbox.selected;
        if (currWorkShopInfo != null)
        {
            // Mods are matched by their Name + ID + Local string. When the toggled mod is the one
            // on display, its panel is rebuilt so the state controller shows the new active state.
            if (mod.Name + mod.ID + (mod.Local ? 1 : 0) == currWorkShopInfo.Name + currWorkShopInfo.ID + (currWorkShopInfo.Local ? 1 : 0))
            {
                OpenModContent(mod);
            }
        }
    }
    /// <summary>
    /// Opens a mod in the detail panel. It first removes the highlight from the previous row, found
    /// by rebuilding its key hash, and then highlights the new row by Modhash. After that it fills
    /// the title, description, tags, preview image, state and button rules, and starts a vote
    /// lookup when needed.
    /// </summary>
    public void OpenModContent(ModsMgr.ModData workShopInfo)
    {
        if (currWorkShopInfo != null)
        {
            string key = currWorkShopInfo.Name + currWorkShopInfo.ID + (currWorkShopInfo.Local ? 1 : 0);
            int hascode = key.GetHashCode();
            UI_ModListItem _item = null;
            if (m_modListItem.TryGetValue(hascode, out _item))
            {
                _item.m_n4.GetController("select").selectedIndex = 0;
            }
        }
        if (m_modListItem.ContainsKey(workShopInfo.Modhash))
        {
            m_modListItem[workShopInfo.Modhash].m_n4.GetController("select").selectedIndex = 1;
        }
        currWorkShopInfo = workShopInfo;
        modMainWindow.m_n110.visible = true;
        modMainWindow.m_frame.title = GameUlt.GetNewWord(workShopInfo.DisplayName);
        string desc = workShopInfo.Desc;
        // When the description has no marker, the whole text is shown.
        int index = desc.IndexOf(TFMgr.Get("[简介]"));
        string Context = string.Empty;
        if (index != -1)
        {
            // Skips past the marker returned by TFMgr.Get("[简介]").
            index += TFMgr.Get("[简介]").Length;
            Context = desc.Substring(index, desc.Length - index);
        }
        else
        {
            Context = desc;
        }
        // Each quoted segment found in the text is passed through GetNewWord and replaced in
        // place, so quoted terms get their display wording.
        string[] strings = DataTools_l.GetStringForSymbols(Context, new char[] { '"' });
        foreach (var item in strings)
        {
            if (!string.IsNullOrEmpty(item))
            {
                Context = Context.Replace(item, GameUlt.GetNewWord(item));
            }
        }
        modMainWindow.m_context.text = Context;
        modMainWindow.m_context.asCom.scrollPane.ScrollTop();
        modMainWindow.m_mod_tags.RemoveChildrenToPool();
        // Blank tags and the ExcludeRealmsHeaven tag are left out of the tag chips.
        var lists = currWorkShopInfo.Tags == null ? new List<string>() : new List<string>(currWorkShopInfo.Tags);
        foreach (var item in lists)
        {
            if (string.IsNullOrEmpty(item))
            {
                continue;
            }
            if (item == WorkShopTag.ExcludeRealmsHeaven.ToString())
            {
                continue;
            }
            UI_ModTag ut = modMainWindow.m_mod_tags.AddItemFromPool() as UI_ModTag;
            ut.m_c1.selectedIndex = 0;
            ut.title = GetTagStr(item);
        }
        string imgurl = string.Empty;
        if (workShopInfo.IsInstall||workShopInfo.Local)
        {
            modMainWindow.m_n113.visible = true;
            string key = workShopInfo.Name + workShopInfo.ID + (workShopInfo.Local ? 1 : 0);
            int modhash = key.GetHashCode();
            ModsMgr.ModData data = ModsMgr.Instance.GetModForID(modhash);
            if (data != null)
            {
                modMainWindow.m_mod_auther.text = data.Author;
                modMainWindow.m_mod_gameversions.text = data.GameVersion.ToString();
                modMainWindow.m_mod_versions.text = data.Version.ToString();
                modMainWindow.m_modify.text = GameUlt.GetNewWord(data.IncreasedDesc);
            }
            imgurl = File.Exists($"{workShopInfo.Path}\\Preview.png".Replace("\\", "/")) ? $"file://{workShopInfo.Path}\\Preview.png".Replace("\\", "/") : null;
            if (workShopInfo.IsValid)
            {
                modMainWindow.m_state.selectedIndex = workShopInfo.IsActive ? 2 : 0;
            }
            else
            {
                modMainWindow.m_state.selectedIndex = 3;
            }
        }
        else
        {
            
            // Mods that are neither installed nor local use the online preview URL and state 1,
            // and the author panel is hidden.
            imgurl = string.IsNullOrEmpty(workShopInfo.PreviewUrl) ? null : workShopInfo.PreviewUrl;
            modMainWindow.m_n113.visible = false;
            this.modMainWindow.GetController("state").selectedIndex = 1;
        }
        if (!string.IsNullOrEmpty(imgurl))
        {
            modMainWindow.m_mod_image.visible = true;
            modMainWindow.m_mod_image.url = imgurl;
        }
        else
        {
            modMainWindow.m_mod_image.visible = false;
        }
        // Upload works only for local mods not named "Example" while online. Opening the mod page,
        // unsubscribing and voting work only for non-local mods while online.
        modMainWindow.m_modUp.enabled = (workShopInfo.Local && workShopInfo.Name != "Example"&& GameWatch.Instance.Online);
        modMainWindow.m_openModUrl.enabled = !workShopInfo.Local && GameWatch.Instance.Online;
        modMainWindow.m_cancelsub.enabled = !workShopInfo.Local && GameWatch.Instance.Online;
        modMainWindow.m_vote.visible = !workShopInfo.Local && GameWatch.Instance.Online;
        modMainWindow.m_upmod.visible = GameWatch.Instance.gmod == GameWatch.GMode.WG;
        // The update button works when the local and online version fields differ; it is visible
        // only in WG mode.
        modMainWindow.m_upmod.enabled = workShopInfo.LocalVersion != workShopInfo.OnlineVersion;
        #region 投票
        //如果缺少URL生成URL
        if (!workShopInfo.Local && string.IsNullOrEmpty(workShopInfo.Url))
        {
            // Builds the WG page address from uID when the cache gave no URL.
            workShopInfo.Url = $"https://www.wegame.com.cn/pc_game/assistant.html#/2000722/newMod/modDetailNew/{workShopInfo.uID}?nonav=true";
        }
        //拉取投票信息
        if (!workShopInfo.Local)
        {
            // MyVote 1 means a good vote and 2 a bad one. With 0, ST asks the platform for the
            // user's vote, and uservoteinfo fills the buttons in when the reply arrives.
            if (workShopInfo.MyVote == 0)
            {
                if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
                {
                    SteamWorkShopDown.Instance.GetUserItemVote(workShopInfo.uID, uservoteinfo);
                }
                modMainWindow.m_good.selected = false;
                modMainWindow.m_bad.selected = false;
            }
            else
            {
                modMainWindow.m_good.selected = workShopInfo.MyVote ==1;
                modMainWindow.m_bad.selected = workShopInfo.MyVote == 2;
            }
        }
        // The vote handlers are added each time a mod is opened, and both act on currWorkShopInfo
        // when clicked.
        modMainWindow.m_good.onClick.Add(DoGoodVote);
        modMainWindow.m_bad.onClick.Add(DoBadVote);
        #endregion
    }
    /// <summary>
    /// 拉取用户投票信息
    /// </summary>
    private void uservoteinfo(bool suc,ulong id,int vote)
    {
        // The reply is asynchronous, so the buttons change only if the same mod is still open; the
        // cache entry is updated in either case.
        if (suc)
        {
            Wnd_OnlineContentUI.mods[id].MyVote = vote;
            if (currWorkShopInfo == null)
            {
                return;
            }
            if (currWorkShopInfo.uID == id)
            {
                currWorkShopInfo.MyVote = vote;
                modMainWindow.m_good.selected = (vote == 1);
                modMainWindow.m_bad.selected = (vote == 2);
            }
        }
        else
        {
            KLog.Dbg(TFMgr.Get("未拉取到投票信息"));
        }
    }
    /// <summary>
    /// Row click handler: the button's data holds the ModData set in ResWorkShopInfoList.
    /// </summary>
    private void ModClick(EventContext context)
    {
        UI_ModBtn item = context.sender as UI_ModBtn;
        ModsMgr.ModData data = item.data as ModsMgr.ModData;
        OpenModContent(data);
    }
    /// <summary>
    /// 设置差评
    /// </summary>
    private void DoBadVote(EventContext context)
    {
        // Shows the bad vote at once and records it in the cache before the platform answers;
        // VoteBack confirms it or resets it to 0.
        modMainWindow.m_good.selected = false;
        modMainWindow.m_bad.selected = true;
        if (Wnd_OnlineContentUI.mods.ContainsKey(currWorkShopInfo.uID))
        {
            Wnd_OnlineContentUI.mods[currWorkShopInfo.uID].MyVote = 2;
        }
        if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
        {
            WeGameUserSpeceDown.Instance.AsyncVoteSpaceWork(currWorkShopInfo.uID, false, VoteBack);
        }
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
        {
            SteamWorkShopDown.Instance.SetUserItemVote(currWorkShopInfo.uID, false, VoteBack);
        }
    }
    /// <summary>
    /// 设置好评
    /// </summary>
    private void DoGoodVote(EventContext context)
    {
        // Good-vote counterpart of DoBadVote, with MyVote 1 and true sent to whichever platform is
        // initialized.
        modMainWindow.m_good.selected = true;
        modMainWindow.m_bad.selected = false;
        if (Wnd_OnlineContentUI.mods.ContainsKey(currWorkShopInfo.uID))
        {
            Wnd_OnlineContentUI.mods[currWorkShopInfo.uID].MyVote = 1;
        }
        if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
        {
            WeGameUserSpeceDown.Instance.AsyncVoteSpaceWork(currWorkShopInfo.uID, true, VoteBack);
        }
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
        {
            SteamWorkShopDown.Instance.SetUserItemVote(currWorkShopInfo.uID, true, VoteBack);
        }
    }
    /// <summary>
    /// 投票提交回调
    /// </summary>
    private void VoteBack(bool suc,ulong id,bool good)
    {
        // On success, MyVote becomes 1 or 2 in the cache, and also on the open mod if the ids
        // match.
        if (suc)
        {
            //数据修改
            if (Wnd_OnlineContentUI.mods.ContainsKey(id))
            {
                Wnd_OnlineContentUI.mods[id].MyVote = good?1:2;
            }
            
            //UI修改
            if (currWorkShopInfo == null)
            {
                return;
            }
            if (currWorkShopInfo.uID == id)
            {
                currWorkShopInfo.MyVote = good ? 1 : 2;
                modMainWindow.m_good.selected = good;
                modMainWindow.m_bad.selected = !good;
            }
        }
        else
        {
            // On failure, WG shows a not-public message and other modes a generic failure message.
            // The cached vote goes back to 0, and both buttons are cleared when that mod is still
            // open.
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
            {
                Wnd_Message.Show("该模组并未公开，无法进行评价", 1);
            }
            else
            {
                Wnd_Message.Show(TFMgr.Get("投票失败！"), 1);
            }
            if (Wnd_OnlineContentUI.mods.ContainsKey(id))
            {
                Wnd_OnlineContentUI.mods[id].MyVote = 0;
            }
            //UI修改
            if (currWorkShopInfo != null && id == currWorkShopInfo.uID)
            {
                modMainWindow.m_good.selected = false;
                modMainWindow.m_bad.selected = false;
            }
        }
    }
    /// <summary>
    /// Hides the window, then saves and reloads. The first pass copies sort, path, local and enable
    /// for every non-OtherWorld mod into the saved store, and marks modifier when an entry is new
    /// or its enable flag changed. Saved entries whose key is not a value of pairs are then
    /// dropped. Finally, every listed mod gets its row position as Sort and is saved again through
    /// AddWorkShopInfo.
    /// </summary>
    public void CloseMod(bool re = true)
    {
        Hide();
        bool modifier = false;
        // Entries whose Tags are null are treated as untagged rather than skipped.
        foreach (var item in workShopInfos)
        {
            var pretags = item.Value.Tags == null ? new List<string>() : new List<string>(item.Value.Tags);
            if (pretags.Contains(WorkShopTag.OtherWorld.ToString()))
            {
                continue;
            }
            GlobleDataMgr.ModData mdd = null;
            if (GlobleDataMgr.Instance.WorkShopInfos.ContainsKey(item.Value.Modhash))
            {
                mdd = GlobleDataMgr.Instance.WorkShopInfos[item.Value.Modhash];
                if (GlobleDataMgr.Instance.WorkShopInfos[item.Value.Modhash].enble != item.Value.Enable)
                {
                    modifier = true;
                }
            }
            else
            {
                // New entries start with first set to false.
                mdd = new GlobleDataMgr.ModData();
                modifier = true;
                mdd.first = false;
            }
            mdd.sort = item.Value.Sort;
            mdd.path = item.Value.Path;
            mdd.local = item.Value.Local;
            mdd.enble = item.Value.Enable;
            GlobleDataMgr.Instance.WorkShopInfos[item.Value.Modhash] = mdd;
        }
        // Keys are collected first and removed afterwards, because removing from a Dictionary
        // while enumerating it throws.
        List<int> needremove = new List<int>();
        foreach (var item in GlobleDataMgr.Instance.WorkShopInfos)
        {
            // pairs holds only mods listed in the last rebuild, so OtherWorld mods, null entries
            // and cancelled mods lose their saved settings here.
            if (!pairs.ContainsValue(item.Key))
            {
                needremove.Add(item.Key);
            }
        }
        foreach (var item in needremove)
        {
            GlobleDataMgr.Instance.RemoveWorkShopInfo(item);
        }
        foreach (var item in pairs)
        {
            if (!workShopInfos.ContainsKey(item.Value))
            {
                //不在此列表的Mod不保存
                continue;
            }
            var modInfo = workShopInfos[item.Value];
            // Row position from pairs is the final order, overriding any Sort left on the data.
            modInfo.Sort = item.Key;
            GlobleDataMgr.ModData mdd = null;
            if (!GlobleDataMgr.Instance.WorkShopInfos.ContainsKey(modInfo.Modhash))
            {
                mdd = new GlobleDataMgr.ModData();
                mdd.enble = modInfo.Enable;
                mdd.sort = modInfo.Sort;
                mdd.first = false;
            }
            else
            {
                mdd = GlobleDataMgr.Instance.WorkShopInfos[modInfo.Modhash];
                mdd.sort = modInfo.Sort;
                if (mdd.enble != modInfo.Enable)
                {
                    mdd.enble = modInfo.Enable;
                    mdd.first = false;
                }
            }
            GlobleDataMgr.Instance.AddWorkShopInfo(modInfo.Modhash, mdd);
        }
        // The modifier flag is set before SaveData on every close, whether or not anything
        // changed.
        GlobleDataMgr.Instance.modifier = true;
        GlobleDataMgr.SaveData();
        currWorkShopInfo = null;
        // A full settings reset runs when enable flags changed and re is true, or when an active
        // mod was cancelled or a WG update finished (counter above 1). Cancelling only inactive
        // mods (counter 1) just re-inits ModsMgr. The counter is reset to 0 either way.
        if ((modifier && re) || havaCancelActive > 1)
        {
            ModsMgr.Instance.inited = false;
            Wnd_MainMenu.Instance.ResetSettings();
        }
        else if (havaCancelActive == 1)
        {
            ModsMgr.Instance.inited = false;
            ModsMgr.Instance.Init();
        }
        havaCancelActive = 0;
    }
    /// <summary>
    /// 发布mod/更新
    /// </summary>
    public static IEnumerator DoUpLoadMod(ModsMgr.ModData uploadmod, Action<ModsMgr.ModData,bool> action=null,bool needPreview=true,bool otherWorld = true)
    {
        
        // Replaces the folder's Preview.png only when a different, non-empty preview path was
        // chosen. The old file is deleted first because File.Copy without overwrite throws when
        // the target exists, and the half-second wait comes between the delete and the copy.
        if (uploadmod.PreviewLoacl != uploadmod.Path + "/Preview.png" && !string.IsNullOrEmpty(uploadmod.PreviewLoacl))
        {
            if (File.Exists(uploadmod.Path + "/Preview.png"))
            {
                File.Delete(uploadmod.Path + "/Preview.png");
            }
            yield return new WaitForSeconds(0.5f);
            if (File.Exists(uploadmod.PreviewLoacl))
            {
                File.Copy(uploadmod.PreviewLoacl, uploadmod.Path + "/Preview.png");
            }
        }
        // Runs the platform upload as a nested coroutine; only the branch matching the current
        // mode runs.
        if (GameWatch.Instance.gmod == GameWatch.GMode.ST)
        {
            yield return STWorkShopUpload(uploadmod,action,needPreview,otherWorld);
        }
        if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
        {
            yield return WGWorkShopUpload(uploadmod, action, otherWorld);
        }
    }
    /// <summary>
    /// ST提交Mod
    /// </summary>
    static IEnumerator STWorkShopUpload(ModsMgr.ModData uploadmod,Action<ModsMgr.ModData, bool> action,bool needPreview=true,bool otherWorld=true)
    {
        //显示信息
        var wnd = Wnd_Message.Show(TFMgr.Get("检测服务器MOD..."), 0);
        yield return new WaitForSeconds(0.5f);
        // Waits for the ST details query to finish. A non-empty m_findInfo then selects creating a
        // new item; otherwise the existing uID is edited.
        SteamWorkShopDown.Instance.CreateQueryUGCDetailsRequest(uploadmod.uID);
        while (SteamWorkShopDown.Instance.m_isQuerying)
        {
            yield return null;
        }
        var CreatItem = !string.IsNullOrEmpty(SteamWorkShopDown.Instance.m_findInfo);
        KLog.Dbg(CreatItem ? $"{SteamWorkShopDown.Instance.m_findInfo}_Now start creat new MOD" : "Update MOD");
        SteamWorkShop workShop = CreatItem ? SteamWorkShop.Creat(AppId_t.Invalid, EWorkshopFileType.k_EWorkshopFileTypeCommunity) : SteamWorkShop.Edit(AppId_t.Invalid, uploadmod.uID);
        // Each m_ flag on SteamWorkShop is polled once per frame until the matching Steamworks
        // call completes.
        while (!workShop.m_CreatItem)
        {
            yield return null;
        }

        wnd.UpdateShow(TFMgr.Get("更新MOD信息..."), 0);
        string key = uploadmod.Name + uploadmod.ID + (uploadmod.Local ? 1 : 0);
        int modhash = key.GetHashCode();
        // The mod's ID becomes the published file id before UpdateFile, so the rewritten Info.json
        // records the id that future updates will use.
        uploadmod.ID = workShop.GetPublishedFileId().ToString();
        key = uploadmod.Name + uploadmod.ID + (uploadmod.Local ? 1 : 0);
        modhash = key.GetHashCode();
        UpdateFile(uploadmod);
        yield return new WaitForSeconds(.5f);
        wnd.UpdateShow(TFMgr.Get("上传中，请耐心等待..."), 0);
        workShop.StartPushItem();
        while (!workShop.m_StartUpdateItem)
        {
            yield return null;
        }
        workShop.SetItemTitle(GameUlt.GetNewWord(uploadmod.DisplayName));
        workShop.SetItemDescription(GameUlt.GetNewWord(uploadmod.Desc));
        workShop.SetItemUpdateLanguage("chinese");//chinese
        workShop.SetItemVisibility(ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);//Public
        // Tags are copied into a new list; the preview is attached only when Preview.png exists
        // and needPreview is still true.
        workShop.SetItemTags(new List<string>(uploadmod.Tags));
        if (File.Exists($"{uploadmod.Path}\\Preview.png".Replace("\\", "/")) && needPreview)
        {
            workShop.SetItemPreview(($"{uploadmod.Path}\\Preview.png".Replace("\\", "/")));
        }
        workShop.SetItemContent(uploadmod.Path.Replace("\\", "/"));
        workShop.SubmitItemUpdate(GameUlt.GetNewWord(uploadmod.IncreasedDesc));
        while (!workShop.m_SubmitItemUpdate)
        {

            ulong punBytesProcessed; ulong punBytesTotal;
            // Progress text changes only when the query reports a status. A processed count of 0
            // shows the preparing message. The size uses KB below 1024 KB and MB above: for
            // 3,145,728 total bytes, 3072 KB becomes 3.00Mb, with percent = processed / total ×
            // 100.
            if (workShop.GetItemUpdateProgress(out punBytesProcessed, out punBytesTotal) != 0)
            {
                if (punBytesProcessed == 0)
                {
                    wnd.UpdateShow(TFMgr.Get("正在准备上传..."), 0);
                }
                else
                {
                    string size = "0B";
                    float m = punBytesTotal / 1024;
                    if (m > 1024)
                    {
                        m = m / 1024;
                        size = $"{m.ToString("f2")}Mb";
                    }
                    else
                    {
                        size = $"{m.ToString("f2")}Kb";
                    }
                    wnd.UpdateShow($"{uploadmod.DisplayName}{TFMgr.Get(" 正在上传中，请耐心等待...\n总大小:" + size + "  \n当前进度:" + ((float)punBytesProcessed / punBytesTotal * 100).ToString("f2") + "%")}", 0);
                }
            }
            yield return null;
        }

        // An empty error string means success: the new item page opens in the overlay, the success
        // message is shown, and action gets true.
        if (string.IsNullOrEmpty(workShop.m_SubmitItemUpdateError))
        {
            SteamFriends.ActivateGameOverlayToWebPage(string.Format("steam://url/CommunityFilePage/{0}", workShop.m_submitItemUpdateResult.m_nPublishedFileId.m_PublishedFileId));
        }

        if (string.IsNullOrEmpty(workShop.m_SubmitItemUpdateError))
        {
            string say = otherWorld?TFMgr.Get("上传成功！大约需要10分钟的时间才会在模组订阅面板中出现"): TFMgr.Get("上传成功！大约需要10分钟的时间才会在模组订阅面板中出现\n请勿修改并妥善保管当前上传模组文件下的Info文件，用于更新该模组");
            wnd.UpdateShow(say, 1);
            if (action != null)
            {
                action(uploadmod, true);
            }
        }
        else
        {
            // When the limit is exceeded, the user is asked to retry. Answer "1" restarts the
            // whole DoUpLoadMod with needPreview false; any other answer reports failure to
            // action.
            if (workShop.m_submitItemUpdateResult.m_eResult == EResult.k_EResultLimitExceeded)
            {
                wnd.UpdateShow(string.Format(TFMgr.Get("上传失败！{0}\n是否选择无预览图上传"), workShop.m_SubmitItemUpdateError),2,rs => {
                    if (rs == "1")
                    {
                        GameWatch.Instance.StartCoroutine(DoUpLoadMod(uploadmod,action,false, otherWorld));
                    }
                    else
                    {
                        if (action != null)
                        {
                            action(uploadmod, false);
                        }
                    }
                });
            }
            else
            {
                wnd.UpdateShow(string.Format(TFMgr.Get("上传失败！{0}"), workShop.m_SubmitItemUpdateError), 1);
                if (action != null)
                {
                    action(uploadmod, false);
                }
            }
        }
        yield break;
    }
    /// <summary>
    /// WG提交Mod
    /// </summary>
    static IEnumerator WGWorkShopUpload(ModsMgr.ModData uploadmod, Action<ModsMgr.ModData, bool> action, bool otherWorld = true)
    {
        Wnd_Message wnd = Wnd_Message.Show(TFMgr.Get("检测服务器MOD..."), 0);
        yield return new WaitForSeconds(0.2f);
        // CheckItemSever returning false means a new item. Otherwise the coroutine waits for the
        // check, and creates a new item anyway when the server item does not belong to the user.
        var CreatItem = !WeGameUserSpeceDown.Instance.CheckItemSever(uploadmod.uID);
        float version = 0;
        if (!CreatItem)
        {
            while (WeGameUserSpeceDown.Instance.isCheaking)
            {
                yield return new WaitForFixedUpdate();
            }
            CreatItem = !WeGameUserSpeceDown.Instance.isBelong;
            if (!CreatItem)
            {
                // Version sent to WG: the mod's own Version when it is higher than the server's,
                // otherwise the server's value plus 0.1. For example, server "1.2" with mod 1.0
                // gives about 1.3. If parsing fails the server value counts as 0. A new item
                // starts at 1.
                float.TryParse(WeGameUserSpeceDown.Instance.checkVersion, out version);
                if (uploadmod.Version > version)
                {
                    version = uploadmod.Version;
                }
                else
                {
                    version += 0.1f;
                }
            }
        }
        else
        {
            version = 1;
        }
        KLog.Dbg(CreatItem ? "Now start creat new MOD" : "Update MOD");
        wnd.UpdateShow(TFMgr.Get("更新MOD信息..."), 0);
        string key = uploadmod.Name + uploadmod.ID + (uploadmod.Local ? 1 : 0);
        int modhash = key.GetHashCode();
        WeGameUserSpece workShopE;
        if (CreatItem)
        {
            // A new item is created first and the coroutine waits for it to finish, because the
            // Edit below needs its space work id, which is stored as the mod's ID.
            workShopE = WeGameUserSpece.Creat(uploadmod.DisplayName, uploadmod.Desc, "0", string.Empty, string.Empty, EnumRailSpaceWorkShareLevel.kPublic, uploadmod.Tags);
            while (workShopE.m_IsUploading)
            {
                yield return null;
            }
            uploadmod.ID = workShopE.GetSpaceWorkID().ToString();
        }
        key = uploadmod.Name + uploadmod.ID + (uploadmod.Local ? 1 : 0);
        modhash = key.GetHashCode();
        // Info.json is rewritten with the final ID before the content upload, so the uploaded
        // folder includes it.
        UpdateFile(uploadmod);
        yield return new WaitForSeconds(.2f);
        workShopE = WeGameUserSpece.Edit(GameUlt.GetNewWord(uploadmod.DisplayName), GameUlt.GetNewWord(uploadmod.Desc), version.ToString(), $"{uploadmod.Path}\\Preview.png".Replace("\\", "/"), uploadmod.Path, uploadmod.uID, uploadmod.Tags);
        wnd.UpdateShow(TFMgr.Get("正在准备上传..."), 0);
        while (workShopE.m_IsUploading)
        {
            ulong Progress;
            ulong TotalBytes;
            // Progress is shown only when the SDK reports it and the byte count is non-zero, using
            // the same KB/MB rule as the ST upload; polling waits on fixed updates.
            if (workShopE.GetSyncProgress(out Progress, out TotalBytes) && Progress != 0)
            {
                string size = "0B";
                float m = TotalBytes / 1024;
                if (m > 1024)
                {
                    m = m / 1024;
                    size = $"{m.ToString("f2")}Mb";
                }
                else
                {
                    size = $"{m.ToString("f2")}Kb";
                }
                wnd.UpdateShow($"{uploadmod.DisplayName}{TFMgr.Get(" 正在上传中，请耐心等待...\n总大小:" + size + "  \n当前进度:" + ((float)Progress / TotalBytes * 100).ToString("f2") + "%")}", 0);
            }
            yield return new WaitForFixedUpdate();
        }
        // The item page opens only on success. The message and action both report success by
        // whether m_UploadErrorStr is empty.
        if (string.IsNullOrEmpty(workShopE.m_UploadErrorStr))
        {
            string url = String.Empty;
            workShopE.railSpaceWork.GetUrl(ref url);
            WeGameUserSpeceDown.Instance.OpenBrowser(url);
        }
        string say = otherWorld ? TFMgr.Get("上传成功！已提交审核请等待！") : TFMgr.Get("上传成功！已提交审核请等待！\n请勿修改并妥善保管当前上传模组文件下的Info文件，用于更新该模组");
        wnd.UpdateShow(string.IsNullOrEmpty(workShopE.m_UploadErrorStr) ? say : string.Format(TFMgr.Get("上传失败！{0}"), workShopE.m_UploadErrorStr), 1);
        if (action != null)
        {
            action(uploadmod, string.IsNullOrEmpty(workShopE.m_UploadErrorStr));
        }
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Download polling runs only while a WG update is in progress.
        if (!downing)
        {
            return;
        }
        // After 20 seconds without progress the timer is reset once, and fristerr records that
        // this has happened.
        if (downtimer >= 20 && !fristerr)
        {
            downtimer = 0;
            fristerr = true;
        }
        // currWorkShopInfo identifies the downloading mod, so it is read on every frame while
        // downing is true.
        if (GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
        {
            //wegame 下载MOD 循环
            if (WeGameUserSpeceDown.Instance.GetSyncProgress(currWorkShopInfo.uID, out punBytesDownloaded, out punBytesTotal))
            {
                // The SDK is asked for progress every frame; the progress text is only refreshed
                // after the downloaded byte count changes.
                if (oldBytesDownloaded == punBytesDownloaded)
                {
                    downtimer += Time.deltaTime;
                    return;
                }
                else
                {
                    oldBytesDownloaded = punBytesDownloaded;
                }
                // A zero byte count from the SDK shows no progress; the next frame asks again.
                if (punBytesDownloaded != 0)
                {
                    string size = "0B";
                    float m = punBytesTotal / 1024;
                    if (m > 1024)
                    {
                        m = m / 1024;
                        size = $"{m.ToString("f2")}Mb";
                    }
                    else
                    {
                        size = $"{m.ToString("f2")}Kb";
                    }
                    // Percent is downloaded / total × 100 in float. For example, 1,048,576 of
                    // 4,194,304 bytes shows 4.00Mb and 25.00 %.
                    wnd.UpdateShow($"更新 {currWorkShopInfo.DisplayName}\n总大小: {size}  \n当前进度: {((float)punBytesDownloaded / (float)punBytesTotal * 100).ToString("f2")} % ", 0);
                }
            }
        }
    }
    /// <summary>
    /// 更新info文件
    /// </summary>
    public static void UpdateFile(ModsMgr.ModData uploadmod)
    {
        // Serializes the whole ModData with Json.NET and puts a newline after each comma to spread
        // the output over several lines.
        string backData = JsonConvert.SerializeObject(uploadmod);
        backData = backData.Replace(",", ",\n");
        // The StreamWriter overwrites any existing Info.json in the mod folder.
        StreamWriter sw = new StreamWriter(uploadmod.Path + "/Info.json");
        sw.Write(backData);
        sw.Close();
    }
    /// <summary>
    /// Cuts the text to descMax characters and appends "..." when it is longer. For example, a
    /// 12-character name with descMax 9 keeps the first 9 characters plus "...", while text of 9
    /// characters or fewer is returned unchanged.
    /// </summary>
    private string GetShearText(int descMax, string descContext)
    {
        string tetsText = descContext;
        int strLength = descContext.Length;
        if (strLength > descMax)
        {
            int excessNum = strLength - descMax;
            tetsText = string.Format("{0}...", descContext.Substring(0, strLength - excessNum));
        }
        return tetsText;
    }
}
