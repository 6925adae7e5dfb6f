/*
 * Maps point-of-interest notifications from TriggerPOIEvent to one of four FSM events and sends it
 * after an optional real-time delay. A frob is split by who did it: the player or anyone else.
 * Interest claims and releases by NPCs each have their own event. The chosen event is stored in
 * m_pendingEventToTrigger until OnUpdate's countdown fires it.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Your one stop shop for all events that come from a Body")]
	public class TMCListenForPointOfInterestEvents : FsmStateAction
	{
        [Tooltip("The event to trigger when frobbed by the player")]
        public FsmEvent m_playerFrobEvent;
        [Tooltip("The event to trigger when frobbed by an NPC")]
        public FsmEvent m_npcFrobEvent;
        [Tooltip("The event to trigger when NPC claims interest")]
        public FsmEvent m_npcClaimInterestEvent;
        [Tooltip("The event to trigger when NPC relinquishes interest")]
        public FsmEvent m_npcUnclaimInterest;

        [Tooltip("In case you only want this to happen once")]
		public bool m_TriggerOnce = false;
        [Tooltip("In case you want this to happen after some time has passed")]
        public float m_TriggerDelay = 0.0f;

		bool m_hasBeenTriggered = false;
        bool m_countdownActive = false;
        /// <summary>
        /// Holds the event picked at trigger time, so OnUpdate sends exactly the event chosen when
        /// the countdown was armed.
        /// </summary>
        FsmEvent m_pendingEventToTrigger;
        float m_triggerCountdown = -1.0f;
		
		
		public override void Reset()
		{
            m_playerFrobEvent = null;
            m_npcFrobEvent = null;
            m_npcClaimInterestEvent = null;
            m_npcUnclaimInterest = null;

            m_TriggerOnce = false;
            m_TriggerDelay = 0.0f;           
            m_hasBeenTriggered = false;
            m_countdownActive = false;
            m_triggerCountdown = -1.0f;
            m_pendingEventToTrigger = null;
        }
			
		public void TriggerPOIEvent(PlaymakerPointOfInterestEventType poiEventType, BodyComponent frobber)
		{
			if(m_TriggerOnce && m_hasBeenTriggered)
			{
				return;
			}

			// Events that arrive during a pending countdown are dropped, so the pending event
			// cannot be replaced while it waits.
			if (m_countdownActive)
			{
				return;
			}

            switch(poiEventType)
            {
                case PlaymakerPointOfInterestEventType.Frobbed:
                {
                    // Any frobber that is not a BodyComponentPlayer, including null, is routed to
                    // the NPC frob event.
                    if (frobber is BodyComponentPlayer)
                    {
                        m_pendingEventToTrigger = m_playerFrobEvent;
                    }
                    else
                    {
                        m_pendingEventToTrigger = m_npcFrobEvent;
                    }

                    break;
                }
                case PlaymakerPointOfInterestEventType.InterestClaimedByNPC:
                {
                    m_pendingEventToTrigger = m_npcClaimInterestEvent;
                    break;
                }
                case PlaymakerPointOfInterestEventType.InterestUnclaimedByNPC:
                {
                    m_pendingEventToTrigger = m_npcUnclaimInterest;
                    break;
                }
                default:
                {
                    break;
                }
            }

            // Leaving a slot's event unset disables that notification: the null check returns
            // before anything is armed or marked as triggered.
            if(null == m_pendingEventToTrigger)
			{
				return;
			}
			
			
			///-----------------------------------------------------------
			
			if (m_countdownActive)
			{
				return;
			}

			
            m_hasBeenTriggered = true;
			m_countdownActive = true;
			m_triggerCountdown = m_TriggerDelay;
            
			return;
		}
		
		
		public override void OnUpdate()
		{
			if (m_countdownActive == false)
			{
				return;
			}
			
			/// post-trigger countdown done?
			m_triggerCountdown -= UtilityMethods.GetSafeDeltaRealTime();
			
			if ( m_triggerCountdown < 0.0f )
			{
                /// -------- trigger the event         				
                m_countdownActive = false;
                Fsm.Event(m_pendingEventToTrigger);				
			}
		}
	}
}
