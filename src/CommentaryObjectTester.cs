/*
 * A commentary object that, after a read completes, activates the gift hellhound, marks it as
 * owned by the player and unlocks the hellhound achievement. This happens only if the hellhound is
 * still inactive and its thread has no unplayed actions left.
 */
using UnityEngine;

public class CommentaryObjectTester : CommentaryObject 
{
	public GameObject m_giftHellhound = null;

	//callback from CommentaryObject.
	protected override void OnReadCompletion( TMCNarrativeAction narrativeActionThatJustGotCompleted )
	{
		if(null == m_giftHellhound)
		{
			return;
		}

		// An already active hellhound means the gift was given, so it is not given again.
		if (m_giftHellhound.activeSelf)
		{
			return;
		}

		GlobalManagers managers = GlobalManagers.GetInstance();
		TMCNarrativeThreadManager manager = managers.m_narrativeThreadManager;
		TMCNarrativeAction nextNarrativeAction = manager.GetNextUnplayedActionPrefab(m_narrativeThreadReference);

		if(null == nextNarrativeAction)
		{
			m_giftHellhound.SetActive(true);
			BodyComponentNPC bodyComponentNPC = m_giftHellhound.GetComponent<BodyComponentNPC>();
			bodyComponentNPC.MarkAsOwnedByPlayer(true);

			managers.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_HELLHOUND);
		}
	}
}
