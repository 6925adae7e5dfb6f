/*
 * Holds the Teleport Other special's four effect prefabs and its cylinder, levitation, timing and
 * blur values. It spawns a SpecialAttributeTeleportOther that receives this data and the owning
 * NPC body.
 */
using UnityEngine;

public class SpecialDataTeleportOther : SpecialData
{
	public GameObject m_TeleportPadFX = null;
	public GameObject m_TeleportWarmupFX = null;
	public GameObject m_TeleportFX = null;
	public GameObject m_TeleportCooldownFX = null;
	public float 	  m_cylinderRadius = 1f;
	public float 	  m_cylinderHeight = 3f;
	public float 	  m_levitationHeight = 0.1f;
	public float 	  m_rampupDuration = 1.5f;
	public float 	  m_travelDuration = 0.5f;
	public float 	  m_maxBlurScale = 5f;

	public SpecialDataTeleportOther()
	{
		m_specialName = "Teleport Other";
	}

	public override SpecialAttribute SpawnSpecialAttribute( BodyComponentNPC owningBody )
	{
		return new SpecialAttributeTeleportOther( this, owningBody );
	}
}
