// Stands in for Steamworks.NET: the handle and id types.
using System;

namespace Steamworks
{
    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0u);
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object obj) { return obj is AppId_t o && Equals(o); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
        public static bool operator ==(AppId_t a, AppId_t b) { return a.m_AppId == b.m_AppId; }
        public static bool operator !=(AppId_t a, AppId_t b) { return a.m_AppId != b.m_AppId; }
    }

    public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
    {
        public static readonly PublishedFileId_t Invalid = new PublishedFileId_t(0UL);
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
        public bool Equals(PublishedFileId_t other) { return m_PublishedFileId == other.m_PublishedFileId; }
        public override bool Equals(object obj) { return obj is PublishedFileId_t o && Equals(o); }
        public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
        public override string ToString() { return m_PublishedFileId.ToString(); }
        public static bool operator ==(PublishedFileId_t a, PublishedFileId_t b) { return a.m_PublishedFileId == b.m_PublishedFileId; }
        public static bool operator !=(PublishedFileId_t a, PublishedFileId_t b) { return a.m_PublishedFileId != b.m_PublishedFileId; }
    }

    public struct UGCQueryHandle_t : IEquatable<UGCQueryHandle_t>
    {
        public static readonly UGCQueryHandle_t Invalid = new UGCQueryHandle_t(ulong.MaxValue);
        public ulong m_UGCQueryHandle;
        public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }
        public bool Equals(UGCQueryHandle_t other) { return m_UGCQueryHandle == other.m_UGCQueryHandle; }
        public override bool Equals(object obj) { return obj is UGCQueryHandle_t o && Equals(o); }
        public override int GetHashCode() { return m_UGCQueryHandle.GetHashCode(); }
        public override string ToString() { return m_UGCQueryHandle.ToString(); }
        public static bool operator ==(UGCQueryHandle_t a, UGCQueryHandle_t b) { return a.m_UGCQueryHandle == b.m_UGCQueryHandle; }
        public static bool operator !=(UGCQueryHandle_t a, UGCQueryHandle_t b) { return a.m_UGCQueryHandle != b.m_UGCQueryHandle; }
    }

    /// <summary>
    /// ToString is not overridden, so this stub prints the type name instead of the handle's
    /// number, unlike Steamworks.NET, which prints the number.
    /// </summary>
    public struct UGCUpdateHandle_t : IEquatable<UGCUpdateHandle_t>
    {
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(ulong.MaxValue);
        public ulong m_UGCUpdateHandle;
        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
        public bool Equals(UGCUpdateHandle_t other) { return m_UGCUpdateHandle == other.m_UGCUpdateHandle; }
        public override bool Equals(object obj) { return obj is UGCUpdateHandle_t o && Equals(o); }
        public override int GetHashCode() { return m_UGCUpdateHandle.GetHashCode(); }
        public static bool operator ==(UGCUpdateHandle_t a, UGCUpdateHandle_t b) { return a.m_UGCUpdateHandle == b.m_UGCUpdateHandle; }
        public static bool operator !=(UGCUpdateHandle_t a, UGCUpdateHandle_t b) { return a.m_UGCUpdateHandle != b.m_UGCUpdateHandle; }
    }

    /// <summary>
    /// ToString is not overridden here either, so a call handle prints as its type name rather than
    /// its number, as Steamworks.NET would print it.
    /// </summary>
    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0UL);
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
        public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
        public override bool Equals(object obj) { return obj is SteamAPICall_t o && Equals(o); }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall == b.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall != b.m_SteamAPICall; }
    }

    public struct AccountID_t
    {
        public uint m_AccountID;
        public AccountID_t(uint value) { m_AccountID = value; }
    }

    /// <summary>A 64-bit Steam id: the account id in the low 32 bits of an individual public account.</summary>
    public struct CSteamID : IEquatable<CSteamID>
    {
        private const ulong IndividualBase = 76561197960265728UL;
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public AccountID_t GetAccountID() { return new AccountID_t((uint)(m_SteamID & 0xFFFFFFFFUL)); }
        public static CSteamID FromAccount(uint account) { return new CSteamID(IndividualBase + account); }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object obj) { return obj is CSteamID o && Equals(o); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
    }
}
