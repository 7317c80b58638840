// Stands in for the WeGame (rail) SDK: results, event ids and the space-work enums the game names.
using System;

namespace rail
{
    public enum RailResult
    {
        kSuccess = 0,
        kFailure = 1,
        kErrorInvalidParam = 2,
        kErrorNotFound = 3,
        kErrorAccessDenied = 4,
        kErrorTooLarge = 5,
    }

    public enum RAILEventID
    {
        kRailEventDlcCheckAllDlcsStateReadyResult = 1,
        kRailEventAchievementPlayerAchievementReceived,
        kRailEventAchievementPlayerAchievementStored,
        kSpaceWorkSyncCallBackEvent,
        kSpaceWorkUpdateMetadataEvent,
        kSpaceWorkSearchSpaceWorksEvent,
        kSpaceWorkQuerySpaceWorksResult,
        kSpaceWorkQueryMySubscribedSpaceWorksResult,
        kSpaceWorkSetSpaceWorkSubscribedEvent,
        kSpaceWorkVoteSpaceWorkEvent,
        kRailClientSendUsersPersonalInfoResponse,
        kRailCreateBrowserResult,
        kRailCloseBrowserResult,
    }

    public enum RailSystemState
    {
        kSystemStateUnknown = 0,
        kSystemStatePlatformOnline = 1,
        kSystemStatePlatformOffline = 2,
    }

    public enum EnumRailSpaceWorkType
    {
        kNone = 0,
        kItem = 1,
        kGameMap = 2,
    }

    public enum EnumRailSpaceWorkOrderBy
    {
        kOrderByLastUpdated = 0,
        kRailSpaceWorkOrderByLastUpdateTime = 0,
        kRailSpaceWorkOrderByDownloadCount = 1,
        kRailSpaceWorkOrderByScore = 2,
    }

    public enum EnumRailSpaceWorkShareLevel
    {
        kPublic = 0,
        kFriendsOnly = 1,
        kPrivate = 2,
    }

    /// <summary>The local user's vote on a work; up votes rank above down votes.</summary>
    public enum EnumRailSpaceWorkVoteValue
    {
        kNoVote = 0,
        kVotedDown = 2,
        kVotedUp = 3,
    }

    [Flags]
    public enum EnumRailSpaceWorkState
    {
        kNone = 0,
        kDownloaded = 1,
        kNeedsSync = 2,
        kDownloading = 4,
        kUploading = 8,
    }

    public enum EnumRailDirtyWordsType
    {
        kRailDirtyWordsNone = 0,
        kNone = 0,
        kRailDirtyWordsNormal = 1,
    }
}
