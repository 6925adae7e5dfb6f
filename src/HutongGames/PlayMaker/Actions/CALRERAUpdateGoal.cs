/*
 * PlayMaker action that sets the player's goal in WorldManager after resolving the text through
 * GetOptionallyLocalizedString.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory( "CALRERAGameplay" )]
    [Tooltip( "Set the player's current goal" )]
    public class CALRERAUpdateGoal : TMCSingleShotPlaymakerAction
    {
        [RequiredField]
        [Tooltip( "new Player Goal" )]
        public string               Goal;

        protected override void DoSingleShotResetDerived()
        {
            // The goal is set once by default.
            m_TriggerOnce       = true;
            Goal                = string.Empty;
        }

        protected override void DoSingleShotActionDerived()
        {
            WorldManager.SetGoal( UtilityMethods.GetOptionallyLocalizedString( Goal ) );
        }
    }
}
