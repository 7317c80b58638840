/*
 * Singleton that wraps the rail user-space helper for reading mod metadata, subscribing,
 * downloading, voting, querying and searching. It also opens a platform browser window, looks up
 * user names and filters dirty words. Init registers the platform event handlers once, when
 * Instance is first read. Most public methods store a caller's Action in a field and start an
 * asynchronous platform request. The matching handler later reads the event data and invokes that
 * field, often clearing it afterwards. Metadata results are written into Wnd_OnlineContentUI.mods,
 * keyed by space work id, and the batch callback gets an empty dictionary only to signal
 * completion.
 */
using rail;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class WeGameUserSpeceDown
{
    private static WeGameUserSpeceDown instance;

    /// <summary>
    /// Created lazily on first access, with Init run straight after construction, so handlers are
    /// registered before any request method can be reached through Instance.
    /// </summary>
    public static WeGameUserSpeceDown Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WeGameUserSpeceDown();
                instance.Init();
            }
            return instance;
        }
    }
    private IRailUserSpaceHelper usersHelper;

    /// <summary>
    /// Works whose metadata update is pending, keyed by id. UpdateMetadataResult releases and
    /// removes each one as its event arrives, and an empty map means the batch is done.
    /// </summary>
    private Dictionary<ulong, IRailSpaceWork> m_railSpaceWorks = new Dictionary<ulong, IRailSpaceWork>();

    /// <summary>
    /// Works being downloaded, keyed by id. Each entry is released and removed when its sync event
    /// arrives.
    /// </summary>
    private Dictionary<ulong, IRailSpaceWork> m_downSpaceWorks = new Dictionary<ulong, IRailSpaceWork>();

    /// <summary>
    /// Only ids present here get a success notification from CallBackDownSuccess.
    /// </summary>
    private Dictionary<ulong, ModsMgr.ModData> m_WeGameSpeceWorkInfoDic = new Dictionary<ulong, ModsMgr.ModData>();

    private Action<ModsMgr.ModData> callBackAction;
    private void Init()
    {
        usersHelper = rail_api.RailFactory().RailUserSpaceHelper();
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkSyncCallBackEvent,
                                                CallBackDownSuccess);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkUpdateMetadataEvent,
                                                UpdateMetadataResult);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkSearchSpaceWorksEvent,
                                                SearchSpaceWorksResult);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kRailClientSendUsersPersonalInfoResponse,
                                                GetPersonalInfoResult);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kRailCreateBrowserResult,
                                                BrowserCreateResult);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kRailCloseBrowserResult,
                                                BrowserCloseResult);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkVoteSpaceWorkEvent,
                                                GetVoteBack);
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkQuerySpaceWorksResult,
                                                QuerySpaceWorksResult);
    }

    /// <summary>
    /// Paging state shared by AsyncGetMySubscribedWorks and AsyncQuerySpaceWorks: queryNum is the
    /// page index and getall is true when page 0 was asked for. m_callBackAction also receives the
    /// metadata-batch completion from UpdateMetadataResult, so a later request replaces an earlier
    /// caller's callback.
    /// </summary>
    private uint queryNum;
    private string quuid;
    private Action<Dictionary<ulong, ModsMgr.ModData>> m_callBackAction;
    private bool getall;

    public void AsyncGetMySubscribedWorks(Action<Dictionary<ulong, ModsMgr.ModData>> callBackAction,string uuid, uint page = 0)
    {
        // Page 0 sets getall and starts at offset 0. Page 3 requests 50 items starting at offset
        // 150.
        getall = page == 0;
        queryNum = getall ? 0 : page;
        quuid = uuid;
        this.m_callBackAction = callBackAction;
        RailQueryWorkFileOptions filter = new RailQueryWorkFileOptions();
        filter.with_uploader_ids = true;
        filter.with_vote_detail = true;
        RailResult result= usersHelper.AsyncGetMySubscribedWorks(queryNum*50, 50, EnumRailSpaceWorkType.kItem, filter, uuid);

    }

    /// <summary>
    /// Counts processed metadata results so that a debug line with the remaining count is logged
    /// once every 100.
    /// </summary>
    private int allnum = 0;
    private void UpdateMetadataResult(RAILEventID event_id, EventBase data)
    {
        AsyncUpdateMetadataResult update_metadata_result = data as AsyncUpdateMetadataResult;
        ulong spaceworkid = update_metadata_result.id.id_;
        // Events for ids not in the pending map are skipped, but the completion check below still
        // runs.
        if (m_railSpaceWorks.ContainsKey(spaceworkid))
        {
            EnumRailSpaceWorkShareLevel shareLevel = m_railSpaceWorks[spaceworkid].GetShareLevel();
            // Only public works are recorded. Any other share level removes the id from the UI
            // map.
            if (shareLevel == EnumRailSpaceWorkShareLevel.kPublic )
            {
                List<String> tags = new List<string>();
                m_railSpaceWorks[spaceworkid].GetTags(tags);

                ModsMgr.ModData modData = new ModsMgr.ModData();

                // Reuses the existing UI entry when there is one, so fields this handler does not
                // always overwrite, such as MyVote and SubNum, keep their values.
                if (Wnd_OnlineContentUI.mods.ContainsKey(spaceworkid))
                {
                    modData = Wnd_OnlineContentUI.mods[spaceworkid];
                }
                else
                {
                    Wnd_OnlineContentUI.mods[spaceworkid] = modData;
                }

                modData.ID = spaceworkid.ToString();
                m_railSpaceWorks[spaceworkid].GetName(ref modData.DisplayName);
                modData.Tags = new List<string>(tags);
                string desc = string.Empty;
                m_railSpaceWorks[spaceworkid].GetDescription(out desc);
                modData.Desc = desc;

                string url=string.Empty;
                m_railSpaceWorks[spaceworkid].GetUrl(ref url);
                modData.Url=url;

                string localFolder= null;
                m_railSpaceWorks[spaceworkid].GetWorkLocalFolder(out localFolder);
                modData.Path = localFolder;
                // IsInstall is only ever set to true here and never cleared, so a reused entry
                // keeps an earlier true.
                if (Directory.Exists(localFolder))
                {
                    modData.IsInstall = true;
                }

                int vote= (int)m_railSpaceWorks[spaceworkid].GetMyVote();
                // A vote already stored in MyVote is kept. Otherwise a raw value of 3 or more
                // becomes 1 and any smaller nonzero value becomes 2, so raw 4 gives 1 and raw 1
                // gives 2.
                if (vote != 0&& modData.MyVote==0)
                {
                    modData.MyVote=vote >=3 ? 1:2;
                }

                string version;
                m_railSpaceWorks[spaceworkid].GetVersion(out version);
                modData.OnlineVersion = version;

                string desc2;
                m_railSpaceWorks[spaceworkid].GetDescription(out desc2);
                modData.Desc = desc2;

                string previewUrl;
                m_railSpaceWorks[spaceworkid].GetPreviewUrl(out previewUrl);
                modData.PreviewUrl = previewUrl;

                List<RailID> railIDs = new List<RailID>();
                m_railSpaceWorks[spaceworkid].GetUploaderIDs(railIDs);
                // Only the first uploader is kept as the author.
                if (railIDs.Count > 0)
                {
                    modData.uAuthor = railIDs[0].id_;
                }
          
                modData.ShareLevel = (int)shareLevel;

                EnumRailSpaceWorkState state = (EnumRailSpaceWorkState)(int)m_railSpaceWorks[spaceworkid].GetState();
                // A zero count from the platform leaves the previous SubNum in place.
                modData.SubNum = m_railSpaceWorks[spaceworkid].GetSubscribedCount()==0? modData.SubNum : m_railSpaceWorks[spaceworkid].GetSubscribedCount();

                // Counts as subscribed only when the platform reports it and the local folder
                // exists, stored as 1 or 0.
                modData.IsSub = (m_railSpaceWorks[spaceworkid].IsSubscribed()&&modData.IsInstall) ? (uint)1 : (uint)0;

                // Finds the matching local mod by the string hash of Name, ID and 1 or 0 for
                // Local. When found, its Tags replace the platform tags.
                Dictionary<int, ModsMgr.ModData> mods = ModsMgr.Instance.GetModsForIDClone();
                string s1 = modData.Name + modData.ID + (modData.Local ? 1 : 0);
                int key1 = s1.GetHashCode();
                if (mods.ContainsKey(key1))
                {
                    modData.Tags = mods[key1].Tags;
                }

                modData.UpdateTime= m_railSpaceWorks[spaceworkid].GetLastUpdateTime();
            }
            else
            {
                Wnd_OnlineContentUI.mods.Remove(spaceworkid);
            }

            // Each tracked handle is released once, after its data is read, whatever its share
            // level.
            m_railSpaceWorks[spaceworkid].Release();
            m_railSpaceWorks.Remove(spaceworkid);
            allnum++;
            if (allnum == 100)
            {
                KLog.Dbg("还有 {0} 条Mod信息在等待过滤", m_railSpaceWorks.Count);
                allnum = 0;
            }
        }

        // Fires whenever the pending map is empty, including on events for untracked ids. Callers
        // read the results from Wnd_OnlineContentUI.mods.
        if(m_railSpaceWorks.Count==0&&m_callBackAction!=null)
        {
            m_callBackAction(new Dictionary<ulong, ModsMgr.ModData>());
        }
    }

    public List<string> GetItemInstallFolderList()
    {
        List<string> modlist = new List<string>();
        RailResult railResult=new RailResult();
        // Asks for the count first, so the descriptor request can cover every subscribed item in
        // one call starting at offset 0.
        uint num = usersHelper.GetMySubscribedWorksCount(EnumRailSpaceWorkType.kItem, ref railResult);
        if (railResult != RailResult.kSuccess || num == 0)
            return modlist;

        QueryMySubscribedSpaceWorksResult result = new QueryMySubscribedSpaceWorksResult();
        usersHelper.GetMySubscribedWorks(0, num, EnumRailSpaceWorkType.kItem, result);

        if (railResult != RailResult.kSuccess)
            return modlist;

        List<ulong> item_subscribed_ids = new List<ulong>();
        foreach (RailSpaceWorkDescriptor item in result.spacework_descriptors)
        {
            // Only items with a readable local version add a folder. CheckItemDowned also records
            // LocalVersion in the UI map as a side effect.
            if (CheckItemDowned(item.id.id_))
            {
                IRailSpaceWork irailSpaceWork = usersHelper.OpenSpaceWork(item.id);
                string LocalFolder;
                irailSpaceWork.GetWorkLocalFolder(out LocalFolder);
                modlist.Add(LocalFolder);
                item_subscribed_ids.Add(item.id.id_);
            }
        }

        // Starts a metadata refresh for the downloaded items with no callback, so the results only
        // land in Wnd_OnlineContentUI.mods.
        GetModsInfos(item_subscribed_ids, null);

        return modlist;
    }

    public bool isCheaking { get; private set; }
    public bool isBelong { get; private set; }

    public string checkVersion { get; private set; }

    /// <summary>
    /// Starts an ownership and version check for one id. isCheaking stays true until
    /// CheckMetadataResult runs, and callers then read isBelong and checkVersion. Returns false
    /// when the work cannot be opened.
    /// </summary>
    public bool CheckItemSever(ulong id)
    {
        isCheaking = true;
        // Registered alongside UpdateMetadataResult for the same event, so both handlers receive
        // metadata results while a check is pending.
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkUpdateMetadataEvent, CheckMetadataResult);

        SpaceWorkID spaceworkid = new SpaceWorkID(id);

        checkRailSpace = usersHelper.OpenSpaceWork(spaceworkid);

        if(checkRailSpace==null)
        {
            return false;
        }

        RailSpaceWorkUpdateOptions update_options = new RailSpaceWorkUpdateOptions();
        update_options.with_detail = true;
        update_options.with_vote_detail = true;
        update_options.check_has_subscribed = true;
        checkRailSpace.SetUpdateOptions(update_options);

        checkRailSpace.AsyncUpdateMetadata();
        return true;
    }

    private IRailSpaceWork checkRailSpace;

    private void CheckMetadataResult(RAILEventID event_id, EventBase data)
    {
        // Unregisters on the first metadata event for any id, so the check completes on whichever
        // result arrives first.
        RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kSpaceWorkUpdateMetadataEvent, CheckMetadataResult);
        isCheaking = false;
        // isBelong takes the work's Editable flag, or false when no work was opened.
        isBelong = checkRailSpace == null ? false : checkRailSpace.Editable();

        if(checkRailSpace!= null)
        {
            string version;
            checkRailSpace.GetVersion(out version);
            checkVersion = version;
        }
    }

    private Action<bool, List<SpaceWorkID>> subback;

    /// <summary>
    /// Replaces any pending subback. The handler is registered on each call and removes itself
    /// after one result. The return value only says whether the request was accepted, not whether
    /// subscribing succeeded.
    /// </summary>
    public bool SubscribeMod(List<SpaceWorkID> ids,bool sub,Action<bool, List<SpaceWorkID>> action = null)
    {
        subback = action;
        RailCallBackHelper.Instance.RegisterCallback(RAILEventID.kSpaceWorkSetSpaceWorkSubscribedEvent,
                                                WGSubBack);
        RailResult result= usersHelper.AsyncSubscribeSpaceWorks(ids,sub);
        return result == RailResult.kSuccess;
    }

    private void WGSubBack(RAILEventID event_id, EventBase data)
    {
        AsyncSubscribeSpaceWorksResult subscribe_result = data as AsyncSubscribeSpaceWorksResult;
        if(subback!=null)
        {
            // Passes on the subscribe flag from the result and only the ids that succeeded.
            subback(subscribe_result.subscribe, subscribe_result.success_ids);
        }
        subback = null;
        RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kSpaceWorkSetSpaceWorkSubscribedEvent,
                                                WGSubBack);
    }

    /// <summary>
    /// Opens the work and reads its local version, and any result other than kFailure counts as
    /// downloaded. Creates an entry in Wnd_OnlineContentUI.mods if none exists and stores the
    /// version there.
    /// </summary>
    public bool CheckItemDowned(ulong id)
    {
        SpaceWorkID spaceworkid = new SpaceWorkID(id);

        IRailSpaceWork railSpaceWork = usersHelper.OpenSpaceWork(spaceworkid);

        string version = null;
        RailResult railResult = railSpaceWork.GetLocalVersion(ref version);
        ModsMgr.ModData modData = new ModsMgr.ModData();
        if (Wnd_OnlineContentUI.mods.ContainsKey(id))
        {
            modData = Wnd_OnlineContentUI.mods[id];
        }
        else
        {
            Wnd_OnlineContentUI.mods[id] = modData;
        }

        modData.LocalVersion = version;

        return railResult != RailResult.kFailure;
    }

    private Action<ulong, bool> _downback;
    public void SetDonwBack(Action<ulong, bool> downback)
    {
        _downback = downback;
    }

    private void CallBackDownSuccess(RAILEventID event_id, EventBase data)
    {
        // On failure the tracked handle is released and the callback is told false, whether or not
        // the id is in m_WeGameSpeceWorkInfoDic.
        SyncSpaceWorkResult sync_result= data as SyncSpaceWorkResult;
        if (sync_result.result!=RailResult.kSuccess)
        {
            KLog.Dbg("Down fail");

            if (m_downSpaceWorks.ContainsKey(sync_result.id.id_))
            {
                m_downSpaceWorks[sync_result.id.id_].Release();
                m_downSpaceWorks.Remove(sync_result.id.id_);
            }

            if (_downback != null)
            {
                _downback(sync_result.id.id_,false);
            }

            return;
        }
        // Releases the handle and stops tracking it once its sync succeeds.
        if (m_downSpaceWorks.ContainsKey(sync_result.id.id_))
        {
            string PreviewUrl;
            m_downSpaceWorks[sync_result.id.id_].GetPreviewUrl(out PreviewUrl);
            string url = "";
            m_downSpaceWorks[sync_result.id.id_].GetUrl(ref url);
            string LocalFolder;
            m_downSpaceWorks[sync_result.id.id_].GetWorkLocalFolder(out LocalFolder);
            m_downSpaceWorks[sync_result.id.id_].Release();
            m_downSpaceWorks.Remove(sync_result.id.id_);
        }


        if(_downback!=null && m_WeGameSpeceWorkInfoDic.ContainsKey(sync_result.id.id_))
        {
            _downback(sync_result.id.id_, true);
        }

    }
    /// <summary>
    /// Returns silently for ids that are not being downloaded. The callback gets whether the
    /// platform accepted the cancel, and the id is removed either way.
    /// </summary>
    public void CancelDown(ulong id, Action<ulong, bool> callBackAction = null)
    {
        if (!m_downSpaceWorks.ContainsKey(id))
        {
            return;
        }

        RailResult result = m_downSpaceWorks[id].CancelSync();
        if (callBackAction != null)
        {
            callBackAction(id, result == RailResult.kSuccess);
        }
        m_downSpaceWorks.Remove(id);
    }

    /// <summary>
    /// Per-id download progress read from m_downSpaceWorks. Returns false with zero outputs for
    /// unknown ids or a failed query.
    /// </summary>
    public bool GetSyncProgress(ulong id, out ulong finished_bytes, out ulong total_bytes)
    {
        finished_bytes = 0;
        total_bytes = 0;
        if (!m_downSpaceWorks.ContainsKey(id))
        {
            return false;
        }
        RailSpaceWorkSyncProgress railSpaceWorkSyncProgress = new RailSpaceWorkSyncProgress();
        RailResult result = m_downSpaceWorks[id].GetSyncProgress(railSpaceWorkSyncProgress);
        if (result != RailResult.kSuccess)
        {
            return false;
        }
        finished_bytes = railSpaceWorkSyncProgress.finished_bytes;
        total_bytes = railSpaceWorkSyncProgress.total_bytes;
        return true;
    }

    IRailBrowser railBrowser;
    Action rowserClose;

    /// <summary>
    /// Opens a 960 by 480 platform browser at the given URL, with a border, maximize and minimize
    /// buttons, and movable. The action is kept and run once when a close result arrives.
    /// </summary>
    public void OpenBrowser(string url,Action action=null)
    {
        IRailBrowserHelper browserHelper = rail_api.RailFactory().RailBrowserHelper();

        CreateBrowserOptions options = new CreateBrowserOptions();
        options.has_maximum_button = true;
        options.has_minimum_button = true;
        options.has_border = true;
        options.is_movable = true;
        options.margin_left = 0;
        options.margin_top = 0;

        railBrowser = browserHelper.AsyncCreateBrowser(url, 960, 480,"rail_home_page", options); 
        if (railBrowser == null)
        {
            Debug.Log(" create browser error!");
        }
        else
        {
            Debug.Log("Open Browser");
        }
        // Stored even when browser creation returned null.
        rowserClose = action;
    }

    private void BrowserCreateResult(RAILEventID event_id, EventBase data)
    {
        CreateBrowserResult result= data as CreateBrowserResult;

        // Unregisters itself on the first create result it receives.
        RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kRailCreateBrowserResult, BrowserCreateResult);
    }

    private void BrowserCloseResult(RAILEventID event_id, EventBase data)
    {
        CloseBrowserResult result = data as CloseBrowserResult;

        // Unregisters itself on the first close result. rowserClose is run once and then cleared.
        RailCallBackHelper.Instance.UnregisterCallback(RAILEventID.kRailCloseBrowserResult, BrowserCloseResult);

        if(rowserClose!=null)
        {
            rowserClose();
            rowserClose = null;
        }
    }

    /// <summary>
    /// A QueryKind of 1 limits the query to works created by the current player. Other values leave
    /// the creator list empty.
    /// </summary>
    private int QueryKind;
    private EnumRailSpaceWorkOrderBy workOrderBy;

    public void AsyncQuerySpaceWorks(Action<Dictionary<ulong, ModsMgr.ModData>> callBackAction, string uuid, uint page = 0, int kind = 0, EnumRailSpaceWorkOrderBy orderBy = EnumRailSpaceWorkOrderBy.kOrderByLastUpdated)
    {
        quuid = uuid;
        getall = page == 0;
        queryNum = getall ? 0 : page;
        QueryKind = kind;
        workOrderBy = orderBy;
        m_callBackAction = callBackAction;

        // Also requests the subscribed list with the same page index at 50 per page, before the
        // general query.
        RailResult result=  usersHelper.AsyncGetMySubscribedWorks(queryNum*50,50, EnumRailSpaceWorkType.kItem);

        RailSpaceWorkFilter filter = new RailSpaceWorkFilter();
        filter.type = new List<EnumRailSpaceWorkType>() { EnumRailSpaceWorkType.kItem };
        filter.creator_list = new List<RailID>();
        if (QueryKind ==1)
        {
            filter.creator_list.Add(rail_api.RailFactory().RailPlayer().GetRailID());
        }
        filter.collector_list = new List<RailID>();
        filter.subscriber_list= new List<RailID>();

        RailQueryWorkFileOptions options = new RailQueryWorkFileOptions();
        options.with_uploader_ids = true;
        // The general query pages at 100 per page, so page 2 starts at offset 200.
        usersHelper.AsyncQuerySpaceWorks(filter, queryNum*100, 100, workOrderBy,options, uuid);
    }

    /// <summary>
    /// Searches the first 50 item-type works that match the text, with descriptions included, and
    /// stores the callback in the shared m_callBackAction.
    /// </summary>
    public void AsyncSearchSpaceWork(Action<Dictionary<ulong, ModsMgr.ModData>> callBackAction, string uuid, string search)
    {
        m_callBackAction = callBackAction;

        RailSpaceWorkSearchFilter filter = new RailSpaceWorkSearchFilter();
        filter.search_text = search;

        RailQueryWorkFileOptions options = new RailQueryWorkFileOptions();
        options.with_description = true;
        List<EnumRailSpaceWorkType> filterType = new List<EnumRailSpaceWorkType>();
        filterType.Add(EnumRailSpaceWorkType.kItem);
        RailResult result= usersHelper.AsyncSearchSpaceWork(filter, options, filterType, 0, 50, string.Empty);
    }

    public bool GetPersonalInfo(List<ulong> ids,Action<List<UsersInfoData>> personinfo, string udata)
    {
        IRailUsersHelper helper= rail_api.RailFactory().RailUsersHelper();
        List<RailID> railIDs = new List<RailID>();
        foreach(ulong id in ids)
        {
            railIDs.Add(new RailID(id));
        }
        RailResult result= helper.AsyncGetUsersInfo(railIDs, udata);
        // Stored after the request is made, replacing any earlier callback. GetPersonalInfoResult
        // invokes it once and clears it.
        _personInfoAction = personinfo;
        return result == RailResult.kSuccess;
    }

    private Action<List<UsersInfoData>> _personInfoAction;

    private void GetPersonalInfoResult(RAILEventID event_id, EventBase data)
    {
        RailUsersInfoData railUsersInfoData= data as RailUsersInfoData;

        List<UsersInfoData> infos = new List<UsersInfoData>();
        // Keeps only the id and display name from each entry.
        foreach(PlayerPersonalInfo p in railUsersInfoData.user_info_list)
        {
            UsersInfoData u = new UsersInfoData();
            u.id = p.rail_id.id_;
            u.name = p.rail_name;
            infos.Add(u);
        }

        if (_personInfoAction != null)
        {
            _personInfoAction(infos);
            _personInfoAction = null;
        }
    }

    public bool AsyncVoteSpaceWork(ulong id, bool good,Action<bool,ulong,bool> voteback)
    {
        Voteback = voteback;
        EnumRailSpaceWorkVoteValue enum_vote_value = good ? EnumRailSpaceWorkVoteValue.kVotedUp : EnumRailSpaceWorkVoteValue.kVotedDown;
        // The user data string carries the vote direction back to GetVoteBack: 5 for up, 3 for
        // down.
        RailResult result= usersHelper.AsyncVoteSpaceWork(new SpaceWorkID(id), enum_vote_value, good?"5":"3");
        return result == RailResult.kSuccess;
    }
    private Action<bool, ulong,bool> Voteback;

    private void GetVoteBack(RAILEventID event_id, EventBase data)
    {
        AsyncVoteSpaceWorkResult vote_result = data as AsyncVoteSpaceWorkResult;
        if(Voteback != null)
        {
            // Reports whether the vote succeeded, the work id, and whether it was an up vote,
            // found by matching the user data against 5.
            Voteback(data.result == RailResult.kSuccess, vote_result.id.id_,data.user_data == "5");
            Voteback = null;
        }
    }

    public string FilterDirtyWords(string words)
    {
        RailDirtyWordsCheckResult result = new RailDirtyWordsCheckResult();
        // Returns the replacement text only when the filter call succeeds and finds a dirty-word
        // type other than kNone. Otherwise the input is returned unchanged.
        if (rail_api.RailFactory().RailUtils().DirtyWordsFilter(words, true, result
) == RailResult.kSuccess && result.dirty_type != EnumRailDirtyWordsType.kNone)
        {
            return result.replace_string;
        }
        return words;
    }

    /// <summary>
    /// Starts a fresh metadata batch by clearing the pending map and counter, so results from a
    /// batch still in flight are no longer tracked. Ids already queued in this call are skipped.
    /// Works that cannot be opened, or whose update request fails, are not tracked. If nothing ends
    /// up tracked, the callback gets an empty dictionary at once, since no result event is
    /// expected.
    /// </summary>
    public void GetModsInfos(List<ulong> ids,Action<Dictionary<ulong, ModsMgr.ModData>> callBackAction)
    {

        KLog.Dbg("Get Wegame Mods");
        allnum = 0;
        m_railSpaceWorks.Clear();

        this.m_callBackAction = callBackAction;
        foreach (ulong id in ids)
        {
            if (!m_railSpaceWorks.ContainsKey(id))
            {
                SpaceWorkID spaceworkid = new SpaceWorkID(id);
                IRailSpaceWork railSpaceWork = usersHelper.OpenSpaceWork(spaceworkid);
                if (railSpaceWork == null)
                {
                    continue;
                }
                RailSpaceWorkUpdateOptions update_options = new RailSpaceWorkUpdateOptions();
                update_options.with_detail = true;
                update_options.check_has_subscribed = true;
                update_options.with_my_vote = true;
                railSpaceWork.SetUpdateOptions(update_options);
                if (railSpaceWork.AsyncUpdateMetadata() == RailResult.kSuccess)
                {
                    m_railSpaceWorks[id] = railSpaceWork;
                }
            }
        }

        if (m_railSpaceWorks.Count == 0 && callBackAction!=null)
        {
            callBackAction(new Dictionary<ulong, ModsMgr.ModData>());
        }
    }
}

/// <summary>
/// Plain holder for a rail user id and display name, filled in by GetPersonalInfoResult.
/// </summary>
public class UsersInfoData
{
    public ulong id;
    public string name;
}
