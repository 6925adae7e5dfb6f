/*
 * Holds the Group Think special's owner effect and broadcast range, and spawns its attribute for
 * an owning NPC body.
 */
using UnityEngine;

public class SpecialDataGroupThink : SpecialData
{
	public GameObject m_OwnerFX = null;
	public float      m_broadcastRange = 25f;

	public SpecialDataGroupThink()
	{
		m_specialName = "Group Think";
	}

	public override SpecialAttribute SpawnSpecialAttribute( BodyComponentNPC owningBody )
	{
		return new SpecialAttributeGroupThink( this, owningBody );
	}
}
