using UnityEngine;
using TMC.Narrative;
using PROutlinesRenderer;

//Handling all the setting of positions on this level
public class EntryFromTitle_Continue: MonoBehaviour 
{
	public GameObject m_PlayerObject;
	public Transform m_HoldingSpace;
	static public bool m_ContinueFromTitle = false;

	void Start ()
	{
		// Only set when coming from the title's continue option; a plain load of the level leaves
		// the player where it is.
		if(m_ContinueFromTitle)
		{	
			//the global one.
			Screen.lockCursor = true;
			WorldManager.m_PlayerCursorLocked = true;

			//setting up the PlayerObject
			m_PlayerObject.transform.position = m_HoldingSpace.position;

			// A short input block stops the carried-over title input from moving the player right
			// away.
			TMCInputManager.InhibitInput( 1.0f, false );
		}
	}
}
