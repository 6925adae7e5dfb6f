using UnityEngine;

/// <summary>
/// Concrete implementation of a TMCNarrativeAction that plays a music file once.
/// </summary>
public class TMCNarrativeActionMusic : TMCNarrativeAction
{
    #region NarrativeAction
        public class Instance : TMCNarrativeAction.Instance
        {
        	public Instance(TMCNarrativeActionMusic actionPrefab) : base(actionPrefab)
            {
            }
            public override void StartNarrativeActionDerived(GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate)
            {
                TMCNarrativeActionMusic thisAction = m_actionPrefab as TMCNarrativeActionMusic;
                m_instanceCue = thisAction.m_audioCue;
                
				GlobalManagers gms = GlobalManagers.GetInstance();

				gms.m_VOManager.PlayMusic( m_instanceCue );

				// The timer is set to the cue's longest clip but is never read here. The finished
				// check asks the VO manager instead.
				m_currentActionTimer = m_instanceCue.MaxClipLength();

                if (null != effectiveStartDelegate)
                {
                    effectiveStartDelegate();
                }
            }

            public override void UpdateNarrativeAction(float deltaSeconds)
            {
				// no bookkeeping love to give here
            }

			protected override void EndNarrativeActionDerived()
			{
			}

			public override bool IsNarrativeActionFinished()
			{
                // Finished as soon as the VO manager no longer reports this cue as playing.
                return !GlobalManagers.GetInstance().m_VOManager.IsMusicCueInProgress( m_instanceCue );			
			}
            
            public float m_currentActionTimer;
            public GameObject m_speakerObject;
            private SECTR_AudioCue m_instanceCue;
        }
        
        public override TMCNarrativeAction.Instance CreateNarrativeActionInstance()
        {
            return new TMCNarrativeActionMusic.Instance(this);
        }
        
        /// <summary>
        /// This presenter never populates things on the Reference Wall
        /// </summary>
        /// <returns></returns>
        public override bool IsVisibleInArchives()
        {
            return false;
        }
        
        public override void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
        {
        }
        
        /// <summary>
        /// Music repeats, so we want a noop here
        /// </summary>
        /// <returns></returns>
        public override bool CanOnlyBePresentedOnce ()
        {
            return false;
        }
    #endregion //NarrativeAction

    #region MemberVariables
	    /// <summary>
	    /// The one and only audio cue associated with this action.
	    /// </summary>
	    [Tooltip("The one and only audio cue associated with this action.")]
	    public SECTR_AudioCue m_audioCue;
    #endregion //MemberVariables
}
