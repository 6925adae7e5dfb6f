/*
 * Defines a placeable health pickup whose placement cost equals the health it restores. When a
 * body frobs it, that body is healed by m_HealthValue, and the health-consumed excitement value is
 * passed to the shipping game. Its selection effects come from the palette's health-layer entries,
 * and its game and save/load hooks do nothing.
 */
using UnityEngine;

public class LevelHealth : PlaceableLevelObject
{
    public int m_HealthValue;

    protected override void AwakePlaceableDerived()
    {
    }

	protected override void StartPlaceableDerived()
	{
    }

    public override int GetPlacementCost()
    {
        // Cost and heal amount share one field, so a pickup that restores 25 health also costs 25
        // to place.
        return m_HealthValue;
    }

    protected override GameObject PlayLayerSelectedFX(TMCUserContentPalette cp)
    {
        return FXManager.PlayEffect(gameObject, cp.m_healthLayerSelect.gameObject);
    }

    protected override GameObject PlayLayerUnSelectedFX(TMCUserContentPalette cp)
    {
        return FXManager.PlayEffect(gameObject, cp.m_healthLayerUnselect.gameObject);
    }

    public override void OnInterestedFrob(BodyComponent frobber)
    {
        // The heal runs on each frob; this class keeps no latch, so repeated frobs heal again.
        frobber.Heal(m_HealthValue);

        // Excitement goes to the shipping game on each frob, whether or not the heal changed
        // anything.
        TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
        finalShippingGame.PassInExcitement(finalShippingGame.m_ExcitementValues.m_healthConsumed);
    }

    protected override void OnGameStartDerived(TMCFinalShippingGame finalShippingGame)
    {    
    }

    protected override void OnGameEndDerived(TMCFinalShippingGame finalShippingGame)
    {
    }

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
