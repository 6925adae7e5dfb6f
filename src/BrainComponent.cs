/*
 * Base class for AI brain components. It tracks two flags, initialized and active, and gates
 * activation changes on them. Derived classes supply the thinking, perception, intentions and
 * save/load hooks. InitBrain must run before DeActivateBrain or ReActivateBrain do anything. The
 * public save/load methods forward straight to the derived hooks.
 */
using UnityEngine;

public abstract class BrainComponent : MonoBehaviour
{
	/// <summary>
	/// Set only by InitBrain; until then, deactivate and reactivate calls do nothing.
	/// </summary>
	private bool m_bHasBrainInitialized = false;
	private bool m_bIsBrainActive = false;
	/// <summary>
	/// Public sight range, presumably used by derived CanSee implementations; the shown code never
	/// reads it.
	/// </summary>
	public float m_sightDistance = 25.0f;
	
	[SerializeField] 
	protected float m_sightConeYawDeg   = 90f;
	
	[SerializeField] 
	protected float m_sightConePitchDeg = 25f;
	// class Member Methods
	public void InitBrain()
	{	
		// The derived setup runs before the flags are set, so IsBrainActive is still false while
		// InitBrainDerived executes.
		InitBrainDerived();
		m_bHasBrainInitialized = true;
		m_bIsBrainActive = true;
	}
	
	public bool IsBrainActive()
	{
		// A brain counts as active only when its own flag is set and the component is enabled;
		// either one alone is not enough.
		return (m_bIsBrainActive && enabled);
	}
	
	/// <summary>
	/// Does nothing before initialization or when the brain is already inactive, so repeated calls
	/// run DeActivateBrainDerived only once.
	/// </summary>
	public void DeActivateBrain()
	{
		if (!m_bHasBrainInitialized)
		{
			return;
		}
		
		if (!m_bIsBrainActive)
		{
			return;
		}
		
		DeActivateBrainDerived();
		m_bIsBrainActive = false;
	}
	
	public void ReActivateBrain()
	{
		if (!m_bHasBrainInitialized)
		{
			return;
		}
		
		if (m_bIsBrainActive)
		{
			return;
		}
	
		m_bIsBrainActive = true;
		// Reactivation marks the brain active first and then fully resets it, targets included.
		ResetBrain(true);
	}

	#region abstract methods
	public abstract void InitBrainDerived();
	
	public abstract void UpdateBrain(float deltaTime);
	
	public abstract void GetBodyIntentions(out Vector3 movementIntentionWorldSpace, out Quaternion rotationTargetWorldSpace);
	
	public abstract GameObject GetMentalTarget();
	
	protected abstract void DeActivateBrainDerived();
	
	public abstract void ResetBrain(bool resetTargetsToo);
	
	public abstract string GetBrainDebugInfo();
	
	public abstract bool CanSeeBody(BodyComponent targetBody, bool bIsAlly);
	
	public abstract bool CanSeeObject(GameObject targetObject);

	#endregion
	
	/// <summary>
	/// Builds a save key such as "npc7" + ".Brain." + "Mood", giving "npc7.Brain.Mood".
	/// </summary>
	protected static string CreateBrainSaveTag(string savedInstanceID, string propertyName)
	{
		string ret = savedInstanceID + ".Brain."+propertyName;
		return ret;
	}
	
	#region Saving and Loading
	
	/// <summary>
	/// Each wrapper only forwards to its derived hook and adds no checks of its own.
	/// </summary>
	public void SaveBrain(ES2Writer activeWriter, string savedInstanceID)
	{
		SaveBrainDerived(activeWriter, savedInstanceID);
	}
	
	public void PreLoadBrain()
	{
		PreLoadBrainDerived();
	}
	
	public void LoadBrain(ES2Reader activeReader, string savedInstanceID)
	{
		LoadBrainDerived(activeReader, savedInstanceID);
	}
	
	public void PostLoadBrain()
	{
		PostLoadBrainDerived();
	}
	
	
	protected abstract void SaveBrainDerived(ES2Writer activeWriter, string savedInstanceID);
	
	protected abstract void PreLoadBrainDerived();
	
	protected abstract void LoadBrainDerived(ES2Reader activeReader, string savedInstanceID);
	
	protected abstract void PostLoadBrainDerived();
	#endregion
}
