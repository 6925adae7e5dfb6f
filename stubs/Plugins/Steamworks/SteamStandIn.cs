// Stand-in for the Steam client (Steamworks.NET): TEST-ONLY switch that makes the stand-in own the game.
// By default the stand-in refuses (not started by Steam, not running, not subscribed, Init fails).
// Only a test's own call to SetOwned changes that; nothing in host/ or src/ may call this class.
namespace Steamworks
{
    public static class SteamStandIn
    {
        internal static bool s_owned;
        internal static string s_personaName = "";
        internal static ulong s_steamId;
        internal static string[] s_friendNames = new string[0];

        // TEST-ONLY: the signed-in user (name, Steam ID, friends' names) owns the game.
        public static void SetOwned(string personaName, ulong steamId, params string[] friendNames)
        {
            s_owned = true;
            s_personaName = personaName;
            s_steamId = steamId;
            s_friendNames = friendNames;
        }

        // TEST-ONLY: back to refusing, with no stats, achievements, callbacks or pending results.
        public static void Reset()
        {
            s_owned = false;
            s_personaName = "";
            s_steamId = 0;
            s_friendNames = new string[0];
            SteamAPI.ResetState();
            SteamUserStats.ResetState();
        }
    }
}
