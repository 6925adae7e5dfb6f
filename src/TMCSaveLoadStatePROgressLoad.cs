/*
 * Restores saved progress over three ticks once the progress file is judged valid. Tutorials,
 * narrative threads and the player body each get a pre-load step, then a load from the shared
 * reader, then a post-load step. A loaded event fires after the last step. An invalid or missing
 * file jumps to Finished and fires a file-missing event instead. The cursor is locked on entry and
 * again on exit, and player input is re-enabled on exit.
 */
using UnityEngine;

public class TMCSaveLoadStatePROgressLoad : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof( TMCSaveLoadStatePROgressLoad ) )
		{
		}
	}

	// Abstract implementations
	protected override void InitializeSaveLoadStateDerived()
	{

	}

	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		bool isContinueFromMainMenu = false;
		bool isUserGeneratedLayout = false;
		// fileValid alone chooses between the three-phase load and an immediate finish.
		bool fileValid = SaveLoadManager.DoesValidSaveFileExist( out isContinueFromMainMenu, out isUserGeneratedLayout );

		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		if( fileValid )
		{
			m_progressLoadState = PROgressLoadState.PreLoadPROgress;

			// The player body is captured once on entry, so all three phases act on the same body
			// even if WorldManager.s_PlayerBody changes meanwhile.
			m_playerBody = WorldManager.s_PlayerBody;

			m_activeReader = ES2Reader.Create( SaveLoadManager.GetProgressFileName() );
		}
		else
		{
			m_progressLoadState = PROgressLoadState.Finished;
			globalManagers.m_eventsManager.TriggerPostLoadEvent( TMCPostLoadEvent.PROgressFileMissing );
		}

		// The cursor lock is applied on both paths, valid file or not.
		Screen.lockCursor = true;
		UtilityMethods.LockPlayerCursorToMouseLook( true );
	}

	public override void TickState( float fDeltaSeconds )
	{
		// One phase runs per tick. Finished has no case, so ticking after the end does nothing.
		switch( m_progressLoadState )
		{
			case PROgressLoadState.PreLoadPROgress:
			{
				TickPreLoadPROgress( fDeltaSeconds );
				break;
			}

			case PROgressLoadState.LoadPROgress:
			{
				TickLoadPROgress( fDeltaSeconds );
				break;
			}

			case PROgressLoadState.PostLoadPROgress:
			{
				TickPostLoadPROgress( fDeltaSeconds );
				break;
			}
		}
	}

	private void TickPreLoadPROgress( float fDeltaSeconds )
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();

		// The order is tutorials, narrative threads, then the player body, and the load and
		// post-load phases keep the same order.
		globalManagers.m_TutorialManager.PreLoadTutorials();
		globalManagers.m_narrativeThreadManager.PreLoadNarrativeThreads();
		m_playerBody.PreLoadComponent();

		m_progressLoadState = PROgressLoadState.LoadPROgress;
	}

	private void TickLoadPROgress( float fDeltaSeconds )
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();

		globalManagers.m_TutorialManager.LoadTutorials( m_activeReader );
		globalManagers.m_narrativeThreadManager.LoadNarrativeThreads( m_activeReader );
		// The "HeroPROgress" key matches the one TMCSaveLoadStatePROgressSave writes.
		m_playerBody.LoadComponent( m_activeReader, "HeroPROgress" );

		m_progressLoadState = PROgressLoadState.PostLoadPROgress;
	}

	private void TickPostLoadPROgress( float fDeltaSeconds )
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();

		globalManagers.m_TutorialManager.PostLoadTutorials();
		globalManagers.m_narrativeThreadManager.PostLoadNarrativeThreads();
		m_playerBody.PostLoadComponent();
		
		// This event fires only after all three post-load calls have returned.
		globalManagers.m_eventsManager.TriggerPostLoadEvent( TMCPostLoadEvent.PROgressFileLoaded );

		m_progressLoadState = PROgressLoadState.Finished;
	}

	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		// This runs on every exit, so input is enabled even when the file was missing.
		PlayerInput.InputEnabled = true;
		Screen.lockCursor = true;
		UtilityMethods.LockPlayerCursorToMouseLook( true );

		m_activeReader = null;
	}

	public override bool IsStateFinished()
	{
		return ( PROgressLoadState.Finished == m_progressLoadState );
	}

	public override string GetSaveLoadDebugInfo()
	{
		// Shows the current phase, tab-indented under the header from GetSaveLoadFSMDebugInfo.
		string debugInfo = "\t" + m_progressLoadState.ToString() + "\n";
		return debugInfo;
	}

	private enum PROgressLoadState
	{
		PreLoadPROgress,
		LoadPROgress,
		PostLoadPROgress,
		Finished,
	}

	// -----------------
	// Member Variables
	// -----------------

	// Loading phase variables
	private PROgressLoadState m_progressLoadState;

	// Managers
	private BodyComponentPlayer m_playerBody;

	// ES2
	private ES2Reader m_activeReader;
}
