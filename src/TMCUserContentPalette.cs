/*
 * Holds prefabs and effects assigned in the inspector for level building: tiles, dead ends, start
 * and exit highlights, spawners, treasure, health, music triggers and story pieces. It has no
 * logic of its own.
 */
using UnityEngine;

public class TMCUserContentPalette : MonoBehaviour
{

    public LevelTile[] m_LevelTilePrefabs;
    public LevelTile[] m_LevelDeadEndPrefabs;
    public GameObject m_exitHighlightPrefab;
    public GameObject m_startHighlightPrefab;
    public LevelSpawner[] m_LevelSpawnerPrefabs;
    public LevelTreasure[] m_LevelTreasurePrefabs;
    public LevelHealth[] m_LevelHealthPrefabs;
    public LevelMusicTrigger[] m_LevelMusicTriggerPrefabs;
    public LevelStory[] m_LevelStoryPrefabs;

    public FXOverlay m_previewEffect;
    public FXOverlay m_removalEffect;
    /// <summary>
    /// Each placeable layer (spawner, treasure, health, music, story) has a matching pair of
    /// particle systems, one for select and one for unselect.
    /// </summary>
    public ParticleSystem m_spawnerLayerSelect;
    public ParticleSystem m_spawnerLayerUnselect;
    public ParticleSystem m_treasureLayerSelect;
    public ParticleSystem m_treasureLayerUnselect;
    public ParticleSystem m_healthLayerSelect;
    public ParticleSystem m_healthLayerUnselect;
    public ParticleSystem m_musicLayerSelect;
    public ParticleSystem m_musicLayerUnselect;
    public ParticleSystem m_storyLayerSelect;
    public ParticleSystem m_storyLayerUnselect;
}
