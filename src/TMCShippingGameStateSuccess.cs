/*
 * The results state after a successful playthrough. Entering disables both buttons, shows the
 * success canvas, puts the player in cutscene, mutes the non-sequence busses and plays a finish
 * line. Completion callbacks chain PrepForScore, then PresentScore, then OfferShipOption, each
 * starting when the previous narrative action ends, so the buttons become usable only after the
 * last ship line. In coda mode PrepForScore switches to Desktop placement instead, and the ship
 * and iterate buttons stay hidden. OnExitState undoes the entry setup, and in coda mode it also
 * ends the coda playthrough.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TMCShippingGameStateSuccess : TMCShippingGameState
{
	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		this.m_shipItButton.interactable = false;
		this.m_iterateButton.interactable = false;
		this.m_owningGame.SetCurrentUI(this.m_owningGame.m_LevelLayoutControl.m_gameSuccessCanvas);
		this.m_owningGame.m_LevelLayoutControl.m_reviewScoreText.text = string.Empty;
		WorldManager.s_PlayerBody.m_InCutscene = true;
		UtilityMethods.LockPlayerCursorToMouseLook(false);
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.m_VOManager.MuteNonSequenceBusses(true);
		globalManagers.m_MindSpaceUIManager.AddMindspaceBlocker(this);
		this.m_iterateButtonText.text = UtilityMethods.GetLocalizedString("TRY_AGAIN");
		this.m_shipItButtonText.text = UtilityMethods.GetLocalizedString("SHIP_IT");
		this.m_reviewText.text = UtilityMethods.GetLocalizedString("FINAL_REVIEW");
		TMCNarrativeThreadManager narrativeThreadManager = globalManagers.m_narrativeThreadManager;
		if (!this.m_owningGame.m_codaIsPlayingGame)
		{
			// When the success line finishes, PrepForScore runs and starts the scoring chain.
			narrativeThreadManager.PlayNarrativeAction(this.m_owningGame.m_proSuccessVO, narrativeThreadManager.GetNextUnplayedActionPrefab(this.m_owningGame.m_proSuccessVO), null, null, new TMCNarrativeAction.CompletionDelegate(this.PrepForScore));
		}
		else
		{
			this.m_iterateButton.gameObject.SetActive(false);
			this.m_shipItButton.gameObject.SetActive(false);
			this.m_proEyesImage.SetActive(false);
			this.m_codaScoreText.enabled = true;
			narrativeThreadManager.PlayNarrativeAction(this.m_codaFinishVO, narrativeThreadManager.GetNextUnplayedActionPrefab(this.m_codaFinishVO), null, null, new TMCNarrativeAction.CompletionDelegate(this.PrepForScore));
		}
	}

	private void PrepForScore(TMCNarrativeAction playedAction)
	{
		if (this.m_owningGame.m_codaIsPlayingGame)
		{
			this.m_owningGame.m_LevelLayoutControl.SetPlacementMode(PlacementMode.Desktop);
		}
		else
		{
			this.m_score = this.m_owningGame.EvaluatePlaythrough();
			// Meeting 7 or more stim types adds a point before clamping, so 9.4 becomes 10.4 and
			// then clamps to 10.
			if (this.m_owningGame.m_stimTypesEncountered.Count >= 7)
			{
				this.m_score += 1f;
			}
			this.m_score = Mathf.Clamp(this.m_score, 0f, 10f);
			TMCNarrativeActionVO reviewVO = null;
			// The floored score picks the review line, so 6.8 selects m_proReview6. The clamp
			// keeps every value between case 0 and case 10.
			switch (Mathf.FloorToInt(this.m_score))
			{
			case 0:
				reviewVO = this.m_owningGame.m_proReview0;
				break;
			case 1:
				reviewVO = this.m_owningGame.m_proReview1;
				break;
			case 2:
				reviewVO = this.m_owningGame.m_proReview2;
				break;
			case 3:
				reviewVO = this.m_owningGame.m_proReview3;
				break;
			case 4:
				reviewVO = this.m_owningGame.m_proReview4;
				break;
			case 5:
				reviewVO = this.m_owningGame.m_proReview5;
				break;
			case 6:
				reviewVO = this.m_owningGame.m_proReview6;
				break;
			case 7:
				reviewVO = this.m_owningGame.m_proReview7;
				break;
			case 8:
				reviewVO = this.m_owningGame.m_proReview8;
				break;
			case 9:
				reviewVO = this.m_owningGame.m_proReview9;
				break;
			case 10:
				reviewVO = this.m_owningGame.m_proReview10;
				break;
			}
			TMCNarrativeThreadManager narrativeThreadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
			narrativeThreadManager.PlayNarrativeAction(this.m_owningGame.m_scriptedReduxThread, reviewVO, null, null, new TMCNarrativeAction.CompletionDelegate(this.PresentScore));
		}
	}

	private void PresentScore(TMCNarrativeAction completedAction)
	{
		string scoreLabel = UtilityMethods.GetLocalizedString("SCORE");
		// The raw score is shown, so the label can read "6.8/10".
		this.m_owningGame.m_LevelLayoutControl.m_reviewScoreText.text = scoreLabel + ": " + this.m_score.ToString() + "/10";
		// After clamping, only scores above 9.9, up to 10, reach this branch.
		if (this.m_score > 9.9f)
		{
			GlobalManagers instance = GlobalManagers.GetInstance();
			TMCSteamManager steamManager = instance.m_steamManager;
			// The achievement is granted when the layout has no profile ID or when its ID matches
			// the current Steam user.
			bool flag = this.m_owningGame.m_LevelLayoutControl.m_layoutUserProfileID.Length == 0 || steamManager.GetUserProfileID() == this.m_owningGame.m_LevelLayoutControl.m_layoutUserProfileID;
			if (flag)
			{
				steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_PERFECTGAME);
			}
		}
		TMCNarrativeActionVO shipLineVO;
		// A score of exactly 5 still gets the negative ship line.
		if (this.m_score <= 5f)
		{
			shipLineVO = this.m_owningGame.m_proNegativeShip;
		}
		else
		{
			shipLineVO = this.m_owningGame.m_proPositiveShip;
		}
		TMCNarrativeThreadManager narrativeThreadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
		narrativeThreadManager.PlayNarrativeAction(this.m_owningGame.m_scriptedReduxThread, shipLineVO, null, null, new TMCNarrativeAction.CompletionDelegate(this.OfferShipOption));
	}

	private void OfferShipOption(TMCNarrativeAction completedAction)
	{
		this.m_shipItButton.interactable = true;
		this.m_iterateButton.interactable = true;
	}

	public override void TickState(float fDeltaSeconds)
	{
		// Keeps UI navigation input focused with the ship button as its target.
		TMCInputManager.UpdateNavigationInputForUI(this.m_shipItButton, null);
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		this.m_owningGame.m_LevelLayoutControl.m_gameSuccessCanvas.SetActive(false);
		globalManagers.m_MindSpaceUIManager.RemoveMindspaceBlocker(this);
		this.m_owningGame.SetCurrentUI(null);
		// Outside coda mode, only the cutscene, cursor and bus muting are restored. The coda path
		// restores the hidden widgets and leaves the coda playthrough instead.
		if (!this.m_owningGame.m_codaIsPlayingGame)
		{
			WorldManager.s_PlayerBody.m_InCutscene = false;
			UtilityMethods.LockPlayerCursorToMouseLook(true);
			globalManagers.m_VOManager.MuteNonSequenceBusses(false);
			return;
		}
		this.m_shipItButton.gameObject.SetActive(true);
		this.m_iterateButton.gameObject.SetActive(true);
		this.m_codaScoreText.enabled = false;
		this.m_proEyesImage.SetActive(true);
		this.m_owningGame.ExitCodaPlaythrough();
	}

	[SerializeField]
	private Button m_shipItButton;

	[SerializeField]
	private Button m_iterateButton;

	[SerializeField]
	private Text m_iterateButtonText;

	[SerializeField]
	private Text m_shipItButtonText;

	[SerializeField]
	private Text m_reviewText;

	[SerializeField]
	private TMCNarrativeThread m_codaFinishVO;

	[SerializeField]
	private Text m_codaScoreText;

	[SerializeField]
	private GameObject m_proEyesImage;

	private float m_score;

	public class Request : FSMStateRequest
	{
		public Request() : base((FSMUniqueStateID)typeof(TMCShippingGameStateSuccess))
		{
		}
	}
}
