/*
 * A one-shot player state that does all its work on entry. It removes the targeted trap and sends
 * that trap's health back along the blood line, or, in debug single-trap mode with no target,
 * recalls every trap. It then plays the drain cue. If the fill/drain target allows draining from
 * the camera position, it runs one full start-drain-stop cycle and surges the health gained. The
 * state is finished as soon as it is entered.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateRemovingTrap : BodyState
{
    public override void                    InitializeBodyStateDerived()    {}

    public override void                    OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();
        
        TrapObject trapObject = playerBrain.GetTrapTarget();

        if (null != trapObject)
        {
            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn(trapObject.m_TrapLocation);
            // The surge uses the trap's health and location before RemoveTrap is called on the
            // trap object.
            WorldManager.s_PlayerFunctionsScript.BloodLine.SendLifeSurge( trapObject.m_TrapHealth, false);

            GlobalManagers.GetInstance().m_LifePoolManager.RemoveTrap(
                trapObject,
                WorldManager.s_PlayerObjectScript );
        }
        else 
        {
            if ( DebugConsoleScript.s_singleTrap )
            {
                GlobalManagers.GetInstance().m_LifePoolManager.RecallAllTraps(true);
            }
        }

        TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
        SECTR_AudioSystem.Play(audioConfig.m_drainCue, m_owningBodyPlayer.transform, Vector3.zero, false);

        FillDrainInterface fillDrainInterface = playerBrain.GetFillDrainTarget();

        // Draining is tried whether or not a trap was removed; the camera position is what the
        // target checks to decide if draining may start.
        if ( null != fillDrainInterface &&
             fillDrainInterface.CanStartDrain(WorldManager.s_worldCamera.transform.position) )
        {
            // Health is sampled before and after the drain, so the surge reflects what the player
            // actually gained.
            int healthBeforeAbsorb = m_owningBodyPlayer.GetCurrentHealth();

            // note to designers / coders: do not use 
            // DoLifeDrain, set the owning player, and start to 
            // finish this FillDrain using only that DoLife()
		    fillDrainInterface.StartLifeDrain();
            fillDrainInterface.DoLifeDrain( m_owningBodyPlayer );
		    fillDrainInterface.StopLifeDrain();
            
            // Example: health going from 20 to 27 gives 7; no change, or a drop, gives the minimum
            // of 1.
            int healthAfterAbsorb = m_owningBodyPlayer.GetCurrentHealth();

            // happens only once. needs to be above zero for life surge.
            int healthAbsorbed = Mathf.Max( 1, healthAfterAbsorb - healthBeforeAbsorb );

            // Points the blood line at the drained target's focal point, so the surge appears to
            // come from that target.
            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn( fillDrainInterface.GetFillDrainFocalPoint() );

            WorldManager.s_PlayerFunctionsScript.BloodLine.SendLifeSurge( healthAbsorbed, false);
        }
	}

	public override void					TickState(float fDeltaSeconds)		{}

	public override bool					IsStateFinished()			{ return true; }

	public override void					OnExitState(FSMStateRequest pendingStateRequest)	{}

	public class Request : FSMStateRequest
	{
        public Request()    : base( typeof( PlayerBodyStateRemovingTrap ) ) 
        {} 
    }
}
