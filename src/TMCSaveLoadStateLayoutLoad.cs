/*
 * Loads a user-generated layout file over several ticks. On entry it opens a reader, records the
 * file version, and sets the layout title and owner. Each tick then advances one step through
 * pre-load, load and post-load on the game object, and exit disposes the reader. A missing file
 * skips straight to Finished.
 */
using UnityEngine;

public class TMCSaveLoadStateLayoutLoad : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		public Request( string layoutFileName ) : base( typeof( TMCSaveLoadStateLayoutLoad ) )
		{
			m_layoutFileName = layoutFileName;
		}

		public readonly string m_layoutFileName;
	}

	// Abstract implementations
	protected override void InitializeSaveLoadStateDerived()
	{

	}

	// IFSMStateInterface methods
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		// The cast yields null for a request of any other type, and the next line would then throw
		// NullReferenceException.
		Request layoutRequest = stateRequest as Request;
		if( ES2.Exists( layoutRequest.m_layoutFileName ) )
		{
			m_layoutLoadState = LayoutLoadState.PreLoadLayout;
			m_activeReader = ES2Reader.Create( layoutRequest.m_layoutFileName );

			SaveLoadManager.s_loadedLayoutFileVersion = new TMCSaveFileVersion( m_activeReader.Read<string>( "kTMCSaveFileVersion" ) );

			GlobalManagers globalManagers = GlobalManagers.GetInstance();
			TMCFinalShippingGame finalShippingGame = globalManagers.GetFinalShippingGame();

			// These current values go in by ref and stay as they are for any field that SafeRead
			// does not fill.
			string defaultValue = finalShippingGame.m_LevelLayoutControl.m_layoutGameTitle;
			string playerName = globalManagers.m_steamManager.GetPersonaName();
			string userProfileID = globalManagers.m_steamManager.GetUserProfileID();
			
			// Because && short-circuits, a failed title read skips the persona and profile reads,
			// and those two keep the local session values.
			bool setLayoutSuccess = UtilityMethods.SafeRead<string>( ref defaultValue, m_activeReader, "m_gameTitle" ) && 
									UtilityMethods.SafeRead<string>( ref playerName, m_activeReader, "PersonaName" ) &&
									UtilityMethods.SafeRead<string>( ref userProfileID, m_activeReader, "UserProfileID" );

			// be sure to set this info regardless so the layout owner is accurate
			finalShippingGame.m_LevelLayoutControl.SetLayoutInfo( defaultValue, playerName, userProfileID );
		}
		else
		{
			// With no file, IsStateFinished is true at once and TickState matches no case.
			m_layoutLoadState = LayoutLoadState.Finished;
		}
	}

	public override void TickState( float fDeltaSeconds )
	{
		TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();

		// One phase runs per tick, so an existing file needs three ticks to reach Finished.
		// Finished has no case, so ticking after the end does nothing.
		switch( m_layoutLoadState )
		{
			case LayoutLoadState.PreLoadLayout:
			{
				finalShippingGame.PreLoadUserGeneratedLayout();
				m_layoutLoadState = LayoutLoadState.LoadLayout;
			} break;

			case LayoutLoadState.LoadLayout:
			{
				// The "Layout" key matches the one TMCSaveLoadStateLayoutSave writes.
				finalShippingGame.LoadUserGeneratedLayout( m_activeReader, "Layout" );
				m_layoutLoadState = LayoutLoadState.PostLoadLayout;
			} break;

			case LayoutLoadState.PostLoadLayout:
			{
				finalShippingGame.PostLoadUserGeneratedLayout();
				m_layoutLoadState = LayoutLoadState.Finished;
			} break;
		}		
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		// No reader was opened on the missing-file path, hence the null check. Disposing here also
		// covers an exit before Finished.
		if( null != m_activeReader )
		{
			m_activeReader.Dispose();
		}
		m_activeReader = null;
	}

	public override bool IsStateFinished()
	{
		return ( LayoutLoadState.Finished == m_layoutLoadState );
	}

	// -------------
	// Enums
	// -------------

	private enum LayoutLoadState
	{
		/// <summary>
		/// The phases run in declaration order, one per tick.
		/// </summary>
		PreLoadLayout,
		LoadLayout,
		PostLoadLayout,
		Finished,
	}

	// ----------------
	// Member Variables
	// ----------------

	private LayoutLoadState m_layoutLoadState;
	private ES2Reader m_activeReader;
}
