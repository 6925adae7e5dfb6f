using UnityEngine;

/// <summary>
/// Concrete implementation of a TMCNarrativeAction that allows a narrative thread to present a tutorial
/// </summary>
public class TMCNarrativeActionTutorial : TMCNarrativeAction
{   
#region NarrativeAction
	public class Instance : TMCNarrativeAction.Instance
		{
			public Instance(TMCNarrativeActionTutorial actionPrefab) : base(actionPrefab)
			{
			}
			
			public override void StartNarrativeActionDerived(GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate)
			{
				TMCNarrativeActionTutorial thisAction = m_actionPrefab as TMCNarrativeActionTutorial;
				
				GlobalManagers gms = GlobalManagers.GetInstance();
				
				// The start delegate is handed to the tutorial manager, so the start time depends
				// on when the tutorial is actually shown.
				gms.m_TutorialManager.AttemptTutorialPresentation( thisAction.m_tutorialEnum, effectiveStartDelegate );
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
	            // Finished as soon as no modal dialog is shown. If no dialog ever appeared, it
	            // counts as finished right away.
	            return !MindSpaceUIManager.IsPresentingModalDialog();			
			}
	}
	
	public override TMCNarrativeAction.Instance CreateNarrativeActionInstance()
	{
		return new TMCNarrativeActionTutorial.Instance(this);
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
#endregion //NarrativeAction
#region MemberVariables
	public TutorialEnum m_tutorialEnum;
#endregion //MemberVariables
}
