using System;
using UnityEngine;

[Serializable]
public class CreatureBark
{
    [SerializeField]
    private SECTR_AudioCue m_barkCue;

    public readonly BarkPriority m_barkPriority;

    private SECTR_AudioCueInstance m_barkInstance;

    /// <summary>
    /// Priority is readonly, fixed when the bark is created.
    /// </summary>
    public CreatureBark( BarkPriority barkPriority )
    {
        m_barkPriority = barkPriority;
    }

    public bool IsBarkPlaying()
    {
        // SECTR_AudioCueInstance is a value; before any play it is the default, which reports
        // inactive.
        return m_barkInstance.Active;
    }

    public bool HasValidBark()
    {
        return ( null != m_barkCue );
    }

    public void StopBark()
    {
        m_barkInstance.Stop( true );
    }

    public void PlayBark( Transform barkSource ) // Source object irrelevant due to mono cue being played. Should probably still be used.
    {
        if ( null == m_barkCue )
        {
            return;
        }

        // Restarting the same bark cuts its earlier instance first so only one plays.
        if ( m_barkInstance.Active )
        {
            m_barkInstance.Stop( true );
        }

        m_barkInstance = SECTR_AudioSystem.Play( m_barkCue, barkSource, Vector3.zero, false );
    }

}

public class CreatureVoice  {

    /// <summary>
    /// Array sizes assume BarkPriority values run 0..N-1 with no gaps, since inhibitors are indexed
    /// by the cast enum.
    /// </summary>
    private static int s_NumBarkPriorities = Enum.GetValues( typeof( BarkPriority ) ).Length;

    private CreatureBark m_currentBark;
    private BodyComponentNPC m_barkSource;
    private bool m_isBarking = false;

    // Inhibitors last on for a predetermined amount of time from the last inhibition request.
    private float[] m_barkInhibitors = new float[s_NumBarkPriorities];

    public CreatureVoice( BodyComponentNPC barkSource )
    {
        m_barkSource = barkSource;
        for ( int barkPriorityIndex = 0; barkPriorityIndex < s_NumBarkPriorities; barkPriorityIndex++ )
        {
            m_barkInhibitors[barkPriorityIndex] = -1f; // Negative 1 = not inhibiting in this context.
        }
    }

    // Stops bark from playing if the native component is destroyed or otherwise shutdown.
    public void OnCreatureVoiceShutdown()
    {
        // could be animations still using this function, so do a broad check.
        if ( null != m_currentBark )
        {
            m_currentBark.StopBark();
        }
    }

    public bool IsBarking()
    {
        return m_isBarking;
    }

    public void UpdateCreatureVoiceLogic( float deltaSeconds )
    {
        // Handle native creature death.
        if ( !m_barkSource.WasAliveAndWellLastFrame() || !m_barkSource.IsSentient() )
        {
            // A dead or non-sentient creature drops all inhibitions, so it starts clean if it
            // becomes sentient again.
            for ( int barkPriorityIndex = 0; barkPriorityIndex < s_NumBarkPriorities; barkPriorityIndex++ )
            {
                m_barkInhibitors[barkPriorityIndex] = -1f;
            }
            return;
        }

        m_isBarking = ( null != m_currentBark ) && m_currentBark.IsBarkPlaying();

        // Inhibition only counts down while silent, so a long bark extends the effective block.
        if ( !m_isBarking ) // If the bark is not playing anymore, do inhibition update.
        {
            for ( int barkPriorityIndex = 0; barkPriorityIndex < s_NumBarkPriorities; barkPriorityIndex++ )
            {
                // Timers keep going negative without a floor; any value at or below zero means not
                // inhibiting.
                m_barkInhibitors[barkPriorityIndex] -= deltaSeconds;
            }
        }
    }

    // Blocks barks of the same priority from being played.
    public void InhibitBarks( BarkPriority bp, float secondsOfInhibition )
    {
        // Always overwrite whatever inhibition is currently in place.
        m_barkInhibitors[(int)bp] = secondsOfInhibition;
    }

    // The only call required after an instance of a CreatureBark is created.
    public bool AttemptBark( CreatureBark intendedBark )
    {
        if ( !intendedBark.HasValidBark() )
        {
            return false;
        }

        if ( !m_barkSource.IsSentient() ) // Shouldn't be able to make noise anyway.
        {
            return false;
        }

        BarkPriority barkPriority = intendedBark.m_barkPriority;

        // Don't interrupt things like melee sounds or emotions sounds with searching or spooked sounds.
        if ( m_barkInhibitors[(int)barkPriority] > 0.0f )
        {
            return false;
        }

        // If the bark is currently playing and has a higher priority than the intended bark, don't take any actions.
        if ( m_isBarking )
        {
            // Higher enum values win; an equal priority never interrupts the current bark.
            if ( m_currentBark.m_barkPriority < barkPriority )
            {
                m_currentBark.StopBark(); // If the current bark has lower priority than the new bark, stop.
            }
            else
            {
                return false;
            }
        }

        intendedBark.PlayBark( m_barkSource.transform );

        // Stored even if the cue failed to start; the next update then reports not barking.
        m_currentBark = intendedBark;

        return true;
    }

}
