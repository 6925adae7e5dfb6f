using System.Collections;
using UnityEngine;

/// <summary>
/// This tutorial will trigger if the player has not traped themselves within a set time and enters the trigger.
/// </summary>
public class DelayedSelfTrapHelp : MonoBehaviour
{
    //The length of time to wait before this can trigger..
    public float m_waitTime = 20.0f;

    //Whether this has already triggered.
    private bool m_triggered;

	void OnTriggerEnter ( Collider other )
    {
        // m_triggered is set before the coroutine starts, so re-entering the trigger never queues
        // a second hint.
        if(other.tag == "Player" && !m_triggered)
        {
            m_triggered = true;
            StartCoroutine("DelayedTrapHelp");
        }
	}

    /// <summary>
    /// Delay the tutorial from popping up - so it won't show immediately upon player entering the trap.
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayedTrapHelp()
    {
        // Counted in real time, so pausing or time scaling doesn't stretch the wait.
        float timer = m_waitTime;
        while(timer > 0.0f)
        {
            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }

        // The check runs after the wait, not on entry, so trapping oneself during the delay
        // suppresses the hint.
        if (!WorldManager.s_PlayerBody.m_hasTrappedSelf)
        {
            GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.TrapSelf, null, null);
        }
    }
}
