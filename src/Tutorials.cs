/*
 * Holds per-tutorial data and groups tutorials into trays for the mindspace reference screen. A
 * TMCTutorial picks localized title and body text by input device, and decides whether it may be
 * shown again from m_hasBeenPresented and a reminder interval. It also replays its narrative audio
 * when its reference button is clicked. A TMCTutorialTray collects tutorials through
 * RegisterTutorial. When its button flies in, it builds a scrollable tray with one button per
 * tutorial already presented, each tutorial acting as its own button's listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The presentation flag and time are NonSerialized, so they start at false and zero when loaded.
/// </summary>
[Serializable]
public class TMCTutorial : MC_GUIGenericButtonListenerInterface
{
	[Tooltip("Has priority over m_tutorialVO and also has the benefit of subtitle support")]
	public TMCNarrativeThread m_narrativeThread;

	[Tooltip("Must also specify m_narrativeThread if used. Has priority over m_tutorialVO and also has the benefit of subtitle support")]
	public TMCNarrativeAction m_narrativeAction;

	public bool m_Modal;

	[Tooltip("Which inventory tray should this tutorial be presented under?")]
	public TutorialCategory m_tutorialCategory;

	[Tooltip("This is what shows up in reference mindspace if m_storeAsReference is checked")]
	[SerializeField]
	private string m_tutorialTitle = string.Empty;

	[Tooltip("Shows up onscreen")]
	[SerializeField]
	private string m_tutorialText = string.Empty;

	[Tooltip("If left blank, then use m_tutorialText. Otherwise, use this when controller is detected")]
	[SerializeField]
	private string m_tutorialTextGamepad = string.Empty;

	[Tooltip("If filled in, then this will become the tooltip in the reference mindspace instead of m_tutorialText")]
	[SerializeField]
	private string m_altReferenceText = string.Empty;

	[Tooltip("If filled in, then this will become the tooltip in the reference mindspace instead of m_tutorialTextGamepad")]
	[SerializeField]
	private string m_altReferenceTextGamepad = string.Empty;

	[NonSerialized]
	public bool m_hasBeenPresented;

	/// <summary>
	/// The default of -1 turns reminders off, so after the first presentation
	/// CheckForPermissionToPresent refuses.
	/// </summary>
	[Tooltip("If greater than 0, then the tutorial will retrigger if the player instigates the situation this many seconds after the last presentation of it")]
	[SerializeField]
	public float m_reminderThreshold = -1f;

	/// <summary>
	/// Seconds on GlobalManagers.s_appRealTimeSinceStartup, written only by
	/// ResetTimeOfLastPresentation.
	/// </summary>
	[NonSerialized]
	public float m_timeOfLastPresentation;

	public string GetTutorialTitle()
	{
		return UtilityMethods.GetOptionallyLocalizedString(m_tutorialTitle);
	}

	/// <summary>
	/// Reference text is used only when forReference is set and m_altReferenceText is non-empty. In
	/// either branch the gamepad variant is used only when it is non-empty and the player is not on
	/// mouse and keyboard.
	/// </summary>
	public string GetTutorialText(bool forReference = false)
	{
		string rawText = string.Empty;
		if (forReference && m_altReferenceText.Length > 0)
		{
			rawText = ((m_altReferenceTextGamepad.Length == 0 || TMCInputManager.IsUsingMouseAndKeyboard()) ? m_altReferenceText : m_altReferenceTextGamepad);
		}
		else
		{
			rawText = ((m_tutorialTextGamepad.Length == 0 || TMCInputManager.IsUsingMouseAndKeyboard()) ? m_tutorialText : m_tutorialTextGamepad);
		}
		return UtilityMethods.GetOptionallyLocalizedString(rawText);
	}

	/// <summary>
	/// A tutorial not yet presented always passes. Afterwards it passes only when the threshold is
	/// positive and strictly exceeded: with threshold 30 and last shown at 100 s, at 125 s the gap
	/// of 25 fails and at 131 s it passes.
	/// </summary>
	public bool CheckForPermissionToPresent()
	{
		if (!m_hasBeenPresented)
		{
			return true;
		}
		if (m_reminderThreshold > 0f)
		{
			float secondsSinceLastPresentation = GlobalManagers.s_appRealTimeSinceStartup - m_timeOfLastPresentation;
			return secondsSinceLastPresentation > m_reminderThreshold;
		}
		return false;
	}

	/// <summary>
	/// Does nothing until m_hasBeenPresented is set, so callers must mark the tutorial presented
	/// first or the time is never recorded.
	/// </summary>
	public void ResetTimeOfLastPresentation()
	{
		if (m_hasBeenPresented)
		{
			m_timeOfLastPresentation = GlobalManagers.s_appRealTimeSinceStartup;
		}
	}

	public void PlayTutorialAudio(EffectiveStartDelegate effectiveStartDelegate, TMCNarrativeAction.CompletionDelegate completionDelegate, bool forReplay)
	{
		// Plays only when thread and action are both set; otherwise nothing happens and neither
		// delegate is called.
		if (null != m_narrativeThread && null != m_narrativeAction)
		{
			GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_narrativeAction, WorldManager.s_PlayerObject, effectiveStartDelegate, completionDelegate);
		}
	}

	/// <summary>
	/// A click on the tutorial's reference button replays its narrative with no start or completion
	/// callbacks.
	/// </summary>
	public void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
	{
		PlayTutorialAudio(null, null, true);
	}

	public void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton)
	{
	}

	public void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton)
	{
	}

	public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
	{
		return false;
	}

	public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
	{
		return false;
	}
}
/// <summary>
/// Groups tutorials under one mindspace button; m_trayTitle heads the tray that fly in builds.
/// </summary>
internal class TMCTutorialTray : MC_GUIGenericButtonListenerInterface
{
	public string m_trayTitle;

	public string m_trayTooltip;

	private List<TMCTutorial> m_managedTutorials = new List<TMCTutorial>();

	/// <summary>
	/// Shared enumerator that each loop restarts with GetEnumerator; registering a tutorial during
	/// a loop would make MoveNext throw.
	/// </summary>
	private List<TMCTutorial>.Enumerator m_managedTutorialsIterator;

	public void RegisterTutorial(TMCTutorial tutorialToManage)
	{
		m_managedTutorials.Add(tutorialToManage);
	}

	/// <summary>
	/// True as soon as one registered tutorial has been presented; an empty tray, or one with none
	/// presented, gives false.
	/// </summary>
	public bool HasTutorialsToShow()
	{
		m_managedTutorialsIterator = m_managedTutorials.GetEnumerator();
		while (m_managedTutorialsIterator.MoveNext())
		{
			if (m_managedTutorialsIterator.Current.m_hasBeenPresented)
			{
				return true;
			}
		}
		return false;
	}

	public void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
	{
	}

	/// <summary>
	/// Replaces the clicked button with the tray. It hides the button, anchors the layout at the
	/// button's screen corner, places the title and waveform, then fills a scrollable tray.
	/// </summary>
	public void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton)
	{
		requestingButton.HideButton();
		Vector3 screenCornerPos = requestingButton.GetScreenCornerPos();
		Vector3 registrationPos = screenCornerPos;
		// The registration point moves back along z by the horizontal box padding.
		registrationPos.z -= MindSpaceUIManager.kBoxPadding.x;
		MindSpaceUIManager.SetRegistrationPos(registrationPos, requestingButton.transform.rotation);
		// Set to 4 units along the new registration point's right axis and 2 units down; it is
		// assigned to the waveform object after SetWaveformPositionAndRotation runs.
		Vector3 waveformPos = MindSpaceUIManager.kMindspaceRegistration.position + MindSpaceUIManager.kMindspaceRegistration.right * 4f + new Vector3(0f, -2f, 0f);
		MindSpaceUIManager.SetWaveformPositionAndRotation(MindSpaceUIManager.kMindspaceRegistration);
		MindSpaceUIManager.s_waveformObject.transform.position = waveformPos;
		GameObject trayTitleObject = MC_GUIText.SpawnGUIText(m_trayTitle, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor, MindSpaceUIManager.kStandardButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left);
		MindSpaceUIManager.LineReturn(0.3f, screenCornerPos);
		MC_GUIScrollableTray tray = MC_GUIScrollableTray.SpawnScrollableTray(trayTitleObject.transform, screenCornerPos);
		m_managedTutorialsIterator = m_managedTutorials.GetEnumerator();
		while (m_managedTutorialsIterator.MoveNext())
		{
			TMCTutorial tutorial = m_managedTutorialsIterator.Current;
			// Tutorials not yet presented stay out of the tray.
			if (!tutorial.m_hasBeenPresented)
			{
				continue;
			}
			string tutorialTitle = tutorial.GetTutorialTitle();
			string tutorialText = tutorial.GetTutorialText(true);
			// The tutorial is the button's listener, so a click replays its audio; the reference
			// variant of its text is passed along with the title.
			MC_GUIButton_Generic button = MC_GUIButton_Generic.SpawnGenericButton(tutorial, tutorialTitle, tutorialText, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kTrayTextSize, false);
			tray.AddButton(button);
		}
		// Laid out only after every button is added, with the associated back button passed for
		// both of the last two arguments.
		tray.SetupTray(MindSpaceUIManager.kTrayBoxLineWidth, MindSpaceUIManager.kBoxPadding, MC_GUIButton.s_associatedBackButton, MC_GUIButton.s_associatedBackButton);
	}

	public void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton)
	{
		// Flying out calls BuildPlayerInventory to rebuild the inventory.
		MindSpaceUIManager.BuildPlayerInventory();
	}

	public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
	{
		return false;
	}

	public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
	{
		return false;
	}
}
