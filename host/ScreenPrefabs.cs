/*
 * Builds the UI canvases the screen manager's screens use, plus modal and dialogue canvases
 * registered as Resources under "Prefabs/UI/". AddScreenPrefabs, called while GlobalInfo is built,
 * assembles each canvas with NewCanvas and the path helpers; SetPrefab then makes it an asset and
 * writes it into one screen's private field by reflection. Add underlies every helper: it walks a
 * slash path, reusing children that already exist and making missing ones with RectTransforms, so
 * later calls on the same path add to the same objects. Labelled, Sliders and Combos use it to
 * build labelled controls, sliders with handles and combo boxes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The screen manager's canvas prefabs, with the named children its screens look up.</summary>
public static partial class GameScenes
{
    /// <summary>
    /// The rows both bindings canvases share, 14 in all; the keyboard canvas puts four movement
    /// rows before them.
    /// </summary>
    static readonly string[] kBindingRows =
    {
        "JumpLabel", "UseLabel", "ZoomLabel", "ThrowPickupLabel", "MapLabel", "SelectWaypointLabel", "SelectTrapLabel",
        "ChangeEquipmentLabel", "InventoryLabel", "TargetAllyLabel", "EditLabel", "SummonAlliesLabel", "DrainLabel", "FillLabel",
    };

    /// <summary>
    /// Each canvas is fully built before SetPrefab or RegisterResource receives it.
    /// </summary>
    static void AddScreenPrefabs(TMCScreenManager screens)
    {
        Canvas subtitles = NewCanvas("SubtitleCanvas");
        Add<Image>(subtitles, "Backing");
        ((RectTransform)Add<Text>(subtitles, "Backing/Text").transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 56f);
        // Both subtitle screens get an asset made from the same built canvas.
        SetPrefab(screens, "m_subtitleScreen", "m_subtitleCanvasPrefab", subtitles);
        SetPrefab(screens, "m_subtitleAudioLogScreen", "m_subtitleCanvasPrefab", subtitles);

        Canvas devLog = NewCanvas("DevLogCanvas");
        Add<Image>(devLog, "Backing");
        Add<Text>(devLog, "Backing/Text");
        SetPrefab(screens, "m_readableTextScreen", "m_devLogCanvasPrefab", devLog);

        Canvas textInput = NewCanvas("TextInputCanvas");
        Add<InputField>(textInput, "TextInputField");
        // The input field gets a Placeholder Text child; the header and footer Texts sit at the
        // canvas root.
        Add<Text>(textInput, "TextInputField/Placeholder", "HeaderText", "FooterText");
        Labelled<Button>(textInput, "OKButton/Text", "CancelButton/Text");
        SetPrefab(screens, "m_editCreatureNameScreen", "m_modalCanvasPrefab", textInput);

        Canvas ability = NewCanvas("AbilityCanvas");
        Add<Animator>(ability, "Ability");
        // Add finds the "Ability" object made on the line above, so the Animator and the Text
        // share one object.
        Add<Text>(ability, "Ability");
        SetPrefab(screens, "m_abilityAcquiredScreen", "m_abilityCanvasPrefab", ability);

        Canvas popUpHelp = NewCanvas("PopUpHelpCanvas");
        Add<Text>(popUpHelp, "HelpText");
        SetPrefab(screens, "m_popUpHelpScreen", "m_popUpHelpCanvasPrefab", popUpHelp);

        // The keyboard canvas has 18 rows and two note texts; the gamepad one below has only the
        // 14 shared rows and one note.
        SetPrefab(screens, "m_keyBindingsScreen", "m_bindingsCanvasPrefab",
            BindingsCanvas(new[] { "MoveForwardLabel", "MoveLeftLabel", "MoveBackwardsLabel", "MoveRightLabel" }, "SummonAlliesAlt", "ChangeEquipmentAlt"));
        SetPrefab(screens, "m_gamepadBindingsScreen", "m_bindingsCanvasPrefab", BindingsCanvas(new string[0], "SummonAlliesAlt"));
        SetPrefab(screens, "m_optionsScreen", "m_optionsCanvasPrefab", OptionsCanvas());

        Canvas modal = NewCanvas("ModalCanvas");
        Add<Text>(modal, "ModalBackground/ModalText");
        Labelled<Button>(modal, "ContinueButton/Continue", "CancelButton/Cancel");
        // The modal canvas is registered only as a Resource and is set on no screen here.
        EngineHost.RegisterResource("Prefabs/UI/ModalCanvas", modal.gameObject);
        // Two dialogue canvases alike except for their names, each registered at "Prefabs/UI/"
        // plus its name.
        foreach (string name in new[] { "DialogueCanvas", "DialogueCanvasFinalShipping" })
        {
            Canvas dialogue = NewCanvas(name);
            Animation slide = Add<Animation>(dialogue, "DialogueImage");
            foreach (string clip in new[] { "DialogueUp", "DialogueDown" })
            {
                // Each slide clip lasts 0.3 seconds and is registered under its own name.
                slide.AddClip(new AnimationClip { name = clip, length = 0.3f }, clip);
            }
            Add<Text>(dialogue, "DialogueImage/DialogueText");
            EngineHost.RegisterResource("Prefabs/UI/" + name, dialogue.gameObject);
        }
    }

    /// <summary>The key or pad bindings canvas: a row per action (label, its button and the button's label).</summary>
    static Canvas BindingsCanvas(string[] extraRows, params string[] notes)
    {
        // Every call makes a new canvas, so the keyboard and gamepad screens get separate ones.
        Canvas canvas = NewCanvas("BindingsCanvas");
        Labelled<Button>(canvas, "BackButton/Text", "DefaultButton/Text");
        Add<Text>(canvas, "BindingsPanel/BindingsHelp");
        // For row "JumpLabel" this makes a Text at BindingsPanel/JumpLabel, a Button at
        // BindingsPanel/JumpLabel/Button and that button's Text under it.
        foreach (string row in extraRows.Concat(kBindingRows))
        {
            Add<Text>(canvas, "BindingsPanel/" + row);
            Labelled<Button>(canvas, "BindingsPanel/" + row + "/Button/Text");
        }
        foreach (string note in notes)
        {
            Add<Text>(canvas, "BindingsPanel/" + note);
        }
        return canvas;
    }

    /// <summary>The options canvas: the menu toggles and the gameplay, audio, controls and video panels.</summary>
    static Canvas OptionsCanvas()
    {
        Canvas c = NewCanvas("OptionsCanvas");
        Labelled<Button>(c, "OKButton/ApplyButtonLabel", "CancelButton/CancelButtonText");
        Add<Text>(c, "OptionsHeader");
        Labelled<Toggle>(c, "MainMenu/GameToggle/GameText", "MainMenu/VideoToggle/VideoText", "MainMenu/AudioToggle/AudioText",
            "MainMenu/ControlsToggle/ControlsText");

        const string game = "PanelGameplayOptions/";
        // Each options panel gets its own Canvas; TrimEnd drops the trailing slash, since
        // splitting "PanelGameplayOptions/" would otherwise also make a child with an empty name.
        Add<Canvas>(c, game.TrimEnd('/'));
        Labelled<Toggle>(c, game + "TutorialsCheckbox/TutorialsText", game + "NotificationsCheckbox/NotificationsText",
            game + "ReticleTextCheckbox/ReticleText", game + "CreaturePopUpCheckbox/CreaturePopupText", game + "InputHelpCheckbox/InputHelpText");
        Sliders(c, game + "CreaturePopupDelay");
        Add<Text>(c, game + "CreaturePopupDelayText");
        Labelled<Button>(c, game + "GameplayDefaultButton/GameplayDefaultButtonText");

        const string audio = "PanelAudioOptions/";
        Add<Canvas>(c, audio.TrimEnd('/'));
        Combos(c, audio + "LanguageComboBox");
        Labelled<Toggle>(c, audio + "SubtitlesCheckbox/SubtitlesText");
        Sliders(c, audio + "SoundFXVolumeSlider", audio + "AmbientVolumeSlider", audio + "VoiceVolumeSlider", audio + "MusicVolumeSlider",
            audio + "MasterVolumeSlider");
        Add<Text>(c, audio + "MasterVolumeText", audio + "MusicVolumeText", audio + "EffectsVolumeText", audio + "VoiceVolumeText",
            audio + "AmbientVolumeText", audio + "LanguageText");
        Labelled<Button>(c, audio + "DefaultButton/AudioDefaultButtonText");

        const string controls = "PanelControlsOptions/";
        // The controls panel and both of its sub-panels get Canvases first, and the later paths
        // through them reuse these objects.
        Add<Canvas>(c, controls.TrimEnd('/'), controls + "PanelGamepadOptions", controls + "PanelKeyboardOptions");
        Labelled<Toggle>(c, controls + "ControlsBorderImage/KeyboardToggle/KeyboardButtonText",
            controls + "ControlsBorderImage/GamepadToggle/GamepadButtonText");
        // The pad and keys prefixes nest inside the controls panel, so their paths begin with
        // "PanelControlsOptions/".
        const string pad = controls + "PanelGamepadOptions/";
        Labelled<Toggle>(c, pad + "InvertCheckbox/InvertGamepadText");
        Sliders(c, pad + "LookSensitivitySlider", pad + "LookSensitivitySliderMindspace");
        Add<Text>(c, pad + "GamepadLookSensitivityText", pad + "GamepadLookSensitivityMindspaceText");
        Labelled<Button>(c, pad + "GamepadBindingsButton/Text", pad + "DefaultButton/GamepadDefaultButtonText");
        const string keys = controls + "PanelKeyboardOptions/";
        Labelled<Toggle>(c, keys + "InvertCheckbox/InvertMouseText");
        Sliders(c, keys + "MouseSensitivitySlider", keys + "MouseSensitivitySliderMindspace");
        Add<Text>(c, keys + "MouseSensitivityText", keys + "MouseSensitivityMindspaceText");
        Labelled<Button>(c, keys + "KeyBindingsButton/Text", keys + "DefaultButton/KeyboardDefaultButtonText");

        const string video = "PanelVideoOptions/";
        Add<Canvas>(c, video.TrimEnd('/'), video + "BasicVideoOptions", video + "AdvancedVideoOptions");
        Labelled<Toggle>(c, video + "VideoBorderImage/BasicToggle/BasicButtonText", video + "VideoBorderImage/AdvancedToggle/AdvancedButtonText");
        Labelled<Button>(c, video + "VideoDefaultButton/VideoDefaultButtonText");
        const string basic = video + "BasicVideoOptions/";
        Sliders(c, basic + "FOVSlider");
        Labelled<Toggle>(c, basic + "ColorBlindCheckbox/ColorblindText", basic + "WindowedCheckbox/WindowedText", basic + "16x9Checkbox/Text",
            basic + "16x10Checkbox/Text");
        Combos(c, basic + "ScreenResComboBox");
        Add<Text>(c, basic + "FOVText", basic + "AspectRatioText", basic + "ScreenRes");
        const string advanced = video + "AdvancedVideoOptions/";
        Sliders(c, advanced + "LightingQualitySlider", advanced + "ShadowDistanceSlider");
        Labelled<Toggle>(c, advanced + "VSynchCheckbox/VSyncText", advanced + "AnisotropicCheckbox/AnisotropicText");
        Combos(c, advanced + "ShadowQualityComboBox", advanced + "TextureQualityComboBox", advanced + "ShaderQualityComboBox");
        Add<Text>(c, advanced + "LightingQualityText", advanced + "ShadowDistanceText", advanced + "ShaderQuality", advanced + "TextureQuality",
            advanced + "ShadowQuality");
        return c;
    }

    /// <summary>A canvas root for a UI prefab; SetPrefab or RegisterResource makes it an asset once built.</summary>
    static Canvas NewCanvas(string name)
    {
        // The RectTransform goes on before the Canvas, so the root is a UI object like the
        // children Add makes.
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        return go.AddComponent<Canvas>();
    }

    /// <summary>Sets the built canvas, now a prefab asset, on the serialized field of one of the manager's screens.</summary>
    static void SetPrefab(TMCScreenManager screens, string screen, string field, Canvas prefab)
    {
        // The screen object is read from the manager by name and its named field is set to the new
        // asset; if either name is missing, Field returns null and the call throws.
        SetField(GetField(screens, screen), field, EngineHost.MakeAsset(prefab));
    }

    /// <summary>
    /// Adds a T on the object at each "Path/To/Name" under root, making the objects missing on the
    /// way (with RectTransforms, as UI objects have); returns the last one added.
    /// </summary>
    static T Add<T>(Component root, params string[] paths) where T : Component
    {
        // With no paths the loop never runs and null is returned.
        T last = null;
        foreach (string path in paths)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                // FindChild reuses an existing child by name, so "Backing" and then "Backing/Text"
                // both work on one Backing object.
                t = t.FindChild(part) ?? Child(t.gameObject, part).AddComponent<RectTransform>();
            }
            last = t.gameObject.AddComponent<T>();
        }
        return last;
    }

    /// <summary>For each "Path/To/Control/Label": a T (Button, Toggle) on the control and its label Text as a direct child.</summary>
    static void Labelled<T>(Component root, params string[] labelPaths) where T : Component
    {
        foreach (string path in labelPaths)
        {
            // The control is the label's parent path: "OKButton/Text" puts the Button on OKButton
            // and the Text on OKButton/Text, while a label path with no slash gives Substring a
            // length of -1 and throws.
            Add<T>(root, path.Substring(0, path.LastIndexOf('/')));
            Add<Text>(root, path);
        }
    }

    /// <summary>Sliders with their handle.</summary>
    static void Sliders(Component root, params string[] paths)
    {
        foreach (string path in paths)
        {
            // The handle is an Image child named Handle; the cast to RectTransform holds because
            // Add gives new objects RectTransforms.
            Add<Slider>(root, path).handleRect = (RectTransform)Add<Image>(root, path + "/Handle").transform;
        }
    }

    /// <summary>Combo boxes: a labelled button with a drop-down canvas holding the item template (a labelled button).</summary>
    static void Combos(Component root, params string[] paths)
    {
        foreach (string path in paths)
        {
            // For "LanguageComboBox" this puts a Button with a Text label on the combo and another
            // on List/Item, the item template.
            Labelled<Button>(root, path + "/Text", path + "/List/Item/Text");
            // List already exists from the line above, so the Canvas goes on it; the item template
            // is then made 30 units tall.
            Add<Canvas>(root, path + "/List");
            ((RectTransform)root.transform.Find(path + "/List/Item")).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30f);
        }
    }
}
