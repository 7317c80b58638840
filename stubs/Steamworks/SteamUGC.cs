// Stands in for Steamworks.NET's SteamUGC: the workshop, kept in a local folder of items under the
// user folder (workshop/steam). Creating, updating, querying, subscribing, downloading and voting
// do their work on that folder when SteamAPI.RunCallbacks runs, and answer through CallResult/Callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StoreStandIn;

namespace Steamworks
{
    public static class SteamUGC
    {
        private const int PageSize = 50;

        internal static readonly LocalWorkshop Store = new LocalWorkshop(() => Path.Combine(UnityEngine.UnityPlayer.UserFolder, "workshop", "steam"));

        private enum QueryKind { All, User, Details }

        private class Query
        {
            public QueryKind Kind;
            public EUGCQuery Sort;
            public EUserUGCList List;
            public EUserUGCListSortOrder ListOrder;
            public uint Account;
            public uint Page = 1;
            public string Search;
            public List<string> Required = new List<string>();
            public List<string> Excluded = new List<string>();
            public bool MatchAny = true;
            public PublishedFileId_t[] Ids;
            public List<WorkshopItem> Results = new List<WorkshopItem>();
        }

        private class Update
        {
            public ulong Id;
            public string Title, Description, Language, Metadata, Content, Preview;
            public ERemoteStoragePublishedFileVisibility? Visibility;
            public List<string> Tags;
            public Dictionary<string, string> AddKeyValues = new Dictionary<string, string>();
            public List<string> RemoveKeys = new List<string>();
            public bool Submitted, Done;
        }

        private static ulong nextHandle = 1;
        private static readonly Dictionary<ulong, Query> queries = new Dictionary<ulong, Query>();
        private static readonly Dictionary<ulong, Update> updates = new Dictionary<ulong, Update>();
        private static readonly HashSet<ulong> downloading = new HashSet<ulong>();

        private static ulong Me { get { return SteamUser.GetSteamID().m_SteamID; } }

        // ---- creating and updating items ----

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            return Dispatch.Queue(() =>
            {
                var item = Store.Create(Me, nConsumerAppId.m_AppId, (int)eFileType);
                return new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(item.Id) };
            });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            ulong h = nextHandle++;
            updates[h] = new Update { Id = nPublishedFileID.m_PublishedFileId };
            return new UGCUpdateHandle_t(h);
        }

        private static bool Change(UGCUpdateHandle_t handle, Action<Update> change)
        {
            if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out var u) || u.Submitted) return false;
            change(u);
            return true;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) { return Change(handle, u => u.Title = pchTitle); }
        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) { return Change(handle, u => u.Description = pchDescription); }
        public static bool SetItemUpdateLanguage(UGCUpdateHandle_t handle, string pchLanguage) { return Change(handle, u => u.Language = pchLanguage); }
        public static bool SetItemMetadata(UGCUpdateHandle_t handle, string pchMetaData) { return Change(handle, u => u.Metadata = pchMetaData); }
        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) { return Change(handle, u => u.Visibility = eVisibility); }
        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags) { return Change(updateHandle, u => u.Tags = pTags == null ? new List<string>() : new List<string>(pTags)); }
        public static bool AddItemKeyValueTag(UGCUpdateHandle_t handle, string pchKey, string pchValue) { return Change(handle, u => u.AddKeyValues[pchKey] = pchValue); }
        public static bool RemoveItemKeyValueTags(UGCUpdateHandle_t handle, string pchKey) { return Change(handle, u => u.RemoveKeys.Add(pchKey)); }
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) { return Change(handle, u => u.Content = pszContentFolder); }
        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) { return Change(handle, u => u.Preview = pszPreviewFile); }

        /// <summary>Publishes the changes gathered on HANDLE: content folder copied, preview kept (at most 1 MB).</summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out var u)) return SteamAPICall_t.Invalid;
            u.Submitted = true;
            return Dispatch.Queue(() =>
            {
                u.Done = true;
                var result = new SubmitItemUpdateResult_t { m_nPublishedFileId = new PublishedFileId_t(u.Id), m_eResult = ApplyUpdate(u, pchChangeNote) };
                return result;
            });
        }

        private static EResult ApplyUpdate(Update u, string note)
        {
            var item = Store.Load(u.Id);
            if (item == null) return EResult.k_EResultFileNotFound;
            if (item.Owner != Me) return EResult.k_EResultAccessDenied;
            if (u.Content != null && !Directory.Exists(u.Content)) return EResult.k_EResultFileNotFound;
            if (u.Preview != null)
            {
                if (!File.Exists(u.Preview)) return EResult.k_EResultFileNotFound;
                if (new FileInfo(u.Preview).Length > 1024 * 1024) return EResult.k_EResultLimitExceeded;
            }
            if (u.Title != null) item.Title = u.Title;
            if (u.Description != null) item.Description = u.Description;
            if (u.Language != null) item.Language = u.Language;
            if (u.Metadata != null) item.Metadata = u.Metadata;
            if (u.Visibility.HasValue) item.Visibility = (int)u.Visibility.Value;
            if (u.Tags != null) item.Tags = u.Tags;
            foreach (string key in u.RemoveKeys) item.KeyValueTags.Remove(key);
            foreach (var kv in u.AddKeyValues)
            {
                if (!item.KeyValueTags.TryGetValue(kv.Key, out var values)) item.KeyValueTags[kv.Key] = values = new List<string>();
                values.Add(kv.Value);
            }
            if (u.Content != null) Store.SetContent(item, u.Content);
            if (u.Preview != null) Store.SetPreview(item, u.Preview);
            item.ChangeNote = note ?? "";
            item.Updated = LocalWorkshop.Now();
            Store.Save(item);
            return EResult.k_EResultOK;
        }

        public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t handle, out ulong punBytesProcessed, out ulong punBytesTotal)
        {
            punBytesProcessed = 0;
            punBytesTotal = 0;
            if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out var u) || !u.Submitted || u.Done)
            {
                return EItemUpdateStatus.k_EItemUpdateStatusInvalid;
            }
            punBytesTotal = u.Content != null ? LocalWorkshop.FolderSize(u.Content) : 0;
            return EItemUpdateStatus.k_EItemUpdateStatusUploadingContent;
        }

        // ---- queries ----

        private static UGCQueryHandle_t NewQuery(Query q)
        {
            ulong h = nextHandle++;
            queries[h] = q;
            return new UGCQueryHandle_t(h);
        }

        public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery eQueryType, EUGCMatchingUGCType eMatchingeMatchingUGCTypeFileType, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
        {
            if (unPage == 0) return UGCQueryHandle_t.Invalid;
            return NewQuery(new Query { Kind = QueryKind.All, Sort = eQueryType, Page = unPage });
        }

        public static UGCQueryHandle_t CreateQueryUserUGCRequest(AccountID_t unAccountID, EUserUGCList eListType, EUGCMatchingUGCType eMatchingUGCType, EUserUGCListSortOrder eSortOrder, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
        {
            if (unPage == 0) return UGCQueryHandle_t.Invalid;
            return NewQuery(new Query { Kind = QueryKind.User, List = eListType, ListOrder = eSortOrder, Account = unAccountID.m_AccountID, Page = unPage });
        }

        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            if (pvecPublishedFileID == null || unNumPublishedFileIDs == 0) return UGCQueryHandle_t.Invalid;
            return NewQuery(new Query { Kind = QueryKind.Details, Ids = pvecPublishedFileID.Take((int)unNumPublishedFileIDs).ToArray() });
        }

        private static bool Change(UGCQueryHandle_t handle, Action<Query> change)
        {
            if (!queries.TryGetValue(handle.m_UGCQueryHandle, out var q)) return false;
            change(q);
            return true;
        }

        public static bool SetSearchText(UGCQueryHandle_t handle, string pSearchText) { return Change(handle, q => q.Search = pSearchText); }
        public static bool AddRequiredTag(UGCQueryHandle_t handle, string pTagName) { return Change(handle, q => q.Required.Add(pTagName)); }
        public static bool AddExcludedTag(UGCQueryHandle_t handle, string pTagName) { return Change(handle, q => q.Excluded.Add(pTagName)); }
        public static bool SetMatchAnyTag(UGCQueryHandle_t handle, bool bMatchAnyTag) { return Change(handle, q => q.MatchAny = bMatchAnyTag); }
        public static bool SetReturnLongDescription(UGCQueryHandle_t handle, bool bReturnLongDescription) { return Change(handle, q => { }); }

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            if (!queries.TryGetValue(handle.m_UGCQueryHandle, out var q)) return SteamAPICall_t.Invalid;
            return Dispatch.Queue(() =>
            {
                uint total = RunQuery(q);
                return new SteamUGCQueryCompleted_t { m_handle = handle, m_eResult = EResult.k_EResultOK, m_unNumResultsReturned = (uint)q.Results.Count, m_unTotalMatchingResults = total };
            });
        }

        /// <summary>Fills the query's page of results; answers how many items match in all.</summary>
        private static uint RunQuery(Query q)
        {
            q.Results.Clear();
            if (q.Kind == QueryKind.Details)
            {
                foreach (var id in q.Ids) q.Results.Add(Store.Load(id.m_PublishedFileId));
                return (uint)q.Results.Count;
            }
            var user = Store.LoadUser();
            IEnumerable<WorkshopItem> items = Store.All();
            if (q.Kind == QueryKind.All)
            {
                items = items.Where(i => i.Visibility == (int)ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic || i.Owner == Me);
                switch (q.Sort)
                {
                    case EUGCQuery.k_EUGCQuery_RankedByVote:
                    case EUGCQuery.k_EUGCQuery_RankedByVotesUp:
                        items = items.OrderByDescending(i => i.VotesUp).ThenByDescending(i => i.Updated);
                        break;
                    case EUGCQuery.k_EUGCQuery_RankedByTotalUniqueSubscriptions:
                        items = items.OrderByDescending(i => i.Subscriptions).ThenByDescending(i => i.Updated);
                        break;
                    case EUGCQuery.k_EUGCQuery_RankedByLastUpdatedDate:
                        items = items.OrderByDescending(i => i.Updated);
                        break;
                    default:
                        items = items.OrderByDescending(i => i.Created).ThenByDescending(i => i.Id);
                        break;
                }
            }
            else
            {
                CSteamID who = CSteamID.FromAccount(q.Account);
                switch (q.List)
                {
                    case EUserUGCList.k_EUserUGCList_Published:
                        items = items.Where(i => i.Owner == who.m_SteamID);
                        break;
                    case EUserUGCList.k_EUserUGCList_Subscribed:
                        items = items.Where(i => who.m_SteamID == Me && user.Subscribed.Contains(i.Id));
                        break;
                    case EUserUGCList.k_EUserUGCList_VotedOn:
                        items = items.Where(i => who.m_SteamID == Me && user.Votes.ContainsKey(i.Id));
                        break;
                    case EUserUGCList.k_EUserUGCList_VotedUp:
                        items = items.Where(i => who.m_SteamID == Me && user.Votes.TryGetValue(i.Id, out int v) && v > 0);
                        break;
                    case EUserUGCList.k_EUserUGCList_VotedDown:
                        items = items.Where(i => who.m_SteamID == Me && user.Votes.TryGetValue(i.Id, out int v) && v < 0);
                        break;
                    default:
                        items = Enumerable.Empty<WorkshopItem>();
                        break;
                }
                switch (q.ListOrder)
                {
                    case EUserUGCListSortOrder.k_EUserUGCListSortOrder_CreationOrderAsc:
                        items = items.OrderBy(i => i.Created).ThenBy(i => i.Id);
                        break;
                    case EUserUGCListSortOrder.k_EUserUGCListSortOrder_TitleAsc:
                        items = items.OrderBy(i => i.Title, StringComparer.Ordinal);
                        break;
                    case EUserUGCListSortOrder.k_EUserUGCListSortOrder_VoteScoreDesc:
                        items = items.OrderByDescending(i => (long)i.VotesUp - i.VotesDown);
                        break;
                    case EUserUGCListSortOrder.k_EUserUGCListSortOrder_CreationOrderDesc:
                        items = items.OrderByDescending(i => i.Created).ThenByDescending(i => i.Id);
                        break;
                    default:
                        items = items.OrderByDescending(i => i.Updated).ThenByDescending(i => i.Id);
                        break;
                }
            }
            var matching = items.Where(i => LocalWorkshop.Matches(i, q.Search, q.Required, q.Excluded, q.MatchAny)).ToList();
            q.Results.AddRange(matching.Skip((int)(q.Page - 1) * PageSize).Take(PageSize));
            return (uint)matching.Count;
        }

        private static WorkshopItem ResultAt(UGCQueryHandle_t handle, uint index)
        {
            if (!queries.TryGetValue(handle.m_UGCQueryHandle, out var q) || index >= q.Results.Count) return null;
            return q.Results[(int)index];
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            pDetails = default(SteamUGCDetails_t);
            var item = ResultAt(handle, index);
            if (item == null) return false;
            pDetails = new SteamUGCDetails_t
            {
                m_nPublishedFileId = new PublishedFileId_t(item.Id),
                m_eResult = EResult.k_EResultOK,
                m_eFileType = (EWorkshopFileType)item.FileType,
                m_nCreatorAppID = new AppId_t(item.ConsumerApp),
                m_nConsumerAppID = new AppId_t(item.ConsumerApp),
                m_rgchTitle = item.Title,
                m_rgchDescription = item.Description,
                m_ulSteamIDOwner = item.Owner,
                m_rtimeCreated = item.Created,
                m_rtimeUpdated = item.Updated,
                m_eVisibility = (ERemoteStoragePublishedFileVisibility)item.Visibility,
                m_rgchTags = string.Join(",", item.Tags),
                m_nFileSize = (int)item.ContentSize,
                m_unVotesUp = item.VotesUp,
                m_unVotesDown = item.VotesDown,
                m_flScore = item.VotesUp + item.VotesDown == 0 ? 0f : (float)item.VotesUp / (item.VotesUp + item.VotesDown),
            };
            return true;
        }

        /// <summary>The kept preview image as a file:// address, or "" when the item has none.</summary>
        public static bool GetQueryUGCPreviewURL(UGCQueryHandle_t handle, uint index, out string pchURL, uint cchURLSize)
        {
            pchURL = "";
            var item = ResultAt(handle, index);
            if (item == null) return false;
            if (!string.IsNullOrEmpty(item.PreviewFile) && File.Exists(item.PreviewFile)) pchURL = "file://" + item.PreviewFile.Replace('\\', '/');
            return true;
        }

        public static bool GetQueryUGCStatistic(UGCQueryHandle_t handle, uint index, EItemStatistic eStatType, out ulong pStatValue)
        {
            pStatValue = 0;
            var item = ResultAt(handle, index);
            if (item == null) return false;
            if (eStatType == EItemStatistic.k_EItemStatistic_NumSubscriptions || eStatType == EItemStatistic.k_EItemStatistic_NumUniqueSubscriptions)
            {
                pStatValue = item.Subscriptions;
            }
            return true;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
        {
            return queries.Remove(handle.m_UGCQueryHandle);
        }

        // ---- subscriptions, downloads and votes ----

        public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID)
        {
            return Dispatch.Queue(() => new RemoteStorageSubscribePublishedFileResult_t
            {
                m_nPublishedFileId = nPublishedFileID,
                m_eResult = Store.Subscribe(nPublishedFileID.m_PublishedFileId, true) ? EResult.k_EResultOK : EResult.k_EResultFileNotFound,
            });
        }

        public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID)
        {
            return Dispatch.Queue(() => new RemoteStorageSubscribePublishedFileResult_t
            {
                m_nPublishedFileId = nPublishedFileID,
                m_eResult = Store.Subscribe(nPublishedFileID.m_PublishedFileId, false) ? EResult.k_EResultOK : EResult.k_EResultFileNotFound,
            });
        }

        public static uint GetNumSubscribedItems()
        {
            return (uint)Store.LoadUser().Subscribed.Count;
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            var subscribed = Store.LoadUser().Subscribed;
            uint n = 0;
            for (; n < cMaxEntries && n < subscribed.Count && n < pvecPublishedFileID.Length; n++)
            {
                pvecPublishedFileID[n] = new PublishedFileId_t(subscribed[(int)n]);
            }
            return n;
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            ulong id = nPublishedFileID.m_PublishedFileId;
            EItemState state = EItemState.k_EItemStateNone;
            if (Store.IsSubscribed(id)) state |= EItemState.k_EItemStateSubscribed;
            if (Store.IsInstalled(id)) state |= EItemState.k_EItemStateInstalled;
            if (downloading.Contains(id)) state |= EItemState.k_EItemStateDownloading;
            return (uint)state;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            ulong id = nPublishedFileID.m_PublishedFileId;
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            if (!Store.IsInstalled(id)) return false;
            pchFolder = Store.InstallDir(id);
            punSizeOnDisk = LocalWorkshop.FolderSize(pchFolder);
            punTimeStamp = (uint)new DateTimeOffset(Directory.GetLastWriteTimeUtc(pchFolder)).ToUnixTimeSeconds();
            return true;
        }

        /// <summary>Starts a download: the item's content is copied into its install folder at the next run, then DownloadItemResult_t goes out.</summary>
        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            ulong id = nPublishedFileID.m_PublishedFileId;
            if (Store.Load(id) == null) return false;
            downloading.Add(id);
            Dispatch.QueueBroadcast(() =>
            {
                bool ok = Store.Install(id);
                downloading.Remove(id);
                return new DownloadItemResult_t
                {
                    m_unAppID = SteamUtils.GetAppID(),
                    m_nPublishedFileId = nPublishedFileID,
                    m_eResult = ok ? EResult.k_EResultOK : EResult.k_EResultFileNotFound,
                };
            });
            return true;
        }

        public static bool GetItemDownloadInfo(PublishedFileId_t nPublishedFileID, out ulong punBytesDownloaded, out ulong punBytesTotal)
        {
            ulong id = nPublishedFileID.m_PublishedFileId;
            punBytesDownloaded = 0;
            punBytesTotal = 0;
            var item = Store.Load(id);
            if (item == null) return false;
            punBytesTotal = item.ContentSize;
            if (downloading.Contains(id)) return true;
            if (!Store.IsInstalled(id)) return false;
            punBytesDownloaded = punBytesTotal;
            return true;
        }

        public static SteamAPICall_t SetUserItemVote(PublishedFileId_t nPublishedFileID, bool bVoteUp)
        {
            return Dispatch.Queue(() => new SetUserItemVoteResult_t
            {
                m_nPublishedFileId = nPublishedFileID,
                m_bVoteUp = bVoteUp,
                m_eResult = Store.Vote(nPublishedFileID.m_PublishedFileId, bVoteUp ? 1 : -1) ? EResult.k_EResultOK : EResult.k_EResultFileNotFound,
            });
        }

        public static SteamAPICall_t GetUserItemVote(PublishedFileId_t nPublishedFileID)
        {
            return Dispatch.Queue(() =>
            {
                bool exists = Store.Load(nPublishedFileID.m_PublishedFileId) != null;
                int vote = Store.MyVote(nPublishedFileID.m_PublishedFileId);
                return new GetUserItemVoteResult_t
                {
                    m_nPublishedFileId = nPublishedFileID,
                    m_eResult = exists ? EResult.k_EResultOK : EResult.k_EResultFileNotFound,
                    m_bVotedUp = vote > 0,
                    m_bVotedDown = vote < 0,
                    m_bVoteSkipped = false,
                };
            });
        }
    }
}
