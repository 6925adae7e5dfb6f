/*
 * Tests drive the level editor's shipping flow through EditorScene and check which game state
 * runs. They name states by EditorScene.State() and reach private fields and state buttons through
 * GameScenes.GetField. Finalize waits until button input is no longer inhibited, presses Ctrl+F
 * and waits for spectating. Click invokes a button held by a named state object and then runs
 * three frames. Each test builds tiles first, finalizes, then plays the hero's run through
 * success, death or a long dull stretch.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playtest, scoring, success, game over and the desktop.</summary>
public class PlaytestTests
{
    [Fact]
    public void FinalizeSpectatesTheHeroWhoseArrivalScoresTheGameAndShippingItLeadsToTheDesktop()
    {
        EditorScene.BootAndBuildTiles();
        // Ctrl+F finalizes the layout and starts spectating the demo hero, which must be active.
        EditorScene.Press(KeyCode.F, ctrl: true);
        Game.Run(2);
        Assert.Equal("TMCShippingGameStateSpectating", EditorScene.State());
        Assert.True(EditorScene.Game.m_demoHero.gameObject.activeSelf);
        // 60 frames of spectating give the second of play that the score of 6 below rests on.
        Game.Run(60);

        EditorScene.HeroReachesTheEnd();
        Assert.Equal("TMCShippingGameStateSuccess", EditorScene.State());
        // a second of play with the pacing meter between empty and full: no emotional time, score 6
        Assert.Equal(UtilityMethods.GetLocalizedString("SCORE") + ": 6/10", EditorScene.Layout.m_reviewScoreText.text);

        ((Button)GameScenes.GetField(GameScenes.GetField(EditorScene.Game, "m_gameStateSuccess"), "m_shipItButton")).onClick.Invoke();
        // Shipping asks for a layout name; confirming it moves to the desktop state, whose canvas
        // is given up to 1200 frames to show.
        EditorScene.ClickOK(EditorScene.Layout.m_nameLayoutScreen);
        Assert.Equal("TMCShippingGameStateDesktop", EditorScene.State());
        Game.RunUntil(() => ((GameObject)GameScenes.GetField(EditorScene.Game, "m_desktopCanvas")).activeSelf, 1200);
        Assert.True(WorldManager.s_playerInventory.m_playerHasFinishedGame);
        // Answering the incoming call plays the voicemail and the team call, then the credits roll.
        Game.RunUntil(() => ((GameObject)GameScenes.GetField(EditorScene.Game, "m_incomingCall")).activeSelf);
        Game.Press(KeyCode.Return);
        Game.RunUntil(() => EditorScene.Game.m_playerNameCredits.text == "Tester");

        // Desktop button 1 asks to go to the overworld, and answering yes loads it.
        EditorScene.Game.m_desktopButtonArray[1].onClick.Invoke();          // the overworld
        EditorScene.Answer(true);
        Game.RunUntil(() => Application.loadedLevelName == "2-OverWorld");
        EditorScene.AssertNoExceptions();
    }

    static void Click(string state, string button)
    {
        ((Button)GameScenes.GetField(GameScenes.GetField(EditorScene.Game, state), button)).onClick.Invoke();
        Game.Run(3);
    }

    static void Finalize()
    {
        // Ctrl+F is only sent once button input is no longer inhibited, so a finalize right after
        // returning to placement is not pressed while input is blocked.
        Game.RunUntil(() => !TMCInputManager.IsButtonInputInhibited());
        EditorScene.Press(KeyCode.F, ctrl: true);
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStateSpectating");
    }

    [Fact]
    public void DeathGivesGameOverAndTryAgainCancelOrRefusingSuccessReturnToCreaturePlacement()
    {
        EditorScene.BootAndBuildTiles();
        Finalize();
        Game.Run(30);
        BodyComponentNPC hero = EditorScene.Game.m_demoHero;
        // Damage equal to the hero's max health kills it, which leads to game over; try again
        // returns to placement with the hero back at full health.
        hero.TakeDamage(hero.GetMaxHealth(), null, DamageType.Melee);
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStateGameOver");
        Assert.True(EditorScene.Layout.m_gameOverCanvas.activeSelf);
        Click("m_gameStateGameOver", "m_tryAgainButton");
        Assert.Equal("TMCShippingGameStatePlacingCreatures", EditorScene.State());
        Assert.Equal(hero.GetMaxHealth(), hero.GetCurrentHealth());

        Finalize();
        // Cancel from spectating and Iterate from success also lead back to creature placement.
        Click("m_gameStateSpectating", "m_cancelSpectatorModeButton");
        Assert.Equal("TMCShippingGameStatePlacingCreatures", EditorScene.State());

        Finalize();
        EditorScene.HeroReachesTheEnd();
        Assert.Equal("TMCShippingGameStateSuccess", EditorScene.State());
        Click("m_gameStateSuccess", "m_iterateButton");
        Assert.Equal("TMCShippingGameStatePlacingCreatures", EditorScene.State());
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void InCodaModeTheHerosDeathEndsTheStreamAndLeadsToTheDesktopNotGameOver()
    {
        EditorScene.BootAndBuildTiles();
        // With the game marked finished, the stream icon on the desktop starts Coda's playthrough
        // of the shipped layout.
        WorldManager.s_playerInventory.m_playerHasFinishedGame = true;
        Button streamIcon;
        GameStream_ScreenCover cover = EditorScene.StreamCover(out streamIcon);
        object spectating = GameScenes.GetField(EditorScene.Game, "m_gameStateSpectating");
        // A narrative thread with one 2-second voice line is set as the spectating state's Coda
        // death line; its length sets how long spectating lasts after the hero dies.
        TMCNarrativeThread codaDeath = new TMCNarrativeThread { name = "CodaDeath" };
        codaDeath.m_actionSequence.Add(EditorScene.VO("CodaDeath", 2f));
        GameScenes.SetField(spectating, "m_codaDeathVO", codaDeath);
        // shipping the layout saves it and leads to the desktop, where the stream icon waits
        Finalize();
        EditorScene.HeroReachesTheEnd();
        Click("m_gameStateSuccess", "m_shipItButton");
        EditorScene.ClickOK(EditorScene.Layout.m_nameLayoutScreen);
        Game.RunUntil(() => ((GameObject)GameScenes.GetField(EditorScene.Game, "m_desktopCanvas")).activeSelf, 1200);

        streamIcon.onClick.Invoke();
        Game.Run(10);
        Assert.True(EditorScene.Game.m_codaIsPlayingGame);
        Assert.Equal(3, EditorScene.Placed("m_PlacedTiles"));        // the stream plays the saved layout, without the editor's canvas
        Assert.False(EditorScene.Layout.m_PlacementCanvas.activeSelf);
        Assert.True(cover.m_canvas.enabled && cover.m_anim.GetCurrentAnimatorStateInfo(0).IsName("CodaStream_Open"));
        // the open clip's events, then the fade clip's: the stream starts the playthrough
        cover.TextOn();
        cover.CoverActive();
        Assert.Equal(EditorScene.Layout.m_layoutGameTitle + "\n" + UtilityMethods.GetLocalizedString("EPISODE_1"), cover.m_gameTitleText.text);
        Assert.True(cover.m_anim.GetCurrentAnimatorStateInfo(0).IsName("CodaStream_Fade"));
        cover.EndFade();
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStateSpectating");
        Game.Run(200);
        Assert.False(EditorScene.Game.m_pacingUI.gameObject.activeSelf);

        BodyComponentNPC hero = EditorScene.Game.m_demoHero;
        hero.TakeDamage(hero.GetMaxHealth(), null, DamageType.Melee);
        // 90 frames after the hero's death the state is still spectating, and 60 frames later it
        // is the desktop, with the stream-ended text over the closing clip.
        Game.Run(90);                                   // the stay lasts Coda's death line (2 s), not the usual 3 s
        Assert.Equal("TMCShippingGameStateSpectating", EditorScene.State());
        Game.Run(60);
        Assert.Equal("TMCShippingGameStateDesktop", EditorScene.State());   // straight on, no GameOver between
        Assert.False(EditorScene.Game.m_codaIsPlayingGame);
        Assert.True(cover.m_canvas.enabled && cover.m_streamEndedText.enabled && cover.m_anim.GetCurrentAnimatorStateInfo(0).IsName("CodaStream_Close"));
        Assert.Equal(UtilityMethods.GetLocalizedString("STREAM_ENDED"), cover.m_streamEndedText.text);
        Game.RunUntil(() => ((GameObject)GameScenes.GetField(EditorScene.Game, "m_desktopCanvas")).activeSelf, 1200);
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void ADullPlaythroughEmptiesThePacingMeterAndScoresLow()
    {
        EditorScene.BootAndBuildTiles();
        Finalize();
        // with nothing exciting the meter falls from 50 to empty in about 5 s; the rest counts against
        Game.Run(720);
        EditorScene.HeroReachesTheEnd();
        Assert.Equal("TMCShippingGameStateSuccess", EditorScene.State());
        Assert.Equal(UtilityMethods.GetLocalizedString("SCORE") + ": 1/10", EditorScene.Layout.m_reviewScoreText.text);
        EditorScene.AssertNoExceptions();
    }
}
