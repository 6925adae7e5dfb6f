// Stand-in for the Steam client (Steamworks.NET): SteamUserStats keeps the user's stats and achievements in memory.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();
        private static readonly Dictionary<string, int> s_intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> s_floatStats = new Dictionary<string, float>();
        private static readonly List<string> s_unlockedSinceStore = new List<string>();
        internal static bool s_received;

        // Stats can be read and written once RequestCurrentStats has delivered UserStatsReceived_t.
        private static bool Ready
        {
            get { return SteamAPI.s_initialized && s_received; }
        }

        /// <summary>
        /// Stats start empty and live only in memory; the received callback is queued through
        /// SteamAPI.Post instead of coming from Steam's servers.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.s_initialized)
            {
                return false;
            }
            UserStatsReceived_t received = new UserStatsReceived_t();
            received.m_nGameID = SteamAPI.s_appId;
            received.m_eResult = EResult.k_EResultOK;
            SteamAPI.Post(() =>
            {
                s_received = true;
                SteamAPI.Dispatch(received);
            });
            return true;
        }

        /// <summary>
        /// Here and in the Set and GetStat calls any name is accepted: an unknown achievement or
        /// stat reads as unset or 0 and the call returns true once ready, while Steam returns false
        /// for names not defined for the app.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (Ready)
            {
                s_achievements.TryGetValue(pchName, out pbAchieved);
            }
            return Ready;
        }

        public static bool SetAchievement(string pchName)
        {
            bool achieved;
            if (!Ready)
            {
                return false;
            }
            if (!s_achievements.TryGetValue(pchName, out achieved) || !achieved)
            {
                s_unlockedSinceStore.Add(pchName);
            }
            s_achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (Ready)
            {
                s_achievements[pchName] = false;
                s_unlockedSinceStore.Remove(pchName);
            }
            return Ready;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (Ready)
            {
                s_intStats.TryGetValue(pchName, out pData);
            }
            return Ready;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (Ready)
            {
                s_intStats[pchName] = nData;
            }
            return Ready;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (Ready)
            {
                s_floatStats[pchName] = fData;
            }
            return Ready;
        }

        // Sends UserStatsStored_t, and UserAchievementStored_t for each achievement unlocked since the last store.
        public static bool StoreStats()
        {
            if (!Ready)
            {
                return false;
            }
            ulong gameId = SteamAPI.s_appId;
            string[] unlocked = s_unlockedSinceStore.ToArray();
            s_unlockedSinceStore.Clear();
            SteamAPI.Post(() =>
            {
                UserStatsStored_t stored = new UserStatsStored_t();
                stored.m_nGameID = gameId;
                stored.m_eResult = EResult.k_EResultOK;
                SteamAPI.Dispatch(stored);
                foreach (string name in unlocked)
                {
                    UserAchievementStored_t achievement = new UserAchievementStored_t();
                    achievement.m_nGameID = gameId;
                    achievement.m_rgchAchievementName = name;
                    SteamAPI.Dispatch(achievement);
                }
            });
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamAPI.s_initialized)
            {
                return false;
            }
            s_intStats.Clear();
            s_floatStats.Clear();
            if (bAchievementsToo)
            {
                s_achievements.Clear();
                s_unlockedSinceStore.Clear();
            }
            return true;
        }

        internal static void ResetState()
        {
            s_achievements.Clear();
            s_intStats.Clear();
            s_floatStats.Clear();
            s_unlockedSinceStore.Clear();
            s_received = false;
        }
    }
}
