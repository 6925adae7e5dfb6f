/*
 * Base class for every demo-scene state. It stores the owning DemoSceneControl and uses the
 * concrete type as the state ID. Its defaults refuse only a request for the same state, allow
 * entry, never report the state as finished, and give an empty debug line.
 */
using UnityEngine;
using System.Diagnostics;

public abstract class DemoSceneState : IFSMStateInterface
{
	protected DemoSceneControl m_owningDemo;
	
	
	public void InitializeDemoSceneState(DemoSceneControl owningDemo)
	{
		m_owningDemo = owningDemo;
	}
	
	public abstract void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState);
	public abstract void TickState(float fDeltaSeconds);
	public abstract void OnExitState(FSMStateRequest pendingStateRequest);
	
	public virtual FSMUniqueStateID GetUniqueStateID()
	{
		return this.GetType();
	}

	public virtual bool CanBeInterrupted(FSMStateRequest stateRequest)
	{
		return (stateRequest.GetRequestID() != GetUniqueStateID());
	}

	public virtual bool CanEnterState(FSMStateRequest stateRequest)
	{
		return true;
	}

	public virtual bool IsStateFinished()
	{
		return false;
	}

	/// <summary>
	/// Compiled only when UNITY_EDITOR is defined. It flags a callback that runs after its state is
	/// no longer current, or while a change is queued.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	protected void AssertThatSelfIsCurrentState()
	{
		UtilityMethods.Assert(m_owningDemo.m_demoSceneFSM.IsCurrentDemoSceneState(this), "Something is trying to do something with an irrelevant state in the demo. A forgotten coroutine, perhaps?", m_owningDemo.gameObject);
	}

	public virtual string GetDemoStateDebugInfo()
	{
		return "\n";
	}
}
