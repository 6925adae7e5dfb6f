/*
 * A scene component that names a group of things and localizes that name lazily. It holds a
 * display name, a plural name and a tooltip, and caches their localized forms for one language.
 * Each getter calls EnsureLocalizedNameAndTooltips, which localizes again only when the cache is
 * empty or the current language from GlobalManagers has changed. Two shared static fields hold the
 * player's ID and an optional override hero, and GetRelevantHeroID prefers the override.
 * Membership defaults to identity, and sorting puts the player first, then orders by localized
 * name.
 */
using System;
using UnityEngine;

public class GroupID : MonoBehaviour, IComparable<GroupID>
{

	public bool m_canBeUsedInE4Demo = false;

	[Tooltip("Narrative thread to access when player acquires this")]
	public TMCNarrativeThread m_narrativeThreadUponAcquisition;

	[Tooltip("If empty, then play the next action in the thread. Otherwise, play this specific action")]
	public TMCNarrativeAction m_specificNarrativeActionUponAcquisition;

	[HideInInspector]
	public static GroupID ThePlayerID = null;

	[SerializeField]
	protected string m_groupName = "Unknown Group";

	[SerializeField]
	protected string m_groupNamePlural = "Unknown Groups";

	[SerializeField]
	private string m_Tooltip = "Describe me";

	[NonSerialized]
	private string m_localizedTooltip = string.Empty;

	[NonSerialized]
	private string m_localizedGroupName = string.Empty;

	[NonSerialized]
	private string m_localizedGroupNamePlural = string.Empty;

	[NonSerialized]
	private SupportedLanguage m_currentLocalizedLanguage;


	public static GroupID s_overrideHeroID = null;

	/// <summary>
	/// Returns s_overrideHeroID when it is set, otherwise ThePlayerID, which may itself be null.
	/// </summary>
	public static GroupID GetRelevantHeroID()
	{
		if (null != s_overrideHeroID)
		{
			return s_overrideHeroID;
		}

		return ThePlayerID;
	}


	public string GetPluralGroupName()
	{
		// Checks the unlocalized plural, so an empty plural falls back to the localized singular
		// name instead of returning an empty string.
		if (m_groupNamePlural.Length > 0)
		{
			EnsureLocalizedNameAndTooltips();
			return m_localizedGroupNamePlural;
		}

		return GetLocalizedGroupName();
	}

	public void EnsureLocalizedNameAndTooltips()
	{
		SupportedLanguage current_supported_language = GlobalManagers.GetInstance().GetCurrentLanguageEnum();
		// The cache counts as valid only when the localized name is non-empty and the language
		// matches. The empty check forces the first call to localize even if the default language
		// value happens to match. A name that localizes to an empty string is localized again on
		// every call.
		if ((m_localizedGroupName.Length > 0) && (current_supported_language == m_currentLocalizedLanguage))
		{
			return;
		}

		//	Cache the language
		m_currentLocalizedLanguage = current_supported_language;

		//	Localize and cache any strings that we are using:
		m_localizedTooltip = UtilityMethods.GetOptionallyLocalizedString(m_Tooltip);
		m_localizedGroupName = UtilityMethods.GetOptionallyLocalizedString(m_groupName);
		m_localizedGroupNamePlural = UtilityMethods.GetOptionallyLocalizedString(m_groupNamePlural);
	}

	public string GetLocalizedTooltip()
	{
		EnsureLocalizedNameAndTooltips();
		return m_localizedTooltip;
	}
	
	public string GetLocalizedGroupName()
	{
		EnsureLocalizedNameAndTooltips();
		return m_localizedGroupName;
	}
	


	public virtual bool IsCandidateWithinThisGroup( GroupID testCandidateID )
	{
		// Base membership is reference identity; GroupIDEverything widens it.
		return ( this == testCandidateID );
	}


	/////
	//#INTERFACES
	public int CompareTo( GroupID otherID )
	{
		if ( otherID == this )
		{
			return 0;
		}

		//Group names are the same ?
		if ( m_groupName.Equals( otherID.m_groupName ) )
		{
			return 0;
		}

		// The player ID sorts before every other group, whichever side of the comparison it
		// is on.
		if( ThePlayerID == this )
		{
			return -1;
		}

		if( ThePlayerID == otherID )
		{
			return 1;
		}

		// This compares the localized names, localizing each group for the current language
		// first when needed.
		return GetLocalizedGroupName().CompareTo( otherID.GetLocalizedGroupName() );
	}

}
