/*
 * Holds the data for a field-disruptor special: its effect prefab, lightning line prefab and
 * radius. It spawns the matching attribute for an NPC body and is never usable by the SkyBastard
 * player.
 */
using UnityEngine;

public class SpecialDataFieldDisruptor : SpecialData 
{
    public GameObject DisruptFX = null;
    public LineRenderer m_lightingRodLinePrefab = null;
    
    public float m_effectiveRadius = 10.0f;

    public SpecialDataFieldDisruptor()
        : base()
    {
        // Sets a default name; values serialized on the component can replace it.
        m_specialName="Field Disruptor";
    }

    override public SpecialAttribute SpawnSpecialAttribute( BodyComponentNPC owningBody )
    {
        return new SpecialAttributeFieldDisruptor( this, owningBody );
    }

    override public bool CanBeUsedBySkyBastardPlayer()
    {
        return false;
    }
}
