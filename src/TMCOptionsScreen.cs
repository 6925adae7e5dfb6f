/*
 * Runs a modal options screen that loads the global TMCOptions into bound UI controls, lets the
 * player edit gameplay, audio, control and video settings on separate panels, and writes them back
 * only when confirmed. InitScreenDerived builds every control from a canvas prefab.
 * StartScreenDerived stops time, pushes this screen as input eater and loads the UI, and
 * StopScreenDerived undoes those steps. The main toggles and sub-toggles enable one panel at a
 * time and rewire gamepad navigation to it. Exit and cancel compare the UI with the options and
 * ask the player only when something differs.
 */
using UnityEngine;
using UnityEngine.UI;

using UEButton = UnityEngine.UI.Button;
using UECheckbox = UnityEngine.UI.Toggle;
using UESlider = UnityEngine.UI.Slider;
using UEText = UnityEngine.UI.Text;

/// <summary>
/// Implements the screen for configuring game and input options, such as 
/// audio and visual settings
/// </summary>
[System.Serializable]
internal class TMCOptionsScreen : TMCScreen, TMCInputEaterInterface
{
    /// <summary>
    /// Prefab assigned in the inspector. InitScreenDerived instantiates it once, and every control
    /// below is then looked up by child name inside that instance, so renaming a child in the
    /// prefab breaks the matching lookup.
    /// </summary>
    [SerializeField()]
    Canvas m_optionsCanvasPrefab;
        
    /// <summary>
    /// Label texts like this one are found by name in InitScreenDerived and get their strings only
    /// in SetLocalizedText, which runs again whenever the language changes.
    /// </summary>
    [System.NonSerialized]
    UEText m_optionsHeaderText;

    [System.NonSerialized]
    UEText m_videoHeaderText;

    [System.NonSerialized]
    UEText m_gameHeaderText;

    [System.NonSerialized]
    UEText m_audioHeaderText;

    [System.NonSerialized]
    UEText m_controlsHeaderText;

    [System.NonSerialized]
    UEText m_applyButtonText;

    [System.NonSerialized]
    UEText m_cancelButtonText;

    /// <summary>
    /// Volume labels sit beside the audio panel sliders; each is filled from its own localization
    /// key in SetLocalizedText.
    /// </summary>
    [System.NonSerialized]
    UEText m_masterVolumeText;

    [System.NonSerialized]
    UEText m_musicVolumeText;

    [System.NonSerialized]
    UEText m_effectsVolumeText;

    [System.NonSerialized]
    UEText m_voiceVolumeText;

    [System.NonSerialized]
    UEText m_ambienceVolumeText;

    [System.NonSerialized]
    UEText m_subtitlesText;

    [System.NonSerialized]
    UEText m_languageText;

    [System.NonSerialized]
    UEText m_audioDefaultsText;

    /// <summary>
    /// Label for the gamepad invert checkbox; it uses the INVERT_LOOK key, which the mouse invert
    /// label shares.
    /// </summary>
    [System.NonSerialized]
    UEText m_gampadInvertText;

    [System.NonSerialized]
    UEText m_gamepadLookSensitivityText;

    [System.NonSerialized]
    UEText m_gamepadLookSensitivityMindspaceText;

    [System.NonSerialized]
    UEText m_gamepadDefaultsText;

    [System.NonSerialized]
    UEText m_keyboardButtonText;

    [System.NonSerialized]
    UEText m_mouseInvertText;

    [System.NonSerialized]
    UEText m_mouseSensitivityText;

    [System.NonSerialized]
    UEText m_mouseSensitivityMindspaceText;

    [System.NonSerialized]
    UEText m_keyboardDefaultsText;

    [System.NonSerialized]
    UEText m_gamepadButtonText;

    [System.NonSerialized]
    UEText m_tutorialsText;

    [System.NonSerialized]
    UEText m_notificationsText;

    [System.NonSerialized]
    UEText m_reticleTextText;

    [System.NonSerialized]
    UEText m_displayInputHelpText;

    [System.NonSerialized]
    UEText m_creaturePopupText;

    [System.NonSerialized]
    UEText m_creaturePopupDelayText;

    [System.NonSerialized]
    UEText m_gameplayDefaultsText;

    [System.NonSerialized]
    UEText m_lightingQualityText;

    [System.NonSerialized]
    UEText m_shadowDistanceText;

    [System.NonSerialized]
    UEText m_vSyncText;

    [System.NonSerialized]
    UEText m_anisotropicText;

    [System.NonSerialized]
    UEText m_shaderQualityText;

    [System.NonSerialized]
    UEText m_textureQualityText;

    [System.NonSerialized]
    UEText m_shadowQualityText;

    /// <summary>
    /// Label on the basic video sub-toggle; its advanced counterpart is m_advancedButtonText, and
    /// the two are set from the BASIC and ADVANCED keys.
    /// </summary>
    [System.NonSerialized]
    UEText m_basicButtonText;

    [System.NonSerialized]
    UEText m_fieldOfViewText;

    [System.NonSerialized]
    UEText m_aspectRatioText;

    [System.NonSerialized]
    UEText m_screenResText;

    [System.NonSerialized]
    UEText m_windowedText;

    [System.NonSerialized]
    UEText m_colorblindText;

    [System.NonSerialized]
    UEText m_advancedButtonText;

    [System.NonSerialized]
    UEText m_videoDefaultsText;

    /// <summary>
    /// Live copy of the prefab. It is activated in ResumeScreenDerived and deactivated in
    /// PauseScreenDerived, while its nested canvases are switched one panel at a time by the toggle
    /// handlers.
    /// </summary>
    [System.NonSerialized]
    Canvas m_optionsCanvasInstance;

    /// <summary>
    /// Wired to OnOkButtonClicked, which writes the UI to the options and saves without asking,
    /// then finishes the screen.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUIButton m_okButton;

    /// <summary>
    /// Wired to ConfirmCancel, which leaves without writing the options and asks first only when
    /// the UI differs from them.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUIButton m_cancelButton;
    
    // Main options menu
    [System.NonSerialized]
    TMCBoundUICheckbox m_gameToggle;

    /// <summary>
    /// One of the four main panel toggles; its handler does its work only when this toggle turns
    /// on.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_videoToggle;

    // Purposefully split to differentiate "stop listening and click" from "keep listening"
    [System.NonSerialized]
    TMCBoundUICheckbox m_videoToggleBasic;

    /// <summary>
    /// Paired with m_videoToggleBasic; whichever of the two is showing its panel is made
    /// non-interactable, so it cannot be clicked off.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_videoToggleAdvanced;

    [System.NonSerialized]
    TMCBoundUICheckbox m_audioToggle;

    [System.NonSerialized]
    TMCBoundUICheckbox m_controlsToggle;

    // Same deal as video toggles; see above for details
    [System.NonSerialized]
    TMCBoundUICheckbox m_controlsToggleKeyboard;

    /// <summary>
    /// Same pairing as the video sub-toggles: the keyboard and gamepad panels are shown one at a
    /// time by OnControlsKeyboardToggle and OnControlsGamepadToggle.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_controlsToggleGamepad;

    // Gameplay options
    [System.NonSerialized]
    Canvas m_gameplayCanvas;

    /// <summary>
    /// The gameplay checkboxes are all built with a default of on, which
    /// OnGameplayDefaultsButtonClicked restores.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_gameplayTutorials;

    [System.NonSerialized]
    TMCBoundUICheckbox m_notifications;

    [System.NonSerialized]
    TMCBoundUICheckbox m_reticleText;

    [System.NonSerialized]
    TMCBoundUICheckbox m_creaturePopup;

    [System.NonSerialized]
    TMCBoundUISlider m_creaturePopupDelay;

    [System.NonSerialized]
    TMCBoundUICheckbox m_inputHelp;

    [System.NonSerialized]
    TMCBoundUIButton m_gameplayDefaults;

    // Audio options
    [System.NonSerialized]
    Canvas m_audioCanvas;

    /// <summary>
    /// Its values are SupportedLanguage entries; a change calls OnLanguageChange, which applies the
    /// language at once so the screen relabels itself.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUIComboBox<SupportedLanguage> m_language;

    /// <summary>
    /// Forced on and locked while a non-English language is selected; in that case its value is
    /// neither compared with nor written back to m_narrativeSubtitles.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_subtitles;

    [System.NonSerialized]
    TMCBoundUISlider m_audioSFX;

    [System.NonSerialized]
    TMCBoundUISlider m_audioAmbient;

    [System.NonSerialized]
    TMCBoundUISlider m_audioVoice;

    [System.NonSerialized]
    TMCBoundUISlider m_audioMusic;

    [System.NonSerialized]
    TMCBoundUISlider m_audioMaster;

    [System.NonSerialized]
    TMCBoundUIButton m_audioDefaults;

    // Controls options
    [System.NonSerialized]
    Canvas m_controlsCanvas;

    /// <summary>
    /// Nested inside m_controlsCanvas. Disabling the parent is not relied on to hide it: every main
    /// toggle handler sets this and m_controlsKeyboardCanvas explicitly.
    /// </summary>
    [System.NonSerialized]
    Canvas m_controlsGamepadCanvas;

    [System.NonSerialized]
    Canvas m_controlsKeyboardCanvas;

    [System.NonSerialized]
    TMCBoundUICheckbox m_gamepadInvertLook;

    [System.NonSerialized]
    TMCBoundUISlider m_gamepadLookSensitivity;

    [System.NonSerialized]
    TMCBoundUISlider m_gamepadLookSensitivityMindspace;

    [System.NonSerialized]
    TMCBoundUIButton m_gamepadBindings;

    [System.NonSerialized]
    TMCBoundUIButton m_gamepadDefaults;

    /// <summary>
    /// Keyboard-and-mouse counterpart of the gamepad controls. It is found under the keyboard panel
    /// by the same child name InvertCheckbox the gamepad panel uses, so its lookup must stay scoped
    /// to that panel.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_pcInputInvertLook;

    [System.NonSerialized]
    TMCBoundUISlider m_pcInputMouseSensitivity;

    [System.NonSerialized]
    TMCBoundUISlider m_pcInputMouseSensitivityMindspace;

    [System.NonSerialized]
    TMCBoundUIButton m_keyboardBindings;

    [System.NonSerialized]
    TMCBoundUIButton m_keyboardDefaults;

    // Video options
    [System.NonSerialized]
    Canvas m_videoCanvas;

    /// <summary>
    /// The basic and advanced video canvases live under m_videoCanvas and are switched by the video
    /// sub-toggles.
    /// </summary>
    [System.NonSerialized]
    Canvas m_videoBasicCanvas;

    [System.NonSerialized]
    Canvas m_videoAdvancedCanvas;

    [System.NonSerialized]
    TMCBoundUISlider m_fovSlider;

    [System.NonSerialized]
    TMCBoundUICheckbox m_videoColorblind;

    /// <summary>
    /// Forms an either-or pair with m_videoSixteenTen: each change handler sets the other checkbox
    /// to the opposite value and rebuilds the resolution list.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_videoSixteenNine;

    [System.NonSerialized]
    TMCBoundUICheckbox m_videoSixteenTen;

    /// <summary>
    /// Its default tracks the real fullscreen state; UpdateScreenDerived resets both default and
    /// current value when Screen.fullScreen no longer matches that default.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUICheckbox m_videoWindowed;

    // Cached so we can do change checks without polling the API all the time
    [System.NonSerialized]
    bool m_videoWindowedTrackedValue;

    /// <summary>
    /// Item values are positions 0 to n-1 in whichever resolution list matches the current aspect
    /// checkbox and windowed state. MakeOptionMatchScreenResComboBox indexes the same list with
    /// that value, so both places must build the list the same way.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUIComboBox<int> m_screenResComboBox;

    [System.NonSerialized]
    TMCBoundUISlider m_lightingQuality;

    /// <summary>
    /// Items for this and the other two quality combos are added in SetLocalizedText rather than in
    /// InitScreenDerived, so they are rebuilt with translated labels on every language change.
    /// </summary>
    [System.NonSerialized]
    TMCBoundUIComboBox<TMCOptions.ShadowQualityLevel> m_shadowQuality;

    [System.NonSerialized]
    TMCBoundUISlider m_shadowDistance;

    [System.NonSerialized]
    TMCBoundUIComboBox<TMCOptions.TextureSize> m_textureQuality;

    [System.NonSerialized]
    TMCBoundUICheckbox m_videoVSynch;

    [System.NonSerialized]
    TMCBoundUICheckbox m_anisotropic;

    [System.NonSerialized]
    TMCBoundUIComboBox<TMCOptions.ShaderQualityLevel> m_shaderQualityComboBox;

    [System.NonSerialized]
    TMCBoundUIButton m_videoDefaults;

    // State
    [System.NonSerialized]
    bool m_isFinished;

    /// <summary>
    /// Cursor lock state saved in StartScreenDerived and restored in StopScreenDerived; while the
    /// screen runs, UpdateScreenDerived unlocks the cursor every frame.
    /// </summary>
    [System.NonSerialized]
    bool m_wasCursorLocked;

    /// <summary>
    /// Control currently capturing navigation input, or null. While it is set, MenuSelect and
    /// MenuExit only release it instead of doing their normal work, and UpdateScreenDerived lets it
    /// read navigation first.
    /// </summary>
    [System.NonSerialized]
    TMCNavigationEaterInterface m_focusedNavigationEater;

    /// <summary>
    /// Hardware-based defaults filled by ExtrapolateDefaultSettings in InitScreenDerived.
    /// SetLocalizedText reads them to flag each quality combo's default item, so they must be set
    /// before its first call.
    /// </summary>
    [System.NonSerialized]
    TMCOptions.ShaderQualityLevel m_defaultShaderQuality;

    [System.NonSerialized]
    TMCOptions.TextureSize m_defaultTextureSize;

    [System.NonSerialized]
    TMCOptions.ShadowQualityLevel m_defaultShadowQuality;

    /// <summary>
    /// Maps UI selectables to the controls that take over navigation when selected with a gamepad;
    /// filled through RegisterNavEater and read in OnInputAction.
    /// </summary>
    [System.NonSerialized]
    System.Collections.Generic.Dictionary<Selectable, TMCNavigationEaterInterface> m_selectablesToNavEatersMap = new System.Collections.Generic.Dictionary<Selectable, TMCNavigationEaterInterface>();

    /// <summary>
    /// Constructs this screen
    /// </summary>
    public TMCOptionsScreen() 
        : base(TMCScreenPriority.Options)
    {
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void InitScreenDerived()
    {
        // Instantiated once per screen init and kept hidden until ResumeScreenDerived shows it.
        m_optionsCanvasInstance = Object.Instantiate(
            m_optionsCanvasPrefab) as Canvas;
        m_optionsCanvasInstance.gameObject.SetActive(false);

        Transform canvasTransform = m_optionsCanvasInstance.transform;
        // Transform.FindChild looks only at direct children, not the whole tree, so OKButton and
        // CancelButton must sit at the canvas's top level, whereas the labels below are found
        // anywhere with UtilityMethods.FindInChildren.
        m_okButton = new TMCBoundUIButton(
            canvasTransform.FindChild("OKButton")
                .GetComponent<UEButton>(),
            OnOkButtonClicked);
        m_cancelButton = new TMCBoundUIButton(
            canvasTransform.FindChild("CancelButton")
                .GetComponent<UEButton>(),
            ConfirmCancel);

        // The main menu impl is janky as a wet cat; basically it's three
        // toggles that act like one (toggling one off makes the others
        // back on)
        Transform canvasMainMenuTransform = canvasTransform.FindChild(
            "MainMenu");
        // Game is the only main toggle built with a default of on. This matches
        // StartScreenDerived, which resets all four toggles to their defaults and then opens the
        // gameplay panel.
        m_gameToggle = new TMCBoundUICheckbox(
            canvasMainMenuTransform,
            "GameToggle",
            true);
        m_videoToggle = new TMCBoundUICheckbox(
            canvasMainMenuTransform,
            "VideoToggle",
            false);
        m_audioToggle = new TMCBoundUICheckbox(
            canvasMainMenuTransform,
            "AudioToggle",
            false);
        m_controlsToggle = new TMCBoundUICheckbox(
            canvasMainMenuTransform,
            "ControlsToggle",
            false);
        // Each handler returns early when its toggle goes off, so when one toggle replaces another
        // only the newly enabled panel's handler rearranges the screen.
        m_gameToggle.SetValueChangeDelegate(OnGameToggle);
        m_videoToggle.SetValueChangeDelegate(OnVideoToggle);
        m_audioToggle.SetValueChangeDelegate(OnAudioToggle);
        m_controlsToggle.SetValueChangeDelegate(OnControlsToggle);

        // Text elements
        m_optionsHeaderText = UtilityMethods.FindInChildren(canvasTransform,
            "OptionsHeader").GetComponent<UEText>();
        m_audioHeaderText = UtilityMethods.FindInChildren(canvasTransform,
            "AudioText").GetComponent<UEText>();
        m_videoHeaderText = UtilityMethods.FindInChildren(canvasTransform,
            "VideoText").GetComponent<UEText>();
        m_controlsHeaderText = UtilityMethods.FindInChildren(canvasTransform,
            "ControlsText").GetComponent<UEText>();
        m_gameHeaderText = UtilityMethods.FindInChildren(canvasTransform,
            "GameText").GetComponent<UEText>();
        m_applyButtonText = UtilityMethods.FindInChildren(canvasTransform,
            "ApplyButtonLabel").GetComponent<UEText>();
        m_cancelButtonText = UtilityMethods.FindInChildren(canvasTransform,
            "CancelButtonText").GetComponent<UEText>();
        m_masterVolumeText = UtilityMethods.FindInChildren(canvasTransform,
            "MasterVolumeText").GetComponent<UEText>();
        m_musicVolumeText = UtilityMethods.FindInChildren(canvasTransform,
            "MusicVolumeText").GetComponent<UEText>();
        m_effectsVolumeText = UtilityMethods.FindInChildren(canvasTransform,
            "EffectsVolumeText").GetComponent<UEText>();
        m_voiceVolumeText = UtilityMethods.FindInChildren(canvasTransform,
            "VoiceVolumeText").GetComponent<UEText>();
        m_ambienceVolumeText = UtilityMethods.FindInChildren(canvasTransform,
            "AmbientVolumeText").GetComponent<UEText>();
        m_subtitlesText = UtilityMethods.FindInChildren(canvasTransform,
            "SubtitlesText").GetComponent<UEText>();
        m_languageText = UtilityMethods.FindInChildren(canvasTransform,
            "LanguageText").GetComponent<UEText>();
        m_audioDefaultsText = UtilityMethods.FindInChildren(canvasTransform,
            "AudioDefaultButtonText").GetComponent<UEText>();
        m_gampadInvertText = UtilityMethods.FindInChildren(canvasTransform,
            "InvertGamepadText").GetComponent<UEText>();
        m_gamepadLookSensitivityText = UtilityMethods.FindInChildren(canvasTransform,
            "GamepadLookSensitivityText").GetComponent<UEText>();
        m_gamepadLookSensitivityMindspaceText = UtilityMethods.FindInChildren(canvasTransform,
            "GamepadLookSensitivityMindspaceText").GetComponent<UEText>();
        m_gamepadDefaultsText = UtilityMethods.FindInChildren(canvasTransform,
            "GamepadDefaultButtonText").GetComponent<UEText>();
        m_keyboardButtonText = UtilityMethods.FindInChildren(canvasTransform,
            "KeyboardButtonText").GetComponent<UEText>();
        m_mouseInvertText = UtilityMethods.FindInChildren(canvasTransform,
            "InvertMouseText").GetComponent<UEText>();
        m_mouseSensitivityText = UtilityMethods.FindInChildren(canvasTransform,
            "MouseSensitivityText").GetComponent<UEText>();
        m_mouseSensitivityMindspaceText = UtilityMethods.FindInChildren(canvasTransform,
            "MouseSensitivityMindspaceText").GetComponent<UEText>();
        m_keyboardDefaultsText = UtilityMethods.FindInChildren(canvasTransform,
            "KeyboardDefaultButtonText").GetComponent<UEText>();
        m_gamepadButtonText = UtilityMethods.FindInChildren(canvasTransform,
            "GamepadButtonText").GetComponent<UEText>();
        m_tutorialsText = UtilityMethods.FindInChildren(canvasTransform,
            "TutorialsText").GetComponent<UEText>();
        m_notificationsText = UtilityMethods.FindInChildren(canvasTransform,
            "NotificationsText").GetComponent<UEText>();
        m_reticleTextText = UtilityMethods.FindInChildren(canvasTransform,
            "ReticleText").GetComponent<UEText>();
        m_displayInputHelpText = UtilityMethods.FindInChildren(canvasTransform,
            "InputHelpText").GetComponent<UEText>();
        m_creaturePopupText = UtilityMethods.FindInChildren(canvasTransform,
            "CreaturePopupText").GetComponent<UEText>();
        m_creaturePopupDelayText = UtilityMethods.FindInChildren(canvasTransform,
            "CreaturePopupDelayText").GetComponent<UEText>();
        m_gameplayDefaultsText = UtilityMethods.FindInChildren(canvasTransform,
            "GameplayDefaultButtonText").GetComponent<UEText>();
        m_lightingQualityText = UtilityMethods.FindInChildren(canvasTransform,
            "LightingQualityText").GetComponent<UEText>();
        m_shadowDistanceText = UtilityMethods.FindInChildren(canvasTransform,
            "ShadowDistanceText").GetComponent<UEText>();
        m_vSyncText = UtilityMethods.FindInChildren(canvasTransform,
            "VSyncText").GetComponent<UEText>();
        m_anisotropicText = UtilityMethods.FindInChildren(canvasTransform,
            "AnisotropicText").GetComponent<UEText>();
        m_shaderQualityText = UtilityMethods.FindInChildren(canvasTransform,
            "ShaderQuality").GetComponent<UEText>();
        m_textureQualityText = UtilityMethods.FindInChildren(canvasTransform,
            "TextureQuality").GetComponent<UEText>();
        m_shadowQualityText = UtilityMethods.FindInChildren(canvasTransform,
            "ShadowQuality").GetComponent<UEText>();
        m_basicButtonText = UtilityMethods.FindInChildren(canvasTransform,
            "BasicButtonText").GetComponent<UEText>();
        m_fieldOfViewText = UtilityMethods.FindInChildren(canvasTransform,
            "FOVText").GetComponent<UEText>();
        m_aspectRatioText = UtilityMethods.FindInChildren(canvasTransform,
            "AspectRatioText").GetComponent<UEText>();
        m_screenResText = UtilityMethods.FindInChildren(canvasTransform,
            "ScreenRes").GetComponent<UEText>();
        m_windowedText = UtilityMethods.FindInChildren(canvasTransform,
            "WindowedText").GetComponent<UEText>();
        m_colorblindText = UtilityMethods.FindInChildren(canvasTransform,
            "ColorblindText").GetComponent<UEText>();
        m_advancedButtonText = UtilityMethods.FindInChildren(canvasTransform,
            "AdvancedButtonText").GetComponent<UEText>();
        m_videoDefaultsText = UtilityMethods.FindInChildren(canvasTransform,
            "VideoDefaultButtonText").GetComponent<UEText>();

        // Gameplay options
        m_gameplayCanvas = canvasTransform.FindChild("PanelGameplayOptions")
            .GetComponent<Canvas>();
        // Panels start disabled; the toggle handlers enable one of them, and StartScreenDerived
        // opens the gameplay panel first.
        m_gameplayCanvas.enabled = false;

        Transform gameplayCanvasTransform = m_gameplayCanvas.transform;
        m_gameplayTutorials = new TMCBoundUICheckbox(
            gameplayCanvasTransform,
            "TutorialsCheckbox",
            true);
        m_notifications = new TMCBoundUICheckbox(
            gameplayCanvasTransform,
            "NotificationsCheckbox",
            true);
        m_reticleText = new TMCBoundUICheckbox(
            gameplayCanvasTransform,
            "ReticleTextCheckbox",
            true);
        m_creaturePopup = new TMCBoundUICheckbox(
            gameplayCanvasTransform,
            "CreaturePopUpCheckbox",
            true);
        m_inputHelp = new TMCBoundUICheckbox(
            gameplayCanvasTransform,
            "InputHelpCheckbox",
            true);
        // Sliders take this screen as well as their default and display range. MakeUIMatchOptions
        // later overwrites the value with the saved option, so the default here matters only for
        // the Defaults button.
        m_creaturePopupDelay = new TMCBoundUISlider(
            this,
            gameplayCanvasTransform,
            "CreaturePopupDelay",
            1.0f,
            TMCOptions.s_creaturePopupDelayRange);
        m_gameplayDefaults = new TMCBoundUIButton(
            gameplayCanvasTransform.FindChild("GameplayDefaultButton")
                .GetComponent<UEButton>(),
            OnGameplayDefaultsButtonClicked);

        // Audio options
        m_audioCanvas = canvasTransform.FindChild("PanelAudioOptions")
            .GetComponent<Canvas>();
        m_audioCanvas.enabled = false;

        Transform audioCanvasTransform = m_audioCanvas.transform;
        // The language detected now is flagged as the combo's default item, so the audio Defaults
        // button returns to the detected language rather than to a fixed one.
        SupportedLanguage currentLang = UtilityMethods.DetectDefaultLanguage();
        Transform languageButtonTransform = UtilityMethods.FindInChildren(
            audioCanvasTransform.transform,
            "LanguageComboBox");
        m_language = new TMCBoundUIComboBox<SupportedLanguage>(
            this,
            languageButtonTransform.GetComponent<UEButton>());
        m_language.AddComboBoxItem(
            TMCStrings.LANGUAGE_ENGLISH,
            SupportedLanguage.English,
            SupportedLanguage.English == currentLang);
        m_language.AddComboBoxItem(
            TMCStrings.LANGUAGE_FRENCH,
            SupportedLanguage.French,
            SupportedLanguage.French == currentLang);
        m_language.AddComboBoxItem(
            TMCStrings.LANGUAGE_ITALIAN,
            SupportedLanguage.Italian,
            SupportedLanguage.Italian == currentLang);
        m_language.AddComboBoxItem(
            TMCStrings.LANGUAGE_GERMAN,
            SupportedLanguage.German,
            SupportedLanguage.German == currentLang);
        m_language.AddComboBoxItem(
            TMCStrings.LANGUAGE_SPANISH,
            SupportedLanguage.Spanish,
            SupportedLanguage.Spanish == currentLang);
        m_language.SetValueChangeDelegate(OnLanguageChange);
        // Subtitles default to off. OnLanguageChange and MakeUIMatchOptions override this for
        // non-English languages by forcing it on.
        m_subtitles = new TMCBoundUICheckbox(
            audioCanvasTransform,
            "SubtitlesCheckbox",
            false);
        m_audioSFX = new TMCBoundUISlider(
            this,
            audioCanvasTransform,
            "SoundFXVolumeSlider",
            1.0f,
            TMCOptions.s_volumeDisplayRange);
        m_audioAmbient = new TMCBoundUISlider(
            this,
            audioCanvasTransform,
            "AmbientVolumeSlider",
            1.0f,
            TMCOptions.s_volumeDisplayRange);
        m_audioVoice = new TMCBoundUISlider(
            this,
            audioCanvasTransform,
            "VoiceVolumeSlider",
            1.0f,
            TMCOptions.s_volumeDisplayRange);
        m_audioMusic = new TMCBoundUISlider(
            this,
            audioCanvasTransform,
            "MusicVolumeSlider",
            1.0f,
            TMCOptions.s_volumeDisplayRange);
        m_audioMaster = new TMCBoundUISlider(
            this,
            audioCanvasTransform,
            "MasterVolumeSlider",
            1.0f,
            TMCOptions.s_volumeDisplayRange);
        m_audioDefaults = new TMCBoundUIButton(
            audioCanvasTransform.FindChild("DefaultButton")
                .GetComponent<UEButton>(),
            OnAudioDefaultsButtonClicked);

        // Controls options
        m_controlsCanvas = canvasTransform.FindChild("PanelControlsOptions")
            .GetComponent<Canvas>();
        m_controlsCanvas.enabled = false;

        // The keyboard and gamepad sub-toggles sit under ControlsBorderImage, while the two
        // sub-panels are direct children of the controls canvas.
        Transform controlsMainCanvasTransform = m_controlsCanvas.transform
            .FindChild("ControlsBorderImage");
        m_controlsToggleKeyboard = new TMCBoundUICheckbox(
            controlsMainCanvasTransform,
            "KeyboardToggle",
            true);
        m_controlsToggleGamepad = new TMCBoundUICheckbox(
            controlsMainCanvasTransform,
            "GamepadToggle",
            false);
        m_controlsToggleKeyboard.SetValueChangeDelegate(OnControlsKeyboardToggle);
        m_controlsToggleGamepad.SetValueChangeDelegate(OnControlsGamepadToggle);

        m_controlsGamepadCanvas = m_controlsCanvas.transform
            .FindChild("PanelGamepadOptions")
            .GetComponent<Canvas>();
        m_controlsGamepadCanvas.enabled = false;
        
        m_controlsKeyboardCanvas = m_controlsCanvas.transform
            .FindChild("PanelKeyboardOptions")
            .GetComponent<Canvas>();
        m_controlsKeyboardCanvas.enabled = false;

        Transform controlsGamepadCanvasTransform = m_controlsGamepadCanvas.transform;
        m_gamepadInvertLook = new TMCBoundUICheckbox(
            controlsGamepadCanvasTransform,
            "InvertCheckbox",
            false);
        // Gamepad sensitivities get different defaults for the normal and mindspace sliders, both
        // shown through TMCOptions.s_sensitivityDisplayRange; the keyboard panel repeats the same
        // pair.
        m_gamepadLookSensitivity = new TMCBoundUISlider(
            this,
            controlsGamepadCanvasTransform,
            "LookSensitivitySlider",
            0.5f,
            TMCOptions.s_sensitivityDisplayRange);
        m_gamepadLookSensitivityMindspace = new TMCBoundUISlider(
            this,
            controlsGamepadCanvasTransform,
            "LookSensitivitySliderMindspace",
            0.25f,
            TMCOptions.s_sensitivityDisplayRange);
        m_gamepadBindings = new TMCBoundUIButton(
            controlsGamepadCanvasTransform.FindChild("GamepadBindingsButton")
                .GetComponent<UEButton>(),
            OnGamepadBindingsButtonClicked);
        m_gamepadDefaults = new TMCBoundUIButton(
            controlsGamepadCanvasTransform.FindChild("DefaultButton")
                .GetComponent<UEButton>(),
            OnGamepadDefaultsButtonClicked);

        // The keyboard panel's transform, held in controlsPlaystationCanvasTransform. Both
        // sub-panels contain children named InvertCheckbox and DefaultButton, so this lookup root
        // decides which of them is found.
        Transform controlsPlaystationCanvasTransform = m_controlsKeyboardCanvas.transform;
        m_pcInputInvertLook = new TMCBoundUICheckbox(
            controlsPlaystationCanvasTransform,
            "InvertCheckbox",
            false);
        m_pcInputMouseSensitivity = new TMCBoundUISlider(
            this,
            controlsPlaystationCanvasTransform,
            "MouseSensitivitySlider",
            0.5f,
            TMCOptions.s_sensitivityDisplayRange);
        m_pcInputMouseSensitivityMindspace = new TMCBoundUISlider(
            this,
            controlsPlaystationCanvasTransform,
            "MouseSensitivitySliderMindspace",
            0.25f,
            TMCOptions.s_sensitivityDisplayRange);
        m_keyboardBindings = new TMCBoundUIButton(
            controlsPlaystationCanvasTransform.FindChild(
                "KeyBindingsButton")
                .GetComponent<UEButton>(),
            OnKeyBindingsButtonClicked);
        m_keyboardDefaults = new TMCBoundUIButton(
            controlsPlaystationCanvasTransform.FindChild("DefaultButton")
                .GetComponent<UEButton>(),
            OnPCInputDefaultsButtonClicked);

        // Video options
        m_videoCanvas = canvasTransform.FindChild("PanelVideoOptions")
            .GetComponent<Canvas>();
        m_videoCanvas.enabled = false;

        // The basic and advanced sub-toggles sit under VideoBorderImage, while their canvases are
        // direct children of the video canvas.
        Transform basicAdvCanvTransform = m_videoCanvas.transform
            .FindChild("VideoBorderImage");
        m_videoToggleBasic = new TMCBoundUICheckbox(
            basicAdvCanvTransform,
            "BasicToggle",
            true);
        m_videoToggleAdvanced = new TMCBoundUICheckbox(
            basicAdvCanvTransform,
            "AdvancedToggle",
            false);
        m_videoToggleBasic.SetValueChangeDelegate(OnVideoBasicToggle);
        m_videoToggleAdvanced.SetValueChangeDelegate(OnVideoAdvancedToggle);

        m_videoBasicCanvas = m_videoCanvas.transform
            .FindChild("BasicVideoOptions")
            .GetComponent<Canvas>();
        m_videoBasicCanvas.enabled = false;
        m_videoAdvancedCanvas = m_videoCanvas.transform
            .FindChild("AdvancedVideoOptions")
            .GetComponent<Canvas>();
        m_videoAdvancedCanvas.enabled = false;

        Transform videoBasicTransform = m_videoBasicCanvas.transform;
        m_fovSlider = new TMCBoundUISlider(
            this,
            videoBasicTransform,
            "FOVSlider",
            1.0f / 3.0f,
            TMCOptions.s_gameplayFOVRange);
        m_videoColorblind = new TMCBoundUICheckbox(
            videoBasicTransform,
            "ColorBlindCheckbox",
            false);
        m_videoWindowed = new TMCBoundUICheckbox(
            videoBasicTransform,
            "WindowedCheckbox",
            false);
        // Queried with windowed set to false, so the initial aspect defaults come from the
        // fullscreen resolution query; amRunning169 makes one of the two aspect checkboxes default
        // to on and the other to off.
        System.Collections.Generic.List<Resolution> initialResolutions169;
        System.Collections.Generic.List<Resolution> initialResolutions1610;
        bool amRunning169 = false;
        TMCOptions.GetAvailableResolutions(
            false,
            out initialResolutions169,
            out initialResolutions1610,
            out amRunning169);
        m_videoSixteenNine = new TMCBoundUICheckbox(
            videoBasicTransform,
            "16x9Checkbox",
            amRunning169);
        m_videoSixteenNine.SetValueChangeDelegate(OnSixteenNineValueChanged);
        m_videoSixteenTen = new TMCBoundUICheckbox(
            videoBasicTransform,
            "16x10Checkbox",
            !amRunning169);
        m_videoSixteenTen.SetValueChangeDelegate(OnSixteenTenValueChanged);
        Transform resolutionButtonTransform = UtilityMethods.FindInChildren(
            videoBasicTransform,
            "ScreenResComboBox");
        // Left empty here; SetupResolutionOptions fills it when MakeUIMatchOptions runs at screen
        // start.
        m_screenResComboBox = new TMCBoundUIComboBox<int>(
            this,
            resolutionButtonTransform.GetComponent<UEButton>());

        Transform videoAdvTransform = m_videoAdvancedCanvas.transform;
        // Detected hardware quality feeds ExtrapolateDefaultSettings, whose outputs become the
        // lighting, shadow distance, vsync and anisotropic defaults and the three m_default fields
        // used for the quality combo defaults.
        TMCOptions.GraphicsPixelQuality pixelQuality = 
            TMCOptions.DetectGraphicsPixelQuality();
        TMCOptions.GraphicsTextureQuality textureQuality = 
            TMCOptions.DetectGraphicsTextureQuality();
        float suggestedLighting;
        bool suggestedAnisotropic;
        float defaultShowDistance;
        bool suggestedVSynch;
        TMCOptions.ExtrapolateDefaultSettings(
            textureQuality,
            pixelQuality,
            out m_defaultShaderQuality,
            out m_defaultTextureSize,
            out suggestedLighting,
            out suggestedAnisotropic,
            out m_defaultShadowQuality,
            out defaultShowDistance,
            out suggestedVSynch);
        m_lightingQuality = new TMCBoundUISlider(
            this,
            videoAdvTransform,
            "LightingQualitySlider",
            suggestedLighting,
            TMCOptions.s_lightingQualityDisplayRange);
        m_shadowDistance = new TMCBoundUISlider(
            this,
            videoAdvTransform,
            "ShadowDistanceSlider",
            defaultShowDistance,
            TMCOptions.s_shadowDistanceRange);
        m_videoVSynch = new TMCBoundUICheckbox(
            videoAdvTransform,
            "VSynchCheckbox",
            suggestedVSynch);

        m_anisotropic = new TMCBoundUICheckbox(
            videoAdvTransform,
            "AnisotropicCheckbox",
            suggestedAnisotropic);
        // The Defaults button is looked up on the video canvas itself rather than on a sub-panel,
        // so one button serves both the basic and advanced views.
        m_videoDefaults = new TMCBoundUIButton(
            m_videoCanvas.transform
            .FindChild("VideoDefaultButton")
            .GetComponent<UEButton>(),
            OnVideoDefaultsButtonClicked);

        // Quality combo boxes are created empty; SetLocalizedText adds their items once the
        // m_default fields are set.
        m_shadowQuality = new TMCBoundUIComboBox<TMCOptions.ShadowQualityLevel>(
            this,
            UtilityMethods.FindInChildren(
                videoAdvTransform,
                "ShadowQualityComboBox")
            .GetComponent<UEButton>());

        UEButton textureButton = UtilityMethods.FindInChildren(
            videoAdvTransform,
            "TextureQualityComboBox")
            .GetComponent<UEButton>();
        m_textureQuality = new TMCBoundUIComboBox<TMCOptions.TextureSize>(
            this,
            textureButton);
        m_shaderQualityComboBox = new TMCBoundUIComboBox<TMCOptions.ShaderQualityLevel>(
            this,
            UtilityMethods.FindInChildren(
                videoAdvTransform,
                "ShaderQualityComboBox")
                .GetComponent<UEButton>());

        // Register all events as needed
        SetLocalizedText();
        // SetLocalizedText, called just above, must come after every control is created and after
        // ExtrapolateDefaultSettings. Registering it for localization changes relabels the whole
        // screen, including refilling the quality combos, whenever the language switches, for
        // example from OnLanguageChange.
        GlobalManagers.GetInstance().m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);

    }
    /// <summary>
    /// Adds one entry to m_selectablesToNavEatersMap. Dictionary.Add throws on a key already
    /// present, so each selectable can be registered once; OnInputAction looks the entry up when
    /// select is pressed on that selectable with a gamepad.
    /// </summary>
    public void RegisterNavEater(Selectable s, TMCNavigationEaterInterface navEater)
    {
        m_selectablesToNavEatersMap.Add(s, navEater);
    }

    /// <summary>
    /// Applies the current localization stringset
    /// </summary>
    void SetLocalizedText()
    {
        // Most labels come from keys through GetLocalizedString; the Defaults labels and the
        // binding buttons use TMCStrings members instead.
        m_optionsHeaderText.text = UtilityMethods.GetLocalizedString("OPTIONS_HEADER");
        m_audioHeaderText.text = UtilityMethods.GetLocalizedString("AUDIO_HEADER");
        m_videoHeaderText.text = UtilityMethods.GetLocalizedString("VIDEO_HEADER");
        m_controlsHeaderText.text = UtilityMethods.GetLocalizedString("CONTROLS_HEADER");
        m_gameHeaderText.text = UtilityMethods.GetLocalizedString("GAME_HEADER");
        m_applyButtonText.text = UtilityMethods.GetLocalizedString("APPLY_BUTTON");
        m_cancelButtonText.text = UtilityMethods.GetLocalizedString("CANCEL_BUTTON");
        m_masterVolumeText.text = UtilityMethods.GetLocalizedString("MASTER_VOLUME");
        m_musicVolumeText.text = UtilityMethods.GetLocalizedString("MUSIC_VOLUME");
        m_effectsVolumeText.text = UtilityMethods.GetLocalizedString("EFFECTS_VOLUME");
        m_voiceVolumeText.text = UtilityMethods.GetLocalizedString("VOICE_VOLUME");
        m_ambienceVolumeText.text = UtilityMethods.GetLocalizedString("AMBIENCE_VOLUME");
        m_subtitlesText.text = UtilityMethods.GetLocalizedString("SUBTITLES");
        m_languageText.text = UtilityMethods.GetLocalizedString("LANGUAGE");
        m_audioDefaultsText.text = TMCStrings.DEFAULTS;
        m_gampadInvertText.text = UtilityMethods.GetLocalizedString("INVERT_LOOK");
        m_gamepadLookSensitivityText.text = UtilityMethods.GetLocalizedString("LOOK_SENSITIVITY");
        m_gamepadLookSensitivityMindspaceText.text = UtilityMethods.GetLocalizedString("LOOK_SENSITIVITY_MINDSPACE");
        m_gamepadDefaultsText.text = TMCStrings.DEFAULTS;
        m_keyboardButtonText.text = UtilityMethods.GetLocalizedString("KEYBOARD_MOUSE");
        m_mouseInvertText.text = UtilityMethods.GetLocalizedString("INVERT_LOOK");
        m_mouseSensitivityText.text = UtilityMethods.GetLocalizedString("MOUSE_SENSITIVITY");
        m_mouseSensitivityMindspaceText.text = UtilityMethods.GetLocalizedString("MOUSE_SENSITIVITY_MINDSPACE");
        m_keyboardDefaultsText.text = TMCStrings.DEFAULTS;
        m_gamepadButtonText.text = UtilityMethods.GetLocalizedString("GAMEPAD");
        m_tutorialsText.text = UtilityMethods.GetLocalizedString("TUTORIALS");
        m_notificationsText.text = UtilityMethods.GetLocalizedString("NOTIFICATIONS");
        m_reticleTextText.text = UtilityMethods.GetLocalizedString("RETICLE_TEXT");
        m_displayInputHelpText.text = UtilityMethods.GetLocalizedString("DISPLAY_INPUT_HELP");
        m_creaturePopupText.text = UtilityMethods.GetLocalizedString("CREATURE_POPUP");
        m_creaturePopupDelayText.text = UtilityMethods.GetLocalizedString("CREATURE_POPUP_DELAY");
        m_gameplayDefaultsText.text = TMCStrings.DEFAULTS;
        m_lightingQualityText.text = UtilityMethods.GetLocalizedString("LIGHTING_QUALITY");
        m_shadowDistanceText.text = UtilityMethods.GetLocalizedString("SHADOW_DISTANCE");
        m_vSyncText.text = UtilityMethods.GetLocalizedString("VSYNC");
        m_anisotropicText.text = UtilityMethods.GetLocalizedString("ANISOTROPIC_FILTERING");
        m_shaderQualityText.text = UtilityMethods.GetLocalizedString("SHADER_QUALITY");
        m_textureQualityText.text = UtilityMethods.GetLocalizedString("TEXTURE_QUALITY");
        m_shadowQualityText.text = UtilityMethods.GetLocalizedString("SHADOW_QUALITY");
        m_basicButtonText.text = UtilityMethods.GetLocalizedString("BASIC");
        m_fieldOfViewText.text = UtilityMethods.GetLocalizedString("FIELD_OF_VIEW");
        m_aspectRatioText.text = UtilityMethods.GetLocalizedString("ASPECT_RATIO");
        m_screenResText.text = UtilityMethods.GetLocalizedString("SCREEN_RESOLUTION");
        m_windowedText.text = UtilityMethods.GetLocalizedString("WINDOWED");
        m_colorblindText.text = UtilityMethods.GetLocalizedString("COLORBLIND_MODE");
        m_advancedButtonText.text = UtilityMethods.GetLocalizedString("ADVANCED");
        m_videoDefaultsText.text = TMCStrings.DEFAULTS;
        // Binding buttons get their text through SetLabel on the bound wrapper rather than through
        // a separate label field.
        m_keyboardBindings.SetLabel(TMCStrings.KEY_BINDINGS);
        m_gamepadBindings.SetLabel(TMCStrings.BUTTON_BINDINGS);

        // Each quality combo is cleared before it is refilled, so repeated calls on language
        // change do not pile up items; the third argument flags the item equal to the detected
        // default.
        m_shadowQuality.ClearAllComboBoxItems();
        m_shadowQuality.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_SHADOWQUALITY_LOW"),
            TMCOptions.ShadowQualityLevel.Low,
            TMCOptions.ShadowQualityLevel.Low == m_defaultShadowQuality);
        m_shadowQuality.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_SHADOWQUALITY_MEDIUM"),
            TMCOptions.ShadowQualityLevel.Medium,
            TMCOptions.ShadowQualityLevel.Medium == m_defaultShadowQuality);
        m_shadowQuality.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_SHADOWQUALITY_HIGH"),
            TMCOptions.ShadowQualityLevel.High,
            TMCOptions.ShadowQualityLevel.High == m_defaultShadowQuality);
        // Texture quality offers two levels, Low and Normal, while shadow quality offers three.
        m_textureQuality.ClearAllComboBoxItems();
        m_textureQuality.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_TEXTUREQUALITY_LOW"),
            TMCOptions.TextureSize.Low,
            TMCOptions.TextureSize.Low == m_defaultTextureSize);
        m_textureQuality.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_TEXTUREQUALITY_NORMAL"),
            TMCOptions.TextureSize.Normal,
            TMCOptions.TextureSize.Normal == m_defaultTextureSize);
        
        m_shaderQualityComboBox.ClearAllComboBoxItems();
        m_shaderQualityComboBox.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_SHADERQUALITY_SIMPLE"),
            TMCOptions.ShaderQualityLevel.Low,
            TMCOptions.ShaderQualityLevel.Low == m_defaultShaderQuality);
        m_shaderQualityComboBox.AddComboBoxItem(
            UtilityMethods.GetLocalizedString("OPTION_SHADERQUALITY_ENHANCED"),
            TMCOptions.ShaderQualityLevel.Normal,
            TMCOptions.ShaderQualityLevel.Normal == m_defaultShaderQuality);
    }

    /// <summary>
    /// Toggles between 16:9 and 16:10 mode when 16:9 is clicked
    /// </summary>
    /// <param name="newValue"></param>
    void OnSixteenNineValueChanged(bool newValue)
    {
        // Keeps the pair mutually exclusive by setting 16:10 to the opposite of 16:9, then
        // rebuilds the resolution items from the list for the new ratio while trying to keep the
        // saved width selected.
        m_videoSixteenTen.SetCurrentValue(!newValue);
        SetupResolutionOptions(false);
    }

    /// <summary>
    /// Toggles between 16:9 and 16:10 mode when 16:10 is clicked
    /// </summary>
    /// <param name="newValue"></param>
    void OnSixteenTenValueChanged(bool newValue)
    {
        // Mirror of OnSixteenNineValueChanged for the 16:10 checkbox.
        m_videoSixteenNine.SetCurrentValue(!newValue);
        SetupResolutionOptions(false);
    }

    /// <summary>
    /// Applies the selected language and forces subtitles on if selecting
    /// a foreign language (temp fix until we can do a font appropriate to
    /// these localizations)
    /// </summary>
    /// <param name="newLanguage"></param>
    void OnLanguageChange(SupportedLanguage newLanguage)
    {
        // Applies the language globally straight away, so every label relabels through the
        // localization-changed delegate. StopScreenDerived sets the language back to
        // m_options.m_language, so an unsaved choice does not outlast the screen.
        GlobalManagers.GetInstance().SetLocalizedLanguage(newLanguage);
        bool languageIsForeign = 
            SupportedLanguage.English != newLanguage;
        // Subtitles are locked on for any language other than English. Switching back to English
        // unlocks them and restores the saved m_narrativeSubtitles value, not whatever the
        // checkbox showed before.
        m_subtitles.m_checkbox.interactable = !languageIsForeign;
        if (languageIsForeign)
        {
            m_subtitles.SetCurrentValue(true);
        }
        else
        {
            m_subtitles.SetCurrentValue(
                GlobalManagers.GetInstance().m_options.m_narrativeSubtitles);
        }
    }

    /// <summary>
    /// Event handler for clicking toggle to game options menu
    /// </summary>
    /// <param name="newValue"></param>
    void OnGameToggle(bool newValue)
    {
        // Only the toggle turning on acts; the one turning off returns at once.
        if (false == newValue)
            return;

        // All eight canvases are set explicitly, including the nested sub-panels, so no sub-panel
        // left over from the previous panel stays enabled.
        m_gameplayCanvas.enabled = true;
        m_audioCanvas.enabled = false;
        m_controlsCanvas.enabled = false;
        m_controlsGamepadCanvas.enabled = false;
        m_controlsKeyboardCanvas.enabled = false;
        m_videoCanvas.enabled = false;
        m_videoBasicCanvas.enabled = false;
        m_videoAdvancedCanvas.enabled = false;

        // Navigation is a struct in Unity, so each block copies it, edits the copy and assigns it
        // back; without the assignment nothing would change. Here the four main toggles lead right
        // and left into the gameplay controls.
        Navigation navigation = m_gameToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_gameplayTutorials.m_checkbox;
        navigation.selectOnLeft = m_gameplayTutorials.m_checkbox;
        m_gameToggle.m_checkbox.navigation = navigation;

        navigation = m_videoToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_reticleText.m_checkbox;
        navigation.selectOnLeft = m_reticleText.m_checkbox;
        m_videoToggle.m_checkbox.navigation = navigation;

        navigation = m_audioToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_inputHelp.m_checkbox;
        navigation.selectOnLeft = m_inputHelp.m_checkbox;
        m_audioToggle.m_checkbox.navigation = navigation;

        navigation = m_controlsToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_creaturePopupDelay.m_slider;
        navigation.selectOnLeft = m_creaturePopupDelay.m_slider;
        m_controlsToggle.m_checkbox.navigation = navigation;

        // OK's left link and Cancel's right link both lead to the current panel's Defaults button;
        // every panel handler rewrites these two links.
        navigation = m_okButton.m_button.navigation;
        navigation.selectOnLeft = m_gameplayDefaults.m_button;
        m_okButton.m_button.navigation = navigation;

        navigation = m_cancelButton.m_button.navigation;
        navigation.selectOnRight = m_gameplayDefaults.m_button;
        m_cancelButton.m_button.navigation = navigation;
    }

    /// <summary>
    /// Event handler for clicking toggle to video options menu
    /// </summary>
    /// <param name="newValue"></param>
    void OnVideoToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_gameplayCanvas.enabled = false;
        m_audioCanvas.enabled = false;
        m_controlsCanvas.enabled = false;
        m_controlsGamepadCanvas.enabled = false;
        m_controlsKeyboardCanvas.enabled = false;
        // Opening the video panel always lands on the basic sub-panel.
        m_videoCanvas.enabled = true;
        m_videoBasicCanvas.enabled = true;
        m_videoAdvancedCanvas.enabled = false;
        // Calling the basic handler directly sets the sub-toggles, rewires navigation and selects
        // the advanced toggle; the Select on the next line then replaces that selection with the
        // video main toggle.
        OnVideoBasicToggle(true);

        m_videoToggle.m_checkbox.Select();
    }

    /// <summary>
    /// Event handler for clicking toggle to basic video options submenu
    /// </summary>
    /// <param name="newValue"></param>
    void OnVideoBasicToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_videoBasicCanvas.enabled = true;
        m_videoAdvancedCanvas.enabled = false;

        // The active sub-toggle is forced on and made non-interactable, so it cannot be clicked
        // off to leave neither sub-panel shown; the other one stays clickable.
        m_videoToggleBasic.SetCurrentValue(true);
        m_videoToggleAdvanced.SetCurrentValue(false);
        m_videoToggleBasic.m_checkbox.interactable = false;
        m_videoToggleAdvanced.m_checkbox.interactable = true;

        // The main toggles now lead into the basic video controls: field of view, resolution,
        // windowed and colorblind.
        Navigation navigation = m_gameToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_fovSlider.m_slider;
        navigation.selectOnLeft = m_fovSlider.m_slider;
        m_gameToggle.m_checkbox.navigation = navigation;

        navigation = m_videoToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_screenResComboBox.m_mainButton.m_button;
        navigation.selectOnLeft = m_screenResComboBox.m_mainButton.m_button;
        m_videoToggle.m_checkbox.navigation = navigation;

        navigation = m_audioToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_videoWindowed.m_checkbox;
        navigation.selectOnLeft = m_videoWindowed.m_checkbox;
        m_audioToggle.m_checkbox.navigation = navigation;

        navigation = m_controlsToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_videoColorblind.m_checkbox;
        navigation.selectOnLeft = m_videoColorblind.m_checkbox;
        m_controlsToggle.m_checkbox.navigation = navigation;

        navigation = m_okButton.m_button.navigation;
        navigation.selectOnLeft = m_videoDefaults.m_button;
        m_okButton.m_button.navigation = navigation;

        navigation = m_cancelButton.m_button.navigation;
        navigation.selectOnRight = m_videoDefaults.m_button;
        m_cancelButton.m_button.navigation = navigation;

        // The Defaults button links up to the colorblind checkbox and down to the advanced toggle,
        // keeping navigation inside the video panel.
        navigation = m_videoDefaults.m_button.navigation;
        navigation.selectOnUp = m_videoColorblind.m_checkbox;
        navigation.selectOnDown = m_videoToggleAdvanced.m_checkbox;
        m_videoDefaults.m_button.navigation = navigation;

        // Focus goes to the advanced toggle, the member of the pair left interactable.
        m_videoToggleAdvanced.m_checkbox.Select();
    }

    /// <summary>
    /// Event handler for clicking toggle to advanced video options submenu
    /// </summary>
    /// <param name="newValue"></param>
    void OnVideoAdvancedToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_videoBasicCanvas.enabled = false;
        m_videoAdvancedCanvas.enabled = true;

        m_videoToggleBasic.SetCurrentValue(false);
        m_videoToggleAdvanced.SetCurrentValue(true);
        m_videoToggleBasic.m_checkbox.interactable = true;
        m_videoToggleAdvanced.m_checkbox.interactable = false;

        // In the advanced layout the video toggle's right and left lead to different controls, and
        // the audio and controls toggles share the same two targets.
        Navigation navigation = m_gameToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_lightingQuality.m_slider;
        navigation.selectOnLeft = m_lightingQuality.m_slider;
        m_gameToggle.m_checkbox.navigation = navigation;

        navigation = m_videoToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_videoVSynch.m_checkbox;
        navigation.selectOnLeft = m_anisotropic.m_checkbox;
        m_videoToggle.m_checkbox.navigation = navigation;

        navigation = m_audioToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_shaderQualityComboBox.m_mainButton.m_button;
        navigation.selectOnLeft = m_shadowQuality.m_mainButton.m_button;
        m_audioToggle.m_checkbox.navigation = navigation;

        navigation = m_controlsToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_shaderQualityComboBox.m_mainButton.m_button;
        navigation.selectOnLeft = m_shadowQuality.m_mainButton.m_button;
        m_controlsToggle.m_checkbox.navigation = navigation;

        navigation = m_okButton.m_button.navigation;
        navigation.selectOnLeft = m_videoDefaults.m_button;
        m_okButton.m_button.navigation = navigation;

        navigation = m_cancelButton.m_button.navigation;
        navigation.selectOnRight = m_videoDefaults.m_button;
        m_cancelButton.m_button.navigation = navigation;

        // Up goes to the shader quality combo and down to the basic toggle, which is the member of
        // the pair left interactable.
        navigation = m_videoDefaults.m_button.navigation;
        navigation.selectOnUp = m_shaderQualityComboBox.m_mainButton.m_button;
        navigation.selectOnDown = m_videoToggleBasic.m_checkbox;
        m_videoDefaults.m_button.navigation = navigation;

        m_videoToggleBasic.m_checkbox.Select();
    }

    /// <summary>
    /// Event handler for clicking toggle to audio options menu
    /// </summary>
    /// <param name="newValue"></param>
    void OnAudioToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_gameplayCanvas.enabled = false;
        m_audioCanvas.enabled = true;
        m_controlsCanvas.enabled = false;
        m_controlsGamepadCanvas.enabled = false;
        m_controlsKeyboardCanvas.enabled = false;
        m_videoCanvas.enabled = false;
        m_videoBasicCanvas.enabled = false;
        m_videoAdvancedCanvas.enabled = false;

        // Audio layout: the first three main toggles lead to the master, effects and ambient
        // sliders, and the controls toggle splits right to subtitles and left to the language
        // combo.
        Navigation navigation = m_gameToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_audioMaster.m_slider;
        navigation.selectOnLeft = m_audioMaster.m_slider;
        m_gameToggle.m_checkbox.navigation = navigation;

        navigation = m_videoToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_audioSFX.m_slider;
        navigation.selectOnLeft = m_audioSFX.m_slider;
        m_videoToggle.m_checkbox.navigation = navigation;

        navigation = m_audioToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_audioAmbient.m_slider;
        navigation.selectOnLeft = m_audioAmbient.m_slider;
        m_audioToggle.m_checkbox.navigation = navigation;

        navigation = m_controlsToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_subtitles.m_checkbox;
        navigation.selectOnLeft = m_language.m_mainButton.m_button;
        m_controlsToggle.m_checkbox.navigation = navigation;

        navigation = m_okButton.m_button.navigation;
        navigation.selectOnLeft = m_audioDefaults.m_button;
        m_okButton.m_button.navigation = navigation;

        navigation = m_cancelButton.m_button.navigation;
        navigation.selectOnRight = m_audioDefaults.m_button;
        m_cancelButton.m_button.navigation = navigation;
    }

    /// <summary>
    /// Event handler for clicking toggle to controls options menu
    /// </summary>
    /// <param name="newValue"></param>
    void OnControlsToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_gameplayCanvas.enabled = false;
        m_audioCanvas.enabled = false;
        m_controlsCanvas.enabled = true;
        m_controlsGamepadCanvas.enabled = false;
        // The keyboard sub-panel is enabled here and again by OnControlsKeyboardToggle below; the
        // gamepad sub-panel opens only through its own sub-toggle.
        m_controlsKeyboardCanvas.enabled = true;
        m_videoCanvas.enabled = false;
        m_videoBasicCanvas.enabled = false;
        m_videoAdvancedCanvas.enabled = false;
        // As with video, the sub-toggle handler selects a control, and the Select that follows
        // replaces that selection with the controls main toggle.
        OnControlsKeyboardToggle(true);

        m_controlsToggle.m_checkbox.Select();
    }

    /// <summary>
    /// Event handler for clicking toggle to keyboard options submenu
    /// </summary>
    /// <param name="newValue"></param>
    void OnControlsKeyboardToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_controlsGamepadCanvas.enabled = false;
        m_controlsKeyboardCanvas.enabled = true;

        m_controlsToggleKeyboard.SetCurrentValue(true);
        m_controlsToggleGamepad.SetCurrentValue(false);
        m_controlsToggleKeyboard.m_checkbox.interactable = false;
        m_controlsToggleGamepad.m_checkbox.interactable = true;

        Navigation navigation = m_gameToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_pcInputInvertLook.m_checkbox;
        navigation.selectOnLeft = m_pcInputInvertLook.m_checkbox;
        m_gameToggle.m_checkbox.navigation = navigation;

        navigation = m_videoToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_pcInputMouseSensitivity.m_slider;
        navigation.selectOnLeft = m_pcInputMouseSensitivity.m_slider;
        m_videoToggle.m_checkbox.navigation = navigation;

        navigation = m_audioToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_pcInputMouseSensitivityMindspace.m_slider;
        navigation.selectOnLeft = m_pcInputMouseSensitivityMindspace.m_slider;
        m_audioToggle.m_checkbox.navigation = navigation;

        navigation = m_controlsToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_keyboardBindings.m_button;
        navigation.selectOnLeft = m_keyboardBindings.m_button;
        m_controlsToggle.m_checkbox.navigation = navigation;

        navigation = m_okButton.m_button.navigation;
        navigation.selectOnLeft = m_keyboardDefaults.m_button;
        m_okButton.m_button.navigation = navigation;

        navigation = m_cancelButton.m_button.navigation;
        navigation.selectOnRight = m_keyboardDefaults.m_button;
        m_cancelButton.m_button.navigation = navigation;

        // Focus goes to the gamepad toggle, the member of the pair left interactable.
        m_controlsToggleGamepad.m_checkbox.Select();
    }

    /// <summary>
    /// Event handler for clicking toggle to gamepad options submenu
    /// </summary>
    /// <param name="newValue"></param>
    void OnControlsGamepadToggle(bool newValue)
    {
        if (false == newValue)
            return;

        m_controlsGamepadCanvas.enabled = true;
        m_controlsKeyboardCanvas.enabled = false;

        m_controlsToggleKeyboard.SetCurrentValue(false);
        m_controlsToggleGamepad.SetCurrentValue(true);
        m_controlsToggleKeyboard.m_checkbox.interactable = true;
        m_controlsToggleGamepad.m_checkbox.interactable = false;

        Navigation navigation = m_gameToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_gamepadInvertLook.m_checkbox;
        navigation.selectOnLeft = m_gamepadInvertLook.m_checkbox;
        m_gameToggle.m_checkbox.navigation = navigation;

        navigation = m_videoToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_gamepadLookSensitivity.m_slider;
        navigation.selectOnLeft = m_gamepadLookSensitivity.m_slider;
        m_videoToggle.m_checkbox.navigation = navigation;

        navigation = m_audioToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_gamepadLookSensitivityMindspace.m_slider;
        navigation.selectOnLeft = m_gamepadLookSensitivityMindspace.m_slider;
        m_audioToggle.m_checkbox.navigation = navigation;

        navigation = m_controlsToggle.m_checkbox.navigation;
        navigation.selectOnRight = m_gamepadBindings.m_button;
        navigation.selectOnLeft = m_gamepadBindings.m_button;
        m_controlsToggle.m_checkbox.navigation = navigation;

        navigation = m_okButton.m_button.navigation;
        navigation.selectOnLeft = m_gamepadDefaults.m_button;
        m_okButton.m_button.navigation = navigation;

        navigation = m_cancelButton.m_button.navigation;
        navigation.selectOnRight = m_gamepadDefaults.m_button;
        m_cancelButton.m_button.navigation = navigation;

        // Focus goes to the keyboard toggle, which is now the interactable member of the pair.
        m_controlsToggleKeyboard.m_checkbox.Select();
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void StartScreenDerived()
    {
        // Steps run in this order: time is stopped and gameplay input turned off, the cursor state
        // saved, this screen pushed as input eater, the UI loaded from the options, and only then
        // the main toggles reset and the gameplay panel opened.
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        // Paired with RemoveTimeStopper in StopScreenDerived, both keyed by this screen.
        globalManagers.AddTimeStopper(this);
        PlayerInput.InputEnabled = false;
        m_wasCursorLocked = WorldManager.m_PlayerCursorLocked;
        // Reset here because the flag stays true from the previous exit until the next start.
        m_isFinished = false;
        TMCInputManager.PushInputEater(this);
        // Loading the UI first means the toggle reset and OnGameToggle below act on controls that
        // already show the saved options.
        MakeUIMatchOptions();
        m_gameToggle.SetToDefaultValue();
        m_videoToggle.SetToDefaultValue();
        m_audioToggle.SetToDefaultValue();
        m_controlsToggle.SetToDefaultValue();
        // Opens the gameplay panel and its navigation explicitly, so the screen starts there
        // whatever panel was shown last.
        OnGameToggle(true);
    }

    /// <summary>
    /// Sets up what options are available in the UI based on
    /// what res set we're using
    /// </summary>
    void SetupResolutionOptions(bool forDefaults)
    {
        // Rebuilds the combo from scratch: its items are the resolution list matching the aspect
        // checkbox, each valued by its position, and the last entry is flagged as the default
        // item.
        m_screenResComboBox.ClearAllComboBoxItems();
        System.Collections.Generic.List<Resolution> validResolutions169;
        System.Collections.Generic.List<Resolution> validResolutions1610;
        bool currentRunning169Mode = false;
        // Uses the tracked windowed flag, so callers must update m_videoWindowedTrackedValue
        // before calling; UpdateScreenDerived, MakeUIMatchOptions and OnVideoDefaultsButtonClicked
        // all do.
        TMCOptions.GetAvailableResolutions(
            m_videoWindowedTrackedValue,
            out validResolutions169,
            out validResolutions1610,
            out currentRunning169Mode);

        string itemText;
        int curItemIndex = 0;
        TMCOptions options = GlobalManagers.GetInstance().m_options;
        bool foundSavedResolutionAsAnOption = false;
        // The saved width comes from the windowed or the fullscreen option pair, matching the mode
        // used to build the list.
        int targetResolutionWidth = m_videoWindowedTrackedValue ? 
            options.m_screenWidthWindowed : 
            options.m_screenWidthFull;
        int defaultResolutionIndex = 0;
        // The 16:9 checkbox selects the list returned as validResolutions1610 and 16:10 the one
        // returned as validResolutions169. MakeScreenResComboBoxMatchOption,
        // DoesOptionMatchScreenResComboBox and MakeOptionMatchScreenResComboBox pair them the same
        // way, which keeps combo indexes meaningful across these methods.
        if (m_videoSixteenNine.GetCurrentValue())
        {
            int internalItemIterator = validResolutions1610.Count - 1;
            // With forDefaults the target becomes the last entry's width, so that entry ends up
            // selected; the list must then be non-empty, since its last element is read by index.
            if (forDefaults)
            {
                targetResolutionWidth = validResolutions1610[internalItemIterator].width;
            }

            // Example: entries 1280x800, 1440x900 and 1680x1050 with a saved width of 1440 give
            // items valued 0, 1 and 2, item 2 as default and defaultResolutionIndex 1; the last
            // entry is wider than 1440, so the combo is set to 1.
            foreach (Resolution r in validResolutions1610)
            {
                itemText = r.width + "x" + r.height;
                m_screenResComboBox.AddComboBoxItem(
                    itemText, 
                    curItemIndex,
                    internalItemIterator == curItemIndex);
                // If several entries share the saved width, the last of them wins, because the
                // loop keeps overwriting the index.
                if (r.width == targetResolutionWidth)
                {
                    defaultResolutionIndex = curItemIndex;
                    foundSavedResolutionAsAnOption = true;
                }

                // The saved width counts as available only if an entry matches it and it is no
                // wider than the last entry.
                // For example, a saved width of 1920 against a last entry of 1680 is not
                // available, so the combo falls back to its default item.
                if (internalItemIterator == curItemIndex)
                {
                    foundSavedResolutionAsAnOption &= (targetResolutionWidth <= r.width);
                }

                ++curItemIndex;
            }
        }
        else
        {
            // Same steps as above, on the list used for 16:10.
            int internalItemIterator = validResolutions169.Count - 1;
            if (forDefaults)
            {
                targetResolutionWidth = validResolutions169[internalItemIterator].width;
            }

            foreach (Resolution r in validResolutions169)
            {
                itemText = r.width + "x" + r.height;
                m_screenResComboBox.AddComboBoxItem(
                    itemText,
                    curItemIndex,
                    internalItemIterator == curItemIndex);
                if (r.width == targetResolutionWidth)
                {
                    defaultResolutionIndex = curItemIndex;
                    foundSavedResolutionAsAnOption = true;
                }

                if (internalItemIterator == curItemIndex)
                {
                    foundSavedResolutionAsAnOption &= (targetResolutionWidth <= r.width);
                }

                ++curItemIndex;
            }
        }

        // Without a usable match, SetToDefaultValue picks the item flagged as default above, which
        // is the last entry.
        if (foundSavedResolutionAsAnOption)
        {
            m_screenResComboBox.SetCurrentValue(defaultResolutionIndex);
        }
        else
        {
            m_screenResComboBox.SetToDefaultValue();
        }
    }

    /// <summary>
    /// Makes the screen res combo box match the options as constituted
    /// </summary>
    void MakeScreenResComboBoxMatchOption(
        bool sixteenNine,
        bool windowed,
        TMCOptions globalOptions)
    {
        // Matches by width only, against the windowed or fullscreen saved width, and counts
        // positions in the list chosen by the same aspect pairing as SetupResolutionOptions.
        int resolutionWidth = windowed ? 
            globalOptions.m_screenWidthWindowed : 
            globalOptions.m_screenWidthFull;
        int currentComboBoxIndex = 0;

        System.Collections.Generic.List<Resolution> validResolutions169;
        System.Collections.Generic.List<Resolution> validResolutions1610;
        bool currentRunning169Mode = false;
        TMCOptions.GetAvailableResolutions(
            windowed,
            out validResolutions169,
            out validResolutions1610,
            out currentRunning169Mode);

        bool foundResolution = false;
        if (sixteenNine)
        {
            foreach (Resolution r in validResolutions1610)
            {
                if (r.width == resolutionWidth)
                {
                    foundResolution = true;
                    break;
                }

                ++currentComboBoxIndex;
            }

            // A width that is not in the list falls back to the last position; for example a saved
            // 2560 against three entries gives index 2.
            if (false == foundResolution)
            {
                currentComboBoxIndex = validResolutions1610.Count - 1;
            }
        }
        else
        {
            foreach (Resolution r in validResolutions169)
            {
                if (r.width == resolutionWidth)
                {
                    foundResolution = true;
                    break;
                }

                ++currentComboBoxIndex;
            }

            if (false == foundResolution)
            {
                currentComboBoxIndex = validResolutions169.Count - 1;
            }
        }

        m_screenResComboBox.SetCurrentValue(currentComboBoxIndex);
    }

    /// <summary>
    /// Figures out if the combo box matches values on the options
    /// </summary>
    /// <param name="sixteenNine"></param>
    /// <param name="windowed"></param>
    /// <param name="globalOptions"></param>
    bool DoesOptionMatchScreenResComboBox(
        bool sixteenNine,
        bool windowed,
        TMCOptions globalOptions)
    {
        // Unlike the width-only matching elsewhere, this check requires both width and height to
        // equal an entry.
        int resolutionWidth = 0;
        int resolutionHeight = 0;
        if (windowed)
        {
            resolutionWidth = globalOptions.m_screenWidthWindowed;
            resolutionHeight = globalOptions.m_screenHeightWindowed;
        }
        else
        {
            resolutionWidth = globalOptions.m_screenWidthFull;
            resolutionHeight = globalOptions.m_screenHeightFull;
        }

        int currentComboBoxIndex = 0;

        System.Collections.Generic.List<Resolution> validResolutions169;
        System.Collections.Generic.List<Resolution> validResolutions1610;
        bool currentRunning169Mode = false;
        TMCOptions.GetAvailableResolutions(
            windowed,
            out validResolutions169,
            out validResolutions1610,
            out currentRunning169Mode);

        bool foundResolution = false;
        if (sixteenNine)
        {
            foreach (Resolution r in validResolutions1610)
            {
                if (r.width == resolutionWidth && r.height == resolutionHeight)
                {
                    foundResolution = true;
                    break;
                }

                ++currentComboBoxIndex;
            }
        }
        else
        {
            foreach (Resolution r in validResolutions169)
            {
                if (r.width == resolutionWidth && r.height == resolutionHeight)
                {
                    foundResolution = true;
                    break;
                }

                ++currentComboBoxIndex;
            }
        }

        // True only when the saved resolution is in the list and the combo sits at its position. A
        // saved resolution absent from the list counts as a change, so exit asks before leaving.
        // Example: saved 1440x900 at position 1 with combo value 1 gives true; combo value 2 gives
        // false.
        return (foundResolution &&
            m_screenResComboBox.GetCurrentValue() == currentComboBoxIndex);
    }

    /// <summary>
    /// Makes the options match the screen res combo box
    /// </summary>
    void MakeOptionMatchScreenResComboBox(
        bool sixteenNine,
        bool windowed,
        TMCOptions globalOptions)
    {
        // The combo value is used directly as a list index, which holds because
        // SetupResolutionOptions valued each item by its position in the same list for the same
        // aspect and windowed state.
        int currentItemIndex = m_screenResComboBox.GetCurrentValue();
        System.Collections.Generic.List<Resolution> validResolutions169;
        System.Collections.Generic.List<Resolution> validResolutions1610;
        bool currentRunning169Mode = false;
        TMCOptions.GetAvailableResolutions(
            windowed,
            out validResolutions169,
            out validResolutions1610,
            out currentRunning169Mode);

        if (sixteenNine)
        {
            Resolution r = validResolutions1610[currentItemIndex];
            // Only the pair for the current windowed state is written; the other mode's saved
            // resolution stays as it was.
            if (windowed)
            {
                globalOptions.m_screenWidthWindowed = r.width;
                globalOptions.m_screenHeightWindowed = r.height;
            }
            else
            {
                globalOptions.m_screenWidthFull = r.width;
                globalOptions.m_screenHeightFull = r.height;
            }
        }
        else
        {
            Resolution r = validResolutions169[currentItemIndex];
            if (windowed)
            {
                globalOptions.m_screenWidthWindowed = r.width;
                globalOptions.m_screenHeightWindowed = r.height;
            }
            else
            {
                globalOptions.m_screenWidthFull = r.width;
                globalOptions.m_screenHeightFull = r.height;
            }
        }
    }

    /// <summary>
    /// Ensures UI matches the global options
    /// </summary>
    void MakeUIMatchOptions()
    {
        // Discards any binding edits left over through RevertInputBindings, the counterpart of
        // CommitInputBindings in MakeOptionsMatchUI and HasInputBindingBeenAltered in
        // DoOptionsMatchUI, then copies every option into its control.
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        TMCOptions options = globalManagers.m_options;

        // Revert input if needed
        globalManagers.m_screenManager.RevertInputBindings();

        // Gameplay
        m_gameplayTutorials.SetCurrentValue(options.m_tutorials);
        m_notifications.SetCurrentValue(options.m_notifications);
        m_reticleText.SetCurrentValue(options.m_reticleText);
        m_creaturePopup.SetCurrentValue(options.m_creaturePopup);
        m_creaturePopupDelay.SetCurrentValue(options.m_creaturePopupDelay);
        m_inputHelp.SetCurrentValue(options.m_inputHelp);

        // Audio
        m_language.SetCurrentValue(options.m_language);
        // Mirrors OnLanguageChange: a non-English language forces subtitles on and locks the
        // checkbox.
        bool languageIsForeign =
            SupportedLanguage.English != options.m_language;
        m_subtitles.m_checkbox.interactable = !languageIsForeign;
        if (languageIsForeign)
        {
            m_subtitles.SetCurrentValue(true);
        }
        else
        {
            m_subtitles.SetCurrentValue(options.m_narrativeSubtitles);
        }
        m_audioSFX.SetCurrentValue(options.m_soundFXVolume);
        m_audioAmbient.SetCurrentValue(options.m_ambientVolume);
        m_audioVoice.SetCurrentValue(options.m_VOVolume);
        m_audioMusic.SetCurrentValue(options.m_musicVolume);
        m_audioMaster.SetCurrentValue(options.m_masterVolume);

        // Gamepad & Keyboard/Mouse
        m_gamepadInvertLook.SetCurrentValue(options.m_gamepadLookInvert);
        m_gamepadLookSensitivity.SetCurrentValue(options.m_gamepadLookSensitivity);
        m_gamepadLookSensitivityMindspace.SetCurrentValue(options.m_gamepadLookSensitivityMindspace);
        m_pcInputInvertLook.SetCurrentValue(options.m_mouseLookInvert);
        m_pcInputMouseSensitivity.SetCurrentValue(options.m_mouseLookSensitivity);
        m_pcInputMouseSensitivityMindspace.SetCurrentValue(options.m_mouseLookSensitivityMindspace);

        // Video - basic
        m_fovSlider.SetCurrentValue(options.m_verticalFOV);
        m_videoColorblind.SetCurrentValue(options.m_colorBlindMode);

        // Both aspect checkboxes are set explicitly so they stay complementary, with the one
        // turning off set first.
        if (options.m_sixteenNineAspectRatio)
        {
            m_videoSixteenTen.SetCurrentValue(false);
            m_videoSixteenNine.SetCurrentValue(true);
        }
        else
        {
            m_videoSixteenNine.SetCurrentValue(false);
            m_videoSixteenTen.SetCurrentValue(true);
        }

        m_videoWindowed.SetCurrentValue(options.m_windowedMode);

        // Video - advanced
        m_lightingQuality.SetCurrentValue(options.m_lightingQuality);
        m_shadowQuality.SetCurrentValue(options.m_shadowQuality);
        m_shadowDistance.SetCurrentValue(options.m_shadowDistance);
        m_textureQuality.SetCurrentValue(options.m_TextureSize);
        m_videoVSynch.SetCurrentValue(options.m_vSynch);
        m_anisotropic.SetCurrentValue(options.m_anisotropicFiltering);
        m_shaderQualityComboBox.SetCurrentValue(options.m_shaderQuality);
        // The combo is first matched against its current items; then the tracked windowed value is
        // synced and SetupResolutionOptions rebuilds the items and reselects from the saved width.
        MakeScreenResComboBoxMatchOption(
            m_videoSixteenNine.GetCurrentValue(),
            m_videoWindowed.GetCurrentValue(),
            options);

        // Syncing the tracked value here keeps UpdateScreenDerived from seeing a windowed change
        // on its next frame and rebuilding the list again.
        m_videoWindowedTrackedValue = m_videoWindowed.GetCurrentValue();
        SetupResolutionOptions(false);
    }

    /// <summary>
    /// Determines if the options currently displayed map one to one
    /// with global options; useful for determining its worth even
    /// asking for confirmation or saving
    /// </summary>
    /// <returns></returns>
    bool DoOptionsMatchUI()
    {
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        TMCOptions options = globalManagers.m_options;
        // Starts from whether bindings were changed on the bindings screens, then ANDs in every
        // control; any single difference makes the result false, which makes exit or cancel show a
        // confirmation dialog.
        bool rv = !globalManagers.m_screenManager.HasInputBindingBeenAltered();

        // Gameplay options
        rv &= options.m_tutorials == m_gameplayTutorials.GetCurrentValue();
        rv &= options.m_notifications == m_notifications.GetCurrentValue();
        rv &= options.m_reticleText == m_reticleText.GetCurrentValue();
        rv &= options.m_creaturePopup == m_creaturePopup.GetCurrentValue();
        rv &= options.m_creaturePopupDelay == m_creaturePopupDelay.GetCurrentValue();
        rv &= options.m_inputHelp == m_inputHelp.GetCurrentValue();

        // Audio options
        rv &= options.m_language == m_language.GetCurrentValue();
        // Subtitles are skipped for non-English languages because the UI forces them on without
        // the player choosing, so they cannot count as a change.
        if (SupportedLanguage.English == options.m_language) // Not touched for non-English
        {
            rv &= options.m_narrativeSubtitles == m_subtitles.GetCurrentValue();
        }
        rv &= options.m_soundFXVolume == m_audioSFX.GetCurrentValue();
        rv &= options.m_ambientVolume == m_audioAmbient.GetCurrentValue();
        rv &= options.m_VOVolume == m_audioVoice.GetCurrentValue();
        rv &= options.m_musicVolume == m_audioMusic.GetCurrentValue();
        rv &= options.m_masterVolume == m_audioMaster.GetCurrentValue();

        // Gamepad & Keyboard/Mouse
        rv &= options.m_gamepadLookInvert == m_gamepadInvertLook.GetCurrentValue();
        rv &= options.m_gamepadLookSensitivity == m_gamepadLookSensitivity.GetCurrentValue();
        rv &= options.m_gamepadLookSensitivityMindspace == m_gamepadLookSensitivityMindspace.GetCurrentValue();
        rv &= options.m_mouseLookInvert == m_pcInputInvertLook.GetCurrentValue();
        rv &= options.m_mouseLookSensitivity == m_pcInputMouseSensitivity.GetCurrentValue();
        rv &= options.m_mouseLookSensitivityMindspace == m_pcInputMouseSensitivityMindspace.GetCurrentValue();

        // Video - basic
        rv &= options.m_verticalFOV == m_fovSlider.GetCurrentValue();
        rv &= options.m_colorBlindMode == m_videoColorblind.GetCurrentValue();
        rv &= options.m_sixteenNineAspectRatio == m_videoSixteenNine.GetCurrentValue();
        rv &= options.m_windowedMode == m_videoWindowed.GetCurrentValue();

        // Video - advanced
        rv &= options.m_lightingQuality == m_lightingQuality.GetCurrentValue();
        rv &= options.m_shadowQuality == m_shadowQuality.GetCurrentValue();
        rv &= options.m_shadowDistance == m_shadowDistance.GetCurrentValue();
        rv &= options.m_TextureSize == m_textureQuality.GetCurrentValue();
        rv &= options.m_vSynch == m_videoVSynch.GetCurrentValue();
        rv &= options.m_anisotropicFiltering == m_anisotropic.GetCurrentValue();
        rv &= options.m_shaderQuality == m_shaderQualityComboBox.GetCurrentValue();

        // Resolution is checked last, through DoesOptionMatchScreenResComboBox, which needs both
        // width and height to match.
        rv &= DoesOptionMatchScreenResComboBox(
            m_videoSixteenNine.GetCurrentValue(),
            m_videoWindowed.GetCurrentValue(),
            options);

        return rv;
    }

    /// <summary>
    /// Makes options match ths onscreen UI
    /// </summary>
    void MakeOptionsMatchUI()
    {
        // Writes every control back to the shared TMCOptions, commits binding edits first, and
        // then refreshes graphics, language and audio so the new values take effect; saving to
        // disk is left to the callers.
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        TMCOptions options = globalManagers.m_options;

        // Commit input co-ordinator changes
        globalManagers.m_screenManager.CommitInputBindings();

        // Gameplay options
        options.m_tutorials = m_gameplayTutorials.GetCurrentValue();
        options.m_notifications = m_notifications.GetCurrentValue();
        options.m_reticleText = m_reticleText.GetCurrentValue();
        options.m_creaturePopup = m_creaturePopup.GetCurrentValue();
        options.m_creaturePopupDelay = m_creaturePopupDelay.GetCurrentValue();
        options.m_inputHelp = m_inputHelp.GetCurrentValue();

        // Audio options
        options.m_language = m_language.GetCurrentValue();
        if (SupportedLanguage.English == options.m_language) // Not touched for non-English
        {
            options.m_narrativeSubtitles = m_subtitles.GetCurrentValue();
        }
        options.m_soundFXVolume = m_audioSFX.GetCurrentValue();
        options.m_ambientVolume = m_audioAmbient.GetCurrentValue();
        options.m_VOVolume = m_audioVoice.GetCurrentValue();
        options.m_musicVolume = m_audioMusic.GetCurrentValue();
        options.m_masterVolume = m_audioMaster.GetCurrentValue();

        // Gamepad & Keyboard/Mouse
        options.m_gamepadLookInvert = m_gamepadInvertLook.GetCurrentValue();
        options.m_gamepadLookSensitivity = m_gamepadLookSensitivity.GetCurrentValue();
        options.m_gamepadLookSensitivityMindspace = m_gamepadLookSensitivityMindspace.GetCurrentValue();
        options.m_mouseLookInvert = m_pcInputInvertLook.GetCurrentValue();
        options.m_mouseLookSensitivity = m_pcInputMouseSensitivity.GetCurrentValue();
        options.m_mouseLookSensitivityMindspace = m_pcInputMouseSensitivityMindspace.GetCurrentValue();

        // Video - basic
        options.m_verticalFOV = m_fovSlider.GetCurrentValue();
        options.m_colorBlindMode = m_videoColorblind.GetCurrentValue();
        options.m_sixteenNineAspectRatio = m_videoSixteenNine.GetCurrentValue();
        options.m_windowedMode = m_videoWindowed.GetCurrentValue();

        // Video - advanced
        options.m_lightingQuality = m_lightingQuality.GetCurrentValue();
        options.m_shadowQuality = m_shadowQuality.GetCurrentValue();
        options.m_shadowDistance = m_shadowDistance.GetCurrentValue();
        options.m_TextureSize = m_textureQuality.GetCurrentValue();
        options.m_vSynch = m_videoVSynch.GetCurrentValue();
        options.m_anisotropicFiltering = m_anisotropic.GetCurrentValue();
        options.m_shaderQuality = m_shaderQualityComboBox.GetCurrentValue();
        // The resolution is written with the same checkbox values just stored in
        // m_sixteenNineAspectRatio and m_windowedMode, so the width and height land in the pair
        // for the chosen mode.
        MakeOptionMatchScreenResComboBox(
            m_videoSixteenNine.GetCurrentValue(),
            m_videoWindowed.GetCurrentValue(),
            options);

        // Apply global options
        options.RefreshGraphicsSettings(globalManagers);
        options.RefreshLanguage(globalManagers);
        options.RefreshAudio(globalManagers);
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        // Shows the canvas again. Returning from a bindings screen reopens the matching controls
        // sub-panel and selects its bindings button, so the player lands where they left.
        m_optionsCanvasInstance.gameObject.SetActive(true);
        if (previousScreen is TMCKeyBindingsScreen)
        {
            OnControlsKeyboardToggle(true);
            m_keyboardBindings.m_button.Select();
        }
        else if (previousScreen is TMCGamepadBindingsScreen)
        {
            OnControlsGamepadToggle(true);
            m_gamepadBindings.m_button.Select();
        }
        else
        {
            // Any other previous screen puts focus on OK.
            m_okButton.m_button.Select();
        }
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void PauseScreenDerived()
    {
        // Open combo lists are collapsed before the canvas is hidden, so none is still expanded
        // when the screen is shown again.
        EnsureAllComboBoxesAreCollapsed(null);
        m_optionsCanvasInstance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recursively iterates and turns off canvases that are not the
    /// root canvas
    /// </summary>
    /// <param name="parentCanvas"></param>
    void TurnOffChildCanvases(Canvas parentCanvas)
    {
        // GetComponentsInChildren with true includes inactive objects and the canvas on the parent
        // itself, which is why the parent is skipped; the root canvas stays enabled while every
        // nested canvas is disabled.
        Canvas[] childCanvases = parentCanvas
            .GetComponentsInChildren<Canvas>(true);
        if (childCanvases.Length > 0)
        {
            for (int i = 0; i < childCanvases.Length; ++i)
            {
                if (childCanvases[i] == parentCanvas) continue;
                childCanvases[i].enabled = false;
                // The recursive call revisits descendants that the outer loop has already disabled
                // or will disable.
                TurnOffChildCanvases(childCanvases[i]);
            }
        }
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void StopScreenDerived()
    {
        // Undoes StartScreenDerived: hides all sub-panels, releases the time stopper, re-enables
        // gameplay input, restores the saved cursor lock and pops this input eater.
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        TurnOffChildCanvases(m_optionsCanvasInstance);
        globalManagers.RemoveTimeStopper(this);
        PlayerInput.InputEnabled = true;
        UtilityMethods.LockPlayerCursorToMouseLook(m_wasCursorLocked);
        TMCInputManager.PopInputEater(this);
        
        // Reapplies the saved language, undoing any preview from OnLanguageChange when the player
        // left without saving.
        globalManagers.SetLocalizedLanguage(
            globalManagers.m_options.m_language);
        // When MindSpaceUIManager.bInOptions is set, control goes back to the escape menu and
        // TMCInputManager.InhibitInput is called with 0.25f and true.
        if (MindSpaceUIManager.bInOptions)
        {
            MindSpaceUIManager.DisplayEscapeMenu();
            TMCInputManager.InhibitInput(0.25f, true);
        }
        System.GC.Collect();
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        // The cursor is unlocked every frame while the screen runs; StopScreenDerived restores the
        // lock state saved at start.
        UtilityMethods.LockPlayerCursorToMouseLook(false);

        // A focused navigation eater gets input first. When it returns false it loses focus, and
        // the screen's own navigation runs in the same frame with the OK button passed in.
        if ((null == m_focusedNavigationEater) || (
            false == m_focusedNavigationEater.CheckForNavigationInput()))
        {
            if (null != m_focusedNavigationEater)
            {
                m_focusedNavigationEater.OnNavEaterUnFocus();
                m_focusedNavigationEater = null;
            }

            TMCInputManager.UpdateNavigationInputForUI(
                m_okButton.m_button,
                this);
        }

        // See if we need to change our current resolution options listing
        // if we changed from fullscreen to windowed
        bool shouldBeWindowed = !Screen.fullScreen;
        // Compares the real fullscreen state with the checkbox default, not its current value, so
        // an unsaved click by the player is kept; only a change of the actual window mode resets
        // both default and current value.
        if (shouldBeWindowed != m_videoWindowed.GetDefaultValue())
        {
            // Reset our default because someone came along and changed something
            // for us.
            m_videoWindowed.SetDefaultValue(shouldBeWindowed);
            m_videoWindowed.SetCurrentValue(shouldBeWindowed);
        }

        // For checkbox checking
        shouldBeWindowed = m_videoWindowed.GetCurrentValue();
        // The tracked copy detects checkbox changes. It is updated before SetupResolutionOptions
        // because that method reads it to pick the windowed or fullscreen resolution list.
        if (m_videoWindowedTrackedValue != shouldBeWindowed)
        {
            m_videoWindowedTrackedValue = shouldBeWindowed;
            SetupResolutionOptions(false);
        }

        // For combo box canceling if user clicks away without a resolution change
        m_language.CheckForOutsideClick();
        m_screenResComboBox.CheckForOutsideClick();
        m_shadowQuality.CheckForOutsideClick();
        m_shaderQualityComboBox.CheckForOutsideClick();
        m_textureQuality.CheckForOutsideClick();
    }

    /// <summary>
    /// Collapses all combo boxes possible
    /// </summary>
    public void EnsureAllComboBoxesAreCollapsed(System.Object exceptThisOne)
    {
        // Compared by reference: passing one combo box keeps it open while the other four
        // collapse, and null collapses all five.
        if (exceptThisOne != m_language)
        {
            m_language.CollapseComboBox();
        }
        if (exceptThisOne != m_screenResComboBox)
        {
            m_screenResComboBox.CollapseComboBox();
        }
        if (exceptThisOne != m_shadowQuality)
        {
            m_shadowQuality.CollapseComboBox();
        }
        if (exceptThisOne != m_shaderQualityComboBox)
        {
            m_shaderQualityComboBox.CollapseComboBox();
        }
        if (exceptThisOne != m_textureQuality)
        {
            m_textureQuality.CollapseComboBox();
        }
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    protected override void OnGUIScreenDerived()
    {
        // Draws a debug listing only in dev mode: every resolution Screen.resolutions reports with
        // its refresh rate, then both filtered lists for the tracked windowed state.
        if (false == DebugConsoleScript.IsInDEVMode()) return;

        string debugString = (Application.isEditor) ?
            "[DEVMODE - These numbers are unreliable in the editor]\n" : "[DEVMODE]\n";

        int i;
        int maxI;
        for (i = 0, maxI = Screen.resolutions.Length; i < maxI; ++i)
        {
            debugString += Screen.resolutions[i].width +
                "x" + Screen.resolutions[i].height +
                " (" + Screen.resolutions[i].refreshRate + "Hz)\n";
        }

        bool isRunning169Mode = false;
        System.Collections.Generic.List<Resolution> validResolutions169;
        System.Collections.Generic.List<Resolution> validResolutions1610;
        TMCOptions.GetAvailableResolutions(
            m_videoWindowedTrackedValue,
            out validResolutions169,
            out validResolutions1610,
            out isRunning169Mode);

        // The native marker follows isRunning169Mode; the first block lists the
        // validResolutions1610 entries under the 16:9 header, the same pairing
        // SetupResolutionOptions uses.
        if (isRunning169Mode)
        {
            debugString += "===16:9 (native)===\n";
        }
        else
        {
            debugString += "===16:9===\n";
        }

        foreach (Resolution r in validResolutions1610)
        {
            debugString += r.width + "x" + r.height +
                " (" + r.refreshRate + "Hz)\n";
        }
        if (isRunning169Mode)
        {
            debugString += "===16:10===\n";
        }
        else
        {
            debugString += "===16:10 (native)===\n";
        }

        foreach (Resolution r in validResolutions169)
        {
            debugString += r.width + "x" + r.height +
                " (" + r.refreshRate + "Hz)\n";
        }

        // One label covering the whole screen holds the complete string.
        GUI.Label(
            new Rect(0, 0, Screen.width, Screen.height),
            debugString);
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    /// <returns></returns>
    public override bool IsScreenFinished()
    {
        // Set by OK, by either confirmation dialog when it finishes the screen, or directly when
        // exit or cancel finds nothing changed.
        return m_isFinished;
    }

    // TMCInputEaterInterface
    /// <summary>
    /// Implements TMCInputEaterInterface
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public bool OnInputAction(TMCInputAction action)
    {
        // Handles only MenuSelect and MenuExit, yet returns true whatever the action, including
        // actions outside the switch.
        switch (action)
        {
            case TMCInputAction.MenuSelect:
            {
                // With nothing focused and a gamepad in use, select hands focus to the nav eater
                // registered for the currently selected selectable; with mouse and keyboard it
                // does nothing. When something is already focused, select releases it.
                if (null == m_focusedNavigationEater)
                {
                    if (false == TMCInputManager.IsUsingMouseAndKeyboard())
                    {
                        GameObject selectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
                        if (selectedObject)
                        {
                            Selectable selectable = selectedObject.GetComponent<Selectable>();
                            TMCNavigationEaterInterface selectedNavEater;
                            // Unity objects test false when null or destroyed, so these checks
                            // cover both no selection and a selectable that was never registered.
                            if (selectable && m_selectablesToNavEatersMap.TryGetValue(selectable, out selectedNavEater))
                            {
                                m_focusedNavigationEater = selectedNavEater;
                                m_focusedNavigationEater.OnNavEaterFocus();
                            }
                        }
                    }
                }
                else
                {
                    m_focusedNavigationEater.OnNavEaterUnFocus();
                    m_focusedNavigationEater = null;
                }
            }
            break;

            case TMCInputAction.MenuExit:
            {
                // Exit first releases a focused control; only with nothing focused does it leave
                // the screen through ConfirmSave, which offers to save any changes.
                if (null == m_focusedNavigationEater)
                {
                    ConfirmSave();
                }
                else
                {
                    m_focusedNavigationEater.OnNavEaterUnFocus();
                    m_focusedNavigationEater = null;
                }
            }
            break;
        }

        return true;
    }

    /// <summary>
    /// Resets gameplay options to default
    /// </summary>
    void OnGameplayDefaultsButtonClicked()
    {
        // Restores only the gameplay controls' defaults in the UI; nothing reaches the options
        // until OK or a save confirmation.
        m_gameplayTutorials.SetToDefaultValue();
        m_notifications.SetToDefaultValue();
        m_reticleText.SetToDefaultValue();
        m_creaturePopup.SetToDefaultValue();
        m_creaturePopupDelay.SetToDefaultValue();
        m_inputHelp.SetToDefaultValue();
        EnsureAllComboBoxesAreCollapsed(null);
    }

    /// <summary>
    /// Resets audio options to default
    /// </summary>
    void OnAudioDefaultsButtonClicked()
    {
        // Language returns to the one detected at init, and subtitles then follow the same English
        // rule as OnLanguageChange.
        m_language.SetToDefaultValue();
        if (SupportedLanguage.English == m_language.GetCurrentValue())
        {
            m_subtitles.SetToDefaultValue();
        }
        else
        {
            m_subtitles.SetCurrentValue(true);
        }

        m_audioSFX.SetToDefaultValue();
        m_audioAmbient.SetToDefaultValue();
        m_audioVoice.SetToDefaultValue();
        m_audioMusic.SetToDefaultValue();
        m_audioMaster.SetToDefaultValue();
        EnsureAllComboBoxesAreCollapsed(null);
    }

    /// <summary>
    /// Shows more binding options
    /// </summary>
    void OnGamepadBindingsButtonClicked()
    {
        // When that screen returns here, ResumeScreenDerived sees TMCGamepadBindingsScreen as the
        // previous screen and reopens the gamepad sub-panel with its bindings button selected.
        GlobalManagers.GetInstance().m_screenManager
            .ShowGamepadBindings();
    }

    /// <summary>
    /// Resets gamepad options to default
    /// </summary>
    void OnGamepadDefaultsButtonClicked()
    {
        m_gamepadInvertLook.SetToDefaultValue();
        m_gamepadLookSensitivity.SetToDefaultValue();
        m_gamepadLookSensitivityMindspace.SetToDefaultValue();
        EnsureAllComboBoxesAreCollapsed(null);
    }

    /// <summary>
    /// Shows more binding options
    /// </summary>
    void OnKeyBindingsButtonClicked()
    {
        // Returning from TMCKeyBindingsScreen makes ResumeScreenDerived reopen the keyboard
        // sub-panel with this button selected.
        GlobalManagers.GetInstance().m_screenManager
            .ShowKeyBindings();
    }

    /// <summary>
    /// Resets player input options to default
    /// </summary>
    void OnPCInputDefaultsButtonClicked()
    {
        m_pcInputInvertLook.SetToDefaultValue();
        m_pcInputMouseSensitivity.SetToDefaultValue();
        m_pcInputMouseSensitivityMindspace.SetToDefaultValue();
        EnsureAllComboBoxesAreCollapsed(null);
    }

    /// <summary>
    /// Resets video options to default
    /// </summary>
    void OnVideoDefaultsButtonClicked()
    {
        // Resets every video control. The windowed default is the fullscreen state last seen by
        // UpdateScreenDerived, and the aspect defaults come from the resolution query made at
        // init.
        m_fovSlider.SetToDefaultValue();
        m_videoColorblind.SetToDefaultValue();
        m_videoWindowed.SetToDefaultValue();
        m_videoSixteenNine.SetToDefaultValue();
        m_videoSixteenTen.SetToDefaultValue();
        m_screenResComboBox.SetToDefaultValue();
        m_lightingQuality.SetToDefaultValue();
        m_shadowQuality.SetToDefaultValue();
        m_shadowDistance.SetToDefaultValue();
        m_textureQuality.SetToDefaultValue();
        m_videoVSynch.SetToDefaultValue();
        m_anisotropic.SetToDefaultValue();
        m_shaderQualityComboBox.SetToDefaultValue();
        EnsureAllComboBoxesAreCollapsed(null);

        // The tracked value is synced first so the rebuild uses the list for the default windowed
        // state; forDefaults then selects the last entry. With entries 1280x720, 1600x900 and
        // 1920x1080 the combo lands on 1920x1080 at index 2, replacing the earlier
        // SetToDefaultValue made on the old items.
        m_videoWindowedTrackedValue = m_videoWindowed.GetCurrentValue();
        SetupResolutionOptions(true);
    }

    /// <summary>
    /// Event handler for clicking the OK button
    /// </summary>
    void OnOkButtonClicked()
    {
        // Collapses open lists, writes the UI to the options and applies them, saves, and finishes
        // with no dialog even when nothing changed.
        EnsureAllComboBoxesAreCollapsed(null);
        MakeOptionsMatchUI();
        GlobalManagers.GetInstance().m_SaveLoadManager.SaveOptions();
        m_isFinished = true;
    }

    /// <summary>
    /// Dialog result from asking if the user wants to save settings
    /// just before leaving the options screen
    /// </summary>
    /// <param name="finishedModalDialog"></param>
    /// <param name="wasCanceled"></param>
    void OnSaveConfirmed(
        TMCModalDialogueScreen finishedModalDialog,
        bool wasCanceled)
    {
        // Either answer finishes the screen, but only a non-cancel answer writes and saves. A
        // cancelled answer leaves the options untouched, and StopScreenDerived then restores the
        // saved language.
        if (false == wasCanceled)
        {
            MakeOptionsMatchUI();
            GlobalManagers.GetInstance().m_SaveLoadManager
                .SaveOptions();
        }

        m_isFinished = true;
    }

    /// <summary>
    /// Leaves the screen, asking whether to save first if anything changed
    /// </summary>
    void ConfirmSave()
    {
        EnsureAllComboBoxesAreCollapsed(null);
        // When nothing changed the screen closes at once; otherwise the query dialog decides
        // through OnSaveConfirmed.
        if (DoOptionsMatchUI())
        {
            m_isFinished = true;
        }
        else
        {
            GlobalManagers.GetInstance().m_screenManager
                .ShowModalDialogue(
                    TMCStrings.QUERY_SAVEOPTIONS_BEFORE_EXIT, 
                    TMCModalDialogueScreen.Purpose.Query,
                    OnSaveConfirmed);
        }
    }

    /// <summary>
    /// Event handler for clicking the cancel button
    /// </summary>
    void ConfirmCancel()
    {
        EnsureAllComboBoxesAreCollapsed(null);
        // Same check as ConfirmSave, but the dialog asks to confirm leaving, and its handler never
        // writes the options.
        if (DoOptionsMatchUI())
        {
            m_isFinished = true;
        }
        else
        {
            GlobalManagers.GetInstance().m_screenManager
                .ShowModalDialogue(
                TMCStrings.CONFIRM_CANCEL,
                TMCModalDialogueScreen.Purpose.Query,
                OnCancelConfirmed);
        }
    }

    /// <summary>
    /// Follow up from we really mean to cancel
    /// </summary>
    /// <param name="finishedModalDialog"></param>
    /// <param name="wasCanceled"></param>
    void OnCancelConfirmed(
        TMCModalDialogueScreen finishedModalDialog,
        bool wasCanceled)
    {
        // Confirming drops the edits by finishing without MakeOptionsMatchUI; declining keeps the
        // screen open with the edits intact.
        if (false == wasCanceled)
        {
            m_isFinished = true;
        }
    }

    /// <summary>
    /// Implements TMCScreen
    /// </summary>
    /// <returns></returns>
    public override bool IsModal()
    {
        return true;
    }
}
