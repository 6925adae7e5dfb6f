/*
 * Binds a UI Toggle, found by child name, to a boolean setting with a stored default. Every toggle
 * change, whether from the user or from the setters here, goes to one optional value-change
 * delegate.
 */
using UnityEngine.UI;

internal class TMCBoundUICheckbox : TMCBoundUIInterface<bool>
{
    private bool m_defaultValue;

    public readonly Toggle m_checkbox;

    public delegate void ValueChangeDelegate(bool newValue);
    private ValueChangeDelegate m_valueChangeDelegate;

    #region Methods

    public TMCBoundUICheckbox(UnityEngine.Transform parent, string name, bool defaultValue)
    {
        m_defaultValue = defaultValue;

        m_checkbox = parent.FindChild(name).GetComponent<Toggle>();
        m_checkbox.onValueChanged.AddListener(OnValueChanged);

        var defaultToggleCheckbox = m_checkbox.transform.GetComponentAmongstFirstLevelChildren<Image>();
        // Unity's object truth test. A found Image becomes the toggle's graphic, which the Toggle
        // shows only while it is on.
        if (defaultToggleCheckbox)
        {
            m_checkbox.graphic = defaultToggleCheckbox;
        }
    }

    public void SetToDefaultValue()
    {
        // Setting isOn raises onValueChanged when the value actually changes, so this method and
        // SetCurrentValue also reach the delegate.
        m_checkbox.isOn = m_defaultValue;
    }

    public bool GetCurrentValue()
    {
        return m_checkbox.isOn;
    }

    public void SetCurrentValue(bool value)
    {
        m_checkbox.isOn = value;
    }

    public bool GetDefaultValue()
    {
        return m_defaultValue;
    }

    public void SetDefaultValue(bool value)
    {
        m_defaultValue = value;
    }

    private void OnValueChanged(bool newValue)
    {
        if (m_valueChangeDelegate != null)
        {
            m_valueChangeDelegate(newValue);
        }
    }

    public void SetValueChangeDelegate(ValueChangeDelegate valueChangeDelegate)
    {
        m_valueChangeDelegate = valueChangeDelegate;
    }

    #endregion
}
