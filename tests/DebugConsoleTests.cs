using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Debug console and the 0-4-5-1 key sequence, in this shipping configuration.</summary>
public class DebugConsoleTests
{
    /// <summary>
    /// The title scene holding the debug console object, as a scene file would, on a fresh
    /// process: the sequence's progress is a static that a new process starts at 0, not entered.
    /// </summary>
    static DebugConsoleScript BootWithConsole()
    {
        foreach (string field in new[] { "s_fahrenheitSequenceCounter", "s_fahrenheitSequenceHasBeenEntered" })
        {
            FieldInfo f = typeof(DebugConsoleScript).GetField(field, BindingFlags.Static | BindingFlags.NonPublic);
            f.SetValue(null, f.FieldType == typeof(int) ? (object)0 : false);
        }
        SteamStatsTests.BootFresh(content: () => new GameObject("DebugConsole").AddComponent<DebugConsoleScript>());
        return DebugConsoleScript.s_instance;
    }

    static void Press(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            InputFeed.KeyDown(key);
            Game.Run(1);
            InputFeed.KeyUp(key);
            Game.Run(1);
        }
    }

    static bool Unlocked()
    {
        return SteamStatsTests.Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_0451);
    }

    [Fact]
    public void TypingTheSequenceUnlocksThe0451Achievement()
    {
        BootWithConsole();
        Press(KeyCode.Alpha0, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha1);
        Game.Run(2);
        Assert.True(Unlocked(), string.Join("\n", Game.Log));
        Assert.Empty(Game.Exceptions());
        Assert.Contains("Log: Achievement 'TMC_ACHIEVEMENT_0451' unlocked!", Game.Log);
    }

    [Fact]
    public void AWrongKeyResetsTheSequenceAndTheConsoleStaysShut()
    {
        BootWithConsole();
        // A wrong key at the first step is waited out; after it the sequence starts over.
        Press(KeyCode.X, KeyCode.Alpha0, KeyCode.Alpha4, KeyCode.X, KeyCode.Alpha5, KeyCode.Alpha1);
        Game.Run(2);
        Assert.False(Unlocked());

        // The shipping build keeps the console off: the console key and a typed command do nothing.
        Press(KeyCode.BackQuote, KeyCode.G, KeyCode.O, KeyCode.D, KeyCode.Return);
        Assert.False(DebugConsoleScript.s_ConsoleOn);
        Assert.False(DebugConsoleScript.s_GodPlayerMode);
        Assert.Equal(1f, Time.timeScale);

        // Keypad digits count as the top row's.
        Press(KeyCode.Keypad0, KeyCode.Keypad4, KeyCode.Keypad5, KeyCode.Keypad1);
        Game.Run(2);
        Assert.True(Unlocked());
    }
}
