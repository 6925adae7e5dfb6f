/*
 * Wraps Steamworks.NET for the game. A lazily created singleton checks the Steam binaries,
 * relaunches through Steam or falls back to a dev mode when launch checks fail, and records the
 * user's persona name and profile ID. Achievement and stat changes are written to Steam locally
 * and flagged in s_statStoragePending. UpdateSteamManager, which the caller must invoke
 * repeatedly, runs Steam callbacks, requests current stats once and then stores pending changes.
 * Stats-received callbacks refresh the local achieved flags, so unlock and clear calls only reach
 * Steam when the cached state differs, and every Steam call is skipped unless SteamAPI.Init
 * succeeded.
 */
using System;
using System.Text;
using Steamworks;
using UnityEngine;

public class TMCSteamManager
{
	/// <summary>
	/// Local cache of one achievement's unlocked state; the name used with Steam is the enum
	/// member's ToString().
	/// </summary>
	private class TMCAchievement
	{
		public TMCAchievementEnum m_eAchievementID;

		public bool m_bAchieved;

		public TMCAchievement(TMCAchievementEnum achievementID)
		{
			m_eAchievementID = achievementID;
			m_bAchieved = false;
		}
	}

	/// <summary>
	/// Set by OnSteamOverlayActivated and reset to false only when a new instance is created.
	/// </summary>
	public static bool s_isOverlayActive = false;

	/// <summary>
	/// True once RequestCurrentStats has returned true; while false, UpdateSteamManager keeps
	/// re-requesting and holds back StoreStats.
	/// </summary>
	public static bool s_statsRequested = false;

	/// <summary>
	/// Set by every local achievement or stat change. UpdateSteamManager clears it only when
	/// StoreStats returns true, so a failed store is retried on the next update.
	/// </summary>
	public static bool s_statStoragePending = false;

	private static TMCSteamManager s_instance = null;

	private static AppId_t s_TMCSteamAppID = new AppId_t(323380u);

	private TMCAchievement[] m_Achievements;

	private string m_steamStatus = "Uninitialized";

	private string m_userPersonaName = "OfflineDev";

	private string m_userProfileID = "UnknownProfile";

	/// <summary>
	/// These callback objects are kept in fields so the registrations made in OneTimeSetup stay
	/// referenced for the manager's lifetime.
	/// </summary>
	private Callback<GameOverlayActivated_t> m_steamOverlayActivated;

	private Callback<UserStatsReceived_t> m_userStatsReceived;

	private Callback<UserStatsStored_t> m_userStatsStored;

	private Callback<UserAchievementStored_t> m_userAchievementStored;

	/// <summary>
	/// True only when SteamAPI.Init succeeded; it gates every Steam call below, including Shutdown.
	/// </summary>
	private bool m_bInitialized;

	private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	/// <summary>
	/// Builds and sets up the singleton on first call; after ShutDownSteamManager clears
	/// s_instance, the next call creates and initialises a fresh one.
	/// </summary>
	public static TMCSteamManager EnsureInstance()
	{
		if (s_instance == null)
		{
			s_isOverlayActive = false;
			s_instance = new TMCSteamManager();
			s_instance.OneTimeSetup();
		}
		return s_instance;
	}

	public string GetPersonaName()
	{
		return m_userPersonaName;
	}

	public string GetUserProfileID()
	{
		return m_userProfileID;
	}

	private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}

	private void OneTimeSetup()
	{
		// One cache entry per enum member; the cast of index i assumes the enum's values run from
		// 0 to count-1.
		int num = Enum.GetValues(typeof(TMCAchievementEnum)).Length;
		m_Achievements = new TMCAchievement[num];
		for (int i = 0; i < num; i++)
		{
			m_Achievements[i] = new TMCAchievement((TMCAchievementEnum)i);
		}
		if (!Packsize.Test())
		{
			UtilityMethods.Error("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
		}
		if (!DllCheck.Test())
		{
			UtilityMethods.Error("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
		}
		// The relaunch check runs only in built players.
		if (!Application.isEditor)
		{
			try
			{
				if (SteamAPI.RestartAppIfNecessary(s_TMCSteamAppID))
				{
					// Outside the editor, OnDRMFail(false) always exits, so this process ends
					// while Steam relaunches the game.
					OnDRMFail(false);
					return;
				}
			}
			catch (DllNotFoundException ex)
			{
				UtilityMethods.Error("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + ex);
				Application.Quit();
				return;
			}
		}
		// On failure, OnDRMFail(true) may let a dev run continue with the offline persona, but
		// m_bInitialized stays false and all Steam calls are skipped.
		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized)
		{
			m_steamStatus = "Steam initialization failed, Boss. Looks like you got past that, somehow.";
			OnDRMFail(true);
			return;
		}
		if (SteamAPI.IsSteamRunning())
		{
			m_userPersonaName = SteamFriends.GetPersonaName();
			m_steamStatus = "Steam user detected: " + m_userPersonaName;
			CSteamID steamID = SteamUser.GetSteamID();
			m_userProfileID = steamID.ToString();
			m_steamStatus = m_steamStatus + "\nSteamID: " + m_userProfileID;
			bool flag = SteamApps.BIsSubscribed();
			m_steamStatus = m_steamStatus + "\nSubscribed: " + flag.ToString();
			EUserHasLicenseForAppResult eUserHasLicenseForAppResult = SteamUser.UserHasLicenseForApp(steamID, s_TMCSteamAppID);
			m_steamStatus = m_steamStatus + " (" + eUserHasLicenseForAppResult.ToString() + ")";
			UtilityMethods.Log(m_steamStatus);
			// Callbacks are registered only for subscribed users; otherwise OnDRMFail decides
			// whether the game continues.
			if (flag)
			{
				m_steamOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnSteamOverlayActivated);
				m_userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
				m_userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
				m_userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
			}
			else
			{
				OnDRMFail(true);
			}
		}
		else
		{
			m_steamStatus = "Anomalous usage detected.";
			UtilityMethods.Log(m_steamStatus);
			OnDRMFail(true);
		}
		// Reached whenever Init succeeded, including the unsubscribed and Steam-not-running paths
		// that OnDRMFail let through.
		if (m_SteamAPIWarningMessageHook == null)
		{
			m_SteamAPIWarningMessageHook = SteamAPIDebugTextHook;
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
		// Editor runs always report this profile ID, replacing any Steam ID read above.
		if (Application.isEditor)
		{
			m_userProfileID = "TMCEditor";
		}
	}

	private void OnSteamOverlayActivated(GameOverlayActivated_t pCallback)
	{
		// m_bActive is a byte, so any nonzero value means the overlay opened.
		s_isOverlayActive = 0 != pCallback.m_bActive;
	}

	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		// Ignores callbacks that arrive before a successful Init or that carry another app's ID.
		if (!m_bInitialized || s_TMCSteamAppID.m_AppId != pCallback.m_nGameID)
		{
			return;
		}
		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
			Debug.Log("Received stats and achievements from Steam\n");
			TMCAchievement[] achievements = m_Achievements;
			foreach (TMCAchievement tMCAchievement in achievements)
			{
				// Steam's unlocked state is written straight into the cache entry; an unknown name
				// only logs a warning and the loop continues.
				if (!SteamUserStats.GetAchievement(tMCAchievement.m_eAchievementID.ToString(), out tMCAchievement.m_bAchieved))
				{
					Debug.LogWarning(string.Concat("SteamUserStats.GetAchievement failed for Achievement ", tMCAchievement.m_eAchievementID, "\nIs it registered in the Steam Partner site?"));
				}
			}
			int pData;
			SteamUserStats.GetStat("LIFE", out pData);
		}
		else
		{
			Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
		}
	}

	public bool IsSteamInitialized()
	{
		return m_bInitialized;
	}

	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		if (!m_bInitialized || s_TMCSteamAppID.m_AppId != pCallback.m_nGameID)
		{
			return;
		}
		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
			Debug.Log("StoreStats - success");
		}
		else if (pCallback.m_eResult == EResult.k_EResultInvalidParam)
		{
			Debug.Log("StoreStats - some failed to validate");
			UserStatsReceived_t uSR = default(UserStatsReceived_t);
			uSR.m_eResult = EResult.k_EResultOK;
			uSR.m_nGameID = s_TMCSteamAppID.m_AppId;
			OnUserStatsReceived(uSR);
		}
		else
		{
			Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
		}
	}

	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		if (m_bInitialized && s_TMCSteamAppID.m_AppId == pCallback.m_nGameID)
		{
			// A zero max progress marks a full unlock; otherwise the event reports progress toward
			// one.
			if (pCallback.m_nMaxProgress == 0)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}

	public void ClearStatsAndAchievements()
	{
		if (m_bInitialized)
		{
			// The true argument also resets achievements. RequestCurrentStats then reloads Steam's
			// state, and OnUserStatsReceived resets the local cache from it.
			SteamUserStats.ResetAllStats(true);
			s_statsRequested = SteamUserStats.RequestCurrentStats();
		}
	}

	public void UnlockAchievement(TMCAchievementEnum achievementID)
	{
		// The dev notice is queued even when Steam isn't initialised, so achievement triggers can
		// be traced in offline dev runs.
		if (DebugConsoleScript.IsInDEVMode())
		{
			string text = "[DEVMODE] Achievement Triggered: " + achievementID;
			GlobalManagers.GetInstance().m_screenManager.QueueInfo(text);
		}
		if (!m_bInitialized)
		{
			return;
		}
		int num = m_Achievements.Length;
		TMCAchievement tMCAchievement = null;
		for (int i = 0; i < num; i++)
		{
			TMCAchievement tMCAchievement2 = m_Achievements[i];
			if (tMCAchievement2.m_eAchievementID == achievementID)
			{
				tMCAchievement = tMCAchievement2;
				break;
			}
		}
		// Reachable only for a value outside the cached range, such as an integer cast to the
		// enum.
		if (tMCAchievement == null)
		{
			Debug.LogError("Illegal cheevo");
		}
		else if (!tMCAchievement.m_bAchieved)
		{
			tMCAchievement.m_bAchieved = true;
			// Concatenating with string.Empty yields the member name, the same key
			// OnUserStatsReceived reads with.
			SteamUserStats.SetAchievement(achievementID + string.Empty);
			s_statStoragePending = true;
		}
	}

	public void ClearAchievement(TMCAchievementEnum achievementID)
	{
		if (!m_bInitialized)
		{
			return;
		}
		int num = m_Achievements.Length;
		TMCAchievement tMCAchievement = null;
		for (int i = 0; i < num; i++)
		{
			TMCAchievement tMCAchievement2 = m_Achievements[i];
			if (tMCAchievement2.m_eAchievementID == achievementID)
			{
				tMCAchievement = tMCAchievement2;
				break;
			}
		}
		if (tMCAchievement == null)
		{
			Debug.LogError("Illegal cheevo");
		}
		else if (tMCAchievement.m_bAchieved)
		{
			tMCAchievement.m_bAchieved = false;
			SteamUserStats.ClearAchievement(achievementID + string.Empty);
			s_statStoragePending = true;
		}
	}

	public void SetIntStat(string statID, int statValue)
	{
		if (m_bInitialized)
		{
			// Only changes Steam's local copy; the value reaches the server when
			// UpdateSteamManager's StoreStats call succeeds.
			SteamUserStats.SetStat(statID, statValue);
			s_statStoragePending = true;
		}
	}

	public void SetFloatStat(string statID, float statValue)
	{
		if (m_bInitialized)
		{
			SteamUserStats.SetStat(statID, statValue);
			s_statStoragePending = true;
		}
	}

	public string GetSteamStatus()
	{
		return m_steamStatus;
	}

	private void OnDRMFail(bool steamAppIDTxtDetected)
	{
		// The caller's flag counts only if the debug console allows the override, while the editor
		// always keeps running.
		bool flag = steamAppIDTxtDetected && DebugConsoleScript.AllowSteamAppIDTxtOverride();
		if (flag || Application.isEditor)
		{
			m_steamStatus = "Dev is running without Steam. Fake Steam Persona Name assigned: " + GetPersonaName();
			UtilityMethods.Log(m_steamStatus);
		}
		else
		{
			UtilityMethods.Log("Application quit because the proper credentials were not detected");
			UtilityMethods.ExitApplication();
		}
	}

	public void ShutDownSteamManager()
	{
		// s_instance is cleared even when Init never succeeded, so EnsureInstance can rebuild;
		// Shutdown is skipped in that case.
		s_instance = null;
		if (m_bInitialized)
		{
			SteamAPI.Shutdown();
		}
	}

	public void UpdateSteamManager()
	{
		if (m_bInitialized)
		{
			SteamAPI.RunCallbacks();
			// Each update makes at most one of the two calls, and storing waits until the stats
			// request has succeeded.
			if (!s_statsRequested)
			{
				s_statsRequested = SteamUserStats.RequestCurrentStats();
			}
			else if (s_statStoragePending)
			{
				s_statStoragePending = !SteamUserStats.StoreStats();
			}
		}
	}
}
