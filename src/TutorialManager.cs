/*
 * Keeps the game's tutorial entries, which are configured in the inspector, and decides when each
 * one is shown. SetupTutorials must run first: it fills a lookup from TutorialEnum to each entry
 * and sorts the entries into six category trays, so every other method depends on it having run.
 * AttemptTutorialPresentation looks up an entry, asks it for permission, marks it as seen, plays
 * its audio, and then shows a modal dialogue or a popup depending on the UI and options state.
 * SaveTutorials and LoadTutorials store the seen flags as an ordered list of bools.
 * BuildMindspaceArchivedTutorials lays out the non-empty trays as buttons inside a box and returns
 * the box's corners.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// Unity serializes the inspector-editable fields of this class; the fields marked NonSerialized
/// are rebuilt at runtime by SetupTutorials.
/// </summary>
[Serializable]
public class TutorialManager
{


	#region Editable	
	
	// Hackified in order to have a global access point to this field from StatTeaching.
	public static bool s_doAmbientCommentaryFromOldPro = false;	


	
	// Tutorial data
	[Tooltip("Played when trap attempt is made when life is empty")]
	[SerializeField]
	private TMCTutorial m_recallLifeTutorial = new TMCTutorial();

	/// <summary>
	/// Each TMCTutorial field can only be reached through the enum-keyed methods if SetupTutorials
	/// registers it; a field that is left unregistered is never presented, saved or placed in a
	/// tray.
	/// </summary>
	[Tooltip("Played upon first crack drain")]
	[SerializeField]
	private TMCTutorial m_howToTrapTutorial = new TMCTutorial();

	[Tooltip("Played upon placement of first trap")]
	[SerializeField]
	private TMCTutorial m_firstTrapTutorial = new TMCTutorial();

	[Tooltip("Played upon attempt to trap something set as 'untrappable'")]
	[SerializeField]
	private TMCTutorial m_tooBigToTrapTutorial = new TMCTutorial();

	/// <summary>
	/// These group IDs are not read in this class; they are exposed for other code that needs to
	/// tell these creature groups apart.
	/// </summary>
	[Tooltip("Because m_guardDog and m_demonMonkeyDog are howler-specific")]
	public GroupID m_howlerID;

	[Tooltip("Because Old Pro needs to be able to tell the difference between Skybastards and not")]
	public GroupID m_skyBastardID;

	[Tooltip("Because Old Pro does not intro within shrooms, says Robin")]
	public GroupID m_shroomID;

	[Tooltip("Played upon ???")]
	[SerializeField]
	private TMCTutorial m_recallWaypointTutorial = new TMCTutorial();

	[Tooltip("Played upon player's ghostly contact with a ghosted object")]
	[SerializeField]
	private TMCTutorial m_introGhostBridge = new TMCTutorial();

	[Tooltip("Played when player needs reminding of the menu")]
	[SerializeField]
	private TMCTutorial m_escapeMenu = new TMCTutorial();

	[Tooltip("Played when player needs to learn about maps")]
	[SerializeField]
	private TMCTutorial m_mapTraining = new TMCTutorial();


	[Tooltip("Played when player meets his first F-wheel")]
	[SerializeField]
	private TMCTutorial m_frobWheel = new TMCTutorial();

	[Tooltip("Played to tell player about Creepy Watson")]
	[SerializeField]
	private TMCTutorial m_lostPets = new TMCTutorial();

	[Tooltip("Played to tell player how to summon a Pet")]
	[SerializeField]
	private TMCTutorial m_summonPets = new TMCTutorial();

	[Tooltip("Played when player looks at an ally that can move")]
	[SerializeField]
	private TMCTutorial m_alliesFollow = new TMCTutorial();

	[Tooltip("Played to tell player re-editing is trapless")]
	[SerializeField]
	private TMCTutorial m_freeEditPets = new TMCTutorial();

	[Tooltip("Played to tell player to trap themself")]
	[SerializeField]
	private TMCTutorial m_trapSelf = new TMCTutorial();
	/// <summary>
	/// This is a prefab reference, not a tutorial, so it is not registered and is not saved with
	/// the tutorial flags.
	/// </summary>
	[Tooltip("Used fopr the self trapping sequence")]
	public GameObject m_trapSelfPrefab;

	[Tooltip("Played upon ???")]
	[SerializeField]
	private TMCTutorial m_switchToolTutorial = new TMCTutorial();

	[Tooltip("Played upon attempt to trap a flying creature")]
	[SerializeField]
	private TMCTutorial m_flyingCreaturesCantBeTrappedTutorial = new TMCTutorial();

	[Tooltip("Played upon first entry into player inventory")]
	[SerializeField]
	private TMCTutorial m_inventoryTutorial = new TMCTutorial();

	[Tooltip("Played upon first sighting of a player tray")]
	[SerializeField]
	private TMCTutorial m_playerTrayTutorial = new TMCTutorial();

	[Tooltip("Played upon ???")]
	[SerializeField]
	private TMCTutorial m_ghostTutorial = new TMCTutorial();

	[Tooltip("Played upon ???")]
	[SerializeField]
	private TMCTutorial m_audioLogTutorial = new TMCTutorial();

	[Tooltip("Played upon ???")]
	[SerializeField]
	private TMCTutorial m_throwingTutorial = new TMCTutorial();

	[Tooltip("Played upon end inspection early in the game")]
	[SerializeField]
	private TMCTutorial m_creatureEditTutorial = new TMCTutorial();

	[Tooltip("Played upon first entry into mindspace")]
	[SerializeField]
	public TMCTutorial m_firstLaidEyesOnMindspace = new TMCTutorial();

	[Tooltip("Played when ground movement removed and left immobile")]
	[SerializeField]
	private TMCTutorial m_pullingOffLegs = new TMCTutorial();

	[Tooltip("Played when left neutral after inspection")]
	[SerializeField]
	private TMCTutorial m_suckersGame = new TMCTutorial();

	/// <summary>
	/// These narrative threads and VO actions are not driven by this class; they are held here as a
	/// shared place to configure them.
	/// </summary>
	[Tooltip("Old Pro will pull lines from this thread after inspection if there is nothing interesting to say")]
	public TMCNarrativeThread m_oldProCommentsAfterInspection;

	[Tooltip("Old Pro's narrative megathread")]
	public TMCNarrativeThread m_oldProCommentsInTheWorld;

	[Tooltip("Plays when killed by one of tutorial howlers early in the game on the thread denoted by m_oldProCommentsInTheWorld")]
	public TMCNarrativeActionVO m_oldProVODeathByIntroHowler;

	[Tooltip("Plays when killed by something other than a tutorial howler on the thread denoted by m_oldProCommentsInTheWorld")]
	public TMCNarrativeActionVO m_oldProVODeathByCreature;

	[Tooltip("Plays when killed by Coda and player has not taken life back from crack for a while on the thread denoted by m_oldProCommentsInTheWorld")]
	public TMCNarrativeActionVO m_oldProVODeathByCoda;

	[Tooltip("Played when howler is made to love player")]
	[SerializeField]
	private TMCTutorial m_guardDog = new TMCTutorial();

	[Tooltip("Played when howler is made to hate self")]
	[SerializeField]
	private TMCTutorial m_demonMonkeyDog = new TMCTutorial();

	[Tooltip("Played when howler's melee is taken away")]
	[SerializeField]
	private TMCTutorial m_yankingTeeth = new TMCTutorial();

	[Tooltip("Played when player makes change to see ghosts")]
	[SerializeField]
	private TMCTutorial m_neededYouToSeeGhosts = new TMCTutorial();

	[Tooltip("Played when tractorbeam is applied to something that is immune")]
	[SerializeField]
	private TMCTutorial m_immuneToTractorBeam = new TMCTutorial();

	[Tooltip("Played after exiting map for the first time")]
	[SerializeField]
	private TMCTutorial m_summonAllAllies = new TMCTutorial();

	[Tooltip("Played after filling an ally but leaving other onscreen allies ghosted")]
	[SerializeField]
	private TMCTutorial m_chainFillGhostedAllies = new TMCTutorial();

	[Tooltip("Played when mindswap yields something worthy")]
	[SerializeField]
	private TMCTutorial m_mindSwapTreasure = new TMCTutorial();

	[Tooltip("Played when you first choose take all in mindspace")]
	[SerializeField]
	private TMCTutorial m_strippedForParts = new TMCTutorial();

	[Tooltip("Played when you first obtain float ability")]
	[SerializeField]
	private TMCTutorial m_floatingCreature = new TMCTutorial();

	[Tooltip("Played when you obtain Groupthink")]
	[SerializeField]
	private TMCTutorial m_groupThink = new TMCTutorial();

	[Tooltip("For cycling ally help")]
	[SerializeField]
	private TMCTutorial m_cycleAlly = new TMCTutorial();
	
	public TutorialManager()
	{
	}

	[Tooltip("Plays when the player first has control of a SkyBastard")]
	[SerializeField]
	private TMCTutorial m_skyBastardControls = new TMCTutorial();

	[Tooltip("Plays when the player first enters a creature mindspace with a stat upgrade in hand")]
	[SerializeField]
	private TMCTutorial m_statUpgrades = new TMCTutorial();


	#endregion


	#region System

	/// <summary>
	/// This enumerator is shared by SaveTutorials, LoadTutorials, UnlockAllTutorials and
	/// ResetAllTutorials, and each of them reassigns it before walking the dictionary, so no state
	/// carries over from one call to the next.
	/// </summary>
	[NonSerialized] private Dictionary<TutorialEnum, TMCTutorial>.Enumerator m_registeredTutorialsIterator;
	/// <summary>
	/// This dictionary is the only route from a TutorialEnum to its entry. Save and load match
	/// flags to entries by enumeration position alone, not by key.
	/// </summary>
	[NonSerialized] private Dictionary<TutorialEnum, TMCTutorial> m_registeredTutorials = new Dictionary<TutorialEnum, TMCTutorial>();
	/// <summary>
	/// The trays are null until SetupTutorials runs, and BuildMindspaceArchivedTutorials
	/// dereferences every one of them.
	/// </summary>
	[NonSerialized] private TMCTutorialTray m_controlsTray;
	[NonSerialized] private TMCTutorialTray m_creaturesTray;
	[NonSerialized] private TMCTutorialTray m_trappingTray;
	[NonSerialized] private TMCTutorialTray m_ghostsTray;
	[NonSerialized] private TMCTutorialTray m_inventoryTray;
	[NonSerialized] private TMCTutorialTray m_abilityTray;
	/// <summary>
	/// Persisted separately from the per-tutorial flags. It is set by AttemptTutorialPresentation
	/// and read through IsFlightTutorialUninhibited.
	/// </summary>
	[NonSerialized] private bool m_flyingCreaturesCantBeTrappedUnlocked = false;

	/// <summary>
	/// Rebuilds the lookup and the trays from the serialized fields. It can be called again because
	/// the dictionary is cleared and the trays are recreated, but each call also overwrites the
	/// static ambient-commentary flag.
	/// </summary>
	public void SetupTutorials()
	{
		// Without this Clear, a second call would throw on the first Add, because Dictionary.Add
		// rejects a key that is already present. For the same reason, registering two fields under
		// one enum value throws.
		m_registeredTutorials.Clear();
		
		// The order of registration matters to persistence. A new entry inserted anywhere but the
		// end would shift which saved flag lands on which tutorial when an older save is loaded.
		m_registeredTutorials.Add(TutorialEnum.RecallLife, m_recallLifeTutorial);
		m_registeredTutorials.Add(TutorialEnum.FirstTrap, m_firstTrapTutorial);
		m_registeredTutorials.Add(TutorialEnum.TooBigToTrap, m_tooBigToTrapTutorial);
		m_registeredTutorials.Add(TutorialEnum.FlyingCreaturesCantBeTrapped, m_flyingCreaturesCantBeTrappedTutorial);
		m_registeredTutorials.Add(TutorialEnum.RecallWaypoint, m_recallWaypointTutorial);
		m_registeredTutorials.Add(TutorialEnum.SwitchTools, m_switchToolTutorial);
		m_registeredTutorials.Add(TutorialEnum.Inventory, m_inventoryTutorial);
		m_registeredTutorials.Add(TutorialEnum.PlayerTray, m_playerTrayTutorial);
		m_registeredTutorials.Add(TutorialEnum.Ghosts, m_ghostTutorial);
		m_registeredTutorials.Add(TutorialEnum.AudioLogs, m_audioLogTutorial);
		m_registeredTutorials.Add(TutorialEnum.Throwing, m_throwingTutorial);
		m_registeredTutorials.Add(TutorialEnum.CreatureEdits, m_creatureEditTutorial);
		m_registeredTutorials.Add(TutorialEnum.FirstLaidEyesOnMindspace, m_firstLaidEyesOnMindspace);
		m_registeredTutorials.Add(TutorialEnum.GuardDog, m_guardDog);
		m_registeredTutorials.Add(TutorialEnum.DemonMonkeyDog, m_demonMonkeyDog);
		m_registeredTutorials.Add(TutorialEnum.PullingOffLegs, m_pullingOffLegs);
		m_registeredTutorials.Add(TutorialEnum.SuckersGame, m_suckersGame);
		m_registeredTutorials.Add(TutorialEnum.YankingTeeth, m_yankingTeeth);
		m_registeredTutorials.Add(TutorialEnum.HowToTrap, m_howToTrapTutorial);
		m_registeredTutorials.Add(TutorialEnum.SkyBastardControls, m_skyBastardControls);
		m_registeredTutorials.Add(TutorialEnum.IntroGhostBridge, m_introGhostBridge);
		m_registeredTutorials.Add(TutorialEnum.EscapeMenu, m_escapeMenu);
		m_registeredTutorials.Add(TutorialEnum.MapTraining, m_mapTraining);
		m_registeredTutorials.Add(TutorialEnum.FrobWheel, m_frobWheel);
		m_registeredTutorials.Add(TutorialEnum.LostPets, m_lostPets);
		m_registeredTutorials.Add(TutorialEnum.SummonPets, m_summonPets);
		m_registeredTutorials.Add(TutorialEnum.AlliesFollow, m_alliesFollow);
		m_registeredTutorials.Add(TutorialEnum.FreeEditPets, m_freeEditPets);
		m_registeredTutorials.Add(TutorialEnum.TrapSelf, m_trapSelf);
		m_registeredTutorials.Add(TutorialEnum.StatUpgrades, m_statUpgrades);
        m_registeredTutorials.Add(TutorialEnum.SeeGhosts, m_neededYouToSeeGhosts);
		m_registeredTutorials.Add(TutorialEnum.ImmuneToTractorBeam, m_immuneToTractorBeam);
	    m_registeredTutorials.Add(TutorialEnum.SummonAllAllies, m_summonAllAllies);
        m_registeredTutorials.Add(TutorialEnum.ChainFillGhostedAllies, m_chainFillGhostedAllies);
        m_registeredTutorials.Add(TutorialEnum.MindswapTreasure, m_mindSwapTreasure);
        m_registeredTutorials.Add(TutorialEnum.StrippedForParts, m_strippedForParts);
        m_registeredTutorials.Add(TutorialEnum.FloatingCreature, m_floatingCreature);
        m_registeredTutorials.Add(TutorialEnum.Groupthink, m_groupThink);
        m_registeredTutorials.Add(TutorialEnum.CycleAlly, m_cycleAlly);
	
		
		
		// Fresh trays on each call, so an entry is never registered into a tray twice.
		m_controlsTray = new TMCTutorialTray();
		m_creaturesTray = new TMCTutorialTray();
		m_trappingTray = new TMCTutorialTray();
		m_ghostsTray = new TMCTutorialTray();
		m_inventoryTray = new TMCTutorialTray();
		m_abilityTray = new TMCTutorialTray();
		foreach (TMCTutorial tutorial in m_registeredTutorials.Values)
		{
			// The switch has no default case, so an entry whose category matches none of these six
			// cases is registered for lookup but appears in no tray.
			switch (tutorial.m_tutorialCategory)
			{
			case TutorialCategory.Controls:
				m_controlsTray.RegisterTutorial(tutorial);
				break;
			case TutorialCategory.Creatures:
				m_creaturesTray.RegisterTutorial(tutorial);
				break;
			case TutorialCategory.Trapping:
				m_trappingTray.RegisterTutorial(tutorial);
				break;
			case TutorialCategory.Ghosts:
				m_ghostsTray.RegisterTutorial(tutorial);
				break;
			case TutorialCategory.Inventory:
				m_inventoryTray.RegisterTutorial(tutorial);
				break;
			case TutorialCategory.Abilities:
				m_abilityTray.RegisterTutorial(tutorial);
                break;
			}
		}

        string currentSceneName = Application.loadedLevelName;

        // Old Pro's ambient commentary is on in every scene except the six named here. For
        // example, a scene named "1-IntroScene" sets the flag to false, while any scene not in the
        // list sets it to true.
        s_doAmbientCommentaryFromOldPro = (false == ( currentSceneName.Equals("3-DemoScene") || currentSceneName.Equals("4-TheVoid") || currentSceneName.Equals("5-MenuScreenRedux") || currentSceneName.Equals("Utility-EntryMap") || currentSceneName.Equals("0-TitleScreen") || currentSceneName.Equals("1-IntroScene")) );
	}


	/// <summary>
	/// Clears only the timing of this entry's last presentation; its seen flag is left as it is. An
	/// unknown ID trips the assert and then does nothing.
	/// </summary>
	public void ResetTimeOfLastPresentation(TutorialEnum tutorialID)
	{
		TMCTutorial tutorial;
		bool foundTutorial = m_registeredTutorials.TryGetValue(tutorialID, out tutorial);
		UtilityMethods.Assert(foundTutorial, "Unknown tutorial accessed");
		if (!foundTutorial)
		{
			return;
		}

		tutorial.ResetTimeOfLastPresentation();
	}


	/// <summary>
	/// Returns false for an ID that is not registered, so an unknown ID looks the same as a
	/// tutorial that has not been shown yet.
	/// </summary>
	public bool HasTutorialBeenPresented(TutorialEnum tutorialID)
	{
		TMCTutorial tutorial;
		bool foundTutorial = m_registeredTutorials.TryGetValue(tutorialID, out tutorial);
		UtilityMethods.Assert(foundTutorial, "Unknown tutorial was attempted");
		if (!foundTutorial)
		{
			return false;
		}
		return tutorial.m_hasBeenPresented;
	}


	/// <summary>
	/// True once the flight tutorial has been attempted or unlocked through
	/// AttemptTutorialPresentation, or once a loaded save restored the flag.
	/// </summary>
	public bool IsFlightTutorialUninhibited()
	{
		return m_flyingCreaturesCantBeTrappedUnlocked;
	}


	/// <summary>
	/// Returns true once the audio has been started, even if no text is shown afterwards. It
	/// returns false when the shipping-game object exists, when the call is an unlock, when the ID
	/// is unknown, or when the entry refuses permission.
	/// </summary>
	public bool AttemptTutorialPresentation(TutorialEnum tutorialID, EffectiveStartDelegate effectiveStartDelegate = null, TMCNarrativeAction.CompletionDelegate completionDelegate = null)
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		// This check comes before the flight switch, so in the shipping game even the unlock IDs
		// leave the flight flag unchanged.
		if (null != globalManagers.GetFinalShippingGame())
		{
			// All tutorials disabled when in Final Shipping Version
			return false;
		}


		// For hacky flyingCreaturesCantBeTrapped reasons
		switch (tutorialID)
		{
		// The real flight tutorial sets the flag and then falls through to the normal presentation
		// path. The flag stays set even if the lookup or the permission check below then fails.
		case TutorialEnum.FlyingCreaturesCantBeTrapped:
			m_flyingCreaturesCantBeTrappedUnlocked = true;
			break;
		// This is a pseudo-ID used only to set the flag. It is never registered, and returning
		// here skips the lookup assert that it would otherwise trip.
		case TutorialEnum.UNLOCK_FlyingCreaturesCantBeTrapped:
			m_flyingCreaturesCantBeTrappedUnlocked = true;
			return false;
		}
		
		
		// Find the tutorial
		TMCTutorial tutorial;
		bool foundTutorial = m_registeredTutorials.TryGetValue(tutorialID, out tutorial);
		UtilityMethods.Assert(foundTutorial, "Unknown tutorial was attempted");
		if (!foundTutorial)
		{
			return false;
		}

		
		// Permission is decided entirely by the entry itself. A refusal leaves the seen flag and
		// the timestamp untouched.
		bool successfulPresentation = tutorial.CheckForPermissionToPresent();
		if (!successfulPresentation)
		{
			return false;
		}


		// The seen state is captured before it is overwritten, because it decides modal versus
		// popup further down.
		bool alreadyPresented = tutorial.m_hasBeenPresented;
		// The entry is marked as seen and stamped with the time before any UI check. A tutorial
		// that is suppressed because the UI is hidden or tutorials are turned off still counts as
		// presented, and it will never get its first-time modal later.
		tutorial.m_hasBeenPresented = true;
		tutorial.m_timeOfLastPresentation = GlobalManagers.s_appRealTimeSinceStartup;



		// Play the tutorial audio
		tutorial.PlayTutorialAudio(effectiveStartDelegate, completionDelegate, false);



		// If UI's hidden, then skip popup and break out here
		if (TMCScreenManager.s_hideUI == true)
		{
			// While the UI is hidden, only the audio plays.
			return true;
		}

		
		// Even if UI's shown, skip if options != tutorials
		if (globalManagers.m_options.m_tutorials == false)
		{
			// With the tutorials option off, only the audio plays.
			return true;
		}


		// Check for the presence of tutorial text, bail if empty
		string tutorialText = tutorial.GetTutorialText();
		// Empty text means the entry is audio-only.
		bool hasText = tutorialText.Length > 0;	
		if (hasText == false)
		{
			return true;
		}


		// Modal tutorials get a dialogue the first time, everything else gets a popup
		if (false == alreadyPresented)
		{
			// Only the first presentation of a modal entry opens a dialogue. Non-modal entries,
			// and every repeat presentation, get a 9-second green popup instead.
			if (tutorial.m_Modal)
			{
				MindSpaceUIManager.DisplayModalText(tutorialText, TMCModalDialogueScreen.Purpose.Notification, null);
			}
			else
			{
				GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(tutorialText, 9.0f, Color.green);
			}
		}
		else
		{
			// Tutorial has already been seen, give it a quick popup
			GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(tutorialText, 9.0f, Color.green);
		}

		return true;
	}	


	/// <summary>
	/// Writes one bool per registered entry, in dictionary enumeration order, under
	/// "tutorialStatuses", followed by the flight flag. Keys are not stored, so the position in the
	/// list is the only link between a flag and its tutorial.
	/// </summary>
	public void SaveTutorials(ES2Writer activeWriter)
	{
		List<bool> tutorialStatuses = new List<bool>();
		m_registeredTutorialsIterator = m_registeredTutorials.GetEnumerator();
		while (m_registeredTutorialsIterator.MoveNext())
		{
			TMCTutorial tutorial = m_registeredTutorialsIterator.Current.Value;
			tutorialStatuses.Add(tutorial.m_hasBeenPresented);
		}
		// Save and load use the same tag; renaming it on one side only would break reading saves.
		activeWriter.Write(tutorialStatuses, "tutorialStatuses");
		activeWriter.Write(m_flyingCreaturesCantBeTrappedUnlocked, "m_flyingCreaturesCantBeTrappedUnlocked");
 	}


	public void PreLoadTutorials()
	{
	}


	/// <summary>
	/// Assigns saved flags by position and stops at whichever runs out first: the saved list or the
	/// registered entries. For example, with 39 registered entries and 37 saved flags, the first 37
	/// entries are set, the last 2 keep their current flags, and no warning is raised.
	/// </summary>
	public void LoadTutorials(ES2Reader activeReader)
	{
		List<bool> tutorialStatuses = activeReader.ReadList<bool>("tutorialStatuses");
		int tutorialStatusesCount = tutorialStatuses.Count;
		int tutorialLoadCount = 0;
		m_registeredTutorialsIterator = m_registeredTutorials.GetEnumerator();
		// MoveNext is evaluated first, so when both counts are equal, one extra MoveNext call is
		// made and it returns false; this has no effect.
		while (m_registeredTutorialsIterator.MoveNext() && (tutorialLoadCount < tutorialStatusesCount))
		{
			TMCTutorial tutorial = m_registeredTutorialsIterator.Current.Value;
			tutorial.m_hasBeenPresented = tutorialStatuses[tutorialLoadCount];
			tutorialLoadCount++;
		}
		// The warning is raised only when the save holds more flags than there are registered
		// entries. For example, 40 saved against 39 registered stops at 39 and warns.
		UtilityMethods.Warn(tutorialStatusesCount == tutorialLoadCount, tutorialStatusesCount + " tutorialStatuses were saved but " + tutorialLoadCount + " registered tutorials exist at time of load. Looks like some got added.");
		UtilityMethods.SafeRead(ref m_flyingCreaturesCantBeTrappedUnlocked, activeReader, "m_flyingCreaturesCantBeTrappedUnlocked");
 	}


	public void PostLoadTutorials()
	{
	}


	/// <summary>
	/// Requires SetupTutorials to have run, since it reads all six trays. The trays are laid out in
	/// a fixed order: controls, creatures, trapping, inventory, ghosts, abilities. The titles and
	/// tooltips are reassigned on every build.
	/// </summary>
	public void BuildMindspaceArchivedTutorials(out Vector3 topLeftTerminal, out Vector3 bottomLeftTerminal, out Vector3 topRightTerminal, out Vector3 bottomRightTerminal)
	{
		// Get to where we're starting from
		Vector3 startPos = MindSpaceUIManager.kRightWallRegistration.position;
		// The layout starts offset from the right-wall registration point, at the original
		// registration height. It is then rotated a further 90 degrees about the up axis from that
		// wall's rotation.
		startPos.x += 3.5f;
		startPos.y = MindSpaceUIManager.m_OriginalRegistration.y;
		startPos.z += 5.5f;
		MindSpaceUIManager.SetRegistrationPos(startPos, (Quaternion.AngleAxis(90, Vector3.up) * MindSpaceUIManager.kRightWallRegistration.rotation));
		
		


		// Reference header
		GameObject textObject = MC_GUIText.SpawnGUIText(TMCStrings.REFERENCE, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
		// Spacing call after the header; BuildMindspaceTrayEntry makes the same call after each
		// button.
		MindSpaceUIManager.LineReturn(0.3f, startPos);
		
		
		// Outbound bounds
		Bounds boxBounds = new Bounds();
		
		// If the first entry, we don't want to call encapsulate
		bool firstEntry = true;
		
		// Start building the index of tabs
		m_controlsTray.m_trayTitle = TMCStrings.TUTORIALTRAY_CONTROLS;
		m_controlsTray.m_trayTooltip = TMCStrings.TUTORIALTOOLTIP_CONTROLS;
		// The bounds and the firstEntry flag are threaded by ref through every tray call, so the
		// box grows to cover every button that is actually spawned.
		BuildMindspaceTrayEntry(m_controlsTray, startPos, ref boxBounds, ref firstEntry);
		
		m_creaturesTray.m_trayTitle = TMCStrings.TUTORIALTRAY_CREATURES;
		m_creaturesTray.m_trayTooltip = TMCStrings.TUTORIALTOOLTIP_CREATURES;		
		BuildMindspaceTrayEntry(m_creaturesTray, startPos, ref boxBounds, ref firstEntry);
		
		m_trappingTray.m_trayTitle = TMCStrings.TUTORIALTRAY_TRAPPING;
		m_trappingTray.m_trayTooltip = TMCStrings.TUTORIALTOOLTIP_TRAPPING;
		BuildMindspaceTrayEntry(m_trappingTray, startPos, ref boxBounds, ref firstEntry);

		m_inventoryTray.m_trayTitle = TMCStrings.TUTORIALTRAY_INVENTORY;
		m_inventoryTray.m_trayTooltip = TMCStrings.TUTORIALTOOLTIP_INVENTORY;
		BuildMindspaceTrayEntry(m_inventoryTray, startPos, ref boxBounds, ref firstEntry);
		
		m_ghostsTray.m_trayTitle = TMCStrings.TUTORIALTRAY_GHOSTS;
		m_ghostsTray.m_trayTooltip = TMCStrings.TUTORIALTOOLTIP_GHOSTS;

		BuildMindspaceTrayEntry(m_ghostsTray, startPos, ref boxBounds, ref firstEntry);
		
		m_abilityTray.m_trayTitle = TMCStrings.TUTORIALTRAY_ABILITIES;
		m_abilityTray.m_trayTooltip = TMCStrings.TUTORIALTOOLTIP_ABILITIES;
		BuildMindspaceTrayEntry(m_abilityTray, startPos, ref boxBounds, ref firstEntry);
		

		// No tutorials exist for player, won't add tray
		if (firstEntry == true)
		{
			// When no tray spawned a button, the "none" text replaces the header as the object the
			// box is attached to, and its bounds size the box.
			textObject = MC_GUIText.SpawnGUIText(TMCStrings.NONE, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
			boxBounds = textObject.renderer.bounds;
		}
		
		// Create the box that the archive fits in
		GameObject boxObject = TMC_GUIUtilityMethods.DrawBoxAroundBounds(boxBounds, MindSpaceUIManager.s_HeroGUIColor, MindSpaceUIManager.kTrayBoxLineWidth, MindSpaceUIManager.kBoxPadding);
		// The box is parented to the header, or to the "none" text, so it travels with that
		// object.
		boxObject.transform.SetParent(textObject.transform);

		
		// Set the outputs
		topLeftTerminal = boxBounds.center;
		// Each corner is the bounds center offset by the extents plus the box padding on each
		// axis. For example, center (0,0), extents (2,1) and padding (0.1,0.2) give a top-left
		// corner of (-2.1, 1.2) and a bottom-right corner of (2.1, -1.2).
		topLeftTerminal.x -= boxBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
		topLeftTerminal.y += boxBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		
		bottomLeftTerminal = boxBounds.center;
		bottomLeftTerminal.x -= boxBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
		bottomLeftTerminal.y -= boxBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		
		topRightTerminal = boxBounds.center;
		topRightTerminal.x += boxBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
		topRightTerminal.y += boxBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		
		bottomRightTerminal = boxBounds.center;
		bottomRightTerminal.x += boxBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
		bottomRightTerminal.y -= boxBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
	}


	/// <summary>
	/// Adds one button for a tray and grows the shared bounds to include it. Trays with nothing to
	/// show produce no button and do not change the bounds.
	/// </summary>
	private static void BuildMindspaceTrayEntry(TMCTutorialTray tray, Vector3 StartPos, ref Bounds boxBounds, ref bool firstEntry)
	{
		// Skip trays with nothing to show
		if ( tray.HasTutorialsToShow() == false)
		{
			return;
		}

		// The tray itself is passed to the button along with its title and tooltip.
		MC_GUIButton_Generic newGameObject = MC_GUIButton_Generic.SpawnGenericButton(tray, tray.m_trayTitle, tray.m_trayTooltip, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kStandardButtonSize);
		
		// Return after this entry
		MindSpaceUIManager.LineReturn(0.3f, StartPos);

		// Update the outbounds
		if (firstEntry == true)
		{
			firstEntry = false;
			// The first button's bounds replace the default. Encapsulating into a default Bounds
			// would stretch the box to include the world origin, because a new Bounds is centered
			// at zero.
			boxBounds = newGameObject.renderer.bounds;
		}
		else
		{
			boxBounds.Encapsulate(newGameObject.renderer.bounds);
		}
		
	}

	/// <summary>
	/// Marks every registered entry as seen. It does not touch the presentation timestamps or the
	/// flight flag.
	/// </summary>
	public void UnlockAllTutorials()
	{
		m_registeredTutorialsIterator = m_registeredTutorials.GetEnumerator();
		while (m_registeredTutorialsIterator.MoveNext())
		{
			TMCTutorial tutorial = m_registeredTutorialsIterator.Current.Value;
			tutorial.m_hasBeenPresented = true;
		}
	}


	/// <summary>
	/// Marks every registered entry as unseen, so modal entries will open a dialogue again on their
	/// next presentation. Timestamps and the flight flag are left as they are.
	/// </summary>
	public void ResetAllTutorials()
	{
		m_registeredTutorialsIterator = m_registeredTutorials.GetEnumerator();
		while (m_registeredTutorialsIterator.MoveNext())
		{
			TMCTutorial tutorial = m_registeredTutorialsIterator.Current.Value;
			tutorial.m_hasBeenPresented = false;
		}
	}

	#endregion
}
