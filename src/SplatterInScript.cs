/*
 * Plays a short spread animation on the child mesh's material each time the object is enabled.
 */
using UnityEngine;

public class SplatterInScript : MonoBehaviour
{
    private bool m_splattering;
    private MeshRenderer m_render;
    private float m_splattertime;


    private void Start()
    {
        m_render = GetComponentInChildren<MeshRenderer>();
    }
	
	private void Update()
	{
        if ( m_splattering )
        {
            if ( m_splattertime > 0 )
            {
                // The time counts down from 0.15 against a 0.25 span, so _Spread starts at -0.42
                // and rises to 0; at 0.075 s left it is -0.21.
                m_render.material.SetFloat( "_Spread", Mathf.Lerp( 0, -0.7f, m_splattertime / 0.25f ) );
                m_splattertime -= UtilityMethods.GetSafeDeltaRealTime();
            }
            else
            {
                m_render.material.SetFloat( "_Spread", 0 );
                m_splattering = false;
            }
        }
	}

    private void OnEnable()
    {
        m_splattertime = 0.15f;
        // Every enable restarts the animation from the start.
        m_splattering = true;
    }
}
