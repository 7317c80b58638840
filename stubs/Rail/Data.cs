// Stands in for the WeGame (rail) SDK: ids, options, and the event data handed to callbacks.
using System.Collections.Generic;

namespace rail
{
    public class RailID
    {
        public ulong id_;
        public RailID() { }
        public RailID(ulong id) { id_ = id; }
        public override bool Equals(object obj) { return obj is RailID o && o.id_ == id_; }
        public override int GetHashCode() { return id_.GetHashCode(); }
    }

    public class SpaceWorkID
    {
        public ulong id_;
        public SpaceWorkID() { }
        public SpaceWorkID(ulong id) { id_ = id; }
        public override bool Equals(object obj) { return obj is SpaceWorkID o && o.id_ == id_; }
        public override int GetHashCode() { return id_.GetHashCode(); }
    }

    public class RailDlcID
    {
        public ulong id_;
        public RailDlcID() { }
        public RailDlcID(ulong id) { id_ = id; }
    }

    public class RailQueryWorkFileOptions
    {
        public bool with_url;
        public bool with_description;
        public bool query_total_only;
        public bool with_uploader_ids;
        public bool with_preview_url;
        public bool with_vote_detail;
    }

    public class RailSpaceWorkUpdateOptions
    {
        public bool with_detail;
        public bool with_metadata;
        public bool check_has_subscribed;
        public bool check_has_favorited;
        public bool with_my_vote;
        public bool with_vote_detail;
    }

    public class RailSpaceWorkSyncProgress
    {
        public ulong finished_bytes;
        public ulong total_bytes;
    }

    public class RailSpaceWorkFilter
    {
        public List<RailID> subscriber_list = new List<RailID>();
        public List<RailID> creator_list = new List<RailID>();
        public List<EnumRailSpaceWorkType> type = new List<EnumRailSpaceWorkType>();
        public List<RailID> collector_list = new List<RailID>();
    }

    public class RailSpaceWorkSearchFilter
    {
        public string search_text = "";
        public List<string> required_tags = new List<string>();
        public List<string> excluded_tags = new List<string>();
        public bool match_all_required_tags;
    }

    public class RailDirtyWordsCheckResult
    {
        public EnumRailDirtyWordsType dirty_type;
        public string replace_string = "";
    }

    public class CreateBrowserOptions
    {
        public bool has_maximum_button;
        public bool has_minimum_button;
        public bool has_border;
        public bool is_movable;
        public int margin_left;
        public int margin_top;
        public int margin_right;
        public int margin_bottom;
    }

    public class RailSpaceWorkDescriptor
    {
        public SpaceWorkID id = new SpaceWorkID();
        public string name = "";
        public string description = "";
        public string preview_url = "";
        public string detail_url = "";
        public List<RailID> uploader_ids = new List<RailID>();
        public uint vote_up;
        public uint vote_down;
    }

    public class PlayerPersonalInfo
    {
        public RailID rail_id = new RailID();
        public RailResult error_code;
        public string rail_name = "";
    }

    /// <summary>What every event carries.</summary>
    public class EventBase
    {
        public RailResult result;
        public string user_data = "";
        public RailID rail_id = new RailID();
    }

    public class CheckAllDlcsStateReadyResult : EventBase { }

    public class PlayerAchievementReceived : EventBase { }

    public class PlayerAchievementStored : EventBase
    {
        public string achievement_name = "";
    }

    public class SyncSpaceWorkResult : EventBase
    {
        public SpaceWorkID id = new SpaceWorkID();
    }

    public class AsyncUpdateMetadataResult : EventBase
    {
        public SpaceWorkID id = new SpaceWorkID();
        public EnumRailSpaceWorkType type;
    }

    public class QueryMySubscribedSpaceWorksResult : EventBase
    {
        public EnumRailSpaceWorkType spacework_type;
        public List<RailSpaceWorkDescriptor> spacework_descriptors = new List<RailSpaceWorkDescriptor>();
        public uint total_available_works;
    }

    public class QuerySpaceWorksResult : EventBase
    {
        public List<RailSpaceWorkDescriptor> spacework_descriptors = new List<RailSpaceWorkDescriptor>();
        public uint total_available_works;
    }

    public class SearchSpaceWorksResult : EventBase
    {
        public List<RailSpaceWorkDescriptor> spacework_descriptors = new List<RailSpaceWorkDescriptor>();
        public uint total_available_works;
    }

    public class AsyncSubscribeSpaceWorksResult : EventBase
    {
        public List<SpaceWorkID> success_ids = new List<SpaceWorkID>();
        public List<SpaceWorkID> failure_ids = new List<SpaceWorkID>();
        public bool subscribe;
    }

    public class AsyncVoteSpaceWorkResult : EventBase
    {
        public SpaceWorkID id = new SpaceWorkID();
    }

    public class RailUsersInfoData : EventBase
    {
        public List<PlayerPersonalInfo> user_info_list = new List<PlayerPersonalInfo>();
    }

    public class CreateBrowserResult : EventBase { }

    public class CloseBrowserResult : EventBase { }
}
