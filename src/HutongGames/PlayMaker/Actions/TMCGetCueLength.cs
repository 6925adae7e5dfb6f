/*
 * Writes the longest clip length of a SECTR audio cue into an FSM float and finishes at once. It
 * runs on every state entry because it uses the plain FsmStateAction OnEnter.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Play Audio on a target source")]
	public class TMCGetCueLength : FsmStateAction
	{
        [Tooltip("Cue")]
        [RequiredField]
		public SECTR_AudioCue AudioCue;
		
				
		[RequiredField]
        [UIHint(UIHint.Variable)]
		[Tooltip("Store length")]
        public FsmFloat CueLength;

    
		public override void Reset()
		{
			AudioCue = null;
            CueLength = 0.0f;
		}
		
		public override void OnEnter() 
		{
            CueLength.Value = AudioCue.MaxClipLength();
			// Finish right after the write, so the state does not keep this action running.
			Finish();
		}
	}
}
