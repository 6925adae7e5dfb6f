// Stand-in for the Steam client (Steamworks.NET): SteamFriends, the signed-in user's name and friends list.
namespace Steamworks
{
    public static class SteamFriends
    {
        private const ulong kFirstFriendId = 76561197960265728;

        public static string GetPersonaName()
        {
            return SteamStandIn.s_owned ? SteamStandIn.s_personaName : "";
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return SteamStandIn.s_owned ? SteamStandIn.s_friendNames.Length : 0;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return new CSteamID(kFirstFriendId + (ulong)iFriend);
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            ulong index = steamIDFriend.m_SteamID - kFirstFriendId;
            return SteamStandIn.s_owned && index < (ulong)SteamStandIn.s_friendNames.Length ? SteamStandIn.s_friendNames[index] : "";
        }

        // The stand-in has no overlay (see SteamUtils.IsOverlayEnabled), so no GameOverlayActivated_t follows.
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
        }
    }
}
