/*
 * Handles the player's frob-or-pickup action. Entry reads the request's intention to decide
 * whether frob and pickup are allowed, then frobs the brain's current frob target or, when there
 * is none, tries to pick up an NPC. While frobbing is allowed and nothing is carried, each tick
 * frobs the current target again and ends the frob on the previous target when it changes. The
 * state finishes when there is no frobbable target or the intention is no longer FrobOrPickup, and
 * exit ends the frob on the last tracked target.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateFrobbing : BodyState
{
    public class Request : FSMStateRequest
    {
        public readonly PlayerInputStateFrob.Intention m_intention;
        public Request(PlayerInputStateFrob.Intention intention)
            : base(typeof(PlayerBodyStateFrobbing))
        {
            m_intention = intention;
        }
    }

    bool m_allowPickup;
    bool m_allowFrob;
    /// <summary>
    /// The target that gets EndFrob on a change or on exit; it is set on entry even when frobbing
    /// isn't allowed, so exit still calls EndFrob on it.
    /// </summary>
    FrobbableInterface m_lastFrobTarget;

    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();
        FrobbableInterface frobTarget = playerBrain.GetFrobTarget();
        m_lastFrobTarget = frobTarget;

        // Reset on each entry; an intention not matched below leaves both false, so entry does
        // nothing.
        m_allowPickup = false;
        m_allowFrob = false;

        PlayerInputStateFrob.Intention intention = (stateRequest as Request).m_intention;
        switch(intention)
        {
            case PlayerInputStateFrob.Intention.FrobOnly:
                m_allowFrob = true;
                break;

            case PlayerInputStateFrob.Intention.PickupOnly:
                m_allowPickup = true;
                break;

            case PlayerInputStateFrob.Intention.FrobOrPickup:
                m_allowFrob = true;
                m_allowPickup = true;
                break;
        }

        // Pickup is tried only when there is no frob target, so a frob target wins even when only
        // pickup is allowed, and then nothing happens.
        if (null == frobTarget)
        {
            CheckForPickup();
        }
        else if(m_allowFrob)
        {
            frobTarget.OnFrob(m_owningBodyPlayer);
        }
    }

    public override void TickState(float fDeltaSeconds)
    {
        // No frob is repeated while a creature is carried.
        if(null != m_owningBodyPlayer.GetCarriedCreature())
        {   // not really frobbing
            return;
        }

        if(!m_allowFrob)
        {   // this is state mostly tigger by frob command
            return;
        }

        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();
        FrobbableInterface frobTarget = playerBrain.GetFrobTarget();
        if (null != frobTarget)
        {
            frobTarget.OnFrob(m_owningBodyPlayer);

            // On a target switch, the old target gets EndFrob after the new one has received
            // OnFrob.
            if (frobTarget != m_lastFrobTarget)
            {
                if (null != m_lastFrobTarget)
                {
                    m_lastFrobTarget.EndFrob(m_owningBodyPlayer);
                }

                m_lastFrobTarget = frobTarget;
            }
        }
    }
    public override bool IsStateFinished()
    {
        BrainComponentPlayer brain = m_owningBodyPlayer.GetPlayerBrain();
        FrobbableInterface frobTarget = brain.GetFrobTarget();
        // A missing target, or one that refuses the frob, ends the state whatever the intention;
        // after an entry that only picked up, this holds on the first check.
        if (frobTarget == null || !frobTarget.CanBeFrobbed(m_owningBodyPlayer))
        {
            return true;
        }

        PlayerActionIntention intention = brain.GetPlayerActionIntention();
        if (PlayerActionIntention.FrobOrPickup == intention)
        {
            return false;
        }

        return true;
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        if (null != m_lastFrobTarget)
        {
            m_lastFrobTarget.EndFrob(m_owningBodyPlayer);
            // Cleared so the same target isn't ended twice.
            m_lastFrobTarget = null;
        }
    }

    private void CheckForPickup()
    {
        if (!m_allowPickup)
        {
            return;
        }

        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();
        // Only NPC bodies are picked up; other BodyComponent targets are ignored.
        BodyComponent pickupTarget = playerBrain.GetPickupTarget();
        if (null != pickupTarget)
        {
            BodyComponentNPC pickupNPC = pickupTarget as BodyComponentNPC;
            if (null != pickupNPC)
            {
                m_owningBodyPlayer.PickupNPC(pickupNPC);
            }
        }
    }
}
