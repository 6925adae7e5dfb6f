/*
 * Defines the hooks FXOverlay calls on its material copy: MaterialSetUp once at the end of PlayFX,
 * and TickSpecialCode on every Update.
 */
using UnityEngine;

public abstract class OverlayFX_SpecialCode : MonoBehaviour 
{
	public abstract void MaterialSetUp( Material matInst );
	public abstract void TickSpecialCode( Material matInst );
}
