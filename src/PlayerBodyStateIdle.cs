/*
 * Serves as the player's default state and never finishes on its own. Each tick it reads the
 * brain's action intention and asks the player body to request the matching state, passing itself
 * along. Intentions not listed here, FrobOrPickup included, cause no request.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateIdle : BodyState
{
    public class Request : FSMStateRequest
    {
        public Request()
            : base(typeof(PlayerBodyStateIdle))
        {
        }
    }
    
    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
    }

    public override void TickState(float fDeltaSeconds)
    {
        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();

        PlayerActionIntention playerActionIntention = playerBrain.GetPlayerActionIntention();
        // Runs every tick while idle, so the same request is issued on each tick the intention
        // persists and the state hasn't changed.
        switch(playerActionIntention)
        {
            case PlayerActionIntention.Charge:
                m_owningBodyPlayer.RequestCharge(this);
                break;
            case PlayerActionIntention.PlaceTrap:
                m_owningBodyPlayer.RequestPlaceTrap(this);
                break;
            case PlayerActionIntention.PlaceAllyWaypoint:
                m_owningBodyPlayer.RequestPlaceAllyWaypoint(this);
                break;
            case PlayerActionIntention.RemoveAllyWaypoint:
                m_owningBodyPlayer.RequestRemoveAllyWaypoint(this);
                break;
            case PlayerActionIntention.Mindspace:
                m_owningBodyPlayer.RequestMindspace(this);
                break;
        }
    }
    public override bool IsStateFinished()
    {
		// can always change states so never done
        return (false);
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
    }
}
