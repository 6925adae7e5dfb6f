/*
 * Lets the player aim and place an ally waypoint. Entry shows the shared placement preview object;
 * while the intention stays PlaceAllyWaypoint, each tick moves the preview onto the brain's
 * waypoint hit and shows it only for a valid hit. When the intention changes, the state finishes.
 * If the new intention isn't Charge and the hit is valid, it first spawns the waypoint at the
 * preview's pose, plays a cue, marks the inventory and may post a status message about allies.
 * Exit hides the preview.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStatePlacingAllyWaypoint : BodyState
{
    public class Request : FSMStateRequest
    {
        public Request()
            : base(typeof(PlayerBodyStatePlacingAllyWaypoint))
        {
        }
    }

    /// <summary>
    /// Set on the first tick the aim ends; IsStateFinished reads it, so the state ends right after
    /// the tick that places or cancels.
    /// </summary>
    bool    m_placementDone;
    
    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_placementDone = false;
        WorldManager.s_PlayerFunctionsScript.m_applePlacementPrevisInstance.SetActive(true);
    }

    public override void TickState(float fDeltaSeconds)
    {
        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();

        PlayerActionIntention playerActionIntention = playerBrain.GetPlayerActionIntention();
        TargetHitInfo waypointHitInfo = playerBrain.GetWaypointHitInfo();

        Transform transform = WorldManager.s_PlayerFunctionsScript.m_applePlacementPrevisInstance.transform;
        if (playerActionIntention == PlayerActionIntention.PlaceAllyWaypoint)
        {
            if (waypointHitInfo.m_isValid == true)
            {
                // Offset 0.25 units along the surface normal: a floor hit at y = 0 with normal up
                // puts the preview at y = 0.25.
                transform.position = waypointHitInfo.m_hitPosition + (waypointHitInfo.m_hitNormal*0.25f);
                // Turns the preview's forward axis to point along the surface normal.
                transform.rotation = Quaternion.FromToRotation(Vector3.forward, waypointHitInfo.m_hitNormal);
            }
            WorldManager.s_PlayerFunctionsScript.m_applePlacementPrevisInstance.SetActive(waypointHitInfo.m_isValid);
        }
        else
        {
            m_placementDone = true;

            // Switching to Charge cancels the placement instead of placing.
            bool notCharging = (playerActionIntention != PlayerActionIntention.Charge);
            if (notCharging && waypointHitInfo.m_isValid == true)
            {
                GlobalManagers m = GlobalManagers.GetInstance();
                // Uses the preview's last pose, taken from the last valid hit while aiming; the
                // hit collider is passed only if it is a BoxCollider, otherwise null.
                AllyWaypoint newWaypoint = m.m_NPCManager.SpawnApple(transform.position, transform.rotation, waypointHitInfo.m_hitCollider as BoxCollider);

                if(newWaypoint)
                {
                    TMCConfigAudio audioConfig = m.m_globalInfoComponent.m_audioConfigPrefab;
                    SECTR_AudioSystem.Play(audioConfig.m_placeWaypointCue, newWaypoint.transform, Vector3.zero, false);
                }

                // Set even when the spawn returned null.
                WorldManager.s_playerInventory.m_hasPlacedWaypoint = true;

                bool hasMobileLovers;
                // Only picks the message: none for allies at all, or for allies that can't move,
                // each shown for 2.5 s and tied to the new waypoint.
                bool hasAnyLovers = playerBrain.HasLovers(out hasMobileLovers);
                if (newWaypoint && !hasAnyLovers)
                {
                    // Uses newWaypoint, so the message is skipped when spawn returned null.
                    m.m_screenManager.SetStatusMsg(TMCStrings.WAYPOINT_NOALLIES, 2.5f, newWaypoint.gameObject);
                }
                else if (newWaypoint && !hasMobileLovers)
                {
                    m.m_screenManager.SetStatusMsg(TMCStrings.WAYPOINT_NOMOBILEALLIES, 2.5f, newWaypoint.gameObject);
                }
            }
        }

    }
    public override bool IsStateFinished()
    {
        return m_placementDone;
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // Hidden on every exit, so a cancelled aim leaves no preview behind.
        WorldManager.s_PlayerFunctionsScript.m_applePlacementPrevisInstance.SetActive(false);
    }
}
