/*
 * Holds a SECTR audio source and a private bus list; Start is empty.
 */
using UnityEngine;
using System.Collections.Generic;
public class SectrAudioTest : MonoBehaviour 
{
    public SECTR_AudioSource m_source;
    private List<SECTR_AudioBus> m_busses;

    void Start()
    {
    }
}
