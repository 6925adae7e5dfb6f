/*
 * Drives an existing Unity AudioSource directly. Starting plays it and returns that same source
 * for synesthesia, stopping stops it, and the VO counts as finished once isPlaying is false.
 */
using System.Collections.Generic;

public class TMCManagedVOAudioSource : TMCManagedVO
{
	public TMCManagedVOAudioSource(  UnityEngine.AudioSource audioSource, 
									float startDelay, 
									UnityEngine.Transform parentTransform,
									GlowAudio synesthesia,
									List<TMCSubtitleEntry> subtitleEntries,
									EffectiveStartDelegate onPlayDelegate  ) :
	base( startDelay, parentTransform, synesthesia, subtitleEntries, onPlayDelegate )
	{
		m_audioSource = audioSource;
	}
	protected override UnityEngine.AudioSource StartVODerived()
	{
		m_audioSource.Play();
		return m_audioSource;
	}
	protected override void StopVODerived()
	{
		m_audioSource.Stop();
	}
	protected override bool IsVOInProgressDerived()
	{
		return m_audioSource.isPlaying;
	}
	public readonly UnityEngine.AudioSource m_audioSource;
}
