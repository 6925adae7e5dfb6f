/*
 * A body state that holds the body still: it requests zero velocity, targets the rotation it
 * already has, and does nothing on enter, tick or exit.
 */
using UnityEngine;

[System.Serializable]
class BodyStateStaticIdle : BodyState
{
    public override void			InitializeBodyStateDerived()	{}

    public override void			OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
    }
    public override void			TickState( float fDeltaSeconds )
	{
	}
	public override void			OnExitState(FSMStateRequest pendingStateRequest)
    {
    }

    public override Vector3         GetVelocityIntention()          { return Vector3.zero; }

    /// <summary>
    /// Returning the transform's current rotation means the intended rotation always equals the
    /// present one, so this state asks for no turning.
    /// </summary>
    public override Quaternion      GetIntendedBodyRotation()       { return m_owningBody.transform.rotation; }

    public override string          GetBodyStateDebugInfo()
    {
        string returnString = string.Empty;   

        return returnString;
    }
    public class Request : FSMStateRequest
    {
        public Request()    : base( typeof( BodyStateStaticIdle ) ) {}
    }
}
