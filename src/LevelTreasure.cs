/*
 * Implements a placeable treasure pickup whose placement cost is m_treasureValue. Its preview
 * stands the icon on the surface normal and turns it toward the camera. Every frob passes treasure
 * excitement to the final shipping game. Beyond what the base class saves (transform and palette
 * index), it stores no state of its own and has no lifecycle behaviour.
 */
using UnityEngine;

//TREASURE - pickups that are in the dungeon.  Cannot be picked up (more than one would imply an inventory system)
public class LevelTreasure : PlaceableLevelObject
{
	public int m_treasureValue;
	protected override void AwakePlaceableDerived()
	{
	}
    
	protected override void StartPlaceableDerived()
	{
		
	}
    
	protected override UnityEngine.GameObject PlayLayerSelectedFX(TMCUserContentPalette cp)
	{
		return FXManager.PlayEffect( gameObject, cp.m_treasureLayerSelect.gameObject );
	}
	
	protected override UnityEngine.GameObject PlayLayerUnSelectedFX(TMCUserContentPalette cp)
	{
		return FXManager.PlayEffect( gameObject, cp.m_treasureLayerUnselect.gameObject );
	}
    
    /// <summary>
    /// The base class reserves this with LifeMalloc on placement and frees it with LifeFree on
    /// removal.
    /// </summary>
    public override int GetPlacementCost() { return m_treasureValue; }

    protected override void PreviewObjectDerived(Vector3 Loc, Vector3 normal)
	{
		// This sets the whole rotation, so earlier preview turns do not pile up. The following yaw
		// then spins around the normal.
		transform.rotation = Quaternion.FromToRotation(Vector3.up, normal);

		//Rotate toward player
		Vector2 toCamera = new Vector2(WorldManager.s_worldCamera.transform.position.x, WorldManager.s_worldCamera.transform.position.z) - new Vector2(Loc.x, Loc.z);
		Vector2 toTreasureIcon = new Vector2(transform.forward.x, transform.forward.z);

		float angle = Vector2.Angle(toTreasureIcon, toCamera);
		Vector3 cross = Vector3.Cross((Vector3)toTreasureIcon, (Vector3)toCamera);
		// Vector2.Angle is unsigned, so a positive cross z (camera counter-clockwise of forward)
		// turns 360 minus the angle instead; 90 becomes 270.
		angle = (cross.z > 0) ? 360 - angle : angle;

		transform.RotateAround(Loc, transform.up, angle);
	}
	
	public override void OnInterestedFrob(BodyComponent frobber)
	{
		// Unlike the story note, there is no once-only flag, so repeated frobs each pass
		// excitement. The repeat count inside the excitement values decides how much each one
		// adds.
		TMCFinalShippingGame FinalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
		FinalShippingGame.PassInExcitement( FinalShippingGame.m_ExcitementValues.m_TreasureReceived );
	}
    
    protected override void OnGameStartDerived(TMCFinalShippingGame finalShippingGame)
    {
	}
	
	protected override void OnGameEndDerived(TMCFinalShippingGame finalShippingGame)
    {
	}

	/// <summary>
	/// Nothing is added to the save, so a loaded treasure keeps its prefab value for
	/// m_treasureValue.
	/// </summary>
	protected override void SaveComponentDerived(ES2Writer activeWriter, string savedInstanceID)
	{
	}

	protected override void PreLoadComponentDerived()
	{
	}

	protected override void LoadComponentDerived(ES2Reader activeReader, string savedInstanceID)
	{
	}

	protected override void PostLoadComponentDerived()
	{
	}
}
