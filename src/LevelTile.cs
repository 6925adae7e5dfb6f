using UnityEngine;
using System;
using System.Collections.Generic;

//TILE - the floor plates of the level.  These get connected together to construct the environment.
public class LevelTile : MonoBehaviour, SaveLoadComponentInterface
{
	//enumerator for better iterative functions
	List<Transform>.Enumerator m_connectionIterator;
	List<LevelTile>.Enumerator m_endcapIterator;

	/// <summary>
    /// Locations of where tiles geometrically connect to each other
    /// </summary>
    public List<Transform> m_OutConnection = new List<Transform>(8);
    /// <summary>
	/// We are able to pre-create endcaps on this side of the tile, if there is space on the end of this tile for new ones.
	/// they must always be created on this side of the tile on "capping".
    /// </summary>
    public List<LevelTile> m_heldEndcaps = new List<LevelTile>(8);
	
	[HideInInspector]
	public int m_paletteIndex = -1;
	/// <summary>
	/// Which of the out connections are in use (map gen uses this to know what is in use and what is closed off)
	/// </summary>
    private int m_usedOutConnectionIndex = -1;

	public Vector3 m_OriginalPosition;
	public Quaternion m_OriginalRotation;
	
	private List<Renderer> m_relevantRenderers = new List<Renderer>();
	List<Renderer>.Enumerator m_relevantRenderersIterator;
    
    /// <summary>
    /// Updated when hiding and showing tiles.
    /// </summary>
    private bool m_isShown = true;
	
	/// <summary>
    /// PreviewEffect caches what prefab FX we used when we started a preview effect.
    /// </summary>
    public GameObject m_PreviewEffect = null;
	GameObject m_curFX = null;
	
	public TileTheme m_tileTheme;
	public bool m_endCap = false;

	void Awake()
	{
		// Connections are rebuilt from child names containing "CP_OUT", in child order; that order
		// defines the indices stored in m_usedOutConnectionIndex.
		m_OutConnection.Clear();
        foreach(Transform t in transform)
        {
			if(t.name.Contains("CP_OUT"))
			{
				m_OutConnection.Add(t);
			}
            t.gameObject.SetActive(true);
		}
		
		m_relevantRenderers.Clear();
		Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
		int allRenderersLength = allRenderers.Length;
		for(int i = 0; i < allRenderersLength; ++i)
		{
			LevelTile levelTile = null;
			Renderer renderer = allRenderers[i];
			// A child renderer that carries its own LevelTile belongs to a nested tile, and hiding
			// or showing this tile must not toggle it.
			if(renderer != GetComponent<Renderer>())
			{
				levelTile = renderer.GetComponent<LevelTile>();
			}
			// Renderers disabled at Awake are left out, so ShowTile never turns on parts meant to
			// stay hidden.
			if(renderer.enabled && (null == levelTile) )
			{
				m_relevantRenderers.Add(renderer);
			}
		}
	}

	void Start()
	{
		if(m_curFX)
		{
			FXManager.StopEffect(m_curFX);
		}
		m_OriginalPosition = transform.position;
		m_OriginalRotation = transform.rotation;
	}
	
	public void HideTile()
	{
        // The m_isShown guards make Hide and Show idempotent, so repeated calls neither restart
        // nor stack preview FX.
        if (!m_isShown)
        {
            return;
        }
        m_isShown = false;
        
		m_relevantRenderersIterator = m_relevantRenderers.GetEnumerator();
		while(m_relevantRenderersIterator.MoveNext())
		{
			m_relevantRenderersIterator.Current.enabled = false;
		}
		
		FXManager.StopEffect(m_curFX);
		m_curFX = null;
	}
	
	public void ShowTile()
	{
        if (m_isShown)
        {
            return;
        }
        m_isShown = true;

		m_relevantRenderersIterator = m_relevantRenderers.GetEnumerator();
		while(m_relevantRenderersIterator.MoveNext())
		{
			m_relevantRenderersIterator.Current.enabled = true;
		}

		if(!m_curFX)
		{
			m_curFX = FXManager.PlayEffect( gameObject, m_PreviewEffect );
		}
	}

    public void SetConnectingIndex(int outConnectionIndex)
	{
		// -1 means no connection is in use, as on a tile that was never connected; then no endcaps
		// are made. Any other value must be a valid index into m_OutConnection or the indexer
		// throws.
		if(-1 != outConnectionIndex)
		{
			m_usedOutConnectionIndex = outConnectionIndex;
			m_connectionIterator = m_OutConnection.GetEnumerator();

			Transform relevantConnection = m_OutConnection[outConnectionIndex];
			// Every out connection except the used one gets an endcap or a dead end.
			while(m_connectionIterator.MoveNext())
			{
				Transform tileConnection = m_connectionIterator.Current;
				if(tileConnection != relevantConnection)
				{
					AttemptCapConnection( m_connectionIterator.Current );
				}
			}
		}
	}

	public void ClearEndCaps()
	{
		if(m_heldEndcaps.Count > 0)
		{
			m_endcapIterator = m_heldEndcaps.GetEnumerator();
			while(m_endcapIterator.MoveNext())
			{
				LevelTile endcap = m_endcapIterator.Current;
                GameObject.Destroy(endcap.gameObject);
			}
			m_heldEndcaps.Clear();
		}
	}
	
	public Transform CapAllConnections()
	{
		int relevantOutConnection = 0;

		m_connectionIterator = m_OutConnection.GetEnumerator();

		// Connection 0 is treated as the one in use and returned; the list must not be empty.
		Transform relevantConnection = m_OutConnection[relevantOutConnection];
		while(m_connectionIterator.MoveNext())
		{
			Transform tileConnection = m_connectionIterator.Current;
			if(tileConnection != relevantConnection)
			{
				AttemptCapConnection( m_connectionIterator.Current );
			}
		}
		
		return relevantConnection;
	}
	
	void AttemptCapConnection(Transform connection)
	{
		LayoutControl activeLM = GlobalManagers.GetInstance().GetFinalShippingGame().m_LevelLayoutControl;
		LevelTile endcap = activeLM.GetRelevantEndcap(m_tileTheme);
		endcap.PreviewTile(
			connection.position,
			connection.rotation
			);
		endcap.ShowTile();
		// Only an endcap that does not collide with geometry is kept as the regular endcap.
		bool endcapFits = !activeLM.TileCollidesWithGeo(endcap, true, connection);
		if(endcapFits)
		{
            LevelTile clone = endcap.PlaceTile();
            clone.ShowTile();
            // Clones are parented to this tile and tracked in m_heldEndcaps so ClearEndCaps can
            // destroy them together.
            clone.transform.parent = transform;
            m_heldEndcaps.Add(clone);
            
			endcap.EndPreviewTile();
		}
		else
		{
			endcap.EndPreviewTile();
			// When the endcap collides, a dead end piece is placed instead, so every open
			// connection is closed either way.
			endcap = activeLM.GetDeadEnd(m_tileTheme);
			endcap.PreviewTile(
				connection.position,
				connection.rotation
				);
			endcap.ShowTile();
            LevelTile clone = endcap.PlaceTile();
            clone.transform.parent = transform;
            m_heldEndcaps.Add(clone);
            
			endcap.EndPreviewTile();
		}		
	}
    
	//Show this tile at a location, used for Tile placement previews.
	public void PreviewTile(Vector3 Loc, Quaternion rot)
	{
		gameObject.SetActive(true);
		transform.position = Loc;
		transform.rotation = rot;
		if(!m_curFX)
		{
			m_curFX = FXManager.PlayEffect( gameObject, m_PreviewEffect );
		}
	}
    
	//Ends the tile's preview
	public void EndPreviewTile()
	{
		// The palette tile goes back to the pose recorded in Start and is deactivated, so it can
		// be reused for the next preview.
		transform.position = m_OriginalPosition;
        transform.rotation = m_OriginalRotation;
		FXManager.StopEffect(m_curFX);
		m_curFX = null;
		gameObject.SetActive(false);
	}
    
	//instantiate a copy of this tile and place it in the active level
	//designed currently to take an instantiated preview clone, and make it into a true placement
	//with its proper transform set
	public LevelTile PlaceTile()
	{
		FXManager.StopEffect(m_curFX);
		m_curFX = null;
		
		// Instantiate copies the current preview pose; FX is stopped first so the clone does not
		// start with the preview effect attached.
		GameObject tempClone = Instantiate(gameObject) as GameObject;
		tempClone.SetActive(true);
        LevelTile newLevelTile = tempClone.GetComponent<LevelTile>();
		return newLevelTile;
	}

	public bool ShouldSaveLoadTheTransform() { return true;}
	
	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		return savedInstanceID + '.' + propertyName;
	}

	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write<Transform>(transform, CreateSaveTag(savedInstanceID, "transform"));
		activeWriter.Write<int>(m_paletteIndex, CreateSaveTag(savedInstanceID, "m_paletteIndex"));
        activeWriter.Write<int>(m_usedOutConnectionIndex, CreateSaveTag(savedInstanceID, "m_usedOutConnectionIndex"));
    }

	public void PreLoadComponent()
	{}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		// Scale is kept from the prefab, not taken from the save, so only position and rotation
		// are restored.
		Vector3 defaultScale = transform.localScale;
		activeReader.Read<Transform>(CreateSaveTag(savedInstanceID, "transform"), transform);
		transform.localScale = defaultScale;
		m_paletteIndex = activeReader.Read<int>(CreateSaveTag(savedInstanceID, "m_paletteIndex"));
        m_usedOutConnectionIndex = activeReader.Read<int>(CreateSaveTag(savedInstanceID, "m_usedOutConnectionIndex"));
    }

	public void PostLoadComponent()
	{
        // The caps are rebuilt from the saved connection index rather than saved themselves.
        SetConnectingIndex( m_usedOutConnectionIndex );
	}
}
