/*
 * Abstract screen for remapping controls on a canvas built from a prefab. Derived classes fill
 * m_boundBindingsList in InitBindings and read new input in CheckForBindingInput. A three-state
 * cycle drives it. Clicking a binding moves it to AwaitingNewBinding, which locks all buttons and
 * shows the help text. Captured input moves it to Cooldown, and after the cooldown it returns to
 * Ready. Edits live in each binding's working copy until CommitBindings or RevertBindings is
 * called through the interface.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;

[System.Serializable ]
internal abstract class TMCBindingsScreen : TMCScreen , TMCBindingsScreenInterface , TMCInputEaterInterface {
    /// <summary>
    /// Seconds that must pass after a click before input is read as a new binding, and after a
    /// capture before the buttons unlock.
    /// </summary>
    private const float kClickInhibitionDuration = 0.25f;
    private enum BindingState {
        Ready ,
        AwaitingNewBinding ,
        Cooldown
    }       

    [SerializeField]
    private Canvas                  m_bindingsCanvasPrefab = null;

   	[System.NonSerialized]
	private Canvas                  m_bindingsCanvasInstance = null;

    [System.NonSerialized]
    private TMCBoundUIButton        m_backButton = null;
    [System.NonSerialized]
    private TMCBoundUIButton        m_defaultButton = null;
    [System.NonSerialized]
    protected List< TMCBoundUIBinding > m_boundBindingsList = new List< TMCBoundUIBinding >();

    [System.NonSerialized]
	private Text                    m_bindingsHelp = null;

	[System.NonSerialized]
	private bool                    m_isFinished = false;

	/// <summary>
	/// One enumerator field shared by every loop in the class; each loop reassigns it before
	/// iterating.
	/// </summary>
	[System.NonSerialized]
	private List< TMCBoundUIBinding >.Enumerator    m_boundBindingsListIterator;
    /// <summary>
    /// Set by OnBindingClick and cleared by GetBindingsReady. It names the binding that derived
    /// input capture should apply to.
    /// </summary>
    [System.NonSerialized]
    protected TMCBoundUIBinding     m_clickedBinding = null;
    [System.NonSerialized]
    private float                   m_clickInhibitor = 0f;
    [System.NonSerialized]
    private BindingState            m_bindingState = BindingState.Ready;

	public TMCBindingsScreen() : base( TMCScreenPriority.InputBindings ) {

	}


	protected override void InitScreenDerived () {

		m_bindingsCanvasInstance = GameObject.Instantiate( m_bindingsCanvasPrefab ) as Canvas;
		// The canvas stays hidden until ResumeScreenDerived activates it.
		m_bindingsCanvasInstance.gameObject.SetActive(false);

        var bindingsTransform = m_bindingsCanvasInstance.transform;
        m_backButton = new TMCBoundUIButton( bindingsTransform.FindChild( "BackButton" ).GetComponent< Button >() , this.OnBackButtonClicked );
        m_defaultButton = new TMCBoundUIButton( bindingsTransform.FindChild( "DefaultButton" ).GetComponent< Button >() , this.OnDefaultButtonClicked );
        
        // Back and default buttons sit directly under the canvas root; everything after this
        // reassignment is looked up under BindingsPanel instead.
        bindingsTransform = bindingsTransform.FindChild( "BindingsPanel" );

		m_bindingsHelp = bindingsTransform.FindChild( "BindingsHelp" ).GetComponent< Text >();
		m_bindingsHelp.enabled = false;

        this.InitBindings( bindingsTransform );

        // Runs after the buttons, help text and bindings exist, because it writes labels to all of
        // them. The localization event reruns it whenever the language changes.
        SetLocalizedText();

        GlobalManagers.GetInstance().m_eventsManager.RegisterDelegateLocalizationChanged( SetLocalizedText );        
	}

	void SetLocalizedText() {
		m_bindingsHelp.text = TMCStrings.BIND_HELPTEXT;
        m_backButton.SetLabel( TMCStrings.NAVIGATE_BACK );
        m_defaultButton.SetLabel( TMCStrings.DEFAULTS );
        SetLocalizedBindingsText();
    }

    protected abstract void InitBindings( Transform bindingsTransform );

	protected override void StartScreenDerived () {

		m_isFinished = false;

        // Pushed here and popped in StopScreenDerived, so the screen takes input actions only
        // while running.
        TMCInputManager.PushInputEater( this );
        GetBindingsReady();
    }

    protected override void ResumeScreenDerived (TMCScreen previousScreen) {
		m_bindingsCanvasInstance.gameObject.SetActive( true );
	}

	protected override void PauseScreenDerived () {
		m_bindingsCanvasInstance.gameObject.SetActive( false );
	}

	protected override void StopScreenDerived () {
        TMCInputManager.PopInputEater( this );
	}

    protected override void UpdateScreenDerived ( float deltaSeconds ) {

        // In Ready only UI navigation runs and the inhibitor is left alone. The other two states
        // count it down: AwaitingNewBinding toward the point where OnGUIScreenDerived starts
        // polling, and Cooldown until it drops below zero and unlocks the screen.
        switch ( m_bindingState ) {
        case BindingState.Ready :
            TMCInputManager.UpdateNavigationInputForUI( m_backButton.m_button , this );

            break;
        case BindingState.AwaitingNewBinding :
            m_clickInhibitor -= deltaSeconds;
            break;
        case BindingState.Cooldown:
            m_clickInhibitor -= deltaSeconds;
            if ( m_clickInhibitor < 0 ) {
                GetBindingsReady();
            }
            break;
        }
	}

    /// <summary>
    /// Unlocks every binding, back and default button, hides the help text, forgets the clicked
    /// binding and returns to Ready. The inhibitor is re-armed here too, but it only matters once a
    /// binding is clicked, which sets it again.
    /// </summary>
    private void GetBindingsReady() {

        m_boundBindingsListIterator = m_boundBindingsList.GetEnumerator();
        while ( m_boundBindingsListIterator.MoveNext() ) {
            var curBinding = m_boundBindingsListIterator.Current;
            curBinding.m_button.interactable = true;
        }

        m_clickedBinding = null;

        m_backButton.m_button.interactable = true;
        m_defaultButton.m_button.interactable = true;
        m_clickInhibitor = kClickInhibitionDuration;
        m_bindingsHelp.enabled = false;
        m_bindingState = BindingState.Ready;
    }

	protected override void OnGUIScreenDerived() {

        // With the 0.25 s inhibitor, input is read only after it has counted down below or to zero
        // following a click.
        if ( m_clickInhibitor > 0 ) {
            return;
        }

        if ( m_bindingState != BindingState.AwaitingNewBinding ) {
            return;
        }

		// A successful capture starts the cooldown with a fresh 0.25 s, so the same input cannot
		// trigger anything else right away.
		if (CheckForBindingInput()) {
            m_bindingState = BindingState.Cooldown;
			m_clickInhibitor = kClickInhibitionDuration;
		}
	}

    protected abstract void SetLocalizedBindingsText();
    protected abstract bool CheckForBindingInput();

	public override bool IsScreenFinished () {
		return ( m_isFinished );
	}

    /// <summary>
    /// Returns true in every case. Only MenuExit while Ready with no binding clicked finishes the
    /// screen; every other action is absorbed without effect.
    /// </summary>
    public bool OnInputAction( TMCInputAction action ) {

        if ( m_bindingState != BindingState.Ready ) {
            return true;
        }

        if ( m_clickedBinding != null ) {
            return true;
        }

        switch ( action ) {
        default:
            break;

        case TMCInputAction.MenuExit :
            m_isFinished = true;
            break;
        }

        return ( true );
    }

    private void OnBackButtonClicked() {
        m_isFinished = true;
    }

    /// <summary>
    /// Resets each binding's working copy and label to its default; nothing reaches the live
    /// mappings until CommitBindings.
    /// </summary>
    private void OnDefaultButtonClicked() {

        m_boundBindingsListIterator = m_boundBindingsList.GetEnumerator();
        while ( m_boundBindingsListIterator.MoveNext() ) {
            m_boundBindingsListIterator.Current.SetToDefault();
        }
    }

    /// <summary>
    /// Locks the whole screen while awaiting input: every button becomes non-interactable until
    /// GetBindingsReady runs after the cooldown.
    /// </summary>
    public void OnBindingClick( TMCBoundUIBinding clickedBinding ) {

        m_clickInhibitor = kClickInhibitionDuration;
        m_clickedBinding = clickedBinding;

        m_boundBindingsListIterator = m_boundBindingsList.GetEnumerator();
        while ( m_boundBindingsListIterator.MoveNext() ) {
            var curBinding = m_boundBindingsListIterator.Current;
            curBinding.m_button.interactable = false;
        }

        m_backButton.m_button.interactable = false;
        m_defaultButton.m_button.interactable = false;
        m_bindingState = BindingState.AwaitingNewBinding;
        m_bindingsHelp.enabled = true;
    }

    public void CommitBindings() {

        m_boundBindingsListIterator = m_boundBindingsList.GetEnumerator();
        while ( m_boundBindingsListIterator.MoveNext() ) {

            m_boundBindingsListIterator.Current.Commit();    
        }
    }

    public void RevertBindings() {

        m_boundBindingsListIterator = m_boundBindingsList.GetEnumerator();
        while ( m_boundBindingsListIterator.MoveNext() ) {

            m_boundBindingsListIterator.Current.Revert();
        }
    }

    /// <summary>
    /// Returns true at the first binding whose copy differs from its original, and false for an
    /// empty list.
    /// </summary>
    public bool HasBindingBeenAltered() {
        m_boundBindingsListIterator = m_boundBindingsList.GetEnumerator();
        while ( m_boundBindingsListIterator.MoveNext() ) {

            if ( m_boundBindingsListIterator.Current.HasBindingBeenAltered() ) {
                return ( true );
            }
        }
        return ( false );
    }
}
