using UnityEngine;

/// <summary>
/// Concrete implementation of a TMCNarrativeAction that displays readable content. Readables only get presented when
/// the player clicks on them on the MindSpace UI. This can therfore
/// technically never end. One idea is to construct textures dynamically and have the narrative playback engine
/// call an "update texture within cue" but this seems mucho work right now, well beyond the scope of our TMCNarrativeAction
/// </summary>
public class TMCNarrativeActionReadable : TMCNarrativeAction
{
    #region NarrativeAction
        public class Instance : TMCNarrativeAction.Instance
        {
        	public Instance(TMCNarrativeActionReadable actionPrefab) : base(actionPrefab)
            {
            }
            public override void StartNarrativeActionDerived(GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate)
            {
                TMCNarrativeActionReadable thisAction = m_actionPrefab as TMCNarrativeActionReadable;
				// Only the localized entry is used here. The label is used only for the archive.
				string localizedReadable = UtilityMethods.GetLocalizedString( thisAction.m_LogLocalizedEntry );
                GlobalManagers.GetInstance().m_screenManager.ShowReadablePage( localizedReadable );
                if (null != effectiveStartDelegate)
                {
                    effectiveStartDelegate();
                }
            }
            
            protected override void EndNarrativeActionDerived()
            {
            }
            
            public override void UpdateNarrativeAction(float deltaSeconds)
            {
            }

			public override bool IsNarrativeActionFinished()
			{
				// it will stop the next time you hit a button, and it is the next button that
				// will test if the current narrative is finished.
				return !TMCInputManager.IsButtonInputInhibited();
			}
        }
        
        public override TMCNarrativeAction.Instance CreateNarrativeActionInstance()
        {
            return new TMCNarrativeActionReadable.Instance(this);
        }
        
        public override bool IsVisibleInArchives()
        {
            return true;
        }
        
        /// <summary>
        /// Clicking the archive button shows the page again, without going through an instance.
        /// </summary>
        public override void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
        {	
        	string localizedReadable = UtilityMethods.GetLocalizedString( m_LogLocalizedEntry );
            GlobalManagers.GetInstance().m_screenManager.ShowReadablePage( localizedReadable );
        }
        
        /// <summary>
        /// Readables repeat, so we want a noop here
        /// </summary>
        /// <returns></returns>
        public override bool CanOnlyBePresentedOnce ()
        {
            return false;
        }
    #endregion //NarrativeAction
	
	#region MemberVariables
	    public string m_LogLocalizedEntry;
	#endregion //MemberVariables
}
