/*
 * Listens for inventory additions and removals reported through TriggerInventoryModified and sends
 * an add or remove FSM event after an optional real-time delay. OnEnter first resolves an optional
 * filter component from m_inventoryPrefab. Each report must then pass a category check, that
 * component-type filter and a check that the needed event is set. A passing report records whether
 * it was an add and arms the countdown that OnUpdate runs.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Your one stop shop for all events that affect Inventory")]
	public class TMCListenForInventoryEvents : FsmStateAction
	{
        [Tooltip("What category to listen for. The player will catch AllyID and EnemyID in the same way")]
        public PlaymakerInventoryType m_InventoryType;
        [Tooltip("groupID, MovementData, ActionData, or SpecialData to listen for. Leaving this blank makes it listen for ANY of these inventory objects")]
        public FsmGameObject m_inventoryPrefab;
		
        [Tooltip("The event to trigger upon Add")]
		public FsmEvent m_inventoryAddEvent;
        [Tooltip("The event to trigger upon Remove")]
		public FsmEvent m_inventoryRemoveEvent;
		
		[Tooltip("In case you only want this to happen once")]
		public bool m_TriggerOnce = false;
        [Tooltip("In case you want this to happen after some time has passed")]
        public float m_TriggerDelay = 0.0f;
		
		/// <summary>
		/// The filter component from the prefab; null means any component of the category is
		/// accepted.
		/// </summary>
		MonoBehaviour m_inventoryComponent;
		bool m_hasBeenTriggered = false;
        bool m_countdownActive = false;
        float m_triggerCountdown = -1.0f;
		
		/// <summary>
		/// Remembers the direction of the last accepted report, so OnUpdate knows which event to
		/// send.
		/// </summary>
		bool m_added = false;
		
		
		public override void Reset()
		{
			m_inventoryPrefab = null;
            m_InventoryType = PlaymakerInventoryType.AllyID;
            m_inventoryAddEvent = null;
            m_inventoryRemoveEvent = null;

            m_TriggerOnce = false;
            m_TriggerDelay = 0.0f;

			m_inventoryComponent = null;
            m_hasBeenTriggered = false;
            m_countdownActive = false;
            m_triggerCountdown = -1.0f;
        }
		
		public override void OnEnter() 
		{		
			// The filter is rebuilt each time the state is entered, so changes to the prefab
			// variable take effect on the next entry.
			if (null == m_inventoryPrefab.Value)
            {
				
                m_inventoryComponent = null;            
            }
			else
			{
				switch (m_InventoryType)
				{
	                case PlaymakerInventoryType.AllyID:
					case PlaymakerInventoryType.EnemyID:
	                {
						// Ally and enemy both filter on GroupID. A prefab lacking the wanted
						// component leaves the filter null, which accepts everything in the
						// category.
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<GroupID>();
	                    break;
	                }
	                case PlaymakerInventoryType.Movement:
	                {					
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<MovementData>();	
	                    break;
	                }
	                case PlaymakerInventoryType.Action:
	                {                   
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<ActionData>();	
	                    break;
	                }
	                case PlaymakerInventoryType.Special:
	                {
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<SpecialData>();
	                    break;
	                }
	            }
			}
		}
			
		public void TriggerInventoryModified(MonoBehaviour prefabComponent, PlaymakerInventoryType inventoryType, bool bAdded, bool isPlayer)
		{
			if(m_TriggerOnce && m_hasBeenTriggered)
			{
				return;
			}

			// For player reports, Ally and Enemy count as one category: a listener set to either
			// accepts reports of both. Other categories, and all non-player reports, need an exact
			// type match.
			if (isPlayer)
			{
				if (m_InventoryType != PlaymakerInventoryType.AllyID
					&& m_InventoryType != PlaymakerInventoryType.EnemyID)
				{
					if (m_InventoryType != inventoryType)
					{
						return;
					}
				}
				else
				{
					if (!(PlaymakerInventoryType.AllyID == inventoryType || PlaymakerInventoryType.EnemyID == inventoryType))
					{
						return;
					}
				}
            }
			else
			{
				if (m_InventoryType != inventoryType)
				{
					return;
				}
			}
			
			if (null != m_inventoryComponent)
			{
				// Only the runtime component types are compared, not the instances.
				// prefabComponent must be non-null whenever a filter is set, or GetType throws.
				if (m_inventoryComponent.GetType() != prefabComponent.GetType())
				{
					return;
				}
			}
			
			
			// A report is rejected if the event for its direction is unset, so it cannot consume a
			// TriggerOnce or overwrite a pending report.
			if (bAdded)
			{
				if (null == m_inventoryAddEvent)
				{
					return;
				}
			}
			else
			{
				if (null == m_inventoryRemoveEvent)
				{
					return;
				}
			}
			
			
			///-----------------------------------------------------------
			
			
            m_hasBeenTriggered = true;
			// There is no guard for a pending countdown. Example: an add followed by a remove
			// within the delay overwrites m_added and restarts the countdown, so only the remove
			// event fires.
			m_added = bAdded;

			m_countdownActive = true;
			m_triggerCountdown = m_TriggerDelay;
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

				// Only one of the two events is sent per countdown, chosen by the most recent
				// accepted report.
				if (m_added)
				{
					Fsm.Event(m_inventoryAddEvent);
				}
				else 
				{
					Fsm.Event(m_inventoryRemoveEvent);
				}			
			}
		}
	}
}
