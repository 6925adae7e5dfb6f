using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SaveAndOptionsScene;

/// <summary>Options.</summary>
public class OptionsTests
{
    static string OptionsFile
    {
        get { return SaveFile("TMC.LocalOptions"); }
    }

    static Slider MasterVolume(Transform canvas)
    {
        return canvas.Find("PanelAudioOptions/MasterVolumeSlider").GetComponent<Slider>();
    }

    static bool ModalShown()
    {
        return Shown("ModalCanvas(Clone)");
    }

    [Fact]
    public void OkAppliesAndSavesTheOptionsWhichTheNextStartReads()
    {
        Boot("0-TitleScreen");
        Assert.Equal(1f, Game.Managers.m_options.m_masterVolume);
        Transform canvas = OpenOptions();
        MasterVolume(canvas).value = 0.4f;
        canvas.Find("PanelGameplayOptions/TutorialsCheckbox").GetComponent<Toggle>().isOn = false;
        Click(canvas, "OKButton");
        Game.Run(5);

        Assert.False(Shown("OptionsCanvas(Clone)"));
        Assert.Equal(0.4f, Game.Managers.m_options.m_masterVolume);
        Assert.Equal(0.4f, SECTR_AudioSystem.System.MasterBus.UserVolume);
        Assert.True(File.Exists(OptionsFile));

        // A new start of the scene reads the saved options.
        Application.LoadLevel("0-TitleScreen");
        Game.Run(10);
        Assert.Equal(0.4f, Game.Managers.m_options.m_masterVolume);
        Assert.False(Game.Managers.m_options.m_tutorials);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void LeavingWithChangesAsksFirstAndCancelRestores()
    {
        Boot("0-TitleScreen");
        TMCOptions options = Game.Managers.m_options;

        // Unchanged, Esc just leaves.
        Transform canvas = OpenOptions();
        Game.Press(KeyCode.Escape);
        Game.Run(2);
        Assert.False(ModalShown());
        Assert.False(Shown("OptionsCanvas(Clone)"));

        // Changed, Esc asks to save first: "no" leaves without saving.
        Game.Run(30);
        canvas = OpenOptions();
        MasterVolume(canvas).value = 0.2f;
        Game.Press(KeyCode.Escape);
        Game.Run(30);
        Assert.True(ModalShown());
        Game.Press(KeyCode.Escape);
        Game.Run(2);
        Assert.False(Shown("OptionsCanvas(Clone)"));
        Assert.Equal(1f, options.m_masterVolume);
        Assert.False(File.Exists(OptionsFile));

        // Opened again, the screen shows the options as they are; "yes" saves the change.
        Game.Run(30);
        canvas = OpenOptions();
        Assert.Equal(1f, MasterVolume(canvas).value);
        MasterVolume(canvas).value = 0.2f;
        Game.Press(KeyCode.Escape);
        Game.Run(30);
        Game.Press(KeyCode.Return);
        Game.Run(5);
        Assert.Equal(0.2f, options.m_masterVolume);
        Assert.True(File.Exists(OptionsFile));

        // Cancel, confirmed, drops the change.
        Game.Run(30);
        canvas = OpenOptions();
        MasterVolume(canvas).value = 0.7f;
        Click(canvas, "CancelButton");
        Game.Run(30);
        Assert.True(ModalShown());
        Game.Press(KeyCode.Return);
        Game.Run(5);
        Assert.False(Shown("OptionsCanvas(Clone)"));
        Assert.Equal(0.2f, options.m_masterVolume);
        Game.Run(30);
        canvas = OpenOptions();
        Assert.Equal(0.2f, MasterVolume(canvas).value);
        Click(canvas, "OKButton");
        Game.Run(5);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void WithoutAUsableFileTheDetectedDefaultsApply()
    {
        // A file older than the oldest supported options version is not read.
        Boot("0-TitleScreen");
        ES2Writer writer = ES2Writer.Create(OptionsFile);
        writer.Write("2015.4.27.3862", "kTMCSaveFileVersion");
        writer.Write(0.1f, "m_masterVolume");
        writer.Save();
        Application.LoadLevel("0-TitleScreen");
        Game.Run(40);

        // The display's largest 16:9 mode goes full screen, the next one windowed; 2 GB of video
        // memory with an unknown fill rate is medium quality: medium shadows, no vsync.
        TMCOptions options = Game.Managers.m_options;
        Assert.Equal(1f, options.m_masterVolume);
        Assert.Equal(SupportedLanguage.English, options.m_language);
        Assert.True(options.m_sixteenNineAspectRatio);
        Assert.Equal(new[] { 1920, 1080, 1600, 900 }, new[] { options.m_screenWidthFull, options.m_screenHeightFull, options.m_screenWidthWindowed, options.m_screenHeightWindowed });
        Assert.Equal(TMCOptions.ShadowQualityLevel.Medium, options.m_shadowQuality);
        Assert.Equal(2, QualitySettings.shadowCascades);
        Assert.Equal(0, QualitySettings.vSyncCount);

        // The audio panel's default button puts its sliders back to the defaults.
        Transform canvas = OpenOptions();
        MasterVolume(canvas).value = 0.3f;
        Click(canvas, "PanelAudioOptions/DefaultButton");
        Assert.Equal(1f, MasterVolume(canvas).value);
        Click(canvas, "OKButton");
        Game.Run(5);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }
}
