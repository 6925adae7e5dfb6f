using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dynamic mesh for the grid. A single renderer is created and the grid is rebuilt as the owner is moved.
/// This is to give the illusion that it is a grid on an infinite plane. Only moving grids are updated each frame.
/// </summary>
public class DynamicGridMesh : MonoBehaviour {

	private Mesh m_GridMesh; //Generator mesh
	private GameObject m_gridOb; //Volume object.
	private MeshRenderer m_MeshRenderer; //Shared mesh renderer component.
	private MeshFilter m_MeshFilter;
	public Material Mat; //Face material applied to generated mesh
	public bool m_MovingGrid; //Generator flag for static or dynamic grid.
	private int m_lineCount; //Number of lines to generate.
	
	private Vector3[] verts; //Vertices to be generated.
	private Vector3[] norm; //Normals to be generated.
	private int[] tris; //Triangle indices to be generated.
	private Vector2[]uv; //UV coordinates to be generated.

	public float GridBounds = 25f; //Distance on each axis before grid cutoff
	public float GridSpacing = 2f;//Line spacing
	public float GridWidth = .2f;//Width of generated line.
	private float m_oldBounds; //Stored to check if we are updating.
	private float m_oldSpacing; //Stored to check if we are updating.

	private List<Vector3> vertList =  new List<Vector3>(128); //Vertex list for dynamic mesh gen
	private List<int> triList =  new List<int>(128); //Triangle index list for dynamic mesh gen
	private List<Vector2> m_uvList = new List<Vector2> (128); //UV list for dynamic mesh gen

	public float GridFalloff = 15f; //Distance at which to fade to alpha for dynamic grid.
	public float m_FalloffDistace = 10f; //Distance after grid falloff starts where it has completely faded.

	private Transform m_gridOwner; //Transform of the grid's owner. Dynamic mesh will track this objects position.
	private Vector3 m_previousPos; //Check to see we move. 
	private bool m_UpdateLineCount = true; //Flag to UpdateGrid. This is set it to rebuild the grid arrays if necessary.

	public DynamicGridMesh(float bounds, float spacing, float falloff, float falloffDist )
	{
		GridBounds = bounds; 
		GridSpacing = spacing;
		GridFalloff = falloff;
		m_FalloffDistace = falloffDist;
	}
	
	//Start code, reinitialize the mesh, this just makes sure if it is disabled and reenabled in game.
	void Start ()
	{
		// OnEnable runs before Start, so this normally takes the SetActive branch. Start also
		// records the owner's starting position.
		if(!m_gridOb)
		{
			m_gridOb = new GameObject("Grid");
			m_MeshRenderer = m_gridOb.AddComponent<MeshRenderer>();
			m_MeshFilter = m_gridOb.AddComponent<MeshFilter>();
			m_GridMesh = new Mesh();
			m_MeshFilter.mesh = m_GridMesh;
			m_MeshRenderer.sharedMaterial = Mat;
		}
		else
		{
			m_gridOb.SetActive(true);
		}

		vertList = new List<Vector3>(128);
		triList = new List<int>(128);
		m_uvList = new List<Vector2>(128);
		
		// The grid object is created unparented at the origin; vertices are built in world
		// coordinates from the owner's position.
		m_gridOb.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		
		m_gridOwner = transform; 

		m_previousPos = m_gridOwner.position; //Initialize relationship with owner.
	}

	void OnEnable()
	{
		if(!m_gridOb)
		{
			m_gridOb = new GameObject("Grid");
			m_MeshRenderer = m_gridOb.AddComponent<MeshRenderer>();
			m_MeshFilter = m_gridOb.AddComponent<MeshFilter>();
			m_GridMesh = new Mesh();
			m_MeshFilter.mesh = m_GridMesh;
			m_MeshRenderer.material = Mat;
		}
		else
		{
			m_gridOb.SetActive(true);
		}
		
		vertList = new List<Vector3>(128);
		triList = new List<int>(128);
		m_uvList = new List<Vector2>(128);
		
		m_gridOb.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		
		m_gridOwner = transform; 

		// Flags a rebuild only when bounds or spacing changed since they were last recorded. With
		// non-zero settings the first enable always flags, because the stored values start at 0.
		if(m_oldBounds != GridBounds || m_oldSpacing != GridSpacing)
		{
			m_UpdateLineCount = true;
			m_oldBounds = GridBounds;
			m_oldSpacing = GridSpacing;
		}
	}
	void OnDisable()
	{
		if(m_gridOb)
		{
			// Only hides the grid object; re-enabling reuses it.
			m_gridOb.SetActive(false);
		}
	}
	void Update () 
	{
		//Update if we are moving and owner transform changes. Logic inside grid update to determine if to rebuild mesh.
		if(m_MovingGrid && (m_oldBounds != GridBounds || m_oldSpacing != GridSpacing))
		{
			m_UpdateLineCount = true;
			m_oldBounds = GridBounds;
			m_oldSpacing = GridSpacing;
		}
		if(m_MovingGrid)
			UpdateGrid();
	}

	//Sets the vertex, normal, uv and triangle arrays out to a clean mesh to pass to the mesh generation code.
	public void UpdateGrid()
	{
		// A static grid rebuilds on every direct call; a moving grid rebuilds only after it moves
		// or its size changes.
		bool bMoveChange = m_gridOwner.position != m_previousPos || !m_MovingGrid || m_UpdateLineCount;

		if(m_UpdateLineCount) //we change our line count. Update vert count.
		{
			// GridSpacing must be positive. Example: bounds 25 and spacing 2 give ceil(50/2) = 25,
			// so 625 lines per axis.
			m_lineCount = Mathf.CeilToInt(GridBounds*2/GridSpacing); //total line count is cut into 3, three axes.
			// Each line is two quads, which is 4 triangles or 12 indices. Example: 625*12*3 =
			// 22500 indices.
			int triSize = m_lineCount*m_lineCount*12*3; //total number of triangle index items is 3 per triangle, 2 per quad, 3 times total quad count.

			// Each line has 8 vertices. Example: 625*8*3 = 15000. With 16-bit indices a mesh stops
			// at 65535 vertices, which caps m_lineCount at 52 (52*52*24 = 64896).
			int vertSize = m_lineCount*m_lineCount*8*3; //per line 8, 3 times total.
			tris = new int[triSize];
			verts = new Vector3[vertSize];
			norm = new Vector3[vertSize];
			uv = new Vector2[vertSize];

			m_UpdateLineCount = false;
			//Mesh containing 12, 2 faced quads for top and bottom, and 24 right triangles for outside edges, times lineCount^2, 3 times for each axis.
		}

		// The arrays are reallocated only when m_UpdateLineCount was set. They must match what
		// GenerateAxisVerts fills, because List.CopyTo throws when an array is too small.
		if(bMoveChange)
		{
			//Model building code
			m_GridMesh.Clear();
			GenerateAxisVerts(tris,verts,norm);
			m_GridMesh.vertices = verts;
			m_GridMesh.triangles = tris;
			m_GridMesh.uv = uv;
			m_GridMesh.normals = norm;
		}

		//Dynamic grid paramters set for the shader
		Material mMat = m_MeshRenderer.material;
		mMat.SetVector("_OwnerPos", new Vector4( transform.position.x, transform.position.y, transform.position.z, 1 ) );
		// Fade-in offsets are fixed at 20 and 15 whatever m_FalloffDistace is. Example: falloff 15
		// and distance 10 give fade-in 0 to 0 and fade-out 5 to 15.
		mMat.SetFloat( "_StartFadeIn", Mathf.Max(0f,GridFalloff-20f) );
		mMat.SetFloat( "_EndFadeIn", Mathf.Max(0f,GridFalloff-15f) );
		mMat.SetFloat( "_StartFadeOut", Mathf.Max(0f,GridFalloff-m_FalloffDistace) );
		mMat.SetFloat( "_EndFadeOut", Mathf.Max(0f,GridFalloff) );
		
		m_previousPos = m_gridOwner.position; //set the new position for next loop.
	}




	//Grow grid to open gridded trap.  This mutates on start.
	public void GridGrowIn(float trapRadius, Vector3 trapLocation)
	{
		//Sets the vertexand normal arrays out to a clean mesh to pass to the mesh generation code.

		if(m_UpdateLineCount) //we change our line count. Update vert count.
		{
			// Always rebuilds around this transform's snapped position, while the shader's fade
			// centre is trapLocation.
			m_lineCount = Mathf.CeilToInt(GridBounds*2/GridSpacing); //total line count is cut into 3, three axes.
			int triSize = m_lineCount*m_lineCount*12*3; //total number of triangle index items is 3 per triangle, 2 per quad, 3 times total quad count.
			
			int vertSize = m_lineCount*m_lineCount*8*3; //per line 8, 3 times total.
			tris = new int[triSize];
			verts = new Vector3[vertSize];
			norm = new Vector3[vertSize];
			uv = new Vector2[vertSize];
			
			m_UpdateLineCount = false;
			//Mesh containing 12, 2 faced quads for top and bottom, and 24 right triangles for outside edges, times lineCount^2, 3 times for each axis.
		}

		//Model building code
		m_GridMesh.Clear();
		GenerateAxisVerts(tris,verts,norm);
		m_GridMesh.vertices = verts;
		m_GridMesh.triangles = tris;
		m_GridMesh.uv = uv;
		m_GridMesh.normals = norm;

		//Dynamic grid paramters set for the shader
		Material mMat = m_MeshRenderer.material;
		mMat.SetVector("_OwnerPos", new Vector4( trapLocation.x, trapLocation.y, trapLocation.z, 1 ) );
		mMat.SetFloat( "_StartFadeIn", Mathf.Max(0f,GridFalloff-20f) );
		mMat.SetFloat( "_EndFadeIn", Mathf.Max(0f,GridFalloff-15f) );

		// The fade-out bounds are left for the coroutine to set each frame.
		StartCoroutine(FadeInTrapGrid(trapRadius));
	}
		
	/// <summary>
	/// Over 0.3 s the outer fade edge grows from 0 to radius. Example: radius 10 at Timer 0.15
	/// gives endFade 5 and a start-out of 0.
	/// </summary>
	private IEnumerator FadeInTrapGrid(float radius)
	{
		float Timer = 0.3f;
		float StartTime = Timer;
		Material meshMat = m_MeshRenderer.material;

		while( Timer > 0) 
		{
			float endFade = Mathf.Lerp(radius, 0f, (Timer/StartTime));

			meshMat.SetFloat( "_StartFadeOut", Mathf.Max(0f,endFade - m_FalloffDistace) );
			meshMat.SetFloat( "_EndFadeOut", Mathf.Max(0f,endFade) );
			Timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}

		// The loop stops before endFade reaches radius, so the final values are written here.
		meshMat.SetFloat( "_StartFadeOut", Mathf.Max(0f,radius - m_FalloffDistace) );
		meshMat.SetFloat( "_EndFadeOut", Mathf.Max(0f,radius) );
	}    


	//Generates AND MUTATES the arrays passed in (mesh params)
	private void GenerateAxisVerts(int[] Tris, Vector3[] verts, Vector3[] norm)
	{
		vertList.Clear();
		triList.Clear();
		m_uvList.Clear();

		//Set up UVs
		Vector2 topLeft = new Vector2(0,1);
		Vector2 topRight = new Vector2(1,1);
		Vector2 bottomLeft = new Vector2(0,0);
		Vector2 bottomRight = new Vector2(1,0);

		//Calulate positional snapping of the grid to groups it at intervals to give the illusion of moving
		Vector3 axisOffset = new Vector3( Mathf.Ceil(transform.position.x/GridSpacing)*GridSpacing, 
		                                 Mathf.Ceil(transform.position.y/GridSpacing)*GridSpacing,
		                                 Mathf.Ceil(transform.position.z/GridSpacing)*GridSpacing);
		// All three corners are identical. Example: bounds 25 at zero offset gives (-25, 25, -25).
		Vector3 xCorner = axisOffset - new Vector3(Mathf.Ceil(GridBounds), -Mathf.Ceil(GridBounds),Mathf.Floor(GridBounds));
		Vector3 yCorner = axisOffset - new Vector3(Mathf.Ceil(GridBounds), -Mathf.Ceil(GridBounds),Mathf.Floor(GridBounds));
		Vector3 zCorner = axisOffset - new Vector3(Mathf.Ceil(GridBounds), -Mathf.Ceil(GridBounds),Mathf.Floor(GridBounds));

		int vertNum = 0; //number of verts in the mesh. triangle and uv list index.

		//Create X axis. 
		for(int i = 0; i < m_lineCount; i++)
		{
			for(int j = 0; j < m_lineCount; j++)
			{
				//calculate points 
				Vector3 xLineStart = xCorner + new Vector3(0,-GridSpacing*j,GridSpacing*i);
				// The second quad stands upright and crosses the flat one along its centre line,
				// so the line shows from above and from the side.
				Vector3 xLineStartOffset = xLineStart + new Vector3(0,GridWidth/2f,GridWidth/2f);

				//Add the vertex position to the list.
				vertList.Add(xLineStart + new Vector3(0f,0f,GridWidth)); //front left
				vertList.Add(xLineStart); //back left
				vertList.Add(xLineStart + new Vector3(GridBounds*2f,0f,0f)); //back right
				vertList.Add(xLineStart + new Vector3(GridBounds*2f,0f,GridWidth)); //front right

				vertList.Add(xLineStartOffset + new Vector3(0f,-GridWidth,0f)); //bottom left
				vertList.Add(xLineStartOffset); //top left
				vertList.Add(xLineStartOffset + new Vector3(GridBounds*2f,0f,0f)); //top right
				vertList.Add(xLineStartOffset + new Vector3(GridBounds*2f,-GridWidth,0f)); //bottom right

				//Populate the uv list
				m_uvList.Add(topLeft);
				m_uvList.Add(bottomLeft);
				m_uvList.Add(bottomRight);
				m_uvList.Add(topRight);

				m_uvList.Add(topLeft);
				m_uvList.Add(bottomLeft);
				m_uvList.Add(bottomRight);
				m_uvList.Add(topRight);

				//populate the index list.
				triList.Add(vertNum+0);
				triList.Add(vertNum+1);
				triList.Add(vertNum+2);

				triList.Add(vertNum+2);
				triList.Add(vertNum+3);
				triList.Add(vertNum+0);

				triList.Add(vertNum+4);
				triList.Add(vertNum+5);
				triList.Add(vertNum+6);

				triList.Add(vertNum+6);
				triList.Add(vertNum+7);
				triList.Add(vertNum+4);

				// Advances by the 8 vertices and 8 UVs added for this line.
				vertNum+=8;
			}
		}

		//Create Y Axis
		for(int i = 0; i < m_lineCount; i++)
		{
			for(int j = 0; j < m_lineCount; j++)
			{
				//calculate points 
				Vector3 yLineStart = yCorner +  new Vector3(GridSpacing*i,-GridSpacing*j,0);
				Vector3 yLineStartOffset = yLineStart + new Vector3(-GridWidth/2,-GridWidth/2,0);

				//Add the vertex position to the list.
				vertList.Add(yLineStart + new Vector3(0f,-GridWidth,0f)); //front left
				vertList.Add(yLineStart); //back left
				vertList.Add(yLineStart + new Vector3(0f,0f,GridBounds*2f)); //back right
				vertList.Add(yLineStart + new Vector3(0f,-GridWidth,GridBounds*2f)); //front right

				vertList.Add(yLineStartOffset + new Vector3(GridWidth,0f,0f)); //bottom left
				vertList.Add(yLineStartOffset); //top left
				vertList.Add(yLineStartOffset + new Vector3(0f,0f,GridBounds*2f)); //top right
				vertList.Add(yLineStartOffset + new Vector3(GridWidth,0f,GridBounds*2f)); //bottom right

				//Populate the uv list
				m_uvList.Add(topLeft);
				m_uvList.Add(bottomLeft);
				m_uvList.Add(bottomRight);
				m_uvList.Add(topRight);

				m_uvList.Add(topLeft);
				m_uvList.Add(bottomLeft);
				m_uvList.Add(bottomRight);
				m_uvList.Add(topRight);

				//populate the index list.
				triList.Add(vertNum+0);
				triList.Add(vertNum+1);
				triList.Add(vertNum+2);

				triList.Add(vertNum+2);
				triList.Add(vertNum+3);
				triList.Add(vertNum+0);

				triList.Add(vertNum+4);
				triList.Add(vertNum+5);
				triList.Add(vertNum+6);

				triList.Add(vertNum+6);
				triList.Add(vertNum+7);
				triList.Add(vertNum+4);

				vertNum += 8;
			}
		}

		//Create Z Axis
		for(int i = 0; i < m_lineCount; i++)
		{
			for(int j = 0; j < m_lineCount; j++)
			{
				//calculate points 
				Vector3 zLineStart = zCorner +  new Vector3(GridSpacing*i,0,GridSpacing*j);
				Vector3 zLineStartOffset = zLineStart + new Vector3(-GridWidth/2,0,GridWidth/2);
				
				//Add the vertex position to the list.
				vertList.Add(zLineStart + new Vector3(0f,0f,GridWidth)); //front left
				vertList.Add(zLineStart); //back left
				vertList.Add(zLineStart + new Vector3(0f,-GridBounds*2f,0f)); //back right
				vertList.Add(zLineStart + new Vector3(0f,-GridBounds*2f,GridWidth)); //front right
				
				vertList.Add(zLineStartOffset + new Vector3(GridWidth,0f,0f)); //bottom left
				vertList.Add(zLineStartOffset); //top left
				vertList.Add(zLineStartOffset + new Vector3(0f,-GridBounds*2f,0f)); //top right
				vertList.Add(zLineStartOffset + new Vector3(GridWidth,-GridBounds*2f,0f)); //bottom right
				
				//Populate the uv list
				m_uvList.Add(topLeft);
				m_uvList.Add(bottomLeft);
				m_uvList.Add(bottomRight);
				m_uvList.Add(topRight);
				
				m_uvList.Add(topLeft);
				m_uvList.Add(bottomLeft);
				m_uvList.Add(bottomRight);
				m_uvList.Add(topRight);
				
				//populate the index list.
				triList.Add(vertNum+0);
				triList.Add(vertNum+1);
				triList.Add(vertNum+2);
				
				triList.Add(vertNum+2);
				triList.Add(vertNum+3);
				triList.Add(vertNum+0);
				
				triList.Add(vertNum+4);
				triList.Add(vertNum+5);
				triList.Add(vertNum+6);
				
				triList.Add(vertNum+6);
				triList.Add(vertNum+7);
				triList.Add(vertNum+4);
				
				vertNum += 8;
			}
		}

		//Copy over the lists into the arrays.
		triList.CopyTo(Tris);
		vertList.CopyTo(verts);
		m_uvList.CopyTo(uv);
	}

	public void CloseTrap(IPool<GameObject> objectPool)
	{
		StartCoroutine(TrapCloseFX(objectPool));
	}

	private IEnumerator TrapCloseFX(IPool<GameObject> objectPool)
	{
		float Timer = 0.3f;
		float StartTime = Timer;
		Material meshMat = m_MeshRenderer.material;
		// Starts from the current outer edge, wherever fade-in or UpdateGrid left it, and shrinks
		// it toward 0 over 0.3 s.
		float fadeStart = meshMat.GetFloat("_EndFadeOut");
		
		while( Timer > 0) 
		{
			float endFade = Mathf.Lerp(0f, fadeStart, (Timer/StartTime));
			
			meshMat.SetFloat( "_StartFadeOut", Mathf.Max(0f,endFade - m_FalloffDistace) );
			meshMat.SetFloat( "_EndFadeOut", Mathf.Max(0f,endFade) );
			Timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}


		// The owner object goes back to the pool once the fade ends.
		objectPool.Return( gameObject );
	}
}
