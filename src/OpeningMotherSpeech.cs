/*
 * Marks itself triggered the first time the object named Player enters; other colliders and later
 * entries are ignored.
 */
using UnityEngine;

public class OpeningMotherSpeech : MonoBehaviour 
{
	public OpeningMotherSequence m_MotherScript;
	
	private bool					bTriggered;


	void OnTriggerEnter(Collider other)
	{
		if(other.name != "Player")
			return;

		if(bTriggered)
			return;

		bTriggered = true;
	}
}
