/// <summary>
/// Writes the current layout to a file in one step on entry. Any existing file is deleted first. A
/// new writer then stores the layout file version, the requested title, the local persona name and
/// the profile ID under fixed keys, followed by the layout itself under "Layout", and saves. The
/// keys match those read by TMCSaveLoadStateLayoutLoad. TickState does nothing and IsStateFinished
/// always returns true, so the state reports finished from the start. Exit only drops the writer
/// reference.
/// </summary>
public class TMCSaveLoadStateLayoutSave : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		public Request( string layoutFileName, string gameTitle ) : base( typeof( TMCSaveLoadStateLayoutSave ) )
		{
			m_layoutFileName = layoutFileName;
			m_gameTitle = gameTitle;
		}

		public readonly string m_layoutFileName;
		public readonly string m_gameTitle;
	}

	// Abstract implementations
	protected override void InitializeSaveLoadStateDerived()
	{

	}

	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		Request layoutRequest = stateRequest as Request;
		string layoutFileName = layoutRequest.m_layoutFileName;
		if( ES2.Exists( layoutFileName ) )
		{
			ES2.Delete( layoutFileName );
		}

		GlobalManagers globalManagers = GlobalManagers.GetInstance();

		m_activeWriter = ES2Writer.Create( layoutFileName );
		m_activeWriter.Write<string>( SaveLoadManager.kLayoutFileVersion.ToString(), "kTMCSaveFileVersion" );
		m_activeWriter.Write<string>( layoutRequest.m_gameTitle, "m_gameTitle" );
		m_activeWriter.Write<string>( globalManagers.m_steamManager.GetPersonaName(), "PersonaName" );
		m_activeWriter.Write<string>( globalManagers.m_steamManager.GetUserProfileID(), "UserProfileID" );
		globalManagers.GetFinalShippingGame().SaveUserGeneratedLayout( m_activeWriter, "Layout" );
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


	// ----------------
	// Member Variables
	// ----------------

	// ES2
	private ES2Writer m_activeWriter;
}
