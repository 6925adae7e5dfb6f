using UnityEngine;

/// <summary>
/// Class for manipulating Coda's mocap system from external scripting.
/// </summary>
public class CodaFinaleScript : MonoBehaviour
{
    public E4CrowdControl m_crowdControl;

    /// <summary>
    /// Kill off coda's mocap rig.
    /// </summary>
    public void DisableMocap()
    {
        // Deactivates this whole object, so other components on it stop too.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the applause on the E4 crowd control script.
    /// </summary>
    public void CrowdApplause()
    {
        // Passes straight to the crowd control script; nothing is played here itself.
        m_crowdControl.Applause();
    }

    /// <summary>
    /// Reset the crowd sounds immediately.
    /// </summary>
    public void CrowdCalm()
    {
        m_crowdControl.StopApplause();
    }
}
