/*
 * Marks a discovery point as found the first time a Player-tagged collider enters its trigger, and
 * shows its message as a four-second popup. Start registers the point with the map manager. Save
 * and load persist only m_discovered, under a per-instance tag.
 */
using System;
using UnityEngine;

public class DiscoveryGuide : MonoBehaviour, SaveLoadComponentInterface
{
	public string m_discoveryMessage = string.Empty;

	public bool m_discovered;

	public bool m_isInSpace;

	private void Start()
	{
		GlobalManagers.GetInstance().m_MapManager.RegisterDiscoveryPoint(this);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!m_discovered && other.tag.Equals("Player"))
		{
			m_discovered = true;
			string optionallyLocalizedString = UtilityMethods.GetOptionallyLocalizedString(m_discoveryMessage);
			// The popup is blue-ish for space discoveries and magenta for all others.
			Color discoverColor = ((!m_isInSpace) ? new Color(1f, 0f, 1f) : new Color(0f, 0.5f, 1f));
			GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(optionallyLocalizedString, 4f, discoverColor, false);
		}
	}

	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}

	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		// For example, ID "A7" and property "m_discovered" give "A7.DiscoveryGuide.m_discovered".
		string text = savedInstanceID + ".DiscoveryGuide." + propertyName;
		return text;
	}

	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(m_discovered, CreateSaveTag(savedInstanceID, "m_discovered"));
	}

	public void PreLoadComponent()
	{
	}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		m_discovered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_discovered"));
	}

	public void PostLoadComponent()
	{
	}
}
