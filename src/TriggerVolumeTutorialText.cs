/*
 * Shows help when the player object enters the trigger. It either shows a tutorial chosen by enum
 * through the tutorial manager, or shows custom text picked by input device as a pop-up or a modal
 * notice. It registers with the world manager on Start, unregisters on destroy unless shutting
 * down, and saves no state.
 */
using UnityEngine;
using System.Collections.Generic;  // Dictionary

public class TriggerVolumeTutorialText : MonoBehaviour, SaveLoadComponentInterface 
{
    [SerializeField]
    [Tooltip("This is used only if m_HelpText is empty")]
    TutorialEnum m_tutorialEnum;

    [Tooltip("Using this causes m_tutorialEnum to get ignored")]
    public string m_HelpText = string.Empty;

    [Tooltip("This shows up if m_HelpText is not empty and the Xbox controller is being used")]
    public string m_HelpTextGamepad;

    public float fDisplayTime;

    public Color m_DisplayColor;

    public bool bModal;
    public bool bAutoDisable = true;

    bool m_useTutorialSystem;

    void Start()
    {
		GlobalManagers.GetInstance().m_WorldManager.RegisterTutorialVolume(this);
        // An empty m_HelpText selects tutorial mode; otherwise both strings are localized once
        // here.
        m_useTutorialSystem = (0 == m_HelpText.Length);

        if (!m_useTutorialSystem)
        {
            m_HelpText = UtilityMethods.GetOptionallyLocalizedString(m_HelpText);
            m_HelpTextGamepad = UtilityMethods.GetOptionallyLocalizedString(m_HelpTextGamepad);
        }
    }

    void OnDestroy()
    {
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
        GlobalManagers.GetInstance().m_WorldManager.UnRegisterTutorialVolume(this);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject != WorldManager.s_PlayerObject)
        {
            return;
        }
        if (m_useTutorialSystem)
        {
            GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(m_tutorialEnum);
        }
        else
        {
            bool bUsingMouseKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();

            // Empty gamepad text falls back to the keyboard text. The fallback is stored in the
            // field, so later entries skip this step.
            if (0 == m_HelpTextGamepad.Length)
            {
                m_HelpTextGamepad = m_HelpText;
            }

            string helpText = bUsingMouseKeyboard ? m_HelpText : m_HelpTextGamepad;
            helpText = UtilityMethods.GetOptionallyLocalizedString(helpText);

            if (!bModal)
            {
                GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(helpText, fDisplayTime, m_DisplayColor, false);
            }
            else
            {
                MindSpaceUIManager.DisplayModalText(helpText, TMCModalDialogueScreen.Purpose.Notification, null);
            }
        }
        // This runs in both modes, so with auto-disable on, the volume fires once; bModal matters
        // only for custom text.
        if (bAutoDisable)
        {
            gameObject.SetActive(false);
        }
    }

	////////////////////////////////
	// SaveLoadComponentInterface
	////////////////////////////////
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}


	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		string template = "{0}.{1}.{2}";
		return string.Format(template, savedInstanceID, "TutorialVolume", propertyName);
	}

	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
	} 

	public void PreLoadComponent()
	{
	}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
	}

	public void PostLoadComponent()
	{
	}
}
