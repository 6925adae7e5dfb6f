/*
 * Plays a hop for an NPC body. On entry it starts the hop animation and applies one velocity motor
 * built from the request, and the state lasts until its timer passes the hop duration. The
 * duration starts at a 0.8 second default and is replaced by the Hop clip's length once the
 * animation driver can report it. Each tick also copies the brain's intended rotation for the body
 * to face.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
class BodyStateHop : BodyState {

    public class Request : FSMStateRequest
    {
        public readonly Vector3 m_flattenedMovementIntention;
        public readonly float m_horizontal;
        public readonly float m_vertical;

        public Request(Vector3 flattenedMovementIntention, float horizontal, float vertical) : base(typeof(BodyStateHop))
        {
            m_flattenedMovementIntention = flattenedMovementIntention;
            m_vertical = vertical;
            m_horizontal = horizontal;
        }
    }

    private float m_hopTimer = 0.0f;
    private float m_hopDuration;
	private bool m_hopTimerConfirmed = false;

	private Vector3 m_flattenedMovementIntention = Vector3.zero;
	private float m_horizontal = 0.0f;
	private float m_vertical = 0.0f;

	private Quaternion m_rotationWorldSpace = Quaternion.identity;

    private static float kDefaultHopDuration = 0.8f;

    public override void InitializeBodyStateDerived() { }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        Request optionalThrusterDirection = (stateRequest as Request);
        
        m_flattenedMovementIntention = optionalThrusterDirection.m_flattenedMovementIntention;
        m_vertical = optionalThrusterDirection.m_vertical;
        m_horizontal = optionalThrusterDirection.m_horizontal;

        AnimTreeDriverCreature animDriver = m_owningBodyNPC.GetAnimDriver();
        animDriver.TriggerHop(true);

        m_hopDuration = kDefaultHopDuration;
        m_hopTimer = 0.0f;

        m_hopTimerConfirmed = false;

        // The force is the intention scaled by horizontal plus vertical added upward; horizontal
        // 2, intention (1, 0, 0) and vertical 5 give (2, 5, 0). It is applied for the default
        // duration even if the clip later reports a different length.
        Vector3 hopForce = m_horizontal * m_flattenedMovementIntention;
        hopForce.y += m_vertical;

        m_owningBodyNPC.ApplyVelocityMotor(m_owningBodyNPC.gameObject, hopForce, kDefaultHopDuration);
        m_owningBodyNPC.QueueFootstepSound();
    }

    public override Quaternion GetIntendedBodyRotation()
    {
        return m_rotationWorldSpace;
    }

    public override void TickState(float fDeltaSeconds)
    {
        // Polls each tick until the animation driver reports the Hop clip's length; until then
        // m_hopDuration keeps the default.
        if (!m_hopTimerConfirmed)
        {
            // We don't know yet if the animation was grabbed
            AnimTreeDriverCreature animDriver = m_owningBodyNPC.GetAnimDriver();
            m_hopTimerConfirmed = animDriver.RequestCurrentClipDuration("BaseLayer.Hop", ref(m_hopDuration));
        }

		m_hopTimer += fDeltaSeconds;

        // Only the rotation intention is kept; the velocity intention from the brain goes unread.
        if (null != m_owningBodyNPC)
        {
            Vector3 unused = Vector3.zero;
            BrainComponentAI brain = m_owningBodyNPC.GetBrain();
            brain.GetBodyIntentions(out unused, out m_rotationWorldSpace);
        }
	}

    public override bool IsStateFinished()
    {
        return m_hopTimer > m_hopDuration;
    }

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
        m_owningBodyNPC.GetAnimDriver().TriggerHop(false);
     }

    public override string GetBodyStateDebugInfo()
    {
        string output = "";
        output += "\tHopTimer: " + m_hopTimer.ToString("0.00") + "/" + m_hopDuration.ToString("0.00") + "\n";
        return output;
    }
}
