/*
 * Routes the game's UI screens through three independent lanes (main, secondary and subtitles),
 * each made of a pending queue, a priority-indexed stack and an active screen. The Show and Set
 * methods configure a shared screen instance and enqueue it. Nothing changes until
 * UpdateScreenManager drains each queue into its stack, updates the active screen and, when that
 * screen finishes, pops down to the next lower occupied priority. StartScreenManager must run
 * first so every screen is initialised and the outside HUD is queued as the main lane's base.
 * While a main screen above Map priority is active, an invisible blocker screen occupies the
 * secondary lane.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



[Serializable]
public class TMCScreenManager
{
  /// <summary>
  /// Reset to false by StartScreenManager each time the manager starts.
  /// </summary>
  static public bool s_hideUI = false;

  [SerializeField]
  private TMCOutsideHUDScreen m_outsideHUDScreen = new TMCOutsideHUDScreen();
  [SerializeField]
  private TMCMindspaceHUDScreen m_mindspaceHUDScreen = new TMCMindspaceHUDScreen();
  [SerializeField]
  private TMCStoryDialogueScreen m_storyDialogueScreen = new TMCStoryDialogueScreen();
  [SerializeField]
  private TMCReadableTextScreen m_readableTextScreen = new TMCReadableTextScreen();
  /// <summary>
  /// Unlike most screens here it is not serialized. The same instance serves every
  /// ShowModalDialogue call, so two calls before the next update both configure this one object.
  /// </summary>
  [NonSerialized]
  private TMCModalDialogueScreen m_modalDialogScreen = new TMCModalDialogueScreen();
  [SerializeField]
  private TMCOptionsScreen m_optionsScreen = new TMCOptionsScreen();
  [SerializeField]
  private TMCKeyBindingsScreen m_keyBindingsScreen = new TMCKeyBindingsScreen();
  [SerializeField]
  private TMCGamepadBindingsScreen m_gamepadBindingsScreen = new TMCGamepadBindingsScreen();
  [Tooltip("Modal dialog for changing a creature's name")]
  public TMCModalTextInputScreen m_editCreatureNameScreen = new TMCModalTextInputScreen();
  [SerializeField]
  private CALRERAAbilityAcquiredScreen m_abilityAcquiredScreen = new CALRERAAbilityAcquiredScreen();
  [SerializeField]
  private TMCPopUpHelpScreen m_popUpHelpScreen = new TMCPopUpHelpScreen();
  /// <summary>
  /// Two subtitle screens share the subtitle lane at different priorities. SetSubtitleEntriesForVO
  /// picks the audio-log one for Waveform VO while inside mindspace.
  /// </summary>
  [SerializeField]
  private TMCSubtitleScreen m_subtitleScreen = new TMCSubtitleScreen(TMCScreenPriority.Subtitles);
  [SerializeField]
  private TMCSubtitleScreen m_subtitleAudioLogScreen = new TMCSubtitleScreen(TMCScreenPriority.SubtitlesAudioLog);

  /// <summary>
  /// Indexed by the integer value of TMCScreenPriority, one slot per priority. This assumes the
  /// enum values run 0..Length-1 with no gaps.
  /// </summary>
  [NonSerialized]
  private TMCScreen[] m_mainScreenStack = UtilityMethods.CreatePopulatedArray<TMCScreen>(s_priorityEnums.Length, () => null);
  [NonSerialized]
  private Queue<TMCScreen> m_mainPendingScreenQueue = new Queue<TMCScreen>();
  [NonSerialized]
  private TMCScreen m_mainActiveScreen = null;
  [NonSerialized]
  private TMCScreen[] m_secondaryScreenStack = UtilityMethods.CreatePopulatedArray<TMCScreen>(s_priorityEnums.Length, () => null);
  [NonSerialized]
  private Queue<TMCScreen> m_secondaryPendingScreenQueue = new Queue<TMCScreen>();
  [NonSerialized]
  private TMCScreen m_secondaryActiveScreen = null;
  [NonSerialized]
  private TMCScreen[] m_subtitleScreenStack = UtilityMethods.CreatePopulatedArray<TMCScreen>(s_priorityEnums.Length, () => null);
  [NonSerialized]
  private Queue<TMCScreen> m_subtitlePendingScreenQueue = new Queue<TMCScreen>();
  [NonSerialized]
  private TMCScreen m_subtitleActiveScreen = null;
  [NonSerialized]
  public TMCMapScreen m_mapScreen = new TMCMapScreen();
  /// <summary>
  /// Urgent priority, so once pushed it becomes active above lower-priority secondary screens; see
  /// UpdateScreenManager.
  /// </summary>
  [NonSerialized]
  private TMCStackBlockerScreen m_secondaryBlockerScreen = new TMCStackBlockerScreen(TMCScreenPriority.Urgent);

  /// <summary>
  /// Set when a lane's active screen finishes, then passed to ResumeScreen of the screen revealed
  /// beneath it.
  /// </summary>
  [NonSerialized]
  private TMCScreen m_lastScreenToFinishMain;
  [NonSerialized]
  private TMCScreen m_lastScreenToFinishSecondary;
  [NonSerialized]
  private TMCScreen m_lastScreenToFinishSubtitles;

  /// <summary>
  /// Main screens with a priority strictly greater than this raise the secondary blocker; Map
  /// itself does not.
  /// </summary>
  private const TMCScreenPriority kPriorityAboveWhichSecondaryBecomesSubmissive = TMCScreenPriority.Map;

  /// <summary>
  /// Static, so it is filled before any instance field initialiser reads its Length to size the
  /// three stacks.
  /// </summary>
  static Array s_priorityEnums = Enum.GetValues(typeof(TMCScreenPriority));

  [SerializeField]
  GUIStyle m_infoGUIStyle;
  [SerializeField]
  GUIStyle m_tooltipGUIStyle;
  [SerializeField]
  GUIStyle m_lineGUIStyle;
  [SerializeField]
  Canvas m_reticleCanvasPrefab;

  /// <summary>
  /// Only the main and secondary active screens are checked. Main is tested first, and subtitle
  /// screens are never considered.
  /// </summary>
  public bool IsAnyModalActive()
  {
    bool anyModalActive = false;
    if (m_mainActiveScreen != null)
      anyModalActive = m_mainActiveScreen.IsModal();

    if (!anyModalActive && m_secondaryActiveScreen != null)
      anyModalActive = m_secondaryActiveScreen.IsModal();

    return anyModalActive;
  }

  /// <summary>
  /// True only when the story dialogue screen is the main lane's top screen. If a higher-priority
  /// screen covers it, this returns false.
  /// </summary>
  public bool IsStoryScreenActive()
  {
    bool isStoryScreenActive = false;
    if (m_mainActiveScreen != null)
    {
      TMCStoryDialogueScreen storyDialogueScreen = m_mainActiveScreen as TMCStoryDialogueScreen;
      isStoryScreenActive = (storyDialogueScreen != null);
    }
    return isStoryScreenActive;
  }

  /// <summary>
  /// Each call returns a new copy, so callers can change the style without altering the serialized
  /// original.
  /// </summary>
  public GUIStyle CloneInfoGUIStyle() { return new GUIStyle(m_infoGUIStyle); }
  public GUIStyle CloneTooltipGUIStyle() { return new GUIStyle(m_tooltipGUIStyle); }
  public GUIStyle CloneLineGUIStyle() { return new GUIStyle(m_lineGUIStyle); }

  /// <summary>
  /// The instance starts disabled; the caller must enable it for the reticle to show.
  /// </summary>
  public Canvas CreateReticleCanvasInstance()
  {
    Canvas reticleCanvasInstance = UnityEngine.Object.Instantiate(m_reticleCanvasPrefab) as Canvas;
    reticleCanvasInstance.enabled = false;

    return reticleCanvasInstance;
  }

  /// <summary>
  /// Like the other Show methods, this only configures the screen and queues it, and it appears on
  /// the next UpdateScreenManager. Queuing the same instance twice before then leaves one stack
  /// entry, because the second push is skipped as redundant.
  /// </summary>
  public void ShowReadablePage(string pageText)
  {
    m_readableTextScreen.OpenPageText(pageText);
    m_mainPendingScreenQueue.Enqueue(m_readableTextScreen);
  }
  public void ShowModalDialogue(string modal, TMCModalDialogueScreen.Purpose dialogPurpose = TMCModalDialogueScreen.Purpose.Notification, TMCModalDialogueScreen.DialogueFinishedDelegate dialogueFinishedDelegate = null)
  {
    m_modalDialogScreen.SetModalText(modal, dialogPurpose, dialogueFinishedDelegate);
    m_mainPendingScreenQueue.Enqueue(m_modalDialogScreen);
  }
  public void ShowTextInputDialogue(TMCModalTextInputScreen inputDialogue, string startingText, string placeholderPrompt, string headerText, string footerText, TMCModalTextInputScreen.InputFinishedDelegate inputFinishedDelegate)
  {
    inputDialogue.SetupForTextInput(startingText, placeholderPrompt, headerText, footerText, inputFinishedDelegate);
    m_mainPendingScreenQueue.Enqueue(inputDialogue);
  }

  /// <summary>
  /// Goes to the secondary lane, so it runs alongside whatever the main lane shows.
  /// </summary>
  public void ShowAbilityPopup(string ability, bool clearPreviousQueue, Color msgColor)
  {
    m_abilityAcquiredScreen.SetModalText(ability, clearPreviousQueue, msgColor);
    m_secondaryPendingScreenQueue.Enqueue(m_abilityAcquiredScreen);
  }

  public void OnEnterMindspace()
  {
    m_mainPendingScreenQueue.Enqueue(m_mindspaceHUDScreen);
  }

  public void SetStatusMsg(string statusMsg, float displayDuration, GameObject calloutSource = null)
  {
    bool isInsideMindSpace;
    // The bool return chooses the HUD; the out value is not used here.
    if (MindSpaceUIManager.IsInsideMindSpace(out isInsideMindSpace))
      m_mindspaceHUDScreen.SetStatusMsg(statusMsg, displayDuration, calloutSource);
    else
      m_outsideHUDScreen.SetStatusMsg(statusMsg, displayDuration, calloutSource);
  }
  /// <summary>
  /// Always targets the outside HUD, even inside mindspace.
  /// </summary>
  public void SetStatusMsgWithCustomColors(string statusMsg, float displayDuration, Color tooltipColor, Color tooltipPulseColor)
  {
    m_outsideHUDScreen.SetStatusMsgWithCustomColors(statusMsg, displayDuration, tooltipColor, tooltipPulseColor);
  }

  public void ShowPopUpHelp(string help, float displayDuration, Color color, bool clearPreviousQueue = false)
  {
    // An empty help string queues nothing.
    if (help.Length > 0)
    {
      m_popUpHelpScreen.SetNonModalPopupText(help, displayDuration, color, clearPreviousQueue);
      m_secondaryPendingScreenQueue.Enqueue(m_popUpHelpScreen);
    }
  }

  public void ShowBodyInfo(BodyComponent targetedBody, string bodyName)
  {
    m_outsideHUDScreen.ShowBodyInfo(targetedBody, bodyName);
  }

  public void OnMapShow()
  {
    m_mainPendingScreenQueue.Enqueue(m_mapScreen);
  }
  public void OnMapHide()
  {
    // Hiding does not dequeue or pop the map here; only ReleaseBlocker is called on it.
    m_mapScreen.ReleaseBlocker();
  }

  public void QueueInfo(string infoMsg)
  {
    // Info messages are dropped when the player body reports IsSkyBastard.
    if (WorldManager.s_PlayerBody.IsSkyBastard())
      return;

    m_outsideHUDScreen.QueueInfo(infoMsg);
  }

  public void SetSubtitleEntriesForVO(TMCManagedVO drivingVO, List<TMCSubtitleEntry> subtitleEntries)
  {
    if (subtitleEntries == null)
      return;

    if (subtitleEntries.Count == 0)
      return;

    TMCOptions options = GlobalManagers.GetInstance().m_options;
    // Subtitles are skipped only when narrative subtitles are off and the language is English. For
    // example, a player with French selected still gets them with the option off.
    if (!options.m_narrativeSubtitles && options.m_language == SupportedLanguage.English)
      return;

    bool isOutsideMindspace;
    bool vo_and_mind_same = (drivingVO.m_synesthesia == GlowAudio.Waveform);
    // IsInsideMindSpace is only called when the VO's synesthesia is Waveform, because &&
    // short-circuits.
    bool is_active_mind = vo_and_mind_same && MindSpaceUIManager.IsInsideMindSpace(out isOutsideMindspace);

    if (is_active_mind)
    {
      m_subtitleAudioLogScreen.SetSubtitleEntriesForVO(drivingVO, subtitleEntries);
      m_subtitlePendingScreenQueue.Enqueue(m_subtitleAudioLogScreen);
    }
    else
    {
      m_subtitleScreen.SetSubtitleEntriesForVO(drivingVO, subtitleEntries);
      m_subtitlePendingScreenQueue.Enqueue(m_subtitleScreen);
    }
  }

  public void SetSubtitleEntriesForMovie(MovieTexture drivingMovie, List<TMCSubtitleEntry> subtitleEntries)
  {
    if (subtitleEntries == null)
      return;

    if (subtitleEntries.Count == 0)
      return;

    TMCOptions options = GlobalManagers.GetInstance().m_options;
    if (!options.m_narrativeSubtitles && options.m_language == SupportedLanguage.English)
      return;

    m_subtitleScreen.SetSubtitleEntriesForMovie(drivingMovie, subtitleEntries);
    m_subtitlePendingScreenQueue.Enqueue(m_subtitleScreen);
  }

  public void DisplayStoryDialogue(string dialogueText, float displayTime)
  {
    m_storyDialogueScreen.DisplayStoryDialogue(dialogueText, displayTime);
    m_mainPendingScreenQueue.Enqueue(m_storyDialogueScreen);
  }
  /// <summary>
  /// The audio-log screen is ended only when drivingVO is non-null and matches its driving VO. Any
  /// other call, including one with a null VO, ends the regular subtitle screen.
  /// </summary>
  public void EndSubtitles(TMCManagedVO drivingVO)
  {
    if (drivingVO != null && m_subtitleAudioLogScreen.GetDrivingVO() == drivingVO)
    {
      m_subtitleAudioLogScreen.EndSubtitles(true);
    }
    else
    {
      m_subtitleScreen.EndSubtitles(false);
    }
  }

  public void ShowOptions()
  {
    m_mainPendingScreenQueue.Enqueue(m_optionsScreen);
  }

  public void ShowKeyBindings()
  {
    m_mainPendingScreenQueue.Enqueue(m_keyBindingsScreen);
  }
  public void ShowGamepadBindings()
  {
    m_mainPendingScreenQueue.Enqueue(m_gamepadBindingsScreen);
  }
  /// <summary>
  /// Both binding screens are committed or reverted together, keyboard first.
  /// </summary>
  public void CommitInputBindings()
  {
    m_keyBindingsScreen.CommitBindings();
    m_gamepadBindingsScreen.CommitBindings();
  }
  public void RevertInputBindings()
  {
    m_keyBindingsScreen.RevertBindings();
    m_gamepadBindingsScreen.RevertBindings();
  }

  public bool HasInputBindingBeenAltered()
  {
    return m_keyBindingsScreen.HasBindingBeenAltered() || m_gamepadBindingsScreen.HasBindingBeenAltered();
  }

  /// <summary>
  /// Every screen is initialised with this manager before any is pushed. The outside HUD is then
  /// queued so the first update makes it the main lane's base screen.
  /// </summary>
  public void StartScreenManager()
  {
    s_hideUI = false;

    m_outsideHUDScreen.InitScreen(this);
    m_mindspaceHUDScreen.InitScreen(this);
    m_subtitleScreen.InitScreen(this);
    m_subtitleAudioLogScreen.InitScreen(this);
    m_storyDialogueScreen.InitScreen(this);
    m_readableTextScreen.InitScreen(this);
    m_modalDialogScreen.InitScreen(this);
    m_optionsScreen.InitScreen(this);
    m_keyBindingsScreen.InitScreen(this);
    m_gamepadBindingsScreen.InitScreen(this);
    m_mapScreen.InitScreen(this);
    m_editCreatureNameScreen.InitScreen(this);
    m_abilityAcquiredScreen.InitScreen(this);
    m_popUpHelpScreen.InitScreen(this);
    m_secondaryBlockerScreen.InitScreen(this);

    m_mainPendingScreenQueue.Enqueue(m_outsideHUDScreen);
  }

  /// <summary>
  /// Shared by every ProcessPendingScreens call and only meaningful during one call.
  /// </summary>
  [NonSerialized]
  static Queue<TMCScreen>.Enumerator s_pendingScreenQueueIterator;
  /// <summary>
  /// Drains a lane's queue in FIFO order. Each incoming screen takes the slot for its priority,
  /// stopping any different screen already there, and is started. It becomes active only if its
  /// priority is at least the current active one, so a later screen of equal priority takes over.
  /// The old active screen is paused and the new one is resumed with it. Example: with an active
  /// priority-2 screen, an incoming priority-1 screen is started but stays underneath; an incoming
  /// priority-3 screen then pauses the priority-2 one and becomes active.
  /// </summary>
  static void ProcessPendingScreens(ref TMCScreen activeScreen, ref Queue<TMCScreen> pendingScreenQueue, ref TMCScreen[] screenStack)
  {
    // -1 when the lane is empty, so the first incoming screen always becomes active.
    int activePriority = (activeScreen == null) ? -1 : (int)(activeScreen.GetScreenPriority());
    s_pendingScreenQueueIterator = pendingScreenQueue.GetEnumerator();
    TMCScreen incomingScreen;

    TMCScreen lastActiveScreen = activeScreen;

    while (s_pendingScreenQueueIterator.MoveNext())
    {
      incomingScreen = s_pendingScreenQueueIterator.Current;
      TMCScreenPriority screenPriority = incomingScreen.GetScreenPriority();
      int intScreenPriority = (int)(screenPriority);
      TMCScreen currentScreenInStack = screenStack[intScreenPriority];

      // A screen already in its own slot is not restarted, so repeated enqueues within a frame or
      // across frames are ignored.
      if (currentScreenInStack == incomingScreen)
      {
        continue; //special case of a redundant push
      }

      if (intScreenPriority >= activePriority)
      {
        if (activeScreen != null)
          activeScreen.PauseScreen();

        lastActiveScreen = activeScreen;
        activePriority = intScreenPriority;
        activeScreen = incomingScreen;
      }
      if (currentScreenInStack != null)
        currentScreenInStack.StopScreen();

      screenStack[intScreenPriority] = incomingScreen;
      incomingScreen.StartScreen();
      //dont resume if we dont end up on top of the stack
      if (activeScreen == incomingScreen)
        incomingScreen.ResumeScreen(lastActiveScreen);
    }
    // The queue is emptied only after the loop, since changing a Queue while enumerating it
    // invalidates the enumerator.
    pendingScreenQueue.Clear();
  }

  /// <summary>
  /// Runs the lanes in a fixed order each frame. Main runs first, so the blocker decision below
  /// reflects this frame's main screen. Secondary runs next, so a blocker enqueued here is pushed
  /// in the same frame. Subtitles run last.
  /// </summary>
  public void UpdateScreenManager(float deltaSeconds)
  {
    ProcessPendingScreens(ref m_mainActiveScreen, ref m_mainPendingScreenQueue, ref m_mainScreenStack);
    UpdateActiveScreen(ref m_mainActiveScreen, ref m_lastScreenToFinishMain, ref m_mainScreenStack, deltaSeconds);

    // With no main screen the priority reads as Ambient, which never raises the blocker.
    TMCScreenPriority highestActivePriority = ((m_mainActiveScreen == null) ? TMCScreenPriority.Ambient : m_mainActiveScreen.GetScreenPriority());
    bool shouldShowSecondaryBlocker = (highestActivePriority > kPriorityAboveWhichSecondaryBecomesSubmissive);
    //If the main screen is a high priority screen, we need some way to shift the active mouse focus to that screen. Since the secondary (mouse) screen will always want focus, a blocker screen is used as an invisible 'wall'.
    if (shouldShowSecondaryBlocker)
    {
      // Re-enqueued every frame while it is not the active secondary screen. If it already holds
      // its Urgent slot under a higher screen, the push is skipped as redundant.
      if (m_secondaryBlockerScreen != m_secondaryActiveScreen)
        m_secondaryPendingScreenQueue.Enqueue(m_secondaryBlockerScreen);
    }
    else if (m_secondaryBlockerScreen == m_secondaryActiveScreen)
    {
      // Once the main lane drops to Map priority or below, the blocker is released, but only while
      // it is the active secondary screen.
      m_secondaryBlockerScreen.ReleaseBlocker();
    }

    ProcessPendingScreens(ref m_secondaryActiveScreen, ref m_secondaryPendingScreenQueue, ref m_secondaryScreenStack);
    UpdateActiveScreen(ref m_secondaryActiveScreen, ref m_lastScreenToFinishSecondary, ref m_secondaryScreenStack, deltaSeconds);

    ProcessPendingScreens(ref m_subtitleActiveScreen, ref m_subtitlePendingScreenQueue, ref m_subtitleScreenStack);
    UpdateActiveScreen(ref m_subtitleActiveScreen, ref m_lastScreenToFinishSubtitles, ref m_subtitleScreenStack, deltaSeconds);
  }

  /// <summary>
  /// A finished active screen is paused, stopped and cleared from its slot, and the scan then walks
  /// down from its priority to the next occupied slot. Example: with a HUD in slot 0 and the map in
  /// slot 2, when the map finishes, slot 1 is empty and the HUD becomes active. If no screen is
  /// found, the lane has no active screen. The revealed screen is not updated this frame; on the
  /// next call it is resumed with the finished screen if paused, then updated.
  /// </summary>
  private static void UpdateActiveScreen(ref TMCScreen activeScreen, ref TMCScreen lastScreenToFinish, ref TMCScreen[] screenStack, float deltaSeconds)
  {
    if (activeScreen == null)
      return;

    if (activeScreen.IsScreenFinished())
    {
      lastScreenToFinish = activeScreen;
      activeScreen.PauseScreen();
      activeScreen.StopScreen();
      int currentScreenValue = (int)(activeScreen.GetScreenPriority());
      screenStack[currentScreenValue] = null;
      activeScreen = null;
      while (currentScreenValue > 0)
      {
        currentScreenValue--;
        activeScreen = screenStack[currentScreenValue];
        if (activeScreen != null)
          break;
      }
    }
    else
    {
      if (activeScreen.GetScreenState() == TMCScreenState.OnTheStackPaused)
        activeScreen.ResumeScreen(lastScreenToFinish);

      activeScreen.UpdateScreen(deltaSeconds);
    }
  }

  /// <summary>
  /// Lists each stack from highest to lowest priority with slot name, type and state. The subtitle
  /// lane shows only its active screen.
  /// </summary>
  public string GetDebugInfoForScreenManager()
  {
    string debugInfo = "=== TMCScreenManager ===\n";

    debugInfo += "Main Stack\n";
    if (m_mainActiveScreen == null)
      debugInfo += "\tNo Active Main Screen\n";
    else
      debugInfo += m_mainActiveScreen.GetDebugInfoForScreen();

    TMCScreenPriority[] screenPriorities = Enum.GetValues(typeof(TMCScreenPriority)) as TMCScreenPriority[];
    for (int screenIndex = screenPriorities.Length - 1; screenIndex >= 0; screenIndex--)
    {
      TMCScreenPriority screenPriority = screenPriorities[screenIndex];
      // The position screenIndex serves as both the enum array index and the stack slot, matching
      // how the stacks are indexed by priority value.
      TMCScreen screenInPriority = m_mainScreenStack[screenIndex];
      if (screenInPriority != null)
      {
        debugInfo += "\t[" + screenPriority.ToString() + "]";
        debugInfo += " " + screenInPriority.GetType().ToString();
        debugInfo += " " + screenInPriority.GetScreenState().ToString();
        debugInfo += "\n";
      }
    }

    debugInfo += "Secondary Stack\n";
    if (m_secondaryActiveScreen == null)
      debugInfo += "\tNo Active Secondary Screen\n";
    else
      debugInfo += m_secondaryActiveScreen.GetDebugInfoForScreen();

    for (int screenIndex = screenPriorities.Length - 1; screenIndex >= 0; screenIndex--)
    {
      TMCScreenPriority screenPriority = screenPriorities[screenIndex];
      TMCScreen screenInPriority = m_secondaryScreenStack[screenIndex];
      if (screenInPriority != null)
      {
        debugInfo += "\t[" + screenPriority.ToString() + "]";
        debugInfo += " " + screenInPriority.GetType().ToString();
        debugInfo += " " + screenInPriority.GetScreenState().ToString();
        debugInfo += "\n";
      }
    }

    if (m_subtitleActiveScreen == null)
      debugInfo += "\tNo Active Subtitles\n";
    else
      debugInfo += m_subtitleActiveScreen.GetDebugInfoForScreen();

    return debugInfo;
  }

  /// <summary>
  /// Only the main and secondary active screens draw here. A screen that has finished but not yet
  /// been popped by an update is skipped.
  /// </summary>
  public void OnGUIScreenManager()
  {
    if (m_mainActiveScreen != null && !m_mainActiveScreen.IsScreenFinished())
    {
      m_mainActiveScreen.OnGUIScreen();
    }

    if (m_secondaryActiveScreen != null && !m_secondaryActiveScreen.IsScreenFinished())
    {
      m_secondaryActiveScreen.OnGUIScreen();
    }
  }
}
