/*
 * Deactivates each listed object at Start. Once StartTurningOnObjects is called, it reactivates
 * them one per step in array order after random 10–100 ms scaled-time delays, waiting out app
 * pauses without advancing the timer.
 */
using System.Collections.Generic;
using UnityEngine;


public class RandomlyActivateGameObjects : MonoBehaviour
{
    public GameObject[] m_gameObjects;


    private List<GameObject> m_gameObjectList = new List<GameObject>( 128 );


    // Use this for initialization
    private void Start()
    {
        for ( int i = 0; i < m_gameObjects.Length; ++i )
        {
            ProcessChildrenForList( m_gameObjects[i] );
        }
    }


    public void StartTurningOnObjects()
    {
        StartCoroutine( "TurnOnRandomly" );
    }


    System.Collections.IEnumerator TurnOnRandomly()
    {
        while ( m_gameObjectList.Count > 0 )
        {
            if ( GlobalManagers.s_isAppExecutionPaused )
            {
                yield return null;
                continue;
            }


            // Each step also lasts at least two frames because of the yields, so very short delays
            // are limited by the frame rate.
            float timer = UnityEngine.Random.Range( 0.01f, 0.1f );
            while ( timer > 0 )
            {
                if ( GlobalManagers.s_isAppExecutionPaused  )
                {
                    yield return null;
                    continue;
                }


                timer -= UtilityMethods.GetSafeDeltaScaledTime();
                yield return null;
            }


            GameObject go = m_gameObjectList[0];
            // Reactivating brings back the object and its children together.
            go.SetActive( true );
            m_gameObjectList.Remove( go );
            yield return null;
        }
    }


    private void ProcessChildrenForList( GameObject go )
    {
            // Only the object itself is collected; deactivating it also hides its whole hierarchy.
            m_gameObjectList.Add( go );
            go.SetActive( false );
    }
}
