// Stand-in for SECTR Audio: SECTR_AudioBus, a node of the bus tree keeping volume, mute and pause.
using System.Collections.Generic;
using UnityEngine;

public class SECTR_AudioBus : ScriptableObject
{
    public bool Muted;
    public float UserVolume = 1f;

    private SECTR_AudioBus m_parent;
    private bool m_paused;
    private readonly List<SECTR_AudioBus> m_children = new List<SECTR_AudioBus>();

    public List<SECTR_AudioBus> Children
    {
        get { return m_children; }
    }

    // Setting the parent moves this bus into the parent's Children.
    public SECTR_AudioBus Parent
    {
        get { return m_parent; }
        set
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = value;
            if (m_parent != null)
            {
                m_parent.m_children.Add(this);
            }
        }
    }

    // Cues on a paused bus (or under a paused parent) stay active without their time running.
    public bool Paused
    {
        get { return m_paused; }
        set
        {
            SECTR_AudioSystem.SyncPlaying();
            m_paused = value;
        }
    }
}
