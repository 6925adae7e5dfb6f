/*
 * Plays a SECTR audio cue at SoundPlacement, or at the FSM owner when that is blank. Non-VO cues
 * go straight to SECTR_AudioSystem at a position. VO cues go through TMCVOManager, either
 * immediately or by the regular call, with delay and eye-glow settings.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("TMCGameplay")]
	[Tooltip("Play Audio on a target source")]
	public class TMCPlayAudioCue : TMCSingleShotPlaymakerAction
	{
        [Tooltip("If blank, the sound will play at owner's loaction")]
        public GameObject SoundPlacement;

        [Tooltip("Which cue to play")]
        [RequiredField]
		public SECTR_AudioCue AudioCue;
		

		[RequiredField]
		[Tooltip("How long to wait afterward")]
        public float delay;

        [Tooltip("Whether to cause pro's eyes to glow")]
        public GlowAudio GlowProsEyes;

        public bool PlayImmediately = false;
        public bool isVO = true;

        protected override void DoSingleShotResetDerived()
        {
            SoundPlacement = null;
            AudioCue = null;
            delay = 0.0f;
            GlowProsEyes = GlowAudio.None;
            PlayImmediately = false;
            isVO = true;
        }
		
		protected override void DoSingleShotActionDerived() 
		{
            if(null == AudioCue)
            {
                return;
            }

            // Placement falls back to the owner's transform, which assumes the owner is a
            // GameObject.
            Transform placementTransform = (null == SoundPlacement ? (this.Owner as GameObject).transform : SoundPlacement.transform);
            // isVO is checked first, so PlayImmediately has no effect on non-VO cues. On that path
            // the cue is played at a fixed position, and neither delay nor GlowProsEyes is used.
            if (false == isVO)
            {
                SECTR_AudioSystem.Play(AudioCue, placementTransform.position);
            }
            else if (PlayImmediately)
            {
                TMCVOManager.PlayAudioCueImmediate(AudioCue, placementTransform, delay, GlowProsEyes);
            }
            else
            {
                TMCVOManager.PlayAudioCue(AudioCue, placementTransform, delay, GlowProsEyes);
            }
		}
	}
}
