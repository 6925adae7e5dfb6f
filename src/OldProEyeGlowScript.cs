/*
 * Drives a character's eye glow and an on-screen waveform from the loudness of audio that is
 * playing. Start swaps the listed shared materials and the corrupt-code material for unique copies
 * and zeroes their effect values. StartGlowing and StartWaveForm then each hand over an
 * AudioSource. On every unpaused frame, Update measures each source's RMS level from 1024 output
 * samples and pushes it into material volumes, light intensities, distortion and a scrub
 * animation. Once a source plays past its last sample, a short linger timer runs out and the
 * source is released; the Stop methods release it at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class OldProEyeGlowScript : MonoBehaviour
{
	#region fields
	/// <summary>
	/// Seconds a source keeps driving effects after playback reaches its end; also reused as the
	/// distortion scale in SetWaveformIntensity.
	/// </summary>
	private const float kPostGlowLinger = 0.25f;		// so the glow can appear for a while after the audio has stopped

	public Material[] Mats;
	/// <summary>
	/// Unique material copies whose _Volume follows the eye audio; Start clears this list, so
	/// materials added through AddGlowMaterial before Start are dropped.
	/// </summary>
	[NonSerialized]
	List<Material> m_replacedMats = new List<Material> ();
	List<Material>.Enumerator m_replacedMatsIterator;
	public Light[] Lights;
	[NonSerialized]
	private Material m_corruptedBehaviorMat;
	[NonSerialized]
	private Material m_corruptedCodeMat;
	// DEBUG!
	private float m_lastEyeIntensity;
	private float m_lastWaveformIntensity;
	private float m_lastWaveformCompletion;
	#endregion

	AudioSource m_audioForGlowingEyes;
	float[] m_samplesForGlowingEyes = new float[1024];
	/// <summary>
	/// Reset to kPostGlowLinger while the eye source plays; it counts down only after the playhead
	/// passes the clip's last sample.
	/// </summary>
	float m_glowingEyesGiveupTimer = 0;
	AudioSource m_audioForWaveform;
	float[] m_samplesForWaveform = new float[1024];
	float m_waveformGiveupTimer = 0;
	Animation m_waveformScrubAnim;
	/// <summary>
	/// Counts down from 0.6 seconds after StartWaveForm; its expiry is what SetWaveformIntensity
	/// receives as doCollapse.
	/// </summary>
	float m_waveformCollapseDelay = 0.6f;
	
	public void Start()
	{
		m_audioForGlowingEyes = null;
		m_audioForWaveform = null;
		m_glowingEyesGiveupTimer = 0;
		m_waveformGiveupTimer = 0;

		m_replacedMats.Clear();
		for( int i = 0; i < Mats.Length; i++ )
		{
			Material replacementMat = FXManager.ReplaceSharedMaterial( Mats[i] );
			m_replacedMats.Add( replacementMat );
			replacementMat.SetFloat("_Brightness", 2.0f );
			replacementMat.SetFloat( "_Volume", 0 );
		}

		if( null != MindSpaceUIManager.s_corruptedElementsLog )
		{
			Transform coverUpTransform = MindSpaceUIManager.s_corruptedElementsLog.transform.FindChild( "CorruptedBehaviorBacking" );
			if( null != coverUpTransform )
			{
				m_corruptedBehaviorMat = coverUpTransform.renderer.material;
				if( null != m_corruptedBehaviorMat )
					m_corruptedBehaviorMat.SetFloat( "_Collapse", 0.0f );
			}
		}

		MindSpaceUIManager.s_CorruptCodeMat = FXManager.ReplaceSharedMaterial( MindSpaceUIManager.s_CorruptCodeMat );
		m_corruptedCodeMat = MindSpaceUIManager.s_CorruptCodeMat;
		if( null != m_corruptedCodeMat )
			m_corruptedCodeMat.SetFloat( "_DistStrength", 0 );
	}

	public void AddGlowMaterial( Material mat )
	{
		// Stored as given, with no unique copy made, so this material's _Volume is written
		// directly.
		m_replacedMats.Add( mat );
	}
	
	void Update()
	{
		if( GlobalManagers.s_isAppExecutionPaused )
			return;

		float effectiveDelta = UtilityMethods.GetSafeDeltaRealTime();
		
		UpdateGlowingEyes( effectiveDelta );
		UpdateWaveform( effectiveDelta );
    }

	void UpdateGlowingEyes( float deltaSeconds )
	{
		if( null == m_audioForGlowingEyes )
			return;
		
		float audioOutput = 0;
		
		if( m_audioForGlowingEyes.isPlaying )
		{
			m_glowingEyesGiveupTimer = kPostGlowLinger;
			audioOutput = GetAudioOutput( m_samplesForGlowingEyes, m_audioForGlowingEyes );
		}
		else if( m_audioForGlowingEyes.timeSamples > m_audioForGlowingEyes.clip.samples - 1 )
		{
			m_glowingEyesGiveupTimer -= deltaSeconds;
		}
		
		if( m_glowingEyesGiveupTimer < 0 )
		{
			SetEyeGlowIntensity( 0 );
			m_audioForGlowingEyes = null;
		}
		else
		{
			SetEyeGlowIntensity( audioOutput );
		}
	}

	void UpdateWaveform( float deltaSeconds )
	{
		if( null == m_audioForWaveform )
			return;
		
		float audioOutput = 0;
		
		if( m_audioForWaveform.isPlaying )
		{
			m_waveformGiveupTimer = kPostGlowLinger;
			audioOutput = GetAudioOutput( m_samplesForWaveform, m_audioForWaveform );
		}
		else if( m_audioForWaveform.timeSamples > m_audioForWaveform.clip.samples - 1 )
		{
			m_waveformGiveupTimer -= deltaSeconds;
		}
		
		// completionRatio is the fraction left: 3 s into a 12 s clip gives 0.75, which
		// SetWaveformIntensity turns back into a scrub time of 0.25.
		SetWaveformIntensity( audioOutput, m_waveformCollapseDelay < 0, m_waveformScrubAnim, (1.0f - m_audioForWaveform.time/m_audioForWaveform.clip.length) );
		m_waveformCollapseDelay -= deltaSeconds;
		
		// The waveform is hidden only after the linger ends, so it keeps updating for about 0.25 s
		// past the clip.
		if( m_waveformGiveupTimer < 0 )
		{
			m_audioForWaveform = null;
			MindSpaceUIManager.s_waveformObject.SetActive( false );
		}
	}

	public void StartGlowing( AudioSource audio )
	{
		m_glowingEyesGiveupTimer = kPostGlowLinger;
		m_audioForGlowingEyes = audio;
	}

	public void StartWaveForm( AudioSource audio )
	{
		m_waveformGiveupTimer = kPostGlowLinger;
		m_audioForWaveform = audio;
		m_waveformCollapseDelay = 0.6f;
		m_waveformScrubAnim = MindSpaceUIManager.s_waveformObject.animation;
		// The Scrub clip is started and then frozen at speed zero, so SetWaveformIntensity sets
		// its time each frame instead of playback moving it.
		m_waveformScrubAnim.Play();
		m_waveformScrubAnim["Scrub"].speed = 0;
		MindSpaceUIManager.s_waveformObject.SetActive( true );
	}

	float GetAudioOutput( float[] samples, AudioSource audioSource )
	{
		audioSource.GetOutputData( samples, 0 );
		float amp = 0;

		int count = samples.Length;
		for( int i = 0; i < count; i++ )
		{
			amp += UtilityMethods.Square( samples[i] );
		}

		// Root mean square of channel 0: if every sample is 0.5, the sum is 256 and the result is
		// sqrt(256/1024) = 0.5.
		amp = Mathf.Sqrt( amp / samples.Length );
		return amp;
	}

	void SetEyeGlowIntensity( float intensity )
	{
		m_lastEyeIntensity = intensity;

		// Only the last null entry seen is removed per call, so several nulls are cleared over
		// successive frames.
		Material toDeleteFirst = null;
		Material currentMat;
		m_replacedMatsIterator = m_replacedMats.GetEnumerator();
		while( m_replacedMatsIterator.MoveNext() )
		{
			currentMat = m_replacedMatsIterator.Current;
			if( null == currentMat )
			{
				toDeleteFirst = currentMat;
			}
			else
			{
				// An RMS of 0.5 gives _Volume 100, and the lights below get 40 times the level,
				// which is 20.
				currentMat.SetFloat( "_Volume", intensity * 200 );
			}
		}

		if( null != toDeleteFirst )
		{
			m_replacedMats.Remove( toDeleteFirst );
		}

		int count = Lights.Length;
		for( int i = 0; i < count; i++ )
		{
			Light current = Lights[i];
			if( null != current )
				current.intensity = intensity * 40;
		}
	}
	
	void SetWaveformIntensity( float intensity, bool doCollapse, Animation scrubAnim, float completionRatio )
	{
		m_lastWaveformIntensity = intensity;
		m_lastWaveformCompletion = completionRatio;

		MindSpaceUIManager.s_waveformObject.renderer.material.SetFloat( "_Volume", intensity * 100 );
		m_corruptedCodeMat.SetFloat( "_DistStrength", intensity * kPostGlowLinger );

		scrubAnim[ "Scrub" ].time = Mathf.Lerp( 1, 0, completionRatio );
	}

	public void StopGlowingEyes()
	{
		SetEyeGlowIntensity( 0 );
		m_audioForGlowingEyes = null;
	}
	
	public void StopWaveform()
	{
		MindSpaceUIManager.s_waveformObject.SetActive( false );
		m_audioForWaveform = null;
	}

	public string GetGlowingDebugInfo()
	{
		string retVal = string.Empty;

		if( null != m_audioForGlowingEyes )
		{
			retVal += "\tEyes: " + m_audioForGlowingEyes.clip.name + ' ' + m_lastEyeIntensity.ToString( "0.00" ) + "\n";
		}

		if( null != m_audioForWaveform )
		{
			retVal += "\tWaveform: " + m_audioForWaveform.clip.name + ' ' + m_lastWaveformIntensity.ToString( "0.00" ) + " (" + (100.0f * m_lastWaveformCompletion).ToString( "0.0" ) + "%)\n";
		}

		return retVal;
	}
}
