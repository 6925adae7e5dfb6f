/*
 * Starts the referenced mocap scene one second after this object starts; its end callback does
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class Test_Mocap : MonoBehaviour
{
    public MocapSceneNotifies m_mocap;

    void Start()
    {
        StartCoroutine(StartScene());
    }

    IEnumerator StartScene()
    {
        yield return new WaitForSeconds(1.0f);
        m_mocap.StartScene(OnSceneEnded, false, false, true);
    }

    public void OnSceneEnded(MocapSceneNotifies mocapScene, bool wasSkipped)
    {
    }
}
