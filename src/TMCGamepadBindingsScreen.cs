/*
 * Lets the player assign gamepad controls to game actions on a bindings screen. InitBindings looks
 * up each named label under the given transform, keeps its Text component, and registers a
 * TMCBoundUIBinding that ties that label to one TMCInputManager mapping. SetLocalizedBindingsText
 * writes into the same Text fields, so InitBindings has to run first. While a binding is being
 * captured, CheckForBindingInput polls the keyboard and then the active InControl device, and
 * applies the first input it finds to m_clickedBinding.
 */
using InControl;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
class TMCGamepadBindingsScreen : TMCBindingsScreen
{
    /// <summary>
    /// InitBindings caches these Text components and SetLocalizedBindingsText writes to them.
    /// NonSerialized keeps them out of the class's serialized data despite the Serializable
    /// attribute.
    /// </summary>
    [NonSerialized]
    private Text m_JumpLabel;
    [NonSerialized]
    private Text m_UseLabel;
    [NonSerialized]
    private Text m_ZoomLabel;
    [NonSerialized]
    private Text m_ThrowPickupLabel;
    [NonSerialized]
    private Text m_MapLabel;
    [NonSerialized]
    private Text m_SelectWaypointLabel;
    [NonSerialized]
    private Text m_SelectTrapLabel;
    [NonSerialized]
    private Text m_ChangeEquipmentLabel;
    [NonSerialized]
    private Text m_InventoryLabel;
    [NonSerialized]
    private Text m_TargetAllyLabel;
    [NonSerialized]
    private Text m_EditLabel;
    [NonSerialized]
    private Text m_SummonAlliesLabel;
    [NonSerialized]
    private Text m_DrainLabel;
    [NonSerialized]
    private Text m_FillLabel;
    [NonSerialized]
    private Text m_SummonAlliesAltLabel;

    /// <summary>
    /// Counts the InputControlType values once, when the class is first used. CheckForBindingInput
    /// casts each index from 0 to kNumControls - 1 back to the enum, so the loop treats the enum as
    /// numbered consecutively from zero.
    /// </summary>
    static int kNumControls = System.Enum.GetValues(typeof(InputControlType)).Length;

    protected override void InitBindings(Transform bindingsTransform)
    {
        // Transform.FindChild returns null when no child has that name, and the GetComponent call
        // that follows then fails. Each name here must match a child in the hierarchy exactly.
        Transform childLabel = bindingsTransform.FindChild("JumpLabel");
        m_JumpLabel = childLabel.GetComponent<Text>();
        // Each entry pairs one input mapping with the label it is shown beside. Label names and
        // mappings do not always match: UseLabel goes with s_inputMappingFrob, EditLabel with
        // s_inputMappingInspect, and SummonAlliesLabel with s_inputMappingCharge.
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingJump, childLabel));

        childLabel = bindingsTransform.FindChild("UseLabel");
        m_UseLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingFrob, childLabel));

        childLabel = bindingsTransform.FindChild("ZoomLabel");
        m_ZoomLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingZoom, childLabel));

        childLabel = bindingsTransform.FindChild("ThrowPickupLabel");
        m_ThrowPickupLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingThrowPickup, childLabel));

        childLabel = bindingsTransform.FindChild("MapLabel");
        m_MapLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingMap, childLabel));

        childLabel = bindingsTransform.FindChild("SelectWaypointLabel");
        m_SelectWaypointLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingEquipWaypoint, childLabel));

        childLabel = bindingsTransform.FindChild("SelectTrapLabel");
        m_SelectTrapLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingEquipTrap, childLabel));

        childLabel = bindingsTransform.FindChild("ChangeEquipmentLabel");
        m_ChangeEquipmentLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingCycleEquipment, childLabel));

        childLabel = bindingsTransform.FindChild("InventoryLabel");
        m_InventoryLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingInventory, childLabel));

        childLabel = bindingsTransform.FindChild("TargetAllyLabel");
        m_TargetAllyLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingCycleAlly, childLabel));

        childLabel = bindingsTransform.FindChild("EditLabel");
        m_EditLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingInspect, childLabel));

        childLabel = bindingsTransform.FindChild("SummonAlliesLabel");
        m_SummonAlliesLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingCharge, childLabel));

        childLabel = bindingsTransform.FindChild("DrainLabel");
        m_DrainLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingDrain, childLabel));

        childLabel = bindingsTransform.FindChild("FillLabel");
        m_FillLabel = childLabel.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(false, this, TMCInputManager.s_inputMappingFill, childLabel));

        // This label gets localized text but no TMCBoundUIBinding. It has no entry in
        // m_boundBindingsList and only carries the text written in SetLocalizedBindingsText.
        childLabel = bindingsTransform.FindChild("SummonAlliesAlt");
        m_SummonAlliesAltLabel = childLabel.GetComponent<Text>();
    }

    protected override void SetLocalizedBindingsText()
    {
        m_JumpLabel.text = TMCStrings.JUMP;
        m_UseLabel.text = TMCStrings.USE;
        m_ZoomLabel.text = TMCStrings.ZOOM;
        m_ThrowPickupLabel.text = TMCStrings.THROW_PICKUP;
        m_MapLabel.text = TMCStrings.MAP;
        m_SelectWaypointLabel.text = TMCStrings.SELECT_WAYPOINT;
        m_SelectTrapLabel.text = TMCStrings.SELECT_TRAP;
        m_ChangeEquipmentLabel.text = TMCStrings.CHANGE_EQUIPMENT;
        m_InventoryLabel.text = TMCStrings.INVENTORY;
        m_TargetAllyLabel.text = TMCStrings.TARGET_ALLY;
        m_EditLabel.text = TMCStrings.EDIT;
        m_SummonAlliesLabel.text = TMCStrings.SUMMON_ALLIES;
        m_DrainLabel.text = TMCStrings.DRAIN;
        m_FillLabel.text = TMCStrings.FILL;
        // The text is wrapped in parentheses, so a HOLD_FILL_DRAIN string "X" appears as "(X)".
        m_SummonAlliesAltLabel.text = "(" + TMCStrings.HOLD_FILL_DRAIN + ")";
    }

    /// <summary>
    /// Returns true once this frame's input has been applied to m_clickedBinding, and false when
    /// nothing relevant was pressed. Keyboard keys are checked first and each one returns at once,
    /// so each call performs at most one action.
    /// </summary>
    protected override bool CheckForBindingInput()
    {
        // Escape refreshes the clicked binding instead of assigning a control to it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            m_clickedBinding.Refresh();
            return true;
        }
        // Home restores the binding's default.
        if (Input.GetKeyDown(KeyCode.Home))
        {
            m_clickedBinding.SetToDefault();
            return true;
        }
        // Delete binds InputControlType.None, leaving the action with no gamepad control.
        if (Input.GetKeyDown(KeyCode.Delete))
        {
            m_clickedBinding.BindButton(InputControlType.None);
            return true;
        }

        InputDevice activeDevice = InputManager.ActiveDevice;
        // Scans controls in enum order and stops at the first one pressed this frame. When two
        // buttons go down together, the one with the lower enum value wins.
        for (int i = 0; i < kNumControls; ++i)
        {
            InputControlType currentControl = (InputControlType)i;
            if (!activeDevice.GetControl(currentControl).WasPressed)
            {
                continue;
            }

            // Back, Select, Menu and Share are never bound. Pressing any of them only refreshes
            // the binding, like Escape on the keyboard.
            switch (currentControl)
            {
                case InputControlType.Back:
                case InputControlType.Select:
                case InputControlType.Menu:
                case InputControlType.Share:
                    m_clickedBinding.Refresh();
                    return true;

                default:
                    m_clickedBinding.BindButton(currentControl);
                    return true;
            }
        }

        // Nothing was pressed this frame, and m_clickedBinding is left untouched.
        return false;
    }
}
