/*
 * Loads the options file in one step on entry. The options object's pre-load call runs on entry
 * and its post-load call runs on exit. When the file exists, its version is stored on
 * SaveLoadManager before the options read their values. When it is absent, only the pre-load and
 * post-load calls run.
 */
using UnityEngine;

public class TMCSaveLoadStateOptionsLoad : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof( TMCSaveLoadStateOptionsLoad ) )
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
		TMCOptions options = GlobalManagers.GetInstance().m_options;
		// PreLoadOptions runs before the existence check, so it happens even when no file is
		// found.
		options.PreLoadOptions();

		string optionsFileName = SaveLoadManager.GetOptionsFileName();
		if( ES2.Exists( optionsFileName ) )
		{
			m_activeReader = ES2Reader.Create( optionsFileName );

			SaveLoadManager.s_loadedOptionsFileVersion = new TMCSaveFileVersion( m_activeReader.Read<string>( "kTMCSaveFileVersion" ) );

			options.LoadOptions( m_activeReader );
		}
	}

	public override void TickState( float fDeltaSeconds )
	{

	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		m_activeReader = null;

		// This runs on every exit, so options get their post-load step whether or not a file was
		// read.
		GlobalManagers.GetInstance().m_options.PostLoadOptions();
	}

	public override bool IsStateFinished()
	{
		return true;
	}


	// ---------------
	// Member Variables
	// ---------------

	// ES2
	private ES2Reader m_activeReader;
}
