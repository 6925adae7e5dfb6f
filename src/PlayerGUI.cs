/*
 * Draws the player's health as a mesh bar in front of the world camera and animates it toward the
 * current health fraction. MakeLifeBar creates or reuses a bar object and a backing object, both
 * parented to the world camera, and builds their grid mesh from screen measurements through
 * GenerateLifeBarMesh. Each frame UpdateLifeBar hides the bar in the listed UI states and rebuilds
 * it when screen size, maximum health or camera FOV change. It then moves a lower and an upper
 * bound toward the health fraction at a set fill rate. These bounds, a preview glow, a slider
 * value and shield flags are written to the bar material, and its shader does the drawing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class handles the generation and display of the player's own
/// health data.  By working in several states of tracked data, we can
/// display the player's ability to spray and consequently his health.
/// </summary>
public class PlayerGUI : MonoBehaviour
{
	/// <summary>
	/// Fraction of maximum health the bar treats as shown. While health rises it follows the lower
	/// bound, and while health falls it follows the upper bound; comparing the real fraction
	/// against it picks the direction each frame.
	/// </summary>
	[NonSerialized]
	private float m_currentDisplayedHealth;

	[NonSerialized]
	private GameObject m_LifeBar;
	[NonSerialized]
	private GameObject m_LifeBarBacking;
	public Material  m_lifeBarMat;
	public Material  m_lifeBarBackMat;
	/// <summary>
	/// Bar fraction moved per unit of safe real delta time; for example, 0.1 with a delta of 0.02
	/// moves a bound by 0.002 in that frame.
	/// </summary>
	public float m_barFillRate = 0.1f;
	/// <summary>
	/// Largest gap kept between the leading and trailing bounds; it is also sent to the shader as
	/// _GradientSpread.
	/// </summary>
	public float m_barBufferSpace = 0.1f;
	
	/// <summary>
	/// Number of quad columns passed to GenerateLifeBarMesh.
	/// </summary>
	public int m_barWidthSegments = 20;

	public Texture2D	ActiveBarTex;
	public Texture2D	PassiveBarTex;
	public Texture2D	ActiveBackTex;
	public Texture2D	PassiveBackTex;
	
	/// <summary>
	/// Lower and upper edges, as fractions of maximum health, of the moving band between old and
	/// new health. The leading edge moves toward the target, and the trailing edge stays at most
	/// m_barBufferSpace behind.
	/// </summary>
	[NonSerialized]
	private float m_upperBarBounds;
	[NonSerialized]
	private float m_lowerBarBounds;
	/// <summary>
	/// Sent as the third bound value. It holds the lower bound while healing, the target while
	/// losing health, or the displayed health minus the previewed trap cost.
	/// </summary>
	[NonSerialized]
	private float m_previewGlow;
	[NonSerialized]
	private int m_maxPlayerLife;
	[NonSerialized]
	private bool BarActive;
	
	[NonSerialized]
	private float m_screenWidth;
	[NonSerialized]
	private float m_screenHeight;
	
	[NonSerialized]
	private float m_sliderVal;
	[NonSerialized]
	private float m_lifeBarFOV;
	
	[NonSerialized]
	private int m_BoundsMatID;
	[NonSerialized]
	private int m_shieldIntensityMatID;
	[NonSerialized]
	private int m_shieldPulseMatID;
	[NonSerialized]
	private int m_GradientSpreadMatID;
	
	
	/// <summary>
	/// Scratch lists reused by GenerateLifeBarMesh; they are cleared on each call and their
	/// contents are copied into new arrays for the mesh.
	/// </summary>
	private List<Vector3> s_vertList = new List<Vector3>(512);
	private List<int> s_triList = new List<int>(1024);
	private List<Vector2> s_uvList = new List<Vector2>(512);
	private List<Color> s_colorList = new List<Color>(512);
	private List<Vector3> s_normlist = new List<Vector3>(512);

	/// <summary>
	/// Builds the bar before recording screen size, maximum health and FOV, so the first Update
	/// does not rebuild it. Both bounds start at the current fraction, so no band animates on the
	/// first frame.
	/// </summary>
	void Start( )
	{
		MakeLifeBar();
		m_screenWidth = Screen.width;
		m_screenHeight = Screen.height;
		m_lifeBarFOV = WorldManager.s_worldCamera.fieldOfView;
		
		m_maxPlayerLife = WorldManager.s_PlayerBody.GetMaxHealth();
		m_currentDisplayedHealth = ((float)(WorldManager.s_PlayerBody.GetCurrentHealth()) / (float)(WorldManager.s_PlayerBody.GetMaxHealth())); //Ie health = 82, maxHealth = 100, s_currentDisplayed = 0.82

		m_upperBarBounds = m_currentDisplayedHealth;
		m_lowerBarBounds = m_currentDisplayedHealth;
	}
	
	/// <summary>
	/// Only hides the two renderers and does not destroy the bar objects. UpdateLifeBar sets them
	/// again each frame once the component runs. Skipped during shutdown.
	/// </summary>
	void OnDisable()
	{
		if( GlobalManagers.AreShuttingDown())
		{
			return;	
		}
		
		if( null != m_LifeBar )
		{
			m_LifeBar.renderer.enabled = false;
		}
		if( null != m_LifeBarBacking )
		{
			m_LifeBarBacking.renderer.enabled = false;
		}
	}

	void Update()
	{
		UpdateLifeBar();
	}
	
	public void UpdateLifeBar()
	{
		// The renderers are set every frame from this test. While the bar is hidden the bounds are
		// not updated, so when it shows again they continue from their old values.
		bool hidelifebar = (TMCScreenManager.s_hideUI ||
		                    WorldManager.s_isWorldSimulationPaused ||
		                    !WorldManager.s_playerInventory.m_playerCanSpray ||
		                    WorldManager.s_PlayerFunctionsScript.m_mindspaceTransitionInProgress );
		
		m_LifeBar.renderer.enabled = !hidelifebar;
		m_LifeBarBacking.renderer.enabled = !hidelifebar;

		// show bar if normal HUD, otherwise abort update
		if (hidelifebar)
		{
			return;
		}
		
		BodyComponentPlayer playerB = WorldManager.s_PlayerBody;

		// check if screen changed
		if (Screen.width != m_screenWidth || Screen.height != m_screenHeight || playerB.GetMaxHealth() != m_maxPlayerLife || m_lifeBarFOV != WorldManager.s_worldCamera.fieldOfView)
		{
			// Comparing against the cached values means a resolution, maximum-health or FOV change
			// rebuilds the mesh once.
			MakeLifeBar();
			m_screenWidth = Screen.width;
			m_screenHeight = Screen.height;
			m_maxPlayerLife = playerB.GetMaxHealth();
			m_lifeBarFOV = WorldManager.s_worldCamera.fieldOfView;
		}

		// For example, 82 of 100 gives 0.82; the rebuild above has already refreshed
		// m_maxPlayerLife.
		float playerHealthPercent =((float)(playerB.GetCurrentHealth()) / (float)(m_maxPlayerLife));
		
		int previewTrapCost = WorldManager.s_PlayerBody.GetPreviewTrapCost();
		float deltaRate = UtilityMethods.GetSafeDeltaRealTime() * m_barFillRate;
		
		// Healing: the upper bound leads. It climbs alone until it is m_barBufferSpace above the
		// lower bound, then both climb, then the upper bound stops at the target while the lower
		// one catches up. With a buffer of 0.1 and health going from 0.5 to 0.8, the upper bound
		// alone reaches 0.6, the pair moves until upper is 0.8 and lower is 0.7, then lower rises
		// to 0.8. Displayed health follows the lower bound throughout.
		if (playerHealthPercent > m_currentDisplayedHealth)
		{
			//if there's room to slide w/o having to push the bottom
			if (m_upperBarBounds <= m_lowerBarBounds + m_barBufferSpace && m_upperBarBounds < playerHealthPercent)
			{
				m_upperBarBounds += deltaRate;
				// In this phase the slider sits one buffer below the leading edge; in the other
				// phases it sits on the lower bound.
				m_sliderVal = m_upperBarBounds - m_barBufferSpace;
				m_currentDisplayedHealth = m_lowerBarBounds;
			}
			else if (m_upperBarBounds >= m_lowerBarBounds + m_barBufferSpace && m_upperBarBounds < playerHealthPercent)
			{
				m_upperBarBounds += deltaRate;
				m_lowerBarBounds += deltaRate;
				m_sliderVal = m_lowerBarBounds;
				m_currentDisplayedHealth = m_lowerBarBounds;
			}
			else if (m_upperBarBounds >= playerHealthPercent && m_lowerBarBounds < playerHealthPercent)
			{
				//At this point we just need to push the lower bound
				m_upperBarBounds = playerHealthPercent;
				m_lowerBarBounds += deltaRate;
				m_sliderVal = m_lowerBarBounds;
				// Clamped so the displayed value never passes the target; once it equals the
				// target, the equal branch below takes over.
				m_currentDisplayedHealth = m_lowerBarBounds >= playerHealthPercent ? playerHealthPercent : m_lowerBarBounds;
			}
			else if (m_lowerBarBounds >= playerHealthPercent)
			{
				// The lower bound is already at or past the target, so every value is set to the
				// target.
				m_lowerBarBounds = playerHealthPercent;
				m_upperBarBounds = playerHealthPercent;
				m_currentDisplayedHealth = playerHealthPercent;
				m_sliderVal = m_lowerBarBounds;
			}

			m_previewGlow = m_lowerBarBounds;
		}
		else if (playerHealthPercent < m_currentDisplayedHealth)
		{
			// Losing health mirrors healing. The lower bound leads downward, the upper bound
			// trails at most one buffer above it, and displayed health follows the upper bound.
			if (m_lowerBarBounds >= m_upperBarBounds - m_barBufferSpace && m_lowerBarBounds > playerHealthPercent)
			{
				m_lowerBarBounds -= deltaRate;
				m_sliderVal = m_lowerBarBounds;
				m_currentDisplayedHealth = m_upperBarBounds;
			}
			else if (m_lowerBarBounds < m_upperBarBounds - m_barBufferSpace && m_lowerBarBounds > playerHealthPercent)
			{
				m_upperBarBounds -= deltaRate;
				m_lowerBarBounds -= deltaRate;
				m_sliderVal = m_lowerBarBounds;
				m_currentDisplayedHealth = m_upperBarBounds;
			}
			else if (m_lowerBarBounds <= playerHealthPercent && m_upperBarBounds > playerHealthPercent)
			{
				m_lowerBarBounds = playerHealthPercent;
				m_upperBarBounds -= deltaRate;
				m_sliderVal = m_lowerBarBounds;
				// Clamped so displayed health never drops below the target.
				m_currentDisplayedHealth = m_upperBarBounds <= playerHealthPercent ? playerHealthPercent : m_upperBarBounds;
			}
			else if (m_upperBarBounds <= playerHealthPercent)
			{
				m_upperBarBounds = playerHealthPercent;
				m_lowerBarBounds = playerHealthPercent;
				m_sliderVal = m_lowerBarBounds;
				m_currentDisplayedHealth = playerHealthPercent;
			}

			// While health is falling, the preview glow marks the real target rather than a bound.
			m_previewGlow = playerHealthPercent;
		}
		else
		{
			// The displayed and real fractions match, so every value is set to the real fraction.
			m_upperBarBounds = playerHealthPercent;
			m_lowerBarBounds = playerHealthPercent;
			m_currentDisplayedHealth = playerHealthPercent;
			m_sliderVal = playerHealthPercent;
			m_previewGlow = playerHealthPercent;
		}
		
		
		
		if (previewTrapCost > 0)
		{
			// Trap preview: the glow marks health after paying the cost. For example, displayed
			// 0.82, cost 10 and maximum 100 give 0.72.
			m_previewGlow = m_currentDisplayedHealth - ((float)(previewTrapCost) / (float)(m_maxPlayerLife));
		}
		
		
		
		float shieldPercent = playerB.GetVisibleShieldPercentage();
		
		bool shielded = shieldPercent > 0;
		
		float shieldPulse = 0f;
		float shieldIntensity = 0f;
		
		// Any shield turns the intensity on, and a shield below 0.2 also pulses. For example, 0.15
		// gives intensity 1 and pulse 1, while 0.5 gives intensity 1 and pulse 0.
		if (shielded)
		{
			shieldIntensity = 1f;
			if (shieldPercent < 0.2f)
			{
				shieldPulse = 1f;
			}
		}
		
		
		// Keeps the lower bound at or below the upper bound before sending them in _LifeBounds as
		// lower, upper, preview glow and slider.
		m_lowerBarBounds = m_lowerBarBounds > m_upperBarBounds ? m_upperBarBounds : m_lowerBarBounds;
		m_upperBarBounds = m_upperBarBounds < m_lowerBarBounds ? m_lowerBarBounds : m_upperBarBounds;
		m_lifeBarMat.SetVector(m_BoundsMatID, new Vector4(m_lowerBarBounds, m_upperBarBounds, m_previewGlow, m_sliderVal));
		m_lifeBarMat.SetFloat(m_shieldIntensityMatID, shieldIntensity);
		m_lifeBarMat.SetFloat(m_shieldPulseMatID, shieldPulse);
	}

	
	/// <summary>
	/// Creates the bar and backing objects on the first call and reuses them afterwards. Each call
	/// copies the bar material, places and parents both objects at the camera, and builds a new
	/// mesh sized from the screen and the player's maximum health.
	/// </summary>
	private GameObject MakeLifeBar()
	{
		MeshRenderer meshRend;
		MeshFilter meshFilt;
		
		if (null == m_LifeBar)
		{
			m_LifeBar = new GameObject("PlayerLifeBar");
			meshRend = m_LifeBar.AddComponent<MeshRenderer>();
			meshFilt = m_LifeBar.AddComponent<MeshFilter>();
	
		}
		else
		{
			meshRend = m_LifeBar.GetComponent<MeshRenderer>();
			meshFilt = m_LifeBar.GetComponent<MeshFilter>();
		}
		
		
		// Copying lets UpdateLifeBar set properties on this copy rather than on the assigned
		// material; each rebuild copies the previous copy.
		m_lifeBarMat = new Material(m_lifeBarMat);
		
		meshRend.sharedMaterial = m_lifeBarMat;
		
		MeshRenderer meshRendBack;
		MeshFilter meshFiltBack;
		
		if (null == m_LifeBarBacking)
		{
			m_LifeBarBacking = new GameObject("PlayerLifeBarBack");
			meshFiltBack = m_LifeBarBacking.AddComponent<MeshFilter>();
			meshRendBack = m_LifeBarBacking.AddComponent<MeshRenderer>();
			
		}
		else
		{
			meshFiltBack = m_LifeBarBacking.GetComponent<MeshFilter>();
			meshRendBack = m_LifeBarBacking.GetComponent<MeshRenderer>();
		}
		
		meshRendBack.sharedMaterial = m_lifeBarBackMat;
		
		// Both objects get the camera's position and parent before the mesh is built, because
		// GenerateLifeBarMesh converts vertices into m_LifeBar's local space.
		m_LifeBarBacking.transform.position = WorldManager.s_worldCamera.transform.position;
		m_LifeBarBacking.transform.parent = WorldManager.s_worldCamera.transform;
		
		m_LifeBar.transform.position = WorldManager.s_worldCamera.transform.position;
		m_LifeBar.transform.parent = WorldManager.s_worldCamera.transform;
		
		// Width is Screen.width / 400 pixels per health point, capped at three quarters of the
		// screen. At 1920 wide, maximum health 100 gives 480 px, while 400 would give 1920 and is
		// capped to 1440, or 3.6 px per point.
		float width = Screen.width / 400f;
		
		float healthMax = WorldManager.s_PlayerBody.GetMaxHealth();
		
		float w = width * healthMax;
		
		float screenPortion = Screen.width * 3 / 4;
		
		if (w > screenPortion)
		{
			width = screenPortion / healthMax;
			w = screenPortion;
		}
		
		// The bar is centred horizontally. Its start sits at 7% of screen height, and its height
		// is Screen.height / 20 with integer division, for example 75.6 and 54 px at 1080 high.
		float centerx = Screen.width * 0.5f - 0.5f * w;
		
		float screenPercentY = Screen.height * 0.07f;

		float height = Screen.height / 20;
		
		
		
		// Screen points become viewport coordinates, and the distances between them give the bar's
		// height and width in viewport units for a grid with 10 rows.
		Vector3 startLocation = WorldManager.s_worldCamera.ScreenToViewportPoint(new Vector3(centerx, screenPercentY, WorldManager.s_worldCamera.nearClipPlane + 0.01f));
		Vector3 endW = WorldManager.s_worldCamera.ScreenToViewportPoint(new Vector3(centerx + w, screenPercentY, WorldManager.s_worldCamera.nearClipPlane + 0.01f));
		Vector3 endH = WorldManager.s_worldCamera.ScreenToViewportPoint(new Vector3(centerx, screenPercentY + height, WorldManager.s_worldCamera.nearClipPlane + 0.01f));
		
		meshFilt.mesh = GenerateLifeBarMesh(startLocation, Vector3.Distance(startLocation, endH), Vector3.Distance(startLocation, endW), m_barWidthSegments, 10);
		// The backing gets the bar's mesh so both outlines match.
		meshFiltBack.mesh = meshFilt.mesh;
		
		// Property IDs are looked up here so that UpdateLifeBar can set material values by ID
		// every frame.
		m_BoundsMatID = Shader.PropertyToID("_LifeBounds");
		m_shieldIntensityMatID = Shader.PropertyToID("_ShieldIntensity");
		m_shieldPulseMatID = Shader.PropertyToID("_ShieldPulse");
		m_GradientSpreadMatID = Shader.PropertyToID("_GradientSpread");

		m_lifeBarMat.SetFloat(m_GradientSpreadMatID, m_barBufferSpace);
		
		return m_LifeBar;
	}
	
	/// <summary>
	/// Builds a widthDivisions by heightDivisions grid of separate quads with four vertices each,
	/// so 20 by 10 gives 200 quads, 800 vertices and 1200 triangle indices. Zero divisions give an
	/// empty mesh. Positions start in viewport units and are converted to world points through the
	/// world camera, then into m_LifeBar's local space, so m_LifeBar must exist and be placed
	/// before the call.
	/// </summary>
	public Mesh GenerateLifeBarMesh(Vector3 startPos, float height, float width, int widthDivisions, int heightDivisions)
	{
		Camera cam = WorldManager.s_worldCamera;
		Mesh barMesh = new Mesh();
		s_vertList.Clear();
		s_triList.Clear();
		s_uvList.Clear();
		s_colorList.Clear();
		s_normlist.Clear();
		
		
		float wDiv = widthDivisions;
		float hDiv = heightDivisions;
		float deltaWidth = width / widthDivisions;
		float deltaHeight = height / heightDivisions;
		
		int index = 0;
		
		for (int w = 0; w < widthDivisions; w++)
		{
			for (int h = 0; h < heightDivisions; h++)
			{
				float wCur = w;
				float hCur = h;
				
				float uLeft = Mathf.Lerp(0, 1, wCur / wDiv);
				float uRight = Mathf.Lerp(0, 1, ( wCur + 1 ) / wDiv);

				float vDown = Mathf.Lerp(0, 1, hCur / hDiv );
				float vUp = Mathf.Lerp(0, 1, ( hCur + 1 ) / hDiv );
				
				Color cornerColor1 = new Color(uLeft, vDown, 0, 1);
				Color cornerColor2 = new Color(uRight, vDown, 0, 1);
				Color cornerColor3 = new Color(uLeft, vUp, 0, 1);
				Color cornerColor4 = new Color(uRight, vUp, 0, 1);
				
				float uvLeft = wCur / wDiv;
				float uvRight = ( wCur + 1 ) / wDiv;
				
				float uvDown = hCur / hDiv;
				float uvUp = ( hCur + 1 ) / hDiv;
				
				// Rows step downward in viewport y from startPos, and columns step to the right.
				Vector3 barStartPos = startPos + new Vector3(deltaWidth * w, -deltaHeight * h, cam.nearClipPlane + 0.01f);
				
				// Corner order is top-right, top-left, bottom-left, bottom-right; the UVs and
				// colours below follow the same order.
				s_vertList.Add( m_LifeBar.transform.InverseTransformPoint( cam.ViewportToWorldPoint(barStartPos + new Vector3(deltaWidth, 0, 0) )));
				s_vertList.Add( m_LifeBar.transform.InverseTransformPoint( cam.ViewportToWorldPoint(barStartPos) ));
				s_vertList.Add( m_LifeBar.transform.InverseTransformPoint( cam.ViewportToWorldPoint( barStartPos + new Vector3(0, -deltaHeight, 0) ) ));
				s_vertList.Add( m_LifeBar.transform.InverseTransformPoint( cam.ViewportToWorldPoint(barStartPos + new Vector3(deltaWidth, -deltaHeight, 0) )));
				
				// UV v grows with the row index, which runs downward on screen, so within a quad
				// the bottom corners get the larger v.
				s_uvList.Add(new Vector2(uvRight, uvDown));
				s_uvList.Add(new Vector2(uvLeft, uvDown));
				s_uvList.Add(new Vector2(uvLeft, uvUp));
				s_uvList.Add(new Vector2(uvRight, uvUp));
				
				s_normlist.Add(Vector3.up);
				s_normlist.Add(Vector3.up);
				s_normlist.Add(Vector3.up);
				s_normlist.Add(Vector3.up);
				
				// Vertex colours repeat the UV values in red and green.
				s_colorList.Add(cornerColor2);
				s_colorList.Add(cornerColor1);
				s_colorList.Add(cornerColor3);
				s_colorList.Add(cornerColor4);
				

				// The two triangles per quad, (2,1,0) and (0,3,2), share the diagonal from the
				// top-right corner to the bottom-left corner.
				s_triList.Add(index + 2);
				s_triList.Add(index + 1);
				s_triList.Add(index + 0);

				s_triList.Add(index + 0);
				s_triList.Add(index + 3);
				s_triList.Add(index + 2);
				
				index += 4;
			}
		}
		
		// The lists are copied into arrays of exact length, which the mesh properties take.
		int[] tris = new int[s_triList.Count];
		Vector3[] verts = new Vector3[s_vertList.Count];
		Vector3[] norms = new Vector3[s_vertList.Count];
		Vector2[] uvs = new Vector2[s_uvList.Count];
		Color[] colors = new Color[s_colorList.Count];
		
		s_triList.CopyTo(tris);
		s_vertList.CopyTo(verts);
		s_colorList.CopyTo(colors);
		s_normlist.CopyTo(norms);
		s_uvList.CopyTo(uvs);
		
		barMesh.vertices = verts;
		barMesh.triangles = tris;
		barMesh.normals = norms;
		barMesh.colors = colors;
		barMesh.uv = uvs;
		
		return barMesh;
	}
}
