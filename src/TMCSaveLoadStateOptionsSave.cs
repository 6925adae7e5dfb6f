/*
 * Saves the options to a fresh file on entry. Any old file is deleted, the options file version is
 * written under the same key the loader reads, and the options write themselves. The file is then
 * saved and an on-screen confirmation is queued. The state reports finished from the start.
 */
using UnityEngine;

public class TMCSaveLoadStateOptionsSave : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		public Request() :base( typeof(TMCSaveLoadStateOptionsSave) )
		{
		}
	}

	// Abstract implementations
	protected override void InitializeSaveLoadStateDerived()
	{

	}


	// IFSMStateInterface methods
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		string optionsFileName = SaveLoadManager.GetOptionsFileName();
		if( ES2.Exists( optionsFileName ) )
		{
			// Deleting first leaves the new file holding only the keys written below.
			ES2.Delete( optionsFileName );
		}

		m_activeWriter = ES2Writer.Create( optionsFileName );
		m_activeWriter.Write<string>( SaveLoadManager.kOptionsFileVersion.ToString(), "kTMCSaveFileVersion" );

		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.m_options.SaveOptions( m_activeWriter );
		m_activeWriter.Save();

		// The message is queued only after Save returns.
		globalManagers.m_screenManager.QueueInfo( TMCStrings.OPTIONS_SAVED );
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
