/*
 * At Start, hides the renderers and lights of every leaf object under the listed roots. Once
 * StartTurningOnObjects is called, a coroutine shows them again one at a time. They come back in
 * depth-first list order, not in random order; only the delay between them is random.
 */
using System.Collections.Generic;
using UnityEngine;


public class RandomActivateRenderersLights : MonoBehaviour
{
    public GameObject[] m_gameObjects;


    private List<GameObject> m_gameObjectList = new List<GameObject>( 128 );


    // Use this for initialization
    private void Start()
    {
        for ( int i = 0; i < m_gameObjects.Length; ++i )
        {
            // The recursion collects only leaves; an object with children is neither collected nor
            // hidden itself.
            ProcessChildrenForList( m_gameObjects[i] );
        }
    }


    public void StartTurningOnObjects()
    {
        // The coroutine is started by name, so the method must keep the name TurnOnRandomly.
        StartCoroutine( "TurnOnRandomly" );
    }


    System.Collections.IEnumerator TurnOnRandomly()
    {
        while ( m_gameObjectList.Count > 0 )
        {
            // While paused the coroutine yields without using up the timer, so the reveals resume
            // where they stopped.
            if ( GlobalManagers.s_isAppExecutionPaused )
            {
                yield return null;
                continue;
            }


            // The delay is 10–20 ms of scaled time, but each object also takes at least two frames
            // because of the yields, so the frame rate sets the real pace.
            float timer = UnityEngine.Random.Range( 0.01f, 0.02f );
            while ( timer > 0 )
            {
                if ( GlobalManagers.s_isAppExecutionPaused )
                {
                    yield return null;
                    continue;
                }


                timer -= UtilityMethods.GetSafeDeltaScaledTime();
                yield return null;
            }


            GameObject go = m_gameObjectList[0];
            if ( go.renderer )
            {
                go.renderer.enabled = true;
            }
            if ( go.light )
            {
                go.light.enabled = true;
            }
            if ( go.collider )
            {
                go.collider.enabled = true;
            }
            // Removing index 0 shifts the list, so the next pass takes the next object in
            // collection order.
            m_gameObjectList.Remove( go );
            yield return null;
        }
    }


    private void ProcessChildrenForList( GameObject go )
    {
        if ( go.transform.childCount > 0 )
        {
            foreach ( Transform t in go.transform )
            {
                ProcessChildrenForList( t.gameObject );
            }
        }
        else
        {
            if ( go.renderer )
            {
                go.renderer.enabled = false;
            }
            if ( go.light )
            {
                go.light.enabled = false;
            }
            m_gameObjectList.Add( go );
        }
    }
}
