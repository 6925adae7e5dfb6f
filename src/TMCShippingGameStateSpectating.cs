/*
 * An FSM state in which the demo hero plays through the layout while the player watches.
 * OnEnterState hides the edit grid and markers, resets and starts the playthrough, adds a
 * mindspace blocker and moves the audio listener onto the hero. OnExitState reverses these,
 * restores the hero's health, brain and pose, and returns the listener to the parent captured in
 * InitializeGameStateDerived. TickState waits 3 seconds and then tracks the hero's sword. Once the
 * hero is no longer alive, it plays a death line once. After a delay it switches to Desktop
 * placement in coda mode, or otherwise requests GameOver.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TMCShippingGameStateSpectating : TMCShippingGameState
{
	protected override void InitializeGameStateDerived()
	{
		// Captured here so OnExitState can put the listener back after it has been reparented to
		// the hero.
		this.m_audioListenerOriginalParent = this.m_audioListener.transform.parent;
	}

	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		Transform cancelButtonLabel = UtilityMethods.FindInChildren(this.m_cancelSpectatorModeButton.transform, "Text");
		// In coda mode the button reads EXIT and the min/max and pacing UI are hidden. OnExitState
		// restores them when it finds the button inactive.
		if (this.m_owningGame.m_codaIsPlayingGame)
		{
			cancelButtonLabel.GetComponent<Text>().text = UtilityMethods.GetLocalizedString("EXIT");
			this.m_minMaxScreenButton.gameObject.SetActive(false);
			this.m_owningGame.m_pacingUI.gameObject.SetActive(false);
		}
		else
		{
			cancelButtonLabel.GetComponent<Text>().text = TMCStrings.REDUX_RETURNTOEDIT;
		}
		this.m_healthText.text = UtilityMethods.GetLocalizedString("SPECTATING_HEALTH");
		this.m_boredText.text = UtilityMethods.GetLocalizedString("SPECTATING_BORED");
		this.m_cursorText.text = UtilityMethods.GetLocalizedString("SPECTATING_CURSOR");
		this.m_playedDeathVO = false;
		this.m_heroDied = false;
		this.m_editGrid.enabled = false;
		// Default delay after death. In coda mode it is replaced by the length of the death line.
		this.m_deathDelayTimer = 3f;
		this.m_owningGame.m_startMarker.SetActive(false);
		this.m_owningGame.m_endMarker.SetActive(false);
		this.m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
		this.m_owningGame.m_LevelLayoutControl.OnGameStart(this.m_owningGame);
		this.m_owningGame.m_LevelLayoutControl.SetControlsUIActive(false);
		this.m_owningGame.ResetGame();
		this.m_owningGame.SetCurrentUI(this.m_owningGame.m_LevelLayoutControl.m_ProUICanvas);
		this.m_owningGame.StartProPlaythrough();
		WorldManager.s_PlayerBody.m_InCutscene = false;
		UtilityMethods.LockPlayerCursorToMouseLook(true);
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.m_VOManager.StopMusic();
		globalManagers.m_MindSpaceUIManager.AddMindspaceBlocker(this);
		this.m_spectateTime = 0f;
		// The listener is unparented before it moves, so position and rotation are set in world
		// space, and is then parented so it follows the hero.
		this.m_audioListener.transform.SetParent(null);
		this.m_audioListener.transform.position = this.m_owningGame.m_demoHero.transform.position;
		this.m_audioListener.transform.rotation = this.m_owningGame.m_demoHero.transform.rotation;
		this.m_audioListener.transform.SetParent(this.m_owningGame.m_demoHero.transform);
		if (this.m_owningGame.m_codaIsPlayingGame)
		{
			this.m_owningGame.m_LevelLayoutControl.EnterCodaWindowedMode();
		}
	}

	public override void TickState(float fDeltaSeconds)
	{
		TMCInputManager.UpdateNavigationInputForUI(this.m_cancelSpectatorModeButton, null);
		this.m_spectateTime += fDeltaSeconds;
		// A 3-second grace period after entry before the hero's state is checked.
		if (this.m_spectateTime < 3f)
		{
			return;
		}
		if (this.m_owningGame.m_demoHero.WasAliveAndWellLastFrame())
		{
			// The sword is sheathed whenever the hero's brain is not in combat.
			this.m_owningGame.m_demoHero.GetAnimDriver().SetSwordSheathed(!this.m_owningGame.m_demoHero.GetBrain().IsInCombat());
			return;
		}
		this.m_heroDied = true;
		TMCNarrativeThread touringDeathVO = (!this.m_owningGame.m_codaIsPlayingGame) ? this.m_deathVO : this.m_codaDeathVO;
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.m_VOManager.StopMusic();
		TMCNarrativeAction nextUnplayedActionPrefab = globalManagers.m_narrativeThreadManager.GetNextUnplayedActionPrefab(touringDeathVO);
		// This branch runs every frame after death, and m_playedDeathVO keeps the death line from
		// starting more than once.
		if (nextUnplayedActionPrefab != null && !this.m_playedDeathVO)
		{
			this.m_playedDeathVO = true;
			globalManagers.m_narrativeThreadManager.PlayNarrativeAction(touringDeathVO, nextUnplayedActionPrefab, null, null, null);
			if (this.m_owningGame.m_codaIsPlayingGame)
			{
				TMCNarrativeActionVO deathLineVO = nextUnplayedActionPrefab as TMCNarrativeActionVO;
				// In coda mode, the delay becomes the cue's longest clip, so the exit waits for
				// the line to finish. This relies on the action being a TMCNarrativeActionVO.
				this.m_deathDelayTimer = deathLineVO.m_audioCue.MaxClipLength();
			}
		}
		this.m_deathDelayTimer -= fDeltaSeconds;
		// At 60 fps the default 3 seconds runs out about 180 frames after the death is first seen.
		if (this.m_deathDelayTimer < 0f)
		{
			if (this.m_owningGame.m_codaIsPlayingGame)
			{
				this.m_owningGame.m_LevelLayoutControl.SetPlacementMode(PlacementMode.Desktop);
			}
			else
			{
				this.m_owningGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStateGameOver.Request());
			}
		}
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		// An inactive button means coda mode hid it on entry.
		if (!this.m_minMaxScreenButton.gameObject.activeSelf)
		{
			this.m_minMaxScreenButton.gameObject.SetActive(true);
			this.m_owningGame.m_pacingUI.gameObject.SetActive(true);
		}
		this.m_audioListener.transform.SetParent(null);
		this.m_audioListener.transform.position = this.m_audioListenerOriginalParent.position;
		this.m_audioListener.transform.rotation = this.m_audioListenerOriginalParent.rotation;
		this.m_audioListener.transform.SetParent(this.m_audioListenerOriginalParent);
		this.m_editGrid.enabled = true;
		this.m_owningGame.m_LevelLayoutControl.OnGameEnd(this.m_owningGame);
		this.m_owningGame.m_LevelLayoutControl.SetControlsUIActive(true);
		this.m_owningGame.m_startMarker.SetActive(true);
		this.m_owningGame.m_endMarker.SetActive(true);
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.m_NPCManager.DestroyStrayReduxCreatures(this.m_owningGame.m_demoHero);
		globalManagers.m_MindSpaceUIManager.RemoveMindspaceBlocker(this);
		this.m_owningGame.m_demoHero.CancelAbilityUsage();
		this.m_owningGame.m_demoHero.SetCurrentHealth(this.m_owningGame.m_demoHero.GetMaxHealth());
		this.m_owningGame.m_demoHero.GetBrain().ResetBrain(true);
		this.m_owningGame.m_demoHero.GetAnimDriver().SetSwordSheathed(true);
		this.m_owningGame.m_demoHero.TeleportBody(this.m_owningGame.m_LevelLayoutControl.m_heroStart.position, this.m_owningGame.m_LevelLayoutControl.m_heroStart.rotation, false, true);
		this.m_owningGame.SetCurrentUI(null);
		// The coda playthrough is exited here only after a death. Leaving by the button alone does
		// not call it.
		if (this.m_owningGame.m_codaIsPlayingGame && this.m_heroDied)
		{
			this.m_owningGame.ExitCodaPlaythrough();
		}
	}

	[SerializeField]
	private SECTR_AudioSystem m_audioListener;

	[SerializeField]
	private Button m_cancelSpectatorModeButton;

	[SerializeField]
	private Button m_minMaxScreenButton;

	[SerializeField]
	private TMCNarrativeThread m_deathVO;

	[SerializeField]
	private TMCNarrativeThread m_codaDeathVO;

	[SerializeField]
	private Text m_boredText;

	[SerializeField]
	private Text m_healthText;

	[SerializeField]
	private Text m_cursorText;

	[SerializeField]
	private Renderer m_editGrid;

	private bool m_playedDeathVO;

	private bool m_heroDied;

	private float m_spectateTime;

	private Transform m_audioListenerOriginalParent;

	private float m_deathDelayTimer = 3f;

	public class Request : FSMStateRequest
	{
		public Request() : base((FSMUniqueStateID)typeof(TMCShippingGameStateSpectating))
		{
		}
	}
}
