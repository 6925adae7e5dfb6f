/*
 * Turns body events delivered through TriggerBodyEvent into a delayed FSM event. The call filters
 * by event type, optional one-shot use and an optional hostility check, then arms a countdown.
 * OnUpdate runs the countdown on real time and sends m_bodyEvent when it drops below zero.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Your one stop shop for all events that come from a Body")]
	public class TMCListenForBodyEvents : FsmStateAction
	{
        [Tooltip("The body event to listen for")]
        public PlaymakerBodyEventType m_bodyEventType;        
		[Tooltip("The event to trigger")]
		public FsmEvent m_bodyEvent;
        [Tooltip("Useful for detecting any defeat of the Hiverqueen via ghost or mindswap or something else")]
        public bool m_TriggerOnlyWhenNonHostile = false;
		[Tooltip("In case you only want this to happen once")]
		public bool m_TriggerOnce = false;
        [Tooltip("In case you want this to happen after some time has passed")]
        public float m_TriggerDelay = 0.0f;

		/// <summary>
		/// m_hasBeenTriggered is set when the countdown is armed, not when it fires, so with
		/// m_TriggerOnce a second call is dropped even while the first is still pending.
		/// </summary>
		bool m_hasBeenTriggered = false;
        bool m_countdownActive = false;
        float m_triggerCountdown = -1.0f;
		
		
		public override void Reset()
		{
            m_bodyEventType = PlaymakerBodyEventType.Frob;
            m_bodyEvent = null;

            m_TriggerOnce = false;
            m_TriggerDelay = 0.0f;
            m_hasBeenTriggered = false;
            m_countdownActive = false;
            m_TriggerOnlyWhenNonHostile = false;
            m_triggerCountdown = -1.0f;

        }
			
		public void TriggerBodyEvent(PlaymakerBodyEventType bodyEventType, BodyComponent body = null)
		{
			if(m_TriggerOnce && m_hasBeenTriggered)
			{
				return;
			}

            if(bodyEventType != m_bodyEventType)
			{
				return;
			}

            if(null == m_bodyEvent)
			{
				return;
			}

            // Ghosted events skip this filter. For other events, an NPC body whose creature
            // behavior reports the player group as an enemy is rejected. A null body, or one that
            // is not an NPC, passes.
            if (m_TriggerOnlyWhenNonHostile && bodyEventType != PlaymakerBodyEventType.Ghosted )
            {                
               BodyComponentNPC bodyNpc = body as BodyComponentNPC;
		        if(null != bodyNpc)
		        {		
                    BehaviorComCreature creatureBehavior = bodyNpc.GetBehaviorCapabilities(true) as BehaviorComCreature;
                    if (creatureBehavior)
                    {                       
                        bool isHostile = false;
                        if(creatureBehavior.IsEnemy(GroupID.ThePlayerID, out isHostile))
                        {
                            return;
                        }                        
                    }
                    
                }
            }

			
			///-----------------------------------------------------------
			
			if (m_countdownActive)
			{
				return;
			}
			
			
            m_hasBeenTriggered = true;
			m_countdownActive = true;
			// With a 0 delay the countdown starts at 0 and fires on the first update whose delta
			// is positive. With a 2.0 delay it fires once more than 2 real seconds have passed.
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
                Fsm.Event(m_bodyEvent);				
			}
		}
	}
}
