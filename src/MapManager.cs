/*
 * Holds map state: a static list of edited NPC bodies, a static flag for whether the map may be
 * opened, and registered discovery points counted for progress. The constructor finds the map
 * camera, clears the edited list and sets map access by the loaded level's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapManager
{
	public static List<BodyComponentNPC> m_EditedBodies = new List<BodyComponentNPC>();
	private static GameObject m_MapCamera;
	public static bool m_DisplayingMap = false;
    public static bool s_CanAccessMap = false;

	public PlayerMap m_PlayerMap;
    public List<DiscoveryGuide> m_discoveryPoints = new List<DiscoveryGuide>(16);
    List<DiscoveryGuide>.Enumerator m_discoveryPointsIterator;

	public MapManager()
	{
		// The camera field is static and outlives instances, so a second construction logs the
		// error but still replaces it.
		if(m_MapCamera != null) // Checking for double instancing.
		{
			Debug.Log("Error: more than one map manager");
		}
		m_MapCamera = GameObject.Find("MapCamera");
        m_EditedBodies.Clear();

        // set default value for map access
        s_CanAccessMap = true;

        // now put in special cases per level
        switch (Application.loadedLevelName)
        {
            case "0-TitleScreen":
            case "1-IntroScene":
                s_CanAccessMap = false;
                break;

            default:
                break;
        }
	}
	
	public void AddEditedNPC(BodyComponentNPC rEditedNPCBody)
	{
		// Skips bodies already listed and the object named "HiverQueen".
		if(!m_EditedBodies.Contains(rEditedNPCBody) && rEditedNPCBody.gameObject.name != "HiverQueen")
		{
			m_EditedBodies.Add(rEditedNPCBody);		
		}
	}
    public void RegisterDiscoveryPoint(DiscoveryGuide discoveryPoint)
    {
        if (!m_discoveryPoints.Contains(discoveryPoint))
        {
            m_discoveryPoints.Add(discoveryPoint);
        }
    }

    /// <summary>
    /// Every registered point counts toward the total; only those flagged discovered count as
    /// found.
    /// </summary>
    public void GetNumDiscoveredAreas(out int numDiscoveredAreas, out int totalAreas)
    {
        numDiscoveredAreas = 0;
        totalAreas = 0;

        m_discoveryPointsIterator = m_discoveryPoints.GetEnumerator();
        while (m_discoveryPointsIterator.MoveNext())
        {
            ++totalAreas;

            if (m_discoveryPointsIterator.Current.m_discovered)
                ++numDiscoveredAreas;
        }
    }
}
