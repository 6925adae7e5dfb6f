/*
 * Checks whether a creature's BehaviorComCreature holds a given ally, enemy, movement, action or
 * special entry, stores the answer in BoolToSet and sends one of two FSM events. The inventory
 * type chooses both which component is pulled from m_inventoryPrefab and which Has query runs on
 * the creature. With no prefab set, the query is handed null. The work runs as the derived step of
 * TMCSingleShotPlaymakerAction.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Check if a creature has the specified behavior")]
	public class TMCCheckCreatureBehaviors : TMCSingleShotPlaymakerAction
	{
		
		[RequiredField]
		[CheckForComponent(typeof(BehaviorComCreature))]
		[Tooltip("new Player Goal")]
		public GameObject Creature;
		
		public FsmBool BoolToSet;


        public PlaymakerInventoryType m_InventoryType;
		[Tooltip("Will look for any behavior if empty")]
		public FsmGameObject m_inventoryPrefab;
        [Tooltip("The event to trigger if present")]
		public FsmEvent m_inventoryContainsEvent;
        [Tooltip("The event to trigger if absent")]
		public FsmEvent m_inventoryLackingEvent;

        /// <summary>
        /// Kept as a field but rewritten on every run before it is read: it is cleared when no
        /// prefab is set and overwritten from the prefab otherwise, so nothing carries over between
        /// runs.
        /// </summary>
        MonoBehaviour m_inventoryComponent;

        protected override void DoSingleShotResetDerived()
        {
            Creature = null;
            m_inventoryPrefab = null;
        }

        protected override void DoSingleShotActionDerived()
		{
            bool hasTypeComponent = true;

            bool isPresent = false;
			
			
			// Creature must carry BehaviorComCreature; the Has calls below use the result without
			// a null check.
			BehaviorComCreature creatureBehavior = Creature.GetComponent<BehaviorComCreature>();
			
			
			// inspect specific Behavior only if this BehaviorToAdd GameObject is present
            if (null == m_inventoryPrefab.Value)
            {
				// This flag keeps every case from calling GetComponent on a null prefab.
				hasTypeComponent = false;
                m_inventoryComponent = null;            
            }
			
            switch (m_InventoryType)
            {
                case PlaymakerInventoryType.AllyID:
                {
					if (hasTypeComponent)
					{
						// If the prefab has no GroupID, GetComponent yields null, so HasAlly gets
						// null just as it does when no prefab is set.
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<GroupID>();
					}
                    isPresent = creatureBehavior.HasAlly(m_inventoryComponent as GroupID);
                    break;
                }
                case PlaymakerInventoryType.EnemyID:
                {
					if (hasTypeComponent)
					{
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<GroupID>();
					}
                    isPresent = creatureBehavior.HasEnemy(m_inventoryComponent as GroupID);
                    break;
                }

                case PlaymakerInventoryType.Movement:
                {					
					if (hasTypeComponent)
					{
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<MovementData>();	
					}
                    // The "as" casts only retype the component fetched for the same case; when no
                    // prefab is set they turn the cleared field into a typed null.
                    isPresent = creatureBehavior.HasMovement(m_inventoryComponent as MovementData);
                    break;
                }
                case PlaymakerInventoryType.Action:
                {
                   
					if (hasTypeComponent)
					{
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<ActionData>();	
					}
                    isPresent = creatureBehavior.HasAction(m_inventoryComponent as ActionData);
                    break;
                }
                case PlaymakerInventoryType.Special:
                {
					if (hasTypeComponent)
					{
						m_inventoryComponent = m_inventoryPrefab.Value.GetComponent<SpecialData>();
					}
                    isPresent = creatureBehavior.HasSpecial(m_inventoryComponent as SpecialData);
                    break;
                }
            }

            // The bool is set before the event is sent, so the state that the event leads to reads
            // this check's result.
            if (isPresent)
            {					
                BoolToSet.Value = true;
				Fsm.Event(m_inventoryContainsEvent);
            }
            else
            {
                BoolToSet.Value = false;
				Fsm.Event(m_inventoryLackingEvent);
            }
		}
	}
}
