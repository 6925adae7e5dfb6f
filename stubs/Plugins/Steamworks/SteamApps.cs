// Stand-in for the Steam client (Steamworks.NET): SteamApps, whether the user is subscribed to (owns) the game.
namespace Steamworks
{
    public static class SteamApps
    {
        public static bool BIsSubscribed()
        {
            return SteamStandIn.s_owned;
        }
    }
}
