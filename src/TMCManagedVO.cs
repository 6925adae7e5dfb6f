/*
 * Base for one managed voice-over clip. It waits out a start delay, and then a subclass starts the
 * real audio and hands back an AudioSource. This class passes that source to the VO manager for
 * synesthesia and registers any subtitles with the screen manager. Until the clip starts,
 * IsVOInProgress reports true, so an owner keeps polling it. After that the subclass decides.
 */
using System.Collections.Generic;
public abstract class TMCManagedVO
{
	protected TMCManagedVO( float startDelay, 
							UnityEngine.Transform parentTransform, 
							GlowAudio synesthesia, 
							List<TMCSubtitleEntry> subtitleEntries,
							EffectiveStartDelegate onPlayDelegate)
	{
		m_startDelay = startDelay;
		m_parentTransform = parentTransform;
		m_synesthesia = synesthesia;
		m_subtitleEntries = subtitleEntries;
		m_hasStarted = false;
		m_onPlayDelegate = onPlayDelegate;
	}
	
	public void StartVO()
	{
		GlobalManagers gms = GlobalManagers.GetInstance();
		m_sourceOfSynesthesia = StartVODerived();
		
		// callback
		if (null != m_onPlayDelegate)
		{
			// The delegate is cleared before it is invoked, so it fires at most once, even if the
			// callback leads back into StartVO.
			EffectiveStartDelegate callback = m_onPlayDelegate;
			m_onPlayDelegate = null;
			callback();
		}
		
		if (null != m_sourceOfSynesthesia)
		{
			gms.m_VOManager.StartSynesthesia( m_sourceOfSynesthesia, m_synesthesia );
		}
		if (null != m_subtitleEntries)
		{
			gms.m_screenManager.SetSubtitleEntriesForVO( this, m_subtitleEntries );
		}
		m_hasStarted = true;
	}
	
	public void StopVO()
	{
		// The subclass stop runs only after a start. Synesthesia is skipped too, because its
		// source is still null, but subtitles are ended whenever entries exist.
		if (m_hasStarted)
		{
			StopVODerived();
		}
		GlobalManagers gms = GlobalManagers.GetInstance();
		if (null != m_sourceOfSynesthesia)
		{
			gms.m_VOManager.StopSynesthesia( m_sourceOfSynesthesia, m_synesthesia );
		}
		if (null != m_subtitleEntries)
		{
			gms.m_screenManager.EndSubtitles( this );
		}
	}
	
	public void UpdateVO( float deltaSeconds )
	{
		if( m_hasStarted)
		{
			return;
		}
		
		// The clip starts on the first update that pushes the delay below zero: 0.5 with steps of
		// 0.2 gives 0.3, 0.1, then -0.1, so the third call starts it.
		m_startDelay -= deltaSeconds;
		if (m_startDelay < 0.0f)
		{
			StartVO();
		}
	}
	
	public bool IsVOInProgress()
	{
		if (!m_hasStarted)
			return true;	// yes, it's in progress
		else
			return IsVOInProgressDerived();
	}

	public string GetDebugInfoForManagedVO ()
	{
		string result = (null == m_sourceOfSynesthesia) ? "Unknown Audio" : ("'" + m_sourceOfSynesthesia.clip.name + "'");
		return result; 	
	}
	
	protected abstract UnityEngine.AudioSource StartVODerived();
	protected abstract void StopVODerived();
	protected abstract bool IsVOInProgressDerived();
	private float m_startDelay;
	protected readonly UnityEngine.Transform m_parentTransform;
	public readonly GlowAudio m_synesthesia;
	private readonly List<TMCSubtitleEntry> m_subtitleEntries;
	private bool m_hasStarted;
	protected UnityEngine.AudioSource m_sourceOfSynesthesia;
	private EffectiveStartDelegate m_onPlayDelegate;
}
