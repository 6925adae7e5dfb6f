using UnityEngine;


//When a class wants to change their FSM state, they var request a new state by populating and passing in an
//FSMStateRequest structure. These can vary from request to request and include any data the destination state 
//will need to successfully change states.
public class FSMStateRequest
{
	public enum VersusResult
	{
		VersusResult_BothSurvive,
		VersusResult_CancelSelf,
		VersusResult_CancelOther,
		VersusResult_CancelBoth,
	};

	private FSMUniqueStateID m_UniqueStateID;

	public FSMStateRequest (FSMUniqueStateID uniqueStateID)
	{
		m_UniqueStateID = uniqueStateID;
	}

	public FSMUniqueStateID GetRequestID()
	{
		return m_UniqueStateID;
	}

	/// <summary>
	/// Called on each pending request with the incoming one. By default, a pending request for the
	/// same state is cancelled, so the newest request wins and moves to the back of the queue.
	/// </summary>
	public virtual VersusResult VersusOtherRequest (FSMStateRequest otherRequest)
	{
		VersusResult result = VersusResult.VersusResult_BothSurvive;
		if (otherRequest.m_UniqueStateID == m_UniqueStateID)
		{
			result = VersusResult.VersusResult_CancelSelf;
		}

		return result;
	}
};
