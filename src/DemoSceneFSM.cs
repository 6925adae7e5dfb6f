/*
 * Holds one instance of each of the seven demo-scene states as serialized fields, binds them all
 * to the owning DemoSceneControl, and hands them to the DeferredFSM base before starting it.
 * States move between each other by calling RequestStateChange with their nested Request types.
 * The base class queues those requests in m_PendingStateRequests, and this class accepts every one
 * of them. Callers can read the current state, ask whether a given state is current with nothing
 * pending, and fetch debug text that combines the state's type name with its own sub-state report.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DemoSceneFSM : DeferredFSM
{
	[Tooltip("This is the non-interactive start of the scene")]
	public DemoSceneStateOpeningSequences m_openingSequencesState = new DemoSceneStateOpeningSequences();
	[Tooltip("This begins when you first get control of the skybastard")]
	public DemoSceneStateFirstEditWindow m_firstEditWindowState = new DemoSceneStateFirstEditWindow();
	[Tooltip("Happens after a guard or baby is made to be combat-ready")]
	public DemoSceneStatePlayToChamber m_playToChamberState = new DemoSceneStatePlayToChamber();
	[Tooltip("Happens when Starfather notices that something is wrong and improvises Maze to fix it with her sword")]
	public DemoSceneStateFixDemo m_fixDemoState = new DemoSceneStateFixDemo();
	[Tooltip("Happens after Maze fixes the demo with her sword and the baby is not ready yet")]
	public DemoSceneStateSecondEditWindow m_secondEditWindowState = new DemoSceneStateSecondEditWindow();
	[Tooltip("Happens when Maze is at the chamber and all non-baby demo issues have been dealt with")]
	public DemoSceneStatePlayToBaby m_playToBabyState = new DemoSceneStatePlayToBaby();
	[Tooltip("Happens when the baby engages in combat")]
	public DemoSceneStateConclusion m_conclusionState = new DemoSceneStateConclusion();
	


	public DemoSceneFSM(FSMStateRequest intialState)
		: base(intialState)
	{

	}

	/// <summary>
	/// Each state must receive the owning scene before InitFSM and BeginFSM run, because every
	/// state method reads m_owningDemo. The list is built in the same order as the fields are
	/// declared.
	/// </summary>
	public void InitAndStartDemoScene(DemoSceneControl owningDemoScene)
	{
		List<IFSMStateInterface> allDemoStates = new List<IFSMStateInterface>();
		
		allDemoStates.Add(m_openingSequencesState);
		m_openingSequencesState.InitializeDemoSceneState(owningDemoScene);

		allDemoStates.Add(m_firstEditWindowState);
		m_firstEditWindowState.InitializeDemoSceneState(owningDemoScene);

		allDemoStates.Add(m_playToChamberState);
		m_playToChamberState.InitializeDemoSceneState(owningDemoScene);
		
		allDemoStates.Add(m_fixDemoState);
		m_fixDemoState.InitializeDemoSceneState(owningDemoScene);

		allDemoStates.Add(m_secondEditWindowState);
		m_secondEditWindowState.InitializeDemoSceneState(owningDemoScene);

		allDemoStates.Add(m_playToBabyState);
		m_playToBabyState.InitializeDemoSceneState(owningDemoScene);
		
		allDemoStates.Add(m_conclusionState);
		m_conclusionState.InitializeDemoSceneState(owningDemoScene);

		InitFSM(allDemoStates);
		BeginFSM();
	}

	/// <summary>
	/// Every request is accepted at this level, so this class filters no transition.
	/// </summary>
	protected override bool IsStateChangeAllowed(FSMStateRequest incomingStateRequest)
	{
		return true;
	}

	public DemoSceneState GetCurrentDemoState()
	{
		return m_pCurrentState as DemoSceneState;
	}

	/// <summary>
	/// Returns false while any request is still queued, even if testedState is current. A state
	/// that has already asked to leave is therefore no longer treated as current.
	/// </summary>
	public bool IsCurrentDemoSceneState(DemoSceneState testedState)
	{
		return (m_pCurrentState == testedState && m_PendingStateRequests.Count == 0);

	}

	/// <summary>
	/// Returns an empty string when there is no current state or it is not a DemoSceneState.
	/// Otherwise it returns a header such as "--- DEMO SCENE STATE DemoSceneStateFixDemo ---",
	/// followed by that state's own line, for example a tab and "WaitingForIshToFinish".
	/// </summary>
	public string DoDemoSceneFSMDebugInfo()
	{
		string returnString = string.Empty;

		DemoSceneState currentDemoState = GetCurrentDemoState();
		if(currentDemoState != null)
		{
			returnString = "--- DEMO SCENE STATE " + currentDemoState.GetType().Name + " ---\n";
			returnString += currentDemoState.GetDemoStateDebugInfo();
		}

		return returnString;
	}
}
