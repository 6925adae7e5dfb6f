/*
 * Abstract component describing one way a body can move: its speed, its turning rate in degrees
 * per second, a name and a tooltip. The name and tooltip are localized lazily and cached per
 * language, the same way as in GroupID. Each concrete subclass says whether it can navigate and
 * whether gravity affects it. It also builds the matching runtime MovementMode for a given NPC
 * body through SpawnMovementMode. Sorting compares raw names first and localized names only when
 * those differ.
 */
using System;
using UnityEngine;

public abstract class MovementData : MonoBehaviour, IComparable<MovementData>
{

	[Tooltip("Narrative thread to access when player acquires this")]
	public TMCNarrativeThread m_narrativeThreadUponAcquisition;

	[Tooltip("If empty, then play the next action in the thread. Otherwise, play this specific action")]
	public TMCNarrativeAction m_specificNarrativeActionUponAcquisition;

	[SerializeField] protected string m_movementName = "Movement Name";

	[SerializeField] private string m_Tooltip = "Describe me";

	public float m_MovementSpeed = 2.0f;
	[Tooltip("in degrees per second")]
	public float m_TurningSpeedDeg = 360.0f;

	[NonSerialized] private string m_localizedTooltip = string.Empty;
	[NonSerialized] private string m_localizedMovementName = string.Empty;
	[NonSerialized] private SupportedLanguage m_currentLocalizedLanguage;


	public void EnsureLocalizedNameAndTooltips()
	{
		SupportedLanguage current_supported_language = GlobalManagers.GetInstance().GetCurrentLanguageEnum();
		// The first call always localizes because the cached name starts empty; later calls do the
		// work again only after the language changes.
		if ((m_localizedMovementName.Length > 0) && (current_supported_language == m_currentLocalizedLanguage))
		{
			return;
		}

		//	Cache the language
		m_currentLocalizedLanguage = current_supported_language;

		//	Localize and cache any strings that we are using:
		m_localizedTooltip = UtilityMethods.GetOptionallyLocalizedString(m_Tooltip);
		m_localizedMovementName = UtilityMethods.GetOptionallyLocalizedString(m_movementName);

	}

	public string GetLocalizedTooltip()
	{
		EnsureLocalizedNameAndTooltips();
		return m_localizedTooltip;
	}
	
	public string GetLocalizedMovementName()
	{
		EnsureLocalizedNameAndTooltips();
		return m_localizedMovementName;
	}

	public int CompareTo( MovementData otherMovement )
	{
		if ( otherMovement == this )
		{
			return 0;
		}

		//movement names are the same ?
		if ( m_movementName.Equals( otherMovement.m_movementName ) )
		{
			return 0;
		}

		// This compares the localized names, localizing both movements first when needed.
		return GetLocalizedMovementName().CompareTo( otherMovement.GetLocalizedMovementName() );
	}


	public abstract MovementMode SpawnMovementMode( BodyComponentNPC owningBody );

	public abstract bool CanNavigate();
	public abstract bool IsAffectedByGravity();
}
