using UnityEngine;

/// <summary>
/// Base for placeable palette objects. A palette original is previewed and moved, PlaceObject
/// clones it into the level, and each hook calls a matching *Derived method for the subclass.
/// </summary>
public abstract class PlaceableLevelObject : MonoBehaviour, SaveLoadComponentInterface 
{
	protected LayoutControl m_owningLayoutControl;
	
	/// <summary>
    /// The original location of the POI.
    /// </summary>
	protected Vector3 m_OriginalLoc;

    /// <summary>
	/// Which location in the palette we hold (in the case that we are no longer visual)
	/// </summary>
	[HideInInspector]
	public int m_paletteIndex = -1;
	
	
	/// <summary>
	/// The current highlight of the given layer.
	/// </summary>
	private GameObject m_currentLayerEffect;
	
	private GameObject m_CurFX = null;

	//cached pointer to PointOfInterest
	TMCPointOfInterest m_pointOfInterest;

	void Awake()
	{
		// The Awake position is the palette rest spot that EndPreviewObject returns to.
		m_OriginalLoc = transform.position;
		m_pointOfInterest = GetComponent<TMCPointOfInterest>();
		AwakePlaceableDerived();
	}

	protected abstract void AwakePlaceableDerived();

	void Start()
	{
		// Start plays the selected layer FX only when a layout control exists.
		m_owningLayoutControl = GlobalManagers.GetInstance().GetFinalShippingGame().m_LevelLayoutControl;
		if(m_owningLayoutControl)
		{
			FXManager.StopEffect(m_currentLayerEffect);
			m_currentLayerEffect = PlayLayerSelectedFX(m_owningLayoutControl.m_userContentPalette);
		}
		StartPlaceableDerived();
	}

	protected abstract void StartPlaceableDerived();
	
	protected virtual GameObject GetPreviewTarget()
	{
		return gameObject;
	}
	
	protected abstract GameObject PlayLayerSelectedFX(TMCUserContentPalette cp);
	protected abstract GameObject PlayLayerUnSelectedFX(TMCUserContentPalette cp);

	//preview the POI in the world, angled toward the normal to the normal, placed at Loc
	//(when the player is rotating the camera around with a piece of user content)
	protected virtual void PreviewObjectDerived(Vector3 Loc, Vector3 normal) { }

	//preview object without removing it (does not overwrite the palette)
	public void PreviewObject(TMCUserContentPalette cp, Vector3 Loc, Vector3 normal)
	{
		gameObject.SetActive(true);
		transform.position = Loc;

		PreviewObjectDerived(Loc, normal);

		if(!m_CurFX)
		{
			m_CurFX = FXManager.PlayEffect( GetPreviewTarget(), cp.m_previewEffect.gameObject );
		}
		if(!m_currentLayerEffect)
		{
			m_currentLayerEffect = PlayLayerSelectedFX(cp);
		}
	}
	
	protected virtual void EndPreviewObjectDerived() { }

	//end preview of an existing POI object in the world, in the case that
	//the player has moved the POI around in the world and
	//is no longer considered for placement.
	public void EndPreviewObject()
	{
		// Reset position before deactivating so the next preview starts from the palette rest
		// spot.
		transform.position = m_OriginalLoc;
		FXManager.StopEffect(m_currentLayerEffect);
		FXManager.StopEffect(m_CurFX);
		m_CurFX = null;

		gameObject.SetActive(false);
		EndPreviewObjectDerived();
	}
    
	//we're going to preview that we want to delete it!
    public void PreviewRemoveObject(TMCUserContentPalette cp)
	{
		FXManager.StopEffect(m_CurFX);
		GameObject previewObject = GetPreviewTarget();
		if(null != previewObject)
		{
			m_CurFX = FXManager.PlayEffect( previewObject, cp.m_removalEffect.gameObject );
		}
	}
    
	public void EndPreviewRemoveObject()
	{
		FXManager.StopEffect(m_CurFX);
		m_CurFX = null;
	}

	public virtual int GetCurrentAllocatedLifeCost() { return GetPlacementCost(); }
    
	public abstract int GetPlacementCost();
    
    public virtual void OnInterestedFrob(BodyComponent frobber)
    { }

	protected virtual void PlaceObjectDerived(GameObject newOb) { }
    
    //places an instance of self into the world as a inactive clone
    public GameObject PlaceObject(LayoutControl owningLayoutControl, bool extractLife)
    {
		// Life is checked and taken from the original's layout control, not from the
		// owningLayoutControl argument; if it cannot be allocated, nothing is cloned and null is
		// returned.
		if(extractLife && !m_owningLayoutControl.LifeMalloc(GetPlacementCost()))
		{
			return null;
		}
		
		FXManager.StopEffect(m_CurFX);
		FXManager.StopEffect(m_currentLayerEffect);
		m_CurFX = null;
		
		GameObject tempClone = Instantiate(gameObject) as GameObject;
		// The clone is given the layout control that RemoveObject will later return life to.
		tempClone.GetComponent<PlaceableLevelObject>().m_owningLayoutControl = owningLayoutControl;;

		// The subclass hook runs before the clone is activated, so flags it sets can be read in
		// the clone's Start.
		PlaceObjectDerived(tempClone);

		tempClone.SetActive(true);
		return tempClone;
    }

    protected virtual void RemoveObjectDerived() { }
	
	//remove object from scene
	public void RemoveObject()
	{
		RemoveObjectDerived();
		
		EndPreviewRemoveObject();
		
		// Returns the placement cost allocated by PlaceObject; a changed cost between place and
		// remove makes the budget drift.
		m_owningLayoutControl.LifeFree(GetPlacementCost());
		
		Destroy(gameObject);
	}

	public void OnGameStart(TMCFinalShippingGame finalShippingGame)
	{
		if(m_pointOfInterest)
		{
			m_pointOfInterest.OnReduxGameStart();
		}
		FXManager.StopEffect(m_currentLayerEffect);
		OnGameStartDerived(finalShippingGame);
	}

	protected abstract void OnGameStartDerived(TMCFinalShippingGame finalShippingGame);

	public void OnGameEnd(TMCUserContentPalette userContentPalette, TMCFinalShippingGame finalShippingGame)
	{
		if(m_pointOfInterest)
		{
			m_pointOfInterest.OnReduxGameEnd();
		}
		this.gameObject.SetActive(true);
		FXManager.StopEffect(m_currentLayerEffect);
		m_currentLayerEffect = PlayLayerUnSelectedFX(userContentPalette);
		OnGameEndDerived(finalShippingGame);
	}

	protected abstract void OnGameEndDerived(TMCFinalShippingGame finalShippingGame);

	public void OnPlacementModeBegin(TMCUserContentPalette userContentPalette)
	{
		FXManager.StopEffect(m_currentLayerEffect);

		m_currentLayerEffect = PlayLayerSelectedFX(userContentPalette);
	}

	protected virtual void OnPlacementModeEndDerived() { }

	public void OnPlacementModeEnd(TMCUserContentPalette userContentPalette)
	{
		FXManager.StopEffect(m_currentLayerEffect);

		m_currentLayerEffect = PlayLayerUnSelectedFX(userContentPalette);
		OnPlacementModeEndDerived();
	}

	public bool ShouldSaveLoadTheTransform() { return true; } //trivial case

	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		return savedInstanceID + '.' + propertyName;
	}

	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write<Transform>(transform, CreateSaveTag(savedInstanceID, "transform"));
		activeWriter.Write<int>(m_paletteIndex, CreateSaveTag(savedInstanceID, "m_paletteIndex"));
		SaveComponentDerived(activeWriter, savedInstanceID);
	}

	protected abstract void SaveComponentDerived(ES2Writer activeWriter, string savedInstanceID);

	public void PreLoadComponent()
	{
		PreLoadComponentDerived();
	}
	
	protected abstract void PreLoadComponentDerived();

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		Vector3 defaultScale = transform.localScale;
		activeReader.Read<Transform>( CreateSaveTag(savedInstanceID, "transform"), transform );
		// As in LevelTile, the loaded transform keeps the current scale.
		transform.localScale = defaultScale;
		
		// The loaded position becomes the new rest spot for EndPreviewObject.
		m_OriginalLoc = transform.position;
		
		m_paletteIndex = activeReader.Read<int>(CreateSaveTag(savedInstanceID, "m_paletteIndex"));
		LoadComponentDerived(activeReader, savedInstanceID);
	}
	
	protected abstract void LoadComponentDerived(ES2Reader activeReader, string savedInstanceID);

	public void PostLoadComponent()
	{
		PostLoadComponentDerived();
	}

	protected abstract void PostLoadComponentDerived();
}
