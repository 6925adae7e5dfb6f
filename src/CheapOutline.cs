/*
 * Before this object renders for the camera named Main Camera, queues every submesh of m_mesh
 * again with the outline material.
 */
using UnityEngine;

public class CheapOutline : MonoBehaviour {

	public Material m_outlineMat;
	
	public Mesh m_mesh;
	private int m_subMeshCount;

	public CheapOutline(Material outlineMat) {
		m_outlineMat = outlineMat;
	}

	void OnWillRenderObject() {
		int subMeshCount = m_mesh.subMeshCount;
		if(Camera.current.name== "Main Camera"){			
			for(int i = 0;i < subMeshCount;++i){
				// Drawn at the world origin with no rotation.
				Graphics.DrawMesh(m_mesh, Vector3.zero, Quaternion.identity, m_outlineMat, 0, WorldManager.s_worldCamera, i); 
			}
		}
	}
}
