/*
 * Wraps the Steamworks UGC API for workshop mods. A lazily created singleton binds the Steam
 * callbacks once, and public methods start asynchronous Steam calls whose results come back
 * through those callbacks. List queries, for all items or for one user's list, keep their filters,
 * page and caller callback in shared fields. They fetch pages of up to 50 results, collect
 * ModsMgr.ModData entries into one dictionary and hand it to the caller, with m_QueryingID tying
 * each completion to the latest query. Downloads report through the callback set with SetDownBack
 * and votes through per-call actions, while the single-item details check reports through the
 * polled properties m_isQuerying and m_findInfo.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class SteamWorkShopDown
{
    /// <summary>
    /// Created only by the Instance getter, which is also where every Steam callback used by this
    /// class is bound.
    /// </summary>
    private static SteamWorkShopDown instance;

    /// <summary>
    /// Current 1-based result page; in fetch-all mode it starts at 1 and advances after each full
    /// page.
    /// </summary>
    private uint m_unpage;
    /// <summary>
    /// Registered as a global Callback, so it fires for every finished download, including
    /// downloads not started through DownItem.
    /// </summary>
    protected Callback<DownloadItemResult_t> m_DownloadItemResult;
    /// <summary>
    /// Results of the current list query, keyed by each entry's uID; cleared at the start of each
    /// list query and handed to the caller as the same dictionary object.
    /// </summary>
    private Dictionary<ulong, ModsMgr.ModData> workShopInfos = new Dictionary<ulong, ModsMgr.ModData>();
    /// <summary>
    /// Shared by the all-items and user-list queries; m_QueryingID decides which completion is
    /// acted on.
    /// </summary>
    protected CallResult<SteamUGCQueryCompleted_t> m_SteamUGCQueryCompleted;
    protected CallResult<SteamUGCQueryCompleted_t> m_CreateQueryUGCDetailsRequest;
    protected CallResult<RemoteStorageSubscribePublishedFileResult_t> m_RemoteStorageSubscribePublishedFileResult;
    protected CallResult<SetUserItemVoteResult_t> m_SetUserItemVoteResult;

    protected CallResult<GetUserItemVoteResult_t> m_GetUserItemVoteResult;

    /// <summary>
    /// Caller callback for the current list query; a new list query replaces it, and it is cleared
    /// after the final delivery.
    /// </summary>
    private System.Action<Dictionary<ulong, ModsMgr.ModData>> m_callBackAction;
    private System.Action<ulong, bool> m_callBackDownAction;

    string m_allsearchstr;
    /// <summary>
    /// True when the caller asked for page 0, meaning every page is fetched and merged before the
    /// callback runs.
    /// </summary>
    bool getall=false;
    List<string> m_alltag;
    List<string> m_extag;
    EUGCQuery m_uGCQuerySort;

    EUserUGCListSortOrder m_eUserUGCListSortOrder;
    /// <summary>
    /// Null for an all-items query and set for a user-list query, so the paging step in
    /// CreateQueryAllUGCRequestBack knows which request to repeat.
    /// </summary>
    EUserUGCList? m_eUserUGCList;

    System.Action<System.Collections.Generic.List<UsersInfoData>> _Personinfo;
    System.Action<bool, ulong, bool> SetVoteAction;
    System.Action<bool, ulong, int> GetVoteAction;
    public SteamWorkShopDown() { }
    public static SteamWorkShopDown Instance
    {
        get
        {
            // The first access builds the instance and binds each CallResult and the download
            // Callback to its handler; an object made with the public constructor has none of them
            // bound.
            if (instance == null)
            {
                instance = new SteamWorkShopDown();

                instance.m_GetUserItemVoteResult = CallResult<GetUserItemVoteResult_t>.Create(instance.GetUserItemVoteResult);
                instance.m_SetUserItemVoteResult = CallResult<SetUserItemVoteResult_t>.Create(instance.SetUserItemVoteResult);
                instance.m_DownloadItemResult = Callback<DownloadItemResult_t>.Create(instance.DownloadItemBack);
                instance.m_SteamUGCQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(instance.CreateQueryAllUGCRequestBack);
                instance.m_CreateQueryUGCDetailsRequest = CallResult<SteamUGCQueryCompleted_t>.Create(instance.CreateQueryUGCDetailsRequestBack);
                instance.m_RemoteStorageSubscribePublishedFileResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(instance.RemoteStorageSubscribePublishedFileResult);
            }
            return instance;
        }
    }
    #region 下载
    /// <summary>
    /// Requests a high-priority download for each subscribed item that Steam does not report as
    /// installed; completions arrive later in DownloadItemBack.
    /// </summary>
    public void DownAllItem()
    {
        // The array is sized to the subscription count and filled by GetSubscribedItems; with no
        // subscriptions the loop does nothing.
        PublishedFileId_t[] array = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        SteamUGC.GetSubscribedItems(array, SteamUGC.GetNumSubscribedItems());
        ulong punSizeOnDisk;
        string text;
        // Passed as the folder-path buffer size for GetItemInstallInfo; the size, folder and
        // timestamp outputs are discarded here.
        uint num = 1000u;
        uint num2;
        PublishedFileId_t[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            PublishedFileId_t publishedFileId = array2[i];
            if (!SteamUGC.GetItemInstallInfo(publishedFileId, out punSizeOnDisk, out text, num, out num2))
            {
				DownItem(publishedFileId, true);
            }
            else
            {
                KLog.Dbg("MOD installed:{0}", publishedFileId.m_PublishedFileId);
            }
        }
    }
    public bool DownItem(PublishedFileId_t publishedFileId, bool bHighPriority, System.Action<ulong> backAction = null)
    {
        // The return value only says whether Steam accepted the request, not whether the download
        // finished; the outcome is reported through DownloadItemBack.
        if (SteamUGC.DownloadItem(publishedFileId, bHighPriority))
        {
            KLog.Dbg("Start Down Mod");
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reports a finished download to the SetDownBack listener as (item id, success); a non-OK
    /// result reports false and skips the success log.
    /// </summary>
    public void DownloadItemBack(DownloadItemResult_t param)
    {
        if (param.m_eResult != EResult.k_EResultOK)
        {
            if (m_callBackDownAction != null)
            {
                m_callBackDownAction(param.m_nPublishedFileId.m_PublishedFileId, false);
            }
            return;
        }
        
        if (m_callBackDownAction != null)
        {
            // An exception thrown by the listener is rethrown unchanged to whatever dispatched the
            // Steam callback.
            try
            {
                m_callBackDownAction(param.m_nPublishedFileId.m_PublishedFileId, true);
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        KLog.Dbg("Mod Down Success：" + param.m_nPublishedFileId);
    }

    /// <summary>
    /// 进度
    /// 
    /// </summary>
    /// <returns></returns>
    public bool GetDownItemInfo(PublishedFileId_t publishedFileId, out ulong punBytesDownloaded, out ulong punBytesTotal)
    {
        // Byte counts come straight from Steam; progress is downloaded over total when total is
        // nonzero.
        return SteamUGC.GetItemDownloadInfo(publishedFileId, out punBytesDownloaded, out punBytesTotal);
    }
    /// <summary>
    /// Only one download listener is kept; a later call replaces the earlier one.
    /// </summary>
    public void SetDownBack(System.Action<ulong, bool> backAction)
    {
        m_callBackDownAction = backAction;
    }
    /// <summary>
    /// Returns the install folder of each subscribed item Steam reports as installed, in
    /// subscription order; items not yet installed are left out.
    /// </summary>
    public System.Collections.Generic.List<string> GetItemInstallFolderList()
    {
        PublishedFileId_t[] array = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        SteamUGC.GetSubscribedItems(array, SteamUGC.GetNumSubscribedItems());
        ulong punSizeOnDisk;
        string text;
        uint num = 1000u;
        uint num2;
        List<string> installlist = new System.Collections.Generic.List<string>();
        PublishedFileId_t[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            PublishedFileId_t publishedFileId = array2[i];
            if (SteamUGC.GetItemInstallInfo(publishedFileId, out punSizeOnDisk, out text, num, out num2))
            {
                installlist.Add(text);
            }
        }
        return installlist;
    }
    //抓换到订阅
    public void SubscribeItem(PublishedFileId_t publishedFileId)
    {
        SteamAPICall_t hAPICall = SteamUGC.SubscribeItem(publishedFileId);
        // Subscribe and unsubscribe share this CallResult, so starting one while the other is
        // pending replaces tracking of the pending call.
        m_RemoteStorageSubscribePublishedFileResult.Set(hAPICall, null);
    }
    public void UnsubscribeItem(PublishedFileId_t publishedFileId)
    {
        SteamAPICall_t hAPICall = SteamUGC.UnsubscribeItem(publishedFileId);
        m_RemoteStorageSubscribePublishedFileResult.Set(hAPICall, null);
    }
    void RemoteStorageSubscribePublishedFileResult(RemoteStorageSubscribePublishedFileResult_t param, bool bIOFailure)
    {
        if (param.m_eResult != EResult.k_EResultOK)
        {

            return;
        }
        
    }
    #endregion


    /// <summary>
    /// 获取创意工坊信息
    /// </summary>
    public void CreateQueryAllUGCRequest(System.Action<Dictionary<ulong, ModsMgr.ModData>> callBackAction, uint page = 0, List<string> alltag = null, List<string> extag = null, string searchstr = null, EUGCQuery uGCQuery = EUGCQuery.k_EUGCQuery_RankedByPublicationDate)
    {
        KLog.Dbg("SteamWorkShop - Query all" );
        // Page 0 means fetch everything: start at page 1 and keep paging; any other value fetches
        // just that page, e.g. page 3 gives getall false and m_unpage 3.
        getall = page == 0;
        m_unpage = getall?1: page;
        m_allsearchstr = searchstr;
        m_alltag = alltag;
        m_extag = extag;
        m_uGCQuerySort = uGCQuery;
        // Clearing the user-list marker makes paging repeat StartGetAllUGC rather than
        // StartGetUserUGC.
        m_eUserUGCList = null;
		m_callBackAction = callBackAction;
        // Because the same dictionary object is handed to callers, clearing it here also empties
        // the one a previous caller received.
        workShopInfos.Clear();
        StartGetAllUGC(uGCQuery);
    }

    /// <summary>
    /// Builds a query over all items for the current page with the stored filters and sends it,
    /// using this app's id as both creator and consumer app.
    /// </summary>
    void StartGetAllUGC(EUGCQuery uGCQuery)
    {
        //根据不同评估方式获取Mod

        UGCQueryHandle_t ugcQueryHandle = SteamUGC.CreateQueryAllUGCRequest(uGCQuery, EUGCMatchingUGCType.k_EUGCMatchingUGCType_All, SteamUtils.GetAppID(), SteamUtils.GetAppID(), m_unpage);
        // On an invalid handle nothing is sent and the caller callback is not invoked;
        // m_QueryingID is reset to 0.
        if (ugcQueryHandle == UGCQueryHandle_t.Invalid)
        {
            KLog.Dbg("SteamWorkShop - Incorrect parameters");
            m_QueryingID = 0;
            return;
        }
        //搜索文字、所需标签，以及其他过滤参数。
        if (!string.IsNullOrEmpty(m_allsearchstr))
        {
            SteamUGC.SetSearchText(ugcQueryHandle, m_allsearchstr);
        }
        if (m_alltag != null)
        {
            foreach (var item in m_alltag)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    SteamUGC.AddRequiredTag(ugcQueryHandle, item);
                }
            }
            // Matching is set to all tags, so an item must carry every required tag.
            SteamUGC.SetMatchAnyTag(ugcQueryHandle, false);
        }
        if (m_extag != null)
        {
            foreach (var item in m_extag)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    SteamUGC.AddExcludedTag(ugcQueryHandle, item);
                }
            }
            SteamUGC.SetMatchAnyTag(ugcQueryHandle, false);
        }

        SteamUGC.SetReturnLongDescription(ugcQueryHandle, true);
        SteamAPICall_t hAPICall = SteamUGC.SendQueryUGCRequest(ugcQueryHandle);
        // Recording the handle lets CreateQueryAllUGCRequestBack ignore completions of older
        // queries; Set also replaces any pending call on this CallResult.
        m_QueryingID = ugcQueryHandle.m_UGCQueryHandle;
        m_SteamUGCQueryCompleted.Set(hAPICall, null);
    }
    /// <summary>
    /// Handles one completed list page: ignores stale handles, converts each OK result into a
    /// ModData entry, then either requests the next page or delivers the collected dictionary.
    /// </summary>
    void CreateQueryAllUGCRequestBack(SteamUGCQueryCompleted_t param, bool bIOFailure)
    {
        if (m_QueryingID != param.m_handle.m_UGCQueryHandle)
        {
            return;
        }
        if (param.m_eResult != EResult.k_EResultOK)
        {
            // A failed page delivers whatever was collected so far, leaving the callback set and
            // m_QueryingID unchanged.
            if (m_callBackAction != null)
            {
                m_callBackAction(workShopInfos);
            }
            return;
        }
        if (param.m_unNumResultsReturned == 0)
        {
            // An empty page ends the query: filters and m_QueryingID are reset, entries from
            // earlier pages are delivered, and the query handle is released.
            m_allsearchstr = null;
            m_alltag = null;
            m_QueryingID = 0;
            KLog.Dbg("SteamWorkShop - Cannt find！");
            if (m_callBackAction != null)
            {
                m_callBackAction(workShopInfos);
            }
            SteamUGC.ReleaseQueryUGCRequest(param.m_handle);
            return;
        }
        SteamUGCDetails_t steamUGCDetails = default(SteamUGCDetails_t);
        ulong punSizeOnDisk;
        string pchFolder;
        uint punTimeStamp = 1000u;
        uint punTimeStamp2;

        for (uint i = 0u; i < param.m_unNumResultsReturned; i += 1u)
        {
            if (SteamUGC.GetQueryUGCResult(param.m_handle, i, out steamUGCDetails))
            {
                if (steamUGCDetails.m_eResult != EResult.k_EResultOK)
                {
                    continue;
                }
                ModsMgr.ModData problist = new ModsMgr.ModData();
                string pchURL;
                // 1000 is the URL buffer size.
                SteamUGC.GetQueryUGCPreviewURL(param.m_handle, i, out pchURL, 1000u);
                problist.PreviewUrl = pchURL;
                problist.ID = steamUGCDetails.m_nPublishedFileId.m_PublishedFileId.ToString();
                problist.Desc = steamUGCDetails.m_rgchDescription;
                problist.DisplayName = steamUGCDetails.m_rgchTitle;
                problist.uAuthor = steamUGCDetails.m_ulSteamIDOwner;
                problist.UpdateTime = steamUGCDetails.m_rtimeUpdated;

                uint upvote = 0;
                uint downvote = 0;
                // Vote is a weighted sum of 5 per up vote and 2 per down vote, and Voteplay is the
                // total vote count; e.g. 10 up and 4 down give Vote 58 and Voteplay 14.
                upvote = steamUGCDetails.m_unVotesUp * 5 + steamUGCDetails.m_unVotesDown * 2;
                downvote= steamUGCDetails.m_unVotesUp + steamUGCDetails.m_unVotesDown;
                problist.Voteplay = downvote;
                problist.Vote = upvote;

                // punTimeStamp is passed in the folder buffer-size position; Path is filled only
                // for installed items.
                problist.IsInstall = SteamUGC.GetItemInstallInfo(steamUGCDetails.m_nPublishedFileId, out punSizeOnDisk, out pchFolder, punTimeStamp, out punTimeStamp2);
                if (problist.IsInstall)
				{
                    problist.Path = pchFolder;
                }
                // Steam returns the tags as one comma-separated string, split into a list here.
                problist.Tags = DataTools_l.ArrayToList(DataTools_l.GetStringForSymbols(steamUGCDetails.m_rgchTags, new char[] { ',' }));
                ulong subNum = 0;
                SteamUGC.GetQueryUGCStatistic(param.m_handle, i, EItemStatistic.k_EItemStatistic_NumSubscriptions, out subNum);
                problist.SubNum = subNum;
                // IsSub receives GetItemState's item-state bit flags.
                problist.IsSub = SteamUGC.GetItemState(steamUGCDetails.m_nPublishedFileId);
                // Index is the position across all pages at 50 per page; e.g. result 7 on page 3
                // gets 7 + 50 * 2 = 107.
                problist.Index = (int)i + (int)(50u * (m_unpage-1));           
                // Entries are keyed by uID, so an item seen again on a later page overwrites the
                // earlier entry.
                workShopInfos[problist.uID] = problist;
            }
        }
        // In fetch-all mode a full page of 50 means more may follow, so the same kind of query is
        // repeated for the next page; a total that is a multiple of 50 ends through the
        // zero-results branch.
        if (param.m_unNumResultsReturned >= 50 && getall)
        {
            m_unpage++;
            if (m_eUserUGCList.HasValue)
            {
                StartGetUserUGC(m_eUserUGCList.Value, m_eUserUGCListSortOrder);
            }
            else
            {
                StartGetAllUGC(m_uGCQuerySort);
            }
        }
        else
        {
            if (m_callBackAction != null)
            {
                // Final delivery resets the search, required tags and query id, then clears the
                // callback after it runs.
                m_allsearchstr = null;
                m_alltag = null;
                m_QueryingID = 0;
                m_callBackAction(workShopInfos);
                m_callBackAction = null;

            }
        }
    }

    /// <summary>
    /// 获取用户订阅列表
    /// </summary>
    /// <param name="callBackAction"></param>
    /// <param name="page"></param>
    /// <param name="alltag"></param>
    /// <param name="extag"></param>
    /// <param name="sortOrder"></param>
    /// <param name="eUserUGCList"></param>
    public void CreateQueryUserUGCRequest(System.Action<Dictionary<ulong, ModsMgr.ModData>> callBackAction,uint page = 0, List<string> alltag = null, List<string> extag = null, EUserUGCListSortOrder sortOrder = EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc, EUserUGCList eUserUGCList = EUserUGCList.k_EUserUGCList_Subscribed)
    {
       
        // Same setup as CreateQueryAllUGCRequest but for a list belonging to the signed-in user,
        // subscribed items by default; setting m_eUserUGCList makes paging repeat StartGetUserUGC.
        KLog.Dbg("SteamWorkShop - Query subscribe");
        getall = page == 0;
        m_unpage = getall ? 1 : page;
        m_alltag = alltag;
        m_extag = extag;
        m_eUserUGCListSortOrder = sortOrder;
        m_eUserUGCList = eUserUGCList;
        m_callBackAction = callBackAction;
        workShopInfos.Clear();
        StartGetUserUGC(eUserUGCList, m_eUserUGCListSortOrder);
    }

    void StartGetUserUGC(EUserUGCList eUserUGCList, EUserUGCListSortOrder sortOrder)
    {

        // Queries the signed-in account's list for page m_unpage, sorted by last update
        // descending; its completion goes to the same handler as the all-items query.
        UGCQueryHandle_t ugcQueryHandle = SteamUGC.CreateQueryUserUGCRequest(SteamUser.GetSteamID().GetAccountID(), eUserUGCList, EUGCMatchingUGCType.k_EUGCMatchingUGCType_All, EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc, SteamUtils.GetAppID(), SteamUtils.GetAppID(), m_unpage);
        if (ugcQueryHandle == UGCQueryHandle_t.Invalid)
        {
            KLog.Dbg("SteamWorkShop - Incorrect parameters");
            m_QueryingID = 0;
            return;
        }
        if (m_alltag != null)
        {
            foreach (var item in m_alltag)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    SteamUGC.AddRequiredTag(ugcQueryHandle, item);
                }
            }
            SteamUGC.SetMatchAnyTag(ugcQueryHandle, false);
        }

        if (m_extag != null)
        {
            foreach (var item in m_extag)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    SteamUGC.AddExcludedTag(ugcQueryHandle, item);
                }
            }
            SteamUGC.SetMatchAnyTag(ugcQueryHandle, false);
        }
        SteamUGC.SetReturnLongDescription(ugcQueryHandle, true);
        SteamAPICall_t hAPICall = SteamUGC.SendQueryUGCRequest(ugcQueryHandle);
        m_QueryingID = ugcQueryHandle.m_UGCQueryHandle;
        m_SteamUGCQueryCompleted.Set(hAPICall, null);

    }



    /// <summary>
    /// 获取Mod详细信息
    /// </summary>
    /// <param name="publishedFileId"></param>
    public void CreateQueryUGCDetailsRequest(ulong publishedFileId)
    {
        // Only one details check runs at a time, and a call while one is pending returns silently;
        // callers poll m_isQuerying until false, then read m_findInfo, where null means no message
        // was recorded.
        if (m_isQuerying) { return; }
        m_isQuerying = true;
        m_findInfo = null;
        StartGetUGCDetailsRequest(new PublishedFileId_t[] { new PublishedFileId_t(publishedFileId) });

    }
    void StartGetUGCDetailsRequest(PublishedFileId_t[] publishedFileIds)
    {
        // A count of 1 means only the first id in the array is queried.
        UGCQueryHandle_t ugcQueryHandle = SteamUGC.CreateQueryUGCDetailsRequest(publishedFileIds, 1u);
        if (ugcQueryHandle == UGCQueryHandle_t.Invalid)
        {
            KLog.Dbg("SteamWorkShop - Incorrect parameters");
            m_isQuerying = false;
            return;
        }
        SteamUGC.SetReturnLongDescription(ugcQueryHandle, true);
        SteamAPICall_t hAPICall = SteamUGC.SendQueryUGCRequest(ugcQueryHandle);
        // A separate CallResult from the list queries, so a details check does not replace a
        // pending list query.
        m_CreateQueryUGCDetailsRequest.Set(hAPICall);

    }
    void CreateQueryUGCDetailsRequestBack(SteamUGCQueryCompleted_t param, bool bIOFailure)
    {
        if (param.m_eResult != EResult.k_EResultOK)
        {
            // On failure a localized message is shown and the querying flag is cleared.
            Wnd_Message.Show(TFMgr.Get("数据拉取失败，请检查网络是否正常连接Steam"));
            m_isQuerying = false;
            return;
        }
        SteamUGCDetails_t steamUGCDetails;
        if (SteamUGC.GetQueryUGCResult(param.m_handle, 0u, out steamUGCDetails))
        {
            //判断是否是MOD
            if (steamUGCDetails.m_nConsumerAppID != AppId_t.Invalid)
            {
                // An item with any consumer app id other than Invalid records this message.
                m_findInfo = "SteamWorkShop - Server does not exist this MOD";
            }
            //判断是否本人创建
            else if (steamUGCDetails.m_ulSteamIDOwner != SteamUser.GetSteamID().m_SteamID)
            {
                m_findInfo = "SteamWorkShop - MOD Creators are different";
            }
        }
        else
        {
            m_findInfo = "SteamWorkShop - Cannt find MOD info";
        }
        // Cleared last, after m_findInfo is set, so a poller that sees false reads the final
        // message.
        m_isQuerying = false;
    }

    /// <summary>
    /// 获取玩家信息
    /// </summary>
    /// <param name="ids"></param>
    /// <param name="personinfo"></param>
    /// <returns></returns>
    public string RequestFriendRichPresence(ulong ids,System.Action<System.Collections.Generic.List<UsersInfoData>> personinfo)
    {
        // Stores the callback and returns the persona name Steam has for that id; this method does
        // not call the stored callback.
        _Personinfo = personinfo;
        return SteamFriends.GetFriendPersonaName(new CSteamID(ids));
    }


    /// <summary>
    /// Only the latest vote action is kept; the outcome arrives in SetUserItemVoteResult as
    /// (success, item id, voted up).
    /// </summary>
    public void SetUserItemVote(ulong id, bool bVoteUp, System.Action<bool, ulong, bool> voteAction)
    {
        SetVoteAction = voteAction;
        var ret = SteamUGC.SetUserItemVote(new PublishedFileId_t(id), bVoteUp);
        m_SetUserItemVoteResult.Set(ret);
    }


    void SetUserItemVoteResult(SetUserItemVoteResult_t param, bool bIOFailure)
    {
       
        if (SetVoteAction != null)
        {

            SetVoteAction(param.m_eResult == EResult.k_EResultOK, param.m_nPublishedFileId.m_PublishedFileId, param.m_bVoteUp);
        }
    }

    /// <summary>
    /// Reports the user's existing vote as an int cast of EWorkshopVote, or 0 when neither vote
    /// flag is set.
    /// </summary>
    public void GetUserItemVote(ulong id, System.Action<bool, ulong, int> voteAction)
    {
        GetVoteAction = voteAction;
        var ret = SteamUGC.GetUserItemVote(new PublishedFileId_t(id));
        m_GetUserItemVoteResult.Set(ret);
    }
    void GetUserItemVoteResult(GetUserItemVoteResult_t param, bool bIOFailure)
    {
        if (GetVoteAction != null)
        {

            int vote = 0;
            if (param.m_bVotedDown)
                vote = (int)EWorkshopVote.k_EWorkshopVoteAgainst;
            // Checked after the down-vote flag, so an up vote wins if both are set.
            if (param.m_bVotedUp)
                vote = (int)EWorkshopVote.k_EWorkshopVoteFor;
            GetVoteAction(param.m_eResult == EResult.k_EResultOK, param.m_nPublishedFileId.m_PublishedFileId, vote);
        }
    }

    /// <summary>
    /// True while a details check is pending; set by CreateQueryUGCDetailsRequest and cleared by
    /// its handler or on an invalid handle.
    /// </summary>
    public bool m_isQuerying
    {
        get;
        private set;
    }

    /// <summary>
    /// Message from the last details check; null when none was recorded.
    /// </summary>
    public string m_findInfo
    {
        get;
        private set;
    }

    /// <summary>
    /// Handle value of the list query in flight, or 0 when none is tracked; compared against each
    /// completion's handle.
    /// </summary>
    public ulong m_QueryingID
    {
        get;
        private set;
    }
}
