/*
 * Cuts a mesh down to the triangles that lie near a point in the mesh's local space, so decals are
 * projected onto a small piece of geometry. It also holds the shared decal mesh, cutter and
 * combiner object that BloodDecals uses. MakeLocalMesh caches the source mesh's arrays in fields,
 * and MakeMesh and GenerateMesh then read those fields, so MakeLocalMesh must run first. Start
 * creates the shared objects, so it must run before any decal is spawned.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

public class BloodDecalSupportScript : MonoBehaviour {
	public DecalsMesh m_DecalsMesh;
	public DecalsMeshCutter m_DecalsMeshCutter;

	public GameObject m_CombinedMeshObject;
	/// <summary>
	/// Cached arrays of the last source mesh. MakeLocalMesh writes them and MakeMesh and
	/// GenerateMesh read them, so each MakeLocalMesh call overwrites what the previous call left.
	/// </summary>
	private int[] OrigTris;
	private Vector3[] OrigVerts;
	private Vector3[] OrigNorm;
	private Vector2[] OrigUV;
	private Vector2[] OrigUV2;
	private Mesh OutMesh;
	/// <summary>
	/// Scratch lists that GenerateMesh clears and reuses on each call instead of allocating new
	/// ones.
	/// </summary>
	private List<int> UsedIndexes = new List<int>();
	private List<int> NewIndex = new List<int>();
	private List<int> NewTriIn = new List<int>();
	private List<Vector3> vertList = new List<Vector3>();
	private List<Vector3> normList = new List<Vector3>();
	private List<Vector2> UVList = new List<Vector2>();
	private List<Vector2> UV2List = new List<Vector2>();

	void Start () {
		m_DecalsMesh = new DecalsMesh();
		m_DecalsMeshCutter = new DecalsMeshCutter();
		// SpawnTrapDecal stores its combined mesh on this object and uses its transform matrices
		// as the mesh's space, so the object keeps the identity transform it is created with here.
		m_CombinedMeshObject = new GameObject("MeshCombiner");
		m_CombinedMeshObject.AddComponent<MeshFilter>();
	}
	public Mesh MakeLocalMesh(Vector3 loc, Mesh StartMesh,Mesh FinishMesh)
	{
		//gets vars
		OrigTris = StartMesh.triangles;
		OrigVerts = StartMesh.vertices;
		OrigNorm = StartMesh.normals;
		OrigUV = StartMesh.uv;
		// When the source mesh has no second UV set, the first set stands in. It is also written
		// back onto StartMesh, so that shared mesh gains uv2 and later calls take the first
		// branch.
		if(StartMesh.uv2.Length != 0)
		{
			
			OrigUV2 = StartMesh.uv2;
		}
		else
		{
			Debug.Log("Replaced UVS");
			OrigUV2 = StartMesh.uv;
			StartMesh.uv2 = StartMesh.uv;
		}
		return MakeMesh(OrigTris,loc,FinishMesh,StartMesh);
	}
	
	/// <summary>
	/// Walks the cached triangles and copies each one whose centroid is near loc into new arrays,
	/// which are written to FinishMesh. The loop bound comes from Triangles, but the indices come
	/// from OrigTris; both are the same array when MakeLocalMesh is the caller.
	/// </summary>
	private Mesh MakeMesh(int[] Triangles, Vector3 loc, Mesh FinishMesh,Mesh InMesh)
	{
		List<int> Tri = new List<int>();
		List<Vector3> Verts = new List<Vector3>();
		List<Vector3> Norms = new List<Vector3>();
		List<Vector2> UVs = new List<Vector2>();
		List<Vector2> UV2s = new List<Vector2>();
		Vector3[] VertOut;
		Vector3[] NormOut;
		Vector2[] UVOut;
		Vector2[] UV2Out;
		int[] TriOut;
		
		int[] Indexing = new int[OrigVerts.Length];
		int TotalI = 0;
		int LenOriginal = Triangles.Length;
		for(int i = 0;i < LenOriginal;i+=3)
		{
			Vector3 TriLoc = (OrigVerts[OrigTris[i]]+OrigVerts[OrigTris[i+1]]+OrigVerts[OrigTris[i+2]]) / 3.0f;
			// Keeps a triangle whose centroid lies within the square root of 2.5, about 1.58
			// units, of loc. For example, with loc at the origin, a centroid at (1,1,0) gives 2
			// and is kept, while one at (1,1,1) gives 3 and is dropped.
			if((Vector3.SqrMagnitude(TriLoc - loc)) < 2.5f)
			{
				// Corners are copied rather than shared, so each kept triangle gets three new
				// vertices and Tri runs 0,1,2,3 and so on.
				for(int j = 0;j < 3;j++)
				{
					Tri.Add(TotalI);
					Indexing[OrigTris[i+j]] = TotalI;
					Verts.Add(OrigVerts[OrigTris[i+j]]);
					Norms.Add(OrigNorm[OrigTris[i+j]]);
					UVs.Add(OrigUV[OrigTris[i+j]]);
					UV2s.Add(OrigUV2[OrigTris[i+j]]);
					TotalI++;
				}
			}
		}
		// Fewer than 10 copied vertices means at most three triangles were kept. In that case the
		// full source mesh is returned and FinishMesh is left untouched.
		if(TotalI < 10)
		{
			return InMesh;
		}
		VertOut = new Vector3[Verts.Count];
		NormOut = new Vector3[Verts.Count];
		UVOut = new Vector2[Verts.Count];
		UV2Out = new Vector2[Verts.Count];
		TriOut = new int[Tri.Count];
		
		
		
		Verts.CopyTo(VertOut);
		Norms.CopyTo(NormOut);
		UVs.CopyTo(UVOut);
		UV2s.CopyTo(UV2Out);
		Tri.CopyTo(TriOut);
		
		
		//assign our new mesh to the objects local mesh.
		FinishMesh.vertices = VertOut;
		FinishMesh.normals = NormOut;
		// Triangles are set after the vertices, so the new indices already fall inside the vertex
		// array.
		FinishMesh.triangles = TriOut;
		FinishMesh.uv = UVOut;
		FinishMesh.uv2 = UV2Out;
		return FinishMesh;
	}
	/// <summary>
	/// Builds a mesh from InTris, where each entry is a start position in InMesh.triangles whose
	/// three consecutive indices form one triangle. It reuses shared vertices through UsedIndexes.
	/// For example, with triangles {5,6,7,6,7,8} and InTris {0,3}, the output triangles are 0,1,2
	/// and 1,2,3, and the keys are 5,6,7,8.
	/// </summary>
	private Mesh GenerateMesh(Mesh InMesh, int[] InTris, Mesh FinishMesh)
	{
		UsedIndexes.Clear();
		NewIndex.Clear();
		NewTriIn.Clear();
		Vector3[] VertOut;
		Vector3[] NormOut;
		int[] TriOut;
		Vector2[] UVOut;
		Vector2[] UV2Out;
		
		int[] Tri = InMesh.triangles;
		
		vertList.Clear();
		normList.Clear();
		UVList.Clear();
		UV2List.Clear();
		
		
		int newtemp = 0;
		
		for(int i = 0;i < InTris.Length;i++)
		{
			
			// Contains and IndexOf each scan the whole list, so every corner costs time
			// proportional to the vertices already seen.
			if(!UsedIndexes.Contains(Tri[InTris[i]]))
			{
				UsedIndexes.Add(Tri[InTris[i]]);
				vertList.Add(OrigVerts[Tri[InTris[i]]]);
				
				NewTriIn.Add(newtemp);
				newtemp++;
			}
			else
			{
				NewTriIn.Add(UsedIndexes.IndexOf(Tri[InTris[i]]));
			}
			if(!UsedIndexes.Contains(Tri[InTris[i]+1]))
			{
				UsedIndexes.Add(Tri[InTris[i]+1]);
				vertList.Add(OrigVerts[Tri[InTris[i]+1]]);
				
				NewTriIn.Add(newtemp);
				newtemp++;
			}
			else
			{
				NewTriIn.Add(UsedIndexes.IndexOf(Tri[InTris[i]+1]));
			}
			if(!UsedIndexes.Contains(Tri[InTris[i]+2]))
			{
				UsedIndexes.Add(Tri[InTris[i]+2]);
				vertList.Add(OrigVerts[Tri[InTris[i]+2]]);
				
				NewTriIn.Add(newtemp);
				newtemp++;
			}
			else
			{
				NewTriIn.Add(UsedIndexes.IndexOf(Tri[InTris[i]+2]));
			}
			
		}
		
		// The keys are source vertex indices in first-seen order; position i in keys is new vertex
		// i.
		int[] keys = new int[UsedIndexes.Count];
		UsedIndexes.CopyTo(keys);
		
		int[] TriList = new int[NewTriIn.Count];
		NewTriIn.CopyTo(TriList);
		
		VertOut = new Vector3[keys.Length];
		UVOut = new Vector2[keys.Length];
		UV2Out = new Vector2[keys.Length];
		NormOut = new Vector3[keys.Length];
		
		for(int i = 0;i < keys.Length;i++)
		{
			VertOut[i] = OrigVerts[keys[i]];
			UVOut[i] = OrigUV[keys[i]];
			UV2Out[i] = OrigUV2[keys[i]];
			NormOut[i] = OrigNorm[keys[i]];
		}
		
		//assign our new mesh to the objects local mesh.
		FinishMesh.vertices = VertOut;
		FinishMesh.normals = NormOut;
		FinishMesh.triangles = TriList;
		FinishMesh.uv = UVOut;
		FinishMesh.uv2 = UV2Out;
		return FinishMesh;
	}

	/// <summary>
	/// Returns, in ascending order, the indices of the vertices within the same squared distance of
	/// 2.5 from loc that MakeMesh uses; the result is empty when none are that close.
	/// </summary>
	private int[] FindNearVerts(Vector3 loc, Vector3[] InVerts)
	{
		int Count = InVerts.Length;
		List<int> TempI = new List<int>();
		for(int i = 0; i < Count;i++)
		{
			if((Vector3.SqrMagnitude(InVerts[i] - loc)) < 2.5f)
			{
				TempI.Add(i);
			}
		}
		int[] outint = new int[TempI.Count];
		TempI.CopyTo(outint);
		return outint;
	}
}
