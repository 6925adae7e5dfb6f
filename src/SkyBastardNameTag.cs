using UnityEngine;
using System.Collections;

/// <summary>
/// A name tag that faces away from the camera and scales in from zero and out to zero over
/// m_scaleTime seconds of real time.
/// </summary>
public class SkyBastardNameTag : MonoBehaviour
{
    public Transform m_trackingTransform;
    public float m_scaleTime;

    private Vector3 m_offset;
    private Transform m_player;
    private Vector3 m_startScale;

    void Start()
    {
        // This offset is computed but not used by the code here.
        m_offset = transform.position - m_trackingTransform.position;
        m_startScale = transform.localScale;
        m_player = WorldManager.s_worldCamera.transform;

        // Deactivated once its start values are captured; it is shown again only through ShowTag.
        gameObject.SetActive(false);
    }

    public void ShowTag()
    {
        gameObject.SetActive(true);

        transform.localScale = Vector3.zero;

        // A TagOff still running from an earlier HideTag is stopped, so it cannot fight TagOn
        // over the scale.
        StopCoroutine("TagOff");
        StartCoroutine("TagOn");
    }

    public void HideTag()
    {
        if (gameObject.activeSelf == true)
        {
            StartCoroutine("TagOff");
        }
    }

    private IEnumerator TagOn()
    {
        // m_scaleTime must be above zero; at zero the loop is skipped and the tag snaps straight
        // to full size.
        float timer = m_scaleTime;

        while (timer > 0.0f)
        {
            if (GlobalManagers.s_isAppExecutionPaused) { yield return null; continue; }	// App is paused, so we can safely wait for next frame

            // The lerp fraction falls from 1 to 0, so the scale grows from zero to m_startScale.
            // For example, with m_scaleTime 0.5 and 0.25 left, the tag is at half size.
            transform.localScale = Vector3.Lerp(m_startScale, Vector3.zero, timer / m_scaleTime);

            timer -= UtilityMethods.GetSafeDeltaRealTime();

            yield return null;
        }

        transform.localScale = m_startScale;
    }

    private IEnumerator TagOff()
    {
        float timer = m_scaleTime;

        while (timer > 0.0f)
        {
            if (GlobalManagers.s_isAppExecutionPaused) { yield return null; continue; }	// App is paused, so we can safely wait for next frame

            transform.localScale = Vector3.Lerp(Vector3.zero, m_startScale, timer / m_scaleTime);

            timer -= UtilityMethods.GetSafeDeltaRealTime();

            yield return null;
        }

        transform.localScale = Vector3.zero;
        // Deactivating the object also halts any coroutine still running on it.
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Points the tag's forward axis away from the camera, which suits geometry authored to
        // face its negative forward.
        transform.rotation = Quaternion.LookRotation(transform.position - m_player.position);
    }
}
