// Stands in for Steamworks.NET: the call results and callbacks the game waits for.
namespace Steamworks
{
    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
        public uint m_unTotalMatchingResults;
        public bool m_bCachedData;
    }

    public struct DownloadItemResult_t
    {
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
    }

    public struct RemoteStorageSubscribePublishedFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SetUserItemVoteResult_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public bool m_bVoteUp;
    }

    public struct GetUserItemVoteResult_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public bool m_bVotedUp;
        public bool m_bVotedDown;
        public bool m_bVoteSkipped;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public EWorkshopFileType m_eFileType;
        public AppId_t m_nCreatorAppID;
        public AppId_t m_nConsumerAppID;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
        public uint m_rtimeCreated;
        public uint m_rtimeUpdated;
        public ERemoteStoragePublishedFileVisibility m_eVisibility;
        public bool m_bBanned;
        public bool m_bTagsTruncated;
        public string m_rgchTags;
        public int m_nFileSize;
        public string m_pchFileName;
        public uint m_unVotesUp;
        public uint m_unVotesDown;
        public float m_flScore;
    }
}
