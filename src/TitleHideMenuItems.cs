/*
 * Deactivates the GameObject it sits on whenever DisableMe is invoked.
 */
using UnityEngine;

public class TitleHideMenuItems : MonoBehaviour {

    public void DisableMe()
    {
        gameObject.SetActive(false);
    }
}
