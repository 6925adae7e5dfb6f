/*
 * Runs the void scene. When the level reports it is fully loaded, it saves and plays an intro
 * voice line while holding input off. It then swaps the intro room for the canvas and, two seconds
 * later, starts the scripted internet sequence. Update then switches registered InternetBastardUI
 * objects on one by one, and AuthenticateBastards and LetThemIn pass the later stages to every one
 * of them. LagFrameRate starts a mode where a camera captures frames into a texture at ever longer
 * intervals, with a matching FPS readout, and ProInvitesYouToTitle saves, plays a voice thread
 * action by action and loads the menu scene when it runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Steamworks;

public class VoidControlScript : MonoBehaviour {

    public ScriptedSequenceTrigger m_InternetInSequence;
    public string[] m_bastardNames = new string[0];
    public float m_bastardConnectionTime = 10.0f;
    public bool m_bastardsConnecting;
    public bool m_bastardsComeIn;
    /// <summary>
    /// Time left before the next visitor connects; the first wait is 0.5 s and later waits are
    /// random between 0.25 and 0.6 s.
    /// </summary>
    private float m_connectionInterval = 0.5f;
    /// <summary>
    /// Built in Start with the friend names first and the generic names after them.
    /// </summary>
    private string[] m_bastardNamesToUse;
    /// <summary>
    /// Index of the next registered visitor to connect; it only grows, so each visitor is connected
    /// once.
    /// </summary>
    private int m_bastardCounter;
    /// <summary>
    /// Filled through RegisterSceneBastard in registration order, which is also the connection
    /// order.
    /// </summary>
    private List<InternetBastardUI> m_sceneBastards = new List<InternetBastardUI>(128);
    private List<InternetBastardUI>.Enumerator m_bastardIterator;

    public TMCNarrativeThread m_voidThread;
    public TMCNarrativeActionVO m_proIshQuit;
    public TMCNarrativeThread m_ProGoToTitleVOThread;

    [Tooltip("This is your steam username indicating that you have control of the Sky Bastard")]
    [SerializeField]
    private Text m_adminUsernameText;

    [Tooltip("Coda's SB canvas")]
    [SerializeField]
    private GameObject m_codaSkyBastardCanvasObject;

    [Tooltip("The Header on Coda's SB canvas")]
    [SerializeField]
    private Text m_codaSkyBastardCanvasHeader;

    [Tooltip( "Reticle containing help text" )]
    [SerializeField]
    private GameObject m_playerVoidReticle;

    [SerializeField]
    private GameObject m_UIControls;

    [SerializeField]
    private GameObject m_UIControlsGamepad;

    [SerializeField]
    private Text m_UIControlHelpUp;
    
    [SerializeField]
    private Text m_UIControlHelpUpGamepad;
    
    [SerializeField]
    private Text m_UIControlHelpDown;
    
    [SerializeField]
    private Text m_UIControlHelpDownGamepad;
    private string[] m_steamFriendNames = new string[0];
    public GameObject m_proIntroRoom;

    private bool m_lagFrameRate;
    public Camera m_FrameLagCamera;
    public RawImage m_frameLagImage;
    /// <summary>
    /// Capture count in lag mode; each capture sets the next interval to 0.01 s times this count.
    /// </summary>
    private int m_lagFrameIncrements;
    private float m_lagFrameRateTimer = 10.0f;
    /// <summary>
    /// Set while UI pauses time, so that the first frame after the pause captures at once.
    /// </summary>
    private bool m_wasInMindspace;
    /// <summary>
    /// Real-time countdown to the next capture; the starting 0.01 s makes the first capture come
    /// almost immediately.
    /// </summary>
    private float m_lagFrameInterval = 0.01f;
    public RenderTexture m_lagFrameTargetTexture;

    public GameObject m_FPSCounter;
    private Text m_fpsTextCounter;

    public GameObject m_internetInFXPrefab;

    public Animation m_internetAnimation;
    public SECTR_AudioCue m_loopingAudio;

	// Use this for initialization
	void Start () {
        GlobalManagers gMan = GlobalManagers.GetInstance();
        // The username text is only filled when Steam is initialised; otherwise it keeps its scene
        // value.
        if (GlobalManagers.GetInstance().m_steamManager.IsSteamInitialized())
        {
            m_adminUsernameText.text = gMan.m_steamManager.GetPersonaName();
        }

		TMCInputManager.InhibitInput(3.0f, false);

        // Get the list of bastard names put them into an array.
        m_bastardNamesToUse = new string[m_bastardNames.Length + m_steamFriendNames.Length];
        // Copy the initialized bastard names over.
        System.Array.Copy(m_steamFriendNames, m_bastardNamesToUse, m_steamFriendNames.Length);
        // Copy the generic names over.
        System.Array.Copy(m_bastardNames, 0, m_bastardNamesToUse, m_steamFriendNames.Length, m_bastardNames.Length);		

        // The intro sequence is started from the post-load callback, not from Start.
        gMan.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
        gMan.m_eventsManager.RegisterDelegateMindspaceNotification(OnMindspaceNotification);

        // Called once now and again on each localization change, so the header follows the
        // language.
        SetLocalizedText();
        gMan.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);

        m_fpsTextCounter = m_FPSCounter.GetComponentInChildren<Text>();
        m_FPSCounter.SetActive(false);

        // The reticle and the canvas stay hidden until VoidIntroSequence shows them.
        m_playerVoidReticle.SetActive(false);
        m_codaSkyBastardCanvasObject.SetActive(false);
	}

	void SetLocalizedText()
	{
        m_codaSkyBastardCanvasHeader.text = UtilityMethods.GetLocalizedString("DEMO_EMPLOYEE") + ": <color=cyan>" + GlobalManagers.GetInstance().m_steamManager.GetPersonaName() + "</color>";
	}

    void OnPostLoad( TMCPostLoadEvent notedEvent )
    {
        switch ( notedEvent )
        {
        // Only the EverythingFullyLoaded event is handled; other post-load events are ignored.
        case TMCPostLoadEvent.EverythingFullyLoaded:
                
            StartCoroutine(VoidIntroSequence());

            // Induce a save at the start of this sequence in case player closes game while it occurs.
            GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(false, false, null);
            // The save is requested before this object is added as a save inhibitor.
            GlobalManagers.GetInstance().m_SaveLoadManager.AddSaveInhibitor(this);
            break;
        }
    }

    void OnMindspaceNotification( bool entering )
    {
        m_playerVoidReticle.SetActive( entering == false );
    }

    private string[] GetSteamFriendNames()
    {
        // Returns one entry per friend counted with the all-friends flag, in index order; with no
        // friends the array is empty.
        int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);
        string[] newFriendNames = new string[friendCount];
        
        for (int i = 0; i < friendCount; ++i)
        {
            newFriendNames[i] = SteamFriends.GetFriendPersonaName(SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagAll));
        }

        return newFriendNames;
    }

    public void RefreshControlsUI()
    {
        // Runs every frame from Update but does nothing while the reticle is hidden, so the
        // control panels keep their last state.
        if ( !m_playerVoidReticle.activeSelf )
            return;

        bool usingMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();

        m_UIControlsGamepad.SetActive( !usingMouseAndKeyboard );
        m_UIControls.SetActive( usingMouseAndKeyboard );

        if ( usingMouseAndKeyboard )
        {
            m_UIControlHelpUp.text = TMCStrings.SPACE + ":" + TMCStrings.UP;
            m_UIControlHelpDown.text = "C:" + TMCStrings.DOWN;
        }
        else
        {
            m_UIControlHelpUpGamepad.text = ":" + TMCStrings.UP;
            m_UIControlHelpDownGamepad.text = ":" + TMCStrings.DOWN;
        }
    }

    // Update is called once per frame
    void Update() {
        RefreshControlsUI();

        // Connects one visitor per elapsed interval until every registered visitor has been
        // connected.
        if (m_bastardsConnecting && m_bastardCounter < m_sceneBastards.Count)
        {
            m_connectionInterval -= UtilityMethods.GetSafeDeltaScaledTime();

            if (m_connectionInterval <= 0.0f)
            {
                // A visitor whose index is below the generic-name count gets the entry at that
                // index of the combined name array; the rest are "Anonymous". With 3 generic names
                // and 5 visitors, indices 3 and 4 are anonymous.
                if (m_bastardCounter < m_bastardNames.Length)
                {
                    m_sceneBastards[m_bastardCounter].TurnOnConnection(m_bastardNamesToUse[m_bastardCounter]);
                }
                else
                {
                    m_sceneBastards[m_bastardCounter].TurnOnConnection("Anonymous");
                }

                ++m_bastardCounter;
                m_connectionInterval = Random.Range(0.25f, 0.6f);
            }
        }

        if ( m_lagFrameRate )
        {
            bool isPaused;
            if ( UtilityMethods.IsTimePausedByUI( out isPaused ) )
            {
                // While UI pauses time, the lag image and FPS readout are hidden and the camera
                // renders to the screen.
                m_frameLagImage.enabled = false;
                m_FrameLagCamera.enabled = true;
                m_FrameLagCamera.targetTexture = null;
                m_wasInMindspace = true;
                m_FPSCounter.SetActive( false );
                return;
            }

            // A capture frame, in which the camera renders into the texture that the image shows.
            // The interval grows by 0.01 s per capture, so the readout falls: the 1st capture
            // gives "FPS:100.00", the 10th "FPS:10.00" and the 100th "FPS:1.00".
            if ( m_lagFrameInterval <= 0.0f || m_wasInMindspace )
            {
                if ( !m_FPSCounter.activeSelf )
                {
                    m_FPSCounter.SetActive( true );
                }
                m_FrameLagCamera.targetTexture = m_lagFrameTargetTexture;
				m_frameLagImage.enabled = true;
				m_FrameLagCamera.enabled = true;
                m_wasInMindspace = false;

                ++m_lagFrameIncrements;
                m_lagFrameInterval = 0.01f * m_lagFrameIncrements;
                m_fpsTextCounter.text = "FPS:" + (1.0f / m_lagFrameInterval).ToString( "F2" );
            }
            else
            {
                if ( !UtilityMethods.IsTimePausedByUI( out isPaused ) )
                {
                    // Between captures the camera target is cleared, so the texture keeps holding
                    // the last captured frame.
                    m_FrameLagCamera.targetTexture = null;
                    m_lagFrameInterval -= UtilityMethods.GetSafeDeltaRealTime();
                }
            }
        } //m_lagFrameRate
    }

    public void LagFrameRate()
    {
        // The texture is created once, at the current screen size, with no depth buffer and point
        // filtering so its pixels are not blended when drawn; a texture assigned in the Inspector
        // is used as it is.
        if ( !m_lagFrameTargetTexture )
        {
            m_lagFrameTargetTexture = new RenderTexture( Screen.width, Screen.height, 0 );
            m_lagFrameTargetTexture.filterMode = FilterMode.Point;
        }

        m_FrameLagCamera.targetTexture = m_lagFrameTargetTexture;
        m_frameLagImage.texture = m_lagFrameTargetTexture;
        m_FrameLagCamera.enabled = true;
		m_frameLagImage.enabled = true;
        // Update drives the mode from here; this flag is never cleared in this class.
        m_lagFrameRate = true;
    }
    public void RegisterSceneBastard(InternetBastardUI bastard)
    {
        // Duplicate registrations are ignored, so each visitor is connected and stepped once.
        if(!m_sceneBastards.Contains(bastard))
        {
            m_sceneBastards.Add(bastard);
        }
    }

    public void PlayInternetInSequence()
    {
        m_InternetInSequence.RunSequence(false);
        // Update starts connecting registered visitors once this flag is set.
        m_bastardsConnecting = true;
    }

    public void InternetLoop()
    {
        m_internetAnimation.Play("InternetLoop");
        SECTR_AudioSystem.Play(m_loopingAudio, Vector3.zero, false);
    }

    public void LetThemIn()
    {
        int sceneBastardCounter = 0;

        // The entry effect plays on the player object before each visitor's delayed reveal begins.
        FXManager.PlayEffect(WorldManager.s_PlayerObject, m_internetInFXPrefab);

        m_bastardIterator = m_sceneBastards.GetEnumerator();

        // Each registered visitor starts its own random delay, so the reveals are staggered.
        while (m_bastardIterator.MoveNext())
        {
            m_bastardIterator.Current.BastardLetIn();

            ++sceneBastardCounter;
        }
    }

    public void AuthenticateBastards()
    {
        int sceneBastardCounter = 0;

        m_bastardIterator = m_sceneBastards.GetEnumerator();

        while (m_bastardIterator.MoveNext())
        {
            m_bastardIterator.Current.Authenticating();

            ++sceneBastardCounter;
        }
    }

    public void ProInvitesYouToTitle()
    {
		WorldManager.s_playerInventory.m_playerHasEZBakeAccess = true;
        MC_GUIButton_TitleScreen.s_invitationFromOldProBackToWhereWeMet = true;
		// The voice chain starts from the save's completion callback, after the access flags have
		// been set.
		GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(false, false, OnSaveCompletion);
    }

    private void OnSaveCompletion()
    {
        TMCNarrativeAction goToTitleAction = GlobalManagers.GetInstance().m_narrativeThreadManager.GetNextUnplayedActionPrefab(m_ProGoToTitleVOThread);
        // Its completion callback, OnNarrativeActionCompletion, keeps the chain going through
        // ProVODelay.
        GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_ProGoToTitleVOThread, goToTitleAction, null, null, OnNarrativeActionCompletion);
    }

	IEnumerator VoidIntroSequence()
	{
        GlobalManagers gMan = GlobalManagers.GetInstance();
        gMan.m_narrativeThreadManager.PlayNarrativeAction(m_voidThread, m_proIshQuit, null, null, null);
        // Input is inhibited again for 0.2 s on every frame the voice is still running, so it
        // stays blocked until shortly after the voice ends.
        while(gMan.m_VOManager.IsAnyVOInProgress(true))
        {
            yield return null;
            TMCInputManager.InhibitInput(0.2f, false);
        }
        // Turn off the Pro Room.
        m_proIntroRoom.SetActive(false);
        m_codaSkyBastardCanvasObject.SetActive(true);

        yield return new WaitForSeconds(2.0f);
        m_playerVoidReticle.SetActive(true);
        PlayInternetInSequence();
	}
	

    void OnNarrativeActionCompletion(TMCNarrativeAction actionThatJustGotCompleted)
    {
        StartCoroutine("ProVODelay");
    }

    IEnumerator ProVODelay()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();

        // Plays the next unplayed action after 5 s of scaled time, again with this completion
        // callback; when the thread has none left, it loads the menu scene and unlocks the
        // achievement, which ends the chain.
        TMCNarrativeAction nextAction = gm.m_narrativeThreadManager.GetNextUnplayedActionPrefab(m_ProGoToTitleVOThread);

        if(null != nextAction)
        {
            float timer = 5.0f;
            while(timer > 0.0f)
            {
                timer -= UtilityMethods.GetSafeDeltaScaledTime();
                yield return null;
            }

            gm.m_narrativeThreadManager.PlayNarrativeAction(m_ProGoToTitleVOThread, nextAction, null, null, OnNarrativeActionCompletion);
        }
        else
        {
            gm.LoadLevelWithPROgress("5-MenuScreenRedux", true, false);
			gm.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_PASSENGER);
        }
    }
}
