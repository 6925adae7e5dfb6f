/*
 * Runs an NPC body's resting and walking state, either holding the body in its starting pose or
 * driving locomotion animation from the brain's velocity and rotation intentions. A body that
 * cannot navigate and has a starting pose is locked into that pose as a scripted animation. It is
 * released to locomotion on the first tick that something moves it. A carried body hands off to
 * the being-carried state.
 */
using System;
using UnityEngine;

[Serializable]
class BodyStateIdle : BodyState
{
    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(BodyStateIdle))
        {

        }
    }

    [SerializeField]
    private GameObject IdleFX; 

    /// <summary>
    /// Handle of the effect started from IdleFX on entry, stopped on exit.
    /// </summary>
    private GameObject CurFX;

    private Vector3 m_velocityIntentionInWorldSpace = Vector3.zero;
    private Quaternion m_rotationWorldSpace = Quaternion.identity;

    /// <summary>
    /// True while the scripted starting pose plays instead of locomotion; it decides which
    /// animation trigger OnExitState switches off.
    /// </summary>
    private bool m_lockedInStartingPose;

    public override void InitializeBodyStateDerived() { }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        if (null != IdleFX)
        {
            CurFX = FXManager.PlayEffect(m_owningBody.gameObject, IdleFX);  
        }
        
        SetupAnimations();

        m_owningBodyNPC.CancelAbilityUsage();
    }

    /// <summary>
    /// Also rerun by OnBodyEnabled so the pose or locomotion is set again when the body is
    /// re-enabled.
    /// </summary>
    public void SetupAnimations()
    {
        AnimTreeDriverCreature animDriver = m_owningBodyNPC.GetAnimDriver();

        bool lockedInPoseRequired = !m_owningBodyNPC.CanNavigate();
        AnimationClip startingPose = m_owningBodyNPC.GetStartingPose();

        m_lockedInStartingPose = lockedInPoseRequired && null != startingPose;

        if (m_lockedInStartingPose)
        {
            animDriver.SetScriptedAnim(startingPose);
            animDriver.TriggerScripted(true);
        }
        else
        {
            m_owningBodyNPC.RelaxStartingPose();
            animDriver.TriggerLocomotion(true);
        }
    }

    public override void OnBodyEnabled()
    {
        SetupAnimations();
    }

    public override void TickState(float fDeltaSeconds)
    {
        if (m_owningBodyNPC.IsBeingCarried())
        {
            m_owningBodyNPC.AttemptSpecificBodyAction(new BodyStateBeingCarried.Request());
            return;
        }

        // The body is locked only if it cannot navigate and nothing external is moving it; a
        // tractor beam, an impulse or a velocity motor breaks the lock and releases the starting
        // pose below.
        bool lockedInPose =
            !m_owningBodyNPC.CanNavigate() &&
            !m_owningBodyNPC.IsAffectedByTractorBeam() &&
            !m_owningBodyNPC.IsBeingImpulsed() &&
            !m_owningBodyNPC.HasActiveVelocityMotors();

        Vector3 localVelocityIntention = Vector3.zero;
        BrainComponentAI brain = m_owningBodyNPC.GetBrain();
        brain.GetBodyIntentions(out m_velocityIntentionInWorldSpace, out m_rotationWorldSpace);

        bool isFlying = false;

        if (lockedInPose)
        {
            m_velocityIntentionInWorldSpace = Vector3.zero;
        }
        else
        {
            if (m_lockedInStartingPose)
            {
                m_owningBodyNPC.RelaxStartingPose();

                AnimTreeDriverCreature treeDriver = m_owningBodyNPC.GetAnimDriver();
                treeDriver.TriggerScripted(false);
                treeDriver.TriggerLocomotion(true);
                m_lockedInStartingPose = false;
            }
            isFlying = m_owningBodyNPC.CanFly();
            // The world intention is turned into body-local space, flattened and scaled by speed
            // percent, while a locked body presents zero locomotion.
            localVelocityIntention = m_owningBodyNPC.transform.worldToLocalMatrix.MultiplyVector(m_velocityIntentionInWorldSpace);

            // Remove <y> because up/down is never considered for animation purposes
            localVelocityIntention.y = 0.0f;

            // Percent speed [or orientation if standing stationary] of our walk
            localVelocityIntention *= m_owningBodyNPC.GetMovementSpeedPercent();
        }
        
        m_owningBodyNPC.GetAnimDriver().PresentLocomotion(localVelocityIntention, isFlying, fDeltaSeconds);
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
        // A mind-swap request leaves the animation triggers as they are; every other next state
        // switches off whichever of the scripted or locomotion triggers is active.
        if (null != m_owningBodyNPC && typeof(BodyStateBeingMindSwapped) != pendingStateRequest.GetRequestID())
        {
            AnimTreeDriverCreature anim = m_owningBodyNPC.GetAnimDriver();

            if (m_lockedInStartingPose)
            {
                m_owningBodyNPC.RelaxStartingPose();
                anim.TriggerScripted(false);
            }
            else
            {
                anim.TriggerLocomotion(false);
            }
        }

        if (null != CurFX)
        {
            FXManager.StopEffect(CurFX);
        }
    }

    /// <summary>
    /// This is zero while the body is locked in pose, because the tick clears the world intention.
    /// </summary>
    public override Vector3 GetVelocityIntention()
    {
        Vector3 result = m_owningBodyNPC.GetMovementSpeed() * m_velocityIntentionInWorldSpace;

        return result;
    }

    public override Quaternion GetIntendedBodyRotation()
    {
        return m_rotationWorldSpace;
    }

    public override string GetBodyStateDebugInfo()
    {
        string output = "";
        output += "\tVelocityIntention: " + m_velocityIntentionInWorldSpace.ToString() + "\n";
        return output;
    }
}
