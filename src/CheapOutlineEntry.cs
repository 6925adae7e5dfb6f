/*
 * Pairs a mesh with the transform used when drawing its outline.
 */
using UnityEngine;


public class CheapOutlineEntry
{
	public Mesh m_mesh;
	public Transform m_parentT;
	public CheapOutlineEntry(Mesh m, Transform t)
	{
		m_mesh = m;
		m_parentT = t;
	}
}
