using UnityEngine;
using UIToolBox;

/// <summary>
/// A prefab style ScriptableObject that describes some singular action the game can perform,
/// including the all-important audio cue to use and things like text that would display alongside it
/// </summary>
public abstract class TMCNarrativeAction : ScriptableObject, MC_GUIGenericButtonListenerInterface
{   
    #region API
    public delegate void CompletionDelegate(TMCNarrativeAction narrativeActionThatJustGotCompleted);
    
    /// <summary>
    /// Every TMCNarrativeAction derived instance class needs to derive from Instance, so the playback engine can
    /// cache off intermediate playback data.
    /// </summary>
    public abstract class Instance
    {
        /// <summary>
        /// Constructed once for each scriptable prefab used.
        /// </summary>
        /// <param name="actionPrefab"></param>
        public Instance(TMCNarrativeAction actionPrefab)
        {
        	// An instance starts unpresented, so the first StartNarrativeAction counts as the
        	// first time.
        	m_actionPrefab = actionPrefab;
        	m_isInProgress = false;
			m_hasBeenPresented = false;
        }

        /// <summary>
        /// Every Instance must implement code to start a narrative action. Note this life cycle function
        /// shouldn't be confused with Unity's Start(), so I've avoided that name here.
        /// </summary>
        public void StartNarrativeAction(GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate, CompletionDelegate completionDelegate)
        {
            // Starting again while still running first ends the earlier run, which fires its
            // completion callback.
            if (m_isInProgress)
			{
			    EndNarrativeAction();
			}

			// m_firstTime is true only on the first presentation. It controls the one-time
			// inventory notice shown in EndNarrativeAction.
			m_firstTime = !m_hasBeenPresented;
			m_hasBeenPresented = true;
            m_completionDelegate = completionDelegate;
            StartNarrativeActionDerived (sourceObject, effectiveStartDelegate);
			m_isInProgress = true;			
		}
		

        /// <summary>
        /// Called every frame to progress the narrative action
        /// </summary>
        /// <param name="deltaSeconds"></param>
        public abstract void UpdateNarrativeAction( float deltaSeconds );
        
        /// <summary>
        /// Reports back to the systems if this narrative action is finished playing. Note this shouldn't be confused
        /// with Unity's various OnDestroy / Destroy mechanics because the narrative framework won't destroy
        /// our derived classes as part of ending.
        /// </summary>
        public bool IsInProgress()
		{
		    return m_isInProgress;
		}
        
        /// <summary>
        /// Cleans up memory by canceling any effects in place. Note this shouldn't be confused with Unity's OnDestroy
        /// because we rely on explicit C# destruction mechanics via, well, IDisposable Dispose, but that table pattern
        /// requires C# destructor syntax that the Unity compilation setup doesn't like :(
        /// </summary>
		public void EndNarrativeAction()
		{
            // The notice shows only on the first presentation, and only for actions that appear in
            // the archives with notification turned on.
            if (m_firstTime && m_actionPrefab.m_notifyWhenAddedToInventory && m_actionPrefab.IsVisibleInArchives())
			{           
				GlobalManagers.GetInstance().m_screenManager.QueueInfo( TMCStrings.ADDEDTOINVENTORY + ": " + m_actionPrefab.GetLocalizedLabel() );
		    }
			// let derived classes that override cleanup do so
		    EndNarrativeActionDerived();
		
			// finished clean up, before the callback, so a callback that starts this action again
			// starts a new run that stays in progress
		    m_isInProgress = false;

            if (null != m_completionDelegate)
            {
                // The delegate is cleared before it is called, so a callback that starts this
                // action again gets a fresh delegate that is not overwritten.
                CompletionDelegate callback = m_completionDelegate;
                m_completionDelegate = null;
                callback(m_actionPrefab);
            }
		}

		#region MemberVariables
        /// <summary>
		/// Points back to the scriptable object that constructed this instance
		/// </summary>
        public readonly TMCNarrativeAction m_actionPrefab;
        
        private CompletionDelegate m_completionDelegate;

		public bool m_hasBeenPresented;
		#endregion //MemberVariables
		#region PrivateHelpers
	        /// <summary>
	        /// Similar to Start, let's derived classes do whatever housekeeping they need to start a narrative action
	        /// </summary>
	        public abstract void StartNarrativeActionDerived(GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate);
	        
	        /// <summary>
	        /// Similar to Unity's OnDestroy, lets derived classes do whatever housekeeping they need to end a narrative action
	        /// </summary>
	        protected abstract void EndNarrativeActionDerived();	
	   	#endregion //PrivateHelpers        
	    /// <summary>
        /// Reports back to the systems if this narrative action is finished playing. Note this shouldn't be confused
        /// with Unity's various OnDestroy / Destroy mechanics because the narrative framework won't destroy
        /// our derived classes as part of ending.
        /// </summary>
        public abstract bool IsNarrativeActionFinished();

		#region MemberVariables
	        private bool m_isInProgress;
	        private bool m_firstTime = true;
		#endregion //MemberVariables
    }
    
    
    /// <summary>
    /// In the case that this narrative action has someplace to show up as a Inventory item
    /// </summary>
    /// <returns>True if this can show up in the Inventory list of items, false otherwise</returns>
    public abstract bool IsVisibleInArchives();
    
    /// <summary>
    /// Implemented by each derived narrative action to construct the correct narrative action 'instance' object
    /// for its intermediate playback caching needs
    /// </summary>
    /// <returns></returns>
    public abstract Instance CreateNarrativeActionInstance();
    #endregion
    
    /// <summary>
    /// If this narrative action has some kind of presentation that shows up on the Mindspace (like a reference wall object)
    /// then this label describes how that object might describe itself. Can be replaced by localized content. Also note
    /// we may not strictly use this by design
    /// </summary>
    [SerializeField]
	[Tooltip("Only relevant when the containing TMCNarrativeThread has 'storeInArchives' set to true. This is the label shown on the player inventory reference wall. Put LOCALIZE: in front to treat this as a loc tag")]
	private string m_displayedLabel = string.Empty; 

     public string GetLocalizedLabel()
	{
		EnsureLocalizedLabel();
		return m_localizedLabel;
	}

    /// <summary>
    /// Because most actions should only play once - this will cause built-in game system such as subtitles and vo systems 
    /// to prevent repeated presentations
    /// </summary>
    /// <returns></returns>
    public virtual bool CanOnlyBePresentedOnce ()
    {
        return m_onlyPresentOnce;
    }
    

    /// <summary>
    /// This indicates whether this element should be able to be automatically presented. Event Conditions are
    /// for narrative actions that should be explicitly played. By setting this to true, you don't need an EventTrigger to play this
    /// narrative action, but you can still use event triggers to play this action if you so desire.
    /// </summary>
    [Tooltip ("If set to true, then this can only be played by systems that specify the action as opposed to systems that blindly play whatever is next in the narrative thread")]
    public bool m_canOnlyBePlayedExplicitly;
       #region MemberVariables
        private SupportedLanguage m_currentLocalizedLanguage;
       
        /// <summary>
        /// To prevent repeated VO when played explicitly. READABLES WILL IGNORE THIS AND TREAT IT AS FALSE
        /// </summary>
	   [SerializeField]
	   [Tooltip ("To prevent repeated VO when played explicitly. READABLES WILL IGNORE THIS AND TREAT IT AS FALSE")]
	   private bool m_onlyPresentOnce = true;
    
    
        /// <summary>
        /// Sometimes, we don't want the player to know that a reference was added
        /// </summary>
        [Tooltip("Sometimes, we don't want the player to know that a reference was added")]
        public bool m_notifyWhenAddedToInventory = true;

    
	   private string m_localizedLabel = string.Empty;
	  #endregion //MemberVariables 
	  #region PrivateHelpers
	   	private void EnsureLocalizedLabel()
		{
			TMCOptions options = GlobalManagers.GetInstance().m_options;
			// The cached label is reused until the language option changes. An empty result is
			// looked up again on every call.
			if ((m_localizedLabel.Length > 0) && (options.m_language == this.m_currentLocalizedLanguage))
			{
				return;
			}
			m_currentLocalizedLanguage = options.m_language;
			m_localizedLabel = UtilityMethods.GetOptionallyLocalizedString( m_displayedLabel );
		}
	  #endregion //PrivateHelpers 
	  #region MC_GUIGenericButtonListenerInterface
	    
	    public virtual void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
        {
            // no-op, allows for derived classes to override this
            // pattern won't work if readables use the interface, for example
        }
	
		/// <summary>
		/// Defines behavior that a button listener must exhibit when a "flyIn" request for it's button reaches
		/// the end of its cue
		/// </summary>
		/// <param name="requestingButton">Button whose flyIn process has completed</param>
		public virtual void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton) { }
	
		/// <summary>
		/// Defines behavior that a button listener must exhibit when a -flyOut- request for it's button has reached
		/// the end of its cue
		/// </summary>
		/// <param name="requestingButton">Button whose flyOut process has completed</param>
		public virtual void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton) { }

		/// <summary>
		/// Defines behavior that a button listener must exhibit to turn on highlight rendering for its button
		/// </summary>
		/// <param name="requestingButton">Button listener is attmpting to highlight on</param>
		/// <returns>Whether button listener requires higlighted button to need flyout procssing</returns>
		public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
		{
			return false;
		}
	
		/// <summary>
		/// Defines behavior that a button listener must exhibit to trun off highlight rendering for its button
		/// </summary>
		/// <param name="requestingButton">Button listener is attempting to have its highlight turned off</param>
		/// <returns>Whether button listener requires non highlighted button to need flyout processing</returns>
		public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
		{
			return false;
		}
	    #endregion //MC_GUIGenericButtonListenerInterface
}
