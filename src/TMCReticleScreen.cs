using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TMCReticleScreen : TMCScreen
{

    //====================================
    // Types
    //====================================
    public enum ReticleType
    {
        Outside,
        Mindspace,
        Dynamic
    }

    //====================================
    // Data
    //====================================

    private readonly ReticleType m_reticleType;
	private Canvas m_reticleCanvasInstance;
	private Animator m_TrapCircleAnimator;
    private Animator m_WaypointAnimator;

    private Text m_useLabel;
    private Text m_useLabelGamePad;
    private Text m_useButton;

    private GameObject m_EditHud;
    private GameObject m_EditHudGamePad;
    private Text m_EditHudText;
    private Text m_EditHudGamePadText;
    private Text m_EditButton;

    private GameObject m_cycleAllyHud;
    private GameObject m_cycleAllyHudGamePad;
    private Text m_cycleAllyHudGamePadText;
    private Text m_cycleAllyButton;

    private GameObject m_UseHud;
    private GameObject m_UseHudGamePad;

    private GameObject m_fillHud;
    private GameObject m_fillHudGamePad;

    private GameObject m_drainHud;
    private GameObject m_drainHudGamePad;
    private Text m_drainHudText;
    private Text m_drainHudGamePadText;
    private Text m_drainButton;

    private GameObject m_pickupHud;
    private GameObject m_pickupHudGamePad;
    private Text m_pickupHudText;
    private Text m_pickupHudGamePadText;
    private Text m_pickupButton;

    private GameObject m_throwHud;
    private GameObject m_throwHudGamePad;
    private Text m_throwLabel;
    private Text m_throwLabelGamePad;
    private Text m_throwButton;

    private Text m_fillLabel;
    private Text m_fillLabelGamePad;
    private Text m_fillButton;

    private GameObject m_dotReticle;

	private bool m_trapReticleOn;
    private bool m_waypointReticleOn;

	private bool m_editHudVisible;
    private bool m_cycleAllyHudVisible;
    private bool m_pickupHudVisible;
	private bool m_useHudVisible;
    private bool m_fillHudVisible;
    private bool m_drainHudVisible;
    private bool m_throwHudVisible;

    private bool m_showReticle;
    private bool m_isAppropriateForThisLevel;

    private static int kOnTriggerID = Animator.StringToHash("On");
	private static int kOffTriggerID = Animator.StringToHash("Off");

	private static string s_scratchLabel = string.Empty;

    //====================================
    // TMCReticleScreen 
    //====================================

    public TMCReticleScreen(ReticleType reticleType)
        : base(TMCScreenPriority.Ambient)
    {
        m_reticleType = reticleType;
    }

    protected override void InitScreenDerived()
    {
        InitReticle();
        var appropriate = UnityEngine.Application.loadedLevelName != "0-TitleScreen";
        m_isAppropriateForThisLevel = appropriate;
    }

    private void InitReticle()
    {
        m_reticleCanvasInstance = m_owningManager.CreateReticleCanvasInstance();
		m_reticleCanvasInstance.enabled = false;
        m_reticleCanvasInstance.gameObject.SetActive(true);

		var recticleTransform = m_reticleCanvasInstance.transform;

		m_UseHud = recticleTransform.FindChild("Use").gameObject;
		m_useLabel = m_UseHud.GetComponent<Text>();

		m_UseHudGamePad = recticleTransform.FindChild("UseGamePad").gameObject;
		m_useLabelGamePad = m_UseHudGamePad.GetComponent<Text>();
        m_useButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_UseHudGamePad.transform);

        m_EditHud = recticleTransform.FindChild("Edit").gameObject;
		m_EditHudText = m_EditHud.GetComponent<Text>();

		m_EditHudGamePad = recticleTransform.FindChild("EditGamePad").gameObject;
		m_EditHudGamePadText = m_EditHudGamePad.GetComponent<Text>();
        m_EditButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_EditHudGamePad.transform);

        m_EditHud.SetActive(false);
		m_EditHudGamePad.SetActive(false);

        m_cycleAllyHud = recticleTransform.FindChild("CycleAlly").gameObject;
        m_cycleAllyHud.SetActive(false);

        m_cycleAllyHudGamePad = recticleTransform.FindChild("CycleAllyGamePad").gameObject;
        m_cycleAllyHudGamePadText = m_cycleAllyHudGamePad.GetComponent<Text>();
        m_cycleAllyButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_cycleAllyHudGamePad.transform);
        m_cycleAllyHudGamePad.SetActive(false);

        m_fillHud = recticleTransform.FindChild("Fill").gameObject;
		m_fillLabel = m_fillHud.GetComponent<Text>();

        m_fillHudGamePad = recticleTransform.FindChild("FillGamePad").gameObject;
        m_fillLabelGamePad = m_fillHudGamePad.GetComponent<Text>();
        m_fillButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_fillHudGamePad.transform);

        m_drainHud = recticleTransform.FindChild("TakeLife").gameObject;
		m_drainHudText = m_drainHud.GetComponent<Text>();

        m_throwHud = recticleTransform.FindChild("Throw").gameObject;
        m_throwLabel = m_throwHud.GetComponent<Text>();

        m_throwHudGamePad = recticleTransform.FindChild("ThrowGamePad").gameObject;
        m_throwLabelGamePad = m_throwHudGamePad.GetComponent<Text>();
        m_throwButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_throwHudGamePad.transform);

		m_TrapCircleAnimator = recticleTransform.FindChild("TrapCircle").GetComponent<Animator>();
		m_TrapCircleAnimator.updateMode = UnityEngine.AnimatorUpdateMode.UnscaledTime;

        m_WaypointAnimator = recticleTransform.FindChild("WaypointReticle").GetComponent<Animator>();
        m_WaypointAnimator.updateMode = UnityEngine.AnimatorUpdateMode.UnscaledTime;

        m_pickupHud = recticleTransform.FindChild("Pickup").gameObject;
        m_pickupHudGamePad = recticleTransform.FindChild("PickupGamePad").gameObject;

        m_pickupHudText = m_pickupHud.GetComponent<Text>();
        m_pickupHudGamePadText = m_pickupHudGamePad.GetComponent<Text>();
        m_pickupButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_pickupHudGamePad.transform);

        m_drainHudGamePad = recticleTransform.FindChild("TakeLifeGamePad").gameObject;
        m_drainHudGamePadText = m_drainHudGamePad.GetComponent<Text>();
        m_drainButton = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_drainHudGamePad.transform);

        m_dotReticle = recticleTransform.FindChild("Dot").gameObject;

        if (m_reticleType == ReticleType.Mindspace && MindSpaceUIManager.s_mindSpaceIsFancy)
        {
            m_dotReticle.GetComponent<Image>().color = Color.black;
        }
        
		m_pickupHud.SetActive(false);
		m_UseHud.SetActive(false);
        m_fillHud.SetActive(false);
        m_drainHud.SetActive(false);
        m_throwHud.SetActive(false);

        m_pickupHudGamePad.SetActive(false);
        m_UseHudGamePad.SetActive(false);
        m_fillHudGamePad.SetActive(false);
        m_drainHudGamePad.SetActive(false);
        m_throwHudGamePad.SetActive(false);

        m_dotReticle.SetActive(false);

		m_TrapCircleAnimator.ResetTrigger(kOnTriggerID);
		m_TrapCircleAnimator.ResetTrigger(kOffTriggerID);
		m_TrapCircleAnimator.SetTrigger(kOffTriggerID);
		m_TrapCircleAnimator.gameObject.GetComponent<Image>().enabled = false;
		m_trapReticleOn = false;

        m_WaypointAnimator.ResetTrigger(kOnTriggerID);
        m_WaypointAnimator.ResetTrigger(kOffTriggerID);
        m_WaypointAnimator.SetTrigger(kOffTriggerID);
        m_WaypointAnimator.gameObject.GetComponent<Image>().enabled = false;
        m_waypointReticleOn = false;
    }

    private static void CalculateAppropriateButtonSymbols(TMCInputMapping inputMapping, string label, Text mainText, Text buttonText)
    {
        string gamePadLabel = inputMapping.GetInputName(false, true);
        if (";" == gamePadLabel)
        {
            mainText.text = inputMapping.GetInputName(false, false)+":"+label;
            buttonText.text = string.Empty;
        }
        else
        {
            mainText.text = ":" + label;
            buttonText.text = gamePadLabel;
        }
    }

    private void SetPickupLabel()
    {
        m_pickupHudText.text = TMCInputManager.s_inputMappingThrowPickup.GetInputName(true, false)+":"+TMCStrings.PICKUP;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingThrowPickup, TMCStrings.PICKUP, m_pickupHudGamePadText, m_pickupButton);
    }

    private void SetCycleAllyLabel()
    {
        m_cycleAllyHud.GetComponent<Text>().text = TMCInputManager.s_inputMappingCycleAlly.GetInputName(true, false)+":"+TMCStrings.CYCLE_ALLY;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingCycleAlly, TMCStrings.CYCLE_ALLY, m_cycleAllyHudGamePadText, m_cycleAllyButton);
    }

    private void SetDrainLabel()
    {
        m_drainHudText.text = TMCInputManager.s_inputMappingDrain.GetInputName(true, false) + ":" + TMCStrings.TAKE_LIFE;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingDrain, TMCStrings.TAKE_LIFE, m_drainHudGamePadText, m_drainButton);
    }

	private void SetEditLabel(string editLabel)
	{
        m_EditHudText.text = TMCInputManager.s_inputMappingInspect.GetInputName(true, false)+":"+editLabel;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingInspect, editLabel, m_EditHudGamePadText, m_EditButton);
	}

    private void SetFillLabel(string fillLabel)
    {
        m_fillLabel.text = TMCInputManager.s_inputMappingFill.GetInputName(true, false) + ":" + fillLabel;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingFill, fillLabel, m_fillLabelGamePad, m_fillButton);
    }

    private void SetUseLabel(string useLabel)
    {
        m_useLabel.text = TMCInputManager.s_inputMappingFrob.GetInputName(true, false) + ":" + useLabel;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingFrob, useLabel, m_useLabelGamePad, m_useButton);
    }

    private void SetThrowLabel(string throwLabel)
    {
        m_throwLabel.text = TMCInputManager.s_inputMappingThrowPickup.GetInputName(true, false) + ":" + throwLabel;
        CalculateAppropriateButtonSymbols(TMCInputManager.s_inputMappingThrowPickup, throwLabel, m_throwLabelGamePad, m_throwButton);
    }

    protected override void StartScreenDerived()
    {
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        ShowUseHud(false, false);
        ShowEditHud(false, false);
        ShowCycleAllyHud(false, false);
        ShowPickupHud(false, false);
        ShowThrowHud(false, false);
        ShowFillHud(false, false);
        ShowDrainHud(false, false);
        ShowTrapReticle(false);
        ShowWaypointReticle(false);
    }

    protected override void PauseScreenDerived()
    {
        m_reticleCanvasInstance.enabled = false;
    }

    protected override void StopScreenDerived()
    {
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        m_showReticle = (m_isAppropriateForThisLevel &&
            !MapManager.m_DisplayingMap && 
            !TMCScreenManager.s_hideUI && 
            DemoSceneControl.s_inspectionIsAllowed &&
            PlayerInput.InputEnabled &&
            !TMCInputManager.IsButtonInputInhibited(null) &&
            !MC_GUIInput.bLockMindspaceInput &&
            !WorldManager.s_PlayerBody.m_InCutscene &&
            !WorldManager.s_PlayerBody.m_InPartialCutscene);
#if !NO_FINAL_SHIPPING_GAME_FEATURE

        if (m_showReticle)
        {
            TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
            if (null != finalShippingGame)
            {
                m_showReticle = !finalShippingGame.IsGameInProgress();
            }
        }
#endif

        m_reticleCanvasInstance.enabled = m_showReticle;

        if (m_showReticle)
        {
            DisplayRelevantPlayerReticle();
        }
        else
        {
            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOff(false);
        }
    }

    private void DisplayRelevantPlayerReticle()
    {
        bool displayPickupOption = false;
        bool displayFillOption = false;
        bool displayDrainOption = false;
        bool displayInspectOption = false;
        bool displayCycleAllyOption = false;
        bool creatureIsHeld = false;
        bool displaySprayOptions = false;

        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        FillDrainInterface fillDrainTarget = WorldManager.s_PlayerBrain.GetFillDrainTarget();
        bool insideMindSpace = false;

        switch (m_reticleType)
        {
            case ReticleType.Mindspace:
                insideMindSpace = true;
                break;
            case ReticleType.Outside:
                insideMindSpace = false;
                break;
            case ReticleType.Dynamic:
                bool outerLimitContained;
                insideMindSpace  = MindSpaceUIManager.IsInsideMindSpace(out outerLimitContained);
                break;
        }

		if (!insideMindSpace)
		{
            displaySprayOptions = WorldManager.s_PlayerBody.CanSpray();

            if (fillDrainTarget != null)
            {
                BodyComponentNPC targetBody = fillDrainTarget as BodyComponentNPC;
                TMCAllegiance allegianceToHero = TMCAllegiance.Neutral;
                string displayName = string.Empty;
                if (targetBody)
                {
                    displayName = targetBody.GetDisplayName();
                    BehaviorComCreature targetCreature = targetBody.GetBehaviorCapabilities(true) as BehaviorComCreature;
                    allegianceToHero = targetCreature.DetermineAllegianceToHero();
                }
                if (displaySprayOptions)
                {
                    bool fillFlavorDiscovered;
                    displayFillOption = fillDrainTarget.CanStartFill(out fillFlavorDiscovered);
                    if (displayFillOption)
                    {
                        s_scratchLabel = TMCStrings.FILL;
                        switch (allegianceToHero)
                        {
                            case TMCAllegiance.Ally:
                                s_scratchLabel = s_scratchLabel + " " + TMCStrings.ALLY;
                                break;
                            case TMCAllegiance.Enemy:
                                s_scratchLabel = s_scratchLabel + " " + TMCStrings.ENEMY;
                                break;
                        }
                        SetFillLabel(s_scratchLabel);
                    }

                    displayDrainOption = fillDrainTarget.CanStartDrain(WorldManager.s_worldCamera.transform.position);
                    if (displayDrainOption)
                    {
                        SetDrainLabel();
                    }
                    else if (fillDrainTarget is WellObjectScript && globalManagers.m_LifePoolManager.IsLifeReserveEffectivelyDepleted())
                    {
                        globalManagers.m_screenManager.SetStatusMsg(TMCStrings.LIFERESERVEDEPLETED, 0.5f, fillDrainTarget.GetOwningObject());
                    }
                }
                if (WorldManager.s_playerInventory.m_playerCanInspect)
                {
                    displayInspectOption = fillDrainTarget.CanBeInspected(WorldManager.s_worldCamera.transform.position);
                    if (displayInspectOption)
                    {
                        s_scratchLabel = TMCStrings.EDIT;
                        if (displayName.Length > 0)
                        {
                            s_scratchLabel = s_scratchLabel + " " + displayName;
                        }
                        SetEditLabel(s_scratchLabel);

                        if (allegianceToHero == TMCAllegiance.Ally)
                        {
                            displayCycleAllyOption = WorldManager.s_PlayerBrain.HasMultipleAlliesToCycle();
                            if (displayCycleAllyOption)
                            {
                                SetCycleAllyLabel();
                            }
                        }
                    }
                }
            }

            creatureIsHeld = (null != WorldManager.s_PlayerBody.GetCarriedCreature());
            displayPickupOption = !creatureIsHeld && (null != WorldManager.s_PlayerBrain.GetPickupTarget());
            if (displayPickupOption)
            {
                SetPickupLabel();
            }
        }

        bool displayUseOption = false;
        FrobbableInterface frobTargetInterface = WorldManager.s_PlayerBrain.GetFrobTarget();
        if (frobTargetInterface != null)
        {
            displayUseOption = frobTargetInterface.CanBeFrobbed(WorldManager.s_PlayerBody);
            if (displayUseOption)
            {
                SetUseLabel(frobTargetInterface.GetUseLabel());

                creatureIsHeld = false; // This is just a convenience for us to skip a test later.
            }
        }

        bool showReticleText = globalManagers.m_options.m_reticleText;
        bool showMouseAndKeyboardHud = TMCInputManager.IsUsingMouseAndKeyboard();

        ShowUseHud(displayUseOption && showReticleText, showMouseAndKeyboardHud);
        ShowEditHud(displayInspectOption && showReticleText, showMouseAndKeyboardHud);
        ShowCycleAllyHud(displayCycleAllyOption && showReticleText, showMouseAndKeyboardHud);
        ShowPickupHud(displayPickupOption && showReticleText, showMouseAndKeyboardHud);
        ShowThrowHud(creatureIsHeld && showReticleText, showMouseAndKeyboardHud);
        ShowFillHud(displayFillOption && showReticleText, showMouseAndKeyboardHud);
        ShowDrainHud(displayDrainOption && showReticleText, showMouseAndKeyboardHud);

        TargetHitInfo trapHitInfo=WorldManager.s_PlayerBrain.GetTrapHitInfo();
        bool displayTrap = false;
        if (trapHitInfo.m_isValid)
        {
            displayTrap = displaySprayOptions && SpraySelection.Trap == WorldManager.s_PlayerFunctionsScript.m_EquippedSpray;
        }
        ShowTrapReticle(displayTrap);

        bool displayWaypoint = false;
        if (!displayTrap)
        {
            TargetHitInfo waypointHitInfo = WorldManager.s_PlayerBrain.GetWaypointHitInfo();
            if (waypointHitInfo.m_isValid)
            {
                displayWaypoint = WorldManager.s_PlayerBody.CanPlaceWaypoint();
            }
        }
        ShowWaypointReticle(displayWaypoint);

		bool showDotReticle = insideMindSpace || (!displayTrap && !displayWaypoint && !WorldManager.s_isWorldSimulationPaused && !WorldManager.s_PlayerBody.m_InCutscene && !WorldManager.s_PlayerBody.m_InPartialCutscene);
		
        if (creatureIsHeld)
        {
            bool isAimingOK;
            bool dropEnabled;
            isAimingOK = WorldManager.s_PlayerBody.IsAimingForThrow(out dropEnabled);
            if (isAimingOK)
            {
                showDotReticle = false;
                if (dropEnabled)
                {
                    SetThrowLabel(TMCStrings.DROP);
                }
                else
                {
                    SetThrowLabel(TMCStrings.THROW);
                }
            }
            else
            {
                SetThrowLabel(TMCStrings.AIM);
            }
        }

		m_dotReticle.SetActive(showDotReticle);
	}

	
	private void ShowEditHud(bool On, bool mouseAndKey)
	{
		if (On && !m_editHudVisible)
		{
            GameObject gameObject = mouseAndKey ? m_EditHud : m_EditHudGamePad;
            gameObject.SetActive(true);
			m_editHudVisible = true;
		}
		else if (!On && m_editHudVisible)
		{
			m_EditHud.SetActive(false);
			m_EditHudGamePad.SetActive(false);
			m_editHudVisible = false;
		}
	}
    
    private void ShowCycleAllyHud(bool On, bool mouseAndKey)
    {
        if (On && !m_cycleAllyHudVisible)
        {
            GameObject gameObject = mouseAndKey ? m_cycleAllyHud : m_cycleAllyHudGamePad;
            gameObject.SetActive(true);
            m_cycleAllyHudVisible = true;
        }
        else if (!On && m_cycleAllyHudVisible)
        {
            m_cycleAllyHud.SetActive(false);
            m_cycleAllyHudGamePad.SetActive(false);
            m_cycleAllyHudVisible = false;
        }
    }


    private void ShowUseHud(bool On, bool mouseAndKey)
	{
		if (On && !m_useHudVisible)
		{
            GameObject gameObject = mouseAndKey ? m_UseHud : m_UseHudGamePad;
            gameObject.SetActive(true);
			m_useHudVisible = true;
		}
		else if (!On && m_useHudVisible)
		{
			m_UseHud.SetActive(false);
			m_UseHudGamePad.SetActive(false);
			m_useHudVisible = false;
		}
	}

    private void ShowFillHud(bool On, bool mouseAndKey)
    {
        if (On && !m_fillHudVisible)
        {
            GameObject gameObject = mouseAndKey ? m_fillHud : m_fillHudGamePad;
            gameObject.SetActive(true);
            m_fillHudVisible = true;
        }
        else if (!On && m_fillHudVisible)
        {
            m_fillHud.SetActive(false);
            m_fillHudGamePad.SetActive(false);
            m_fillHudVisible = false;
        }
    }

    private void ShowPickupHud(bool On, bool mouseAndKey)
    {
        if (On && !m_pickupHudVisible)
        {
            GameObject gameObject = mouseAndKey ? m_pickupHud : m_pickupHudGamePad;
            gameObject.SetActive(true);
            m_pickupHudVisible = true;
        }
        else if (!On && m_pickupHudVisible)
        {
            m_pickupHud.SetActive(false);
            m_pickupHudGamePad.SetActive(false);
            m_pickupHudVisible = false;
        }
    }

    private void ShowDrainHud(bool On, bool mouseAndKey)
    {
        if (On && !m_drainHudVisible)
        {
            GameObject gameObject = mouseAndKey ? m_drainHud : m_drainHudGamePad;
            gameObject.SetActive(true);
            m_drainHudVisible = true;
        }
        else if (!On && m_drainHudVisible)
        {
            m_drainHud.SetActive(false);
            m_drainHudGamePad.SetActive(false);
            m_drainHudVisible = false;
        }
    }

    private void ShowThrowHud(bool On, bool mouseAndKey)
    {
        if (On && !m_throwHudVisible)
        {
            GameObject gameObject = mouseAndKey ? m_throwHud : m_throwHudGamePad;
            gameObject.SetActive(true);
            m_throwHudVisible = true;
        }
        else if (!On && m_throwHudVisible)
        {
            m_throwHud.SetActive(false);
            m_throwHudGamePad.SetActive(false);
            m_throwHudVisible = false;
        }
    }

    private void ShowTrapReticle(bool On)
	{
		if (On && !m_trapReticleOn)
		{
			m_TrapCircleAnimator.ResetTrigger(kOffTriggerID);
			m_TrapCircleAnimator.SetTrigger(kOnTriggerID);
			m_trapReticleOn = true;
		}
		else if (!On && m_trapReticleOn)
		{
			m_TrapCircleAnimator.ResetTrigger(kOnTriggerID);
			m_TrapCircleAnimator.SetTrigger(kOffTriggerID);
			m_trapReticleOn = false;
		}
	}

    private void ShowWaypointReticle(bool On)
    {
        if (On && !m_waypointReticleOn)
        {
            m_WaypointAnimator.ResetTrigger(kOffTriggerID);
            m_WaypointAnimator.SetTrigger(kOnTriggerID);
            m_waypointReticleOn = true;
        }
        else if (!On && m_waypointReticleOn)
        {
            m_WaypointAnimator.ResetTrigger(kOnTriggerID);
            m_WaypointAnimator.SetTrigger(kOffTriggerID);
            m_waypointReticleOn = false;
        }
    }

    protected override void OnGUIScreenDerived()
    {
    }
    
    public override bool IsScreenFinished()
    {
        return false;
    }
}
