using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J456Scene;

/// <summary>J6 input mapping and rebinding.</summary>
public class InputMappingTests : IDisposable
{
    // The mappings are static, as in the game; each test puts the defaults back for the next.
    public void Dispose()
    {
        foreach (TMCInputMapping mapping in new[] { TMCInputManager.s_inputMappingJump, TMCInputManager.s_inputMappingFrob, TMCInputManager.s_inputMappingMap })
        {
            mapping.ResetToDefault(true);
            mapping.ResetToDefault(false);
        }
    }

    /// <summary>Options, then the controls panel's bindings button: the bindings screen for that device.</summary>
    static Transform OpenBindings(string button)
    {
        Transform options = OpenOptions();
        Click(options, button);
        Game.Run(30);
        Assert.False(Shown("OptionsCanvas(Clone)"));
        return Canvas("BindingsCanvas(Clone)");
    }

    static Text Row(Transform bindings, string row)
    {
        return bindings.Find("BindingsPanel/" + row + "/Button/Text").GetComponent<Text>();
    }

    /// <summary>Clicks a row's button, waits out the click inhibition, then presses the key.</summary>
    static void Rebind(Transform bindings, string row, KeyCode key)
    {
        Click(bindings, "BindingsPanel/" + row + "/Button");
        Assert.Equal("???", Row(bindings, row).text);
        Game.Run(30);
        Press(key);
        Game.Run(30);
    }

    static bool Held(KeyCode key, Func<bool> attempt)
    {
        InputFeed.KeyDown(key);
        Game.Run(1);
        bool answered = attempt();
        InputFeed.KeyUp(key);
        Game.Run(1);
        return answered;
    }

    [Fact]
    public void AReboundKeyIsAnsweredSavedAndReadBack()
    {
        Boot("0-TitleScreen");
        Assert.True(Held(KeyCode.Space, () => TMCInputManager.IsAttemptingJump(true)));
        Transform bindings = OpenBindings("PanelControlsOptions/PanelKeyboardOptions/KeyBindingsButton");
        Rebind(bindings, "JumpLabel", KeyCode.J);
        Assert.Equal("J", Row(bindings, "JumpLabel").text);
        Click(bindings, "BackButton");
        Game.Run(30);
        Click(Canvas("OptionsCanvas(Clone)"), "OKButton");
        Game.Run(30);

        Assert.True(Held(KeyCode.J, () => TMCInputManager.IsAttemptingJump(true)));
        Assert.False(Held(KeyCode.Space, () => TMCInputManager.IsAttemptingJump(true)));
        Assert.Equal(KeyCode.J, ES2Reader.Create(SaveFile("TMC.LocalOptions")).Read<KeyCode>("s_inputMappingJump.m_keyCode"));

        // A fresh process starts from the default key; the next start reads the saved one.
        TMCInputManager.s_inputMappingJump.ResetToDefault(true);
        Application.LoadLevel("0-TitleScreen");
        Game.Run(40);
        Assert.Equal(KeyCode.J, TMCInputManager.s_inputMappingJump.GetCurrentKeyCode());
        Assert.True(Held(KeyCode.J, () => TMCInputManager.IsAttemptingJump(true)));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }
}
