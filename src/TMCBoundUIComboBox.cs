/*
 * Turns a Button with a child Canvas into a drop-down list of labelled values of type T. Clicking
 * the main button toggles the canvas. Items are cloned from a hidden template button, and choosing
 * one updates the caption, closes the list and calls the value-change delegate. The owning options
 * screen registers it as a navigation eater, so CheckForNavigationInput moves a d-pad cursor
 * between the main button and the items. CheckForOutsideClick closes the list one call after a
 * left click lands off every button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

internal class TMCBoundUIComboBox<T> : TMCBoundUIInterface<T>, TMCNavigationEaterInterface
{
    public readonly TMCBoundUIButton m_mainButton;

    private readonly Canvas m_dropdownCanvas;

    private readonly GameObject m_itemTemplate;

    [System.NonSerialized]
    private readonly List<SelectableItem> m_selectableItems = new List<SelectableItem>();

    public delegate void ValueChangeDelegate(T newValue);
    private ValueChangeDelegate m_valueChangeDelegate;

    /// <summary>
    /// Shared by every loop in this class. Each loop restarts it with GetEnumerator, so it carries
    /// nothing between calls.
    /// </summary>
    [System.NonSerialized]
    private List<SelectableItem>.Enumerator m_selectableItemsIterator;

    [System.NonSerialized]
    private SelectableItem m_defaultItem;

    [System.NonSerialized]
    private SelectableItem m_currentSelectedItem;

    [System.NonSerialized]
    private readonly TMCOptionsScreen m_owningScreen;

    /// <summary>
    /// Set by a left click outside the list and acted on by the next CheckForOutsideClick.
    /// OnMainButtonClick, OnItemSelect and CollapseComboBox clear it.
    /// </summary>
    [System.NonSerialized]
    private bool m_collapseScheduled = false;

    /// <summary>
    /// 0 means the main button; 1..Count means m_selectableItems[index - 1].
    /// </summary>
    [System.NonSerialized]
    private int m_dpadNavIndex = 0;

    #region Methods

    public TMCBoundUIComboBox(TMCOptionsScreen owningScreen, Button uiButton)
    {
        m_owningScreen = owningScreen;
        m_mainButton = new TMCBoundUIButton(uiButton, OnMainButtonClick);
        owningScreen.RegisterNavEater(m_mainButton.m_button, this);

        m_dropdownCanvas = m_mainButton.m_button.transform.GetComponentAmongstFirstLevelChildren<Canvas>();

        m_itemTemplate = m_dropdownCanvas.transform.GetComponentAmongstFirstLevelChildren<Button>().gameObject;
        // The template is only a source for clones and stays hidden; AddComboBoxItem activates
        // each clone.
        m_itemTemplate.SetActive(false);
    }

    public void SetToDefaultValue()
    {
        // Selects the item marked with setAsDefault in AddComboBoxItem and reports its value to
        // the delegate; the open state of the list is untouched.
        m_currentSelectedItem = m_defaultItem;
        m_mainButton.SetLabel(m_defaultItem.GetSelectionLabel());

        if (m_currentSelectedItem != null && m_valueChangeDelegate != null)
        {
            m_valueChangeDelegate(m_currentSelectedItem.m_value);
        }
    }

    public T GetCurrentValue()
    {
        // Needs a selected item, which exists only after SetToDefaultValue, a matching
        // SetCurrentValue or an item click.
        return m_currentSelectedItem.m_value;
    }

    public void SetCurrentValue(T value)
    {
        // Linear search with Equals. The first match is selected through OnItemSelect; if nothing
        // matches, the selection stays and no delegate fires.
        for (m_selectableItemsIterator = m_selectableItems.GetEnumerator(); m_selectableItemsIterator.MoveNext();)
        {
            T itemValue = m_selectableItemsIterator.Current.m_value;
            if (itemValue.Equals(value))
            {
                OnItemSelect(m_selectableItemsIterator.Current);
                return;
            }
        }
    }

    public void ClearAllComboBoxItems()
    {
        CollapseComboBox();

        for (m_selectableItemsIterator = m_selectableItems.GetEnumerator(); m_selectableItemsIterator.MoveNext();)
        {
            Object.Destroy(m_selectableItemsIterator.Current.m_rectTransform.gameObject);
        }

        m_selectableItems.Clear();
    }

    public void AddComboBoxItem(string label, T value, bool setAsDefault)
    {
        // A clone of an inactive template is inactive too, hence the SetActive(true) below.
        var newItem = Object.Instantiate(m_itemTemplate) as GameObject;
        // SetParent keeps the world transform by default, which can change local scale, so
        // localScale is reset to 1 further down.
        newItem.transform.SetParent(m_dropdownCanvas.transform);
        newItem.SetActive(true);

        Button newItemButton = newItem.transform.GetComponent<Button>();
        SelectableItem selectableItem = new SelectableItem(label, value, newItemButton, OnItemSelect);

        // Marking a default sets the caption but neither selects the item nor calls the delegate;
        // SetToDefaultValue does that.
        if (setAsDefault)
        {
            m_defaultItem = selectableItem;
            m_mainButton.SetLabel(label);
        }

        m_selectableItems.Add(selectableItem);
        // The 1-based index of the new item, equal to the item count. The loop below also uses it
        // as a countdown.
        int newItemIndex = m_selectableItems.Count;

        RectTransform rectTransform = newItem.GetComponent<RectTransform>();
        float rectHeight = rectTransform.rect.height;
        float thisOptionsOffset = rectHeight * newItemIndex;
        rectTransform.localScale = new Vector3(1,1,1);

        RectTransform canvasRect = m_dropdownCanvas.GetComponent<RectTransform>();
        // Moves the canvas below the main button by one row plus the list height and sizes it to
        // hold every row. For example, with rows 30 high and a third item added, the offset is 90
        // and the canvas sits at y -120 with height 90.
        canvasRect.anchoredPosition = new Vector2(0, -rectHeight - thisOptionsOffset);
        canvasRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, thisOptionsOffset);

        // Rebuilds every item's position. The first item gets Count * height and each later one
        // sits a row lower, so three rows of 30 sit at 90, 60 and 30.
        for (m_selectableItemsIterator = m_selectableItems.GetEnumerator(); m_selectableItemsIterator.MoveNext();)
        {
            rectTransform = m_selectableItemsIterator.Current.m_rectTransform;
            rectTransform.anchoredPosition = new Vector2(0, newItemIndex * rectHeight);

            newItemIndex--;
        }
    }

    private void OnMainButtonClick()
    {
        // Toggles rather than opens, so a second click on the main button closes the list.
        m_dropdownCanvas.enabled = !m_dropdownCanvas.enabled;
        m_owningScreen.EnsureAllComboBoxesAreCollapsed(this);
        m_collapseScheduled = false; // cancel any scheduled collapse, since we've explicitly clicked the expand button
    }

    private void OnItemSelect(SelectableItem selectedItem)
    {
        m_currentSelectedItem = selectedItem;
        m_mainButton.SetLabel(selectedItem.GetSelectionLabel());
        // Closing here covers both item clicks and SetCurrentValue.
        m_dropdownCanvas.enabled = false;
        m_collapseScheduled = false;

        if (selectedItem != null && m_valueChangeDelegate != null)
        {
            m_valueChangeDelegate(selectedItem.m_value);
        }
    }

    private bool IsComboBoxExpanded()
    {
        return m_dropdownCanvas.enabled;
    }

    public void CollapseComboBox()
    {
        m_dropdownCanvas.enabled = false;
        m_collapseScheduled = false;
    }

    private bool IsAnyButtonHighlighted()
    {
        if (m_mainButton.IsHighlighted())
        {
            return true;
        }

        for (m_selectableItemsIterator = m_selectableItems.GetEnumerator(); m_selectableItemsIterator.MoveNext();)
        {
            if (m_selectableItemsIterator.Current.m_selectableButton.IsHighlighted())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Input.GetKeyDown is true only in the frame the left button goes down, so this must be polled
    /// every frame to see clicks.
    /// </summary>
    public void CheckForOutsideClick()
    {
        if (!IsComboBoxExpanded())
        {
            return;
        }

        if (m_collapseScheduled)
        {
            CollapseComboBox();
        }
        else if (Input.GetKeyDown(KeyCode.Mouse0) && !IsAnyButtonHighlighted())
        {
            // The collapse waits for the next call, and a handler that clears the flag before then
            // keeps the list open.
            m_collapseScheduled = true;
        }
    }

    public void SetValueChangeDelegate(ValueChangeDelegate valueChangeDelegate)
    {
        m_valueChangeDelegate = valueChangeDelegate;
    }

    public void OnNavEaterFocus()
    {
        m_dpadNavIndex = 0; // press down enough times and its back to the top of the combo box.
    }

    public void OnNavEaterUnFocus()
    {
        CollapseComboBox();
        // Moves selection from any item back to the combo's own button as focus leaves.
        m_mainButton.m_button.Select();
    }

    public bool CheckForNavigationInput()
    {
        // Returns false for mouse and keyboard and for Left or Right. It returns true otherwise,
        // including when no direction is pressed.
        if ( TMCInputManager.IsUsingMouseAndKeyboard() )
        {
            return false;
        }

        TMCUINavigationDirection navDirection;
        if (!TMCInputManager.IsAttemptingAnyMenuDirection(out navDirection, allowAnalogStickInput:false, queryingInputEater:m_owningScreen))
        {
            return true;
        }

        bool pressedDpad = false;
        switch(navDirection)
        {
            case TMCUINavigationDirection.Up:
            {
                m_dpadNavIndex -= 1;
                if (m_dpadNavIndex < 0)
                {
                    // Wraps around. With three items, Up from the main button (0) goes to 3, and
                    // Down from 3 returns to 0.
                    m_dpadNavIndex = m_selectableItems.Count;
                }
                pressedDpad = true;
            }
            break;
            case TMCUINavigationDirection.Down:
            {
                m_dpadNavIndex += 1;
                if (m_dpadNavIndex > m_selectableItems.Count)
                {
                    m_dpadNavIndex = 0;
                }
                pressedDpad = true;
            }
            break;

            case TMCUINavigationDirection.Left:
            case TMCUINavigationDirection.Right:
            {
                return false;
            }
        }

        if (pressedDpad)
        {
            if (m_dpadNavIndex > 0)
            {
                // Indexes 1..Count map to items 0..Count-1.
                m_selectableItems[m_dpadNavIndex-1].m_selectableButton.m_button.Select();
            }
            else
            {
                m_mainButton.m_button.Select();
            }
        }

        return true;
    }

    private delegate void ItemDelegate(SelectableItem selectedItem);

    /// <summary>
    /// One list row. It wraps its cloned button and passes its own click to the delegate it was
    /// given, which is OnItemSelect.
    /// </summary>
    private class SelectableItem
    {
        public readonly T m_value;
        public readonly RectTransform m_rectTransform;
        public readonly TMCBoundUIButton m_selectableButton;
        private readonly ItemDelegate m_itemDelegate;

        internal SelectableItem(string label, T value, Button uiButton, ItemDelegate itemDelegate)
        {
            m_selectableButton = new TMCBoundUIButton(uiButton, OnSelectableItemClick);
            m_selectableButton.SetLabel(label);

            m_itemDelegate = itemDelegate;
            m_value = value;
            m_rectTransform = uiButton.GetComponent<RectTransform>();
        }

        public string GetSelectionLabel()
        {
            // The label is read back from the button's Text rather than stored.
            return m_selectableButton.GetButtonLabel();
        }
        private void OnSelectableItemClick()
        {
            m_itemDelegate(this);
        }

    }

    #endregion
}
