/*
 * Plays managed VO one at a time from a FIFO queue. ProgressPendingVO dequeues and starts the next
 * entry only when nothing is current. ProgressCurrentVO updates the current entry until it reports
 * finished, then stops and releases it so the next ProgressPendingVO can move on. Clearing stops
 * the current entry through StopVO, which undoes its synesthesia and subtitles.
 */
using System.Collections.Generic;

public class TMCManagedVOChannel
{
	public TMCManagedVOChannel ()
	{
	}
	
	public void AddManagedVO( TMCManagedVO vo )
	{
		m_pendingVO.Enqueue( vo );
	}
	
	public void ClearAllVO()
	{
		if (null != m_currentlyPlayingVO)
		{
			m_currentlyPlayingVO.StopVO();
			m_currentlyPlayingVO = null;
		}
		m_pendingVO.Clear();
	}
	
	public bool ClearCurrentVO()
	{
		bool hadCurrentVO = (null != m_currentlyPlayingVO);
		if (hadCurrentVO)
		{
			m_currentlyPlayingVO.StopVO();
			m_currentlyPlayingVO = null;
		}
		return hadCurrentVO;
	}
	
	public void ProgressCurrentVO( float deltaSeconds )
	{
		if (null == m_currentlyPlayingVO)
		{
			return;
		}
		
		if (m_currentlyPlayingVO.IsVOInProgress())
		{
			m_currentlyPlayingVO.UpdateVO( deltaSeconds );
		}
		else
		{
			m_currentlyPlayingVO.StopVO();
			m_currentlyPlayingVO = null;
		}
	}
	
	public void ProgressPendingVO()
	{
		if (null != m_currentlyPlayingVO)
		{
			return;
		}
		
		if (m_pendingVO.Count > 0)
		{
			m_currentlyPlayingVO = m_pendingVO.Dequeue();
			// StartVO runs at once here, so m_hasStarted is set, and later UpdateVO calls return
			// without counting down the start delay.
			m_currentlyPlayingVO.StartVO();
		}
	}
	
	public bool HasPendingVO ()
	{
		return (m_pendingVO.Count > 0);
	}
	public bool IsCurrentlyPlayingVO ()
	{
		return (null != m_currentlyPlayingVO);
	}
	public bool IsCueInProgress( SECTR_AudioCue testedCue )
	{
		if (null != m_currentlyPlayingVO)
		{
			TMCManagedVOAudioCue audioCueVO = m_currentlyPlayingVO as TMCManagedVOAudioCue;
			if ((null != audioCueVO) && (testedCue == audioCueVO.m_audioCue))
			{
				return true;
			}	
		}		
		
		// The playing entry is checked first, then every queued one, matching by cue reference.
		// Entries of other subclasses fail the cast and never match.
		m_pendingVOIterator = m_pendingVO.GetEnumerator();
		while (m_pendingVOIterator.MoveNext())
		{
			TMCManagedVOAudioCue audioCueVO = m_pendingVOIterator.Current as TMCManagedVOAudioCue;
			if ((null != audioCueVO) && (testedCue == audioCueVO.m_audioCue))
			{
				return true;
			}	
		}
		
		return false;
	}
	
	public string GetDebugInfoForVOChannel ()
	{
		string result = string.Empty;
		
		if (null != m_currentlyPlayingVO)
		{
			result += "Playing " + m_currentlyPlayingVO.GetDebugInfoForManagedVO();
		}
		else
		{
			result += "Idle";
		}
		
		result += " (" + m_pendingVO.Count.ToString() + " Pending)";
		
		return result;
	}
	
	private Queue<TMCManagedVO> m_pendingVO = new Queue<TMCManagedVO>();
	private Queue<TMCManagedVO>.Enumerator m_pendingVOIterator;
	private TMCManagedVO m_currentlyPlayingVO;
}
