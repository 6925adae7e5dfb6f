using UnityEngine;

/// <summary>
/// Active only once the tester thread has no unplayed action left, checked after loading finishes.
/// </summary>
public class GiftHellhound : MonoBehaviour
{
	public TMCNarrativeThread m_testerThread;

	// Use this for initialization
	void Start ()
	{
		GlobalManagers l_managers = GlobalManagers.GetInstance();
		// Registering in Start means the object must start active, or OnPostLoad never runs and it
		// stays in its scene state.
		l_managers.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);	
	}

	private void OnPostLoad(TMCPostLoadEvent notedEvent)
	{
		switch(notedEvent)
		{
			case TMCPostLoadEvent.EverythingFullyLoaded:
			{
				GlobalManagers l_managers = GlobalManagers.GetInstance();
				//see if there's a next unplayed action to unlock the hellhound
				TMCNarrativeAction l_nextUnplayedAction = l_managers.m_narrativeThreadManager.GetNextUnplayedActionPrefab(m_testerThread);
				if( null == l_nextUnplayedAction)
				{
					//if there isnt, then unlock the hellhound
					gameObject.SetActive(true);

					//unlock the hellhound achievement too
					l_managers.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_HELLHOUND);
				}
				else
				{
					//otherwise it should be deactivated 
					gameObject.SetActive(false);
				}
        	}
        break;
		}
	}
}
