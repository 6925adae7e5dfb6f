/*
 * Writes the root creature's body-centre position into the overlay material as _InspectLoc,
 * refreshed every tick, and its size once as _Bounds.
 */
using UnityEngine;

public class OverlayFX_Teleport : OverlayFX_SpecialCode 
{
	BodyComponentNPC m_creatureBody = null;

	public override void MaterialSetUp( Material matInst )
	{
		m_creatureBody = transform.root.GetComponent< BodyComponentNPC >();
		if( m_creatureBody )
		{
			Vector3 pos = m_creatureBody.m_BodyCenter.position;
			Renderer childRender = m_creatureBody.m_meshRenderer;
			matInst.SetVector( "_InspectLoc", new Vector4( pos.x, pos.y, pos.z , 1f ) );
			
			if( childRender )
			{
				// _Bounds is the largest half-extent of the renderer's world bounds; for example,
				// extents of (0.5, 1.2, 0.4) give 1.2.
				matInst.SetFloat( "_Bounds", Mathf.Max( childRender.bounds.extents.x, Mathf.Max( childRender.bounds.extents.y, childRender.bounds.extents.z ) ) );
			}
		}
	}
	
	public override void TickSpecialCode( Material matInst )
	{
		// Ticks do nothing when setup found no BodyComponentNPC on the root.
		if( m_creatureBody )
		{
			Vector3 pos = m_creatureBody.m_BodyCenter.position;
			matInst.SetVector( "_InspectLoc", new Vector4( pos.x, pos.y, pos.z , 1f ) );
		}	
	}
}
