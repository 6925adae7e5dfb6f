/*
 * A switch the player uses to toggle a linked door, playing the door frob cue each time. With
 * m_triggerOnCollision set, any collider entering its trigger also toggles the door, without the
 * sound. It registers as usable on Start and saves nothing.
 */
using UnityEngine;

public class DoorButtonScript : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	public bool m_triggerOnCollision = false;
	public DoorScript m_door;
	public bool m_frobbable = true;
	public float m_frobDistance = 2.0f;
	
	// Use this for initialization
	void Start ()
	{
		GlobalManagers managers = GlobalManagers.GetInstance();
		managers.m_WorldManager.RegisterFrobbable(this);
	}

	public GameObject GetOwningObject()
	{
		return gameObject;
	}

	public string GetUseLabel()
	{
		return TMCStrings.USE_DOOR;
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		// Ghosted players can still use this button, unlike the elevator and erase-key buttons.
		return m_frobbable && frobber is BodyComponentPlayer;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(m_triggerOnCollision)
		{
			m_door.ToggleDoor();
		}
	}
	
	public void OnFrob(BodyComponent frobber)
	{
		// ToggleDoor ignores calls while the door is moving, but the cue below still plays on
		// every use.
		m_door.ToggleDoor();

		TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
		SECTR_AudioSystem.Play(audioConfig.m_frobSpaceDoorCue, transform, Vector3.zero, false);
	}
	
	public void EndFrob(BodyComponent frobber)
	{
	}

	public float GetFrobDistanceOverride()
	{
		return m_frobDistance;
	}

	#region SaveLoadComponentInterface
	public bool ShouldSaveLoadTheTransform() { return false; } // doesn't move
	public string CreateSaveTag(string savedInstanceID, string propertyName) { return savedInstanceID + ".DoorButton." + propertyName; }
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
	}

	public void PreLoadComponent() { }
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
	}

	public void PostLoadComponent()
	{
	}
	#endregion
}
