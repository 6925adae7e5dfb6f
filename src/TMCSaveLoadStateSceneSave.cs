using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;
using System.IO;


// The TMCSaveLoadStateSceneSave waits until the game is in a saveable moment (loaded, not paused by UI, no cutscene),
// then writes the current scene state -- playmaker variables, managers, tracked gameobjects and player scene data -- to disk.
public class TMCSaveLoadStateSceneSave : TMCSaveLoadState {
	#pragma warning disable 0414

	////////////////////////////////////////////////////////////
	public class Request : FSMStateRequest {
		/// <summary>
		/// Lets a state machine request this save state by type instead of by instance.
		/// </summary>
		public Request() : base(typeof(TMCSaveLoadStateSceneSave))	{ }
	}

	////////////////////////////////////////////////////////////
	private SceneSaveState			m_sceneSaveState							= SceneSaveState.PreSave;

	/// <summary>
	/// Shared with the owning save/load manager, not copied: it is taken from the manager in
	/// InitializeSaveLoadStateDerived, and entries stripped on exit are stripped for the manager
	/// too.
	/// </summary>
	private Dictionary<GameObject, string>				m_saveLoadGameObjectIDs					= null;
	private Dictionary<GameObject, string>.Enumerator	m_saveLoadGameObjectIDsIterator			= new Dictionary<GameObject, string>.Enumerator();
	private Dictionary<PlayMakerFSM, string>			m_saveLoadPlaymakerIDs					= null;
	private Dictionary<PlayMakerFSM, string>.Enumerator m_playMakerIterator				= new Dictionary<PlayMakerFSM, string>.Enumerator();
	
	/// <summary>
	/// Created fresh on every entry to the state and dropped on exit, so each save writes one
	/// complete file.
	/// </summary>
	private ES2Writer				m_activeWriter							= null;
	
	/// <summary>
	/// Counts down in PostSave; starting at 1, the state finishes on the second PostSave tick.
	/// </summary>
	private int						m_frameDelayCounter						= 0;
	private bool					m_doneSaving 							= false;
	
	private TMCScreenManager		m_screenManager 						= null;

#pragma warning restore 0414


	////////////////////////////////////////////////////////////
	private enum SceneSaveState
	{
		PreSave,

		Saving,		

		PostSave,
	};
	

	////////////////////////////////////////////////////////////
	protected override void InitializeSaveLoadStateDerived()
	{
		// Both maps belong to the owning manager, which fills them; this state only reads them and
		// strips null keys on exit.
		m_saveLoadGameObjectIDs 				= m_owningSaveLoadManager.m_saveLoadGameObjectIDs;
		m_saveLoadPlaymakerIDs 					= m_owningSaveLoadManager.m_saveLoadPlaymakerIDs;
	}

	////////////////////////////////////////////////////////////
	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		// One save file per scene, keyed by the loaded level name, so saving one level never
		// overwrites another.
		string filePath = SaveLoadManager.GetSceneFileName(Application.loadedLevelName);

		// The old file is deleted first so stale keys from an earlier save cannot remain next to
		// the new data.
		if(ES2.Exists(filePath))
		{
			ES2.Delete(filePath);
		}
		
		m_activeWriter = ES2Writer.Create(filePath);

		m_sceneSaveState = SceneSaveState.PreSave;

		m_doneSaving = false;

		// Cached here because OnExitState needs it to queue the "game saved" notice.
		m_screenManager = GlobalManagers.GetInstance().m_screenManager;
	}
	
	////////////////////////////////////////////////////////////
	public override void TickState(float fDeltaSeconds)
	{
		switch(m_sceneSaveState)
		{
		case SceneSaveState.PreSave:
			TickPreSave(fDeltaSeconds);
		break;

		case SceneSaveState.Saving:
			TickSaving(fDeltaSeconds);
		break;

		case SceneSaveState.PostSave:
			TickPostSave(fDeltaSeconds);
		break;

		}
	}
	
	////////////////////////////////////////////////////////////
	private void TickPreSave(float fDeltaSeconds)
	{
		bool timePausedByUI;
		// Stays in PreSave, retrying each tick, until loading has finished, UI has not paused time
		// and the player is in neither a full nor a partial cutscene, so a half-set-up or scripted
		// moment is never written.
		if(GlobalManagers.GetInstance().IsFinishedLoading() &&
			!UtilityMethods.IsTimePausedByUI(out timePausedByUI) &&
			!timePausedByUI &&
			!WorldManager.s_PlayerBody.m_InCutscene 	&&
			!WorldManager.s_PlayerBody.m_InPartialCutscene)
		{
			// Input is frozen before the write so the player cannot change state during the save;
			// OnExitState turns it back on.
			PlayerInput.InputEnabled			= false;

			m_sceneSaveState = SceneSaveState.Saving;
		}
	}

	////////////////////////////////////////////////////////////
	private void TickSaving(float fDeltaSeconds)
	{
		UtilityMethods.Log("======== SaveGame");

		// Level name and file version come first so a loader can check them before reading the
		// rest.
		m_activeWriter.Write(Application.loadedLevelName, "loadedLevelName");
		m_activeWriter.Write(SaveLoadManager.kSceneFileVersion.ToString(), "kTMCSaveFileVersion");
				
		// save off the global fsm variables for all time.
		m_owningSaveLoadManager.SavePlaymakerVariables(FsmVariables.GlobalVariables, m_activeWriter, "Playmaker.GlobalVariables");
		
		// save off the variables state of playmaker fsm too. (need to read their ID's
		m_playMakerIterator	= m_saveLoadPlaymakerIDs.GetEnumerator();
		// FSMs destroyed since they were registered show up as null keys and are skipped quietly,
		// unlike game objects below, which log an error.
		while(m_playMakerIterator.MoveNext())
		{
			KeyValuePair<PlayMakerFSM, string> fsmIDPair = m_playMakerIterator.Current;
			
			PlayMakerFSM fsm = fsmIDPair.Key;
			
			if(null == fsm)
			{
				continue;
			}
			
			string saveID = fsmIDPair.Value;
			
			m_owningSaveLoadManager.SavePlaymakerFSM(fsm, m_activeWriter, saveID);
		}
		
		// The managers are written in a fixed order; keep it in step with the loading code if it
		// relies on that order.
		GlobalManagers managers = GlobalManagers.GetInstance();

		managers.m_LifePoolManager.SaveGame(m_activeWriter);

		managers.m_NPCManager.SaveGame(m_activeWriter);

		managers.m_WorldManager.SaveGame(m_activeWriter);

		managers.m_TutorialManager.SaveTutorials(m_activeWriter);

		managers.m_narrativeThreadManager.SaveNarrativeThreads(m_activeWriter);

		// save off the exact state of various gameobject. these should get a known guid. to be used when saving
		m_saveLoadGameObjectIDsIterator	= m_saveLoadGameObjectIDs.GetEnumerator();
		while(m_saveLoadGameObjectIDsIterator.MoveNext())
		{
			KeyValuePair<GameObject, string> gameObjectIDPair = m_saveLoadGameObjectIDsIterator.Current;
			
			GameObject gameObject = gameObjectIDPair.Key;
			
			string saveID = gameObjectIDPair.Value;

			// A tracked object destroyed during play cannot be saved; the error names its ID so it
			// can be excluded from save/load.
			if(null == gameObject)
			{
				Debug.LogError(saveID + " existed when this map started, but got Destroyed and can't be properly Saved. Maybe use TMCSaveLoadGuaranteeComponent or tag to exclude it from Save/Load?");
				continue;
			}
						
			// save the state of the gameobject
			m_owningSaveLoadManager.SaveGenericGameObject(gameObject, m_activeWriter, saveID);
			
			// any generic components we want to save from the gameobject
			m_owningSaveLoadManager.SaveGenericComponents(gameObject, m_activeWriter, saveID);
		}

		// this one is special, special enough to require it's own function.
		WorldManager.s_PlayerBody.SaveSceneSpecificPlayerInformation(m_activeWriter, "PlayerSceneSpecific");
		
		// The whole save is written in this one tick; Save commits what the writer has collected
		// to disk.
		m_activeWriter.Save();



		m_sceneSaveState = SceneSaveState.PostSave;
		// With the counter at 1, TickPostSave takes it to 0 and then to -1, so two more frames
		// pass before the state reports done.
		m_frameDelayCounter = 1; // wait a couple frame boundaries to be sure it's saved

	}

	////////////////////////////////////////////////////////////
	private void TickPostSave(float fDeltaSeconds)
	{
		m_frameDelayCounter--;
		// Less than zero rather than zero gives one extra frame before finishing.
		if(m_frameDelayCounter < 0)
		{
			m_doneSaving = true;
		}
	}


	////////////////////////////////////////////////////////////
	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		// Always turns input back on, even if this state is left before the save is done.
		PlayerInput.InputEnabled = true;

		// Shows the saved notice on every exit, whether or not the save finished.
		m_screenManager.QueueInfo(TMCStrings.GAMESAVED);

		m_activeWriter = null;
		
		
		// need to strip out null entries after we are done, since tracked gameobjects can get destroyed during play.
		m_saveLoadGameObjectIDs.StripKeysWithNullValues();
	}

	////////////////////////////////////////////////////////////
	public override bool IsStateFinished()
	{
		return m_doneSaving;
	}
	

	////////////////////////////////////////////////////////////
	public override string GetSaveLoadDebugInfo()
	{
		string info = "\t" + m_sceneSaveState.ToString() + "\n";
				
		return info;
	}
}
