using UnityEngine;

/// <summary>
/// Base class for particle FX.
/// </summary>
public class FXBase : MonoBehaviour 
{
	public bool Playing;
	public bool bLooping = false;
	public float LifeTime = 1f;
	
	public virtual void PlayFX() {}
	
	public virtual void StopFX() {}
	
	/// <summary>
	/// All three hooks are empty here; only overriding subclasses give them behaviour.
	/// </summary>
	public virtual void TickFX(float CurTime) {}
}
