// Stands in for Steamworks.NET's SteamFriends, SteamUser, SteamUtils and SteamUserStats: a local
// user on this machine, signed in to the local workshop; no overlay to open; achievements kept in the user folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return Environment.UserName;
        }

        /// <summary>Online: the local user is signed in, and the workshop it reaches is the local one.</summary>
        public static EPersonaState GetPersonaState()
        {
            return EPersonaState.k_EPersonaStateOnline;
        }

        /// <summary>Only the local user is known on this machine; others answer "[unknown]".</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return steamIDFriend == SteamUser.GetSteamID() ? GetPersonaName() : "[unknown]";
        }

        /// <summary>There is no overlay here: nothing is opened.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }

        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID)
        {
        }
    }

    public static class SteamUser
    {
        /// <summary>The local user's id (account 1).</summary>
        public static CSteamID GetSteamID()
        {
            return CSteamID.FromAccount(1u);
        }

        public static bool BLoggedOn()
        {
            return false;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(480u);
        }
    }

    public static class SteamUserStats
    {
        private static HashSet<string> unlocked;

        private static string File_ { get { return Path.Combine(UnityEngine.UnityPlayer.UserFolder, "steam_achievements.txt"); } }

        private static HashSet<string> Unlocked
        {
            get
            {
                if (unlocked == null)
                {
                    unlocked = File.Exists(File_) ? new HashSet<string>(File.ReadAllLines(File_).Where(l => l.Length > 0)) : new HashSet<string>();
                }
                return unlocked;
            }
        }

        public static bool RequestCurrentStats()
        {
            unlocked = null;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Unlocked.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            Unlocked.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            Unlocked.Remove(pchName);
            return true;
        }

        /// <summary>Writes the achievement state to the user folder.</summary>
        public static bool StoreStats()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File_));
            File.WriteAllLines(File_, Unlocked.OrderBy(s => s, StringComparer.Ordinal));
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo) Unlocked.Clear();
            return StoreStats();
        }
    }
}
