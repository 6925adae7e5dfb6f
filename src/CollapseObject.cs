/*
 * Caches a mesh's vertices and triangles on Awake and finds a center in the mesh's local space: an
 * object named BloodCenter under the parent, or else the collider's bounds center. It also finds a
 * radius: the parent's BloodMax child, or else the farthest vertex. It then passes a world-space
 * center and a distance to the material's shader. The vertex helpers read the cached arrays, so
 * Awake or InitializeMesh must run before them, and ResetVerts writes back OriginalVerts, which
 * AssignOriginalVerts can replace.
 */
using UnityEngine;
 
public class CollapseObject : MonoBehaviour {

	private Renderer MyRender;
	private MeshFilter MyFilter;
	private Mesh MyMesh;
	private Vector3[] MyVerts;
	private int[] MyTris;
	private int[] VertAssociation;
	public Vector3 ObjectCenter;
	public Transform ObjectCenterWorld;
	public Transform BloodExtents;
	
	private Vector3[] OriginalVerts;

	public float Contractdistance;
	public float ContractSpread = 0.1f;
	public float MaxDistance;

    public bool UsingPlacedCenter;


	private void Awake()
	{
		MyRender = GetComponent<Renderer>();

		MyFilter = GetComponent<MeshFilter>();
		
		MyMesh = MyFilter.mesh;
		
		MyVerts = MyMesh.vertices;
		
		// Unity's vertices getter returns a new array on each call, so this reset copy is a
		// separate array from MyVerts.
		OriginalVerts = MyMesh.vertices;
		
		MyTris = MyMesh.triangles;
		
		VertAssociation = new int[MyVerts.Length];
		
		
		Transform TestTrans = UtilityMethods.FindInChildren(transform.parent, "BloodCenter");

		if(TestTrans)
		{
			ObjectCenterWorld = TestTrans; 
			// Converted into local space so it can be compared directly with the mesh vertices in
			// PrepContraction and FindFollowVert.
			ObjectCenter = transform.worldToLocalMatrix.MultiplyPoint(ObjectCenterWorld.position);
			UsingPlacedCenter = true;
		}
		else
		{
            UsingPlacedCenter = false;
			ObjectCenterWorld = transform;
			if(ObjectCenterWorld.collider)
			{
				ObjectCenter = transform.worldToLocalMatrix.MultiplyPoint(ObjectCenterWorld.collider.bounds.center);
			}
		}

        
		TestTrans = transform.parent.FindChild("BloodMax");
		if(TestTrans)
		{
			BloodExtents = TestTrans;
		}
		
		PrepContraction();

	}

	public void AssignOriginalVerts(Vector3[] verts)
	{
		OriginalVerts = verts;
	}
	
	private void PrepContraction ()
	{
		
		float ScaleConstant = 0f;
		if(BloodExtents)
		{
            // A placed BloodMax sets the radius to its local-space distance from the center, and
            // the early return leaves ContractSpread at its current value.
            MaxDistance = (Vector3.Distance(transform.worldToLocalMatrix.MultiplyPoint(BloodExtents.position), ObjectCenter));
			return;
		}
		// Otherwise the radius is the farthest vertex from the center. For example, vertices at
		// distances 1, 2.5 and 2 give MaxDistance 2.5 and ContractSpread 0.5. With no vertices,
		// neither field changes.
		for(int i = 0; i < MyVerts.Length; i++)
		{
			float myDist = Vector3.Distance(MyVerts[i], ObjectCenter);
			if(myDist > ScaleConstant)
			{
				MaxDistance = myDist;
				ScaleConstant = myDist;
			}
			ContractSpread = MaxDistance / 5;
		}
		
	}
	private Vector3[] GetTriangle(int index, out int baseIndex)
	{
		// Snaps any position in MyTris to the start of its triangle: index 7 gives baseIndex 6, so
		// the corners come from entries 6, 7 and 8.
		baseIndex = Mathf.FloorToInt(index / 3f) * 3;
		
		Vector3[] ReturnVert = new Vector3[3];
		
		ReturnVert[0] = MyVerts[MyTris[baseIndex]];
		ReturnVert[1] = MyVerts[MyTris[baseIndex + 1]];
		ReturnVert[2] = MyVerts[MyTris[baseIndex + 2]];
		
		return ReturnVert;
	}
	//returns the next vert of the traingle the original vert is in
	private int FindFollowVert(int index, Vector3 TestVert)
	{
		float finalDot = 0;
		float oldDot = 0;
		int ReturnInt = -1;
		int debugWins = 0;
		int debugLoses = 0;
		Vector3 newDir;
		// dir points outward from the center through the vertex, so a corner whose offset to the
		// vertex lines up with it lies on the center side of the vertex.
		Vector3 dir = Vector3.Normalize(TestVert - ObjectCenter);
		for(int i = 0; i < MyTris.Length; i++)
		{
			if(MyTris[i] == index)
			{
				int leftIndex;
				Vector3[] TriVert = GetTriangle(i, out leftIndex);
				for(int u = 0; u < TriVert.Length; u++)
				{
					
					if(TriVert[u] != TestVert)
					{
						newDir = Vector3.Normalize(TestVert - TriVert[u]);
						
						float newDot = Vector3.Dot(dir, newDir);
						if(newDot > oldDot)
						{
							finalDot = newDot;
							oldDot = newDot;
							ReturnInt = MyTris[leftIndex + u];
							debugWins++;
						}
						
					}
				}
			}
			
			
			// While no triangle corner has qualified yet, it falls back to the nearest vertex
			// closer than 100 units whose alignment is above 0.4.
			if(ReturnInt == -1)
			{
				
				Debug.Log ("bckupplan");
				float distWorking = 100f;
				float distPrev = 100f;
				finalDot = -1f;
				oldDot = -1f;
				
				for(int vertIndex = 0; vertIndex < MyVerts.Length; vertIndex++)
					
				{
					if(TestVert != MyVerts[vertIndex])
					{
						newDir = Vector3.Normalize(TestVert - MyVerts[vertIndex]);
						finalDot = Vector3.Dot(newDir, dir);
								distWorking = Vector3.Distance(TestVert, MyVerts[vertIndex]);
						if(distWorking < distPrev && finalDot > 0.4)
						{
						
							distPrev = distWorking; 
							ReturnInt = vertIndex;
							debugLoses++;
						}
					}
				}
			}
		}
		
		
		Debug.Log ( "Successes" + debugWins);
		Debug.Log ("fails" + debugLoses);
		
		
		// Returns an index into MyVerts, or -1 if neither search found a vertex.
		return ReturnInt;
		
		
	}
	
	
    private void ResetVerts()
    {
        MyFilter.mesh.vertices = OriginalVerts;
    }
	public void ExpandObject () {
        if (UsingPlacedCenter)
        {
            renderer.material.SetVector("_Center", new Vector4(ObjectCenterWorld.position.x,
            ObjectCenterWorld.position.y, ObjectCenterWorld.position.z, 1));
        }
        else
        {
            renderer.material.SetVector("_Center", new Vector4(renderer.bounds.center.x,
                renderer.bounds.center.y, renderer.bounds.center.z, 1));
        }
		renderer.material.SetFloat("_MaskDistance",Contractdistance);
		
	}

    public void InitializeMesh()
    {
        MyFilter = GetComponent<MeshFilter>();
        MyVerts = MyFilter.mesh.vertices;
    }
}
