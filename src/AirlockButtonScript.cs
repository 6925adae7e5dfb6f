/*
 * Makes an airlock usable from the world. In Start it registers with the world manager as
 * something that can be used. After that, only the player can use it, and only while the player's
 * ghosted state equals m_ghostFrob. Using it asks the linked airlock to cycle.
 */
using UnityEngine;

public class AirlockButtonScript : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	public AirlockControlScript m_airlock;
	public bool m_ghostFrob;
	public bool m_frobbable = true;
	public float m_frobDistance = 2.0f;

	private void Start()
	{
		GlobalManagers.GetInstance().m_WorldManager.RegisterFrobbable(this);
	}

	public GameObject GetOwningObject() 
	{
		return gameObject;
	}

	public string GetUseLabel()
	{
		return TMCStrings.USE;
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		// A frobber that is not the player is refused even when m_frobbable is true.
		return m_frobbable &&
				frobber is BodyComponentPlayer &&
				WorldManager.s_PlayerBody.IsGhosted() == m_ghostFrob;
	}
	
	public void OnFrob(BodyComponent frobber){
		// The airlock ignores this call while a cycle is already running, so repeated presses do
		// nothing until the doors stop.
		m_airlock.CycleAirlock();
	}
	
	public void EndFrob(BodyComponent frobber)
	{
	}

	public float GetFrobDistanceOverride()
	{
		return m_frobDistance;
	}

	#region ISaveLoad implementations
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}
	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		string tag = savedInstanceID + ".AirlockButtonScript." + propertyName;
		return tag;
	}

	/// <summary>
	/// Nothing of the button is saved; the airlock it points to saves its own open flag.
	/// </summary>
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
	}

	public void PreLoadComponent()
	{

	}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
	}

	public void PostLoadComponent()
	{
	}
	#endregion
}
