/*
 * Plays the opening movie over a black screen and then fades into gameplay. Start puts the player
 * into a cutscene, locks the cursor, blanks the hand material effects, starts the movie on a black
 * UI image and registers the pause and post-load callbacks. When everything is fully loaded,
 * OnPostLoad resets the inventory, hides the player's colour mesh, removes the progress files and
 * starts BlackSpeech. BlackSpeech restarts the movie with its audio and shows a hold-to-skip
 * prompt. It then moves the player, fades the movie out while raising the master volume, and
 * removes the UI when the movie ends or a skip is requested. Update checks for skip input only
 * while m_runningMovie is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class OpeningSceneFadeIn : MonoBehaviour 
{
	public GameObject FadeFX;
	public GameObject BlackFX;
	
	private GameObject m_curFX;
	
	public GameObject EffectTarget;
	public GameObject Player;
	public GameObject PlayerTarget;

	public TMCNarrativeThread		m_narrativeThread;
	public TMCNarrativeActionVO		m_narrativeAction;
    public MovieTexture				m_texture;

    private bool					m_runningMovie;

	public float					m_movieDuration;

	private GameObject				m_MainCam;

	public Image m_GamepadFill;
	public Image m_keyboardFill;
	public GameObject m_gamepadSkip;
	public GameObject m_keyboardSkip;

	[SerializeField]
	private Canvas m_movieCanvas;
	[SerializeField]
	private RawImage m_movieUIImage;

	private Material m_handMat;

	[NonSerialized]
	private float m_skipCinematicDetectionTimer = 0.0f;
	[NonSerialized]
	private bool m_skipRequested = false;

	void Start()
	{
		m_curFX = FXManager.PlayEffect(EffectTarget, BlackFX);
		m_MainCam = GameObject.FindGameObjectWithTag("MainCamera");
		WorldManager.s_PlayerBody.m_InCutscene = true;
		WorldManager.s_playerInventory.m_playerCanSpray = false;
		WorldManager.s_playerInventory.m_playerInventoryEnabled = false;
		WorldManager.s_playerInventory.m_playerHasWaypointTool = false;

		Transform handsRoot = (GameObject.FindGameObjectWithTag("Hands")).transform;
		Renderer handMeshRenderer = (handsRoot.FindChild("Line04")).renderer;
		m_handMat = handMeshRenderer.sharedMaterial;
		// The material returned by FXManager is assigned back to the renderer, so the float
		// settings below go to that material.
		m_handMat = FXManager.ReplaceSharedMaterial(m_handMat);
		handMeshRenderer.sharedMaterial = m_handMat;

		Screen.lockCursor						= true;
		WorldManager.m_PlayerCursorLocked		= true;

		m_handMat.SetFloat("_HandSpazBright", 0.0f);
		m_handMat.SetFloat("_HandVertRange", 0.0f);
		m_handMat.SetFloat("_OverlayMask", 33.0f);

		m_movieCanvas.gameObject.SetActive(true);
		m_movieUIImage.texture = m_texture;
        m_movieUIImage.color = Color.black;

		// This first playback runs under a black image; BlackSpeech later stops it and restarts it
		// with its audio clip.
		m_texture.Play();

		GlobalManagers gm = GlobalManagers.GetInstance();
		gm.m_eventsManager.RegisterDelegateAppPauseNotification(new TMCGenericEventsManager.AppPauseNotificationDelegate(OnAppPaused));

		gm.m_eventsManager.RegisterDelegatePostLoadEvents(new TMCGenericEventsManager.PostLoadEventsDelegate(OnPostLoad));

		m_skipRequested = false;
	}


	private void OnAppPaused( bool appExecutionPaused )
	{
		// Pause events are ignored until BlackSpeech sets m_runningMovie, so the first
		// black-screen playback is never paused or resumed here.
		if( !m_runningMovie )
		{
			return;
		}

		if( appExecutionPaused )
		{
			m_texture.Pause();
		}
		else
		{
			m_texture.Play();
		}
	}

	void Update()
	{
		if( !m_runningMovie )
		{
			return;
		}

		CheckForCinematicSkipInput( UtilityMethods.GetSafeDeltaRealTime() );
	}

	private void CheckForCinematicSkipInput( float effectiveDelta )
	{
		if( m_skipRequested )
		{
			return;
		}

		// Holding skip raises the timer by real delta time and releasing it drains the timer at
		// the same rate. For example, holding for 1.5 s and then releasing for 0.5 s leaves 1.0,
		// which shows as a half-filled bar.
		if( TMCInputManager.IsAttemptingSkipCinematic() )
		{
			m_skipCinematicDetectionTimer += effectiveDelta;
			if( m_skipCinematicDetectionTimer > 2.0f )
			{
				m_skipCinematicDetectionTimer = 2.0f;
				// After the flag is set, later checks return at once, BlackSpeech's wait loops
				// end, and all queued VO is cleared.
				m_skipRequested = true;

				GlobalManagers globalManagers = GlobalManagers.GetInstance();
				globalManagers.m_VOManager.ClearAllVO();
			}
		}
		else
		{
			m_skipCinematicDetectionTimer -= effectiveDelta;
			if( m_skipCinematicDetectionTimer < 0.0f )
			{
				m_skipCinematicDetectionTimer = 0.0f;
			}
		}

		// Both fill images get the same value; only the prompt that was activated is visible.
		float progress = m_skipCinematicDetectionTimer / 2.0f;
		m_GamepadFill.fillAmount = progress;
		m_keyboardFill.fillAmount = progress;
	}


	void OnPostLoad( TMCPostLoadEvent notedEvent )
	{
		switch( notedEvent )
		{
		case TMCPostLoadEvent.EverythingFullyLoaded:
		{
			WorldManager.s_playerInventory.ResetInventory(); // Fixes a bug with repeat playthroughs where old inventory is conserved
			
			Transform playerTransform = WorldManager.s_PlayerObject.transform;
			if( playerTransform )
			{				
				Transform playerColorMesh = (playerTransform.FindChild("ColorMesh"));
				playerColorMesh.gameObject.renderer.enabled = false;
			}

			// The progress files are removed before the movie sequence starts.
			SaveLoadManager.RemoveCurrentProgressAndSceneFiles();
			StartCoroutine( BlackSpeech() );
			break;
		}
		default:
			break;
		}
	}

	private bool IsSkipBeingRequested()
	{
		return m_skipRequested;
	}

    IEnumerator BlackSpeech()
    {
		GlobalManagers gm = GlobalManagers.GetInstance();
		SECTR_AudioBus masterBus = SECTR_AudioSystem.System.MasterBus;
		TMCOptions globalOptions = gm.m_options;
		// The master volume starts muted and rises back to the user's option during the fade
		// below.
		masterBus.UserVolume = 0.0f;

		Screen.lockCursor						= true;


		AudioSource curAudio = m_movieUIImage.GetComponent<AudioSource>();
		AudioClip curAudioClip = m_texture.audioClip;
		curAudio.clip = curAudioClip;

		WorldManager.m_PlayerCursorLocked = true;
		
		// Holds the black screen for one real-time second before the movie is restarted with its
		// audio.
		float timer = 1.0f;
		while (timer > 0.0f)
		{
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null; 
		}

		m_texture.Stop();
		m_movieUIImage.color = Color.white;
		(Player.transform.FindChild("ColorMesh")).renderer.enabled = false;
		// The main wait ends 4 seconds before the movie's length, which leaves room for the
		// 4-second fade. For example, a 60 s movie waits 56 s and then fades for 4 s.
		timer = m_movieDuration - 4.0f;

 		m_texture.Play();
		curAudio.Play();

		float movieTimer = m_movieDuration;
		m_runningMovie = true;
		// Registered as a sim pauser while the movie covers the screen, and removed again before
		// the fade.
		gm.AddSimPauser( this );

		// Subtitles are attached only after the texture reports that it is playing.
		while( !m_texture.isPlaying )
		{
			yield return null;
		}

		gm.m_screenManager.SetSubtitleEntriesForMovie( m_texture, m_narrativeAction.m_subtitleEntries );

		string skipLabel = UtilityMethods.GetLocalizedString( "SKIP_CINEMATIC_PROMPT" );
		// Only the prompt that matches the current input device is shown, with its label
		// localized.
		if( TMCInputManager.IsUsingMouseAndKeyboard() )
		{
			Transform labelTransform = UtilityMethods.FindInChildren( m_keyboardFill.transform, "PromptText" );
			if( labelTransform )
			{
				labelTransform.GetComponent<Text>().text = skipLabel;
			}
			m_keyboardSkip.SetActive( true );
		}
		else
		{
			Transform labelTransform = UtilityMethods.FindInChildren( m_GamepadFill.transform, "PromptText" );
			if( labelTransform )
			{
				labelTransform.GetComponent<Text>().text = skipLabel;
			}
			m_gamepadSkip.SetActive( true );
		}

		while( timer > 0.0f && !IsSkipBeingRequested() )
		{
			float effectiveDelta = UtilityMethods.GetSafeDeltaRealTime();
			timer -= effectiveDelta;
			movieTimer -= effectiveDelta;
			yield return null;
		}

		gm.RemoveSimPauser( this );

		// The player is moved and the camera rotation is reset while the movie still covers the
		// view.
		Player.transform.position = PlayerTarget.transform.position;
		m_MainCam.transform.localRotation = Quaternion.identity;
		
		FXManager.StopEffect( m_curFX );
		
		TMCInputManager.InhibitInput( 0.25f, false );

		FXManager.PlayEffect(EffectTarget, FadeFX);

		timer = 4.0f;
		while (timer > 0.0f && !IsSkipBeingRequested())
		{
			float effectiveDelta = UtilityMethods.GetSafeDeltaRealTime();
			timer -= effectiveDelta;
			movieTimer -= effectiveDelta;

			// The timer runs from 4 down to 0, so alpha falls from 1 to 0 while the volume rises
			// from 0 to the option value. At a timer of 2, alpha is 0.5 and the volume is half the
			// option.
			m_movieUIImage.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(0.0f, 1.0f, timer / 4.0f)); 

			masterBus.UserVolume = Mathf.Lerp(globalOptions.m_masterVolume, 0.0f, timer / 4.0f);

			yield return null; 
		}
		// Sets the final alpha and volume, because a skip or a large last delta can end the loop
		// before it reaches them.
		m_movieUIImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		masterBus.UserVolume = globalOptions.m_masterVolume ;

		while( m_texture.isPlaying && !IsSkipBeingRequested() )
		{
			yield return null;
		}

		m_runningMovie = false;
		m_texture.Stop();
        m_movieUIImage.color = Color.white;

		// Only one prompt was activated, so whichever one is active gets hidden.
		if( m_gamepadSkip.activeSelf )
		{
			m_gamepadSkip.SetActive( false );
		}
		else
		{
			m_keyboardSkip.SetActive( false );
		}

		m_movieCanvas.gameObject.SetActive(false);

        // The cutscene flag is cleared only after the movie ends or is skipped.
        WorldManager.s_PlayerBody.m_InCutscene = false;
		gm.m_screenManager.EndSubtitles( null );
    }
}
