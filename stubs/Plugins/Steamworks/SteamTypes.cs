// Stand-in for the Steam client (Steamworks.NET): the ID structs, callback structs and enums the game uses.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    /// <summary>
    /// Only two of Steam's result codes are named here, with their Steamworks values; Steam's other
    /// codes have no member.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }

    public enum EUserHasLicenseForAppResult
    {
        k_EUserHasLicenseResultHasLicense = 0,
        k_EUserHasLicenseResultDoesNotHaveLicense = 1
    }

    public enum EFriendFlags
    {
        k_EFriendFlagAll = 0xFFFF
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0
    }
}
