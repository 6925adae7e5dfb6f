/*
 * Presents the player's death over three seconds, then hands off to the player's death handling on
 * exit. While active it sits on the input-eater stack and swallows every input action; entry also
 * inhibits input for the presentation, plays screen FX and a cue chosen by damage type, and lowers
 * the hands. Each tick counts down and leaves mindspace if the player is in it. PresentPlayerDeath
 * and GetBlurIntensity read the countdown to roll the camera sideways and raise blur. A Spawn
 * death skips the presentation and ends on the first check.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateDying : BodyState, TMCInputEaterInterface
{
    public class Request : FSMStateRequest
    {
        public readonly BodyComponentNPC m_perpetrator;
        public readonly DamageType m_damageType;
        public Request(BodyComponentNPC perpetrator, DamageType damageType)
            : base(typeof(PlayerBodyStateDying))
        {
            m_perpetrator = perpetrator;
            m_damageType = damageType;
        }
    }

    [SerializeField, TooltipAttribute("Screen FX shown while player is falling over dying")]
    GameObject m_dyingFXPrefab;

    [SerializeField]
    SECTR_AudioCue m_deathAudio;
    [SerializeField]
    SECTR_AudioCue m_deathAudioFromFire;
    [SerializeField]
    SECTR_AudioCue m_deathAudioFromVacuum;

    const float kDeathPresentationDuration = 3f;

    BodyComponentNPC    m_perpetrator;
    DamageType          m_damageType;
    /// <summary>
    /// Seconds left in the presentation; a negative value means finished.
    /// </summary>
    float               m_countdown = kDeathPresentationDuration;
    /// <summary>
    /// Which side the camera topples toward, chosen on entry from where the damage came from.
    /// </summary>
    bool                m_fallToTheRight = true;

    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        // Pushed first and popped only in OnExitState, so input is swallowed for the whole state,
        // Spawn deaths included.
        TMCInputManager.PushInputEater(this);

        Request request = stateRequest as Request;
        m_perpetrator = request.m_perpetrator;
        m_damageType = request.m_damageType;

        if (m_damageType == DamageType.Spawn)
        {
            // A negative countdown makes IsStateFinished true at once, so no FX, sound or fall
            // plays for this case.
            m_countdown = -1.0f;
        }
        else
        {
            m_countdown = kDeathPresentationDuration;
            TMCInputManager.InhibitInput(kDeathPresentationDuration, false);

            FXManager.PlayEffect(m_owningBody.gameObject, m_dyingFXPrefab);

            // Points from the perpetrator to the player; with no perpetrator, the player's
            // backward direction is used.
            Vector3 perpVec = m_perpetrator == null ? -m_owningBody.transform.forward : m_owningBody.GetColliderCenter() - m_perpetrator.GetColliderCenter();
            // A perpetrator on the player's right gives a negative dot, so the player falls toward
            // them; with no perpetrator the backward vector is perpendicular to right, the dot is
            // 0 and the fall goes left.
            m_fallToTheRight = Vector3.Dot(perpVec, m_owningBody.transform.right) < 0.0f;

            WorldManager.s_PlayerFunctionsScript.BloodLine.LowerHands();

            switch (m_damageType)
            {
                case DamageType.Fire:
                    SECTR_AudioSystem.Play(m_deathAudioFromFire, m_owningBody.transform, Vector3.zero, false);
                    break;

                case DamageType.Vacuum:
                    SECTR_AudioSystem.Play(m_deathAudioFromVacuum, m_owningBody.transform, Vector3.zero, false);
                    break;

                default:
                    SECTR_AudioSystem.Play(m_deathAudio, m_owningBody.transform, Vector3.zero, false);
                    break;
            }
        }
    }

    public override void TickState(float fDeltaSeconds)
    {
        m_countdown -= fDeltaSeconds;

        bool isSafe;
        bool inMindspace = MindSpaceUIManager.IsInsideMindSpace(out isSafe);

        // Checked every tick, so mindspace entered during the presentation is left again.
        if (inMindspace)
            MindSpaceUIManager.ExitMindspaceWithTransition();
    }

    public override bool IsStateFinished()
    {
        return m_countdown < 0.0f;
    }

    public float GetBlurIntensity()
    {
        // tie blur to death slide to make transition less obvious
        float normalizedTime = Mathf.Min(1.0f, 1.0f - (m_countdown / kDeathPresentationDuration));
        // Progress runs from 0 to 1 over the presentation: with 1.5 s left it is 0.5, giving blur
        // 12.5, and the Min keeps it at 25 once the countdown is negative.
        float blurStrength = 25f * normalizedTime;
        return blurStrength;
    }

    public void PresentPlayerDeath(out Vector3 movementIntentionInWorldSpace, out Quaternion rotationWorldSpace)
    {
        // Once finished, no movement is given and the camera keeps its current rotation.
        if(IsStateFinished())
        {
            movementIntentionInWorldSpace = Vector3.zero;
            rotationWorldSpace = WorldManager.s_worldCamera.transform.rotation;
            return;
        }

        movementIntentionInWorldSpace = Vector3.zero;

        float normalizedTime = Mathf.Min(1.0f, 1.0f - (m_countdown / kDeathPresentationDuration));
        // Squaring eases the roll in: halfway through it is 0.25, so up is turned 0.25 × 90° =
        // 22.5° toward the fall side.
        normalizedTime *= normalizedTime;

        Vector3 upToFar = m_fallToTheRight ? m_owningBodyPlayer.transform.right : -m_owningBodyPlayer.transform.right;
        Vector3 hackedUp = Vector3.RotateTowards(Vector3.up, upToFar, 0.5f * normalizedTime * Mathf.PI, 0.0f);

        if(m_perpetrator)
        {
            // Keeps the view aimed from the player's head at the perpetrator's head while it
            // rolls.
            rotationWorldSpace = Quaternion.LookRotation(m_perpetrator.GetHeadPosition() - m_owningBodyPlayer.GetHeadPosition(), hackedUp);
        }
        else
        {
            rotationWorldSpace = Quaternion.LookRotation(m_owningBodyPlayer.transform.forward, hackedUp);
        }

        // The blend from the camera's current rotation runs three times faster than the roll: a
        // squared time of 0.25 gives a blend of 0.75, and it reaches 1 once the squared time
        // passes one third.
        normalizedTime *= 3f;
        if(normalizedTime > 1.0f)
            normalizedTime = 1.0f;
        rotationWorldSpace = Quaternion.Lerp(WorldManager.s_worldCamera.transform.rotation, rotationWorldSpace, normalizedTime);
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        WorldManager.s_PlayerObjectScript.CheckLife();
        // Reports the perpetrator and damage type stored on entry.
        m_owningBodyPlayer.OnDeath(m_perpetrator, m_damageType);
        TMCInputManager.PopInputEater(this);
    }

    public bool OnInputAction(TMCInputAction action)
    {
        return true;    // input, you are inhibited
    }

}
