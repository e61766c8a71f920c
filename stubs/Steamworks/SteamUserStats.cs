// Stand-in for Steamworks.NET's SteamUserStats: achievements are recorded in memory and printed when stored.
using System.Collections.Generic;

namespace Steamworks {
    public static class SteamUserStats {
        /// The achievements unlocked in this run (host/test hook).
        public static readonly HashSet<string> achieved = new HashSet<string>();
        private static readonly List<string> pending = new List<string>();

        public static bool GetAchievement(string pchName, out bool pbAchieved) {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName) {
            if (achieved.Add(pchName)) pending.Add(pchName);
            return true;
        }

        public static bool StoreStats() {
            foreach (string name in pending) System.Console.WriteLine("[achievement] " + name);
            pending.Clear();
            return true;
        }
    }
}
