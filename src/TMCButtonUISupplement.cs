using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// TMCButtonUISupplement allows you to customize mouse over behaviors for buttons using event triggers.
/// NOTE:  Since this derives from EventTrigger, you CANNOT ADD ANOTHER EVENT TRIGGER!
/// </summary>
[Serializable]
class TMCButtonUISupplement : EventTrigger 
{
	[NonSerialized]
	private Selectable m_associatedSelectable = null;
	[NonSerialized]
	private bool m_isHighlighted = false;
	[NonSerialized]
	private string m_locTag = string.Empty;  //Set to enable simple localized tooltips
	[NonSerialized]
	private string m_localizedTooltip = string.Empty;

	void Awake()
	{
		m_associatedSelectable = GetComponent<Selectable>();
		m_isHighlighted = false;
	}

	void Start()
	{
		// Tooltips stay empty until a loc tag is set; an empty tag turns them off.
		if (m_locTag.Length > 0)
		{
			m_localizedTooltip = UtilityMethods.GetLocalizedString(m_locTag);
		}

		GlobalManagers instance = GlobalManagers.GetInstance();
		// Registered so the tooltip is looked up again when the language changes.
		instance.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);
	}

	/// <summary>
	/// Set the localization tag (or deactivate it by passing an empty string).
	/// </summary>
	/// <param name="locTag">Loc tag.</param>
	public void SetTooltipLocTag(string locTag)
	{
		m_locTag = locTag;
		// An empty tag clears m_locTag but leaves the old localized text in place.
		if (locTag.Length > 0)
		{
			m_localizedTooltip = UtilityMethods.GetLocalizedString(locTag);
		}
	}

	private void SetLocalizedText()
	{
		if (m_locTag.Length > 0)
		{
			m_localizedTooltip = UtilityMethods.GetLocalizedString(m_locTag);
		}
	}

	public string GetLocalizedTooltip()
	{
		return m_localizedTooltip;
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		// Hovering selects the button, so mouse and keyboard highlight stay in step.
		m_associatedSelectable.Select();
		m_isHighlighted = true;
	}
	
	public override void OnPointerExit(PointerEventData eventData)
	{
		m_isHighlighted = false;
	}

	public bool IsHighlighted()
	{
		return m_isHighlighted;
	}
}
