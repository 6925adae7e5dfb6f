/*
 * Damages each body that enters this trigger once on entry and then every kDamageRate seconds of
 * scaled time while the volume is active and the world is not paused. Bodies leave the list on
 * trigger exit, or when they are found destroyed or with a disabled collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageVolume : MonoBehaviour 
{
         const float kDamageRate = 0.25f;

	public DamageType localDamageType;
	public bool m_volumeActive = true;

	[SerializeField] private int DamageAmount = 100;

    [System.NonSerialized] private List<BodyComponent> m_BodiesToDamage = new List<BodyComponent>(8);
    [System.NonSerialized] private List<BodyComponent>.Enumerator m_BodiesToDamageEnumerator;
    [System.NonSerialized] private float m_timeBeforeNextDamage;

    public void ActivateDamageVolume(bool bActive)
    {m_volumeActive = bActive;}

    private void Update()
    {
        if (!m_volumeActive){ return; }
        if (WorldManager.s_isWorldSimulationPaused){ return; }
        if (m_BodiesToDamage.Count == 0){ return; }

        // Adding kDamageRate back instead of resetting keeps a steady cadence, and at most one
        // damage pass runs per frame even after a long frame.
        m_timeBeforeNextDamage -= UtilityMethods.GetSafeDeltaScaledTime();
        if( m_timeBeforeNextDamage <= 0.0f )
        {
            m_timeBeforeNextDamage += kDamageRate;

            m_BodiesToDamageEnumerator = m_BodiesToDamage.GetEnumerator();
            while( m_BodiesToDamageEnumerator.MoveNext() )
            {
                BodyComponent bodyToDamage = m_BodiesToDamageEnumerator.Current;

                if( (null == bodyToDamage) || (null == bodyToDamage.collider) || (bodyToDamage.collider.enabled == false) )
                {
                    // Removing during enumeration invalidates the enumerator, so the pass stops
                    // here: one stale body is dropped per tick, and bodies after it go undamaged
                    // this tick.
                    m_BodiesToDamage.Remove( bodyToDamage );
                    break;
                }

                bodyToDamage.TakeDamage( DamageAmount, null, localDamageType, Vector3.zero, 0f );
            }
        } 
    }

	protected virtual void OnTriggerEnter(Collider victim) 
	{
        BodyComponent body = victim.GetComponent<BodyComponent>();
        if (body)
        {
            if (m_BodiesToDamage.Contains(body)){ return; }
            if( m_BodiesToDamage.Count == 0 )
            {
                // The first body restarts the timer, so its second hit lands a full 0.25 s after
                // its entry hit.
                m_timeBeforeNextDamage = kDamageRate;
            }

            m_BodiesToDamage.Add( body );

            // Bodies are tracked even while the volume is inactive, so reactivating it resumes
            // ticking without anyone needing to re-enter.
            if( m_volumeActive )
            {
                body.TakeDamage( DamageAmount, null, localDamageType, Vector3.zero, 0f );
            }
        }
	}

    protected virtual void OnTriggerExit(Collider victim)
    {
        BodyComponent body = victim.GetComponent<BodyComponent>();
        if( body )
        {
            m_BodiesToDamage.Remove( body );
        }
    }
}
