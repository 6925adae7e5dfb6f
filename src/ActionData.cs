using System;
using UnityEngine;

/// <summary>
/// Designer-set settings for one action type; each subclass spawns the runtime ability for a body
/// and declares whether the action is hostile, damaging or ranged.
/// </summary>
public abstract class ActionData : MonoBehaviour, IComparable<ActionData>
{
    #region NarrativeEvents
    [Tooltip("Narrative thread to access when player acquires this")]
    public TMCNarrativeThread m_narrativeThreadUponAcquisition;

    [Tooltip("If empty, then play the next action in the thread. Otherwise, play this specific action")]
    public TMCNarrativeAction m_specificNarrativeActionUponAcquisition;
    #endregion

    #region Fields
    #region NielsSerializedFields
    [SerializeField]
    protected string m_actionName = "Action Name";
    [SerializeField]
    protected string m_Tooltip="Describe me";
    #endregion NielsSerializedFields

    [Tooltip("From how far can this action reach its target?")]
    public RangedFloat m_actionRange = new RangedFloat(0f, 3f);
    [Tooltip("How far from the target should this creature try to position itself at?")]
    public RangedFloat m_formationRange = new RangedFloat(1f, 2f);
    [Tooltip("Governs cooldown between actions at a random interval between these numbers?")]
    public RangedFloat m_actionInterval = new RangedFloat(0f, 0.5f);
    [Tooltip("How wide the action can reach. Half the cone")]
    public float m_allowedYawDeg = 45;
    [Tooltip("How high or low the action can reach. Half the cone")]
    public float m_allowedPitchDeg = 45;

    /// <summary>
    /// Localized strings are cached at runtime and are never serialized.
    /// </summary>
    [NonSerialized]
    private string m_localizedTooltip = String.Empty;

    [NonSerialized]
    private string m_localizedActionName = String.Empty;

    // automatically detect and update when the language preferences change
    // also check when localized string is first accessed
    private SupportedLanguage m_currentLocalizedLanguage;
    #endregion
    #region Methods
    // Constructors:
    protected ActionData() { }

    
    /// <summary>
    /// Spawns an ActionAbility. The spawn is delayed in order to allow the accompanying
    /// Body Abilities to be actually attached to the Owning Body. This ensures in-constructor
    /// hookups actually work if they need to happen
    /// </summary>
    /// <param name="owningBody">Body that owns the spawned ability</param>
    public abstract ActionAbility SpawnActionAbility( BodyComponentNPC owningBody );

    /// <summary>
    /// Is this action aimed at hostile targets?
    /// </summary>
    public abstract bool IsHostileAction();

    /// <summary>
    /// Does this action deal damage?
    /// </summary>
    public abstract bool IsDamagingAction();

    /// <summary>
    /// Is this a ranged action?
    /// </summary>
    public abstract bool IsRangedAction();

    public void EnsureLocalizedNameAndTooltips()
    {
        SupportedLanguage currentLangEnum = GlobalManagers.GetInstance().GetCurrentLanguageEnum();
        // An empty cached name means localization has not run yet, so the cache is also refreshed
        // on first access and not only on a language change.
        if (m_localizedActionName.Length > 0 && currentLangEnum == m_currentLocalizedLanguage)
        {
            // no change, don't waste any more cycles
            return;
        }

        m_currentLocalizedLanguage = currentLangEnum;

        m_localizedTooltip = UtilityMethods.GetOptionallyLocalizedString(m_Tooltip);
        m_localizedActionName = UtilityMethods.GetOptionallyLocalizedString(m_actionName);
    }
    
    public string GetLocalizedActionName()
    {
        EnsureLocalizedNameAndTooltips();
        return m_localizedActionName;
    }

    public string GetLocalizedTooltip()
    {
        EnsureLocalizedNameAndTooltips();
        return m_localizedTooltip;
    }

    /// <summary>
    /// CompareTo override to sort these alphabetically by name
    /// </summary>
    public int CompareTo(ActionData otherAction)
    {
        // Equal raw names count as equal even when the localized names differ.
        if (otherAction == this)
        {
            return 0;
        }

        if (m_actionName.Equals(otherAction.m_actionName))
        {
            return 0;
        }

        // Sorts by the localized names, which are refreshed for both actions
        // through GetLocalizedActionName before comparing.
        return GetLocalizedActionName().CompareTo(otherAction.GetLocalizedActionName());
    }

    /// <summary>
    /// Controls whether or not this action will be spawned in during the demo.
    /// </summary>
    /// <returns>true if this action action type is supported by the demo</returns>
    public virtual bool CanBeUsedInE4Demo()
    {
        return true;
    }
}
#endregion
