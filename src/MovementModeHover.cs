using System;
using UnityEngine;

/// <summary>
/// Hover mode. Movement comes from the stored potential along the last impulse, hit or move
/// direction, and the body bobs when idle.
/// </summary>
public class MovementModeHover : MovementMode
{
	private const float kWobbleRate = 3.0f;

	public const float kHoverImpulseSpeed = 3.0f;

	private float m_wobbleSeed;
	private Vector3 m_impulseDirection = Vector3.zero;

	private readonly MovementDataHover m_movementDataHover;


	private SECTR_AudioCueInstance m_audioLoopInstance;

	public MovementModeHover( MovementDataHover hoverData, BodyComponentNPC owningBody )
		: base( hoverData, owningBody )
	{
		m_movementDataHover = hoverData;
	}

	protected override void OnMovementAcquiredDerived()
	{
		// A random starting phase keeps hoverers from bobbing in sync.
		m_wobbleSeed = UnityEngine.Random.value;

		// Stored potential is cleared on entering and leaving hover, so movement from another mode
		// does not carry over.
		m_owningBody.ClearMovementPotential();

		if ( m_owningBody.m_bodySockets.m_floatAttachmentSocket )
		{
			m_owningBody.m_bodySockets.m_floatAttachmentSocket.gameObject.SetActive(true);

		}
	}

	protected override void OnMovementUnacquiredDerived()
	{
		m_owningBody.ClearMovementPotential();

		if ( m_owningBody.m_bodySockets.m_floatAttachmentSocket )
		{
			m_owningBody.m_bodySockets.m_floatAttachmentSocket.gameObject.SetActive(false);

		}

		if (m_audioLoopInstance)
		{
			m_audioLoopInstance.Stop(true);
		}
	}

	public override void OnMovementColliderHit( ControllerColliderHit hit, Vector3 intendedMovementThisFrame, ref bool bumpDetected )
	{
		// A hit does not set bumpDetected. Instead it redirects future stored movement along the
		// ricochet.
		m_impulseDirection = UtilityMethods.CalculateRicochet( hit.moveDirection, hit.normal, 1.0f );

	}

	protected override void UpdateMovementModeDerived()
	{
		if (m_owningBody.WasAliveAndWellLastFrame())
		{
			if (!m_audioLoopInstance)
			{
				TMCConfigAudio config_audio = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
				m_audioLoopInstance = SECTR_AudioSystem.Play(config_audio.m_hoverLoopCue, m_owningBody.transform, Vector3.zero, true);
			}
		}
		else
		{
			if (m_audioLoopInstance)
			{
				m_audioLoopInstance.Stop(false);
			}
		}
	}

	public override void DoMovementTranslation( out Vector3 netMovement, Vector3 movementThisFrame, ref Vector3 impulseVelocity, BodyState currentBodyState, float fDeltaSeconds )
	{
		//have-impulse wants this logic for when the hoverers project onto surface normal
		if ( impulseVelocity.sqrMagnitude > 0.01f )
		{
			// Impulse sets the direction and is then consumed, so it never accumulates as
			// velocity.
			m_impulseDirection = impulseVelocity.normalized;

			//swallow the impulse velocity for next frame, I don't think it is a priority to expand this to some full non-gravity impulse system - the
			//hover movement's floatiness sort of covers it
			impulseVelocity = Vector3.zero;
		}
		else if ( movementThisFrame.sqrMagnitude > 0.0f )
		{
			m_impulseDirection = movementThisFrame.normalized;
		}
		else
		{
			//our pseudoimpulse velocity can zero out if no movement vector
			impulseVelocity = Vector3.zero;
		}

		netMovement = Vector3.zero;

		//this supplied movement potential projected onto the direction of the ricochet
		if ( m_owningBody.HasStoredMovementPotential() )
		{
			// Stored movement magnitude times the current direction. Without stored potential the
			// body does not translate.
			netMovement = m_owningBody.ExtractStoredMovement( fDeltaSeconds, true ) * m_impulseDirection;
		}
		//just bob up and down in place
		else if ( !m_owningBody.IsBeingRiddenLikeAPonyByThePlayer() && !m_owningBody.IsReceptiveToMounting() && m_owningBody.IsBodyVisibleToAnyCamera() )
		{
			m_wobbleSeed += fDeltaSeconds;
			float wobbleRads = kWobbleRate * m_wobbleSeed;
			// The offset is ±0.01 per frame at 3 rad/s, a period of about 2.1 s, so the body sways
			// rather than drifts.
			netMovement.y = 0.01f * Mathf.Sin( wobbleRads );
		}
	}
}
