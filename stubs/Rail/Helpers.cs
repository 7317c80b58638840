// Stands in for the WeGame (rail) SDK: the player, system, DLC, users, browser, utils and
// achievement helpers, for the local player (online). DLCs answer not installed unless a test's own
// code lists them in RailDlcs.Installed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace rail
{
    /// <summary>The DLCs this machine owns: none, unless a test's own code adds one.</summary>
    public static class RailDlcs
    {
        public static readonly HashSet<ulong> Installed = new HashSet<ulong>();
    }

    public interface IRailPlayer
    {
        RailID GetRailID();
        RailResult GetPlayerName(out string name);
    }

    public interface IRailSystemHelper
    {
        RailSystemState GetPlatformSystemState();
    }

    public interface IRailDlcHelper
    {
        RailResult AsyncCheckAllDlcsStateReady(string user_data);
        bool IsDlcInstalled(RailDlcID dlc_id);
    }

    public interface IRailUsersHelper
    {
        RailResult AsyncGetUsersInfo(List<RailID> rail_ids, string user_data);
    }

    public interface IRailBrowser
    {
        void Close();
    }

    public interface IRailBrowserHelper
    {
        IRailBrowser AsyncCreateBrowser(string url, uint window_width, uint window_height, string user_data, CreateBrowserOptions options = null);
    }

    public interface IRailUtils
    {
        RailResult DirtyWordsFilter(string words, bool replace_sensitive, RailDirtyWordsCheckResult check_result);
    }

    public interface IRailPlayerAchievement
    {
        RailResult AsyncRequestAchievement(string user_data);
        RailResult HasAchieved(string name, out bool achieved);
        RailResult MakeAchievement(string name);
        RailResult AsyncStoreAchievement(string user_data);
    }

    public interface IRailAchievementHelper
    {
        IRailPlayerAchievement CreatePlayerAchievement(RailID player);
    }

    internal static class LocalUser
    {
        public static readonly RailID Id = new RailID(1UL);
        public static string Name { get { return Environment.UserName; } }
    }

    internal class RailPlayerImpl : IRailPlayer
    {
        public RailID GetRailID() { return new RailID(LocalUser.Id.id_); }

        public RailResult GetPlayerName(out string name)
        {
            name = LocalUser.Name;
            // The name is the operating-system user name, not a platform name.
            return RailResult.kSuccess;
        }
    }

    internal class RailSystemHelperImpl : IRailSystemHelper
    {
        /// <summary>Online: the local player reaches the stand-in's space works, as a signed-in player does.</summary>
        public RailSystemState GetPlatformSystemState() { return RailSystemState.kSystemStatePlatformOnline; }
    }

    internal class RailDlcHelperImpl : IRailDlcHelper
    {
        public RailResult AsyncCheckAllDlcsStateReady(string user_data)
        {
            // Answers success without checking any DLC, so IsDlcInstalled goes by
            // RailDlcs.Installed alone.
            rail_api.Queue(RAILEventID.kRailEventDlcCheckAllDlcsStateReadyResult, () => new CheckAllDlcsStateReadyResult { result = RailResult.kSuccess, user_data = user_data ?? "" });
            return RailResult.kSuccess;
        }

        public bool IsDlcInstalled(RailDlcID dlc_id)
        {
            return dlc_id != null && RailDlcs.Installed.Contains(dlc_id.id_);
        }
    }

    internal class RailUsersHelperImpl : IRailUsersHelper
    {
        /// <summary>Only the local user is known here; others come back with an empty name and kErrorNotFound.</summary>
        public RailResult AsyncGetUsersInfo(List<RailID> rail_ids, string user_data)
        {
            var ids = rail_ids == null ? new List<RailID>() : rail_ids.ToList();
            rail_api.Queue(RAILEventID.kRailClientSendUsersPersonalInfoResponse, () =>
            {
                var data = new RailUsersInfoData { result = RailResult.kSuccess, user_data = user_data ?? "" };
                foreach (var id in ids)
                {
                    bool me = id.id_ == LocalUser.Id.id_;
                    data.user_info_list.Add(new PlayerPersonalInfo { rail_id = new RailID(id.id_), rail_name = me ? LocalUser.Name : "", error_code = me ? RailResult.kSuccess : RailResult.kErrorNotFound });
                }
                return data;
            });
            return RailResult.kSuccess;
        }
    }

    /// <summary>No browser window can be shown here: the page is created and closed at once.</summary>
    internal class RailBrowserImpl : IRailBrowser
    {
        public void Close() { }
    }

    internal class RailBrowserHelperImpl : IRailBrowserHelper
    {
        public IRailBrowser AsyncCreateBrowser(string url, uint window_width, uint window_height, string user_data, CreateBrowserOptions options = null)
        {
            rail_api.Queue(RAILEventID.kRailCreateBrowserResult, () => new CreateBrowserResult { result = RailResult.kSuccess, user_data = user_data ?? "" });
            rail_api.Queue(RAILEventID.kRailCloseBrowserResult, () => new CloseBrowserResult { result = RailResult.kSuccess, user_data = user_data ?? "" });
            return new RailBrowserImpl();
        }
    }

    internal class RailUtilsImpl : IRailUtils
    {
        /// <summary>No word list ships with the stand-in: every text passes as clean, unchanged.</summary>
        public RailResult DirtyWordsFilter(string words, bool replace_sensitive, RailDirtyWordsCheckResult check_result)
        {
            if (check_result == null) return RailResult.kErrorInvalidParam;
            check_result.dirty_type = EnumRailDirtyWordsType.kRailDirtyWordsNone;
            check_result.replace_string = words ?? "";
            return RailResult.kSuccess;
        }
    }

    internal class RailAchievementHelperImpl : IRailAchievementHelper
    {
        /// <summary>
        /// The player argument is ignored. Every object holds the local user's achievements and
        /// starts empty until the event queued by AsyncRequestAchievement has run.
        /// </summary>
        public IRailPlayerAchievement CreatePlayerAchievement(RailID player) { return new RailPlayerAchievementImpl(); }
    }

    /// <summary>Achievements of the local user, kept in the user folder (rail_achievements.txt).</summary>
    internal class RailPlayerAchievementImpl : IRailPlayerAchievement
    {
        private HashSet<string> achieved = new HashSet<string>();

        private static string File_ { get { return Path.Combine(UnityEngine.UnityPlayer.UserFolder, "rail_achievements.txt"); } }

        public RailResult AsyncRequestAchievement(string user_data)
        {
            rail_api.Queue(RAILEventID.kRailEventAchievementPlayerAchievementReceived, () =>
            {
                achieved = File.Exists(File_) ? new HashSet<string>(File.ReadAllLines(File_).Where(l => l.Length > 0)) : new HashSet<string>();
                return new PlayerAchievementReceived { result = RailResult.kSuccess, user_data = user_data ?? "" };
            });
            return RailResult.kSuccess;
        }

        public RailResult HasAchieved(string name, out bool achievedNow)
        {
            achievedNow = achieved.Contains(name);
            return RailResult.kSuccess;
        }

        public RailResult MakeAchievement(string name)
        {
            achieved.Add(name);
            return RailResult.kSuccess;
        }

        public RailResult AsyncStoreAchievement(string user_data)
        {
            var snapshot = achieved.OrderBy(s => s, StringComparer.Ordinal).ToArray();
            rail_api.Queue(RAILEventID.kRailEventAchievementPlayerAchievementStored, () =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(File_));
                File.WriteAllLines(File_, snapshot);
                return new PlayerAchievementStored { result = RailResult.kSuccess, user_data = user_data ?? "" };
            });
            return RailResult.kSuccess;
        }
    }
}
