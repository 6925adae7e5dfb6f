/*
 * Holds ability tuning values and asset references as public fields of a MonoBehaviour, so Unity
 * serializes them and they can be set in the Inspector; the code here only stores them and never
 * reads or changes them.
 */
using UnityEngine;

[System.Serializable]
public class TMCConfigAbilities : MonoBehaviour
{
	/// <summary>
	/// Prefab and cue fields default to null and stay null until assigned in the Inspector, so code
	/// that reads them gets null when the scene leaves them empty.
	/// </summary>
	[Tooltip("Represents a projectile that infects murderers with parasite")]
	public TMCProjectileParasiteSpore	m_parasiteProjectilePrefab				= null;

	[Tooltip("Represents the glow of something that got mindswapped but not yet explored by the player")]
	public GameObject					m_mindSwapTreasureGlowPrefab			= null;

	[Tooltip("For the TeleportOther special")]
	public SECTR_AudioCue 				m_teleportStartCue						= null;
	[Tooltip("For the TeleportOther special")]
	public SECTR_AudioCue 				m_teleportLoopCue						= null;
	[Tooltip("For the TeleportOther special")]
	public SECTR_AudioCue 				m_teleportEndCue						= null;
	
	public float						m_ShieldRegenDelayAfterDamage			= -1;
	public float						m_ShieldLeakDelayAfterFill				= 2.5f;
	public float						m_ShieldLeakPerSecond					= 1.0f;

	[Tooltip("Percent of max health that parasite whittles away at")]
	public float						m_percentageParasiteDamagePerSecond		= .08f;
	
	[Tooltip("How long before a disabled zap wall reactivates itself")]
	public RangedFloat 					m_fuzzyZapWallCooldown					= new RangedFloat(2f, 2.5f);
	
	public float						m_waypointPerimeterRadius				= 8;
}
