/*
 * Replays a sibling SECTR_AudioSource after a random pause between the minimum and maximum
 * interval.
 */
using UnityEngine;

public class RandomPlayInterval : MonoBehaviour {

    public float m_minTimeInterval = 0;
    public float m_maxTimeInterval = 1;
    SECTR_AudioSource m_audioSource;
    float m_waitTimer;

    void Start()
    {
        m_audioSource = GetComponent<SECTR_AudioSource>();
    }

    void Update()
    {
        if (m_audioSource.IsPlaying)
        {
            return;
        }

        // The countdown only runs while nothing plays, so each pause starts after the clip ends;
        // the timer begins at zero, so the first Update plays at once.
        if (m_waitTimer > 0)
        {
            m_waitTimer -= UtilityMethods.GetSafeDeltaScaledTime();
        }
        else
        {
            m_audioSource.Play();
            m_waitTimer = UnityEngine.Random.Range(m_minTimeInterval, m_maxTimeInterval);
        }
    }
}
