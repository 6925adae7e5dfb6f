/*
 * Holds the Parasite special's spore effect, carrier overlay, cloud radius and impulse settings,
 * and spawns a SpecialAttributeParasite with this data for each owning NPC body.
 */
using UnityEngine;

public class SpecialDataParasite : SpecialData
{
	public GameObject m_sporeFX = null;
	public GameObject m_carrierOverlayPrefab = null;
	public float      m_sporeCloudRadius = 5f;
	public float	  m_impulseStrength = 10f;
	public float	  m_impulseDuration = 0.5f;

	public SpecialDataParasite()
	{
		m_specialName = "Parasite";
		m_Tooltip = "Carrier for a burst of parasitic spores upon death";
	}

	public override SpecialAttribute SpawnSpecialAttribute( BodyComponentNPC owningBody )
	{
		return new SpecialAttributeParasite( this, owningBody );
	}
}
