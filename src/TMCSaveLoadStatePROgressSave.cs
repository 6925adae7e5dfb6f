/*
 * Writes all progress to a fresh progress file in one step on entry, and reports finished from the
 * start. The old file is deleted first. The current level name is stored only when SaveLoadManager
 * allows continuing from that level. Then the file version, tutorials, narrative threads and the
 * player body under "HeroPROgress" are written, and the file is saved.
 */
using UnityEngine;

public class TMCSaveLoadStatePROgressSave : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof( TMCSaveLoadStatePROgressSave ) )
		{
			
		}
	}

	// Abstract implementations
	protected override void InitializeSaveLoadStateDerived()
	{

	}

	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		string progressFileName = SaveLoadManager.GetProgressFileName();
		// Deleting first leaves the new file holding only the keys written below.
		if( ES2.Exists( progressFileName ) )
		{
			ES2.Delete( progressFileName );
		}

		// ES2
		m_activeWriter = ES2Writer.Create( progressFileName );

		string levelName = Application.loadedLevelName;
		// When the level cannot be continued from, the "loadedLevelName" key is absent from the
		// file.
		if( SaveLoadManager.CanBeContinuedFrom( levelName ) )
		{
			m_activeWriter.Write<string>( levelName, "loadedLevelName" );
		}

		// The version is stored under the same key the progress loader path reads.
		m_activeWriter.Write<string>( SaveLoadManager.kPROgressFileVersion.ToString(), "kTMCSaveFileVersion" );

		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.m_TutorialManager.SaveTutorials( m_activeWriter );
		globalManagers.m_narrativeThreadManager.SaveNarrativeThreads( m_activeWriter );
		WorldManager.s_PlayerBody.SaveComponent( m_activeWriter, "HeroPROgress" );

		m_activeWriter.Save();
	}

	public override void TickState( float fDeltaSeconds )
	{

	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		m_activeWriter = null;
	}

	public override bool IsStateFinished()
	{
		return true;
	}

	// ---------------
	// Member Variables
	// ---------------
	
	// ES2
	private ES2Writer m_activeWriter;
}
