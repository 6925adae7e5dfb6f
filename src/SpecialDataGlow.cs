/*
 * Names the Glow special and spawns a SpecialAttributeGlow bound to this data and an NPC body.
 */
using UnityEngine;

public class SpecialDataGlow : SpecialData
{
    public SpecialDataGlow()
    {
        m_specialName = "Glow";
    }

    public override SpecialAttribute SpawnSpecialAttribute(BodyComponentNPC owningBody)
    {
        return new SpecialAttributeGlow(this, owningBody);
    }
}
