/*
 * Switches sets of scene objects on and off when an object tagged Player enters this trigger; a
 * route object switched off here gets marked irrelevant by PatrolRoute's OnDisable.
 */
using UnityEngine;

//!  This is the actual map object that the player actually interacts with
public class PatrolRouteController : MonoBehaviour {

    public GameObject[] m_routesToTurnOn = new GameObject[] { };
    public GameObject[] m_routesToTurnOff = new GameObject[] { };
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            int numRoutesToTurnOn = m_routesToTurnOn.Length;
            for (int i = 0; i < numRoutesToTurnOn; ++i)
            {
                m_routesToTurnOn[i].SetActive(true);
            }

            // Turning off runs after turning on, so an object listed in both arrays ends up
            // inactive.
            int numRoutesToTurnOff = m_routesToTurnOff.Length;
            for (int i = 0; i < numRoutesToTurnOff; ++i)
            {
                m_routesToTurnOff[i].SetActive(false);
            }
        }
    }
}
