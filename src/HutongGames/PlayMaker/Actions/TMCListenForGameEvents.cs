/*
 * Relays global game events delivered through TriggerGameEvent to an FSM event after an optional
 * real-time delay. It uses the same arm-then-count-down pattern as the body event listener.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Your one stop shop for all events that have to do with the Game's global state")]
	public class TMCListenForGameEvents : FsmStateAction
	{
        [Tooltip("What game event category to listen for. Note that RestoredFromSave gets called from any state, not just when it is on the active state")]
        public PlaymakerGameEventType m_gameEventType;
		[Tooltip("The event to trigger upon detecting this game event")]
		public FsmEvent m_eventToTrigger;
		[Tooltip("In case you only want this to happen once")]
		public bool m_TriggerOnce = false;
        [Tooltip("In case you want this to happen after some time has passed")]
        public float m_TriggerDelay = 0.0f;
		
		bool m_hasBeenTriggered = false;
        bool m_countdownActive = false;
        float m_triggerCountdown = -1.0f;
		
		
		public override void Reset()
		{
			m_gameEventType = PlaymakerGameEventType.RestoredFromSaveFile;
            m_eventToTrigger = null;

            m_TriggerOnce = false;
            m_TriggerDelay = 0.0f;
            m_hasBeenTriggered = false;
            m_countdownActive = false;
            m_triggerCountdown = -1.0f;
        }
			
		/// <summary>
		/// Unlike the body listener, there is no guard for a countdown already running. A matching
		/// call during the wait resets the countdown to the full m_TriggerDelay, unless
		/// m_TriggerOnce has already blocked it.
		/// </summary>
		public void TriggerGameEvent(PlaymakerGameEventType gameEventType)
		{
			if(null == m_eventToTrigger)
			{
				return;
			}
			else if(gameEventType != m_gameEventType)
			{
				return;
			}
			else if(m_TriggerOnce && m_hasBeenTriggered)
			{
				return;
			}
			
			
			///-----------------------------------------------------------
			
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
                Fsm.Event(m_eventToTrigger);
			}
		}
	}
}
