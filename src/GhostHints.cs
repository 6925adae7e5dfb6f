/*
 * On start, registers every mesh renderer of the DS_Decals component on this object with the FX
 * manager as a ghost hint. If there is no such component, it does nothing.
 */
using UnityEngine;
using Edelweiss.DecalSystem;

public class GhostHints	: MonoBehaviour
{
	private DS_Decals m_decalObject;
	// Use this for initialization
	void Start () 
	{
		m_decalObject = GetComponent<DS_Decals>();
		if(m_decalObject)
		{
			FXManager l_fxManager = GlobalManagers.GetInstance().m_FXManager;

			for(int counter = 0 ; counter< m_decalObject.DecalsMeshRenderers.Length; counter++)
			{
				l_fxManager.RegisterGhostHint(m_decalObject.DecalsMeshRenderers[counter].MeshRenderer);
			}
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
