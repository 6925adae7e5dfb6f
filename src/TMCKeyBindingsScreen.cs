/*
 * Builds a key-rebinding screen for keyboard and mouse controls on top of TMCBindingsScreen.
 * InitBindings looks up one Text label per action under the given transform, caches it, and
 * registers a TMCBoundUIBinding that pairs the label with an input mapping on TMCInputManager.
 * SetLocalizedBindingsText fills those cached labels with localized strings, so it needs
 * InitBindings to have run first. CheckForBindingInput then reads the next key or mouse press and
 * applies it to m_clickedBinding, the binding chosen in the base class, reporting whether any
 * input was consumed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[System.Serializable()]
internal class TMCKeyBindingsScreen : TMCBindingsScreen
{
    /// <summary>
    /// Each label field is a runtime reference that InitBindings fills from the scene hierarchy.
    /// Because of [NonSerialized], Unity does not save these fields, so they stay null until
    /// InitBindings runs.
    /// </summary>
    [NonSerialized]
    private Text m_MoveForwardLabel;
    [NonSerialized]
    private Text m_MoveLeftLabel;
    [NonSerialized]
    private Text m_MoveBackwardsLabel;
    [NonSerialized]
    private Text m_MoveRightLabel;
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
    /// <summary>
    /// These two labels only show hint text beside another row. No binding is registered for them.
    /// </summary>
    [NonSerialized]
    private Text m_SummonAlliesAltLabel;
    [NonSerialized]
    private Text m_ChangeEquipmentAltLabel;

    /// <summary>
    /// Every lookup below runs in the same three steps: find the child by name, cache its Text,
    /// then append a binding to m_boundBindingsList. The list therefore ends up in the same order
    /// as these blocks. A missing child makes FindChild return null, and the following GetComponent
    /// call then throws, so every named label must exist under bindingsTransform.
    /// </summary>
    protected override void InitBindings(Transform bindingsTransform)
    {
        Transform labelTransform = bindingsTransform.FindChild("MoveForwardLabel");
        m_MoveForwardLabel = labelTransform.GetComponent<Text>();
        // The binding gets the constructor flag true, this screen as owner, the mapping to edit,
        // and the label's transform, which it uses as its on-screen row.
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingMoveForward, labelTransform));

        labelTransform = bindingsTransform.FindChild("MoveLeftLabel");
        m_MoveLeftLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingMoveLeft, labelTransform));

        labelTransform = bindingsTransform.FindChild("MoveBackwardsLabel");
        m_MoveBackwardsLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingMoveBackwards, labelTransform));

        labelTransform = bindingsTransform.FindChild("MoveRightLabel");
        m_MoveRightLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingMoveRight, labelTransform));

        labelTransform = bindingsTransform.FindChild("JumpLabel");
        m_JumpLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingJump, labelTransform));

        labelTransform = bindingsTransform.FindChild("UseLabel");
        m_UseLabel = labelTransform.GetComponent<Text>();
        // The label name and the mapping name differ for some rows. This row is labelled Use but
        // edits s_inputMappingFrob. Likewise Edit edits Inspect, TargetAlly edits CycleAlly,
        // SummonAllies edits Charge and ChangeEquipment edits CycleEquipment.
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingFrob, labelTransform));

        labelTransform = bindingsTransform.FindChild("ZoomLabel");
        m_ZoomLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingZoom, labelTransform));

        labelTransform = bindingsTransform.FindChild("ThrowPickupLabel");
        m_ThrowPickupLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingThrowPickup, labelTransform));

        labelTransform = bindingsTransform.FindChild("MapLabel");
        m_MapLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingMap, labelTransform));

        labelTransform = bindingsTransform.FindChild("SelectWaypointLabel");
        m_SelectWaypointLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingEquipWaypoint, labelTransform));

        labelTransform = bindingsTransform.FindChild("SelectTrapLabel");
        m_SelectTrapLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingEquipTrap, labelTransform));

        labelTransform = bindingsTransform.FindChild("ChangeEquipmentLabel");
        m_ChangeEquipmentLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingCycleEquipment, labelTransform));

        labelTransform = bindingsTransform.FindChild("InventoryLabel");
        m_InventoryLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingInventory, labelTransform));

        labelTransform = bindingsTransform.FindChild("TargetAllyLabel");
        m_TargetAllyLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingCycleAlly, labelTransform));

        labelTransform = bindingsTransform.FindChild("EditLabel");
        m_EditLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingInspect, labelTransform));

        labelTransform = bindingsTransform.FindChild("SummonAlliesLabel");
        m_SummonAlliesLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingCharge, labelTransform));

        labelTransform = bindingsTransform.FindChild("DrainLabel");
        m_DrainLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingDrain, labelTransform));

        labelTransform = bindingsTransform.FindChild("FillLabel");
        m_FillLabel = labelTransform.GetComponent<Text>();
        m_boundBindingsList.Add(new TMCBoundUIBinding(true, this, TMCInputManager.s_inputMappingFill, labelTransform));

        // Unlike the rows above, the two Alt labels only have their Text cached and are not added
        // to m_boundBindingsList. Clicking them therefore cannot start a rebind.
        labelTransform = bindingsTransform.FindChild("SummonAlliesAlt");
        m_SummonAlliesAltLabel = labelTransform.GetComponent<Text>();

        labelTransform = bindingsTransform.FindChild("ChangeEquipmentAlt");
        m_ChangeEquipmentAltLabel = labelTransform.GetComponent<Text>();
    }

    /// <summary>
    /// This writes only the action names into the cached labels. It throws if InitBindings has not
    /// yet set these fields.
    /// </summary>
    protected override void SetLocalizedBindingsText()
    {
        m_MoveForwardLabel.text = TMCStrings.MOVE_FORWARD;
        m_MoveLeftLabel.text = TMCStrings.MOVE_LEFT;
        m_MoveBackwardsLabel.text = TMCStrings.MOVE_BACKWARDS;
        m_MoveRightLabel.text = TMCStrings.MOVE_RIGHT;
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
        // Each Alt hint is wrapped in parentheses. For example, a HOLD_FILL_DRAIN value of "Hold"
        // would display as "(Hold)".
        m_SummonAlliesAltLabel.text = "(" + TMCStrings.HOLD_FILL_DRAIN + ")";
        m_ChangeEquipmentAltLabel.text = "(" + TMCStrings.MOUSE_WHEEL + ")";
    }

    /// <summary>
    /// A keyboard event takes priority. Only if there is none are mouse buttons 0 through 6
    /// checked, in that order, and the first one pressed this frame is bound. For example, if left
    /// and right are pressed in the same frame, Mouse0 wins. The method returns true exactly when
    /// m_clickedBinding was acted on, and it calls m_clickedBinding without a null check, so a
    /// binding must already be selected.
    /// </summary>
    protected override bool CheckForBindingInput()
    {
        bool inputPerformed = false;

        // Unity sets Event.current only during IMGUI event processing. Outside OnGUI it is null,
        // so that case falls through to the Input mouse checks.
        if (null != Event.current && Event.current.type == EventType.KeyDown)
        {
            KeyCode key = Event.current.keyCode;
            switch (key)
            {
                // Escape binds nothing and just calls Refresh on the selected binding.
                case KeyCode.Escape:
                    m_clickedBinding.Refresh();
                    break;
                // Home puts the selected binding back to its default.
                case KeyCode.Home:
                    m_clickedBinding.SetToDefault();
                    break;
                // Delete binds KeyCode.None, which leaves the action without a key.
                case KeyCode.Delete:
                    m_clickedBinding.BindKey(KeyCode.None);
                    break;
                // Any other key, including ones such as Return or Tab, becomes the new binding.
                default:
                    m_clickedBinding.BindKey(key);
                    break;
            }
            // The flag is set for every KeyDown event, including Escape, Home and Delete.
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            // Input.GetMouseButtonDown is true only in the frame the button goes down, so holding
            // a button binds it once.
            m_clickedBinding.BindKey(KeyCode.Mouse0);
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(1))
        {
            m_clickedBinding.BindKey(KeyCode.Mouse1);
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(2))
        {
            m_clickedBinding.BindKey(KeyCode.Mouse2);
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(3))
        {
            m_clickedBinding.BindKey(KeyCode.Mouse3);
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(4))
        {
            m_clickedBinding.BindKey(KeyCode.Mouse4);
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(5))
        {
            m_clickedBinding.BindKey(KeyCode.Mouse5);
            inputPerformed = true;
        }
        else if (Input.GetMouseButtonDown(6))
        {
            m_clickedBinding.BindKey(KeyCode.Mouse6);
            inputPerformed = true;
        }

        // When this is false, no event or mouse press arrived and nothing was changed.
        return inputPerformed;
    }
}
