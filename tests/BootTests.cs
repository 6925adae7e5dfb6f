/*
 * Boots scenes through Game.Boot and checks the manager layer: the post-load events, the frame
 * counter, the Steam persona, time stoppers, app pause on focus loss, and the quit that follows a
 * failed licence check.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Boot and frame loop, and the licence check.</summary>
public class BootTests
{
    [Fact]
    public void BootWakesTheManagersAndTicksThem()
    {
        List<TMCPostLoadEvent> events = new List<TMCPostLoadEvent>();
        // The delegate is registered from the content callback, so it is in place when the
        // post-load events are raised during the 30 boot frames.
        Game.Boot("0-TitleScreen", frames: 30, content: () => Game.AtStart(
            () => Game.Managers.m_eventsManager.RegisterDelegatePostLoadEvents(e => events.Add(e))));

        Assert.NotNull(WorldManager.s_PlayerBody);
        Assert.Contains(TMCPostLoadEvent.FirstUpdate, events);
        Assert.Contains(TMCPostLoadEvent.EverythingFullyLoaded, events);
        // The counter is read after boot, so the next three frames must add exactly 3.
        ulong frames = Game.Managers.GetFrameCount();
        Game.Run(3);
        Assert.Equal(frames + 3, Game.Managers.GetFrameCount());
        Assert.Equal("Tester", Game.Managers.m_steamManager.GetPersonaName());
        Assert.Equal("76561190000000001", Game.Managers.m_steamManager.GetUserProfileID());
    }

    [Fact]
    public void TimeStoppersAndAppPauseStopTheWorld()
    {
        Game.Boot(frames: 30);
        // Any object can serve as a stopper key, and the same instance removes it.
        object stopper = new object();
        Game.Managers.AddTimeStopper(stopper);
        // A single registered stopper is enough to set timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.Managers.IsTimeStopped());
        Game.Managers.RemoveTimeStopper(stopper);
        // Removing the last stopper brings timeScale back to 1.
        Assert.Equal(1f, Time.timeScale);

        // Losing focus pauses app execution within the next frames, and regaining it resumes
        // execution.
        EngineHost.SetFocus(false);
        Game.Run(2);
        Assert.True(GlobalManagers.s_isAppExecutionPaused);
        EngineHost.SetFocus(true);
        Game.Run(2);
        Assert.False(GlobalManagers.s_isAppExecutionPaused);
    }

    [Fact]
    public void WithoutSteamTheLicenceCheckQuits()
    {
        // With owned false the licence check fails: a quit is requested and Time.frameCount stays
        // at 1, even though 10 frames were asked for.
        Game.Boot(owned: false, frames: 10);
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(1, Time.frameCount);
    }
}
