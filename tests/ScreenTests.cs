using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Screens and dialogs: the screen manager's stacks, its dialogs and the HUD texts.</summary>
public class ScreenTests
{
    public static TMCScreenManager Screens
    {
        get { return Game.Managers.m_screenManager; }
    }

    /// <summary>Boots a playing scene and runs until the world is fully loaded.</summary>
    public static void BootInWorld(System.Action content = null)
    {
        Game.Boot("2-OverWorld", frames: 5, content: content);
        Game.RunUntil(() => SaveLoadManager.s_hasTriggeredLoadCompletionEvent);
        Game.Run(20);
    }

    /// <summary>The screen on top of one of the manager's stacks ("main", "secondary", "subtitle").</summary>
    public static object Top(string stack)
    {
        return GameScenes.GetField(Screens, "m_" + stack + "ActiveScreen");
    }

    /// <summary>The first live copy of a canvas prefab, shown or not.</summary>
    public static GameObject Canvas(string prefab)
    {
        return System.Array.Find(Resources.FindObjectsOfTypeAll(typeof(Canvas)), c => c.name == prefab + "(Clone)") is Canvas c ? c.gameObject : null;
    }

    public static Text TextAt(string canvas, string path)
    {
        return Canvas(canvas).transform.Find(path).GetComponent<Text>();
    }

    [Fact]
    public void ModalQueryShowsItsTextPausesTheWorldAndAnswersTheCaller()
    {
        BootInWorld();
        List<bool> answers = new List<bool>();
        Screens.ShowModalDialogue("Overwrite the save?", TMCModalDialogueScreen.Purpose.Query, (dialog, canceled) => answers.Add(canceled));
        Game.Run(2);

        Assert.IsType<TMCModalDialogueScreen>(Top("main"));
        Assert.Equal("Overwrite the save?", TextAt("ModalCanvas", "ModalBackground/ModalText").text);
        Assert.True(Canvas("ModalCanvas").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(WorldManager.s_isWorldSimulationPaused);
        Assert.Equal("TMCStackBlockerScreen", Top("secondary").GetType().Name);

        Game.Run(20);
        Game.Press(KeyCode.Return);
        Assert.Equal(new[] { false }, answers);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(WorldManager.s_isWorldSimulationPaused);
        Assert.Equal("TMCOutsideHUDScreen", Top("main").GetType().Name);
        Assert.Null(Top("secondary"));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void ModalScreensShareOneSlotAndTheBlockerHoldsBackTheSecondaryStack()
    {
        BootInWorld();
        List<string> calls = new List<string>();
        Screens.ShowModalDialogue("Note", TMCModalDialogueScreen.Purpose.Notification, (dialog, canceled) => calls.Add("modal " + canceled));
        Screens.ShowTextInputDialogue(Screens.m_editCreatureNameScreen, "", "Name?", "Rename", "", (input, canceled, text) => calls.Add("input " + canceled + " " + text));
        Screens.ShowPopUpHelp("Hint", 3f, Color.green);
        Game.Run(1);

        // The text input takes the modal slot; the dialogue it displaces answers as cancelled.
        Assert.Equal(new[] { "modal True" }, calls);
        Assert.IsType<TMCModalTextInputScreen>(Top("main"));
        Assert.Equal("Rename", TextAt("TextInputCanvas", "HeaderText").text);
        // Above Map the blocker tops the secondary stack, and the pop-up help waits under it.
        Assert.Equal("TMCStackBlockerScreen", Top("secondary").GetType().Name);

        Game.Run(20);
        InputField field = Canvas("TextInputCanvas").transform.Find("TextInputField").GetComponent<InputField>();
        field.text = "   ";
        Game.Run(1);
        Game.Press(KeyCode.Return);
        Assert.Single(calls);
        field.text = "Rex";
        Game.Run(1);
        Game.Press(KeyCode.Return);
        Assert.Equal("input False Rex", calls[1]);

        Game.Run(2);
        Assert.Equal("TMCPopUpHelpScreen", Top("secondary").GetType().Name);
        Assert.Equal("Hint", TextAt("PopUpHelpCanvas", "HelpText").text);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LowerScreensWaitTheirTurnAndStoryLinesFollowInOrder()
    {
        BootInWorld();
        Screens.DisplayStoryDialogue("Hello", 0.5f);
        Screens.DisplayStoryDialogue("Bye", 0.5f);
        Screens.ShowAbilityPopup("Railgun", false, Color.white);
        Screens.ShowPopUpHelp("Aim with the mouse", 1f, Color.green);
        Game.Run(1);

        // The story dialogue sits low on the main stack: no blocker, so the secondary stack runs,
        // where the pop-up help covers the ability pop-up queued with it.
        Assert.Equal("TMCStoryDialogueScreen", Top("main").GetType().Name);
        Assert.Equal("TMCPopUpHelpScreen", Top("secondary").GetType().Name);
        Text line = TextAt("DialogueCanvas", "DialogueImage/DialogueText");
        Game.RunUntil(() => line.text == "Hello", 120);
        Game.RunUntil(() => Top("secondary").GetType().Name == "CALRERAAbilityAcquiredScreen", 120);
        Game.Run(1);
        Assert.Equal("Railgun", TextAt("AbilityCanvas", "Ability").text);
        Game.RunUntil(() => line.text == "Bye", 180);
        Game.RunUntil(() => Top("main").GetType().Name == "TMCOutsideHUDScreen", 180);
        Game.RunUntil(() => Top("secondary") == null, 180);
    }

    [Fact]
    public void PopUpHelpTextIsOpaqueBetweenItsFades()
    {
        BootInWorld();
        Screens.ShowPopUpHelp("Hold E to drain", 3f, Color.green);
        Game.RunUntil(() => Top("secondary") != null && Top("secondary").GetType().Name == "TMCPopUpHelpScreen", 60);
        // Half-way through the 3 s message neither the fade-in nor the fade-out is running.
        Game.Run(90);
        Text help = TextAt("PopUpHelpCanvas", "HelpText");
        Assert.Equal("Hold E to drain", help.text);
        Assert.Equal(1f, help.color.a, 3);
    }

    [Fact]
    public void HudTextsFollowTheNotificationOption()
    {
        BootInWorld();
        object hud = GameScenes.GetField(Screens, "m_outsideHUDScreen");
        object info = GameScenes.GetField(hud, "m_infoScreen");
        Screens.QueueInfo("Ability added:\nRailgun");
        Screens.SetStatusMsg("Game saved NEWLINE just now", 2f);
        Screens.ShowBodyInfo(WorldManager.s_PlayerBody, "Me");
        Game.Run(2);
        Assert.Equal("Ability added: Railgun\n", GameScenes.GetField(info, "m_displayedText"));
        Assert.Equal("Game saved \n just now", GameScenes.GetField(GameScenes.GetField(hud, "m_tooltipScreen"), "m_tooltipMsg"));
        Assert.Equal("Me", GameScenes.GetField(GameScenes.GetField(hud, "m_targetBodyInfoScreen"), "m_creatureName"));

        // With notifications off a notice is dropped, not held back.
        Game.Managers.m_options.m_notifications = false;
        Screens.QueueInfo("Lost");
        Game.Managers.m_options.m_notifications = true;
        Game.Run(120);
        Assert.DoesNotContain("Lost", (string)GameScenes.GetField(info, "m_displayedText"));
    }
}
