/*
 * Plays a SECTR audio cue under the parent transform at its local origin, and exposes the cue's
 * AudioSource as the source of synesthesia.
 */
using System.Collections.Generic;

public class TMCManagedVOAudioCue : TMCManagedVO
{
	public TMCManagedVOAudioCue( SECTR_AudioCue audioCue, 
								float startDelay, 
								UnityEngine.Transform parentTransform, 
								GlowAudio synesthesia, 
								List<TMCSubtitleEntry> subtitleEntries,
								EffectiveStartDelegate onPlayDelegate ) : 
	base( startDelay, parentTransform, synesthesia, subtitleEntries, onPlayDelegate )
	{
		m_audioCue = audioCue;
	}
	protected override UnityEngine.AudioSource StartVODerived()
	{
		m_audioCueInstance = SECTR_AudioSystem.Play( m_audioCue, m_parentTransform, UnityEngine.Vector3.zero, false );
		// The instance must be active right after Play, because IsVOInProgressDerived reports the
		// VO finished as soon as Active is false.
		UtilityMethods.Assert(m_audioCueInstance.Active, "Somehow SECTR_AudioSystem.Play started audio without setting its SECTR_AudioCueInstance to Active :(");
		UnityEngine.AudioSource sourceOfSynesthesia = m_audioCueInstance.GetSource();
		return sourceOfSynesthesia;
	}
	protected override void StopVODerived()
	{
		m_audioCueInstance.Stop(true);
	}
	protected override bool IsVOInProgressDerived()
	{
		return m_audioCueInstance.Active;
	}
	
	/// <summary>
	/// This field is public so a channel can find playing or queued VO by cue reference.
	/// </summary>
	public readonly SECTR_AudioCue m_audioCue;
	private SECTR_AudioCueInstance m_audioCueInstance;
}
