using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// Title:	SaveLoadManager.cs
// Desc:	brains behind Save/Load in TMC
//-----------------------------------------------------------------------------


//
// SaveLoadManager.cs
//
[System.Serializable] // so that it gets initialized at the same time as WorldManager
public class SaveLoadManager
{
	// 
	// constants
	// 
	public const string kOptionsFileName		= "TMC.LocalOptions";
	public const string kPROgressFileName		= "PROgress.save";	// PRO = PlayerProgress. don't change this file name or it'll break other peoples' saves

	public const string kSceneFileExtension		= ".save";
	public const string kLayoutFileExtension	= ".layout.save";

	public const string kSaveFileVersionTag		= "kTMCSaveFileVersion";
	public const string kProgressTag			= "HeroPROgress";

	public const string kPlayerTransformTag			= "PlayerTransform";
	public const string kPlayerSceneSpecificTag		= "PlayerSceneSpecific";

	// new explicit levelname accessors, to avoid unintentional typo bug introducttion
	public const string kLevelNameEntryMap					= "Utility-EntryMap";
	public const string kLevelNameShowDisclaimer			= "00-ShowDisclaimer";
	public const string kLevelNameTitleScreen				= "0-TitleScreen";
	public const string kLevelNameIntroScene 				= "1-IntroScene";
	public const string kLevelNameOverworld					= "2-OverWorld";
	public const string kLevelNameDemoScene					= "3-DemoScene";
	public const string kLevelNameTheVoid					= "4-TheVoid";
	public const string kLevelNameMenuScreenRedux			= "5-MenuScreenRedux";
	public const string kLevelNameContinueHoldingPen		= "Utility-ContinueHoldingPen";
	public const string kLevelNamePlayerHoldingPen			= "Utility-PlayerHoldingPen";

	// file version constants
	// used only to check for total incompatibility (AKA straight up refuse to either save or load)
	public static TMCSaveFileVersion kOptionsFileVersion				= new TMCSaveFileVersion(2015,5,14,4279);
	public static TMCSaveFileVersion kOldestSupportedOptionsFileVersion = new TMCSaveFileVersion(2015,4,27,3863);
	
	public static TMCSaveFileVersion s_loadedOptionsFileVersion			= new TMCSaveFileVersion(0,0,0,0);

	public static TMCSaveFileVersion kPROgressFileVersion				= new TMCSaveFileVersion(2015,4,27,3863);
	public static TMCSaveFileVersion kOldestSupportedPROgressFileVersion= new TMCSaveFileVersion(2015,4,27,3863);
	
	public static TMCSaveFileVersion s_loadedPROgressFileVersion		= new TMCSaveFileVersion(0,0,0,0);

	public static TMCSaveFileVersion kSceneFileVersion					= new TMCSaveFileVersion(2015,4,27,3863);
	public static TMCSaveFileVersion s_loadedSceneFileVersion			= new TMCSaveFileVersion(0,0,0,0);

	public static TMCSaveFileVersion kLayoutFileVersion					= new TMCSaveFileVersion(2015,4,27,3863);
	public static TMCSaveFileVersion kOldestAllowedLayoutFileVersion	= new TMCSaveFileVersion(2015,4,27,3863);
	
	public static TMCSaveFileVersion s_loadedLayoutFileVersion			= new TMCSaveFileVersion(0,0,0,0);

	// GameObjects with this tag on them will never be Saved or Loaded
	public static string kExcludeFromSaveLoadTag = "ExcludeFromSaveLoad";
	// special names that cause us to ignore the GameObject and its children
	// Yes, I tried using tags, but The Game does not like when you add more tags (say, passing some too high tag index to some internal code while it's trying to read what all its tags are)
	//	... so I gave up on tags, and made these predicates based on strings that I test for...
	private static string[] s_tagsToIgnoreForSaveLoad = {	kExcludeFromSaveLoadTag,	
															"BloodBlob",
															"DecalSupport",
															"Hands"
														};
	// these are all types of components that will disqualify a GameObject & its children from Save being animated
	private static Type[] s_componentTypesOnObjectsWeDontCareAbout = {	typeof(AudioReverbZone),
																		typeof(AutoType),
																		typeof(AstarPath),
																		typeof(BloodDecalSupportScript),
																		typeof(BloodPlaced),
																		typeof(BodyComponentPlayer),
																		typeof(ButtonSpaz),
																		typeof(Canvas),
																		typeof(CanvasRenderer),
																		typeof(DebugConsoleScript), 
																		typeof(DebugScripts), 
																		typeof(DS_Decals), 
																		typeof(GUIText), 
																		typeof(LocalColorCamScript), 
																		typeof(MenuButton), 
																		typeof(MenuInput), 
																		typeof(MouseLook), 
																		typeof(Pathfinding.NavmeshCut), 
																		typeof(OcclusionArea),
																		typeof(OldProEyeGlowScript), 
																		typeof(PathGenBlocker),
																		typeof(PatrolRoute), 
																		typeof(PatrolWaypoint), 
																		typeof(PlayMakerGUI), 
																		typeof(PostAnimationFX), 
																		typeof(QuestionNote), 
																		typeof(Scanner),
																		typeof(SECTR_AudioEnvironmentTrigger),
																		typeof(SECTR_PointSource),
																		typeof(SECTR_RegionSource),
																		typeof(SECTR_Sector),
																		typeof(SECTR_SplineSource),
																	};
	// special case for identifying GameObjects that we should know about because it has animators or custom Save/Load logic
	private static Type[] s_componentTypesThatAlwaysWarrantSaving = {	typeof(Animation), typeof(PlayMakerFSM) };

	public static bool s_showSaveLoadIDs = false;

	private static bool s_loadPROgressUponStart = false;
	private static bool s_loadSceneUponStart = false;
	public static bool s_hasTriggeredLoadCompletionEvent = false;

	// 
	// cached iterators
	// 
	private List<GameObject>.Enumerator							s_gameObjectsIterator;
	private Dictionary<GameObject, string>.Enumerator			m_saveLoadGameObjectIDsIterator;
	private Dictionary<PlayMakerFSM, string>.Enumerator			m_playMakerIterator;
	private List<MonoBehaviour>.Enumerator						m_saveInhibitorsIterator;

	public SaveLoadManager()
	{
		// The completion event flag is static, so constructing a new manager re-arms the
		// completion event for every user.
		s_hasTriggeredLoadCompletionEvent = false;
	}

	// 
	// public static methods
	// 

	// called from TitleScreen upon "New Game" being selected
	public static void RestorePROgressUponStart( bool loadPROgressUponStart, bool loadSceneUponStart )
	{
		// These flags are read and then cleared in OnSaveLoadManagerStart, so they apply only to
		// the next scene start.
		s_loadPROgressUponStart = loadPROgressUponStart;
		s_loadSceneUponStart = loadSceneUponStart;
	}

	public static string GetSaveFilePath()
	{
		// Saves are kept per user profile, in a folder named by that profile ID under
		// persistentDataPath.
		return ( Application.persistentDataPath + "/" + GlobalManagers.GetInstance().m_steamManager.GetUserProfileID() );
	}

	public static void EnsureSaveFilePath()
	{
		string saveFilePath = GetSaveFilePath();
		if ( !Directory.Exists(saveFilePath) )
			Directory.CreateDirectory(saveFilePath);
	}

	public static string GetLayoutPath()
	{
		return ( GetSaveFilePath() + "/EscapeFromTMC" );
	}

	public static string GetProgressFileName()
	{
		string sFileName = GetSaveFilePath() + "/" + kPROgressFileName;
		return sFileName;
	}

	public static string GetSceneFileName( string loadedLevelName )
	{
		string sFileName = GetSaveFilePath() + "/" + loadedLevelName + kSceneFileExtension;
		return sFileName;
	}

	public static string GetOptionsFileName()
	{
		string sFileName = GetSaveFilePath() + "/" + kOptionsFileName;
		return sFileName;
	}


	public static bool CanBeContinuedFrom( string loadedLevelName )
	{ 
		// Only these four levels count as places a save can be continued from. Every other level
		// name returns false.
		return ( loadedLevelName.Equals(kLevelNameOverworld) 
			  || loadedLevelName.Equals(kLevelNameDemoScene)
			  || loadedLevelName.Equals(kLevelNameTheVoid) 
			  || loadedLevelName.Equals(kLevelNameMenuScreenRedux) ); 
	}

	//
	//
	// board of directors
	public void AddSaveInhibitor( MonoBehaviour saveInhibitor )
	{
		// only add if the list doesn't already contain this GameObject
		if ( !m_saveInhibitors.Contains(saveInhibitor) )
			m_saveInhibitors.Add(saveInhibitor);
	}
	public void RemoveSaveInhibitor( MonoBehaviour saveInhibitor )
	{
		// Removing an inhibitor that was never added does nothing.
		m_saveInhibitors.Remove(saveInhibitor);
	}

	// this is designed to be a pretty quick check that the UI can do and Just Know whether or not
	// to try to show a manual save option
	public bool IsManualSaveAllowed()
	{
		bool ableToSave = false;
		switch ( Application.loadedLevelName )
		{
			case kLevelNameOverworld:
				// Manual saving is only possible in the Overworld, and only while no inhibitor is
				// registered. Every other level returns false.
				ableToSave = (0 == m_saveInhibitors.Count);
			break;
		}

		return ableToSave;
	}
	//
	//
	// save part delegates
	private delegate void ReflectionSaveDelegate( System.Reflection.FieldInfo fi, object genericThing, ES2Writer activeWriter, string saveTag );
	private static void GenericSave( System.Reflection.FieldInfo fi,  object genericThing, ES2Writer activeWriter, string saveTag )
	{
		activeWriter.Write( fi.GetValue(genericThing), saveTag + "." + fi.Name );
	}
	//
	//
	// load part delegates
	private delegate void ReflectionLoadDelegate( System.Reflection.FieldInfo fi, object genericThing, ES2Reader activeReader, string saveTag );
	private static void GenericLoad<T>( System.Reflection.FieldInfo fi, object genericThing, ES2Reader activeReader, string saveTag )
	{
		string tagName = saveTag + "." + fi.Name;
		if ( activeReader.TagExists( tagName ) )
		{
			// A missing tag only logs a warning. The field keeps whatever value it had before the
			// load.
			T loadedThing = activeReader.Read<T>( tagName );
			fi.SetValue( genericThing, loadedThing );
		}
		else
		{
			Debug.LogWarning("missing tag: " + tagName);
		}
	}

	public bool IsKnownNPCPrefab( GameObject npcObject )
	{
		return m_knownNPCPrefabs.Contains(npcObject);
	}
	//
	// public methods:
	//
	public void AwakenSaveLoadManager()
	{
		s_hasTriggeredLoadCompletionEvent = false;

		m_saveInhibitors.Clear();

		// yoinked from global info:

		// build hash table for knownObjects - this is mostly useful for resolving gameObject references from the name
		// stored in the save data
		s_gameObjectsIterator = m_knownActionData.GetEnumerator();
		while ( s_gameObjectsIterator.MoveNext() )
		{
			GameObject go = s_gameObjectsIterator.Current;
			string name = go.name;
			// Dictionary.Add throws on a repeated name, so names within each known list must be
			// unique. Lookups are by GameObject name only.
			m_NameToAction.Add(name, go);
		}

		s_gameObjectsIterator = m_knownGroupIDs.GetEnumerator();
		while ( s_gameObjectsIterator.MoveNext() )
		{
			GameObject go = s_gameObjectsIterator.Current;
			string name = go.name;
			m_NameToGroupID.Add(name, go);
		}

		s_gameObjectsIterator = m_knownMovementData.GetEnumerator();
		while ( s_gameObjectsIterator.MoveNext() )
		{
			GameObject go = s_gameObjectsIterator.Current;
			string name = go.name;
			m_NameToMovement.Add(name, go);
		}

		s_gameObjectsIterator = m_knownSpecialData.GetEnumerator();
		while ( s_gameObjectsIterator.MoveNext() )
		{
			GameObject go = s_gameObjectsIterator.Current;
			string name = go.name;
			m_NameToSpecial.Add(name, go);
		}

		// These Adds throw if the type is already present. AwakenSaveLoadManager must therefore
		// run only once per instance, and the name dictionaries above carry the same rule.
		m_genericSaveDelegates.Add( typeof(bool),	GenericSave );
		m_genericSaveDelegates.Add( typeof(int),	GenericSave );
		m_genericSaveDelegates.Add( typeof(float),	GenericSave );

		// Only fields whose declared type is exactly bool, int or float are saved and loaded.
		// Fields of any other type are passed over.
		m_genericLoadDelegates.Add( typeof(bool),	GenericLoad<bool> );
		m_genericLoadDelegates.Add( typeof(int),	GenericLoad<int> );
		m_genericLoadDelegates.Add( typeof(float),	GenericLoad<float> );

		// build our save/load finite state machine
		// note: adding the stae changer back into place, but only for changes where we are *not* sending a Render Frame
		// otherwise, we would be able to transition from starting to finishing a state within the same frame which
		// is less than ideal...
		// This only seems to be a problem with the Layout save and load states, for some reason.
		// I changed the way state transitions are done in the TMC's save/load SimpleFSM:
		// Every time a state transition is initiated, the FSM will until the next tick to actually invoke the change state,
		// but will also immediately make sure that the previous state reports complete and that the new state begin function
		// is invoked as soon as possible so that the new state can get things initialized right away. 
		List<IFSMStateInterface> stateList = new List<IFSMStateInterface>();
		// Every state the FSM may enter must be in this list, including idle, which is the
		// starting request.
		stateList.Add(m_idleState);
		stateList.Add(m_layoutSaveState);
		stateList.Add(m_layoutLoadState);
		stateList.Add(m_optionsSaveState);
		stateList.Add(m_optionsLoadState);
		stateList.Add(m_progressSaveState);
		stateList.Add(m_progressLoadState);
		stateList.Add(m_sceneSaveState);
		stateList.Add(m_sceneLoadState);

		m_saveLoadFSM.InitAndStartSaveLoadFSM(this, stateList );
	}

	public GroupID GetGroupIDFromName( string groupName )
	{
		GameObject gameObj;
		bool valid = m_NameToGroupID.TryGetValue( groupName, out gameObj );
		if ( valid )
		{	// note: global info actually maintains a dictionary of objects and their GroupID components so we don't need this extra step
			return gameObj.GetComponent<GroupID>();
		}
		else
		{
			UtilityMethods.Assert(false, "GroupID '" + groupName + "' is not stored within GlobalInfo. Save/Load will fail.");
			return null;
		}
	}
	public ActionData GetActionFromName( string actionName )
	{
		GameObject gameObj;
		bool valid = m_NameToAction.TryGetValue( actionName, out gameObj );
		if ( valid )
		{
			return gameObj.GetComponent<ActionData>();
		}
		else
		{
			UtilityMethods.Assert(false, "Action '" + actionName + "' is not stored within GlobalInfo. Save/Load will fail. Did you put an override in a Behavior instead of Body?");
			return null;
		}
	}
	public MovementData GetMovementFromName( string movementName )
	{
		GameObject gameObj;
		bool valid = m_NameToMovement.TryGetValue( movementName, out gameObj );
		if ( valid )
		{
			return gameObj.GetComponent<MovementData>();
		}
		else
		{
			UtilityMethods.Assert(false, "Movement '" + movementName + "' is not stored within GlobalInfo. Save/Load will fail. Did you put an override in a Behavior instead of Body?");
			return null;
		}
	}

	public SpecialData GetSpecialFromName( string specialName )
	{
		GameObject gameObj;
		bool valid = m_NameToSpecial.TryGetValue( specialName, out gameObj );
		if ( valid )
		{
			return gameObj.GetComponent<SpecialData>();
		}
		else
		{
			UtilityMethods.Assert(false, "Special '" + specialName + "' is not stored within GlobalInfo. Save/Load will fail. Did you put an override in a Behavior instead of Body?");
			return null;
		}
	}

	private static bool ShouldExcludeBasedOnTag( GameObject candidate )
	{
		string objectsTag = candidate.tag;
		int numTagsToExclude = s_tagsToIgnoreForSaveLoad.Length;
		for ( int i = 0; i < numTagsToExclude; ++i )
		{
			if ( s_tagsToIgnoreForSaveLoad[i].Equals(objectsTag) )
			{
				return true;
			}
		}

		return false;
	}

	private static bool ShouldExcludeBasedOnComponent( GameObject candidate )
	{
		int numComponentTypesToExclude = s_componentTypesOnObjectsWeDontCareAbout.Length;
		for ( int i = 0; i < numComponentTypesToExclude; ++i )
		{
			if ( candidate.GetComponent(s_componentTypesOnObjectsWeDontCareAbout[i]) != null )
			{
				return true;
			}
		}

		return false;
	}

	private static bool HasImportantComponentOnIt( GameObject candidate )
	{
		// Only Behaviour components are examined. Renderers, colliders and transforms never make
		// an object important.
		Behaviour[] componentList = candidate.GetComponents<Behaviour>();
		int numComponents = componentList.Length;
		int numComponentTypesToInclude = s_componentTypesThatAlwaysWarrantSaving.Length;
		for ( int i = 0; i < numComponents; ++i )
		{
			Behaviour mb = componentList[i];
			// A component implementing SaveLoadComponentInterface qualifies the object on its own,
			// with no need for one of the listed types.
			if ( mb is SaveLoadComponentInterface ) // shortcut to requiring all objects that want SaveLoad to include "one important component"
			{
				return true;
			}
			else
			{	// the "old" way
				for ( int j = 0; j < numComponentTypesToInclude; ++j )
				{
					var typeToTest = s_componentTypesThatAlwaysWarrantSaving[j];
					// IsInstanceOfType also matches subclasses of these types.
					if ( typeToTest.IsInstanceOfType(mb) ) // note: `typeof(MonoBehaviour).IsInstanceOfType(myMonoBehaviourComponent)` returns true
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	private static string CreateUniqueGameObjectSaveLoadID( GameObject go )
	{
		string returnVal = string.Empty;

		// note: in the case of things that uniqueIDs were already assigned (by the SaveLoad editor menu item) we want that to win 
		// this means we need to include the uniqueID in the name as uniqueIDs can't do us much good when we aren't checking at 
		// the point of assignment
		TMCSaveLoadGuaranteeComponent slgc = go.GetComponent<TMCSaveLoadGuaranteeComponent>();
		// A negative m_uniqueID means none was assigned, and the ID falls back to name plus
		// position.
		if ( null != slgc && slgc.m_uniqueID >= 0 )
		{
			// An assigned unique ID wins over position. For example, a "Door" with m_uniqueID 12
			// gets "Door[12]" wherever it stands.
			returnVal = go.name + "[" + slgc.m_uniqueID + "]";
		}
		else
		{
			// note: we no longer have ID generation happening at runtime (because it was error prone in terms of needing to be stripped from builds) but let's
			// keep adding the position, so that multiple instances can be reasonably assigned unique IDs
			// UPDATE: except, now if someone misses their checklist later on and doesn't run the SaveLoadIDGenerator tool on new stuff
			//	... then their SaveLoad had better work regardless of position
			returnVal = go.name + go.transform.position.ToString();
		}

		return returnVal;
	}

	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	private static void CheckForForgottenSaveLoadGuaranteeComponent( GameObject go )
	{
		if ( false == Debug.isDebugBuild)
			return;

		// only blip in the overworld. If we see this in other levels then it means the object is a template for a prefab that should be instantiated at runtime
		string loadedSceneName = Application.loadedLevelName;
		// The check only runs in the Overworld, and only in debug editor builds, because of the
		// Conditional attribute and the isDebugBuild test.
		if ( loadedSceneName != kLevelNameOverworld )
			return;

		// if it's tagged to be excluded, don't bother checking for it
		if ( go.CompareTag(SaveLoadManager.kExcludeFromSaveLoadTag) )
			return;

		// if the TMCSaveLoadGuaranteeComponent is on it, we can consider this TMCSaveLoadGuaranteeComponent happy (assuming that its 
		// SaveLoadGuaranteeType is compatible with being saved)
		TMCSaveLoadGuaranteeComponent slgc = go.GetComponent<TMCSaveLoadGuaranteeComponent>();
		if ( null != slgc )
		{
			// This warning is limited to include guarantees without a unique ID. Objects that are
			// excluded, or that already carry an ID, are accepted silently.
			if ( slgc.m_saveLoadGuarantee == SaveLoadGuaranteeType.IncludeForSaveLoad && slgc.m_uniqueID < 0 )
				UtilityMethods.LogWarning( go.name + " has TMCSaveLoadGuaranteeComponent that wants to be saved, but has no unique ID. "
										 + "Children of Prefabs can't have uniqueIDs, sadly.... "
										 + "so we will use position as unique ID because we can't tell the difference between this being a child of a placed prefab instance or a case "
										 + "where somebody forgot to run the SaveLoadID generating tool in Overworld"
										 , go );

			return;	// we are happy regardless of the save/load state, because we found a TMCSaveLoadGuaranteeComponent; we may issue the warning above, but regardless, we are complete here
		}

		// find any components derived from "SaveLoadComponentInterface", and issue an assert in the case that we didn't find one
		MonoBehaviour[] componentList = go.GetComponents<MonoBehaviour>();
		{
			int numComponents = componentList.Length;
			for ( int i = 0; i < numComponents; ++i )
			{
				MonoBehaviour mb = componentList[i];

				// we don't want to flag null components as having forgotten to add our TMCSaveLoadGuaranteeComponent, because
				// the whole reason they are null is that some other system in the code destroyed them intentionally 
				if ( null == mb )
					continue;

				// One error per object is enough, so the loop stops at the first interface
				// component found.
				if ( mb is SaveLoadComponentInterface )
				{
					UtilityMethods.Error( go.name + " has a SaveLoadComponentInterface but no TMCSaveLoadGuaranteeComponent. Did you forget to run the SaveLoadID generating tool in Overworld?", go );
					break;
				}
			}
		}
	}

	private static string CreateUniquePlaymakerSaveLoadID( string gameObjectID, int componentCount )
	{
		// The FSM index is appended with no separator. For example, the second PlayMakerFSM on
		// "Door[12]" gets "Door[12]1". The index follows GetComponents order, so reordering FSM
		// components on an object changes which saved data each one receives.
		string returnVal = gameObjectID + componentCount.ToString();
		return returnVal;
	}

	public void OnSaveLoadManagerStart()
	{
		// scan project, add anything to the SaveLoad list if it has a qualifying component

		// mark the TMCSaveLoadGuaranteeComponent as being ready for loading

		EnsureSaveFilePath();

		AssignSaveLoadIDsToExistingObjects();

		// The options load is queued before any progress or scene load, so options are always
		// restored first on start.
		m_queuedRequests.Enqueue( new TMCSaveLoadStateOptionsLoad.Request() );

		// in the case where this is the spot where we start up, to commence the crossover from an instant-start game to a regularly-loading game...
		if ( s_loadPROgressUponStart || Application.loadedLevelName == kLevelNameEntryMap )
		{
			InitiateLoad(s_loadSceneUponStart);
		}// else, we will wait for a better level to load at

		// The start-up flags are used once. A later scene start does not reload unless
		// RestorePROgressUponStart is called again.
		s_loadPROgressUponStart = false;
		s_loadSceneUponStart = false;
		s_hasTriggeredLoadCompletionEvent = false;
	}

	private void AssignSaveLoadIDsToExistingObjects()
	{
		var timeBefore = UnityEngine.Time.realtimeSinceStartup;
		// find all GameObjects that... e.g., have the word Actor in their path, and also have an Animator on them
		UtilityMethods.Log( "AssignSaveLoadIDsToExistingObjects: " + Application.loadedLevelName );

		// do a god-forsaken garbage collection before we start looking for GameObjects
		// this is important because if we don't we can very easily trip over a dead GameObject,
		// which is not helpful to SaveLoad
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();

		// SELECT ALL GameObjects in the Overworld
		GameObject[] allGameObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		{
			int numGameObjects = allGameObjects.Length;
			for ( int i = 0; i < numGameObjects; ++i )
			{
				GameObject go = allGameObjects[i];

				// Objects with any hide flag, such as editor or internal objects, never get IDs.
				// The same applies when only their transform is flagged.
				if ( go.hideFlags != HideFlags.None )
					continue;

				if ( go.transform.hideFlags != HideFlags.None )
					continue;

				// note: Global Info and anything that sets this (on Awake) isn't going to be active at
				// the time this function is called
				if ( go == WorldManager.s_PlayerObject )
					continue; // the player does its own Save/Load, which is far too convoluted to share this code path

				// note: we don't exclude NPCs that are dead, yet, because when we return to the overworld
				// we will want them to be dead still
				AssignSaveLoadIDsToGameObject( go );
			}
		}

		var timeDiff = UnityEngine.Time.realtimeSinceStartup - timeBefore;
		UtilityMethods.Log("SaveLoad assigned uniqueIDs to " + m_saveLoadGameObjectIDs.Count + " GameObjects and " + m_saveLoadPlaymakerIDs.Count + " PlaymakerFSMs in " + timeDiff.ToString("0.0") + " seconds");
	}


	// ok, so... this function seems to do a lot, but here's the upshot:
	// it assigns a uniqueID to game objects that don't already have a uniqueID
	// then it book-keeps those uniqueIDs (by saveLoadGameObjectIDs and saveLoadPlaymakerIDs)
	// ... because this list gets big quickly (2600 elements in my sample run) we want to use paramter clues as much as possible
	//	... to knock things out of the list if we didn't need them
	// note: also, since we may call this function more than once on any given object (if another monobehaviour instructed us to)
	// we want to make sure to not call it more times than we need
	public void AssignSaveLoadIDsToGameObject( GameObject go )
	{
		// no need to assign again if we already have
		if ( m_saveLoadGameObjectIDs.ContainsKey(go) )
			return;

		// getting multiple TMCSaveLoadGuaranteeComponents should only happen becaue of a bad merge
		TMCSaveLoadGuaranteeComponent[] tmcslgcArray = go.GetComponents<TMCSaveLoadGuaranteeComponent>();
		// Only the first TMCSaveLoadGuaranteeComponent is used when several are present. The
		// others have no effect on the ID or on exclusion.
		UtilityMethods.Assert( tmcslgcArray.Length <= 1, "DANGER: Multiple TMCSaveLoadGuaranteeComponents detected on " + go.name + ". Check the prefab and remove it from there if there is one.", go );
		TMCSaveLoadGuaranteeComponent tmcslgc = tmcslgcArray.Length > 0 ? tmcslgcArray[0] : null;
		if ( null == tmcslgc )
		{	// no TMCSaveLoadGuaranteeComponent found= special ID assignment logic...

			// if we aren't tagged to be excluded...
			if ( ShouldExcludeBasedOnTag(go) )
				return;

			// if the object/its children can't be excluded because it has other components we care about...
			if ( !HasImportantComponentOnIt(go) )
			{	// ...and the object has some component that should definitely be excluded...
				if ( ShouldExcludeBasedOnComponent(go) )
				{	//.. then we necessarily exclude it!
					UtilityMethods.Log("Excluded from SaveLoad because of one of its components", go);
					return;
				}
				if ( null != go.transform.parent )
					return;
			}
		}
		else
		{	// we *do* have a TMCSaveLoadGuaranteeComponent....
			// if it's set to exclude from save and load, 
			if ( tmcslgc.m_saveLoadGuarantee == SaveLoadGuaranteeType.ExcludeFromSaveLoad )
				return;
			// our TMCSaveLoadGuaranteeComponent is something we want to include...
		}

		//
		// we now are either ensuring a look up, or generating a new uniqueIDs which will need to be assigned to this object (+all of its playmakers)
		//

		// create ID
		string go_id = CreateUniqueGameObjectSaveLoadID(go);

		// search the object for == myself -> if found, return
		// search for object with the same uniqueID -> if found, BUT YOU ARE NOT ME, error log/explode/etc.
		// if neither of those happen, add object to collection
		KeyValuePair<GameObject, string> vkp;
		GameObject matchingGameObject = null;
		// This is a linear scan over every registered ID for each new object. It finds both a
		// repeat of the same object and another object already holding the same ID.
		m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
		while ( m_saveLoadGameObjectIDsIterator.MoveNext() )
		{
			vkp = m_saveLoadGameObjectIDsIterator.Current;
			if ( vkp.Key == go )
			{
				UtilityMethods.Error(go.name + " already exists within the SaveLoad dictionary. How did this happen?", go);
				return;
			}
			else if ( go_id == vkp.Value )
			{
				matchingGameObject = vkp.Key;
				break;
			}
		}

		// Previously, this would generate assert. But since we have to support excluding some objects from the save load, the uniqueID becomes less reiable, because we don't even know
		// whether or not the object with this uniqueID was actually included in the Save Load or not - 
		// In the case where the previous ID matched, but the object has the TMCSaveLoadGuaranteeComponent while the previously-seen object does not, we have a winner
		// otherwise, give priority to whoever had the TMCSaveLoadGuaranteeComponent, and give 2nd priority to whoever was enumerated first so that the bug is consistent
		if ( null != matchingGameObject )
		{
			TMCSaveLoadGuaranteeComponent previousSLComponent = matchingGameObject.GetComponent<TMCSaveLoadGuaranteeComponent>();
			if ( null != previousSLComponent && null != tmcslgc )
			{
				UtilityMethods.Error(go.name + " shares the same SaveLoad ID with " + matchingGameObject.name + ": " + go_id + ". Did you copy something and not set the new item's unique id to -1?", go);
				return;
			}
			else if ( null != previousSLComponent )
			{
				UtilityMethods.Error(go.name + " shares the same SaveLoad ID with " + matchingGameObject.name + ": " + go_id + ". We will take the one that has the SaveLoadGuaranteeComponent on it and have SaveLoad ignore the other", go);
				return; // we already have the one that has the SaveLoadGuaranteeComponent
			}
			else if ( null != tmcslgc )
			{
				UtilityMethods.Error(go.name + " shares the same SaveLoad ID with " + matchingGameObject.name + ": " + go_id + ". We will take the one that has the SaveLoadGuaranteeComponent on it and have SaveLoad ignore the other", go);
				// we want to remove the previously seen guy and take this new game object instead, because this new object has the TMCSaveLoadGuaranteeComponent and the previous object didn't
				m_saveLoadGameObjectIDs.Remove(matchingGameObject);
				PlayMakerFSM[] prevFsms = matchingGameObject.GetComponents<PlayMakerFSM>();
				for ( int j = 0; j < prevFsms.Length; ++j )
					m_saveLoadPlaymakerIDs.Remove(prevFsms[j]);
			}
			else // neither had the TMCSaveLoadGuaranteeComponent, so the new object is ignored
			{
				UtilityMethods.Error(go.name + " shares the same SaveLoad ID with " + matchingGameObject.name + ": " + go_id + ". Neither of them have a SaveLoadGuaranteeComponent on it so SaveLoad will ignore the second one", go);
				return;
			}
		}

		m_saveLoadGameObjectIDs.Add(go, go_id);

		// find instances of PlaymakerFSM and generate IDs for those, as well
		int componentCount = 0;
		PlayMakerFSM[] pmlist = go.GetComponents<PlayMakerFSM>();
		{
			int numFsms = pmlist.Length;
			for ( int i = 0; i < numFsms; ++i )
			{
				// FSM IDs are registered here, after the duplicate-ID check above, so a rejected
				// game object leaves none registered.
				PlayMakerFSM pmfsm = pmlist[i];
				string uniquepmfsmID = CreateUniquePlaymakerSaveLoadID(go_id, componentCount);
				// Dictionary.Add throws if this FSM already has an ID. The ContainsKey check at
				// the top of the method only guards game objects that were accepted.
				m_saveLoadPlaymakerIDs.Add(pmfsm, uniquepmfsmID);
				componentCount++;
			}
		}

	}

    public void DisplaySaveLoadInfo()
	{
		if (!s_showSaveLoadIDs)
		{
			return;
		}

		bool ignore;
		if(UtilityMethods.IsTimePausedByUI(out ignore) || ignore)
		{
			return;
		}

		// 25 world units squared gives 625. Only objects within 25 units of the camera are
		// labelled.
		float DistSqrThreshold = 25 * 25;
		Vector3 vCamPos = WorldManager.s_worldCamera.transform.position;

		m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
		while(m_saveLoadGameObjectIDsIterator.MoveNext())
		{
			var pair = m_saveLoadGameObjectIDsIterator.Current;
			Vector3 vGameObjPos = pair.Key.transform.position;
			if((vGameObjPos - vCamPos).sqrMagnitude > DistSqrThreshold)
			{
				continue;
			}

			Vector3 vDebugPos = WorldManager.s_worldCamera.WorldToScreenPoint(vGameObjPos);
			
			// A positive z means the point lies in front of the camera. Points behind it would
			// otherwise be projected mirrored onto the screen.
			if(vDebugPos.z > 0.0f)
			{
				vDebugPos.x -= 88;
				vDebugPos.y += 15;
				
				GUI.color = Color.black;
				// Screen coordinates start at the bottom left while GUI coordinates start at the
				// top left, so y is flipped against Screen.height.
				Vector2 vScreenPos = new Vector2(vDebugPos.x, (Screen.height) - vDebugPos.y);
				Rect cRect = UtilityMethods.CovertScreenPositionToRect(vScreenPos, false);
				GUI.Label(cRect, pair.Value);
				
				GUI.color = Color.magenta;
				// The black label is drawn first, and the magenta one is then drawn 1 pixel up and
				// left on top of it, so the black shows as a shadow.
				vScreenPos.x -= 1.0f;
				vScreenPos.y -= 1.0f;
				cRect = UtilityMethods.CovertScreenPositionToRect(vScreenPos, false);
				GUI.Label(cRect, pair.Value);
			}
		}

		GameObject lastGameObj = null;
		int lastOffset = 0;

		m_playMakerIterator = m_saveLoadPlaymakerIDs.GetEnumerator();
		while(m_playMakerIterator.MoveNext())
		{
			var pair = m_playMakerIterator.Current;
			Vector3 vPMGameObjPos = pair.Key.transform.position;
			if((vPMGameObjPos - vCamPos).sqrMagnitude > DistSqrThreshold)
			{
				continue;
			}

			Vector3 vDebugPos = WorldManager.s_worldCamera.WorldToScreenPoint(vPMGameObjPos);

			if(vDebugPos.z > 0.0f)
			{
				GameObject currPMGameObj = pair.Key.gameObject;

				vDebugPos.x -= 80;

				// Consecutive FSMs on the same object are stacked 15 pixels apart. The offset
				// resets whenever enumeration moves to a different object.
				if(currPMGameObj == lastGameObj)
					lastOffset += 15;
				else
					lastOffset = 0;

				vDebugPos.y -= lastOffset;

				Vector2 vScreenPos = new Vector2(vDebugPos.x, (Screen.height) - vDebugPos.y);
				Rect cRect = UtilityMethods.CovertScreenPositionToRect(vScreenPos, false);
				GUI.Label(cRect, "Playmaker " + pair.Value);

				lastGameObj = currPMGameObj;
			}
		}
	}

	public string GetIDFromGameObject( GameObject gameObject )
	{
		string ID;
		bool valid = m_saveLoadGameObjectIDs.TryGetValue( gameObject, out ID );
		if ( valid )
		{
			return ID;
		}
		
		// An empty string means the object has no save ID.
		return string.Empty;
	}

	public GameObject GetGameObjectFromID( string id )
	{
		// This is a linear scan by value. It returns the first match, or null if no object holds
		// the ID.
		m_saveLoadGameObjectIDsIterator = m_saveLoadGameObjectIDs.GetEnumerator();
		while ( m_saveLoadGameObjectIDsIterator.MoveNext() )
		{
			var kvp = m_saveLoadGameObjectIDsIterator.Current;
			if ( kvp.Value == id )
				return kvp.Key;
		}

		return null;
	}

	public void UpdateSaveLoadManager( float unscaledDeltaSeconds ) // apparently, the time scale that is important is the real-time time...
	{
		// The flag is true when the FSM sits in the idle state. Queued requests are only handed to
		// the FSM from idle, so at most one request starts per tick and each finishes before the
		// next begins.
		bool isDoingSaveLoadStuff = ( m_saveLoadFSM.GetCurrentSaveLoadState() == m_idleState );
		if ( isDoingSaveLoadStuff )
		{
			// if something saying to load is queued up, then
			if ( 0 < m_queuedRequests.Count )
			{
				// Requests run in the order they were queued. For example, InitiateSave(true, ...)
				// queues a progress save then a scene save, so the scene save always starts after
				// the progress save has finished.
				FSMStateRequest stateRequest = m_queuedRequests.Dequeue();
				m_saveLoadFSM.RequestStateChange( stateRequest );
			}
			else
			{
				// This fires once after the queue first drains. The constructor,
				// AwakenSaveLoadManager and OnSaveLoadManagerStart reset the flag, so the event
				// follows every fresh start, whether or not anything was loaded.
				if ( false == s_hasTriggeredLoadCompletionEvent )
				{	// intentionally prefixing with a space, because we are checking that the hero has been completely loaded, not just the scene
					s_hasTriggeredLoadCompletionEvent = true;
					GlobalManagers.GetInstance().m_eventsManager.TriggerPostLoadEvent(TMCPostLoadEvent.EverythingFullyLoaded);
					System.GC.Collect(); // get rid of any pure garbage that we left over from the preload and load phases
				}
				else if ( null != m_saveCompleteDelegate)
				{
					// The delegate is copied and cleared before it is invoked. If the callback
					// calls InitiateSave with a new delegate, that call sees an empty slot and
					// does not trip the assert, and the old delegate cannot run twice.
					SaveCompleteDelegate localDelegate = m_saveCompleteDelegate;
					m_saveCompleteDelegate = null;
					localDelegate.Invoke();
				}
			}
		}

		// if we are in the middle of a save/load request, nothing we do should queue up any other requests, preserving our
		// "everything is last-type-wins"
		m_saveLoadFSM.TickFSM(unscaledDeltaSeconds);
	}

	public delegate void SaveCompleteDelegate();

	public bool InitiateSave( bool doSceneSave = false, bool optionalSave = false, SaveCompleteDelegate saveCompleteDelegate = null )
	{
		float ignore;
		// An optional save is refused while anything is queued, pending or running. A non-optional
		// save is always queued behind whatever is already there.
		if ( optionalSave && IsSaveLoadInProgress(out ignore) )
			return false;

		m_queuedRequests.Enqueue( new TMCSaveLoadStatePROgressSave.Request() );

		if ( doSceneSave )
			m_queuedRequests.Enqueue( new TMCSaveLoadStateSceneSave.Request() );

		// Only one completion delegate is held. A second InitiateSave with a different delegate
		// before the first fires replaces it, and the first is never called.
		UtilityMethods.Assert(null == m_saveCompleteDelegate || m_saveCompleteDelegate == saveCompleteDelegate, "InitiateSave is about to thrash a completion delegate before it has a chance to trigger");

		m_saveCompleteDelegate = saveCompleteDelegate;

		return true;
	}

	public void SaveOptions()
	{
		m_queuedRequests.Enqueue( new TMCSaveLoadStateOptionsSave.Request() );
	}

	public static void RemoveCurrentProgressAndSceneFiles()
	{
		string sOutFilePath = GetProgressFileName();
		if (ES2.Exists(sOutFilePath))
		{
			// Only the progress file and the Overworld scene file are deleted. Scene files for
			// other levels remain, although narratives and tutorials are reset.
			ES2.Delete(sOutFilePath);
		}

		sOutFilePath = GetSceneFileName(kLevelNameOverworld);
		if (ES2.Exists(sOutFilePath))
		{
			ES2.Delete(sOutFilePath);
		}

		GlobalManagers globalMan = GlobalManagers.GetInstance();
		globalMan.m_narrativeThreadManager.ResetAllNarratives();
		globalMan.m_TutorialManager.ResetAllTutorials();
	}
	
	public static bool DoesValidSaveFileExist( out bool exists, out bool canContinue )
	{
		string sOutFilePath = GetProgressFileName();
		if (ES2.Exists(sOutFilePath) == false)
		{
			canContinue = false;
			exists = false;
			return false;
		}
		exists = true;

		ES2Reader reader = ES2Reader.Create(sOutFilePath);
		string loadedLevelName = string.Empty;
		// Whether the game can be continued depends only on whether the level name tag reads
		// successfully. The intro scene is then ruled out below.
		canContinue = UtilityMethods.SafeRead(ref loadedLevelName, reader, "loadedLevelName");
		
		// file must be super old
		if ( !reader.TagExists(kSaveFileVersionTag) )
		{
			UtilityMethods.Log("Super old save file detected" );
			return false;
		}
				
		if ( canContinue )
		{	// intro levels and whatever else we don't want to be able to start from...
			switch ( loadedLevelName )
			{
				case kLevelNameIntroScene:
					canContinue = false;
				break;
			}
		}
		// The loaded version is kept in a static so that later load steps can see which version
		// the file was written with.
		s_loadedPROgressFileVersion = new TMCSaveFileVersion(reader.Read<string>(kSaveFileVersionTag));

		// This file is from the past, should we refuse to attempt loading it?
		if ( s_loadedPROgressFileVersion < kPROgressFileVersion )
		{
			UtilityMethods.Log("Save file version expected '" + SaveLoadManager.kPROgressFileVersion + "', but got '" + SaveLoadManager.s_loadedPROgressFileVersion + "', from the past"); 
			if ( s_loadedPROgressFileVersion < kOldestSupportedPROgressFileVersion )
			{
				return false;
			}
		}
		else if ( s_loadedPROgressFileVersion > kPROgressFileVersion )
		{
			UtilityMethods.Log("Save file version expected '" + SaveLoadManager.kPROgressFileVersion + "', but got '"+ SaveLoadManager.s_loadedPROgressFileVersion + "', from the future");
			return false;
		}

		return true;
	}


	public void InitiateLoad( bool doSceneLoad )
	{
		m_queuedRequests.Enqueue( new TMCSaveLoadStatePROgressLoad.Request() );

		if ( doSceneLoad )
			m_queuedRequests.Enqueue( new TMCSaveLoadStateSceneLoad.Request() );
	}

	public void SaveLayout( string layoutFileName, string gameTitle )
	{
		m_queuedRequests.Enqueue( new TMCSaveLoadStateLayoutSave.Request(layoutFileName, gameTitle) );
	}

	public void LoadLayout( string layoutFileName )
	{
		m_queuedRequests.Enqueue( new TMCSaveLoadStateLayoutLoad.Request(layoutFileName) );
	}

	public void PruneGameObject( GameObject go )
	{
		PlayMakerFSM[] pms = go.GetComponents<PlayMakerFSM>();
		{
			int numPMs = pms.Length;
			for ( int i = 0; i < numPMs; ++i )
			{
				PlayMakerFSM pm = pms[i];
				m_saveLoadPlaymakerIDs.Remove(pm);
			}
		}

		{
			int numChildTransforms = go.transform.childCount;
			// Children are pruned first, then the object itself. This removes the IDs of the whole
			// subtree along with their FSMs.
			for ( int i = 0; i < numChildTransforms; ++i )
			{
				Transform child = go.transform.GetChild(i);
				if ( null != child )
					PruneGameObject(child.gameObject);
			}

		}
		m_saveLoadGameObjectIDs.Remove(go);
	}


	//
	//
	//

	public bool IsSaveLoadInProgress( out float completionRatio )
	{
		completionRatio = 0.0f;
		TMCSaveLoadState saveLoadState = m_saveLoadFSM.GetCurrentSaveLoadState();
		// A null state reports busy, so callers such as an optional InitiateSave back off rather
		// than queue onto an unknown state.
		if ( null == saveLoadState ) // assume worst
			return true;
		// Any of three things counts as busy: queued requests, a pending transition, or a state
		// other than idle. A null current state is also treated as busy, with a ratio of 0.
		bool saveLoadInProgress = ( 0 < m_queuedRequests.Count || m_saveLoadFSM.IsStateTransitionPending() || !(m_idleState == saveLoadState) );
		if ( saveLoadInProgress )
			completionRatio = saveLoadState.GetCompletionRatio();
		return saveLoadInProgress;
	}

	public bool IsRestoringSceneFromSaveFile()
	{
		return ( m_saveLoadFSM.GetCurrentSaveLoadState() == m_sceneLoadState );
	}

	// we use the uniqueID as a bit of a local-scoping mechanism, because while our uniqueID is unique in 
	// the context of this save file, there may be other Playmaker FSMs or game objects in the save file
	// ...and whether or not there should be one or the other, I don't want the act of saving an object to get
	// in the way of saving another object later on.
	private static string CreateGameObjectSaveTag( string gameObjectSaveID, string propertyName )
	{
		// For example, an ID of "Door[12]" and the property "activeSelf" give the tag
		// "TMC.Door[12].activeSelf".
		string returnVal = "TMC." + gameObjectSaveID + "." + propertyName;
		return returnVal;
	}

	public void SaveGenericComponents( GameObject genericGameObject, ES2Writer activeWriter, string gameObjectSaveID )
	{
		MonoBehaviour[] componentList = genericGameObject.GetComponents<MonoBehaviour>();
		{
			int numComponents = componentList.Length;
			for ( int i = 0; i < numComponents; ++i )
			{
				MonoBehaviour mb = componentList[i];

				// ignore null monobehaviours
				// note: this can happen sciencetifically and consistently, so don't Assert, EVER!
				if ( null == mb )
					continue;

				// if it's derived from our interface, ask it to SaveComponent
				SaveLoadComponentInterface slci = mb as SaveLoadComponentInterface;
				if ( null != slci )
				{
					slci.SaveComponent(activeWriter, gameObjectSaveID);
				}
			}
		}
	}

	public void PreLoadGenericComponents( GameObject genericGameObject )
	{
		MonoBehaviour[] componentList = genericGameObject.GetComponents<MonoBehaviour>();
		{
			int numComponents = componentList.Length;
			for ( int i = 0; i < numComponents; ++i )
			{
				MonoBehaviour mb = componentList[i];

				// ignore null monobehaviours
				// note: this can happen sciencetifically and consistently, so don't Assert, EVER!
				if ( null == mb )
					continue;

				// if it's derived from our interface, ask it to PreLoadComponent
				SaveLoadComponentInterface slci = mb as SaveLoadComponentInterface;
				if ( null != slci )
				{
					slci.PreLoadComponent();
				}
			}
		}
	}
	
	public void LoadGenericComponents( GameObject genericGameObject, ES2Reader activeReader, string gameObjectSaveID )
	{
		MonoBehaviour[] componentList = genericGameObject.GetComponents<MonoBehaviour>();
		{
			int numComponents = componentList.Length;
			for ( int i = 0; i < numComponents; ++i )
			{
				MonoBehaviour mb = componentList[i];
					
				// ignore null monobehaviours
				// note: this can happen sciencetifically and consistently, so don't Assert, EVER!
				if ( null == mb )
					continue;

				// if it's derived from our interface, ask it to LoadComponent
				SaveLoadComponentInterface slci = mb as SaveLoadComponentInterface;
				if ( null != slci )
				{
					slci.LoadComponent(activeReader, gameObjectSaveID);
				}
			}
		}
	}

	public void PostLoadGenericComponents( GameObject genericGameObject )
	{
		MonoBehaviour[] componentList = genericGameObject.GetComponents<MonoBehaviour>();
		{
			int numComponents = componentList.Length;
			for ( int i = 0; i < numComponents; ++i )
			{
				MonoBehaviour mb = componentList[i];
					
				// ignore null monobehaviours
				// note: this can happen sciencetifically and consistently, so don't Assert, EVER!
				if ( null == mb )
					continue;

				// if it's derived from our interface, ask it to PostLoadComponent
				SaveLoadComponentInterface slci = mb as SaveLoadComponentInterface;
				if ( null != slci )
				{
					slci.PostLoadComponent();
				}
			}
		}
	}

	private static bool DoesGameObjectSaveLoadTheTransform( GameObject go )
	{
		MonoBehaviour[] componentList = go.GetComponents<MonoBehaviour>();
		{
			int numComponents = componentList.Length;
			for ( int i = 0; i < numComponents; ++i )
			{
				// A component that does not implement the interface casts to null and is skipped,
				// and so does a missing script entry.
				SaveLoadComponentInterface genericOlLoggy = componentList[i] as SaveLoadComponentInterface;

				if ( null != genericOlLoggy && genericOlLoggy.ShouldSaveLoadTheTransform() )
				{
					return true;
				}
			}
		}

		return false;
	}
	public void SaveGenericGameObject( GameObject genericGameObject, ES2Writer activeWriter, string gameObjectSaveID )
	{
		// The active flag is always written, so its tag marks whether an object has any saved data
		// at all.
		activeWriter.Write( genericGameObject.activeSelf, CreateGameObjectSaveTag( gameObjectSaveID, "activeSelf" ) );

		// Check first if we really want to be saving and loading the transform. 
		// this might seem weird, but in the case of Overworld, some moving platforms exist underneath the level geometry
		// and when we Save and Load we start getting crazy motions. we wanted to do this case-by-case, so we flipped our usage case
		// around so that now, NPCBehaviorComponent, when set so the NPC shouldn't ever move, will want its transform to be frozen through
		// the Save/Load cycle
		if ( DoesGameObjectSaveLoadTheTransform(genericGameObject) )
			activeWriter.Write( genericGameObject.transform,		CreateGameObjectSaveTag( gameObjectSaveID, "transform" ) );

		// The collider and renderer flags are only written when those components exist. The load
		// side only touches them when the tag is present.
		if ( genericGameObject.collider )
			activeWriter.Write( genericGameObject.collider.enabled, CreateGameObjectSaveTag( gameObjectSaveID, "collider.enabled" ) );
		
		if ( genericGameObject.renderer )
			activeWriter.Write( genericGameObject.renderer.enabled, CreateGameObjectSaveTag( gameObjectSaveID, "renderer.enabled" ) );
	}
	
	public bool LoadGenericGameObject( GameObject genericGameObject, ES2Reader activeReader, string gameObjectSaveID )
	{
		UtilityMethods.Log("LoadGenericGameObject: " + genericGameObject.name, genericGameObject);

		// activeSelf
		{
			string tagName = CreateGameObjectSaveTag(gameObjectSaveID, "activeSelf");
			if ( activeReader.TagExists( tagName ) )
			{
				bool loadedValue = activeReader.Read<bool>( tagName );
				if ( loadedValue != genericGameObject.activeSelf )
				{
					genericGameObject.SetActive( loadedValue );
					UtilityMethods.Log( genericGameObject.name + " Active set to " + loadedValue, genericGameObject );
				}
			}
			else
			{
				UtilityMethods.LogWarning( "[" + genericGameObject.name + "] missing tag: " + tagName, genericGameObject );
				// A missing activeSelf tag means the object was not in the file. Its transform,
				// collider and renderer are then left untouched, and the method returns false.
				return false; // stop doing this particular action
			}
		}

		// check first if we really want to be saving and loading the transform. 
		// this might seem weird, but in the case of Overworld, some moving platforms exist underneath the level geometry
		// and when we Save and Load we start getting crazy motions. we wanted to do this case-by-case, so we flipped our usage case
		// around so that now, NPCBehaviorComponent, when set so the NPC shouldn't ever move, will want its transform to be frozen through
		// the Save/Load cycle
		if ( DoesGameObjectSaveLoadTheTransform( genericGameObject ) )
		{
			string tagName = CreateGameObjectSaveTag( gameObjectSaveID, "transform" );
			if ( activeReader.TagExists(tagName) )
			{
				// The reader overwrites the whole transform, scale included, so the current scale
				// is captured first and put back right after the read. Only position and rotation
				// from the file take effect.
				Vector3 vSavedGenericTransformCurrentScale = genericGameObject.transform.localScale;
				activeReader.Read( tagName, genericGameObject.transform );
				genericGameObject.transform.localScale = vSavedGenericTransformCurrentScale; // restore the scale; the saved scale is not applied
			}
		}

		// collider.enabled
		{
			string tagName = CreateGameObjectSaveTag(gameObjectSaveID, "collider.enabled");
			if ( activeReader.TagExists(tagName) )
			{
				bool loadedValue = activeReader.Read<bool>( tagName );
				if ( loadedValue != genericGameObject.collider.enabled )
				{
					genericGameObject.collider.enabled = loadedValue;
					UtilityMethods.Log( genericGameObject.name + " Collider set to " + genericGameObject.collider.enabled, genericGameObject );
				}
			}
		}

		// renderer.enabled
		{
			string tagName = CreateGameObjectSaveTag(gameObjectSaveID, "renderer.enabled");
			if ( activeReader.TagExists(tagName) )
			{
				bool loadedValue = activeReader.Read<bool>( tagName );
				if ( genericGameObject.renderer.enabled != loadedValue )
				{
					genericGameObject.renderer.enabled = loadedValue;
					UtilityMethods.Log( genericGameObject.name + " Renderer set to " + genericGameObject.renderer.enabled, genericGameObject );
				}
			}
		}

		return true;
	}

	private static string CreatePlaymakerPropertySaveTag( string parentTag, string propertyName )
	{
		string returnVal = parentTag + "." + propertyName;
		return returnVal;
	}

	public void SavePlaymakerFSM( PlayMakerFSM playmakerFSM, ES2Writer activeWriter, string playmakerSaveID )
	{
		// Tags are built from indices. For example, FSM ID "Door[12]0" gives
		// "PlayMakerFSMDoor[12]0.FsmVariables.BoolVariables", and action 2 of state 3 gives
		// "PlayMakerFSMDoor[12]0.FsmState3.Action2.Enabled". Reordering states, actions or
		// variables in an FSM shifts which saved values they receive.
		string parentTag = "PlayMakerFSM" + playmakerSaveID + ".FsmVariables";
		SavePlaymakerVariables( playmakerFSM.FsmVariables, activeWriter, parentTag );
		//
		parentTag = "PlayMakerFSM" + playmakerSaveID;
		activeWriter.Write( playmakerFSM.ActiveStateName, CreatePlaymakerPropertySaveTag(parentTag, "ActiveStateName") );
		bool wasInitialized = playmakerFSM.Fsm.Initialized;
		activeWriter.Write( wasInitialized, CreatePlaymakerPropertySaveTag(parentTag, "Initialized") );

		// Per-state data is only written for initialized FSMs. The load side reads the same flag
		// and skips the states when it is false.
		if ( wasInitialized )
		{
			parentTag = "PlayMakerFSM" + playmakerSaveID + ".FsmState";
			int stateCount = playmakerFSM.FsmStates.Length;
			for ( int i = 0; i < stateCount; ++i )
			{
				HutongGames.PlayMaker.FsmState fsmState =  playmakerFSM.FsmStates[i];
				SavePlaymakerState( fsmState, activeWriter, parentTag + i.ToString() );
			}
		}
	}

	public void LoadPlaymakerFSM( PlayMakerFSM playmakerFSM, ES2Reader activeReader, string playmakerSaveID )
	{
		UtilityMethods.Log("LoadPlaymakerFSM: " + playmakerSaveID, playmakerFSM.gameObject);

		string parentTag = "PlayMakerFSM" + playmakerSaveID + ".FsmVariables";
		LoadPlaymakerVariables( playmakerFSM.FsmVariables, activeReader, parentTag );
		//
		string playmakerStateNameInit = "PlayMakerFSM" + playmakerSaveID + ".FsmState";
		int stateCount = playmakerFSM.FsmStates.Length;
		//
		parentTag = "PlayMakerFSM" + playmakerSaveID;
		string tagName = CreatePlaymakerPropertySaveTag(parentTag, "ActiveStateName");
		// A missing active state tag ends the load here. Variables have already been applied, but
		// states and actions keep their current values.
		if ( !activeReader.TagExists(tagName) )
		{
			Debug.LogWarning("[" + playmakerFSM.name +"] missing tag: " + tagName, playmakerFSM);
			return;
		}
		string saveStateName = activeReader.Read<string>( tagName );
		//
		tagName = CreatePlaymakerPropertySaveTag(parentTag, "Initialized");
		if ( !activeReader.TagExists(tagName) )
		{
			Debug.LogWarning("[" + playmakerFSM.name +"] missing tag: " + tagName, playmakerFSM);
			return;
		}
		bool isInitialized = activeReader.Read<bool>( tagName );

		// The load runs in two passes around the state restore. The first loads action fields and
		// disables finished actions. The state is then entered. The second pass applies the saved
		// Enabled and Finished values, once entering the state can no longer overwrite them.
		if ( isInitialized )
		{	// PreLoad of States because some Actions will detect differences between their stored state and their incoming state... so load it all at once, first
			for ( int i = 0; i < stateCount; ++i )
			{
				HutongGames.PlayMaker.FsmState fsmState =  playmakerFSM.FsmStates[i];
				LoadPlaymakerState( fsmState, activeReader, playmakerStateNameInit + i.ToString(), saveStateName, true );
			}

			// now, set the state
			RestorePlaymakerActiveStateWithTransition(playmakerFSM, saveStateName);

			// PostLoad of States because some Actions will need to process the "IsStateNew/IsStateExisting" logic after all of the actions have been set
			for ( int i = 0; i < stateCount; ++i )
			{
				HutongGames.PlayMaker.FsmState fsmState =  playmakerFSM.FsmStates[i];
				LoadPlaymakerState( fsmState, activeReader, playmakerStateNameInit + i.ToString(), saveStateName, false );
			}
		}
	}

	// workaround for a subtle issue with playmaker where sometimes the state will do its Enter actions twice after changing state
	// adding a transition that points to the current state avoids this issue
	private static void RestorePlaymakerActiveStateWithTransition(PlayMakerFSM fsm, string stateName)
	{
		HutongGames.PlayMaker.FsmTransition itemHolderStateTransitionMakerForLoad = new HutongGames.PlayMaker.FsmTransition();
		HutongGames.PlayMaker.FsmEvent customEvent = new HutongGames.PlayMaker.FsmEvent("loadFromSavedFileEvent");
		itemHolderStateTransitionMakerForLoad.FsmEvent = customEvent;
		itemHolderStateTransitionMakerForLoad.ToState = stateName;

		// The FSM's own global transitions are kept here and put back after ChangeState. While the
		// event fires, the single temporary transition is the only global one, so the event can
		// only lead to the saved state name.
		HutongGames.PlayMaker.FsmTransition[] transitions = fsm.Fsm.GlobalTransitions;
		HutongGames.PlayMaker.FsmTransition[] temporaryTransitions = { itemHolderStateTransitionMakerForLoad };
				
		//@NOTE: We need the state that we are trying to restore to be the current state BEFORE we actually assign it, else it will call its OnEnter multiple times!
		fsm.Fsm.GlobalTransitions = temporaryTransitions;
		// This must stay between the two GlobalTransitions assignments. Firing it after the
		// originals are restored would find no transition for the custom event.
		fsm.ChangeState(customEvent);
		fsm.Fsm.GlobalTransitions = transitions;
	}

	public void SavePlaymakerVariables( HutongGames.PlayMaker.FsmVariables playmakerVariables, ES2Writer activeWriter, string parentTag )
	{
		// bools
		{
			List<bool> valList = new List<bool>();
			int varCount = playmakerVariables.BoolVariables.Length;
			for ( int i = 0; i < varCount; ++i )
				valList.Add( playmakerVariables.BoolVariables[i].Value );
			activeWriter.Write(valList, CreatePlaymakerPropertySaveTag(parentTag, "BoolVariables"));
		}

		// ints
		{
			List<int> valList = new List<int>();
			int varCount = playmakerVariables.IntVariables.Length;
			for ( int i = 0; i < varCount; ++i )
				valList.Add( playmakerVariables.IntVariables[i].Value );
			activeWriter.Write(valList, CreatePlaymakerPropertySaveTag(parentTag, "IntVariables"));
		}

		// floats
		{
			List<float> valList = new List<float>();
			int varCount = playmakerVariables.FloatVariables.Length;
			for ( int i = 0; i < varCount; ++i )
				valList.Add( playmakerVariables.FloatVariables[i].Value );
			activeWriter.Write(valList, CreatePlaymakerPropertySaveTag(parentTag, "FloatVariables"));
		}
	}
	
	public void LoadPlaymakerVariables( HutongGames.PlayMaker.FsmVariables playmakerVariables, ES2Reader activeReader, string parentTag )
	{
		// bools
		{
			string tagName = CreatePlaymakerPropertySaveTag(parentTag, "BoolVariables");
			if ( activeReader.TagExists(tagName) )
			{
				List<bool> valList = activeReader.ReadList<bool>(tagName);
				int valCount = valList.Count;
				UtilityMethods.Assert( valCount == playmakerVariables.BoolVariables.Length, parentTag + " had " + valCount + " bools at time of save but " + playmakerVariables.BoolVariables.Length + " bools at time of load. Something ain't right");
				// The copy loop walks the smaller of the saved and current counts. The assert
				// warns when the two differ.
				for ( int i = 0; i < Mathf.Min(valCount, playmakerVariables.BoolVariables.Length); ++i )
					playmakerVariables.BoolVariables[i].Value = valList[i];
			}
			else
			{
				Debug.LogWarning("[LoadPlaymakerVariables-BoolVariables] Missing tag: " + tagName );
			}
		}

		// ints
		{
			string tagName = CreatePlaymakerPropertySaveTag(parentTag, "IntVariables");
			if ( activeReader.TagExists(tagName) )
			{
				List<int> valList = activeReader.ReadList<int>(tagName);
				int valCount = valList.Count;
				UtilityMethods.Assert( valCount == playmakerVariables.IntVariables.Length, parentTag + " had " + valCount + " ints at time of save but " + playmakerVariables.IntVariables.Length + " ints at time of load. Something ain't right");
				for ( int i = 0; i < Mathf.Min(valCount, playmakerVariables.IntVariables.Length); ++i )
					playmakerVariables.IntVariables[i].Value = valList[i];
			}
			else
			{
				Debug.LogWarning("[LoadPlaymakerVariables-IntVariables] Missing tag: " + tagName );
			}
		}

		// floats
		{
			string tagName = CreatePlaymakerPropertySaveTag(parentTag, "FloatVariables");
			if ( activeReader.TagExists(tagName) )
			{
				List<float> valList = activeReader.ReadList<float>(tagName);
				int valCount = valList.Count;
				UtilityMethods.Assert( valCount == playmakerVariables.FloatVariables.Length, parentTag + " had " + valCount + " floats at time of save but " + playmakerVariables.FloatVariables.Length + " floats at time of load. Something ain't right");
				for ( int i = 0; i < Mathf.Min(valCount, playmakerVariables.FloatVariables.Length); ++i )
					playmakerVariables.FloatVariables[i].Value = valList[i];
			}
			else
			{
				Debug.LogWarning("[LoadPlaymakerVariables-FloatVariables] Missing tag: " + tagName );
			}
		}
	}
	
	private void SavePlaymakerState( HutongGames.PlayMaker.FsmState playmakerState, ES2Writer activeWriter, string stateTag )
	{
		string actionTag = stateTag + ".Action";

		int actionCount = playmakerState.Actions.Length;
		for ( int i = 0; i < actionCount; ++i )
		{
			HutongGames.PlayMaker.FsmStateAction fsmAction = playmakerState.Actions[i];
			SavePlaymakerAction( fsmAction, activeWriter, actionTag + i.ToString() );
		}
	}
	
	private void LoadPlaymakerState( HutongGames.PlayMaker.FsmState playmakerState, ES2Reader activeReader, string stateTag, string currentStateName, bool beforeRestoringCurrentState )
	{
		UtilityMethods.Log("LoadPlaymakerState: " + stateTag, playmakerState.Fsm.GameObject);

		string actionTag = stateTag + ".Action";

		int actionCount = playmakerState.Actions.Length;
		// Only actions in the saved active state get Enabled and Finished restored. Every other
		// action gets only its reflected fields.
		bool isCurrentState = currentStateName == playmakerState.Name;

		for ( int i = 0; i < actionCount; ++i )
		{
			HutongGames.PlayMaker.FsmStateAction fsmAction = playmakerState.Actions[i];
			LoadPlaymakerAction( fsmAction, activeReader, actionTag + i.ToString(), isCurrentState, beforeRestoringCurrentState );
		}
	}
	
	private void SavePlaymakerAction( HutongGames.PlayMaker.FsmStateAction playmakerAction, ES2Writer activeWriter, string actionTag )
	{
		SaveUsingReflection( playmakerAction, activeWriter, actionTag );
		activeWriter.Write( playmakerAction.Enabled, actionTag+".Enabled" );
		activeWriter.Write( playmakerAction.Finished, actionTag+".Finished" );
	}
	
	private void LoadPlaymakerAction( HutongGames.PlayMaker.FsmStateAction playmakerAction, ES2Reader activeReader, string actionTag, bool isCurrentState, bool beforeRestoringCurrentState )
	{
		UtilityMethods.Log("LoadPlaymakerAction: " + actionTag, playmakerAction.Owner);

		LoadUsingReflection( playmakerAction, activeReader, actionTag );

		// reminder: not elegant, because isCurrentState isn't very future proof... what if we want to save/load the state that is animating?
		if ( isCurrentState )
		{
			string tagName = actionTag+".Finished";
			if ( activeReader.TagExists(tagName) )
			{
				bool loadedFinished = activeReader.Read<bool>(tagName);

				// on the first run, we want to disable running actions so that they don't issue NREs such as when WaitAction is running after Started(), which Serializes the WaitAction Timer
				// so that the timer is applied to the object from the start, instead of running at the same time as the timer is being loaded and setting itself from the save file
				if ( beforeRestoringCurrentState )
				{
					// The first pass only disables actions that were finished. It never enables
					// anything, so unfinished actions stay as they are until the second pass.
					if ( loadedFinished )
					{
						playmakerAction.Enabled = false;
					}
				}
				else// after
				{
					// it is now safe to enable/finish the remaining actions, which includes things like transitioning to the current playmaker state which actually contains the runtime actions
					bool loadedEnabled = activeReader.Read<bool>(actionTag + ".Enabled");
					if ( playmakerAction.Enabled != loadedEnabled )
						playmakerAction.Enabled = loadedEnabled;

					if ( playmakerAction.Finished != loadedFinished )
						playmakerAction.Finished = loadedFinished;
				}
			}
			else
			{
				Debug.LogWarning("[" + playmakerAction.Owner.name +"] missing tag: " + tagName, playmakerAction.Owner);
			}
		}
	}

	private void SaveUsingReflection( object genericThing, ES2Writer activeWriter, string saveTag )
	{
		// generic approach: walk the properties in the class, and serialize if there is a known serialization routine
		// otherwise, don't bother serializing

		// reminder: "object.GetType().GetFields()" seems to find the public vars, but miss the private vars, at least on Mac
		// when building from the editor. a public var migh thave been causing NREs all along, but things seemed to work fine.
		// however, now that I've made reflection more stable, new 3rd party classes are coming into archive and a well-intentioned public var
		// is screwing up the process. We are going to use this recipe for finding serializable data from now on...
		
		System.Type t = genericThing.GetType();

		// http://stackoverflow.com/questions/669131/c-sharp-reflection-how-to-get-fields-including-superclass-fields
		var fields = t.GetFields( System.Reflection.BindingFlags.NonPublic
								| System.Reflection.BindingFlags.Public
								| System.Reflection.BindingFlags.Instance
								);
		int fieldCount = fields.Length;
		for ( int i = 0; i < fieldCount; ++i )
		{
			System.Reflection.FieldInfo fi = fields[i];

			// if we have a delegate set up, use the set up delegate
			ReflectionSaveDelegate saveDelegate;
			// The lookup is by the exact field type, so subclasses and PlayMaker wrapper types
			// such as FsmFloat are not matched. Each value is stored under saveTag plus "." plus
			// the field name.
			bool valid = m_genericSaveDelegates.TryGetValue(fi.FieldType, out saveDelegate);
			if ( valid )
			{
				saveDelegate(fi, genericThing, activeWriter, saveTag);
			}
		}
	}

	private void LoadUsingReflection( object genericThing, ES2Reader activeReader, string saveTag )
	{
		// generic approach: walk the properties in the class, and serialize if there is a known serialization routine
		// otherwise, don't bother serializing

		// reminder: "object.GetType().GetFields()" seems to find the public vars, but miss the private vars, at least on Mac
		// when building from the editor. a public var migh thave been causing NREs all along, but things seemed to work fine.
		// however, now that I've made reflection more stable, new 3rd party classes are coming into archive and a well-intentioned public var
		// is screwing up the process. We are going to use this recipe for finding serializable data from now on...
		
		System.Type t = genericThing.GetType();

		// http://stackoverflow.com/questions/669131/c-sharp-reflection-how-to-get-fields-including-superclass-fields
		var fields = t.GetFields( System.Reflection.BindingFlags.NonPublic
								| System.Reflection.BindingFlags.Public
								| System.Reflection.BindingFlags.Instance
								);
		int fieldCount = fields.Length;
		for ( int i = 0; i < fieldCount; ++i )
		{
			System.Reflection.FieldInfo fi = fields[i];

			// if we have a delegate set up, use the set up delegate
			ReflectionLoadDelegate loadDelegate;
			// Loading uses the same exact-type rule as saving, so a field is only restored if a
			// field of the same name and type was saved.
			bool valid = m_genericLoadDelegates.TryGetValue(fi.FieldType, out loadDelegate);
			if ( valid )
			{
				loadDelegate(fi, genericThing, activeReader, saveTag);
			}
		}
	}

	// an easy way to draw attention to areas that we need to "paint" uniqueIDs in
	// should help check-marks on checklists!
	public string GetDebugInfoForSaveLoadManager()
	{
		string returnVal = "=== SaveLoadManager ===" + "\n";
		returnVal += m_saveLoadFSM.GetSaveLoadFSMDebugInfo();

		m_saveInhibitorsIterator = m_saveInhibitors.GetEnumerator();
		while ( m_saveInhibitorsIterator.MoveNext() )
		{
			returnVal += "\tSaveInhibitor: " + m_saveInhibitorsIterator.Current.name + "\n";
		}
		return returnVal;
	}

	private bool CheckForPlaymakerBadAction(HutongGames.PlayMaker.FsmStateAction playmakerAction )
	{
		HutongGames.PlayMaker.Actions.SetProperty sa = playmakerAction as HutongGames.PlayMaker.Actions.SetProperty;
		if ( null != sa )
		{
			// The property name is compared ignoring case, so "Active" and "active" are both
			// flagged.
			if ( sa.targetProperty.PropertyName.Equals("active", System.StringComparison.CurrentCultureIgnoreCase) )
			{
				UtilityMethods.Error("Playmaker SetProperty Action used to activate/deactivate a GameObject. This can cause a crash", playmakerAction.Fsm.GameObject);
				return true;
			}

		}

		return false;
	}

	private bool CheckPlaymakerFSMForBadAction( PlayMakerFSM fsm)
	{
		bool returnVal = false;
		
		int stateCount = fsm.FsmStates.Length;
		for ( int i = 0; i < stateCount; ++i )
		{
			HutongGames.PlayMaker.FsmState fsmState =  fsm.FsmStates[i];
			// Uninitialized states are skipped, so their actions are never checked.
			if ( !fsmState.IsInitialized )
				continue;
			
			int actionCount = fsmState.Actions.Length;
			for ( int j = 0; j < actionCount; ++j )
			{
				if ( CheckForPlaymakerBadAction( fsmState.Actions[j] ) )
					returnVal = true;
			}
		}
		
		return returnVal;
	}
	
	public bool CheckForBadPlaymakerActions()
	{
		bool returnVal = false;
		
		m_playMakerIterator = m_saveLoadPlaymakerIDs.GetEnumerator();
		while ( m_playMakerIterator.MoveNext() )
		{
			var pmPair = m_playMakerIterator.Current;

			PlayMakerFSM pmfsm = pmPair.Key;
			// A destroyed FSM compares equal to null through Unity's overload and is skipped.
			if ( null == pmfsm )
				continue;
			
			if ( CheckPlaymakerFSMForBadAction( pmfsm ) )
				returnVal = true;

		}
		
		return returnVal;
	}

	private Dictionary<System.Type, ReflectionSaveDelegate>		m_genericSaveDelegates = new Dictionary<System.Type, ReflectionSaveDelegate>();
	private Dictionary<System.Type, ReflectionLoadDelegate>		m_genericLoadDelegates = new Dictionary<System.Type, ReflectionLoadDelegate>();

	public List<GameObject> m_knownNPCPrefabs = new List<GameObject>();

	// whitelisted actions
	public List<GameObject> m_knownActionData = new List<GameObject>();
	public List<GameObject> m_knownGroupIDs = new List<GameObject>();
	public List<GameObject> m_knownMovementData = new List<GameObject>();
	public List<GameObject> m_knownSpecialData = new List<GameObject>();

	private Dictionary<string, GameObject> m_NameToAction = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> m_NameToGroupID = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> m_NameToMovement = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> m_NameToSpecial = new Dictionary<string, GameObject>();
		
	[HideInInspector]
	public Dictionary<GameObject, string> m_saveLoadGameObjectIDs = new Dictionary<GameObject, string>();
	[HideInInspector]
	public Dictionary<PlayMakerFSM, string> m_saveLoadPlaymakerIDs = new Dictionary<PlayMakerFSM, string>();

	//
	//
	// sub state definitions
	private TMCSaveLoadStateIdle					m_idleState = new TMCSaveLoadStateIdle();
	private TMCSaveLoadStateLayoutSave				m_layoutSaveState = new TMCSaveLoadStateLayoutSave();
	private TMCSaveLoadStateLayoutLoad				m_layoutLoadState = new TMCSaveLoadStateLayoutLoad();
	private TMCSaveLoadStateOptionsSave				m_optionsSaveState = new TMCSaveLoadStateOptionsSave();
	private TMCSaveLoadStateOptionsLoad				m_optionsLoadState = new TMCSaveLoadStateOptionsLoad();
	private TMCSaveLoadStatePROgressSave			m_progressSaveState = new TMCSaveLoadStatePROgressSave();
	private TMCSaveLoadStatePROgressLoad			m_progressLoadState = new TMCSaveLoadStatePROgressLoad();
	private TMCSaveLoadStateSceneSave				m_sceneSaveState = new TMCSaveLoadStateSceneSave();
	private TMCSaveLoadStateSceneLoad				m_sceneLoadState = new TMCSaveLoadStateSceneLoad();
	/// <summary>
	/// The FSM starts in the idle state, so GetCurrentSaveLoadState has a value before
	/// InitAndStartSaveLoadFSM runs.
	/// </summary>
	private TMCSaveLoadFSM							m_saveLoadFSM = new TMCSaveLoadFSM( new TMCSaveLoadStateIdle.Request() ); // start at the idle state, then, just to avoid nulls

	//
	//
	// models used to "vote" for save/load
	// any of these, when non-empty, will prevent a manual save
	private List<MonoBehaviour>						m_saveInhibitors = new List<MonoBehaviour>();

    //
	// queued requests
	private Queue<FSMStateRequest>					m_queuedRequests = new Queue<FSMStateRequest>();
	private SaveCompleteDelegate					m_saveCompleteDelegate = null;

	private static Dictionary<string, int> kh; // reserved instead of hashtable
	private static Dictionary<string, int> ki;// reserved instead of hashtable
}
