/*
 * Links NPCs that share a group-think special to one owner. On acquisition a body that is not
 * already steered by group think becomes the owner and registers with the NPC manager. Each update
 * plays the owner's effect and looped audio only while specials are active. It also copies the
 * player's mark from the group owner onto members that have not been marked yet. Unacquiring stops
 * the effects and unregisters an owner.
 */
using UnityEngine;

public class SpecialAttributeGroupThink : SpecialAttribute
{
    /// <summary>
    /// Fixed at acquisition and then only read; it decides which body registers, unregisters and
    /// shows the master effects.
    /// </summary>
    private bool m_isTheOwnerOfThisGroup = false;
    /// <summary>
    /// Non-null while the master effect plays; the start and stop methods use it as their guard.
    /// </summary>
    private GameObject m_masterFX = null;
    private SECTR_AudioCueInstance m_groupThinkLoopAudioInstance;
    private SpecialDataGroupThink m_groupThinkData;

    public SpecialAttributeGroupThink( SpecialDataGroupThink specialData, BodyComponentNPC owningBody )
        : base( specialData, owningBody )
    {
        m_groupThinkData = m_specialData as SpecialDataGroupThink;
    }
    
    override protected void UpdateSpecialAttributeDerived( float fDeltaSeconds, bool shouldSpecialsBeActive)
    {
        // A member that is not the owner falls through to the stop call, which does nothing
        // because its effect was never started.
        if( shouldSpecialsBeActive && m_isTheOwnerOfThisGroup )
        {
            StartGroupThinkMasterFX();
        }
        else
        {
            StopGroupThinkMasterFX();
        }

        // Members that are already marked skip the lookup, so the mark is copied at most once for
        // each body.
        if( !m_isTheOwnerOfThisGroup && !m_owningBodyNPC.HasBeenMarkedByPlayer() )
        {
            BehaviorComponent behaviorCapabilities = m_owningBodyNPC.GetBehaviorCapabilities(true);
            BodyComponentNPC groupOwnerBody = behaviorCapabilities.GetOwningBody() as BodyComponentNPC;
            // When the owning body is this same body there is nothing to copy from.
            if( ( groupOwnerBody != null ) && ( groupOwnerBody != m_owningBodyNPC ) )
            {
                if( groupOwnerBody.HasBeenMarkedByPlayer() )
                {
                    m_owningBodyNPC.MarkAsOwnedByPlayer(false);
                }
            }
        }
    }

    override protected void OnSpecialAttributeAcquiredDerived()
	{
        // Reads the group-think control state only at this moment; a later change does not alter
        // ownership until the special is acquired again.
        m_isTheOwnerOfThisGroup = !m_owningBodyNPC.IsBeingControlledByGroupThink();
        if( m_isTheOwnerOfThisGroup )
        {
            NPCManager npcManager = GlobalManagers.GetInstance().m_NPCManager;
            BehaviorComCreature myBehaviorCreature = m_owningBodyNPC.GetBehaviorCapabilities(false) as BehaviorComCreature;
            npcManager.ConfirmAndRegisterGroupThinkOwner( myBehaviorCreature );
        }
    }

    override protected void OnSpecialAttributeUnacquiredDerived()
	{
        StopGroupThinkMasterFX();
        if( m_isTheOwnerOfThisGroup )
        {
            BehaviorComCreature myBehaviorCreature = m_owningBodyNPC.GetBehaviorCapabilities(false) as BehaviorComCreature;
            NPCManager npcManager = GlobalManagers.GetInstance().m_NPCManager;
            npcManager.ConfirmAndUnRegisterGroupThinkOwner( myBehaviorCreature );
        }
    }

    /// <summary>
    /// Returns at once while the effect is playing, so calling this every frame starts the effect
    /// and audio only once.
    /// </summary>
    private void StartGroupThinkMasterFX()
    {
        if( null != m_masterFX )
        {
            return;
        }

        m_masterFX = FXManager.PlayEffect( m_owningBodyNPC.gameObject, m_groupThinkData.m_OwnerFX );

        // Stops any earlier loop instance before replacing the handle, so two loops never play on
        // this body at the same time.
        if( m_groupThinkLoopAudioInstance )
        {
            m_groupThinkLoopAudioInstance.Stop(false);
        }
        TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
        // The final true makes the cue loop, following the transform with a zero offset.
        m_groupThinkLoopAudioInstance = SECTR_AudioSystem.Play( audioConfig.m_groupThinkLoopCue, m_owningBodyNPC.transform, Vector3.zero, true );
    }

    private void StopGroupThinkMasterFX()
    {
        // When no master effect is playing, the loop audio is left alone as well.
        if( null == m_masterFX )
        {
            return;
        }

        FXManager.StopEffect( m_masterFX );
        m_masterFX = null;

        if( m_groupThinkLoopAudioInstance )
        {
            m_groupThinkLoopAudioInstance.Stop(false);
        }
    }

    override protected void HideSpecialOverlay()
    {
    }

    override protected void ShowSpecialOverlay()
    {
    }
}
