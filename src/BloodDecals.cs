/*
 * Places blood decals by projecting them onto nearby geometry through the shared
 * BloodDecalSupportScript. Both spawn methods read the static DecalHolder, so InitializeDecals
 * must run first. SpawnSplats casts jittered rays around a hit and projects each splat onto the
 * hit collider's mesh, cut down to the area near the hit. SpawnTrapDecal instead merges the meshes
 * of the supplied hits into one world-space mesh and projects a single decal onto it. Both take a
 * pooled decal instance, pass the projector and mesh through the holder's DecalsMesh and cutter,
 * and give the hidden renderer to the BloodPlaced object.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

public class BloodDecals : MonoBehaviour
{
	/// <summary>
	/// Distance from the hit point, along the surface normal, at which SpawnSplats places each
	/// projector.
	/// </summary>
	public float decalProjectorOffset = 0.5f;
	public Vector3 decalProjectorScale = new Vector3(0.4f, 2f, 0.4f);
	public float cullingAngle = 360f;
	public float meshOffset = 0.001f;
	
	public GameObject decalsPrefab;
	
	private GameObject m_decalInstance;
	private List<GameObject> m_DecalsInstances = new List<GameObject>();
	/// <summary>
	/// Static, so every BloodDecals instance shares one support object.
	/// </summary>
	private static BloodDecalSupportScript DecalHolder;
	private int m_UVRectangleIndex;

	public int NumSplats = 4;
	public float SplatRange = 0.3f;

	void NextUVRectangleIndex(DS_Decals a_Decals)
	{
		// The integer Random.Range excludes its upper bound, so the check below only matters when
		// there are no rectangles; Random.Range(0, 0) returns 0.
		m_UVRectangleIndex = Random.Range(0, a_Decals.uvRectangles.Length);
		if(m_UVRectangleIndex >= a_Decals.uvRectangles.Length)
		{
			m_UVRectangleIndex = 0;
		}
	}

	/// <summary>
	/// Reuses the object tagged DecalSupport when one exists, and otherwise creates one. Setting a
	/// tag that the project does not define throws in Unity.
	/// </summary>
	public static void InitializeDecals()
	{
		if( GameObject.FindGameObjectWithTag("DecalSupport") )
		{
			DecalHolder = GameObject.FindGameObjectWithTag("DecalSupport").GetComponent<BloodDecalSupportScript>();
		}
		else
		{
			GameObject go = new GameObject("DecalSupport");
			go.tag = "DecalSupport";
			DecalHolder = go.AddComponent<BloodDecalSupportScript>();
		}
	}

	/// <summary>
	/// Scatters up to NumSplats decals around a hit, all in one pooled decal instance. Its renderer
	/// starts hidden and is handed to BP so it can be shown later.
	/// </summary>
	public void SpawnSplats(	Vector3 HitPos,
								Vector3 HitNorm,
								Transform Myparent,
								Collider hitCol,
								Vector3 hitLoc,
								BloodPlaced BP )
	{
		// Rays skip these four layers, so blood is not projected onto them.
		LayerMask ignoreMask = ~((1 << LayerMask.NameToLayer("BloodAdded"))
									  | (1 << LayerMask.NameToLayer("PathMask"))
									  | (1 << LayerMask.NameToLayer("Ignore Raycast"))
			                          | (1 << LayerMask.NameToLayer("PlayerOnlyCollision")));

		// A MeshCollider's mesh is preferred over the MeshFilter's when the object has both.
		MeshCollider mc = hitCol.gameObject.GetComponent<MeshCollider>();
		MeshFilter mf = hitCol.gameObject.GetComponent<MeshFilter>();
		Renderer r = null;
		if( hitCol.gameObject.GetComponent<MeshRenderer>() )
		{
			r = hitCol.gameObject.GetComponent<MeshRenderer>();
		}
		else if( hitCol.gameObject.GetComponent<SkinnedMeshRenderer>() )
		{
			r = hitCol.gameObject.GetComponent<SkinnedMeshRenderer>();
		}

		// Stays an empty mesh when the hit object has neither component. When fewer than 10
		// vertices lie near the hit, MakeLocalMesh returns the collider's full shared mesh in its
		// place.
		Mesh NewM = new Mesh();
		
		if(mc != null || mf != null)
		{
			if( mc != null)
			{
				NewM = DecalHolder.MakeLocalMesh(	hitCol.transform.InverseTransformPoint(hitLoc), mc.sharedMesh, NewM );
			}
			else if( mf != null)
			{
				NewM = DecalHolder.MakeLocalMesh(	hitCol.transform.InverseTransformPoint(hitLoc), mf.sharedMesh, NewM );
			}
		}
		
		DS_Decals DDS = null;
		for( int i = 0; i < NumSplats; i++)
		{
			RaycastHit hit;
			// The jitter range grows with i, so the first ray (i = 0) points straight against the
			// normal. With SplatRange 0.3 and i = 2, each component is jittered within ±0.6.
			Vector3 normy = new Vector3(Random.Range(-SplatRange * i, SplatRange * i),
			                            Random.Range(-SplatRange * i, SplatRange * i),
			                            Random.Range(-SplatRange * i, SplatRange * i)) - Vector3.Normalize(HitNorm);
			// Each ray starts one HitNorm length off the surface and reaches 10 units.
			if (Physics.Raycast(HitPos + HitNorm, normy, out hit,10.0f,ignoreMask))
			{
				if( hit.collider as TerrainCollider == null )
				{
					if( m_DecalsInstances.Count >= 50 )
					{
						m_DecalsInstances.RemoveAt(0);
					}

					if(DecalHolder.m_DecalsMesh == null )
					{
						continue;
					}
					// The pooled instance is fetched only on the first accepted hit, so every
					// splat from this call goes into the same instance.
					if( DDS == null )
					{
						m_decalInstance = GlobalManagers.GetInstance().m_LifePoolManager.m_DecalPool.Get();
						m_decalInstance.transform.parent = Myparent;
						DDS = m_decalInstance.GetComponentInChildren<DS_Decals>();
						DecalHolder.m_DecalsMesh.Initialize(DDS);
					}
					NextUVRectangleIndex(DDS);

					// The cross product gives a direction in the surface plane. It is zero only
					// when the normal is exactly parallel to forward; for a normal of (0,0,1), the
					// up-based product gives (-1,0,0).
					Vector3 rayDir = Vector3.Cross(hit.normal, Vector3.forward);

					if( rayDir.magnitude == 0 )
					{
						rayDir = Vector3.Cross(hit.normal, Vector3.up);
					}

					Vector3 outLoc = hit.point + decalProjectorOffset * hit.normal.normalized;
					
					// Rather than just use a random vector, create a plane from the normal and bound a random vector on the plane
					Vector3 OutNormSK = hit.normal;
					Vector3 OutVecSK = rayDir;
					Quaternion OutQuatSK = Quaternion.LookRotation(OutVecSK, OutNormSK);
					// Multiplying on the right turns about the frame's own Y axis, which is the
					// hit normal, so each splat gets a random spin within the surface plane.
					Quaternion OutQuat2 = Quaternion.Euler(0,Random.Range(0.0f,360.0f),0);
					OutQuatSK *= OutQuat2;

					if ( NewM != null )
					{
						// The projector uses the same UV rectangle index for both of its UV
						// parameters.
						DecalProjector DecalProject = new DecalProjector( outLoc, OutQuatSK, decalProjectorScale, cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex );
						DecalHolder.m_DecalsMesh.AddProjector(DecalProject);

						// NewM was built in hitCol's local space; the transforms map it between
						// that space and world space.
						Matrix4x4 worldToOriginalMeshSpaceSK = hitCol.transform.worldToLocalMatrix;
						Matrix4x4 originalMeshSpaceToWorldSK = hitCol.transform.localToWorldMatrix;
						// The mesh, cut, offset and upload steps run again for every accepted
						// splat.
						DecalHolder.m_DecalsMesh.Add(NewM, worldToOriginalMeshSpaceSK, originalMeshSpaceToWorldSK);
						DecalHolder.m_DecalsMeshCutter.CutDecalsPlanes(DecalHolder.m_DecalsMesh);
						DecalHolder.m_DecalsMesh.OffsetActiveProjectorVertices();
						DDS.UpdateDecalsMeshes(DecalHolder.m_DecalsMesh);
						// The decal renderer takes the surface's lightmap settings. NewM's uv2
						// comes from the source mesh, or from its first UVs when MakeLocalMesh had
						// to fill them in.
						if( r != null )
						{
							DDS.DecalsMeshRenderers[0].MeshRenderer.lightmapIndex = r.lightmapIndex;
							DDS.DecalsMeshRenderers[0].MeshRenderer.lightmapTilingOffset = r.lightmapTilingOffset;
						}
					
						//!!!: hide until we see the blood on screen.
						BP.DecalRenderer = DDS.DecalsMeshRenderers[0].MeshRenderer;
						DDS.DecalsMeshRenderers[0].MeshRenderer.enabled = false;
					}
				}
			}
		}

	}
	/// <summary>
	/// Projects one decal onto the merged meshes of the given hits, with no raycasts of its own.
	/// projectNormal serves as the surface normal, and decalSize sets both the projector's distance
	/// from HitPos and its size.
	/// </summary>
	public void SpawnTrapDecal( Vector3 HitPos, //position
								Transform Myparent, //parent transform
								RaycastHit[] hits,
								Vector3 hitLoc,
								BloodPlaced BP,
								float decalSize,
								Vector3 projectNormal )
	{
		
		//Merge hit meshes into one combined mesh.
		List<Mesh> meshes = new List<Mesh>( 8 );
		List<Transform> transforms = new List<Transform>( 8 );

		// The combiner object is shared, so each call replaces the mesh shown on its MeshFilter.
		GameObject MeshComboObj = DecalHolder.m_CombinedMeshObject;
		Vector3 temploc = projectNormal;

		int meshCount = 0;
		{
			int hitCount = hits.Length;
			for ( int i = 0; i < hitCount; ++i )
			{
				RaycastHit hit = hits[i];

				// all colliders that the weapon hits should have a mesh?
				GameObject hitGO = hit.collider.gameObject;
				// Objects tagged Interactable get no blood from this method.
				if( hitGO.tag.Equals( "Interactable" ) )
				{
					continue;
				}

				MeshCollider mCol = hitGO.GetComponent<MeshCollider>();
				MeshFilter meshFilter = hitGO.GetComponent<MeshFilter>();
				if ( mCol || meshFilter == true)
				{
					// The MeshCollider's mesh is used when there is one; otherwise the
					// MeshFilter's mesh is used.
					Mesh mesh = ( mCol != null ) ? mCol.sharedMesh : meshFilter.sharedMesh;
					meshes.Add( mesh );
					transforms.Add( hitGO.transform );

					// meshCount sizes the combine array with one entry per submesh.
					if ( mesh.subMeshCount > 0 )
					{
						meshCount += mesh.subMeshCount;
					}
					else
					{
						meshCount++;
					}
				}
			}
		}

		CombineInstance[] combine = new CombineInstance[meshCount];
		int count = 0;
		for ( int i = 0; i < meshes.Count; ++i )
		{
			Mesh mesh = meshes[i];
			for( int k = 0; k < mesh.subMeshCount; ++k )
			{

				combine[count].mesh = mesh;
				// Each entry carries its object's local-to-world matrix, so the combined vertices
				// end up in world space.
				combine[count].transform = transforms[i].localToWorldMatrix;
				combine[count].subMeshIndex = k;
				count++;
			}
		}

		Mesh combnMesh = new Mesh();
		MeshFilter meshFilterTo = MeshComboObj.GetComponent<MeshFilter>();
		// Passing true merges all submeshes into a single submesh.
		combnMesh.CombineMeshes(combine, true);
		meshFilterTo.sharedMesh = combnMesh;
		
		Mesh NewTrapM = new Mesh();
		Renderer TrapGORend = null;
	
		NewTrapM = combnMesh;
		

		if( m_DecalsInstances.Count >= 50 )
		{
			m_DecalsInstances.RemoveAt(0);
		}
		
		m_decalInstance = GlobalManagers.GetInstance().m_LifePoolManager.m_DecalPool.Get();
		m_decalInstance.transform.parent = Myparent;
		DS_Decals DDS = m_decalInstance.GetComponentInChildren<DS_Decals>();
		DecalHolder.m_DecalsMesh.Initialize(DDS);
		NextUVRectangleIndex(DDS);

		Vector3 rayDir = Vector3.Cross(temploc, Vector3.forward);
		
		if( rayDir.magnitude == 0 )
		{
			rayDir = Vector3.Cross(temploc, Vector3.up);
		}
		
		// The projector sits twice decalSize out along the normal; for example, decalSize 0.5 puts
		// it 1 unit from HitPos.
		Vector3 outLoc = HitPos + decalSize * 2.0f * temploc.normalized;
		
		// Rather than just use a random vector, create a plane from the normal and bound a random vector on the plane
		Vector3 OutNormSK = temploc;
		Vector3 OutVecSK = rayDir;
		Quaternion OutQuatSK = Quaternion.LookRotation(OutVecSK, OutNormSK);
		Quaternion OutQuat2 = Quaternion.Euler(0,Random.Range(0.0f,360.0f),0);
		OutQuatSK *= OutQuat2;
		
		if ( combnMesh != null )
		{
		
			// The Y axis of the rotation is the normal, so the extra 4 is added along the normal;
			// decalSize 0.5 gives a scale of (1,5,1).
			DecalProjector DecalProject = new DecalProjector( outLoc, OutQuatSK, 
			                                                   Vector3.one * decalSize * 2.0f + new Vector3(0.0f,4.0f,0.0f), 
			                                                   cullingAngle, meshOffset, m_UVRectangleIndex, m_UVRectangleIndex );
			DecalHolder.m_DecalsMesh.AddProjector(DecalProject);
			
			Matrix4x4 worldToOriginalMeshSpaceSK = MeshComboObj.transform.worldToLocalMatrix;
			Matrix4x4 originalMeshSpaceToWorldSK = MeshComboObj.transform.localToWorldMatrix;
			DecalHolder.m_DecalsMesh.Add(combnMesh, worldToOriginalMeshSpaceSK, originalMeshSpaceToWorldSK);
			DecalHolder.m_DecalsMeshCutter.CutDecalsPlanes(DecalHolder.m_DecalsMesh);
			DecalHolder.m_DecalsMesh.OffsetActiveProjectorVertices();
			DDS.UpdateDecalsMeshes(DecalHolder.m_DecalsMesh);
			//for lightmaps?
			if( TrapGORend != null )
			{
				DDS.DecalsMeshRenderers[0].MeshRenderer.lightmapIndex = TrapGORend.lightmapIndex;
				DDS.DecalsMeshRenderers[0].MeshRenderer.lightmapTilingOffset = TrapGORend.lightmapTilingOffset;
			}
			
			//!!!: hide until we see the blood on screen.
			BP.DecalRenderer = DDS.DecalsMeshRenderers[0].MeshRenderer;
			DDS.DecalsMeshRenderers[0].MeshRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Skips pool access while the global managers are shutting down. Otherwise it returns the
	/// instance from the most recent spawn call, if that instance still exists.
	/// </summary>
	void OnDisable()
	{
		if( GlobalManagers.AreShuttingDown() )
		{
			return;
		}

		if( m_decalInstance )
		{
			GlobalManagers.GetInstance().m_LifePoolManager.m_DecalPool.Return( m_decalInstance );
		}
	}
}
