/*
 * Checks how TMCSteamManager hands achievement unlocks and integer stats to Steamworks'
 * SteamUserStats and stores them. Each test resets the manager's static request and
 * storage-pending flags and boots the title scene. It then calls the manager, runs a couple of
 * frames so a queued store can go through, and reads values back through SteamUserStats. Exact log
 * lines are counted to tell a real unlock or store apart from a call that sent nothing.
 */
using Steamworks;
using Xunit;

/// <summary>Achievements and stats, through TMCSteamManager on the owned Steam stand-in.</summary>
public class SteamStatsTests
{
    /// <summary>
    /// Boots as a fresh process would: TMCSteamManager's request and storage flags are statics that
    /// outlive the previous test's quit, and a new process starts them false.
    /// </summary>
    public static void BootFresh(string scene = "0-TitleScreen", System.Action content = null)
    {
        TMCSteamManager.s_statsRequested = false;
        TMCSteamManager.s_statStoragePending = false;
        Game.Boot(scene, frames: 10, content: content);
    }

    /// <summary>
    /// The &amp;&amp; makes a failed lookup and a locked achievement both read as false, so a true
    /// result means Steam knows the name and has it set.
    /// </summary>
    public static bool Achieved(TMCAchievementEnum id)
    {
        bool achieved;
        return SteamUserStats.GetAchievement(id.ToString(), out achieved) && achieved;
    }

    /// <summary>
    /// Matches whole log lines exactly, so an expected string must include any trailing text, such
    /// as the newline on the stats-received line.
    /// </summary>
    static int Count(string line)
    {
        return Game.Log.FindAll(l => l == line).Count;
    }

    [Fact]
    public void AnUnlockAndTheLifeStatAreStoredInSteam()
    {
        BootFresh();
        Assert.Contains("Log: Received stats and achievements from Steam\n", Game.Log);
        TMCSteamManager steam = Game.Managers.m_steamManager;
        // The stat is set from the player's maximum health plus ten, and the assertion below
        // expects that exact number back, so the manager must pass the value through unchanged.
        int maxLife = WorldManager.s_PlayerBody.GetMaxHealth() + 10;

        steam.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_LEAPOFFAITH);
        steam.SetIntStat("LIFE", maxLife);
        // Two frames give the manager's update the chance to carry out the pending store; every
        // check below depends on it.
        Game.Run(2);

        int life;
        Assert.True(Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_LEAPOFFAITH));
        Assert.True(SteamUserStats.GetStat("LIFE", out life));
        Assert.Equal(maxLife, life);
        // Exactly one store success after both an unlock and a stat change shows they went out
        // together in a single store.
        Assert.Equal(1, Count("Log: StoreStats - success"));
        Assert.Equal(1, Count("Log: Achievement 'TMC_ACHIEVEMENT_LEAPOFFAITH' unlocked!"));
        Assert.False(TMCSteamManager.s_statStoragePending);
    }

    [Fact]
    public void RepeatedAndIllegalUnlocksStoreNothing()
    {
        BootFresh();
        TMCSteamManager steam = Game.Managers.m_steamManager;
        steam.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_HELLHOUND);
        Game.Run(2);

        // A second unlock of a cached achievement sends nothing more.
        steam.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_HELLHOUND);
        // Checked with no frame run after the repeat call, so a false flag shows the call itself
        // queued no store.
        Assert.False(TMCSteamManager.s_statStoragePending);
        // A value the enum does not hold is refused.
        steam.UnlockAchievement((TMCAchievementEnum)13);
        Assert.False(TMCSteamManager.s_statStoragePending);
        Assert.Contains("Error: Illegal cheevo", Game.Log);
        // After two more frames both counts are still one: neither the repeat nor the refused
        // value caused a second unlock or store.
        Game.Run(2);
        Assert.Equal(1, Count("Log: Achievement 'TMC_ACHIEVEMENT_HELLHOUND' unlocked!"));
        Assert.Equal(1, Count("Log: StoreStats - success"));
    }

    [Fact]
    public void ClearingStatsRereadsTheCacheSoAnUnlockStoresAgain()
    {
        BootFresh();
        TMCSteamManager steam = Game.Managers.m_steamManager;
        steam.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_PASSENGER);
        steam.SetIntStat("LIFE", 120);
        Game.Run(2);

        // Clearing is expected to make the manager request stats from Steam again, which is why
        // the received line is counted twice below.
        steam.ClearStatsAndAchievements();
        Game.Run(2);
        int life;
        SteamUserStats.GetStat("LIFE", out life);
        Assert.Equal(0, life);
        Assert.False(Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_PASSENGER));
        Assert.Equal(2, Count("Log: Received stats and achievements from Steam\n"));

        // Because the cache was reread, this unlock of the same achievement is sent and logged a
        // second time, unlike the repeat in the previous test.
        steam.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_PASSENGER);
        Game.Run(2);
        Assert.True(Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_PASSENGER));
        Assert.Equal(2, Count("Log: Achievement 'TMC_ACHIEVEMENT_PASSENGER' unlocked!"));
    }
}
