/*
 * A special attribute that makes an NPC immune to electric damage and switches off nearby zap
 * walls while it is active. Acquiring it spawns a lightning rod line renderer parented to the
 * body, shows its socket, and zeroes the electric damage multiplier while keeping the old value.
 * Each active update checks every zap wall in the world manager's list against the radius,
 * disabling walls that enter range and re-enabling walls that leave it. The first affected wall
 * becomes the target of the lightning line and its loop sound. Unacquiring re-enables every
 * affected wall, stops the effect, destroys the rod and restores the multiplier.
 */
using UnityEngine;
using System.Collections.Generic;


public class SpecialAttributeFieldDisruptor : SpecialAttribute
{
	/// <summary>
	/// Copied from the data once at construction, so later changes to the data's radius are not
	/// picked up.
	/// </summary>
	float effectiveRadius;

	/// <summary>
	/// Zap walls this disruptor has disabled and must re-enable; each wall appears at most once.
	/// </summary>
	List<ZapWall> m_AffectedZappers = new List<ZapWall>();
	/// <summary>
	/// Electric multiplier the body had before acquisition, filled through SetDamageMultiplier's
	/// out parameter and restored on unacquire.
	/// </summary>
	float m_originalZapDamageMultiplier = 1.0f;

	private LineRenderer m_lightningRodLine;
	private Transform m_lightingConnectionTransform;

	private SECTR_AudioCueInstance m_disruptorLoopAudioInstance;

	//ranged for loop optimization uses static member variable rather than constructing an enumerator every loop
	private static List<ZapWall>.Enumerator s_zapWallIterator;

	private SpecialDataFieldDisruptor m_disruptorData;

	public SpecialAttributeFieldDisruptor( SpecialDataFieldDisruptor specialData, BodyComponentNPC owningBody )
		: base( specialData, owningBody )
	{
		// Reads m_specialData rather than the argument because the base constructor may have
		// swapped in a matching override from the body.
		m_disruptorData = this.m_specialData as SpecialDataFieldDisruptor;
		effectiveRadius = m_disruptorData.m_effectiveRadius;
	}

	protected override void OnSpecialAttributeAcquiredDerived()
	{
		//create lightning rod
		m_lightningRodLine = GameObject.Instantiate( m_disruptorData.m_lightingRodLinePrefab, m_owningBodyNPC.m_BodyCenter.position, Quaternion.identity ) as LineRenderer;

		//parent lightning rod and establish connect point
		m_lightingConnectionTransform = ( null != m_owningBodyNPC.m_bodySockets.m_lightningRodSocket ) ? m_owningBodyNPC.m_bodySockets.m_lightningRodSocket : m_owningBodyNPC.m_BodyCenter;
		m_lightningRodLine.transform.SetParent(m_owningBodyNPC.transform);
		// The line starts hidden; its enabled flag doubles as the running state that
		// StartDisruptorEffect and StopDisruptorEffect check.
		m_lightningRodLine.enabled = false;

		//create lightning rod
		Transform attachmentSocket = m_owningBodyNPC.m_bodySockets.m_lightingRodAttachmentSocket;
		if ( attachmentSocket )
		{
			attachmentSocket.gameObject.SetActive(true);
		}

		// Electric damage is zeroed for as long as the attribute is held.
		m_owningBodyNPC.SetDamageMultiplier( DamageType.Electric, 0.0f, out m_originalZapDamageMultiplier );
	}

	protected override void UpdateSpecialAttributeDerived(float fDeltaSeconds, bool shouldSpecialsBeActive)
	{
		// When specials are switched off, every disabled wall is turned back on and the list
		// emptied, so the next active update starts fresh and disables walls still in range again.
		if ( !shouldSpecialsBeActive )
		{
			s_zapWallIterator = m_AffectedZappers.GetEnumerator();
			while( s_zapWallIterator.MoveNext() )
			{
				s_zapWallIterator.Current.EnableZapWall( this.m_owningBodyNPC.gameObject );
			}
			m_AffectedZappers.Clear();

			StopDisruptorEffect();
			return;
		}

		// Squared distances avoid a square root. For example, a radius of 4 gives 16, so a wall
		// centre 3 units away (9) is in range and one 5 units away (25) is not.
		float radiusSqr			= effectiveRadius * effectiveRadius;

		// While the body is carried, distance is measured from the player's collider centre
		// instead.
		Vector3 bodyPos =
			m_owningBodyNPC.IsBeingCarried() ? WorldManager.s_PlayerBody.GetColliderCenter() : m_owningBodyNPC.GetColliderCenter();

		// Remembered so the effect is stopped only on the update where the last wall leaves range,
		// not on every update with none.
		int wallCountBeforeChecks = m_AffectedZappers.Count;

		//ranged for loop optimization uses static member variable rather than constructing an enumerator every loop
		s_zapWallIterator = GlobalManagers.GetInstance().m_WorldManager.m_ZapWallList.GetEnumerator();
		while( s_zapWallIterator.MoveNext() )
		{
			ZapWall zapWall = s_zapWallIterator.Current;

			// Distance is taken to the centre of the wall renderer's bounds, not to its transform.
			float zapWallSqrDistance = ( zapWall.renderer.bounds.center - bodyPos ).sqrMagnitude;

			if ( zapWallSqrDistance <= radiusSqr )
			{
				// The Contains check disables a wall only when it first enters range, so it is
				// never added twice.
				if ( !m_AffectedZappers.Contains( zapWall ) )
				{
					m_AffectedZappers.Add( zapWall );

					//we cannot deactivate the zap wall's game object,
					//because this causes the particle system child to stop playing and the sound source child to trigger the break sound.
					zapWall.DisableZapWall( this.m_owningBodyNPC.gameObject );
				}
			}
			else if ( m_AffectedZappers.Contains( zapWall ) )
			{
				zapWall.EnableZapWall( this.m_owningBodyNPC.gameObject );
				m_AffectedZappers.Remove( zapWall );
			}
		}

		// Any affected wall keeps the bolt redrawn every update; an empty list stops the effect
		// only if walls were affected before this update.
		if ( m_AffectedZappers.Count > 0 )
		{
			//started interacting with walls, enable lightning rod
			if ( !m_lightningRodLine.enabled )
			{
				StartDisruptorEffect();
			}

			//update endpoints
			UpdateLightningLines();
		}
		else if ( m_AffectedZappers.Count == 0 && wallCountBeforeChecks > 0 )
		{
			StopDisruptorEffect();
		}
	}

	private void StartDisruptorEffect()
	{
		// The guard makes repeated starts harmless, so the start cue plays once per activation.
		if ( m_lightningRodLine.enabled )
		{
			//disruptor effect already started
			return;
		}

		m_lightningRodLine.enabled = true;

		// Any leftover loop instance is stopped before a new one is started, so the old loop is
		// not left playing alongside it.
		if (m_disruptorLoopAudioInstance)
		{
			m_disruptorLoopAudioInstance.Stop(false);
		}

		TMCConfigAudio config_audio = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
		SECTR_AudioSystem.Play(config_audio.m_fieldDisruptorStartCue, m_owningBodyNPC.transform, Vector3.zero, false);
		m_disruptorLoopAudioInstance = SECTR_AudioSystem.Play(config_audio.m_fieldDisruptorLoopCue, m_owningBodyNPC.transform, Vector3.zero, true);
	}

	private void UpdateLightningLines()
	{
		m_lightningRodLine.SetPosition( 0, m_lightingConnectionTransform.position );
		// Both ends get random grey levels each update, and the two middle points jitter upward by
		// 0.5 to 2 units. This gives a flickering four-point line from the connection point to the
		// first affected wall.
		m_lightningRodLine.SetColors( Color.Lerp( Color.black, Color.white, Random.Range( 0.0f, 1.0f ) ), Color.Lerp( Color.black, Color.white, Random.Range( 0.0f, 1.0f ) ) );

		// Only the first wall in the list gets a visible bolt; the middle points sit a third and
		// two thirds of the way to it.
		Vector3 midPoint1 = Vector3.Lerp( m_lightingConnectionTransform.position, m_AffectedZappers[0].m_lightingPosition.position, 0.33f );
		Vector3 midPoint2 = Vector3.Lerp( m_lightingConnectionTransform.position, m_AffectedZappers[0].m_lightingPosition.position, 0.66f );

		m_lightningRodLine.SetPosition( 1, midPoint1 + new Vector3( 0.0f, Random.Range( 0.5f, 2.0f ), 0.0f ) );
		m_lightningRodLine.SetPosition( 2, midPoint2 + new Vector3( 0.0f, Random.Range( 0.5f, 2.0f ), 0.0f ) );

		m_lightningRodLine.SetPosition( 3, m_AffectedZappers[0].m_lightingPosition.position );
	}

	private void StopDisruptorEffect()
	{
		//already disabled ?
		if ( m_lightningRodLine.enabled == false )
		{
			return;
		}

		// The stop cue plays only when the effect was actually running.
		m_lightningRodLine.enabled = false;

		if (m_disruptorLoopAudioInstance)
		{
			m_disruptorLoopAudioInstance.Stop(false);
		}

		TMCConfigAudio config_audio = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
		SECTR_AudioSystem.Play(config_audio.m_fieldDisruptorStopCue, m_owningBodyNPC.transform, Vector3.zero, false);
	}

	protected override void OnSpecialAttributeUnacquiredDerived()
	{
		//ranged for loop optimization uses static member variable rather than constructing an enumerator every loop
		s_zapWallIterator = m_AffectedZappers.GetEnumerator();
		while( s_zapWallIterator.MoveNext() )
		{
			s_zapWallIterator.Current.EnableZapWall( this.m_owningBodyNPC.gameObject );
		}

		StopDisruptorEffect();

		m_AffectedZappers.Clear();

		//unparent lightning rod
		m_lightningRodLine.transform.parent = null;
		
		//destroy disruptor lightning rod object
		Object.Destroy( m_lightningRodLine.gameObject );

		Transform attachmentSocket = m_owningBodyNPC.m_bodySockets.m_lightingRodAttachmentSocket;
		if ( attachmentSocket )
		{
			attachmentSocket.gameObject.SetActive(false);
		}

		float newZapDamageMultiplier;
		// Restores the electric multiplier saved at acquisition; the out value is not used.
		m_owningBodyNPC.SetDamageMultiplier( DamageType.Electric, m_originalZapDamageMultiplier, out newZapDamageMultiplier );
	}

	/// <summary>
	/// This attribute has no overlay, so both overlay hooks do nothing.
	/// </summary>
	protected override void HideSpecialOverlay()
	{
	}

	protected override void ShowSpecialOverlay()
	{
	}
}
