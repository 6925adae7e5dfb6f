/*
 * Marks an NPC body as a parasite carrier. Acquiring the special sets its parasite status to
 * Carrier and unacquiring sets it to Vulnerable. The overlay methods create and remove one carrier
 * overlay effect on the body.
 */
using UnityEngine;

public class SpecialAttributeParasite : SpecialAttribute
{
    private SpecialDataParasite m_specialDataParasite = null;
    private GameObject m_carrierOverlayInstance = null;
    /// <summary>
    /// The FXOverlay component on the spawned effect; when it is null, no overlay is shown.
    /// </summary>
    private FXOverlay m_overlay = null;

    public SpecialAttributeParasite( SpecialDataParasite specialData, BodyComponentNPC owningBody )
        : base( specialData, owningBody )
    {
        m_specialDataParasite = m_specialData as SpecialDataParasite;
    }

	override protected void OnSpecialAttributeAcquiredDerived()
	{
        m_owningBodyNPC.SetParasiteStatus( ParasiteStatus.Carrier );
	}

	override protected void UpdateSpecialAttributeDerived( float fDeltaSeconds, bool shouldSpecialsBeActive )
	{
    }

    override protected void OnSpecialAttributeUnacquiredDerived()
	{
        m_owningBodyNPC.SetParasiteStatus( ParasiteStatus.Vulnerable );
    }

    override protected void HideSpecialOverlay()
    {
        // Hiding when nothing is shown does nothing.
        if( null == m_overlay )
        {
            return;
        }

        m_overlay.TurnOnActiveOverlays( false );

        FXManager.StopEffect( m_carrierOverlayInstance );
        m_carrierOverlayInstance = null;
        m_overlay = null;
    }

    override protected void ShowSpecialOverlay()
    {
        if( m_overlay )
        {
            // Removes any existing overlay first, so repeated show calls never leave two overlay
            // effects alive.
            HideSpecialOverlay();
        }

        m_carrierOverlayInstance = FXManager.PlayEffect( m_owningBodyNPC.gameObject, m_specialDataParasite.m_carrierOverlayPrefab );
        // Assumes the carrier overlay prefab has an FXOverlay component; the next line uses it
        // without a null check.
        m_overlay = m_carrierOverlayInstance.GetComponent<FXOverlay>();
        m_overlay.TurnOnActiveOverlays( true );
    }
}
