using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J19 playtest, scoring, success, game over and the desktop.</summary>
public class PlaytestTests
{
    [Fact]
    public void FinalizeSpectatesTheHeroWhoseArrivalScoresTheGameAndShippingItLeadsToTheDesktop()
    {
        EditorScene.BootAndBuildTiles();
        EditorScene.Press(KeyCode.F, ctrl: true);
        Game.Run(2);
        Assert.Equal("TMCShippingGameStateSpectating", EditorScene.State());
        Assert.True(EditorScene.Game.m_demoHero.gameObject.activeSelf);
        Game.Run(60);

        EditorScene.HeroReachesTheEnd();
        Assert.Equal("TMCShippingGameStateSuccess", EditorScene.State());
        // a second of play with the pacing meter between empty and full: no emotional time, score 6
        Assert.Equal(UtilityMethods.GetLocalizedString("SCORE") + ": 6/10", EditorScene.Layout.m_reviewScoreText.text);

        ((Button)GameScenes.GetField(GameScenes.GetField(EditorScene.Game, "m_gameStateSuccess"), "m_shipItButton")).onClick.Invoke();
        EditorScene.ClickOK(EditorScene.Layout.m_nameLayoutScreen);
        Assert.Equal("TMCShippingGameStateDesktop", EditorScene.State());
        Game.RunUntil(() => ((GameObject)GameScenes.GetField(EditorScene.Game, "m_desktopCanvas")).activeSelf, 1200);
        Assert.True(WorldManager.s_playerInventory.m_playerHasFinishedGame);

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
        hero.TakeDamage(hero.GetMaxHealth(), null, DamageType.Melee);
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStateGameOver");
        Assert.True(EditorScene.Layout.m_gameOverCanvas.activeSelf);
        Click("m_gameStateGameOver", "m_tryAgainButton");
        Assert.Equal("TMCShippingGameStatePlacingCreatures", EditorScene.State());
        Assert.Equal(hero.GetMaxHealth(), hero.GetCurrentHealth());

        Finalize();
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
