/*
 * PlayMaker action that writes one value to the global mindspace input lock flag.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("CALRERAGameplay")]
    [Tooltip( "Disable/Enable Mindspace Input" )]
    public class CALRERAToggleMindspaceInput : TMCSingleShotPlaymakerAction
    {
        [Tooltip( "Enables if set to false" )]
        public bool DisableMindspaceInput;

        protected override void DoSingleShotResetDerived()
        {
            // Reset defaults to locking; set the field to false to unlock input.
            DisableMindspaceInput = true;
        }

        protected override void DoSingleShotActionDerived()
        {
            MC_GUIInput.bLockMindspaceInput = DisableMindspaceInput;
        }
    }
}
