/*
 * PlayMaker action that shows a story dialogue line through the screen manager for DisplayTime.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip( "Show dialogue in text box" )]
    [ActionCategory( "CALRERAGameplay" )]
    public class CALRERATextDialogueDisplay : TMCSingleShotPlaymakerAction
    {
        [RequiredField]
        [Tooltip( "text to write" )]
        public string           text;
        public float DisplayTime;

        protected override void DoSingleShotResetDerived()
        {
            text        = string.Empty;
            DisplayTime = 0.0f;
        }

        protected override void DoSingleShotActionDerived()
        {
            // An empty string skips the display, and reset sets text to empty, so an unconfigured
            // action shows nothing.
            if ( text.Length > 0 )
            {
                // Use the localized string associated with the provided key.
                string displayString = UtilityMethods.GetOptionallyLocalizedString( text );
                GlobalManagers.GetInstance().m_screenManager.DisplayStoryDialogue( displayString, DisplayTime );
            }
        }
    }
}
