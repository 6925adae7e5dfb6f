using UnityEngine;

// quick data container for storing instantiated overlays
public class FXOverlayAssociation
{
	public GameObject m_overlayBaseObject; // the object that the overlay was created from
	public GameObject m_overlayObject; // reference to the overlay object

	public FXOverlayAssociation(GameObject baseOb, GameObject overlayOb)
	{
		// Neither reference is checked, so either may be null.
		m_overlayBaseObject = baseOb;
		m_overlayObject = overlayOb;
	}
}
