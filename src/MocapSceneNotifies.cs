using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Drives one mocap cutscene: starts its single narrative action, fires voice notifies by elapsed
/// time, handles hold-to-skip and cross-fades the systemic animation layer on the Maze and sword
/// animators.
/// </summary>
public class MocapSceneNotifies : MonoBehaviour
{
	private const float kMeleeSpeedFactor = 2f/3f;						// slow the pace of a melee to make it more dramatic and show it the whole human doesn't lost
	private const float kRequiredTimeToSkipCinematic = 2f;				// seconds the skip input must be held
	
	public bool m_disableOnFinish = false;		//disable this object when the action finishes
	public bool m_fullscreenScene = false;		//canvas scene

	public List <VoiceNotify> m_notifies = new List<VoiceNotify> ();
	
	#region scene and voice syncing public exposed
	public E4LasersScript m_codasLaser;
	public E4CrowdControl m_crowdControl;
	public OldProEyeGlowScript m_eyeGlowScript;

	public TMCNarrativeThread m_scriptedSceneThread;
	public TMCNarrativeActionVO m_sceneAction;
	public SECTR_AudioCue m_backingAudio;
	public Renderer m_starProp; //held by the human
	public Renderer m_registeredProp; //previously held by the human
	public SECTR_AudioCue m_registeredSound;
	public ParticleSystem m_registrationEffect;
	public Text m_registrationText;	
	private List <VoiceNotify>.Enumerator m_notifiesIterator;
	private float m_timer = 0;
	public Animator[] m_Animations;
	public string m_animationTrigger;
	public Material[] m_Materials;
	private Material m_previousMaterial;
	private float m_sceneTime;
	public GameObject m_IshTag;
	public GameObject m_CodaTag;
	public GameObject m_MazeTag;
	private GameObject m_previousTag;
	
	public DemoSceneControl m_demoscene;
	#endregion

	#region skipping, input
	public TMCNarrativeThread m_scriptedThread;
	public TMCNarrativeAction m_proResponseAction;
	public GameObject m_gamepadSkip;
	public GameObject m_keyboardSkip;
	public Image m_gamepadFill;
	public Image m_keyboardFill;
	
	[Tooltip( "for systemic Maze animations" )]
	[SerializeField]
	private Animator m_MazeController;

	[Tooltip( "for systemic Sword animations while maze is holding it" )] [SerializeField]
	private Animator m_swordController;
	[System.NonSerialized]
	private float m_mazeMocapSwordSwingDelay = 0.0f;
	[System.NonSerialized]
	private float m_currentSystemicWeight = 0;
	[System.NonSerialized]
	private float m_desiredSystemicWeight = 0;
	[System.NonSerialized]
	private bool m_swordSwingRightToLeft = true;
	#endregion
	private SceneFinishedDelegate m_sceneFinishedDelegate;
	protected bool m_useRealtime = true;
	private bool m_preE4;
	private bool m_isPlaying;

	#region skip control data
	[System.NonSerialized]
	private bool m_allowPlayerToSkipThis;
	[System.NonSerialized]
	private float m_skipCinematicDetectionTimer;
	[System.NonSerialized]
	private bool m_skipRequested;
	#endregion
	private bool m_skippedOut = false;

	/// <summary>
	/// Must be paired with OnSceneActionCompletion, which clears m_isPlaying and removes the save
	/// inhibitor added here; if the action never completes, saving stays blocked.
	/// </summary>
	public virtual void StartScene( SceneFinishedDelegate sceneFinishedDelegate, bool useRealtime, bool PreE4, bool allowPlayerToSkipThis )
	{
		m_isPlaying = true;
		m_allowPlayerToSkipThis = allowPlayerToSkipThis;
		m_skipRequested = false;

		GlobalManagers.GetInstance().m_SaveLoadManager.AddSaveInhibitor( this );		// block saving while this cinematic is in progress

		if( m_registeredProp )
			m_registeredProp.enabled = false;


		m_sceneFinishedDelegate = sceneFinishedDelegate;
		m_useRealtime = useRealtime;
		m_preE4 = PreE4;

		//assume all the materials need to be replaced so holding onto shared materials doesn't fuck something up
		int count = m_Materials.Length;
		// Each material is swapped for its own copy before its _Speaking flag is reset, so the
		// reset doesn't touch other users of the shared asset.
		for( int i = 0; i < count; i++ )
		{
			Material newMat = FXManager.ReplaceSharedMaterial( m_Materials[i] );
			newMat.SetFloat( "_Speaking", 0.0f );
		}

		//play the scripted scene(there's only 1 for mocap scenes)
		GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_scriptedSceneThread, m_sceneAction, null
			, UponSceneActionStart, OnSceneActionCompletion );
	}

	void UponSceneActionStart()
	{
		SECTR_AudioSystem.Play( m_backingAudio, Vector3.zero, false );		//audio
		// Scene length comes from the longest clip in the action's cue, not from the notify list;
		// notifies timed past it only fire in the completion sweep.
		m_sceneTime = m_sceneAction.m_audioCue.MaxClipLength();			//start the timer based on audio length
		m_timer = 0f;

		if( m_demoscene && m_fullscreenScene ) //canvas scene
		{
			m_demoscene.EnterMocapWindowMode( m_preE4 );	//takes into account whether to enlarge the space for the narrow viewing window
		}

		if( m_allowPlayerToSkipThis )
		{
			string skipPromptText = UtilityMethods.GetLocalizedString( "SKIP_CINEMATIC_PROMPT_E4" );
			if( TMCInputManager.IsUsingMouseAndKeyboard() )
			{
				// Only the prompt for the current input device is shown, but the completion
				// handler hides both.
				m_keyboardFill.transform.FindInChildren("PromptText").GetComponent< Text >().text = skipPromptText;
				m_keyboardSkip.SetActive( true );
			}
			else
			{
				m_gamepadFill.transform.FindInChildren("PromptText").GetComponent< Text >().text = skipPromptText;
				m_gamepadSkip.SetActive( true );
			}
		}

		//play animations from the list for each animator
		int count = m_Animations.Length;
		for( int i = 0; i < count; i++ )
		{
			m_Animations[i].SetTrigger(m_animationTrigger);
		}

		//start checking for notifies to trip at the appropriate times
		StartCoroutine( CatchNotifies() );
	}

	//voice notifies need to export info related to what character is speaking
	IEnumerator CatchNotifies()
	{
		// While the app is paused the timer doesn't advance, so notifies stay in step with the
		// paused audio.
		while (m_timer < m_sceneTime)
		{
			if( GlobalManagers.s_isAppExecutionPaused )
			{
				yield return null;
				continue;
			}

		    //are there any notifies to fire?
			CheckEachNotify();

			m_timer += m_useRealtime ? UtilityMethods.GetSafeDeltaRealTime() : UtilityMethods.GetSafeDeltaScaledTime();
			yield return null; //wait another frame
		}
	}

	//end the voice over, reset some stuff, send a message to the narrative manager that this action is complete
	void OnSceneActionCompletion( TMCNarrativeAction actionThatJustGotCompleted )
	{
		// StopCoroutine is given a new enumerator here, not the one started by StartScene.
		StopCoroutine( CatchNotifies() );

		//hide skip buttons
		if( m_gamepadSkip )
		{
			m_gamepadSkip.SetActive( false );
			m_keyboardSkip.SetActive( false );
		}

		//there may be a bit of time on the end
		m_timer = m_sceneTime;
        
		//need a check to see which ones didn't fire in case a whole block of notifies was added
		CheckEachNotify();

		if( m_previousMaterial )
			m_previousMaterial.SetFloat( "_Speaking", 0.0f );

		//scale out the last tag because there won't be a no voice to do it
		if( !m_disableOnFinish )
		{
			if( m_previousTag )
				StartCoroutine( ScaleOut( m_previousTag ) );

			m_previousTag = null;
		}

		//if it's demo, unLargen whatever the cutscene made large
		if( m_demoscene && m_disableOnFinish )
			m_demoscene.ExitWindowedMode();

		if( m_disableOnFinish )	//if the mocap is an interjection
			gameObject.SetActive( false );	//disable the mocap

		// sanity clean-up
		m_isPlaying = false;
		GlobalManagers.GetInstance().m_SaveLoadManager.RemoveSaveInhibitor( this );		// allow saving again now

		if( m_sceneFinishedDelegate != null )
		{
			// The copy is taken and the field cleared before the call, so a callback that starts
			// another scene on this object isn't wiped out afterwards.
			SceneFinishedDelegate sceneFinisehdDelegateCopy = m_sceneFinishedDelegate;
			m_sceneFinishedDelegate = null;		// clear delegate BEFORE invoking, to keep this method re-entrant which will happen
			sceneFinisehdDelegateCopy( this, m_skipRequested );
		}
	}

	//is there another notify action to do?
	void CheckEachNotify()
	{
		// Walks every notify each frame; a notify fires once, the first frame the timer reaches
		// its time, and several due in the same frame fire in list order.
		m_notifiesIterator = m_notifies.GetEnumerator ();
		while (m_notifiesIterator.MoveNext())
		{
			VoiceNotify vn = m_notifiesIterator.Current;
			if( m_timer >= vn.time && !vn.fired )
			{
				// Only a voiced notify turns off the previous speaker's glow, so effect-only
				// notifies leave the current speaker lit.
				if( m_previousMaterial && vn.VoiceOn )
					m_previousMaterial.SetFloat ( "_Speaking", 0.0f );

				if (vn.VoiceOn)
				{
					// The replaced copy is written back into the notify, so later checks and the
					// final reset act on that copy.
					vn.SpeakerMaterial = FXManager.ReplaceSharedMaterial( vn.SpeakerMaterial );

                    m_previousMaterial = vn.SpeakerMaterial;
					vn.SpeakerMaterial.SetFloat ( "_Speaking", 1.0f );

				}

				GameObject tag = null;

				// Speaker names are matched exactly and case-sensitively; an unknown name still
				// marks the notify fired without doing anything.
				switch( vn.Speaker )
				{
				case "Coda":
					tag = m_CodaTag;
					break;
				case "Ish":
					tag = m_IshTag;
					break;
				case "Maze":
					tag = m_MazeTag;
                    break;
				case "NoVoice":
					if( m_previousTag )
						StartCoroutine( ScaleOut( m_previousTag ) );
					tag = null;
					m_previousTag = null;
                    break;
				case "Securitron":
					// Securitron lines reuse the Maze tag.
					tag = m_MazeTag;
                    break;
                
				case "LasersOn":
					m_crowdControl.LasersOn();
					break;
                
				case "Leave":
					m_crowdControl.Leave();
					break;
			
				case "CodaLaserOn":
					m_codasLaser.TurnOnLaser();
					break;
				case "SecuritronRegister":
					// After a skip the registration prop swap, effect and sound are not played,
					// even though the sweep still marks these notifies fired.
					if( !m_skippedOut )
					{
						m_starProp.enabled = false;
						m_registeredProp.enabled = true;
						m_registrationEffect.Play();
						m_registrationText.color = Color.blue;
						SECTR_AudioSystem.Play( m_registeredSound, Vector3.zero, false );
						m_registrationText.text = UtilityMethods.GetLocalizedString( "SECURITRON_REGISTERED" );
						m_registrationText.enabled = true;
						StartCoroutine( "RegistrationTextTimer" );
					}
					break;
				case "SwordRegister":
					if( !m_skippedOut )
					{
						m_starProp.enabled = false;
						m_registeredProp.enabled = true;
						m_registrationEffect.Play();
						m_registrationText.color = Color.red;
						m_registrationText.text = UtilityMethods.GetLocalizedString( "SWORD_REGISTERED" );
						m_registrationText.enabled = true;
						SECTR_AudioSystem.Play( m_registeredSound, Vector3.zero, false );
						StartCoroutine( "RegistrationTextTimer" );
					}
					break;
				
				case "CodaLaserOff":
					m_codasLaser.TurnOffLaser();
					break;
                }

				//if there is a tag to enable,
				if( vn.VoiceOn && tag )
				{
					//scale it in
					tag.SetActive (true);
					StartCoroutine( ScaleIn (tag) );
					
					//if there is a previous tag that's active
					if( m_previousTag && m_previousTag != tag )
					{
						//scale it out
						StartCoroutine( ScaleOut (m_previousTag) );
					}
					
					m_previousTag = tag;
				}
				vn.fired = true; //do not fire this notify again
			}
		}
	}
	
	/// <summary>
	/// Grows the tag from zero to its current scale over 0.25 s, then sets the exact scale so frame
	/// steps don't leave it short.
	/// </summary>
	IEnumerator ScaleIn( GameObject tag )
	{
		float scaleTime = 0.25f;
		float timer = scaleTime;
		Vector3 scale = tag.transform.localScale;
		
		while (timer > 0f)
		{
			if( GlobalManagers.s_isAppExecutionPaused )
			{
				yield return null;
				continue;
			}

			// timer/scaleTime runs from 1 to 0, so the lerp goes from zero size to full size.
			tag.transform.localScale = Vector3.Lerp( scale, Vector3.zero, timer/scaleTime );
			timer -= m_useRealtime ? UtilityMethods.GetSafeDeltaRealTime() : UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}
		
		tag.transform.localScale = scale;
	}

	/// <summary>
	/// Hides the registration text after 5 s of real time; starting it by name lets it run more
	/// than once.
	/// </summary>
	IEnumerator RegistrationTextTimer()
	{
		float timer = 5f;
		while( timer > 0 )
		{
			timer -= UtilityMethods.GetSafeDeltaRealTime();	//do not pause the timer, because this needs to be synced with the vo
			yield return null;
		}
		m_registrationText.enabled = false;
	}
	
	/// <summary>
	/// Shrinks the tag over 0.25 s, then restores its scale before deactivating it so it's full
	/// size the next time it's shown.
	/// </summary>
	IEnumerator ScaleOut( GameObject tag )
	{
		float scaleTime = 0.25f;
		float timer = scaleTime;
		Vector3 scale = tag.transform.localScale;
		
		while (timer > 0f)
		{
			if( GlobalManagers.s_isAppExecutionPaused )
			{
				yield return null;
				continue;
			}

			tag.transform.localScale = Vector3.Lerp( Vector3.zero, scale, timer/scaleTime );
			timer -= m_useRealtime ? UtilityMethods.GetSafeDeltaRealTime() : UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}
		
		tag.transform.localScale = scale;
		tag.SetActive (false);
	}

    void Update()
    {
		if( GlobalManagers.s_isAppExecutionPaused )
			return;

		// Systemic animation fades and the skip hold both run on unscaled time.
		float effectiveDelta = UtilityMethods.GetSafeDeltaRealTime();	// sync everything to real time, so the skip mechanic works outside of some weird time dilation

		UpdateSystemicAnimations( effectiveDelta );

		if( m_isPlaying && m_allowPlayerToSkipThis )
			CheckForCinematicSkipInput( effectiveDelta );
    }

	/// <summary>
	/// Holding skip input fills a meter over kRequiredTimeToSkipCinematic seconds; releasing drains
	/// it at the same rate, floored at 0.
	/// </summary>
	private void CheckForCinematicSkipInput( float effectiveDelta )
	{
		if( m_skipRequested )
			return;

		if( TMCInputManager.IsAttemptingSkipCinematic() )
		{
			m_skipCinematicDetectionTimer += effectiveDelta;

			// if we've reached the end of the timer, then skip the cinematic
			if( m_skipCinematicDetectionTimer > kRequiredTimeToSkipCinematic )		// kRequiredTimeToSkipCinematic is capped so no need to do another Min here
			{
				// Clamping keeps the fill at exactly 1 once skipped; m_skipRequested then stops
				// further input handling.
				m_skipCinematicDetectionTimer = kRequiredTimeToSkipCinematic;
				m_skipRequested = true;

				// stop any vo in progress, so the game state can't get stuck due to a VO completion being needed to move forwards
				GlobalManagers gm = GlobalManagers.GetInstance();
				// Clearing VO is what ends the scene early; the skipped flag then suppresses the
				// registration effects.
				gm.m_VOManager.ClearAllVO();
				m_skippedOut = true;
			}
		}
		else
		{
			// release of the button(s) required to skip cancels the timer
			m_skipCinematicDetectionTimer -= effectiveDelta;
			if( m_skipCinematicDetectionTimer < 0.0f )
				m_skipCinematicDetectionTimer = 0.0f;
		}

		// convert to a normalized 0-1 range
		float currentShowValue = m_skipCinematicDetectionTimer / kRequiredTimeToSkipCinematic;
		m_keyboardFill.fillAmount = currentShowValue;
		m_gamepadFill.fillAmount = currentShowValue;
	}

	#region systemic chat body language control
	/// <summary>
	/// Moves the layer 1 weight toward the target at 1 per second, e.g. 0 to 1 takes 1 s, and fades
	/// it back to 0 once the target is 0.
	/// </summary>
	private void UpdateSystemicAnimations( float deltaTime )
	{
		if( null == m_MazeController || null == m_swordController )		// these can be null
			return;

		if( !m_MazeController.gameObject.activeSelf )
			return;

		if( !m_swordController.gameObject.activeSelf )
			return;
		
		// The swing delay only counts down while the systemic layer is wanted.
		if( m_desiredSystemicWeight > 0.0f )
		{
			// do timer stuff
			m_mazeMocapSwordSwingDelay -= deltaTime;

			// check cross-fade for the systemic animation layer
			if( m_currentSystemicWeight < m_desiredSystemicWeight )
			{
				m_currentSystemicWeight += deltaTime;
				if( m_currentSystemicWeight > m_desiredSystemicWeight )
					m_currentSystemicWeight = m_desiredSystemicWeight;

				// now poke it in
				m_MazeController.SetLayerWeight( 1, m_currentSystemicWeight );
				m_swordController.SetLayerWeight( 1, m_currentSystemicWeight );
			}
		}
		// check cross-fade for the systemic animation layer, when turning things off
		else if( m_currentSystemicWeight > 0.0f )
		{
			m_currentSystemicWeight -= deltaTime;
			if( m_currentSystemicWeight < 0.0f )
				m_currentSystemicWeight = 0.0f;

			// now poke it in
			m_MazeController.SetLayerWeight( 1, m_currentSystemicWeight );
			m_swordController.SetLayerWeight( 1, m_currentSystemicWeight );
		}
	}

	/// <summary>
	/// Jumps both animators to the starting weight, then Update fades toward the desired weight.
	/// </summary>
	public void SystemicAnimationsAllow( float startingSystemicLayerWeight, float desiredSystemicWeight )
	{
		if( null == m_MazeController || null == m_swordController )		// these can be null
			return;

		if( !m_MazeController.gameObject.activeSelf )
			return;

		if( !m_swordController.gameObject.activeSelf )
			return;

		m_desiredSystemicWeight = desiredSystemicWeight;
		m_currentSystemicWeight = startingSystemicLayerWeight;
		
		m_MazeController.SetLayerWeight( 1, startingSystemicLayerWeight );
		m_swordController.SetLayerWeight( 1, startingSystemicLayerWeight );
	}

	public void SystemicAnimationsDisallow( float startingSystemicLayerWeight )
	{
		if( null == m_MazeController || null == m_swordController )		// these can be null
			return;

		if( !m_MazeController.gameObject.activeSelf )
			return;

		if( !m_swordController.gameObject.activeSelf )
			return;
		
		m_desiredSystemicWeight = 0.0f;
		m_currentSystemicWeight = startingSystemicLayerWeight;
			
		m_MazeController.SetLayerWeight( 1, startingSystemicLayerWeight );
		m_swordController.SetLayerWeight( 1, startingSystemicLayerWeight );
	}

	public void SystemicAnimationsSwingSword()
	{
		if( null == m_MazeController || null == m_swordController )		// these can be null
			return;

		if( !m_MazeController.gameObject.activeSelf )
			return;

		if( !m_swordController.gameObject.activeSelf )
			return;

		// if we're waiting for a pending swing, then don't do something else.
		if( m_mazeMocapSwordSwingDelay > 0.0f )
			return;
		
		// Range(0, 2) on ints returns 0 or 1, so this is a 50/50 choice.
		bool oneOfTheBigSwings = 0 == UnityEngine.Random.Range(0, 2);

		int triggerToFire;
		if( m_swordSwingRightToLeft )
		{
			if( oneOfTheBigSwings )
			{
				// The delay blocks the next swing for roughly the length of this clip.
				m_mazeMocapSwordSwingDelay = 0.7977333f;		// for the build version of this mocap, including pauses for the melee
				triggerToFire = Animator.StringToHash( "SwingA" );
			}
			else
			{
				m_mazeMocapSwordSwingDelay = 0.4890000f;		// for the build version of this mocap, including pauses for the melee
				triggerToFire = Animator.StringToHash( "SwingB" );
			}
		}
		else
		{
			if( oneOfTheBigSwings )
			{
				m_mazeMocapSwordSwingDelay = 0.2388333f;		// for the build version of this mocap, including pauses for the melee
				triggerToFire = Animator.StringToHash( "SwingC" );
			}
			else
			{
				m_mazeMocapSwordSwingDelay = 0.4234740f;		// for the build version of this mocap, including pauses for the melee
				triggerToFire = Animator.StringToHash( "SwingD" );
			}
		}
			
		m_MazeController.SetTrigger( triggerToFire );
		m_swordController.SetTrigger( triggerToFire );
		// Swings alternate direction, so A/B and C/D always take turns.
		m_swordSwingRightToLeft = !m_swordSwingRightToLeft;
	}

	public void SystemicAnimationsSetMovement( bool wantMovement )		// aka "MovementState" for parm to UpdateSystemicChatAnimations
	{
		if( null == m_MazeController || null == m_swordController )		// these can be null
			return;

		if( !m_MazeController.gameObject.activeSelf )
			return;

		if( !m_swordController.gameObject.activeSelf )
			return;
		
		int pokeToSet = Animator.StringToHash( "IsMoving" );
		m_MazeController.SetBool( pokeToSet, wantMovement );
		m_swordController.SetBool( pokeToSet, wantMovement );
	}

	public void SystemicAnimationsSetSwordUp( bool wantItUp )		// aka "SwordStance" for parm to UpdateSystemicChatAnimations
	{
		if( null == m_MazeController || null == m_swordController )		// these can be null
			return;

		if( !m_MazeController.gameObject.activeSelf )
			return;

		if( !m_swordController.gameObject.activeSelf )
			return;
		
		int pokeToSet = Animator.StringToHash( "SwordIsUp" );
		m_MazeController.SetBool( pokeToSet, wantItUp );
		m_swordController.SetBool( pokeToSet, wantItUp );
	}
	#endregion systemic chat body language control

	#region control
	public delegate void SceneFinishedDelegate( MocapSceneNotifies sceneThatFinished, bool wasSkipped );
	#endregion control

	public string GetMocapSceneDebugInfo()
	{
		string retVal = "\tSynchronizing " + name + "\n"; 
		retVal += "\tSystemicWeight: " + m_currentSystemicWeight.ToString( "0.0" ) + "->" + m_desiredSystemicWeight.ToString( "0.0" ) + "\n";

		return retVal;
	}
}
