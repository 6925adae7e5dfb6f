// Stand-in for the Steam client (Steamworks.NET): SteamClient keeps the warning hook (the stand-in has no warnings to send it).
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamClient
    {
        internal static SteamAPIWarningMessageHook_t s_warningHook;

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            s_warningHook = pFunction;
        }
    }
}
