// Stand-in for SECTR Audio: SECTR_AudioSource, a component that plays its cue at its transform.
using UnityEngine;

public class SECTR_AudioSource : MonoBehaviour
{
    public SECTR_AudioCue Cue;
    public bool Loop;

    private SECTR_AudioCueInstance m_instance;

    public bool IsPlaying
    {
        get { return m_instance.Active; }
    }

    public void Play()
    {
        m_instance.Stop(true);
        m_instance = SECTR_AudioSystem.Play(Cue, transform, Vector3.zero, Loop);
    }

    public void Stop(bool stopImmediately = false)
    {
        m_instance.Stop(stopImmediately);
    }

    void OnDisable()
    {
        m_instance.Stop(true);
    }
}
