/*
 * Shows help text chosen for the current input device, either as a modal dialog that can send a
 * follow-up FSM event when closed or as a timed green pop-up. The text is passed through optional
 * localization first. With AutoDisable, the action shows its text only on its first run.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Display modal help text on screen")]
	public class TMCModalHelp : TMCSingleShotPlaymakerAction
	{
		[Tooltip("Modal help text")]
		[RequiredField]
		public string HelpText;
		
  		public bool AutoDisable = true;
		
		/// <summary>
		/// Cleared after a display when AutoDisable is true. Because Reset does not restore it,
		/// later runs stay silent for the life of this action instance.
		/// </summary>
		bool active = true;
		
		
		[Tooltip("Modal help text if using gamepad")]
		public string HelpText_GamePad;
		
		public float displayTime;
        
        [Tooltip("The event to trigger after the modal dialog is done")]
        public FsmEvent m_postModalDialogEvent;
		
		public bool isModal = true;

        protected override void DoSingleShotResetDerived()
        {
            HelpText = string.Empty;

            m_postModalDialogEvent = null;
        }

        protected override void DoSingleShotActionDerived()
		{
			if (active)
			{
				// An empty gamepad text is replaced by the keyboard text, and the field keeps that
				// copy afterward.
				if (0 == HelpText_GamePad.Length)
				{
					HelpText_GamePad = HelpText;
				}

                bool usingMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();
				string helpToShow = usingMouseAndKeyboard ? HelpText : HelpText_GamePad;
				helpToShow = UtilityMethods.GetOptionallyLocalizedString(helpToShow);
				
				if(isModal)
				{
					MindSpaceUIManager.DisplayModalText(helpToShow, TMCModalDialogueScreen.Purpose.Notification, OnModalDialogueFinished);
				}
				else
				{
					// The pop-up path registers no callback, so m_postModalDialogEvent is never
					// sent for non-modal help.
					GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(helpToShow, displayTime, Color.green, false);
				}
				active = !AutoDisable;
			}
		}

        void OnModalDialogueFinished(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
        {
            // Sent whether the dialog was confirmed or canceled; wasCanceled is not read.
            if (null != m_postModalDialogEvent)
            {
                Fsm.Event(m_postModalDialogEvent);
            }
        }
	}
}
