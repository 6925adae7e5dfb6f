/*
 * A passive player state with empty enter, tick and exit; IsStateFinished always returns false, so
 * it never ends by itself and stays active until another state is requested.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateScripted : BodyState
{
    public override void                    InitializeBodyStateDerived()    {}

    public override void                    OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)    {}

    public override void                    TickState(float fDeltaSeconds)  {}

    public override bool                    IsStateFinished()               { return false; }

    public override void                    OnExitState(FSMStateRequest pendingStateRequest)    {}

    public class Request : FSMStateRequest
    {
        public Request()                : base( typeof( PlayerBodyStateScripted ) ) {}
    }
}
