/*
 * A button the player uses, when not ghosted, to destroy a linked NPC body by dealing it scripted
 * damage equal to its current health. It keeps no saved state.
 */
using UnityEngine;

public class EraseKeyButton : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	public BodyComponentNPC m_keyBody;
	public bool m_frobbable = true;
	public float m_frobDistance = 3.0f;

	public GameObject GetOwningObject()
	{
		return gameObject;
	}

	public string GetUseLabel()
	{
		return UtilityMethods.GetLocalizedString("ERASE_KEY");
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		return m_frobbable && frobber is BodyComponentPlayer && !frobber.IsGhosted();
	}
	
	public void OnFrob( BodyComponent frobber )
	{
		int currentHealth = m_keyBody.GetCurrentHealth();
		// A body already at zero health is left alone, so repeated presses deal no further damage.
		// For example, with 35 health left, one press deals exactly 35.
		if (currentHealth > 0)
		{
			m_keyBody.TakeDamage (currentHealth, null, DamageType.Scripted, Vector3.zero);
		}
	}
	
	public void EndFrob( BodyComponent frobber )
	{
	}

	public float GetFrobDistanceOverride()
	{
		return m_frobDistance;
	}

	#region SaveLoadComponentInterface
	public bool ShouldSaveLoadTheTransform() { return false; } // doesn't move
	public string CreateSaveTag(string savedInstanceID, string propertyName) { return savedInstanceID + ".EraseKeyButton." + propertyName; }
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
