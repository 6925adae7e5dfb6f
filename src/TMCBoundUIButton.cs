/*
 * Wraps a UI Button: the constructor adds the click callback, attaches a TMCButtonUISupplement
 * through EnsureComponent for highlight queries, and finds the Text under the button that holds
 * the caption.
 */
using UnityEngine.UI;

internal class TMCBoundUIButton
{
    public readonly Button m_button;

    [System.NonSerialized]
    private readonly Text m_label;

    [System.NonSerialized]
    private TMCButtonUISupplement m_uiSupplement;

    #region Methods

    public TMCBoundUIButton(Button uiButton, UnityEngine.Events.UnityAction method)
    {
        m_button = uiButton;
        // Adds to any listeners already on onClick rather than replacing them.
        m_button.onClick.AddListener(method);

        m_uiSupplement = m_button.gameObject.EnsureComponent<TMCButtonUISupplement>();

        m_label = m_button.transform.GetComponentAmongstFirstLevelChildren<Text>();
    }

    public bool IsHighlighted()
    {
        return m_uiSupplement.IsHighlighted();
    }

    public void SetLabel(string label)
    {
        m_label.text = label;
    }

    public string GetButtonLabel()
    {
        return m_label.text;
    }

    #endregion
}
