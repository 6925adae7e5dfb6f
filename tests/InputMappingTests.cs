/*
 * Tests of the options screen's key and gamepad binding panels, driven by simulated clicks, key
 * presses and gamepad controls. Each test checks three things: the row labels, the static
 * TMCInputManager mappings, and whether the game answers held input. OpenBindings opens the
 * options screen and then a bindings button. Rebind starts a capture on a row and presses the new
 * key. Held samples an input query while a key is down. The mappings are process-wide statics, so
 * each test restores them in Dispose, and Game's assembly attribute runs tests one at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using InControl;
using static SaveAndOptionsScene;

/// <summary>Input mapping and rebinding.</summary>
public class InputMappingTests : IDisposable
{
    // The mappings are static, as in the game; each test puts the defaults back for the next.
    public void Dispose()
    {
        // Only the mappings these tests rebind are restored, with both argument values, so
        // whichever half a test changed goes back to its default.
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
        // The bindings screen replaces the options canvas rather than stacking over it.
        Assert.False(Shown("OptionsCanvas(Clone)"));
        return Canvas("BindingsCanvas(Clone)");
    }

    static Text Row(Transform bindings, string row)
    {
        // The label reads the bound key's name, "???" while a capture waits, or "None" when
        // unbound.
        return bindings.Find("BindingsPanel/" + row + "/Button/Text").GetComponent<Text>();
    }

    /// <summary>Clicks a row's button, waits out the click inhibition, then presses the key.</summary>
    static void Rebind(Transform bindings, string row, KeyCode key)
    {
        Click(bindings, "BindingsPanel/" + row + "/Button");
        // "???" shows the capture has started, before any key is pressed.
        Assert.Equal("???", Row(bindings, row).text);
        Game.Run(30);
        Game.Press(key);
        Game.Run(30);
    }

    static bool Held(KeyCode key, Func<bool> attempt)
    {
        InputFeed.KeyDown(key);
        Game.Run(1);
        // The query runs in the frame the key is down; after the release frame it would no longer
        // answer.
        bool answered = attempt();
        InputFeed.KeyUp(key);
        Game.Run(1);
        return answered;
    }

    [Fact]
    public void AReboundKeyIsAnsweredSavedAndReadBack()
    {
        Boot("0-TitleScreen");
        // Space jumps by default, which gives the baseline the rebinding must replace.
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
        // The new key must reach the saved local options file under the mapping's field name, not
        // just the in-memory mapping.
        Assert.Equal(KeyCode.J, ES2Reader.Create(SaveFile("TMC.LocalOptions")).Read<KeyCode>("s_inputMappingJump.m_keyCode"));

        // A fresh process starts from the default key; the next start reads the saved one.
        TMCInputManager.s_inputMappingJump.ResetToDefault(true);
        // With the static mapping back at Space, reloading the title scene can only yield J by
        // reading it from the saved file.
        Application.LoadLevel("0-TitleScreen");
        Game.Run(40);
        Assert.Equal(KeyCode.J, TMCInputManager.s_inputMappingJump.GetCurrentKeyCode());
        Assert.True(Held(KeyCode.J, () => TMCInputManager.IsAttemptingJump(true)));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void EscCancelsHomeRestoresDeleteUnbindsAndCancelDropsTheChanges()
    {
        Boot("0-TitleScreen");
        Transform bindings = OpenBindings("PanelControlsOptions/PanelKeyboardOptions/KeyBindingsButton");
        Rebind(bindings, "UseLabel", KeyCode.Escape);
        // Escape ends the capture without binding, so Use keeps its default F.
        Assert.Equal("F", Row(bindings, "UseLabel").text);
        Rebind(bindings, "UseLabel", KeyCode.K);
        Assert.Equal("K", Row(bindings, "UseLabel").text);
        Rebind(bindings, "UseLabel", KeyCode.Home);
        // Home restores the default F after K replaced it.
        Assert.Equal("F", Row(bindings, "UseLabel").text);
        Rebind(bindings, "MapLabel", KeyCode.Delete);
        // Delete clears the binding and the row shows "None".
        Assert.Equal("None", Row(bindings, "MapLabel").text);
        // Esc cancelled the capture, not the screen.
        Assert.True(Shown("BindingsCanvas(Clone)"));
        Click(bindings, "BackButton");
        Game.Run(30);
        Click(Canvas("OptionsCanvas(Clone)"), "OKButton");
        Game.Run(30);
        // With Map unbound, M no longer opens the map, while Use still answers to F.
        Assert.False(Held(KeyCode.M, TMCInputManager.IsAttemptingMap));
        Assert.True(Held(KeyCode.F, TMCInputManager.IsAttemptingFrob));

        // Rebound, then the options cancelled: the mapping stays, and the screen shows it again.
        bindings = OpenBindings("PanelControlsOptions/PanelKeyboardOptions/KeyBindingsButton");
        Rebind(bindings, "UseLabel", KeyCode.K);
        Click(bindings, "BackButton");
        Game.Run(30);
        Click(Canvas("OptionsCanvas(Clone)"), "CancelButton");
        Game.Run(30);
        Game.Press(KeyCode.Return);
        Game.Run(30);
        // The K chosen before Cancel never reached the mapping, and reopening the screen shows F
        // again.
        Assert.Equal(KeyCode.F, TMCInputManager.s_inputMappingFrob.GetCurrentKeyCode());
        bindings = OpenBindings("PanelControlsOptions/PanelKeyboardOptions/KeyBindingsButton");
        Assert.Equal("F", Row(bindings, "UseLabel").text);
        Click(bindings, "BackButton");
        Game.Run(30);
        Click(Canvas("OptionsCanvas(Clone)"), "OKButton");
        Game.Run(30);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    static void PadPress(string control)
    {
        // The control is held full on for one frame and then released for one frame.
        InputFeed.SetGamepadControl(control, 1f);
        Game.Run(1);
        InputFeed.SetGamepadControl(control, 0f);
        Game.Run(1);
    }

    [Fact]
    public void TheGamepadScreenCapturesTheActiveDevicesButton()
    {
        Boot("0-TitleScreen");
        Transform bindings = OpenBindings("PanelControlsOptions/PanelGamepadOptions/GamepadBindingsButton");
        Click(bindings, "BindingsPanel/JumpLabel/Button");
        Game.Run(30);
        PadPress("Action2");
        Game.Run(30);
        // Action2 is shown as "B" on the active device.
        Assert.Equal("B", Row(bindings, "JumpLabel").text);
        // A menu button cancels the capture.
        Click(bindings, "BindingsPanel/UseLabel/Button");
        Game.Run(30);
        PadPress("Back");
        Game.Run(30);
        // Back is a menu button, so it cancels the capture and Use keeps "A".
        Assert.Equal("A", Row(bindings, "UseLabel").text);
        Click(bindings, "BackButton");
        Game.Run(30);
        Click(Canvas("OptionsCanvas(Clone)"), "OKButton");
        Game.Run(30);

        Assert.Equal(InputControlType.Action2, TMCInputManager.s_inputMappingJump.GetCurrentButton());
        Assert.Equal(InputControlType.Action1, TMCInputManager.s_inputMappingFrob.GetCurrentButton());
        // The keyboard half of the mapping is untouched.
        Assert.Equal(KeyCode.Space, TMCInputManager.s_inputMappingJump.GetCurrentKeyCode());
        InputFeed.SetGamepadControl("Action2", 1f);
        Game.Run(1);
        // The gamepad half is queried with false here, as the keyboard checks pass true.
        Assert.True(TMCInputManager.IsAttemptingJump(false));
        InputFeed.SetGamepadControl("Action2", 0f);
        Game.Run(1);
        // The keyboard key still answers too, and its use switches the prompts back to the keyboard.
        Assert.True(Held(KeyCode.Space, () => TMCInputManager.IsAttemptingJump(true)));
        // Pressing Space after the gamepad input switches the prompts back to mouse and keyboard.
        Assert.True(TMCInputManager.IsUsingMouseAndKeyboard());
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }
}
