/*
 * Binds a UI Slider, found by child name, to a float setting with a default. The value is shown in
 * an optional child Text named "Value", scaled through RangedFloat and formatted according to the
 * range's maximum. The options screen registers the slider as a navigation eater; it then takes
 * Left and Right as fixed steps and swaps its highlight colour while focused.
 */
using UnityEngine;
using UnityEngine.UI;

internal class TMCBoundUISlider : TMCBoundUIInterface<float>, TMCNavigationEaterInterface
{
    private readonly float m_defaultValue;

    public readonly Slider m_slider;

    private readonly Text m_valueText;

    private readonly TMCOptionsScreen m_owningScreen;

    private readonly Color m_originalHighlightColor;

    private readonly RangedFloat m_valueRange;

    private readonly string m_numberFormat;

    #region Methods

    public TMCBoundUISlider(TMCOptionsScreen owningScreen, Transform parent, string name, float defaultValue, RangedFloat valueRange)
    {
        m_owningScreen = owningScreen;
        m_defaultValue = defaultValue;

        m_slider = parent.FindChild(name).GetComponent<Slider>();
        m_slider.onValueChanged.AddListener(OnValueChanged);

        // Captured once so OnNavEaterUnFocus can restore it after focus swaps in the pressed
        // colour.
        m_originalHighlightColor = m_slider.colors.highlightedColor;

        m_valueRange = valueRange;

        // The format follows the range maximum: whole numbers above 99, two decimals below 2, one
        // decimal otherwise. So a scaled 0.5 shows as "0.50" when the maximum is 1.
        if (m_valueRange.m_max > 99)
        {
            m_numberFormat = "0";
        }
        else if (m_valueRange.m_max < 2)
        {
            m_numberFormat = "0.00";
        }
        else
        {
            m_numberFormat = "0.0";
        }

        owningScreen.RegisterNavEater(m_slider, this);

        m_slider.handleRect.anchoredPosition = Vector2.zero;

        Transform valueTextParent = m_slider.transform.FindChild("Value");
        // Without a "Value" child this stays null, and RefreshValuetext then writes nothing.
        m_valueText = valueTextParent ? valueTextParent.GetComponent<Text>() : null;

        RefreshValuetext(defaultValue);
    }

    public float GetCurrentValue()
    {
        return m_slider.value;
    }

    public void SetCurrentValue(float value)
    {
        // Setting value raises onValueChanged only when the value changes; the direct refresh also
        // covers an unchanged value.
        m_slider.value = value;
        RefreshValuetext(value);
    }

    private void OnValueChanged(float newValue)
    {
        RefreshValuetext(newValue);
    }
    public void SetToDefaultValue()
    {
        m_slider.value = m_defaultValue;
        RefreshValuetext(m_defaultValue);
    }

    private void RefreshValuetext(float newValue)
    {
        if (m_valueText)
        {
            m_valueText.text = m_valueRange.GetScaledValue(newValue).ToString(m_numberFormat);
        }
    }

    public void OnNavEaterFocus()
    {
        // ColorBlock is a struct, so it is copied, edited and assigned back for the change to take
        // effect.
        ColorBlock block = m_slider.colors;

        block.highlightedColor = block.pressedColor;

        m_slider.colors = block;
    }

    public void OnNavEaterUnFocus()
    {
        ColorBlock block = m_slider.colors;

        block.highlightedColor = m_originalHighlightColor;

        m_slider.colors = block;
    }

    public bool CheckForNavigationInput()
    {
        if ( TMCInputManager.IsUsingMouseAndKeyboard() )
        {
            return false;
        }

        TMCUINavigationDirection navDirection;
        if (!TMCInputManager.IsAttemptingAnyMenuDirection(out navDirection, allowAnalogStickInput:false, queryingInputEater:m_owningScreen))
        {
            return true;
        }

        switch(navDirection)
        {
            case TMCUINavigationDirection.Left:
            {
                // Steps by 0.01, clamped to 0..1 here whatever the slider's own range, so 0.005
                // goes to 0.
                m_slider.value = Mathf.Max(0, m_slider.value - 0.01f);
                RefreshValuetext(m_slider.value);
            }
            break;

            case TMCUINavigationDirection.Right:
            {
                m_slider.value = Mathf.Min(1, m_slider.value + 0.01f);
                RefreshValuetext(m_slider.value);
            }
            break;
        }

        return true;
    }

    #endregion
}
