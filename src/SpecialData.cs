/*
 * Base component for special abilities. It holds an editable name and tooltip, along with the
 * narrative thread and action to play when the special is acquired. Subclasses build the matching
 * SpecialAttribute for an NPC body through SpawnSpecialAttribute. The localized name and tooltip
 * are cached and rebuilt only when the current language changes. Specials sort by localized name.
 */
using UnityEngine;

public abstract class SpecialData : MonoBehaviour, System.IComparable<SpecialData>
{
    [SerializeField]
    protected string m_specialName = "Special Name";
    [SerializeField]
    protected string m_Tooltip = "Describe me";
    [System.NonSerialized]
    private string m_localizedTooltip = string.Empty;
    [System.NonSerialized]
    private string m_localizedSpecialName = string.Empty;

    /// <summary>
    /// The language the cached strings were built for.
    /// </summary>
    private SupportedLanguage m_currentLocalizedLanguage;

    [Tooltip( "Narrative thread to access when player acquires this" )]
    public TMCNarrativeThread m_narrativeThreadUponAcquisition = null; // The narrative log this ability gives when acquired
    [Tooltip( "If empty, then play the next action in the thread. Otherwise, play this specific action" )]
    public TMCNarrativeAction m_specificNarrativeActionUponAcquisition = null; // If empty, then play the NEXT action, otherwise, play this specific one.

    public abstract SpecialAttribute SpawnSpecialAttribute( BodyComponentNPC owningBody );

    public void EnsureLocalizedNameAndTooltips()
    {
        SupportedLanguage currentLanguage = GlobalManagers.GetInstance().GetCurrentLanguageEnum();
        // The length check makes the first call localize even when the current language equals
        // this field's default enum value. A name that localizes to empty is rebuilt on every
        // call.
        if( ( m_localizedSpecialName.Length > 0) && ( currentLanguage == m_currentLocalizedLanguage ) )
        {
            return; //nothing to update.
        }

        m_currentLocalizedLanguage = currentLanguage;

        m_localizedTooltip = UtilityMethods.GetOptionallyLocalizedString( m_Tooltip );
        m_localizedSpecialName = UtilityMethods.GetOptionallyLocalizedString( m_specialName );
    }

    public string GetLocalizedTooltip()
    {
        EnsureLocalizedNameAndTooltips();

        return m_localizedTooltip;
    }

    public string GetLocalizedSpecialName()
    {
        EnsureLocalizedNameAndTooltips();

        return m_localizedSpecialName;
    }

    public int CompareTo( SpecialData otherSpecial )
    {
        if( otherSpecial == this )
        {
            return 0;
        }

        // Matching raw names count as equal without any localization work.
        if( m_specialName.Equals( otherSpecial.m_specialName ) )
        {
            return 0;
        }

        // Sorts by the localized names, localizing both specials first when needed.
        return GetLocalizedSpecialName().CompareTo( otherSpecial.GetLocalizedSpecialName() );
    }

    /// <summary>
    /// Defaults to true; a subclass overrides it to keep its special away from that player.
    /// </summary>
    public virtual bool CanBeUsedBySkyBastardPlayer()
    {
        return true;
    }
}
