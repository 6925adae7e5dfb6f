/*
 * Holds references to six PhysicMaterial assets for known surface kinds, each null until assigned
 * in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class TMCConfigWorld : MonoBehaviour
{
	public PhysicMaterial					m_knownSurfaceDirt				  		= null;
	public PhysicMaterial					m_knownSurfaceGrass				  		= null;
	public PhysicMaterial					m_knownSurfaceWood				  		= null;
	public PhysicMaterial					m_knownSurfaceSand				  		= null;
	public PhysicMaterial					m_knownSurfaceRock				  		= null;
	public PhysicMaterial					m_knownSurfaceMetal				  		= null;
}
