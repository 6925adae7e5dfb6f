/*
 * A special attribute that zeroes the body's fire damage multiplier while it is held and restores
 * the saved value when it is removed. Its overlay sets a _Fireproof material float to 1 on every
 * skinned mesh renderer under the body, inactive ones included. Hiding the overlay sets the float
 * back to 0 on the same cached renderers.
 */
using UnityEngine;

public class SpecialAttributeFireProof : SpecialAttribute
{
	/// <summary>
	/// Renderers changed by the last ShowSpecialOverlay; null means no overlay is applied.
	/// </summary>
	SkinnedMeshRenderer[] m_skinnedRenderers;

	private float m_originalFireDamageMultiplier = 1.0f;

	public SpecialAttributeFireProof( SpecialDataFireProof specialData, BodyComponentNPC owningBody )
		: base( specialData, owningBody ) {}

	protected override void OnSpecialAttributeAcquiredDerived()
	{
		m_owningBodyNPC.SetDamageMultiplier( DamageType.Fire, 0.0f, out m_originalFireDamageMultiplier );
	}

	protected override void UpdateSpecialAttributeDerived(float fDeltaSeconds, bool shouldSpecialsBeActive)
	{
	}

	protected override void OnSpecialAttributeUnacquiredDerived()
	{
		float newFireDamageMultiplier;
		m_owningBodyNPC.SetDamageMultiplier( DamageType.Fire, m_originalFireDamageMultiplier, out newFireDamageMultiplier );
	}

	protected override void HideSpecialOverlay()
	{
		if ( null == m_skinnedRenderers )
		{
			return;
		}

		//for each skin component, disable the fireyness
		int rendererCount = m_skinnedRenderers.Length;
		for(int i = 0; i< rendererCount; i++)
		{
			SkinnedMeshRenderer renderer = m_skinnedRenderers[i];
			
			if ( null == renderer )
			{
				continue;
			}

			// Accessing renderer.material gives each renderer its own material instance, so the
			// shared material is left unchanged.
			renderer.material.SetFloat("_Fireproof", 0.0f);
		}
		
		//clear the reference
		m_skinnedRenderers = null;
	}

	protected override void ShowSpecialOverlay()
	{
		// Any earlier overlay is cleared before renderers are collected again, so children added
		// since then are included.
		if ( null != m_skinnedRenderers )
		{
			HideSpecialOverlay();
		}

		m_skinnedRenderers = m_owningBodyNPC.GetComponentsInChildren<SkinnedMeshRenderer>( true/*include inactives*/ );

		int rendererCount = m_skinnedRenderers.Length;
		for(int i = 0; i< rendererCount; i++)
		{
			SkinnedMeshRenderer renderer = m_skinnedRenderers[i];
			
			if ( null == renderer )
			{
				continue;
			}

			renderer.material.SetFloat("_Fireproof", 1.0f);
		}
	}
}
