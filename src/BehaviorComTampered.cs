/*
 * Turns a corrupted creature's mindspace into a place where the player can pull out up to two
 * rewards: a stat upgrade and an embedded narrative message. BuildMindspaceText turns on the
 * shared corrupted stat and log elements held by MindSpaceUIManager and spawns a button for each
 * reward still present. Clicks come back through the button listener interface; each click grants
 * its reward, hides the button and sets a flag. That flag makes UpdateBehaviorInMindspace animate
 * the matching elements' _Collapse value over half a second. Beginning an inspection may play an
 * instant narrative action, and the extraction flags are saved and loaded so taken rewards stay
 * taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class BehaviorComTampered : BehaviorComponent, MC_GUIGenericButtonListenerInterface
{
	[Tooltip("If empty, then play the next action in the thread. Otherwise, play this specific action")]
	[SerializeField] private TMCNarrativeAction m_specificNarrativeAction = default(TMCNarrativeAction);

	[Tooltip("Embedded commentary within this corrupted creature")]
	[SerializeField] private TMCNarrativeThread m_narrativeThreadReference = default(TMCNarrativeThread);

	[Tooltip("Old Pro will instantly have something to say as soon as you enter. This is the thread for that")]
	[SerializeField] private TMCNarrativeThread m_instantNarrativeThread = default(TMCNarrativeThread);

	[Tooltip("Old Pro will instantly have something to say as soon as you enter. This is the action for that. If empty, it will simply play the next action in the thread")]
	[SerializeField] private TMCNarrativeAction m_instantNarrativeAction = default(TMCNarrativeAction);

	[Tooltip("This is how stat upgrades are obtained")]
	[SerializeField] private bool m_hasStatToExtract = true;

	/// <summary>
	/// Set when the message button is clicked, or when the thread has no unplayed action left;
	/// while true, PresentEmbeddedMessage spawns no button.
	/// </summary>
	private bool m_hasMessageBeenExtracted;
	private MC_GUIButton_Generic m_embeddedMessageButton;
	private MC_GUIButton_Generic m_embeddedStatButton;
	/// <summary>
	/// Cycling list of stat names shown beside the stat button; it is deactivated when the stat is
	/// taken.
	/// </summary>
	private GameObject m_cyclingStatText;

	private Transform m_logButtonLocation;
	private Transform m_statButtonLocation;

	/// <summary>
	/// Set by a button click and cleared by UpdateBehaviorInMindspace once the matching collapse
	/// timer has run out.
	/// </summary>
	private bool m_messageTakenFX;
	private bool m_statTakenFX;

	private Material m_AudioLogSelectionMat;
	private Material m_statSelectionMat;

	/// <summary>
	/// Countdown timers in seconds; the lerps divide by 0.5, so the ratio falls from 1 to 0 while
	/// each timer runs.
	/// </summary>
	private float m_collapseTime = 0.5f;
	private float m_statCollapseTime = 0.5f;


	/// <summary>
	/// Unlike m_hasStatToExtract, this stays true after the stat is taken, which keeps
	/// ContributesToStatUpgradeEconomy true for this creature.
	/// </summary>
	private bool m_hasStatUpgradeBeenExtracted;
	/// <summary>
	/// True only if the instant narrative action actually started, so OnEndInspectionDerived clears
	/// just the voice-over this behavior caused.
	/// </summary>
	private bool m_isOldProDoingInstantVO;

	public override void UpdateBehaviorInMindspace(float deltaSeconds)
	{
		if (m_messageTakenFX)
		{
			if (m_collapseTime > 0.0f) //we break these apart so that if both are being displayed, we don't render in one loop and turn the flag off part way through
			{
				m_AudioLogSelectionMat.SetFloat("_PulsePower", 1.0f);

				foreach (Transform child in MindSpaceUIManager.s_corruptedElementsLog.transform)
				{
					if (child.renderer)
					{
						// Lerp(4, -4, t) gives -4 at the full 0.5 seconds (t = 1), matching the
						// reset value from PresentEmbeddedMessage, and 0 at 0.25 seconds; it rises
						// toward 4 as the timer nears zero.
						child.renderer.material.SetFloat("_Collapse", Mathf.Lerp(4.0f, -4.0f, m_collapseTime / 0.5f));
					}
				}
				// The timer drops after the values are set, so the last animated frame may stop
				// short of 4; the else branch snaps it there.
				m_collapseTime -= deltaSeconds;
			}
			else
			{
				// Once the timer is at or below zero, each child is set to the fully collapsed
				// value 4 and the flag is cleared, so this branch runs once per click.
				foreach (Transform child in MindSpaceUIManager.s_corruptedElementsLog.transform)
				{
					if (child.renderer)
					{
						child.renderer.material.SetFloat("_Collapse", 4.0f);
					}
				}
				m_messageTakenFX = false;
			}
		}

		if (m_statTakenFX)
		{
			// Has its own timer so the stat and message collapses can play at the same time
			// without either stopping the other.
			if (m_statCollapseTime > 0.0f)
			{
				m_statSelectionMat.SetFloat("_PulsePower", 1.0f);

				foreach (Transform child in MindSpaceUIManager.s_corruptedElementsStat.transform)
				{
					if (child.renderer)
					{
						child.renderer.material.SetFloat("_Collapse", Mathf.Lerp(4.0f, -4.0f, m_statCollapseTime / 0.5f));
					}
				}

				m_statCollapseTime -= deltaSeconds;
			}
			else
			{
				foreach (Transform child in MindSpaceUIManager.s_corruptedElementsStat.transform)
				{
					if (child.renderer)
					{
						child.renderer.material.SetFloat("_Collapse", 4.0f);
					}
				}
				m_statTakenFX = false;
			}
		}
	}

	public override GroupID GetSelfIdentifierFromBehavior()
	{
		// This behavior supplies no group identifier.
		return null;
	}


	/// <summary>
	/// Calls to this method are only compiled into editor builds; it checks that a specific action
	/// always has its owning thread set, since the action is tracked through that thread.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void CheckForErrors()
	{ // check all this for missing pieces
		if(null != m_specificNarrativeAction)
		{
			UtilityMethods.Assert(null != m_narrativeThreadReference, "Need to specify the owning narrative thread of "+m_specificNarrativeAction.name+" for it to be properly tracked by the gameplay systems", gameObject);
		}
	}

	protected override void AwakeBehaviorDerived()
	{
		// Starts cleared on awake; LoadBehaviorsDerived may overwrite it later.
		m_hasStatUpgradeBeenExtracted = false;
	}

	protected override void StartBehaviorDerived()
	{

	}

	public override void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget) 
	{
		// Stat goes before message, since each moves the registration position to its own anchor
		// and adds a line return; the registration is then reset before the exit helper text.
		MindSpaceUIManager.SetCorruptMindspace(true);

		PresentEmbeddedStat();
		PresentEmbeddedMessage();

		MindSpaceUIManager.RegistrationReset();
		MindSpaceUIManager.LineReturn(3.0f);
		GameObject registrationContactObj;
		GameObject registrationLinkObj;
		MC_GUIButton_ExitMindSpace exitButton = MindSpaceUIManager.DisplayHelperText(MindSpaceUIManager.kMindspaceRegistration, out registrationContactObj, out registrationLinkObj);
	}

	protected override void OnBeginInspectionDerived(bool bBehaviorComesFromRemoteTarget)
	{
		// With no instant thread nothing plays, and the flag is cleared so ending the inspection
		// clears no voice-over.
		if(null == m_instantNarrativeThread)
		{
			m_isOldProDoingInstantVO = false;
			return;
		}

		TMCNarrativeThreadManager narrativeThreadMgr = GlobalManagers.GetInstance().m_narrativeThreadManager;

		// An explicitly set action wins; otherwise the thread manager supplies the next unplayed
		// action from the instant thread.
		TMCNarrativeAction instantNarrativeAction = m_instantNarrativeAction;
		if(null == instantNarrativeAction)
		{ // just play th enext thing in the thread
			instantNarrativeAction = narrativeThreadMgr.GetNextUnplayedActionPrefab(m_instantNarrativeThread);
		}

		// play the thing
		m_isOldProDoingInstantVO = narrativeThreadMgr.PlayNarrativeAction(m_instantNarrativeThread, instantNarrativeAction, gameObject, null, null);
	}

	protected override void OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget)
	{
		// The voice-over is cleared only when the begin step reported that it played.
		if(false == m_isOldProDoingInstantVO) { return; }
		GlobalManagers.GetInstance().m_VOManager.ClearOldProMindspaceVO();
	}

	public override void BuildMindspaceStats(bool bBehaviorComesFromRemoteTarget)
	{

	}

	public override void RemoveAllToPlayerInventory(BehaviorInventoryPlayer playerInventory)
	{
		
	}

	public override bool HasGameplayValue()
	{
		// True while a stat is left to take or a message is still pending.
		return m_hasStatToExtract || HasEmbeddedMessageToPresent();
	}

	bool HasEmbeddedMessageToPresent()
	{
		// A message is pending only when a thread is set and nothing has been extracted from it
		// yet.
		return (null != m_narrativeThreadReference && false == m_hasMessageBeenExtracted);
	}

	public bool ContributesToStatUpgradeEconomy()
	{
		// After the stat is taken m_hasStatToExtract is false but the extracted flag is true, so
		// this still returns true; it is false only for a creature that never had a stat.
		return (m_hasStatUpgradeBeenExtracted || m_hasStatToExtract);
	}

	public bool HasStatUpgradeBeenExtracted()
	{
		return m_hasStatUpgradeBeenExtracted;
	}

	public bool ContributesToAudioLogEconomy()
	{
		// Same pattern as the stat check: true once extracted, or while a thread is set.
		return (m_hasMessageBeenExtracted || null != m_narrativeThreadReference);
	}

	public bool HasAudioLogBeenExtracted()
	{
		return m_hasMessageBeenExtracted;
	}

	void PresentEmbeddedStat()
	{
		if(!m_hasStatToExtract) { return; }

		MindSpaceUIManager.s_corruptedElementsStat.SetActive(true);

		foreach (Transform child in MindSpaceUIManager.s_corruptedElementsStat.transform)
		{
			if(child.renderer)
			{
				// -4 is the uncollapsed start value that the collapse lerp begins from.
				child.renderer.material.SetFloat("_Collapse", -4.0f);
			}
		}
			
		// Both lookups use child names and need those children under the shared stat element.
		m_statButtonLocation = MindSpaceUIManager.s_corruptedElementsStat.transform.FindChild("statButtonTransform");	
		m_statSelectionMat = MindSpaceUIManager.s_corruptedElementsStat.transform.FindChild("CorruptedStatBacking").renderer.material;

		// The stat backing stays still until its button is highlighted.
		m_statSelectionMat.SetFloat("_PulsePower",0.0f);

		// Moving the registration position to the anchor places the button and the cycling text
		// spawned next at that spot.
		MindSpaceUIManager.SetRegistrationPos(m_statButtonLocation.position);

		m_embeddedStatButton = MC_GUIButton_Generic.SpawnGenericButton(this, "Stat", string.Empty, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kStandardButtonSize, false);
		List<string> cycleStats = new List<string>(3); //note the localization is done by the cyclingText object

		cycleStats.Add("MaxLife");
		cycleStats.Add("Attack");
		cycleStats.Add("Speed");

		m_cyclingStatText = MC_GUIText_Cycling.SpawnCyclingText(cycleStats, MindSpaceUIManager.kMindspaceRegistration, Color.white, 0.05f, 0.05f);
		m_embeddedStatButton.renderer.material = MindSpaceUIManager.s_LogFontMat;
		m_cyclingStatText.renderer.material = MindSpaceUIManager.s_LogFontMat;

		// Moves down one line so the message block laid out afterward does not overlap the stat
		// block.
		MindSpaceUIManager.LineReturn(1.0f);
	}

	void PresentEmbeddedMessage()
	{
		if(!HasEmbeddedMessageToPresent()) { return; }

		MindSpaceUIManager.s_corruptedElementsLog.SetActive(true);

		//this is silly but resets the collapse var
		foreach (Transform child in MindSpaceUIManager.s_corruptedElementsLog.transform)
		{
			if(child.renderer)
			{
				child.renderer.material.SetFloat("_Collapse", -4.0f);
			}
		}

		//spawn the targeting button for the narrative action
		m_logButtonLocation = MindSpaceUIManager.s_corruptedElementsLog.transform.FindChild("logButtonTransform");
		m_AudioLogSelectionMat = MindSpaceUIManager.s_corruptedElementsLog.transform.FindChild("AudioLogBacking").renderer.material;

		// The message backing starts out pulsing, unlike the stat backing, which starts at zero.
		m_AudioLogSelectionMat.SetFloat("_PulsePower",1.0f);

		// The same choice as on click: the specific action if set, else the next unplayed one in
		// the thread.
		TMCNarrativeAction nextNarrativeAction = m_specificNarrativeAction;
		if(null == nextNarrativeAction)
		{
			nextNarrativeAction = GlobalManagers.GetInstance().m_narrativeThreadManager.GetNextUnplayedActionPrefab(m_narrativeThreadReference);
		}

		// With no unplayed action left, the message is marked extracted so it is not offered
		// again, and an error is logged.
		if(null == nextNarrativeAction)
		{
			m_hasMessageBeenExtracted = true;
			UtilityMethods.Error("Too many creatures got embedded with narrative from the '"+m_narrativeThreadReference.GetLocalizedTitle()+"' thread", gameObject);
			return;
		}

		string narrativeButtonLabel = nextNarrativeAction.GetLocalizedLabel();
		// An empty localized label gets a visible placeholder, so the button still shows text.
		if(0 == narrativeButtonLabel.Length)
		{
			narrativeButtonLabel = "THIS NARRATIVE ACTION NEEDS A TITLE";
		}

		MindSpaceUIManager.SetRegistrationPos(m_logButtonLocation.position);
		m_embeddedMessageButton = MC_GUIButton_Generic.SpawnGenericButton(this, narrativeButtonLabel, string.Empty, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kStandardButtonSize, false);
		// The waveform is placed and rotated to match the newly spawned button.
		MindSpaceUIManager.SetWaveformPositionAndRotation(m_embeddedMessageButton.transform);
		m_embeddedMessageButton.renderer.material = MindSpaceUIManager.s_LogFontMat;
	}

	protected override void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID)
	{
		// Each tag is built by CreateBehaviorSaveTag, so an instance id "c1" gives
		// "c1.Behavior.m_hasMessageBeenExtracted".
		activeWriter.Write(m_hasMessageBeenExtracted,			CreateBehaviorSaveTag(savedInstanceID, "m_hasMessageBeenExtracted"));
		activeWriter.Write(m_hasStatToExtract,					CreateBehaviorSaveTag(savedInstanceID, "m_hasStatToExtract"));
		activeWriter.Write(m_hasStatUpgradeBeenExtracted,		CreateBehaviorSaveTag(savedInstanceID, "m_hasStatUpgradeBeenExtracted"));
	}

	protected override void PreLoadBehaviorsDerived()
	{
	}

	protected override void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID)
	{
		// Tags match the ones written in SaveBehaviorsDerived; the third flag is read through
		// UtilityMethods.SafeRead, unlike the first two.
		m_hasMessageBeenExtracted	= activeReader.Read<bool>(CreateBehaviorSaveTag(savedInstanceID, "m_hasMessageBeenExtracted"));
		m_hasStatToExtract			= activeReader.Read<bool>(CreateBehaviorSaveTag(savedInstanceID, "m_hasStatToExtract"));

		UtilityMethods.SafeRead<bool>(ref m_hasStatUpgradeBeenExtracted,		activeReader, CreateBehaviorSaveTag(savedInstanceID, "m_hasStatUpgradeBeenExtracted"));
	}

	protected override void PostLoadBehaviorsDerived()
	{
	}

	public void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
	{
		if(clickedButton == m_embeddedMessageButton)
		{
			clickedButton.HideButton();

			GlobalManagers mgrInstance = GlobalManagers.GetInstance();

			// Picks the action the same way PresentEmbeddedMessage did when it labeled the button.
			TMCNarrativeAction narrativeAction = m_specificNarrativeAction;
			if(null == narrativeAction)
			{ // just play th enext thing in the thread
				narrativeAction = mgrInstance.m_narrativeThreadManager.GetNextUnplayedActionPrefab(m_narrativeThreadReference);
			}

			mgrInstance.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThreadReference, narrativeAction, gameObject, null, null);
			mgrInstance.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.AudioLogs, null, null);

			// Starts the message collapse animation in UpdateBehaviorInMindspace and stops the
			// message from being offered again.
			m_messageTakenFX = true;
			m_hasMessageBeenExtracted = true;
		}
		else if(clickedButton == m_embeddedStatButton)
		{
			// Grants the stat upgrade; the flags below then move this creature from having a stat
			// to take to having had one taken.
			WorldManager.s_playerInventory.AddCreatureStatToInventory();
	
			m_embeddedStatButton.HideButton();
			m_statTakenFX = true;
			m_cyclingStatText.SetActive(false);
			m_hasStatToExtract = false;
			m_hasStatUpgradeBeenExtracted = true;
		}
	}

	public void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton)
	{}

	public void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton)
	{}

	public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
	{
		if(requestingButton == m_embeddedMessageButton) //this is when the button is activated but the cursor isn't over it
		{
			// Returns early when already highlighted, so the material values are not set again;
			// every path returns true.
			if(requestingButton.bHighlighted) { return true; }
			m_AudioLogSelectionMat.SetFloat("_PulsePower",1.0f);
			m_AudioLogSelectionMat.SetFloat("_Brightness",2.0f);
			requestingButton.bHighlighted = true;
			return true;
		}
		if(requestingButton == m_embeddedStatButton)
		{
			if(requestingButton.bHighlighted) { return true; }
			m_statSelectionMat.SetFloat("_PulsePower",1.0f);
			m_statSelectionMat.SetFloat("_Brightness",2.0f);
			requestingButton.bHighlighted = true;
			return true;
		}

		// Buttons this behavior did not spawn are accepted without changes.
		return true;
	}

	public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
	{
		if(requestingButton == m_embeddedMessageButton) //this is when the button is activated but the cursor isn't over it
		{
			// Undoes the highlight: pulse off and brightness back to 1, only if the button was
			// highlighted.
			if(!requestingButton.bHighlighted) { return true; }
			m_AudioLogSelectionMat.SetFloat("_PulsePower",0.0f);
			m_AudioLogSelectionMat.SetFloat("_Brightness",1.0f);
			requestingButton.bHighlighted = false;
			return true;
		}
		if(requestingButton == m_embeddedStatButton)
		{
			if(!requestingButton.bHighlighted) { return true; }
			m_statSelectionMat.SetFloat("_PulsePower",0.0f);
			m_statSelectionMat.SetFloat("_Brightness",1.0f);
			requestingButton.bHighlighted = false;
			return true;
		}
		return true;
	}
}
