// Stand-in for the Steam client (Steamworks.NET): SteamUtils; no overlay is drawn into this engine stand-in, so it is never enabled.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static bool IsOverlayEnabled()
        {
            return false;
        }
    }
}
