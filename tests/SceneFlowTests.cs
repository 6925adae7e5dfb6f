/*
 * Tests the flow between scenes: entry map, title, continue, new game, intro and the disclaimer.
 * Scene registers a builder that builds the named scene and then adds content such as TitleMenu or
 * Opening, so the menu and intro objects exist whenever Application.LoadLevel loads that scene.
 * Click drives the mouse through InputFeed at a button's screen position, and progress is created
 * with InitiateSave and then checked on disk with File.Exists.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Scene flow: entry map, title buttons, continue, new game and the intro.</summary>
public class SceneFlowTests
{
    /// <summary>The title scene's menu as its scene file holds it: marker, menu driver, buttons.</summary>
    static void TitleMenu()
    {
        GameScenes.Placeholder(new GameObject("MenuMarker"));
        new GameObject("MenuInput").AddComponent<MenuInput>();
        // The menu sequence and the fade object are handed to both buttons below.
        MainMenuSequence music = new GameObject("MainMenuSequence").AddComponent<MainMenuSequence>();
        PostAnimationFX fade = new GameObject("Fade").AddComponent<PostAnimationFX>();
        fade.ScreenMat = new Material(Shader.Find("Fade"));
        fade.IntensityCurve = new AnimationCurve();

        // The two buttons stand 2 m apart on x at z = 5, so the mouse lands on only one of them.
        NewGameButton newGame = Button<NewGameButton>("NewGame", -1f);
        newGame.LevelLoad = "1-IntroScene";
        newGame.m_BlackOutEffect = fade;
        newGame.m_MenuControl = music;
        ContinueButton continueButton = Button<ContinueButton>("Continue", 1f);
        continueButton.m_fadeScreen = fade;
        continueButton.m_menuControl = music;
    }

    /// <summary>The intro's opening: the movie canvas, its skip prompts and the effects it plays.</summary>
    static void Opening()
    {
        OpeningSceneFadeIn opening = new GameObject("Opening").AddComponent<OpeningSceneFadeIn>();
        // One object serves as both the effect and the player target.
        opening.EffectTarget = opening.PlayerTarget = new GameObject("EffectTarget");
        opening.BlackFX = GameScenes.Prefab<Transform>("BlackFX").gameObject;
        opening.FadeFX = GameScenes.Prefab<Transform>("FadeFX").gameObject;
        // Found by name, so the scene's Player must already exist; Scene builds the scene before
        // it runs this content.
        opening.Player = GameObject.Find("Player");
        opening.m_texture = new MovieTexture();
        opening.m_narrativeAction = new TMCNarrativeActionVO();
        opening.m_GamepadFill = new GameObject("GamepadFill").AddComponent<Image>();
        opening.m_keyboardFill = new GameObject("KeyboardFill").AddComponent<Image>();
        opening.m_gamepadSkip = new GameObject("GamepadSkip");
        opening.m_keyboardSkip = new GameObject("KeyboardSkip");
        // The movie canvas and image fields are set through SetField rather than assigned
        // directly.
        GameScenes.SetField(opening, "m_movieCanvas", new GameObject("MovieCanvas").AddComponent<Canvas>());
        RawImage movie = new GameObject("Movie").AddComponent<RawImage>();
        movie.gameObject.AddComponent<AudioSource>();
        GameScenes.SetField(opening, "m_movieUIImage", movie);
    }

    static T Button<T>(string name, float x) where T : MenuButton
    {
        GameObject button = GameScenes.Placeholder(new GameObject(name));
        button.transform.position = new Vector3(x, 0f, 5f);
        button.AddComponent<BoxCollider>();
        return button.AddComponent<T>();
    }

    /// <summary>Points the mouse at a button and clicks it, as the player does.</summary>
    static void Click(MenuButton button)
    {
        // Two frames let the new mouse position register before the button goes down for one frame
        // and then up.
        InputFeed.SetMousePosition(Camera.main.WorldToScreenPoint(button.transform.position));
        Game.Run(2);
        InputFeed.MouseButton(0, true);
        Game.Run(1);
        InputFeed.MouseButton(0, false);
    }

    static void Scene(string name, System.Action content)
    {
        // BuildScene runs first so the content can refer to the scene's objects.
        EngineHost.RegisterScene(name, () => { GameScenes.BuildScene(name); content(); });
    }

    [Fact]
    public void EntryMapWithoutProgressGoesToTheTitle()
    {
        // With no arguments the game starts from the entry map; with no progress saved it must
        // reach the title.
        Game.Boot();
        Game.RunUntil(() => Application.loadedLevelName == "0-TitleScreen");
    }

    [Fact]
    public void ContinueThenNewGameThroughTheIntro()
    {
        // A game saved in the overworld is the progress that continue picks up.
        Game.Boot("2-OverWorld", frames: 30);
        // InitiateSave returns true when the save starts.
        Assert.True(Game.Managers.m_SaveLoadManager.InitiateSave(true));
        float ratio;
        Game.RunUntil(() => !Game.Managers.m_SaveLoadManager.IsSaveLoadInProgress(out ratio));
        string progress = SaveLoadManager.GetProgressFileName();
        string overworld = SaveLoadManager.GetSceneFileName("2-OverWorld");
        Assert.True(File.Exists(progress) && File.Exists(overworld));

        // Both scenes are registered before the title is loaded, so their content is present once
        // they load.
        Scene("0-TitleScreen", TitleMenu);
        Scene("1-IntroScene", Opening);
        Application.LoadLevel("0-TitleScreen");
        Game.Run(30);
        ContinueButton continueButton = Object.FindObjectOfType<ContinueButton>();
        Assert.NotNull(continueButton);
        Click(continueButton);
        // Continue passes through the holding pen before reaching the overworld.
        Game.RunUntil(() => Application.loadedLevelName == "Utility-ContinueHoldingPen");
        Game.RunUntil(() => Application.loadedLevelName == "2-OverWorld");

        Application.LoadLevel("0-TitleScreen");
        Game.Run(30);
        Click(Object.FindObjectOfType<NewGameButton>());
        // A saved game exists, so the new game is confirmed first.
        Game.Run(60);
        Game.Press(KeyCode.Return);
        Game.RunUntil(() => Application.loadedLevelName == "1-IntroScene");
        // The opening removes the saved progress, so the new game starts without it.
        Game.RunUntil(() => !File.Exists(progress) && !File.Exists(overworld));
    }

    [Fact]
    public void TheDisclaimerClickRemovesTheProgressAndGoesToTheTitle()
    {
        ShowDisclaimer disclaimer = null;
        Game.Boot("2-OverWorld", frames: 30, content: () =>
        {
            // The disclaimer is added to the overworld, whose progress is then saved for it to
            // remove.
            disclaimer = new GameObject("Disclaimer").AddComponent<ShowDisclaimer>();
            disclaimer.m_ClickThrough = new GameObject("ClickThrough");
        });
        Assert.True(Game.Managers.m_SaveLoadManager.InitiateSave(true));
        float ratio;
        Game.RunUntil(() => !Game.Managers.m_SaveLoadManager.IsSaveLoadInProgress(out ratio));
        string progress = SaveLoadManager.GetProgressFileName();
        Assert.True(File.Exists(progress));

        // Clicks count only once the click-through prompt shows, four seconds in.
        Game.RunUntil(() => disclaimer.m_ClickThrough.activeSelf);
        InputFeed.MouseButton(0, true);
        Game.Run(1);
        InputFeed.MouseButton(0, false);
        Game.RunUntil(() => Application.loadedLevelName == "0-TitleScreen");
        // The click removed both the progress file and the overworld scene file.
        Assert.False(File.Exists(progress) || File.Exists(SaveLoadManager.GetSceneFileName("2-OverWorld")));
    }
}
