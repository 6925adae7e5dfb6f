/*
 * Runs a one-time ending: the first trigger entry enables teleporting, stops a sound and calls
 * FalseEnding, which saves, shows the menu buttons and plays a quick fade. When the save
 * completes, DelayLoad waits, starts a voice line and the end movie under a sim pause, and shows a
 * skip prompt. While the movie flag is set, Update builds up skip-hold time, and a full hold
 * clears all voice-over, which ends the wait loops. Afterwards it unpauses the sim, loads the next
 * level with progress and unlocks an achievement.
 */
using UnityEngine;
using System.Collections;
using TMC.Narrative;

public class FalseEndingTrigger : MonoBehaviour
{
	/// <summary>
	/// Seconds of held skip input needed; the prompt fill is the timer divided by this, so 1 s held
	/// shows half full.
	/// </summary>
	private const float SkipCinematicRequiredHoldTime = 2f;

	public GameObject FadeFX;
	public GameObject EffectTarget;
	public GameObject BlackFX;

	public string LevelLoad;
	public float DelayTime;

	public TMCNarrativeThread m_narrativeThread;
	public TMCNarrativeActionVO m_endVO;
	public float m_movieLength;

    public MovieTexture EndMovie;
	private bool bPlayingMovie = false;

	private bool m_triggered = false;

	//added for loop ending
	public SECTR_AudioSource m_soundToKill;
    [SerializeField]
    private Canvas m_movieCanvas;
    [SerializeField]
    private UnityEngine.UI.RawImage m_movieUIImage;
	public UnityEngine.UI.Image m_GamepadFill;
	public UnityEngine.UI.Image m_keyboardFill;
	public GameObject m_gamepadSkip;
	public GameObject m_keyboardSkip;
	[System.NonSerialized]
	private float m_skipCinematicDetectionTimer = 0;
    	[System.NonSerialized]
    private bool m_skipRequested;

	void Start()
	{
		GlobalManagers.GetInstance().m_eventsManager.RegisterDelegateAppPauseNotification(OnAppPaused);
	}

    void OnTriggerEnter(Collider other)
    {
		// The flag is set below and never cleared, so the ending runs once per instance.
		if (m_triggered)
		{
			return;
		}

		WellObjectScript.bTeleportingEnabled = true;

		if (m_soundToKill) {
			m_soundToKill.Stop(false);
		}

		m_triggered = true;

		FalseEnding();
    }

    public void FalseEnding()
    {
        //call the save command!!
        GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(false, false, OnSaveComplete);
		
		//get the buttons back
		MenuButton.HiddenMenuButtons = false;

		//Quick fade
		FXManager.PlayEffect(EffectTarget, FadeFX);
    }

    private void OnSaveComplete()
    {
	   StartCoroutine("DelayLoad");
    }

    void Update()
    {
		if(!bPlayingMovie)
        {
            return;
        }

	    CheckForCinematicSkipInput( UtilityMethods.GetSafeDeltaRealTime() );
        
    }

    private void CheckForCinematicSkipInput(float effectiveDelta)
    {
        // Once a skip is requested, input is ignored and the fill bar stays where it was left.
        if (m_skipRequested)
        {
            return;
        }

        // Holding adds time and releasing drains it at the same rate, so a brief release only
        // partly empties the bar.
        if (TMCInputManager.IsAttemptingSkipCinematic())
        {
			m_skipCinematicDetectionTimer += effectiveDelta;
			if( m_skipCinematicDetectionTimer > SkipCinematicRequiredHoldTime )
			{
				// Clamped so the fill reads exactly 1; clearing voice-over is what makes both wait
				// loops in DelayLoad exit.
				m_skipCinematicDetectionTimer = SkipCinematicRequiredHoldTime;

				m_skipRequested = true;
				GlobalManagers globalManagers = GlobalManagers.GetInstance();
			    globalManagers.m_VOManager.ClearAllVO();
			}
		}
        else
        {
			m_skipCinematicDetectionTimer -= effectiveDelta;
			if( m_skipCinematicDetectionTimer < 0 )
			{
				m_skipCinematicDetectionTimer = 0;
			}
		}

		float fillAmount = m_skipCinematicDetectionTimer / SkipCinematicRequiredHoldTime;
		m_GamepadFill.fillAmount = fillAmount;
		m_keyboardFill.fillAmount = fillAmount;
    }

    private bool IsSkipBeingRequested()
    {
        return m_skipRequested;
    }

    private void OnAppPaused(bool appExecutionPaused)
    {
        // Pause changes only affect the movie while its phase is flagged.
        if (!bPlayingMovie)
        {
            return;
        }

        if (appExecutionPaused)
        {
            EndMovie.Pause();
        }
        else
        {
            EndMovie.Play();
        }
    }

    IEnumerator DelayLoad()
    {
		GlobalManagers globalManagers = GlobalManagers.GetInstance();

		float timer = m_movieLength;

		yield return UtilityMethods.WaitForRealtimeSeconds( this, DelayTime );
		
		//play our event and our movie
		GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_endVO);
		bPlayingMovie = true;
        // Paused for the whole movie phase; the matching RemoveSimPauser comes after the final 2 s
        // wait.
        globalManagers.AddSimPauser(this);

        m_movieUIImage.texture = EndMovie;
        m_movieCanvas.gameObject.SetActive(true);

		string skipLabel = UtilityMethods.GetLocalizedString("SKIP_CINEMATIC_PROMPT");
		// Only one skip prompt is shown, chosen by input device; its PromptText child gets the
		// localized label if found.
		if( TMCInputManager.IsUsingMouseAndKeyboard() )
		{
			Transform labelTransform = m_keyboardFill.transform.FindInChildren("PromptText");
			if (labelTransform)
			{
				labelTransform.GetComponent<UnityEngine.UI.Text>().text = skipLabel;
			}
			m_keyboardSkip.SetActive(true);
		}
		else
		{
			Transform labelTransform = m_GamepadFill.transform.FindInChildren("PromptText");
			if (labelTransform)
			{
				labelTransform.GetComponent<UnityEngine.UI.Text>().text = skipLabel;
			}
			m_gamepadSkip.SetActive(true);
		}


        EndMovie.Play();

		//Start the Fade
		FXManager.PlayEffect(EffectTarget, BlackFX);

        //while we're still playing and prior to skip requests
		while(globalManagers.m_VOManager.IsAnyVOInProgress(true) && !IsSkipBeingRequested())
		{
			yield return null;
			float safeDeltaRealTime = UtilityMethods.GetSafeDeltaRealTime();
			timer -= safeDeltaRealTime;
		}

		// Clearing the flag also stops Update from polling skip input for the rest of the
		// sequence.
		bPlayingMovie = false;

		//or skip requests
		while(globalManagers.m_VOManager.IsAnyVOInProgress(true) && !IsSkipBeingRequested())
		{
            yield return null;
		}

		yield return UtilityMethods.WaitForRealtimeSeconds( this, 2.0f );

        globalManagers.RemoveSimPauser(this);
		
		GlobalManagers.GetInstance().LoadLevelWithPROgress(LevelLoad);

		//achievement checking for PLAY THROUGH THE CUTSCENES TO LOAD
		GlobalManagers.GetInstance().m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_FALSESTART);
	}
}
