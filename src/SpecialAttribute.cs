using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Keep in mind that this object stays around as the template for the creature type.  There may only be one instantiated of these
/// per creature type per scene.
/// </summary>
public abstract class SpecialAttribute
{
	/// <summary>
	/// Data may be replaced in the constructor by a matching override from the owning body.
	/// </summary>
	public readonly SpecialData m_specialData;

	[NonSerialized]
	protected readonly BodyComponentNPC m_owningBodyNPC;

	[NonSerialized] 
	private bool m_overlayVisible;


	//ranged for loop optimization uses static member variable rather than constructing an enumerator every loop
	private static List<SpecialData>.Enumerator s_specialIterator;

	protected SpecialAttribute( SpecialData specialData, BodyComponentNPC owningBody )
	{
		m_specialData = specialData;

		//could be a particle system or a billboard quad, in which case it's not owned by the body
		m_owningBodyNPC = owningBody;

		// The owner may be null, in which case no overrides are applied. Update and the overlay
		// calls still use the owner, though.
		if ( null != m_owningBodyNPC )
		{
			//check all the existing special overrides for a matching type
			s_specialIterator = m_owningBodyNPC.m_SpecialOverrides.GetEnumerator();
			// The last non-null override of the same concrete type wins.
			while( s_specialIterator.MoveNext() )
			{
				SpecialData specialOverride = s_specialIterator.Current;

				if ( specialOverride == null )
				{
					continue;
				}

				if (specialOverride.GetType() != specialData.GetType())
				{
					continue;
				}

				m_specialData = specialOverride;
			}
		}
	}

	public BodyComponentNPC GetOwningBody()
	{
		return m_owningBodyNPC;
	}

	public bool IsOfSameType( SpecialData specialData )
	{
		if ( specialData != null )
		{
			return specialData.GetType() == m_specialData.GetType();
		}

		return false;
	}

	public void OnSpecialAttributeAcquired()
	{
		OnSpecialAttributeAcquiredDerived();

		// The overlay always starts hidden after acquisition, after the subclass setup has run.
		HideSpecialOverlay();
		m_overlayVisible = false;
	}

	protected abstract void OnSpecialAttributeAcquiredDerived();

	public void OnSpecialAttributeUnacquired()
	{
		// The overlay is hidden before subclass teardown, so the subclass still has its state
		// while hiding.
		HideSpecialOverlay();
		m_overlayVisible = false;

		OnSpecialAttributeUnacquiredDerived();
	}

	protected abstract void OnSpecialAttributeUnacquiredDerived();

	public void UpdateSpecialAttribute(float fDeltaSeconds, bool shouldSpecialsBeActive, bool shouldOverlaysBeVisible)
	{
		// The overlay is only switched on a change. Each switch is wrapped in the owner's
		// preparation and postparation calls.
		if ( m_overlayVisible != shouldOverlaysBeVisible )
		{
			m_owningBodyNPC.OverlayChangePreparation();

			if ( shouldOverlaysBeVisible )
			{
				ShowSpecialOverlay();
			}
			else
			{
				HideSpecialOverlay();
			}

			m_owningBodyNPC.OverlayChangePostparation();
			m_overlayVisible = shouldOverlaysBeVisible;
		}

		// This runs every update, whether or not the overlay changed.
		UpdateSpecialAttributeDerived( fDeltaSeconds, shouldSpecialsBeActive );
	}

	protected abstract void UpdateSpecialAttributeDerived(float fDeltaSeconds, bool shouldSpecialsBeActive);

	protected abstract void HideSpecialOverlay();

	protected abstract void ShowSpecialOverlay();
}
