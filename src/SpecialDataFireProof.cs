using UnityEngine;
/// <summary>
/// Class representing a special attribute that causes burning to be suppressed.
/// </summary>
public class SpecialDataFireProof : SpecialData
{
	/// <summary>
	/// Sets only the display name; the suppression itself is done by the attribute that
	/// SpawnSpecialAttribute creates.
	/// </summary>
	public SpecialDataFireProof()
	{
		m_specialName = "Fireproof";
	}

	public override SpecialAttribute SpawnSpecialAttribute( BodyComponentNPC owningBody )
	{
		return new SpecialAttributeFireProof( this, owningBody );
	}
}
