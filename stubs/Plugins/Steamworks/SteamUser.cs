// Stand-in for the Steam client (Steamworks.NET): SteamUser, the signed-in user's Steam ID and licence.
namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamStandIn.s_owned ? SteamStandIn.s_steamId : 0);
        }

        // Licensed only for the owned game's app (the one the game named at start) and the signed-in user.
        public static EUserHasLicenseForAppResult UserHasLicenseForApp(CSteamID steamID, AppId_t appID)
        {
            bool licensed = SteamStandIn.s_owned && steamID.m_SteamID == SteamStandIn.s_steamId && appID.m_AppId == SteamAPI.s_appId;
            return licensed ? EUserHasLicenseForAppResult.k_EUserHasLicenseResultHasLicense : EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense;
        }
    }
}
