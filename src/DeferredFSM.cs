using UnityEngine;
using System.Collections.Generic;


//This state interface enforces the three major step to changing states, relaying the state request, exiting the current state, and getting
//the state to re-enter back to its initial state.
public interface IFSMStateInterface
{
	FSMUniqueStateID GetUniqueStateID ();
	bool CanEnterState (FSMStateRequest stateRequest);
	void OnEnterState (FSMStateRequest stateRequest, IFSMStateInterface previousState);
	void OnExitState (FSMStateRequest stateRequest);
	bool IsStateFinished ();
	void TickState (float fDeltaSeconds);
	bool CanBeInterrupted (FSMStateRequest newStateRequest);
}


/// <summary>
/// RequestStateChange only queues requests. States change inside TickFSM, so nothing is entered
/// until BeginFSM has queued the default and a tick runs.
/// </summary>
public class DeferredFSM
{
	private readonly FSMStateRequest m_DefaultStateRequest;
	
	//Let's create a map of static state instances that persist with the FSM, this will enable quick lookup of any state instance.
	//It is assumed that the state instances persist through out the lifetime of the game.
	private Dictionary<FSMUniqueStateID, IFSMStateInterface> m_StateMap = new Dictionary<FSMUniqueStateID, IFSMStateInterface>();
	
	//The current state instance that is receiving updates.
	protected IFSMStateInterface m_pCurrentState;
	
	//While we are processing the list of state requests, new requests may come in and invalidate the iterator.
	//To keep things simple, we will store the new state requests in a a secondary queue and then process it when 
	//the FSM as appropriately reached the point of a safe switch request, ie in between states.
	protected List<FSMStateRequest> m_PendingStateRequests = new List<FSMStateRequest>();
	private List<FSMStateRequest>.Enumerator m_PendingStateRequestsIterator;
	private static  List<IFSMStateInterface>.Enumerator s_stateIterator;
	private List<FSMStateRequest> m_stateRequestsToRemove = new List<FSMStateRequest>();

	public DeferredFSM (FSMStateRequest defaultStateRequest)
	{
		m_DefaultStateRequest = defaultStateRequest;
	}

	//Do nothing func at shipping time.
	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public static void ENGINE_SPECIFIC_ASSERT (bool bTest, string assertMsg)
	{
		if (!bTest)
		{
			Debug.LogError (assertMsg);
		}
	}

	~DeferredFSM ()
	{
	}

	//Call this once when initiating FSM setup. This will populate the state map and possibly perform any other necessary preparation.
	public void InitFSM (List<IFSMStateInterface> finiteStates)
	{
		s_stateIterator = finiteStates.GetEnumerator ();
		while(s_stateIterator.MoveNext())
		{
			IFSMStateInterface state = s_stateIterator.Current;
			FSMUniqueStateID stateID = state.GetUniqueStateID();
			// Dictionary.Add throws on a duplicate key, so each state type can be registered only
			// once per FSM.
			m_StateMap.Add (stateID, state);
		}
	}

	//Use this method to start the FSM with its default state.
	public void BeginFSM ()
	{
		//we can now request ourselves our initial state.
		RequestStateChange (m_DefaultStateRequest);
	}

	//Use this method to commit a state request.
	public void RequestStateChange (FSMStateRequest incomingStateRequest)
	{
		bool bRequestIncomingState = true;

		//Add the state request to the queue and choose to throw
		//out any requests that would become potentially invalid once
		//a switch occurs.

		//NOTE: This array will almost always be empty, at the strongest it may any size as small as 1. The reason for using this array
		//is to defer addition of new elements until the correct time.
		m_stateRequestsToRemove.Clear ();
		// Each pending request rules on the incoming one: CancelSelf drops the pending request,
		// CancelOther drops the incoming one, and CancelBoth drops both.
		m_PendingStateRequestsIterator = m_PendingStateRequests.GetEnumerator();
		while(m_PendingStateRequestsIterator.MoveNext())
		{
			FSMStateRequest outstandingRequest = m_PendingStateRequestsIterator.Current;
			FSMStateRequest.VersusResult versusResult = outstandingRequest.VersusOtherRequest (incomingStateRequest);
			switch (versusResult)
			{
				case FSMStateRequest. VersusResult. VersusResult_BothSurvive:
				break;

				case FSMStateRequest. VersusResult. VersusResult_CancelSelf:
					m_stateRequestsToRemove.Add(outstandingRequest);
				break;

				case FSMStateRequest. VersusResult. VersusResult_CancelOther:
					bRequestIncomingState = false;
				break;

				case FSMStateRequest. VersusResult. VersusResult_CancelBoth:
					bRequestIncomingState = false;
					m_stateRequestsToRemove.Add(outstandingRequest);
				break;
			};
		}

		//Iterate through the found request states and remove them.
		m_PendingStateRequestsIterator = m_stateRequestsToRemove.GetEnumerator();
		while (m_PendingStateRequestsIterator.MoveNext())
		{
			m_PendingStateRequests.Remove(m_PendingStateRequestsIterator.Current);
		}

		//throw out the incoming request based on the processing above.
		if (bRequestIncomingState)
		{
			m_PendingStateRequests.Add (incomingStateRequest);
		}
	}

	//Queries the current state to check what it is.
	public FSMUniqueStateID GetCurrentStateID()
	{
		// Before any state has been entered, this reports the default request's ID.
		FSMUniqueStateID currentStateID = (m_pCurrentState != null) ? m_pCurrentState.GetUniqueStateID() : m_DefaultStateRequest.GetRequestID();
		return currentStateID;
	}

	//Queries the state for a lookup.
	public IFSMStateInterface GetStateForQuery (FSMUniqueStateID uniqueStateID)
	{
		IFSMStateInterface state = null;
		m_StateMap.TryGetValue (uniqueStateID, out state);
		return state;
	}

	//Update the tick of the fsm and its current state, if it has one.
	public void TickFSM (float fDeltaSeconds)
	{
		// Queued requests are applied before the tick, so a request made since the last tick takes
		// effect before the current state updates.
		ProcessPendingStates();

		if (m_pCurrentState != null)
		{
			if (m_pCurrentState.IsStateFinished())
			{
				IFSMStateInterface lastState = m_pCurrentState;

				//transition the state from the finishing state to the default state.
				RequestStateChange (m_DefaultStateRequest);
				ProcessPendingStates ();

				//Update the new state here to prevent a single frame stutter.
				if (m_pCurrentState != null)
				{
					m_pCurrentState.TickState (fDeltaSeconds);
				}
			}
			else
			{
				m_pCurrentState.TickState (fDeltaSeconds);
			}
		}
	}

	//End the fsm and the current state.
	public void EndFSM ()
	{
		//Exit the state if one is current, and free the reference if necessary.
		if (m_pCurrentState != null)
		{
			// OnExitState gets a null request here, so implementations must handle null.
			m_pCurrentState.OnExitState (null);
			m_pCurrentState = null;
		}
	}

	/// <summary>
	/// Override this to veto requests; a vetoed request is discarded, not kept for later.
	/// </summary>
	protected virtual bool IsStateChangeAllowed (FSMStateRequest incomingStateRequest)
	{
		//By default, all state changes are allowed.
		return true;
	}

	private void ProcessPendingStates ()
	{
		//Iterate through states until there are no more requests.
		while (m_PendingStateRequests.Count > 0)
		{
			//Get the next request.
			FSMStateRequest nextRequest = m_PendingStateRequests [0];

			//Test if we can safely transition to the next state.
			bool bSwitchStates = IsStateChangeAllowed (nextRequest);
			if (bSwitchStates)
			{
				//If we pass the first hurdle, check the current state against the request itself to determine if it is safe to allow this transition.
				//If there is no current state, we dont need to check this.
				if (m_pCurrentState != null)
				{
					// A finished state can always be left; otherwise the current state decides.
					bSwitchStates = m_pCurrentState.IsStateFinished() || m_pCurrentState.CanBeInterrupted (nextRequest);
				}
			}

			//Assuming we have passed all the critera, we query the destination state to check if it is safe to enter.
			if (bSwitchStates)
			{
				IFSMStateInterface nextState = null;
				// The requested ID must have been registered through InitFSM; otherwise nextState
				// stays null and the next call throws.
				m_StateMap.TryGetValue (nextRequest.GetRequestID(), out nextState);

				bSwitchStates = nextState.CanEnterState (nextRequest);
				if (bSwitchStates)
				{
					//Let's exit the current state via an API call.
					if (m_pCurrentState != null)
					{
						m_pCurrentState.OnExitState (nextRequest);
					}

					//Next, enter the destination state with a start-up request.
					nextState.OnEnterState (nextRequest, m_pCurrentState);

					//Now we can set the destination state as the currenty, all set to be iterated again.
					m_pCurrentState = nextState;
				}
			}

			//Pop the last request and move on
			m_PendingStateRequests.RemoveAt (0);
		}
	}
}
