/*
 * Restores a saved scene from its save file over many frames, as one state of the save/load state
 * machine. OnEnterState opens the reader and checks that the file belongs to the loaded level.
 * TickState then moves through SceneLoadState in declaration order, doing either a whole manager
 * pass or a single GameObject or FSM per tick. The GameObject and FSM dictionaries are shared with
 * the owning manager, and between phases they are walked through stored enumerators. While this
 * runs, the state swallows input, stops game time, shows goal and tip popups, and reports its
 * progress until IsStateFinished lets the machine leave.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using TMCSortingLayersDefines;
using UnityEngine;

public class TMCSaveLoadStateSceneLoad : TMCSaveLoadState, TMCInputEaterInterface
{
	/// <summary>
	/// Declaration order is the execution order, and CheckForProTipRefresh compares these values
	/// with '&gt;', so reordering members changes when the goal prompt first appears.
	/// </summary>
	private enum SceneLoadState
	{
		PreLoadManagers,
		PreLoadComponents,
		LoadManagers,
		LoadGameObjects,
		LoadComponents,
		LoadPlaymaker,
		PostLoadManagers,
		PostLoadComponents
	}

	/// <summary>
	/// Popup cycle shown during loading. DisplayingProtip has no case in CheckForProTipRefresh, so
	/// once a key press shows a tip, the goal/prompt alternation stops.
	/// </summary>
	private enum LoadingPromptState
	{
		WaitingForManagersToLoad,
		DisplayingGoal,
		PromptingForButtonPress,
		DisplayingProtip
	}

	/// <summary>
	/// Request that asks the state machine to enter this state.
	/// </summary>
	public class Request : FSMStateRequest
	{
		public Request()
			: base(typeof(TMCSaveLoadStateSceneLoad))
		{
		}
	}

	private static Color s_OldProColor = TMC_GUIUtilityMethods.ConvertHTMLStringToColor("#880088");

	[NonSerialized]
	private string m_progressLabels = string.Empty;

	/// <summary>
	/// Label and duration of the longest gap between two progress notes, tracked only in DEV mode.
	/// </summary>
	[NonSerialized]
	private Pair<string, float> m_slowestTotalObject = new Pair<string, float>(string.Empty, 0f);

	/// <summary>
	/// GameObjects whose LoadGenericGameObject call returned false; their components and PlayMaker
	/// FSMs are skipped in later phases.
	/// </summary>
	[NonSerialized]
	private List<GameObject> m_unsavedGameObjects = new List<GameObject>();

	private SceneLoadState m_sceneLoadState;

	private Dictionary<GameObject, string> m_saveLoadGameObjectIDs;

	/// <summary>
	/// Enumerators are stored so each tick can advance by one entry. They are re-fetched at the
	/// start of every phase, and the dictionaries must not change during a phase or MoveNext will
	/// throw.
	/// </summary>
	private Dictionary<GameObject, string>.Enumerator m_saveLoadGameObjectIDsIterator;

	private Dictionary<PlayMakerFSM, string> m_saveLoadPlaymakerIDs;

	private Dictionary<PlayMakerFSM, string>.Enumerator m_playMakerIterator;

	private ES2Reader m_activeReader;

	private bool m_doneLoading;

	private float m_startTimeOfLoad;

	private float m_startTimeOfCurrentPhase;

	private TMCScreenManager m_screenManager;

	private int m_progressCounter;

	/// <summary>
	/// Set in OnEnterState to 3 manager notes + 4 notes per GameObject (one per object phase) + 1
	/// per FSM. Example: 10 objects and 5 FSMs give 48.
	/// </summary>
	private int m_progressExpectedTotal;

	[NonSerialized]
	private float m_lastNoteTime;

	private List<string> m_shuffledLocTags = new List<string>();

	private int m_shuffledLocTagIndex;

	private LoadingPromptState m_loadingPromptState;

	/// <summary>
	/// Seconds left for the current goal or prompt popup, decremented by the tick's delta time.
	/// </summary>
	private float m_promptDisplayCountdown = 1f;

	private const float kGoalDuration = 8f;

	private const float kProtipPromptDuration = 8f;

	private static string[] s_ProTipLocTagsGeneral = new string[41]
	{
		"PROTIP_DIE", "PROTIP_GHOSTWALK", "PROTIP_TELEPORTERS", "PROTIP_THROWDISTANCE", "PROTIP_MINDSWAP", "PROTIP_MAPSUMMON", "PROTIP_WAYPOINTS", "PROTIP_GROUPTHINK", "PROTIP_CREATUREAFFORDANCES", "PROTIP_FRENEMIES",
		"PROTIP_INTRINSICPROPERTIES", "PROTIP_STATUPGRADES", "PROTIP_CREATURERENAME", "PROTIP_GHOSTPAIN", "PROTIP_CREATURESPECIALCOUNT", "PROTIP_CREATUREALLYFACTIONCOUNT", "PROTIP_CREATUREENEMYFACTIONCOUNT", "PROTIP_STUCKUSEMAP", "PROTIP_WAYPOINTCOMBAT", "PROTIP_HAZARDAVOIDANCE",
		"PROTIP_TOOMANYCOOKS", "PROTIP_PARASITERESET", "PROTIP_HOVERTHROW", "TutorialLostPets", "FreeEditPets", "NoTrapFly", "TutorialMindSwapTreasure", "TutorialAlliesFollow", "TutorialTrapTooBig", "TutorialGhosts",
		"TutorialFloat", "TutorialCantUsePowersOnSelf", "ReferenceMovingAbilities", "ReferenceImmobileCreatures", "ReferenceNeutralCreatures", "ReferenceBodyguards", "ReferenceEnemyField", "ReferenceDisarming", "MapSummonWhileGhosted", "TUTORIAL_CYCLEALLY",
		"PROTIP_WAYPOINTKILL"
	};

	private static string[] s_ProTipLocTagsMouse = new string[8] { "PROTIP_SUMMONALLIESMOUSE", "PROTIP_CHAINFILLMOUSE", "PROTIP_CONTROLSMOUSE", "PROTIP_NEXTALLYMOUSE", "TutorialSwitchTool", "TutorialPauseMenu", "TutorialMapScreen", "TutorialAudioLogs" };

	private static string[] s_ProTipLocTagsGamepad = new string[8] { "PROTIP_SUMMONALLIESGAMPAD", "PROTIP_CHAINFILLGAMEPAD", "PROTIP_CONTROLSGAMEPAD", "PROTIP_NEXTALLYGAMEPAD", "TutorialSwitchToolGamepad", "TutorialPauseMenuGamepad", "TutorialMapScreenGamepad", "TutorialAudioLogsGamepad" };

	/// <summary>
	/// Takes the owning manager's dictionary instances rather than copies, so this state iterates
	/// whatever objects the manager has registered.
	/// </summary>
	protected override void InitializeSaveLoadStateDerived()
	{
		m_saveLoadGameObjectIDs = m_owningSaveLoadManager.m_saveLoadGameObjectIDs;
		m_saveLoadPlaymakerIDs = m_owningSaveLoadManager.m_saveLoadPlaymakerIDs;
	}

	/// <summary>
	/// Setup order matters: input eating and the time stopper are added here and undone in
	/// OnExitState. A missing file or a level mismatch sets m_doneLoading with a null reader, so
	/// the state reports finished at once.
	/// </summary>
	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		TMCInputManager.PushInputEater(this);
		GlobalManagers.GetInstance().AddTimeStopper(this);
		m_unsavedGameObjects.Clear();
		Screen.lockCursor = true;
		UtilityMethods.LockPlayerCursorToMouseLook(true);
		string sceneFileName = SaveLoadManager.GetSceneFileName(Application.loadedLevelName);
		if (ES2.Exists(sceneFileName))
		{
			m_activeReader = ES2Reader.Create(sceneFileName);
			string savedLevelName = m_activeReader.Read<string>("loadedLevelName");
			// The file version is stored statically, presumably for load code that runs later to
			// check.
			SaveLoadManager.s_loadedSceneFileVersion = new TMCSaveFileVersion(m_activeReader.Read<string>("kTMCSaveFileVersion"));
			if (Application.loadedLevelName == savedLevelName)
			{
				m_sceneLoadState = SceneLoadState.PreLoadManagers;
				m_doneLoading = false;
			}
			else
			{
				Debug.LogError("Save File from " + savedLevelName + " can't be loaded if the current level is " + Application.loadedLevelName + ". Make sure code changes the scene before calling load for this file");
				m_activeReader = null;
				m_doneLoading = true;
			}
		}
		else
		{
			Debug.LogError(sceneFileName + " does not exist for restoring the scene.");
			m_activeReader = null;
			m_doneLoading = true;
		}
		m_startTimeOfLoad = Time.realtimeSinceStartup;
		m_screenManager = GlobalManagers.GetInstance().m_screenManager;
		m_progressCounter = 0;
		// Object counts are read now, so objects registered after this point would push the
		// counter past the total.
		m_progressExpectedTotal = 3 + 4 * m_saveLoadGameObjectIDs.Count + m_saveLoadPlaymakerIDs.Count;
		m_progressLabels = string.Empty;
		m_lastNoteTime = Time.realtimeSinceStartup;
		m_slowestTotalObject.m_first = string.Empty;
		m_slowestTotalObject.m_second = 0f;
		m_loadingPromptState = LoadingPromptState.WaitingForManagersToLoad;
		m_promptDisplayCountdown = 0f;
		// Builds the tip order by inserting each tag at a random index below the current count;
		// Unity's integer Random.Range excludes its upper bound. Input-specific tags are mixed in
		// after the general ones.
		m_shuffledLocTags.Clear();
		int tagCount = s_ProTipLocTagsGeneral.Length;
		m_shuffledLocTags.Add(s_ProTipLocTagsGeneral[0]);
		for (int i = 1; i < tagCount; i++)
		{
			m_shuffledLocTags.Insert(UnityEngine.Random.Range(0, m_shuffledLocTags.Count), s_ProTipLocTagsGeneral[i]);
		}
		if (TMCInputManager.IsUsingMouseAndKeyboard())
		{
			tagCount = s_ProTipLocTagsMouse.Length;
			for (int j = 0; j < tagCount; j++)
			{
				m_shuffledLocTags.Insert(UnityEngine.Random.Range(0, m_shuffledLocTags.Count), s_ProTipLocTagsMouse[j]);
			}
		}
		else
		{
			tagCount = s_ProTipLocTagsGamepad.Length;
			for (int k = 0; k < tagCount; k++)
			{
				m_shuffledLocTags.Insert(UnityEngine.Random.Range(0, m_shuffledLocTags.Count), s_ProTipLocTagsGamepad[k]);
			}
		}
		m_shuffledLocTagIndex = 0;
	}

	/// <summary>
	/// Returns false when there is no goal text, so callers fall back to the button-press prompt.
	/// </summary>
	private bool DisplayGoal()
	{
		if (WorldManager.m_CurrentGoalText.Length > 0)
		{
			m_screenManager.ShowPopUpHelp(TMCStrings.GOAL + ": " + WorldManager.m_CurrentGoalText, 888f, Color.cyan, true);
			return true;
		}
		return false;
	}

	private void DisplayProtipPrompt()
	{
		m_screenManager.ShowPopUpHelp(UtilityMethods.GetLocalizedString("PROTIP_PROMPT"), 888f, s_OldProColor, true);
	}

	/// <summary>
	/// While step mode or app pause is active, the note timer keeps being reset, so paused time is
	/// not counted as the slowest object's load time.
	/// </summary>
	public override void TickState(float fDeltaSeconds)
	{
		if (DebugConsoleScript.s_wantsStepMode || GlobalManagers.s_isAppExecutionPaused)
		{
			m_lastNoteTime = Time.realtimeSinceStartup;
		}
		switch (m_sceneLoadState)
		{
		case SceneLoadState.PreLoadManagers:
			TickPreLoadManagers(fDeltaSeconds);
			break;
		case SceneLoadState.PreLoadComponents:
			TickPreLoadComponents(fDeltaSeconds);
			break;
		case SceneLoadState.LoadManagers:
			TickLoadManagers(fDeltaSeconds);
			break;
		case SceneLoadState.LoadGameObjects:
			TickLoadGameObjects(fDeltaSeconds);
			break;
		case SceneLoadState.LoadComponents:
			TickLoadComponents(fDeltaSeconds);
			break;
		case SceneLoadState.LoadPlaymaker:
			TickLoadPlaymaker(fDeltaSeconds);
			break;
		case SceneLoadState.PostLoadManagers:
			TickPostLoadManagers(fDeltaSeconds);
			break;
		case SceneLoadState.PostLoadComponents:
			TickPostLoadComponents(fDeltaSeconds);
			break;
		}
		// Runs on every tick, including the phase that completes loading.
		CheckForProTipRefresh(fDeltaSeconds);
	}

	/// <summary>
	/// Waits, one tick at a time, until the global managers report finished loading, then runs all
	/// three manager preloads in this tick. Player input stays disabled until OnExitState.
	/// </summary>
	private void TickPreLoadManagers(float fDeltaSeconds)
	{
		GlobalManagers instance = GlobalManagers.GetInstance();
		if (!instance.IsFinishedLoading())
		{
			return;
		}
		PlayerInput.InputEnabled = false;
		m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
		UtilityMethods.Log("======== PreLoadGame");
		instance.m_LifePoolManager.PreLoadGame();
		instance.m_NPCManager.PreLoadGame();
		instance.m_WorldManager.PreLoadGame();
		UtilityMethods.Log("======== PRELOADGAME took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds to complete");
		NoteLoadingProgress("Managers PreLoad");
		m_sceneLoadState = SceneLoadState.PreLoadComponents;
		m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
		UtilityMethods.Log("======== PreLoadComponents: " + Application.loadedLevelName);
		// Starts the per-object preload walk that the next phase advances.
		m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
	}

	/// <summary>
	/// Preloads one GameObject per tick. Destroyed (null) entries are skipped without a progress
	/// note, so the counter can finish below the expected total.
	/// </summary>
	private void TickPreLoadComponents(float fDeltaSeconds)
	{
		if (m_saveLoadGameObjectIDsIterator.MoveNext())
		{
			KeyValuePair<GameObject, string> current = m_saveLoadGameObjectIDsIterator.Current;
			GameObject key = current.Key;
			if (null != key)
			{
				m_owningSaveLoadManager.PreLoadGenericComponents(key);
				NoteLoadingProgress(key.name);
			}
		}
		else
		{
			UtilityMethods.Log("======== PRELOADCOMPONENTS took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds for " + m_saveLoadGameObjectIDs.Count + " GameObjects");
			m_sceneLoadState = SceneLoadState.LoadManagers;
			m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
			UtilityMethods.Log("======== LoadGameObjects: " + Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Loads all three managers in one tick, in the same order as the preload, before any
	/// GameObject data is read. The player's scene-specific data is read from the
	/// "PlayerSceneSpecific" key.
	/// </summary>
	private void TickLoadManagers(float fDeltaSeconds)
	{
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.m_LifePoolManager.LoadGame(m_activeReader);
		instance.m_NPCManager.LoadGame(m_activeReader);
		instance.m_WorldManager.LoadGame(m_activeReader);
		NoteLoadingProgress("Managers Load");
		UtilityMethods.Log("======== LOADMANAGERS took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds");
		m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
		m_sceneLoadState = SceneLoadState.LoadGameObjects;
		UtilityMethods.Log("======== LoadGameObjects: " + Application.loadedLevelName);
		m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
		WorldManager.s_PlayerBody.LoadSceneSpecificPlayerInformation(m_activeReader, "PlayerSceneSpecific");
	}

	/// <summary>
	/// Loads one GameObject per tick. A destroyed entry logs an error and gives no progress note. A
	/// false result marks the object as unsaved, so its components and FSMs are skipped later.
	/// </summary>
	private void TickLoadGameObjects(float fDeltaSeconds)
	{
		if (m_saveLoadGameObjectIDsIterator.MoveNext())
		{
			KeyValuePair<GameObject, string> current = m_saveLoadGameObjectIDsIterator.Current;
			GameObject key = current.Key;
			string value = current.Value;
			if (null == key)
			{
				Debug.LogError(value + " existed when this map started, but got Destroyed and can't be properly Loaded. Maybe use TMCSaveLoadGuaranteeComponent to exclude it from Save/Load?");
				return;
			}
			if (!m_owningSaveLoadManager.LoadGenericGameObject(key, m_activeReader, value))
			{
				m_unsavedGameObjects.Add(key);
			}
			NoteLoadingProgress(key.name);
		}
		else
		{
			UtilityMethods.Log("======== LOADGAMEOBJECTS took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds to load " + m_saveLoadGameObjectIDs.Count + " GameObjects");
			m_sceneLoadState = SceneLoadState.LoadComponents;
			m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
			UtilityMethods.Log("======== LoadComponents: " + Application.loadedLevelName);
			// Restarts the same dictionary walk for the component pass.
			m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
		}
	}

	/// <summary>
	/// Loads components for one non-null, saved GameObject per tick. Objects marked unsaved still
	/// count toward progress.
	/// </summary>
	private void TickLoadComponents(float fDeltaSeconds)
	{
		if (m_saveLoadGameObjectIDsIterator.MoveNext())
		{
			KeyValuePair<GameObject, string> current = m_saveLoadGameObjectIDsIterator.Current;
			GameObject key = current.Key;
			string value = current.Value;
			if (null != key)
			{
				if (!m_unsavedGameObjects.Contains(key))
				{
					m_owningSaveLoadManager.LoadGenericComponents(key, m_activeReader, value);
				}
				NoteLoadingProgress(key.name);
			}
		}
		else
		{
			UtilityMethods.Log("======== LOADCOMPONENTS took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds to load " + m_saveLoadGameObjectIDs.Count + " GameObjects");
			m_sceneLoadState = SceneLoadState.LoadPlaymaker;
			m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
			UtilityMethods.Log("======== LoadPlaymaker: " + Application.loadedLevelName);
			// Global PlayMaker variables are restored once, before any individual FSM, so each FSM
			// loads with the globals already in place.
			m_owningSaveLoadManager.LoadPlaymakerVariables(FsmVariables.GlobalVariables, m_activeReader, "Playmaker.GlobalVariables");
			m_playMakerIterator = m_saveLoadPlaymakerIDs.GetEnumerator();
		}
	}

	/// <summary>
	/// Restores one FSM per tick unless its GameObject was marked unsaved. Progress is noted either
	/// way.
	/// </summary>
	private void TickLoadPlaymaker(float fDeltaSeconds)
	{
		if (m_playMakerIterator.MoveNext())
		{
			KeyValuePair<PlayMakerFSM, string> current = m_playMakerIterator.Current;
			PlayMakerFSM key = current.Key;
			if (!m_unsavedGameObjects.Contains(key.gameObject))
			{
				string value = current.Value;
				m_owningSaveLoadManager.LoadPlaymakerFSM(key, m_activeReader, value);
			}
			NoteLoadingProgress(key.name);
			return;
		}
		// Every read is done by this point; the post-load phases only call into already restored
		// objects, so the reader is released.
		m_activeReader = null;
		UtilityMethods.Log("======== LOADPLAYMAKER took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds to load " + m_saveLoadPlaymakerIDs.Count + " PlaymakerFSMs");
		m_sceneLoadState = SceneLoadState.PostLoadManagers;
		m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
		UtilityMethods.Log("======== PostLoadGame");
	}

	/// <summary>
	/// Runs all manager post-loads in one tick, after every object and FSM has been restored.
	/// </summary>
	private void TickPostLoadManagers(float fDeltaSeconds)
	{
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.m_LifePoolManager.PostLoadGame();
		instance.m_NPCManager.PostLoadGame();
		instance.m_WorldManager.PostLoadGame();
		NoteLoadingProgress("Managers PostLoad");
		UtilityMethods.Log("======== POSTLOADGAME took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds to complete");
		m_startTimeOfCurrentPhase = Time.realtimeSinceStartup;
		m_sceneLoadState = SceneLoadState.PostLoadComponents;
		UtilityMethods.Log("======== PostLoadComponents: " + Application.loadedLevelName);
		m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
	}

	/// <summary>
	/// Post-loads one non-null GameObject per tick. After the last one, everything else happens in
	/// a single tick: each FSM is notified, the global post-load event fires, and the state is
	/// marked done.
	/// </summary>
	private void TickPostLoadComponents(float fDeltaSeconds)
	{
		if (m_saveLoadGameObjectIDsIterator.MoveNext())
		{
			KeyValuePair<GameObject, string> current = m_saveLoadGameObjectIDsIterator.Current;
			GameObject key = current.Key;
			if (null != key)
			{
				m_owningSaveLoadManager.PostLoadGenericComponents(key);
				NoteLoadingProgress(key.name);
			}
			return;
		}
		// Reuses the PlayMaker enumerator field for a full synchronous walk. Only actions in each
		// FSM's current active state receive the restored event; FSMs with no active state are
		// skipped.
		m_playMakerIterator = m_saveLoadPlaymakerIDs.GetEnumerator();
		while (m_playMakerIterator.MoveNext())
		{
			PlayMakerFSM fsm = m_playMakerIterator.Current.Key;
			FsmState activeState = fsm.Fsm.ActiveState;
			if (activeState == null)
			{
				continue;
			}
			int actionCount = activeState.Actions.Length;
			for (int i = 0; i < actionCount; i++)
			{
				TMCListenForGameEvents listener = activeState.Actions[i] as TMCListenForGameEvents;
				if (listener != null)
				{
					listener.TriggerGameEvent(PlaymakerGameEventType.RestoredFromSaveFile);
				}
			}
		}
		// Fired only after every FSM listener above has been notified.
		GlobalManagers.GetInstance().m_eventsManager.TriggerPostLoadEvent(TMCPostLoadEvent.SceneRestoredFromSaveFile);
		UtilityMethods.Log("======== POSTLOADCOMPONENTS took " + (Time.realtimeSinceStartup - m_startTimeOfCurrentPhase) + " seconds for " + m_saveLoadGameObjectIDs.Count + " GameObjects");
		m_doneLoading = true;
	}

	/// <summary>
	/// Undoes OnEnterState's setup, whether loading finished or was interrupted. m_doneLoading
	/// tells the two apart in the DEV-mode summary.
	/// </summary>
	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		PlayerInput.InputEnabled = true;
		Screen.lockCursor = true;
		UtilityMethods.LockPlayerCursorToMouseLook(true);
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.RemoveTimeStopper(this);
		if (DebugConsoleScript.IsInDEVMode())
		{
			if (m_doneLoading)
			{
				float loadSeconds = Time.realtimeSinceStartup - m_startTimeOfLoad;
				string infoMessage = "[DEVMODE] Loaded " + m_saveLoadGameObjectIDs.Count + " GameObjects\nand " + m_saveLoadPlaymakerIDs.Count + " Playmaker Scripts\nin " + loadSeconds.ToString("0.0") + " seconds";
				m_screenManager.QueueInfo(infoMessage);
			}
			else
			{
				m_screenManager.QueueInfo("[DEVMODE] Loading was prematurely interrupted");
			}
		}
		// Short, blank messages replace the long-lived loading popup and status text.
		m_screenManager.ShowPopUpHelp(" ", 0.1f, s_OldProColor, true);
		m_screenManager.SetStatusMsgWithCustomColors(" ", 0.1f, Color.cyan, s_OldProColor);
		m_screenManager.ShowAbilityPopup(TMCStrings.REDUX_WELCOME + " " + instance.m_steamManager.GetPersonaName(), true, Color.cyan);
		m_activeReader = null;
		TMCInputManager.PopInputEater(this);
	}

	public override bool IsStateFinished()
	{
		return m_doneLoading;
	}

	/// <summary>
	/// Any key press immediately shows the next shuffled tip, wrapping to index 0 after the last.
	/// Otherwise, once loading has passed LoadManagers, the goal (8 s) and the button prompt (8 s)
	/// alternate. Without goal text, the prompt repeats on its own.
	/// </summary>
	private void CheckForProTipRefresh(float deltaSeconds)
	{
		if (Input.anyKeyDown)
		{
			string localizedString = UtilityMethods.GetLocalizedString(m_shuffledLocTags[m_shuffledLocTagIndex]);
			m_screenManager.ShowPopUpHelp(localizedString, 888f, Color.white, true);
			m_shuffledLocTagIndex++;
			if (m_shuffledLocTagIndex >= m_shuffledLocTags.Count)
			{
				m_shuffledLocTagIndex = 0;
			}
			m_loadingPromptState = LoadingPromptState.DisplayingProtip;
			return;
		}
		switch (m_loadingPromptState)
		{
		case LoadingPromptState.WaitingForManagersToLoad:
			// Goal text is only trusted once the managers, including the world manager, have
			// loaded their saved data.
			if (m_sceneLoadState > SceneLoadState.LoadManagers)
			{
				if (DisplayGoal())
				{
					m_promptDisplayCountdown = kGoalDuration;
					m_loadingPromptState = LoadingPromptState.DisplayingGoal;
				}
				else
				{
					DisplayProtipPrompt();
					m_promptDisplayCountdown = kProtipPromptDuration;
					m_loadingPromptState = LoadingPromptState.PromptingForButtonPress;
				}
			}
			break;
		case LoadingPromptState.DisplayingGoal:
			m_promptDisplayCountdown -= deltaSeconds;
			if (m_promptDisplayCountdown < 0f)
			{
				DisplayProtipPrompt();
				m_promptDisplayCountdown = kProtipPromptDuration;
				m_loadingPromptState = LoadingPromptState.PromptingForButtonPress;
			}
			break;
		case LoadingPromptState.PromptingForButtonPress:
			m_promptDisplayCountdown -= deltaSeconds;
			// Keeps waiting until the countdown goes below zero. Example: with 60 ms ticks, 8 s
			// lasts 134 ticks.
			if (!(m_promptDisplayCountdown < 0f))
			{
				break;
			}
			if (DisplayGoal())
			{
				m_promptDisplayCountdown = kGoalDuration;
				m_loadingPromptState = LoadingPromptState.DisplayingGoal;
			}
			else
			{
				DisplayProtipPrompt();
				m_promptDisplayCountdown = kProtipPromptDuration;
			}
			break;
		}
	}

	/// <summary>
	/// Counts one unit of progress and redraws the status line with the percentage and a phase
	/// flavour line. Example: 12 of 48 gives "25.0%". In DEV mode it also records the gap since the
	/// last note and prepends the label to the history.
	/// </summary>
	private void NoteLoadingProgress(string progressLabel)
	{
		m_progressCounter++;
		string text = string.Empty;
		if (DebugConsoleScript.IsInDEVMode())
		{
			float now = Time.realtimeSinceStartup;
			float secondsSinceLastNote = now - m_lastNoteTime;
			if (secondsSinceLastNote > m_slowestTotalObject.m_second)
			{
				m_slowestTotalObject.m_first = progressLabel;
				m_slowestTotalObject.m_second = secondsSinceLastNote;
			}
			m_lastNoteTime = Time.realtimeSinceStartup;
			m_progressLabels = progressLabel + "|" + m_progressLabels;
			if (m_progressLabels.Length > 1024)
			{
				// Labels are prepended, so truncating to the first 1024 characters keeps the most
				// recent entries.
				m_progressLabels = m_progressLabels.Substring(0, 1024);
			}
		}
		// The expected total is at least 3, so this never divides by zero. Skipped null entries
		// can leave the value below 100 at the end.
		float percentDone = 100f * ((float)m_progressCounter / m_progressExpectedTotal);
		text = text + "Restoring PRO Mode: " + percentDone.ToString("0.0") + "%";
		switch (m_sceneLoadState)
		{
		case SceneLoadState.PreLoadManagers:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR0 + ".";
			break;
		case SceneLoadState.PreLoadComponents:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR0 + "..";
			break;
		case SceneLoadState.LoadManagers:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR0 + "...";
			break;
		case SceneLoadState.LoadGameObjects:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR1 + ".";
			break;
		case SceneLoadState.LoadComponents:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR2 + ".";
			break;
		case SceneLoadState.LoadPlaymaker:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR3 + ".";
			break;
		case SceneLoadState.PostLoadManagers:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR4 + ".";
			break;
		case SceneLoadState.PostLoadComponents:
			text = text + "\n" + TMCStrings.LOAD_FLAVOR4 + "...";
			break;
		}
		Color color = TMC_GUIUtilityMethods.CalculateOldProCycleColor(Time.realtimeSinceStartup);
		m_screenManager.SetStatusMsgWithCustomColors(text, 2.5f, Color.cyan, color);
	}

	/// <summary>
	/// Same counter ratio as the status text, in the range 0 to 1. It can stay below 1 when
	/// destroyed objects were skipped.
	/// </summary>
	public override float GetCompletionRatio()
	{
		return (float)m_progressCounter / m_progressExpectedTotal;
	}

	/// <summary>
	/// Returning true consumes every input action while this state sits on the input-eater stack.
	/// Key presses still reach CheckForProTipRefresh through Input.anyKeyDown.
	/// </summary>
	public bool OnInputAction(TMCInputAction action)
	{
		return true;
	}

	/// <summary>
	/// Builds tab-indented lines with the current phase's elapsed time and the total time with
	/// counter/total. Example: "\tLoadComponents: 1.25 seconds". DEV mode adds the slowest object
	/// and the label history.
	/// </summary>
	public override string GetSaveLoadDebugInfo()
	{
		float now = Time.realtimeSinceStartup;
		float phaseSeconds = now - m_startTimeOfCurrentPhase;
		string text = "\t" + m_sceneLoadState.ToString() + ": " + phaseSeconds.ToString("0.00") + " seconds\n";
		float totalSeconds = now - m_startTimeOfLoad;
		text = text + "\tTotal: " + totalSeconds.ToString("0.00") + " seconds (" + m_progressCounter + "/" + m_progressExpectedTotal + ")\n";
		if (DebugConsoleScript.IsInDEVMode())
		{
			text = text + "Slowest Object to Load: " + m_slowestTotalObject.m_first + "(" + m_slowestTotalObject.m_second.ToString("0.000") + " seconds)\n";
			text += m_progressLabels;
		}
		return text + "\n";
	}
}
