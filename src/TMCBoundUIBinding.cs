/*
 * Links one UI button to one input mapping for a bindings screen. It keeps the live mapping and a
 * working copy made at construction. Binding, default and revert calls change only the copy and
 * refresh the button label. Commit writes the copy back to the live mapping. The keyboard flag
 * chooses whether the key code or the controller button is the value read, written and compared.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using InControl;

internal class TMCBoundUIBinding {

    [System.NonSerialized]
    private readonly bool                       m_keyboard;
    [System.NonSerialized]
    private readonly TMCBindingsScreenInterface m_owningScreen;
    [System.NonSerialized]
    private readonly Text                       m_buttonLabel;
    [System.NonSerialized]
    public readonly Button m_button;
    [System.NonSerialized]
    private readonly TMCButtonUISupplement      m_uiSupplement;

    [System.NonSerialized]
    private readonly TMCInputMapping            m_inputMappingOriginal;
    [System.NonSerialized]
    private readonly TMCInputMapping            m_inputMappingInternalCopy;

    public TMCBoundUIBinding( bool keyboard , TMCBindingsScreenInterface owningScreen , TMCInputMapping inputMapping , Transform immediateParent ) {

        m_keyboard = keyboard;
        m_owningScreen = owningScreen;
        m_inputMappingOriginal = inputMapping;
        m_inputMappingInternalCopy = new TMCInputMapping( inputMapping );

        // The button is taken from the first-level children of the given parent, and its label
        // from the button's own first-level children.
        m_button = UtilityMethods.GetComponentAmongstFirstLevelChildren< Button >( immediateParent );
        m_button.onClick.AddListener( this.OnBindingClick );

        m_uiSupplement = UtilityMethods.EnsureComponent< TMCButtonUISupplement >( m_button.gameObject );

        m_buttonLabel = UtilityMethods.GetComponentAmongstFirstLevelChildren< Text >( m_button.transform );
        m_buttonLabel.text = inputMapping.GetInputName( keyboard );
    }

    private void OnBindingClick() {

        // The placeholder label shows until the screen captures input and calls BindKey or
        // BindButton, or a later Refresh, Revert or Commit rewrites it.
        m_buttonLabel.text = "???";
        m_owningScreen.OnBindingClick( this );
    }

    public void Refresh() {
        m_buttonLabel.text = m_inputMappingInternalCopy.GetInputName( m_keyboard );
    }

    public void BindKey ( KeyCode key ) {
        m_inputMappingInternalCopy.SetKeyCode( key );
        m_buttonLabel.text = m_inputMappingInternalCopy.GetInputName( m_keyboard );
    }

    public void BindButton( InputControlType button ) {
        m_inputMappingInternalCopy.SetButton( button );
        m_buttonLabel.text = m_inputMappingInternalCopy.GetInputName( m_keyboard );
    }

    public void SetToDefault() {
        m_inputMappingInternalCopy.ResetToDefault( m_keyboard );
        m_buttonLabel.text = m_inputMappingInternalCopy.GetInputName( m_keyboard );
    }

    /// <summary>
    /// Only the value matching the keyboard flag is written back; the other field of the live
    /// mapping is left as it was.
    /// </summary>
    public void Commit() {
        if ( m_keyboard ) {
            m_inputMappingOriginal.SetKeyCode( m_inputMappingInternalCopy.GetCurrentKeyCode() );
        } else {
            m_inputMappingOriginal.SetButton( m_inputMappingInternalCopy.GetCurrentButton() );
        }
        m_buttonLabel.text = m_inputMappingInternalCopy.GetInputName( m_keyboard );
    }

    public void Revert() {
        if ( m_keyboard ) {
            m_inputMappingInternalCopy.SetKeyCode( m_inputMappingOriginal.GetCurrentKeyCode() );
        } else {
            m_inputMappingInternalCopy.SetButton( m_inputMappingOriginal.GetCurrentButton() );
        }
        m_buttonLabel.text = m_inputMappingInternalCopy.GetInputName( m_keyboard );
    }

    /// <summary>
    /// Compares only the key code for keyboard bindings and only the button otherwise, so a
    /// difference in the other field is not reported.
    /// </summary>
    public bool HasBindingBeenAltered() {
        if ( m_keyboard ) {
            return ( m_inputMappingOriginal.GetCurrentKeyCode() != m_inputMappingInternalCopy.GetCurrentKeyCode() );
        } 
        return ( m_inputMappingOriginal.GetCurrentButton() != m_inputMappingInternalCopy.GetCurrentButton() );            
    }

}
