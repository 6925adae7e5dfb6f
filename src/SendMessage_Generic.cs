/*
 * Sends a named message to a target object when called directly or when a matching collider enters
 * its trigger, and can disarm itself after firing. Only the armed flag is saved and loaded, under
 * a tag built from the instance ID.
 */
using UnityEngine;

public class SendMessage_Generic : MonoBehaviour, SaveLoadComponentInterface
{
	public GameObject m_messageTarget;
	public GameObject m_optionalTriggerObject;
	public string m_methodName;
	public bool m_autoDisable = false;
	
	public bool m_canBeTriggered = true;
	
	public void TriggerMessage()
	{
		m_messageTarget.SendMessage(m_methodName);
		// With auto-disable off, this re-arms the flag, so a direct call also re-enables
		// triggering.
		m_canBeTriggered = (m_autoDisable == true) ? false : true;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(!m_canBeTriggered)
		{
			return;
		}
		
		// A set trigger object restricts firing to that exact object; otherwise any collider
		// tagged Player fires it.
		bool triggerThis = (m_optionalTriggerObject) ? (other.gameObject == m_optionalTriggerObject) : other.tag.Equals("Player");
		if(triggerThis) TriggerMessage();
	}

	public bool ShouldSaveLoadTheTransform() 
	{
		return false;
	}
	
	public string CreateSaveTag(string savedInstanceID, string propertyName) 
	{
		string result = savedInstanceID + ".SendMessage_Generic." + propertyName;
		return result;
	}
	
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(m_canBeTriggered, CreateSaveTag(savedInstanceID, "m_canBeTriggered"));
	}
	
	public void PreLoadComponent() 
	{
		// Nothing to do here
	}
	
	
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID) 
	{
		m_canBeTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_canBeTriggered"));
	}
	
	public void PostLoadComponent() 
	{
		// Nothing to do here
	}
}
