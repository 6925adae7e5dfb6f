/*
 * Drives an NPC ability that locks a beam onto a victim for a set duration and then either swaps
 * the two creatures' minds or, if the swap is refused, deals finishing damage. On acquire it
 * creates five beam line renderers parented to the owner, and on unacquire it destroys them.
 * DoAction records the victim and picks the socket the beams aim at. OnActionStartDerived resets
 * the timers, shows four beams and starts the overlay and audio. UpdateActionDuringAttack then
 * counts down each update, refreshing the beams until the timer drops below zero and
 * ExecuteMindSwap runs once. The later stages read m_victimBody, so they rely on DoAction having
 * set it first.
 */
using UnityEngine;

public class ActionAbilityMindSwap: ActionAbility
{
    private BodyComponent         m_victimBody;
    private ActionDataMindSwap    m_actionDataMindSwap;

    private float m_swapLockTimer = 0;
    /// <summary>
    /// Starts at the same value as m_swapLockTimer but drains five times as fast, so the first beam
    /// can fade out early in the lock.
    /// </summary>
    private float m_swapLockTimerFAST = 0;
    /// <summary>
    /// A quarter of the lock duration; UpdateBeams uses it to split the lock into four fade
    /// windows, one per beam.
    /// </summary>
    private float m_swapStageTime = 0;

    /// <summary>
    /// Set by ExecuteMindSwap whether or not the swap succeeded, so IsActionFinishedDerived ends
    /// the action right after the attempt.
    /// </summary>
    private bool m_swapAttempted = false;

    private Transform m_MindswapAimSocket;
    private Transform m_targetMindswapSocket;
    private LineRenderer m_swapBeamInstance1;
    private LineRenderer m_swapBeamInstance2;
    private LineRenderer m_swapBeamInstance3;
    private LineRenderer m_swapBeamInstance4;
    private LineRenderer m_swapBeamInstanceFromGroupThinkPerpetrator;

    private FXOverlay m_victimOverlay;
    private SECTR_AudioCueInstance m_mindSwapLoopAudioInstance;

    public ActionAbilityMindSwap( ActionDataMindSwap actionData, BodyComponentNPC owningBody )
         : base( actionData, owningBody )
    {
        // Keeps a typed reference to the action data the base class stores, so mind swap settings
        // such as lock duration and beam prefab can be read without casting each time.
        m_actionDataMindSwap = m_actionData as ActionDataMindSwap;
    }

    override protected void OnActionAbilityAcquiredDerived()
    {
        // The beams start at a dedicated aim socket when the body has one; otherwise they fall
        // back to the body center.
        m_MindswapAimSocket = null != m_owningBody.m_bodySockets.m_mindswapAimSocket ? m_owningBody.m_bodySockets.m_mindswapAimSocket : m_owningBody.m_BodyCenter;

        // Five copies of the same beam prefab are made, all parented to the owner so they are
        // cleaned up with it. Four form the spiral, and one links to a group think perpetrator.
        GameObject beam1 = GameObject.Instantiate( m_actionDataMindSwap.m_swapBeam.gameObject, m_owningBody.transform.position, m_owningBody.transform.rotation) as GameObject;
        beam1.transform.SetParent( m_owningBody.transform );
        GameObject beam2 = GameObject.Instantiate( m_actionDataMindSwap.m_swapBeam.gameObject, m_owningBody.transform.position, m_owningBody.transform.rotation) as GameObject;
        beam2.transform.SetParent( m_owningBody.transform );	
        GameObject beam3 = GameObject.Instantiate( m_actionDataMindSwap.m_swapBeam.gameObject, m_owningBody.transform.position, m_owningBody.transform.rotation) as GameObject;
        beam3.transform.SetParent( m_owningBody.transform );	
        GameObject beam4 = GameObject.Instantiate( m_actionDataMindSwap.m_swapBeam.gameObject, m_owningBody.transform.position, m_owningBody.transform.rotation) as GameObject;
        beam4.transform.SetParent( m_owningBody.transform );	

        m_swapBeamInstance1 = beam1.GetComponent<LineRenderer>();
        // Every beam stays hidden until OnActionStartDerived enables them.
        m_swapBeamInstance1.enabled = false;
        m_swapBeamInstance2 = beam2.GetComponent<LineRenderer>();
        m_swapBeamInstance2.enabled = false;
        m_swapBeamInstance3 = beam3.GetComponent<LineRenderer>();
        m_swapBeamInstance3.enabled = false;
        m_swapBeamInstance4 = beam4.GetComponent<LineRenderer>();
        m_swapBeamInstance4.enabled = false;

        GameObject beamForGTPerp = GameObject.Instantiate( m_actionDataMindSwap.m_swapBeam.gameObject, m_owningBody.transform.position, m_owningBody.transform.rotation) as GameObject;
        beamForGTPerp.transform.SetParent( m_owningBody.transform );	
        m_swapBeamInstanceFromGroupThinkPerpetrator = beamForGTPerp.GetComponent<LineRenderer>();
        m_swapBeamInstanceFromGroupThinkPerpetrator.enabled = false;

        // Example: a 4 second lock gives 1 second per stage.
        m_swapStageTime = m_actionDataMindSwap.m_swapLockDuration*0.25f;

        // The attachment sockets are shown only while the ability is held;
        // OnActionAbilityUnacquiredDerived hides them again.
        if ( m_owningBody.m_bodySockets.m_mindswapAttachmentSocket )
        {
            m_owningBody.m_bodySockets.m_mindswapAttachmentSocket.gameObject.SetActive( true );
        }

        if ( m_owningBody.m_bodySockets.m_mindswapFXAttachmentSocket )
        {
            m_owningBody.m_bodySockets.m_mindswapFXAttachmentSocket.gameObject.SetActive( true );
        }
    }

    override protected void OnActionAbilityUnacquiredDerived()
    {
        // Only the first beam is tested because all five are created together in
        // OnActionAbilityAcquiredDerived.
        if ( null != m_swapBeamInstance1 )
        {
            GameObject.Destroy( m_swapBeamInstance1.gameObject );
            m_swapBeamInstance1 = null;
            GameObject.Destroy( m_swapBeamInstance2.gameObject );
            m_swapBeamInstance2 = null;
            GameObject.Destroy( m_swapBeamInstance3.gameObject );
            m_swapBeamInstance3 = null;
            GameObject.Destroy( m_swapBeamInstance4.gameObject );
            m_swapBeamInstance4 = null;
            GameObject.Destroy( m_swapBeamInstanceFromGroupThinkPerpetrator.gameObject );
            m_swapBeamInstanceFromGroupThinkPerpetrator = null;
        }

        if ( m_owningBody.m_bodySockets.m_mindswapAttachmentSocket )
        {
            m_owningBody.m_bodySockets.m_mindswapAttachmentSocket.gameObject.SetActive( false );
        }

        if ( m_owningBody.m_bodySockets.m_mindswapFXAttachmentSocket )
        {
            m_owningBody.m_bodySockets.m_mindswapFXAttachmentSocket.gameObject.SetActive( false );
        }
    }

    override protected bool CanStartActionDerived( BodyComponent victimBody )
    {
        //--Mindswap does not care about line of sight since it does not produce a projectile
        return true;
    }

    override protected bool WillActionHitDerived( BodyComponent victimBody, bool forStarting )
    {
        //if we cant attack the victim at all - dont check further
        BodyComponentNPC npcVictimBody = victimBody as BodyComponentNPC;
        // NPC victims must accept this mindswapper before any geometry is tested. Victims that are
        // not NPCs go straight to the line check.
        if ( null != npcVictimBody && !npcVictimBody.CanBeAttackedByMindswapper( m_owningBody ) )
        {
            return false;
        }

        RaycastHit raycastHit;
        // The line test is restricted to the terrain layer mask, so only terrain between the two
        // bodies can make it fail.
        bool toRet = UtilityMethods.HasClearLineFromSelfToBody( m_owningBody, victimBody, out raycastHit, false, WorldManager.s_terrainLayerMask ); //do have to worry about terrain here since only for intialization check

        return toRet;
    }

    override protected void DoAction( BodyComponent victimBody )
    {
        RangedActionRequest request = new RangedActionRequest( victimBody.gameObject, this );
        // The attack is sent to the owning body as a ranged request aimed at the victim's game
        // object.
        m_owningBody.AttemptSpecificBodyAction( request );

        m_victimBody = victimBody;
        BodyComponentNPC npcVictimBody = m_victimBody as BodyComponentNPC;
        // The target socket mirrors the owner's fallback. Non-NPC victims and NPCs without an aim
        // socket are targeted at their body center.
        if ( null == npcVictimBody )
        {
            m_targetMindswapSocket = m_victimBody.m_BodyCenter;
        }
        else if ( null == npcVictimBody.m_bodySockets.m_mindswapAimSocket )
        {
            m_targetMindswapSocket = m_victimBody.m_BodyCenter;
        }
        else
        {
            m_targetMindswapSocket = npcVictimBody.m_bodySockets.m_mindswapAimSocket;
        }
    }

    override protected void OnActionStartDerived()
    {
        // Both timers restart at the full lock duration each time the action starts, and
        // m_swapAttempted is cleared so IsActionFinishedDerived does not end the new attempt at
        // once.
        m_swapLockTimer = m_actionDataMindSwap.m_swapLockDuration;
        m_swapLockTimerFAST = m_actionDataMindSwap.m_swapLockDuration;
        m_swapAttempted = false;
        // Only the four spiral beams are enabled here. The group think beam is toggled each update
        // by UpdateBeams.
        m_swapBeamInstance1.enabled = true;
        m_swapBeamInstance2.enabled = true;
        m_swapBeamInstance3.enabled = true;
        m_swapBeamInstance4.enabled = true;

        // A zero-amount hit typed MindSwapControl marks the victim as under mind swap control.
        // UpdateActionDuringAttack repeats it every update until the lock expires.
        m_victimBody.TakeDamage( 0, m_owningBody, DamageType.MindSwapControl, Vector3.zero );

        BodyComponentNPC npcVictimBody = m_victimBody as BodyComponentNPC;
        // The overlay is played on the victim's mesh renderer, which only NPC bodies expose, so
        // other victims get no overlay and m_victimOverlay keeps its previous value.
        if ( npcVictimBody )
        {
            GameObject overlayFXObject = FXManager.PlayEffect( npcVictimBody.m_meshRenderer.gameObject, m_actionDataMindSwap.m_victimOverlayFX );
            m_victimOverlay = overlayFXObject.GetComponent<FXOverlay>();
        }
		
		// Any loop still playing is stopped before the field is overwritten; otherwise its handle
		// would be lost and the loop could not be stopped.
		if(m_mindSwapLoopAudioInstance)
		{
			m_mindSwapLoopAudioInstance.Stop();
		}
		
		TMCConfigAudio audioPrefab = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
		SECTR_AudioSystem.Play( audioPrefab.m_mindSwapStartCue, m_owningBody.transform, Vector3.zero,false);
		m_mindSwapLoopAudioInstance = SECTR_AudioSystem.Play(audioPrefab.m_mindSwapLoopCue, m_owningBody.transform, Vector3.zero,true);
    }

    override protected void OnActionEndDerived()
    {
        m_swapBeamInstance1.enabled = false;
        m_swapBeamInstance2.enabled = false;
        m_swapBeamInstance3.enabled = false;
        m_swapBeamInstance4.enabled = false;
        // The group think beam is hidden here as well, since UpdateBeams may have left it enabled.
        m_swapBeamInstanceFromGroupThinkPerpetrator.enabled = false;
        
        
        // The overlay is stopped and cleared so a later start without an NPC victim does not drive
        // a stale overlay.
        if ( m_victimOverlay )
        {
            FXManager.StopEffect( m_victimOverlay.gameObject );
            m_victimOverlay = null;
        }

        if ( m_mindSwapLoopAudioInstance )
        {
            m_mindSwapLoopAudioInstance.Stop();
        }
        
        TMCConfigAudio audioPrefab = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
        // The stop cue plays on every end, whether the swap ran, the damage landed or the hit
        // check failed first.
        SECTR_AudioSystem.Play( audioPrefab.m_mindSwapStopCue, m_owningBody.transform, Vector3.zero,false);
    }

    public override void UpdateActionWhileAttached( float fDeltaSeconds )
    {
    }

    public override void UpdateActionDuringAttack( float fDeltaSeconds )
    {
        // Example with a 4 second lock: after 0.5 s the timer reads 3.5 and the FAST timer 1.5.
        m_swapLockTimer     -= fDeltaSeconds;
        m_swapLockTimerFAST -= fDeltaSeconds*5.0f;

        // The swap waits until the timer is strictly below zero. An update that lands exactly on
        // zero still refreshes the beams.
        if ( m_swapLockTimer < 0 )
        {
            ExecuteMindSwap();
        }
        else
        {
            m_victimBody.TakeDamage( 0, m_owningBody, DamageType.MindSwapControl, Vector3.zero );
            UpdateBeams();
        }
    }

    private void ExecuteMindSwap()
    {
        // Can only have mindswap if aggressor and victim may have it
        bool bCanMindswap = m_victimBody.CanHaveMindSwapped( false ) && m_owningBody.CanHaveMindSwapped(true);
        
        // Get more stern here; can only mindswap if it's a _different_ creature
        if ( bCanMindswap )
        {
            BodyComponentNPC victim = m_victimBody as BodyComponentNPC;
            if ( victim )
            {			
                BehaviorComCreature aggressorCreatureBcom = m_owningBody.GetBehaviorCapabilities(true) as BehaviorComCreature;
                BehaviorComCreature victimCreatureBcom = victim.GetBehaviorCapabilities( false ) as BehaviorComCreature;
                
                // Both sides are compared as UnityEngine.Object, so the swap goes ahead only when
                // the creature components differ. If both casts fail, the two nulls compare equal
                // and the swap is refused.
                bCanMindswap = ((Object)aggressorCreatureBcom != (Object)victimCreatureBcom );
                if ( bCanMindswap )
                {
                    //Since they are going to become one creature - we need to distinguish who retains player markings. Can only be r'd if mindswapping pc or marked
                    BodyComponentNPC aggressor = aggressorCreatureBcom.GetOwningBody() as BodyComponentNPC;
                    victim = victimCreatureBcom.GetOwningBody() as BodyComponentNPC;
                    
                    // Read before either ExtractKnowledge call below, so it reflects the victim's
                    // creature as it was before the swap.
                    bool containedForbidden = WorldManager.s_playerInventory.HasKnowledgeWorthExtracting( victimCreatureBcom );

                    // When one mindswaps - prize the inventory of the owner before.
                    if ( aggressor.HasBeenMarkedByPlayer())
                    {
                        WorldManager.s_playerInventory.ExtractKnowledge( victimCreatureBcom );
                        victim.MarkAsOwnedByPlayer( true );     //this shouldnt be necessary but those markings DID get lost once so here's a safety
                    }

                    // Player ownership is carried across both ways. A marked aggressor passes its
                    // marking to the victim body, and a marked or player-allied victim passes it
                    // to the aggressor body, with the other creature's knowledge extracted in each
                    // case.
                    if ( victim.HasBeenMarkedByPlayer() || victimCreatureBcom.IsAlly( GroupID.ThePlayerID ) )
                    {
                        WorldManager.s_playerInventory.ExtractKnowledge( aggressorCreatureBcom );
                        aggressor.MarkAsOwnedByPlayer( true );      //this shouldnt be necessary but those markings DID get lost once so here's a safety
                    }
                    
                    // After the creatures swap, the aggressor body is killed. It gets the treasure
                    // glow and tutorial prompt only when the victim held knowledge worth
                    // extracting.
                    aggressorCreatureBcom.MindSwap( victimCreatureBcom );
                    aggressor.Suicide();
                    if(containedForbidden)
					{
						aggressor.AddMindSwapTreasureGlow();
                        GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.MindswapTreasure, null, null );
					}
                        
                    FXManager.PlayEffect( m_targetMindswapSocket, m_actionDataMindSwap.m_swapStasisFX.gameObject, false );
                    // The surviving victim body's brain is reset and the Mindswapped event fired,
                    // so its behavior restarts under the swapped creature.
                    victim.GetBrain().ResetBrain( true );
                    victim.TriggerPlaymakerBodyEvent( PlaymakerBodyEventType.Mindswapped );
                }
            }
        }
        
        // Set when either the capability check or the distinct-creature check failed; the victim
        // then takes the configured finishing damage instead.
        if ( !bCanMindswap )
        {
            m_victimBody.TakeDamage( m_actionDataMindSwap.m_mindSwapDamage, m_owningBody, DamageType.MindSwapFinish, Vector3.zero );
        }

        m_swapAttempted = true;
    }

    override protected bool IsActionFinishedDerived()
    {
        // The action also ends once the hit check fails, for example when the victim stops
        // accepting this mindswapper or terrain blocks the line.
        return m_swapAttempted || !WillActionHit( m_victimBody, false );
    }

    private void UpdateBeams()
    {
        Vector3 mindswapAimSocketLocation = m_MindswapAimSocket.position;
        Vector3 targetMindswapSocketLocation = m_targetMindswapSocket.position;

        if ( m_victimOverlay )
        {
            // Example with a 4 second lock: at timer 4 the value is 1 - 5/4 = -0.25, it reaches 0
            // at timer 3 and rises to 0.75 as the timer nears 0.
            m_victimOverlay.SetIntensity( 1.0f - ( m_swapLockTimer + m_swapStageTime ) / m_actionDataMindSwap.m_swapLockDuration );
        }

        // Each beam's _Pan fades from 1 to 0 over its own window. With a 4 second lock, beam 4
        // fades as the timer runs from 1 to 0, beam 3 from 2 to 1 and beam 2 from 3 to 2. Beam 1
        // uses the FAST timer: it starts at (4 - 3)/1 = 1 and reaches 0 after 0.2 s.
        m_swapBeamInstance1.material.SetFloat("_Pan", Mathf.Lerp( 0, 1, Mathf.Clamp01( ( m_swapLockTimerFAST - m_swapStageTime * 3 ) / m_swapStageTime ) ) );
        m_swapBeamInstance2.material.SetFloat("_Pan", Mathf.Lerp( 0, 1, Mathf.Clamp01( ( m_swapLockTimer - m_swapStageTime * 2 ) / m_swapStageTime ) ) );
        m_swapBeamInstance3.material.SetFloat("_Pan", Mathf.Lerp( 0, 1, Mathf.Clamp01( ( m_swapLockTimer - m_swapStageTime ) / m_swapStageTime ) ) );
        m_swapBeamInstance4.material.SetFloat("_Pan", Mathf.Lerp( 0, 1, Mathf.Clamp01( m_swapLockTimer / m_swapStageTime ) ) );

        //Setup beams for spiraling effect - static version - 
        m_swapBeamInstance1.SetPosition( 0, mindswapAimSocketLocation );
        // Each spiral beam has five points. The quarter points are offset 0.5 and the midpoint 0.8
        // from the straight line, so each beam bows out and meets at both sockets. Beams 1 and 2
        // mirror each other diagonally, and beams 3 and 4 mirror each other vertically.
        m_swapBeamInstance1.SetPosition( 1, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.25f ) + m_MindswapAimSocket.right*0.5f + m_MindswapAimSocket.up*.2f );
        m_swapBeamInstance1.SetPosition( 2, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.50f ) + m_MindswapAimSocket.right*0.8f + m_MindswapAimSocket.up*.4f );
        m_swapBeamInstance1.SetPosition( 3, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.75f ) + m_MindswapAimSocket.right*0.5f + m_MindswapAimSocket.up*.2f );
        m_swapBeamInstance1.SetPosition( 4, targetMindswapSocketLocation );
            m_swapBeamInstance2.SetPosition( 0, mindswapAimSocketLocation );
            m_swapBeamInstance2.SetPosition( 1, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.25f ) + m_MindswapAimSocket.right*-0.5f + m_MindswapAimSocket.up*-.2f );
            m_swapBeamInstance2.SetPosition( 2, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.50f ) + m_MindswapAimSocket.right*-0.8f + m_MindswapAimSocket.up*-.4f );
            m_swapBeamInstance2.SetPosition( 3, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.75f ) + m_MindswapAimSocket.right*-0.5f + m_MindswapAimSocket.up*-.2f );
            m_swapBeamInstance2.SetPosition( 4, targetMindswapSocketLocation );
        m_swapBeamInstance3.SetPosition( 0, mindswapAimSocketLocation );
        m_swapBeamInstance3.SetPosition( 1, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.25f ) + m_MindswapAimSocket.up*-0.5f );
        m_swapBeamInstance3.SetPosition( 2, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.50f ) + m_MindswapAimSocket.up*-0.8f );
        m_swapBeamInstance3.SetPosition( 3, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.75f ) + m_MindswapAimSocket.up*-0.5f );
        m_swapBeamInstance3.SetPosition( 4, targetMindswapSocketLocation );
            m_swapBeamInstance4.SetPosition( 0, mindswapAimSocketLocation );
            m_swapBeamInstance4.SetPosition( 1, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.25f ) + m_MindswapAimSocket.up*0.5f );
            m_swapBeamInstance4.SetPosition( 2, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.50f ) + m_MindswapAimSocket.up*0.8f );
            m_swapBeamInstance4.SetPosition( 3, Vector3.Lerp( mindswapAimSocketLocation, targetMindswapSocketLocation, 0.75f ) + m_MindswapAimSocket.up*0.5f );
            m_swapBeamInstance4.SetPosition( 4, targetMindswapSocketLocation );

        // Fraction of the lock still remaining, going from 1 at the start toward 0. It pans the
        // group think beam.
        float time = m_swapLockTimer/m_actionDataMindSwap.m_swapLockDuration;

        bool controlledByGroupThink = m_owningBody.IsBeingControlledByGroupThink();
        // Set every update, so the perpetrator beam appears or disappears as group think control
        // starts or stops during the lock.
        m_swapBeamInstanceFromGroupThinkPerpetrator.enabled = controlledByGroupThink;
        if ( controlledByGroupThink )
        {
            BehaviorComCreature perpBcom = m_owningBody.GetBehaviorCapabilities( true ) as BehaviorComCreature;
            Vector3 perpFocalPoint = perpBcom.GetOwningBody().GetFillDrainFocalPoint();
            m_swapBeamInstanceFromGroupThinkPerpetrator.material.SetFloat("_Pan", time);
            // Draws the group think beam from the perpetrator's focal point to this body's aim
            // socket.
            TMC_UtilityFX.UpdateGroupThinkLine( ref m_swapBeamInstanceFromGroupThinkPerpetrator, perpFocalPoint, mindswapAimSocketLocation, 12, 0.0f, Color.white );
        }
    }

    public BodyComponent GetTargetVictim( )
    {
        // Null until the first DoAction call; after an action ends it still holds the last victim.
        return m_victimBody;
    }
}
