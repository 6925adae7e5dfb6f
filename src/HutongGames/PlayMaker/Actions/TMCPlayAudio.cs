/*
 * Forwards an AudioSource and a delay in seconds to TMCVOManager in a single call when the
 * single-shot action runs.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Play Audio on a target source")]
	public class TMCPlayAudio : TMCSingleShotPlaymakerAction
	{
        [Tooltip("Who to play audio on")]
        [RequiredField]
		public AudioSource source;
		
		[RequiredField]
		[Tooltip("How long to wait afterward")]
        public float delay;

    
		protected override void DoSingleShotResetDerived()
		{
			source = null;
			delay = 0.0f;
		}
		
		protected override void DoSingleShotActionDerived() 
		{
			 TMCVOManager.PlayAudioSourceCAN_WE_DELETE_THIS(source, delay);
		}
	}
}
