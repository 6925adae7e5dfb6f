/*
 * Idle save/load state that does nothing on enter, tick or exit and never reports itself finished.
 */
using UnityEngine;

public class TMCSaveLoadStateIdle : TMCSaveLoadState
{
	// Request
	public class Request : FSMStateRequest
	{
		/// <summary>
		/// The request is keyed by this state's type, with no extra data.
		/// </summary>
		public Request() : base( typeof( TMCSaveLoadStateIdle ) )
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
	}
	
	public override void TickState( float fDeltaSeconds )
	{
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
	}

	public override bool IsStateFinished()
	{
		return false;
	}

}
