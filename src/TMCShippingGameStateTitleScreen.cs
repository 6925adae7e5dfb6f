/*
 * The title-screen FSM state. Entering hides the builder canvas and the player reticle and adds
 * this state as a mindspace blocker. Exiting removes only that blocker, and TickState does
 * nothing.
 */
using System;

[Serializable]
public class TMCShippingGameStateTitleScreen : TMCShippingGameState
{
	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		this.m_owningGame.m_LevelLayoutControl.m_BuilderCanvas.SetActive(false);
		this.m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.m_MindSpaceUIManager.AddMindspaceBlocker(this);
	}

	public override void TickState(float fDeltaSeconds)
	{
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		GlobalManagers instance = GlobalManagers.GetInstance();
		instance.m_MindSpaceUIManager.RemoveMindspaceBlocker(this);
	}

	/// <summary>
	/// This request's ID is this state's type, which is how the FSM is asked to enter the title
	/// screen.
	/// </summary>
	public class Request : FSMStateRequest
	{
		public Request() : base((FSMUniqueStateID)typeof(TMCShippingGameStateTitleScreen))
		{
		}
	}
}
