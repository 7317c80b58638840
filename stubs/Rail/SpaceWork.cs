// Stands in for the WeGame (rail) SDK's space works (its workshop): works kept in a local folder
// under the user folder (workshop/rail). A work's StartSync uploads its pending changes (content
// folder copied, name, description, version, tags and preview kept) or, with none, downloads it
// into its local folder; queries, subscriptions and votes work on the same folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StoreStandIn;

namespace rail
{
    public interface IRailSpaceWork
    {
        SpaceWorkID GetSpaceWorkID();
        bool Editable();
        RailResult SetName(string name);
        RailResult SetDescription(string description);
        RailResult SetVersion(string version);
        RailResult SetPreviewImage(string path_filename);
        RailResult SetContentFromFolder(string path);
        RailResult SetTags(List<string> tags);
        RailResult SetShareLevel(EnumRailSpaceWorkShareLevel level = EnumRailSpaceWorkShareLevel.kPublic);
        RailResult SetUpdateOptions(RailSpaceWorkUpdateOptions options);
        RailResult StartSync(string user_data);
        RailResult CancelSync();
        RailResult GetSyncProgress(RailSpaceWorkSyncProgress progress);
        RailResult AsyncUpdateMetadata(string user_data = "");
        RailResult GetName(ref string name);
        RailResult GetDescription(out string description);
        RailResult GetVersion(out string version);
        RailResult GetLocalVersion(ref string version);
        RailResult GetUrl(ref string url);
        RailResult GetPreviewUrl(out string url, uint scaling = 100);
        RailResult GetWorkLocalFolder(out string path);
        RailResult GetTags(List<string> tags);
        RailResult GetUploaderIDs(List<RailID> ids);
        EnumRailSpaceWorkShareLevel GetShareLevel();
        EnumRailSpaceWorkVoteValue GetMyVote();
        EnumRailSpaceWorkState GetState();
        uint GetSubscribedCount();
        bool IsSubscribed();
        uint GetLastUpdateTime();
        void Release();
    }

    public interface IRailUserSpaceHelper
    {
        IRailSpaceWork CreateSpaceWork(EnumRailSpaceWorkType type);
        IRailSpaceWork OpenSpaceWork(SpaceWorkID id);
        uint GetMySubscribedWorksCount(EnumRailSpaceWorkType type, ref RailResult result);
        RailResult GetMySubscribedWorks(uint offset, uint max_works, EnumRailSpaceWorkType type, QueryMySubscribedSpaceWorksResult result);
        RailResult AsyncGetMySubscribedWorks(uint offset, uint max_works, EnumRailSpaceWorkType type, RailQueryWorkFileOptions options = null, string user_data = "");
        RailResult AsyncQuerySpaceWorks(RailSpaceWorkFilter filter, uint offset, uint max_works, EnumRailSpaceWorkOrderBy order_by, RailQueryWorkFileOptions options = null, string user_data = "");
        RailResult AsyncSearchSpaceWork(RailSpaceWorkSearchFilter filter, RailQueryWorkFileOptions options, List<EnumRailSpaceWorkType> types, uint offset, uint max_works, string user_data);
        RailResult AsyncSubscribeSpaceWorks(List<SpaceWorkID> ids, bool subscribe, string user_data = "");
        RailResult AsyncVoteSpaceWork(SpaceWorkID id, EnumRailSpaceWorkVoteValue vote, string user_data = "");
    }

    internal static class RailStore
    {
        public static readonly LocalWorkshop Store = new LocalWorkshop(() => Path.Combine(UnityEngine.UnityPlayer.UserFolder, "workshop", "rail"));

        public static RailSpaceWorkDescriptor Describe(WorkshopItem item)
        {
            var d = new RailSpaceWorkDescriptor
            {
                id = new SpaceWorkID(item.Id),
                name = item.Title,
                description = item.Description,
                detail_url = Url(item.Id),
                preview_url = PreviewUrl(item),
                vote_up = item.VotesUp,
                vote_down = item.VotesDown,
            };
            d.uploader_ids.Add(new RailID(item.Owner));
            return d;
        }

        public static string Url(ulong id)
        {
            return "file://" + Store.ItemDir(id).Replace('\\', '/');
        }

        public static string PreviewUrl(WorkshopItem item)
        {
            return !string.IsNullOrEmpty(item.PreviewFile) && File.Exists(item.PreviewFile) ? "file://" + item.PreviewFile.Replace('\\', '/') : "";
        }
    }

    internal class RailSpaceWorkImpl : IRailSpaceWork
    {
        private ulong id;
        private string name, description, version, preview, content;
        private List<string> tags;
        private EnumRailSpaceWorkShareLevel? shareLevel;
        private bool syncing, cancelled;
        private ulong syncTotal;

        public RailSpaceWorkImpl(ulong id)
        {
            this.id = id;
        }

        private WorkshopItem Item { get { return id == 0 ? null : RailStore.Store.Load(id); } }
        private bool HasChanges { get { return id == 0 || name != null || description != null || version != null || preview != null || content != null || tags != null || shareLevel.HasValue; } }

        public SpaceWorkID GetSpaceWorkID() { return new SpaceWorkID(id); }

        public bool Editable()
        {
            var item = Item;
            return item == null || item.Owner == LocalUser.Id.id_;
        }

        public RailResult SetName(string name) { this.name = name ?? ""; return RailResult.kSuccess; }
        public RailResult SetDescription(string description) { this.description = description ?? ""; return RailResult.kSuccess; }
        public RailResult SetVersion(string version) { this.version = version ?? ""; return RailResult.kSuccess; }
        public RailResult SetPreviewImage(string path_filename) { preview = path_filename; return RailResult.kSuccess; }
        public RailResult SetContentFromFolder(string path) { content = path; return RailResult.kSuccess; }
        public RailResult SetTags(List<string> tags) { this.tags = tags == null ? new List<string>() : new List<string>(tags); return RailResult.kSuccess; }
        public RailResult SetShareLevel(EnumRailSpaceWorkShareLevel level = EnumRailSpaceWorkShareLevel.kPublic) { shareLevel = level; return RailResult.kSuccess; }
        /// <summary>
        /// The options are accepted and ignored, so nothing in this class depends on them.
        /// </summary>
        public RailResult SetUpdateOptions(RailSpaceWorkUpdateOptions options) { return RailResult.kSuccess; }

        /// <summary>Uploads the pending changes (a new work gets its id here), or downloads the work when there are none.</summary>
        public RailResult StartSync(string user_data)
        {
            if (syncing) return RailResult.kFailure;
            bool upload = HasChanges;
            if (!upload && Item == null) return RailResult.kErrorNotFound;
            syncing = true;
            cancelled = false;
            syncTotal = upload ? (!string.IsNullOrEmpty(content) ? LocalWorkshop.FolderSize(content) : 0) : Item.ContentSize;
            rail_api.Queue(RAILEventID.kSpaceWorkSyncCallBackEvent, () =>
            {
                if (cancelled) return null;
                syncing = false;
                RailResult result = upload ? Upload() : (RailStore.Store.Install(id) ? RailResult.kSuccess : RailResult.kErrorNotFound);
                return new SyncSpaceWorkResult { id = new SpaceWorkID(id), result = result, user_data = user_data ?? "" };
            });
            return RailResult.kSuccess;
        }

        private RailResult Upload()
        {
            if (!string.IsNullOrEmpty(content) && !Directory.Exists(content)) return RailResult.kErrorNotFound;
            var item = Item;
            if (item == null)
            {
                // A new work is always stored as kItem here, whatever type CreateSpaceWork was
                // given.
                item = RailStore.Store.Create(LocalUser.Id.id_, 0, (int)EnumRailSpaceWorkType.kItem);
                id = item.Id;
            }
            else if (item.Owner != LocalUser.Id.id_)
            {
                return RailResult.kErrorAccessDenied;
            }
            if (name != null) item.Title = name;
            if (description != null) item.Description = description;
            if (version != null) item.Version = version;
            if (tags != null) item.Tags = tags;
            if (shareLevel.HasValue) item.Visibility = (int)shareLevel.Value;
            if (!string.IsNullOrEmpty(content)) RailStore.Store.SetContent(item, content);
            if (!string.IsNullOrEmpty(preview)) RailStore.Store.SetPreview(item, preview);
            item.Updated = LocalWorkshop.Now();
            RailStore.Store.Save(item);
            name = description = version = preview = content = null;
            tags = null;
            shareLevel = null;
            return RailResult.kSuccess;
        }

        public RailResult CancelSync()
        {
            if (!syncing) return RailResult.kFailure;
            cancelled = true;
            syncing = false;
            return RailResult.kSuccess;
        }

        public RailResult GetSyncProgress(RailSpaceWorkSyncProgress progress)
        {
            if (progress == null || !syncing) return RailResult.kFailure;
            progress.finished_bytes = 0;
            // Progress never advances here. finished_bytes stays 0 until the queued sync event
            // finishes all at once, while the SDK reports bytes as they are transferred.
            progress.total_bytes = syncTotal;
            return RailResult.kSuccess;
        }

        public RailResult AsyncUpdateMetadata(string user_data = "")
        {
            if (Item == null) return RailResult.kErrorNotFound;
            ulong myId = id;
            rail_api.Queue(RAILEventID.kSpaceWorkUpdateMetadataEvent, () => new AsyncUpdateMetadataResult { id = new SpaceWorkID(myId), type = EnumRailSpaceWorkType.kItem, result = RailResult.kSuccess, user_data = user_data ?? "" });
            return RailResult.kSuccess;
        }

        public RailResult GetName(ref string name)
        {
            var item = Item;
            if (item == null) return RailResult.kErrorNotFound;
            name = item.Title;
            return RailResult.kSuccess;
        }

        public RailResult GetDescription(out string description)
        {
            var item = Item;
            description = item == null ? "" : item.Description;
            return item == null ? RailResult.kErrorNotFound : RailResult.kSuccess;
        }

        public RailResult GetVersion(out string version)
        {
            var item = Item;
            version = item == null ? "" : item.Version;
            return item == null ? RailResult.kErrorNotFound : RailResult.kSuccess;
        }

        /// <summary>The version last downloaded to this machine; kFailure when it was never downloaded.</summary>
        public RailResult GetLocalVersion(ref string version)
        {
            if (!RailStore.Store.IsInstalled(id)) return RailResult.kFailure;
            RailStore.Store.LoadUser().InstalledVersion.TryGetValue(id, out string v);
            version = v ?? "";
            return RailResult.kSuccess;
        }

        public RailResult GetUrl(ref string url)
        {
            if (Item == null) return RailResult.kErrorNotFound;
            url = RailStore.Url(id);
            return RailResult.kSuccess;
        }

        public RailResult GetPreviewUrl(out string url, uint scaling = 100)
        {
            var item = Item;
            url = item == null ? "" : RailStore.PreviewUrl(item);
            // scaling is ignored, and the URL points at the stored preview file itself.
            return item == null ? RailResult.kErrorNotFound : RailResult.kSuccess;
        }

        public RailResult GetWorkLocalFolder(out string path)
        {
            path = RailStore.Store.InstallDir(id);
            return RailResult.kSuccess;
        }

        public RailResult GetTags(List<string> tags)
        {
            var item = Item;
            if (item == null || tags == null) return RailResult.kErrorNotFound;
            tags.AddRange(item.Tags);
            return RailResult.kSuccess;
        }

        public RailResult GetUploaderIDs(List<RailID> ids)
        {
            var item = Item;
            if (item == null || ids == null) return RailResult.kErrorNotFound;
            ids.Add(new RailID(item.Owner));
            return RailResult.kSuccess;
        }

        public EnumRailSpaceWorkShareLevel GetShareLevel()
        {
            var item = Item;
            return item == null ? EnumRailSpaceWorkShareLevel.kPrivate : (EnumRailSpaceWorkShareLevel)item.Visibility;
        }

        public EnumRailSpaceWorkVoteValue GetMyVote()
        {
            int v = RailStore.Store.MyVote(id);
            return v > 0 ? EnumRailSpaceWorkVoteValue.kVotedUp : v < 0 ? EnumRailSpaceWorkVoteValue.kVotedDown : EnumRailSpaceWorkVoteValue.kNoVote;
        }

        public EnumRailSpaceWorkState GetState()
        {
            var state = EnumRailSpaceWorkState.kNone;
            if (RailStore.Store.IsInstalled(id)) state |= EnumRailSpaceWorkState.kDownloaded;
            if (syncing) state |= HasChanges ? EnumRailSpaceWorkState.kUploading : EnumRailSpaceWorkState.kDownloading;
            return state;
        }

        public uint GetSubscribedCount()
        {
            var item = Item;
            return item == null ? 0u : item.Subscriptions;
        }

        public bool IsSubscribed()
        {
            return RailStore.Store.IsSubscribed(id);
        }

        public uint GetLastUpdateTime()
        {
            var item = Item;
            return item == null ? 0u : item.Updated;
        }

        /// <summary>
        /// Release frees nothing here, so the object stays usable afterwards.
        /// </summary>
        public void Release() { }
    }

    internal class RailUserSpaceHelperImpl : IRailUserSpaceHelper
    {
        private static LocalWorkshop Store { get { return RailStore.Store; } }

        public IRailSpaceWork CreateSpaceWork(EnumRailSpaceWorkType type)
        {
            // The type is ignored. The work keeps id 0 until its first StartSync uploads it and
            // the store assigns one.
            return new RailSpaceWorkImpl(0);
        }

        /// <summary>Null for a work the store doesn't have.</summary>
        public IRailSpaceWork OpenSpaceWork(SpaceWorkID id)
        {
            if (id == null || id.id_ == 0 || Store.Load(id.id_) == null) return null;
            return new RailSpaceWorkImpl(id.id_);
        }

        private List<WorkshopItem> Subscribed()
        {
            var user = Store.LoadUser();
            return user.Subscribed.Select(i => Store.Load(i)).Where(i => i != null).ToList();
        }

        public uint GetMySubscribedWorksCount(EnumRailSpaceWorkType type, ref RailResult result)
        {
            result = RailResult.kSuccess;
            // type is ignored, so every subscribed work is counted whatever its type.
            return (uint)Subscribed().Count;
        }

        public RailResult GetMySubscribedWorks(uint offset, uint max_works, EnumRailSpaceWorkType type, QueryMySubscribedSpaceWorksResult result)
        {
            if (result == null) return RailResult.kErrorInvalidParam;
            var all = Subscribed();
            result.spacework_type = type;
            result.total_available_works = (uint)all.Count;
            result.spacework_descriptors.AddRange(all.Skip((int)offset).Take((int)max_works).Select(RailStore.Describe));
            result.result = RailResult.kSuccess;
            return RailResult.kSuccess;
        }

        public RailResult AsyncGetMySubscribedWorks(uint offset, uint max_works, EnumRailSpaceWorkType type, RailQueryWorkFileOptions options = null, string user_data = "")
        {
            rail_api.Queue(RAILEventID.kSpaceWorkQueryMySubscribedSpaceWorksResult, () =>
            {
                var result = new QueryMySubscribedSpaceWorksResult { user_data = user_data ?? "" };
                GetMySubscribedWorks(offset, max_works, type, result);
                return result;
            });
            return RailResult.kSuccess;
        }

        public RailResult AsyncQuerySpaceWorks(RailSpaceWorkFilter filter, uint offset, uint max_works, EnumRailSpaceWorkOrderBy order_by, RailQueryWorkFileOptions options = null, string user_data = "")
        {
            rail_api.Queue(RAILEventID.kSpaceWorkQuerySpaceWorksResult, () =>
            {
                var user = Store.LoadUser();
                // options, order aside, and the filter's type and collector_list are not applied.
                // Only public works and the local user's own works are listed.
                IEnumerable<WorkshopItem> items = Store.All().Where(i => i.Visibility == (int)EnumRailSpaceWorkShareLevel.kPublic || i.Owner == LocalUser.Id.id_);
                if (filter != null)
                {
                    if (filter.creator_list != null && filter.creator_list.Count > 0)
                        items = items.Where(i => filter.creator_list.Any(c => c.id_ == i.Owner));
                    if (filter.subscriber_list != null && filter.subscriber_list.Count > 0)
                        items = items.Where(i => filter.subscriber_list.Any(c => c.id_ == LocalUser.Id.id_) && user.Subscribed.Contains(i.Id));
                }
                switch (order_by)
                {
                    case EnumRailSpaceWorkOrderBy.kRailSpaceWorkOrderByDownloadCount:
                        items = items.OrderByDescending(i => i.Subscriptions).ThenByDescending(i => i.Updated);
                        break;
                    case EnumRailSpaceWorkOrderBy.kRailSpaceWorkOrderByScore:
                        items = items.OrderByDescending(i => (long)i.VotesUp - i.VotesDown).ThenByDescending(i => i.Updated);
                        break;
                    default:
                        items = items.OrderByDescending(i => i.Updated).ThenByDescending(i => i.Id);
                        break;
                }
                var list = items.ToList();
                var result = new QuerySpaceWorksResult { result = RailResult.kSuccess, user_data = user_data ?? "", total_available_works = (uint)list.Count };
                result.spacework_descriptors.AddRange(list.Skip((int)offset).Take((int)max_works).Select(RailStore.Describe));
                return result;
            });
            return RailResult.kSuccess;
        }

        public RailResult AsyncSearchSpaceWork(RailSpaceWorkSearchFilter filter, RailQueryWorkFileOptions options, List<EnumRailSpaceWorkType> types, uint offset, uint max_works, string user_data)
        {
            rail_api.Queue(RAILEventID.kSpaceWorkSearchSpaceWorksEvent, () =>
            {
                // types and options are not applied. Only the filter's text and tags narrow the
                // list, through LocalWorkshop.Matches.
                var list = Store.All()
                    .Where(i => i.Visibility == (int)EnumRailSpaceWorkShareLevel.kPublic || i.Owner == LocalUser.Id.id_)
                    .Where(i => filter == null || LocalWorkshop.Matches(i, filter.search_text, filter.required_tags, filter.excluded_tags, !filter.match_all_required_tags))
                    .OrderByDescending(i => i.Updated).ToList();
                var result = new SearchSpaceWorksResult { result = RailResult.kSuccess, user_data = user_data ?? "", total_available_works = (uint)list.Count };
                result.spacework_descriptors.AddRange(list.Skip((int)offset).Take((int)max_works).Select(RailStore.Describe));
                return result;
            });
            return RailResult.kSuccess;
        }

        public RailResult AsyncSubscribeSpaceWorks(List<SpaceWorkID> ids, bool subscribe, string user_data = "")
        {
            var list = ids == null ? new List<SpaceWorkID>() : ids.ToList();
            rail_api.Queue(RAILEventID.kSpaceWorkSetSpaceWorkSubscribedEvent, () =>
            {
                var result = new AsyncSubscribeSpaceWorksResult { subscribe = subscribe, user_data = user_data ?? "" };
                foreach (var id in list)
                {
                    if (id != null && Store.Subscribe(id.id_, subscribe)) result.success_ids.Add(new SpaceWorkID(id.id_));
                    else result.failure_ids.Add(id);
                }
                result.result = result.failure_ids.Count == 0 ? RailResult.kSuccess : RailResult.kFailure;
                return result;
            });
            return RailResult.kSuccess;
        }

        public RailResult AsyncVoteSpaceWork(SpaceWorkID id, EnumRailSpaceWorkVoteValue vote, string user_data = "")
        {
            if (id == null) return RailResult.kErrorInvalidParam;
            ulong workId = id.id_;
            rail_api.Queue(RAILEventID.kSpaceWorkVoteSpaceWorkEvent, () => new AsyncVoteSpaceWorkResult
            {
                id = new SpaceWorkID(workId),
                user_data = user_data ?? "",
                result = Store.Vote(workId, vote == EnumRailSpaceWorkVoteValue.kVotedUp ? 1 : vote == EnumRailSpaceWorkVoteValue.kVotedDown ? -1 : 0) ? RailResult.kSuccess : RailResult.kErrorNotFound,
            });
            return RailResult.kSuccess;
        }
    }
}
