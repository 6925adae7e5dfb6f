using UnityEngine;
using System.Collections;

public class ShowDisclaimer : MonoBehaviour 
{
    public GameObject m_ClickThrough;

	void Start () 
    {
        // Resets timeScale in case the previous scene left it paused or slowed.
        Time.timeScale = 1.0f;
        m_ClickThrough.SetActive(false);
        Screen.lockCursor = true;

        StartCoroutine(WaitTimer());

        WorldManager.s_playerInventory.m_playerCanSpray = false;
	}
	
    private bool m_canContinue = false;

	void Update () 
    {
        // Set every frame, not only in Start, so nothing else can re-enable spraying while the
        // disclaimer is up.
        WorldManager.s_playerInventory.m_playerCanSpray = false;
        if (m_canContinue == true)
        {
            // A mouse click triggers only on the frame it goes down; the joystick button counts
            // while held.
            bool clicked = Input.GetMouseButtonDown(0) || Input.GetKey(KeyCode.JoystickButton0);

            if(clicked == true)
            {
                // We are quitting to the title screen, so we need to strip out the save manager's current level
                SaveLoadManager.RemoveCurrentProgressAndSceneFiles();
                GlobalManagers GM = GlobalManagers.GetInstance();

                // We remove any narratives we have previously played so they will not interrupt the player from seeing the title screen and reset any tutorials to ensure a clean play through
            	GM.m_narrativeThreadManager.ResetAllNarratives();
                GM.m_TutorialManager.ResetAllTutorials();

                GlobalManagers.GetInstance().LoadLevelWithPROgress("0-TitleScreen", true, false);
            }
        }
	}

    private IEnumerator WaitTimer()
    {
        // Clicks are ignored for the first four seconds of real time, so the wait is unaffected by
        // timeScale.
        float timer = 4.0f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }

        m_canContinue = true;
        m_ClickThrough.SetActive(true);
    }

}
