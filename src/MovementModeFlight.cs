/*
 * Runtime flight behaviour for an NPC body. Acquiring it shows the flight attachment socket, and
 * unacquiring hides that socket and stops the looping flight sound. Each update starts the loop
 * sound while the body was alive and well last frame, and stops it otherwise. Translation adds a
 * decaying impulse velocity to the frame's movement.
 */
using UnityEngine;

public class MovementModeFlight : MovementMode
{
	private SECTR_AudioCueInstance m_audioLoopInstance;

	public MovementModeFlight( MovementDataFlight flightData, BodyComponentNPC owningBody )
		: base( flightData, owningBody ) {}

	protected override void OnMovementAcquiredDerived()
	{
		if ( m_owningBody.m_bodySockets.m_flightAttachmentSocket )
		{
			m_owningBody.m_bodySockets.m_flightAttachmentSocket.gameObject.SetActive(true);
		}
	}

	protected override void OnMovementUnacquiredDerived()
	{
		if ( m_owningBody.m_bodySockets.m_flightAttachmentSocket )
		{
			m_owningBody.m_bodySockets.m_flightAttachmentSocket.gameObject.SetActive(false);
		}

		if (m_audioLoopInstance)
		{
			m_audioLoopInstance.Stop(true);
		}
	}

	public override void OnMovementColliderHit( ControllerColliderHit hit, Vector3 intendedMovementThisFrame, ref bool bumpDetected )
	{
		// A hit counts as a bump only when the intended movement points into the surface, against
		// the hit normal; movement along or away from the surface does not.
		bumpDetected = Vector3.Dot(intendedMovementThisFrame, hit.normal) < 0.0f;
	}

	protected override void UpdateMovementModeDerived()
	{
		if (m_owningBody.WasAliveAndWellLastFrame())
		{
			if (!m_audioLoopInstance)
			{
				TMCConfigAudio config_audio = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
				m_audioLoopInstance = SECTR_AudioSystem.Play(config_audio.m_flightLoopCue, m_owningBody.transform, Vector3.zero, true);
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
		netMovement = movementThisFrame;

		// Below a squared speed of 0.01 the impulse snaps to zero so it cannot shrink forever.
		// Example: with fDeltaSeconds 0.02, an impulse of (5,0,0) adds (0.1,0,0) this frame and is
		// then lerped 2% toward zero, to (4.9,0,0). The clamp keeps the decay at least 1% and at
		// most a full reset per update.
		if ( impulseVelocity.sqrMagnitude > 0.01f )
		{
			//produce net movement by summing the movement potential, plus velocity scaled by deltatime
			netMovement += fDeltaSeconds * impulseVelocity;

			//reduce velocity every update towards 0
			float lerpRate = Mathf.Clamp( fDeltaSeconds, 0.01f, 1.0f );

			impulseVelocity = Vector3.Lerp( impulseVelocity, Vector3.zero, lerpRate );
		}
		else
		{
			impulseVelocity = Vector3.zero;
		}
	}
}
