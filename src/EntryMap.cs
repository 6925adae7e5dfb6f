/*
 * On start, listens for post-load events: a missing progress file sends the player to the title
 * screen, a loaded file to the menu or title screen.
 */
using UnityEngine;

public class EntryMap : MonoBehaviour
{
	private void Start()
	{
		GlobalManagers.GetInstance().m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
	}

	private void OnPostLoad(TMCPostLoadEvent notedEvent)
	{
		switch (notedEvent)
		{
		case TMCPostLoadEvent.PROgressFileMissing:
			GlobalManagers.GetInstance().LoadLevelWithPROgress("0-TitleScreen");
			break;
		// Either flag picks the menu screen; other events are ignored.
		case TMCPostLoadEvent.PROgressFileLoaded:
			if (WorldManager.s_playerInventory.m_playerHasEZBakeAccess || WorldManager.s_playerInventory.m_playerHasFinishedGame)
			{
				GlobalManagers.GetInstance().LoadLevelWithPROgress("5-MenuScreenRedux", true);
			}
			else
			{
				GlobalManagers.GetInstance().LoadLevelWithPROgress("0-TitleScreen", true);
			}
			break;
		}
	}
}
