/*
 * Gives an NPC body a glow. Acquiring the special attaches a new light at the body's center, each
 * update turns that light on or off to match the specials-active flag, and unacquiring destroys
 * it. The overlay calls are separate and only set the emissive brightness on the body's mesh
 * material.
 */
using UnityEngine;

public class SpecialAttributeGlow : SpecialAttribute
{
    /// <summary>
    /// Child light made on acquisition; it stays null for a body named "Main Camera", and the
    /// update step checks for that null.
    /// </summary>
    private GameObject m_glowLight;

    public SpecialAttributeGlow( SpecialDataGlow specialData, BodyComponentNPC owningBody )
        : base( specialData, owningBody )
    {

    }

	override protected void OnSpecialAttributeAcquiredDerived()
	{
        // The null check stops a second acquisition from adding a second light to the same body.
        if( ( m_glowLight == null ) && ( m_owningBodyNPC.name != "Main Camera" ) )
        {
            m_glowLight = new GameObject( "MyLight" );
            m_glowLight.transform.parent = m_owningBodyNPC.transform;
            m_glowLight.transform.position = m_owningBodyNPC.m_BodyCenter.position;
            m_glowLight.AddComponent<Light>();

            // Gets the save/load manager's exclusion tag, since this light is created at runtime
            // rather than being part of the body.
            m_glowLight.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

            if( m_owningBodyNPC.m_meshRenderer )
            {
                m_glowLight.light.range = 5.0f;

                if( m_glowLight.light.range <= 0.0f ) //this should really never be the case.
                {
                    m_glowLight.light.range = 4.0f;
                }
            }
            else
            {
                m_glowLight.light.range = 5.0f;
            }

            // Every light made here gets the same range of 5 and intensity of 2, whichever
            // renderer branch was taken.
            m_glowLight.light.intensity = 2;
        }
	}

	override protected void UpdateSpecialAttributeDerived( float fDeltaSeconds, bool shouldSpecialsBeActive )
	{
        // A body named "Main Camera" never gets a light, so there is nothing to update.
        if( m_glowLight != null )
        {
            m_glowLight.light.enabled = shouldSpecialsBeActive;
        }
    }

    override protected void OnSpecialAttributeUnacquiredDerived()
	{
        GameObject.Destroy(m_glowLight);
    }

    override protected void HideSpecialOverlay()
    {
        if( m_owningBodyNPC.m_meshRenderer )
        {
            // Uses .material, which in Unity gives this renderer its own material instance, so
            // only this body's brightness changes.
            m_owningBodyNPC.m_meshRenderer.material.SetFloat( "_EmissiveBrightness", 0.0f );
        }
    }

    override protected void ShowSpecialOverlay()
    {
        if( m_owningBodyNPC.m_meshRenderer )
        {
            m_owningBodyNPC.m_meshRenderer.material.SetFloat( "_EmissiveBrightness", 0.4f );
        }
    }
}
