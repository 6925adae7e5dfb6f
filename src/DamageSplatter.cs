/*
 * Sprays blood decals onto meshes around a point. BloodSplatter casts eight random rays and hands
 * each hit to SpawnSplats. SpawnSplats takes a decal object from the shared splatter pool and aims
 * a projector along the surface normal, with a random spin and size. It then clips the hit mesh to
 * that projector through a static support holder shared by every instance. Start must run
 * InitializeDecals first so that the holder exists, and each component keeps at most 50 decal
 * objects, returning the oldest to the pool first.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

public class DamageSplatter : MonoBehaviour {

    public GameObject decalsPrefab;
    private GameObject m_decalInstance;
    /// <summary>
    /// Static, so every DamageSplatter shares one holder; InitializeDecals sets it.
    /// </summary>
    private static BloodDecalSupportScript DecalHolder;
    private int m_UVRectangleIndex;
    
    public float SplatRange;
    /// <summary>
    /// Decals this component took from the pool, in order, so index 0 is the oldest.
    /// </summary>
    private List<GameObject> m_DecalsInstances = new List<GameObject>();
    public float decalProjectorOffset = 0.5f;
    public Vector3 decalProjectorScale = new Vector3(0.4f ,2.0f, 0.4f);
    public float cullingAngle = 360f;
    public float meshOffset = 0.001f;
    public int NumSplats  = 1;



    public void Start()
    {
        InitializeDecals();
    }
    public void BloodSplatter(Vector3 originPoint)
    {
        int SplatNum = 8;
        for (int counter = 0; counter < SplatNum; counter++)
        {
            RaycastHit hit = new RaycastHit();
            // Y only runs from -1 to 0.3, so rays lean downward; each ray reaches 3.5 units on the
            // spray layers.
            Vector3 randomDirection = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 0.3f), UnityEngine.Random.Range(-1.0f, 1.0f));

            if (Physics.Raycast(originPoint, randomDirection.normalized, out hit, 3.5f, (int)WorldManager.s_playerSprayLayerMask))
            {
                SpawnSplats(hit.point, hit.normal, null, hit.collider, hit.point);
            }
        }
    }

    #region UV rectangle related values
    private void NextUVRectangleIndex(DS_Decals a_Decals)
    {
        // The integer overload excludes the upper bound, so four rectangles give 0 to 3.
        m_UVRectangleIndex = UnityEngine.Random.Range(0, a_Decals.uvRectangles.Length);
        if (m_UVRectangleIndex >= a_Decals.uvRectangles.Length)
        {
            m_UVRectangleIndex = 0;
        }
    }
    #endregion

    public static void InitializeDecals()
    {
        // Reuses a tagged holder already in the scene, otherwise creates one, so all instances
        // write into the same decal mesh.
        if (GameObject.FindGameObjectWithTag("DecalSupport"))
        {
            DecalHolder = GameObject.FindGameObjectWithTag("DecalSupport").GetComponent<BloodDecalSupportScript>();
        }
        else
        {
            GameObject DecalPrefab = new GameObject("DecalSupport");
            DecalPrefab.tag = "DecalSupport";
            DecalHolder = DecalPrefab.AddComponent<BloodDecalSupportScript>();
        }
    }

    public void SpawnSplats(Vector3 HitPos, Vector3 HitNorm, Transform Myparent, Collider hitCol, Vector3 hitLoc)
    {
        MeshCollider HitMeshCol = hitCol.gameObject.GetComponent<MeshCollider>();
        MeshFilter MeshCol = hitCol.gameObject.GetComponent<MeshFilter>();
        Renderer HitMeshRend = null;
        MeshRenderer lightmapChecker = hitCol.gameObject.GetComponent<MeshRenderer>();
        // A surface with no MeshRenderer gets no splat.
        if (lightmapChecker) { HitMeshRend = hitCol.gameObject.GetComponent<MeshRenderer>(); }
        else { return; }
        Mesh InstanceMesh = new Mesh();
       
	    if (HitMeshCol != null || MeshCol != null)
	    {
		    // The collider's mesh is used first, falling back to the filter's.
		    if (HitMeshCol != null) { InstanceMesh = HitMeshCol.sharedMesh; } 
		    else if (MeshCol != null) { InstanceMesh = MeshCol.sharedMesh; }
	    }

        // At 50 decals the oldest goes back to the pool before a new one is taken.
        if (m_DecalsInstances.Count >= 50)
        {
            GlobalManagers.GetInstance().m_LifePoolManager.m_SplatterPool.Return(m_DecalsInstances[0]);
            m_DecalsInstances.RemoveAt(0);
        }
        m_decalInstance = GlobalManagers.GetInstance().m_LifePoolManager.m_SplatterPool.Get();
        
        m_DecalsInstances.Add(m_decalInstance);

        m_decalInstance.transform.parent = Myparent;
    	DS_Decals theseDecals = m_decalInstance.GetComponentInChildren<DS_Decals>();
        DecalHolder.m_DecalsMesh.Initialize(theseDecals);

    	NextUVRectangleIndex(theseDecals);

	    // The tangent must be perpendicular to the normal; if the normal points along forward,
	    // e.g. (0,0,1), the cross product is zero, so up is used instead.
	    Vector3 tangent = Vector3.Cross(HitNorm, Vector3.forward);
	    if (tangent.magnitude == 0.0f) { tangent = Vector3.Cross(HitNorm, Vector3.up); }
	    
	    // The projector starts 0.5 units off the surface along the normal, by default.
	    Vector3 position = hitLoc + (decalProjectorOffset * (HitNorm.normalized));
	    Vector3 normal = HitNorm;
	    Vector3 forward = tangent;
    	
	    Quaternion rotation = Quaternion.LookRotation(forward, normal);

        // Spinning about local Y turns the decal around the surface normal, since the normal is
        // the rotation's up axis.
        Quaternion angle = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f);
        rotation *= angle;


	    if (InstanceMesh != null)
	    {
	        // The scale factor is 1 to 1.5, so the default (0.4, 2, 0.4) grows to at most (0.6, 3,
	        // 0.6).
	        float scaleRand = UnityEngine.Random.Range(1.0f, 1.5f);
	        DecalProjector decalProjector = new DecalProjector(position, rotation, (decalProjectorScale * scaleRand), cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
	        DecalHolder.m_DecalsMesh.AddProjector(decalProjector);
    	    
	        // These matrices let the projector, placed in world space, meet the mesh in its local
	        // space.
	        Matrix4x4 worldToLocalMatrix = hitCol.renderer.transform.worldToLocalMatrix;
	        Matrix4x4 localToWorldMatrix = hitCol.renderer.transform.localToWorldMatrix;

	        DecalHolder.m_DecalsMesh.Add(InstanceMesh, worldToLocalMatrix, localToWorldMatrix);

	        // Cutting follows projector registration and mesh addition, so the cut has both.
	        DecalHolder.m_DecalsMeshCutter.CutDecalsPlanes(DecalHolder.m_DecalsMesh);
	        DecalHolder.m_DecalsMesh.OffsetActiveProjectorVertices();

	        theseDecals.UpdateDecalsMeshes(DecalHolder.m_DecalsMesh);

               




		    if (HitMeshRend != null)
		    {
			    // Copying the surface's lightmap makes the decal lit like the wall under it.
			    theseDecals.DecalsMeshRenderers[0].MeshRenderer.lightmapIndex = HitMeshRend.lightmapIndex;
                theseDecals.DecalsMeshRenderers[0].MeshRenderer.lightmapTilingOffset = HitMeshRend.lightmapTilingOffset;
            }

            theseDecals.DecalsMeshRenderers[0].MeshRenderer.enabled = true;

        }
    }
}
