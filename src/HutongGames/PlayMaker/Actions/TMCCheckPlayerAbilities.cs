/*
 * Reads one player ability flag, chosen by abilityToCheck, writes it to BoolToSet and sends the
 * matching present or absent FSM event. Most flags come from WorldManager.s_playerInventory. The
 * map flag comes from MapManager instead.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Check if the player has an ability")]
	public class TMCCheckPlayerAbilities : TMCSingleShotPlaymakerAction
	{
		
		[RequiredField]
		[CheckForComponent(typeof(BehaviorComCreature))]
		[Tooltip("new Player Goal")]
		public FsmBool BoolToSet;
		
		public PlayerAbilitiesEnum abilityToCheck;

        [Tooltip("The event to trigger if present")]
		public FsmEvent m_inventoryContainsEvent;
        [Tooltip("The event to trigger if absent")]
		public FsmEvent m_inventoryLackingEvent;



        protected override void DoSingleShotResetDerived()
        {
        }

        protected override void DoSingleShotActionDerived()
		{

            bool isPresent = false;
			
			
			// The inventory is read from a static on WorldManager and is not null-checked, so it
			// must already be set when this action runs.
			BehaviorInventoryPlayer playerInventory = WorldManager.s_playerInventory;
			
            switch (abilityToCheck)
            {
                // Each enum value maps to one inventory field whose name differs from the enum
                // name: PlaceTraps reads m_playerCanSpray and HasTrappedSelf reads
                // m_playerInventoryEnabled. The mapping is kept exactly as written.
                case PlayerAbilitiesEnum.PlayerCanPlaceTraps:
                {
                    isPresent = playerInventory.m_playerCanSpray;					
                    break;
                }
                case PlayerAbilitiesEnum.PlayerCanSeeGhosts:
                {
                    isPresent = playerInventory.m_playerCanSeeGhosts;				
                    break;
                }
                case PlayerAbilitiesEnum.PlayerHasMap:
                {
                    // This case does not touch playerInventory; it reads the static map-access
                    // flag.
                    isPresent = MapManager.s_CanAccessMap;				
                    break;
                }

                case PlayerAbilitiesEnum.PlayerHasWaypointTool:
                {
                    isPresent = playerInventory.m_playerHasWaypointTool;
                    break;
                }
                case PlayerAbilitiesEnum.PlayerHasTrappedSelf:
                {
                    isPresent = playerInventory.m_playerInventoryEnabled;				
                    break;
                }
            }

            // BoolToSet is written before the event fires, as in the creature check.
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
