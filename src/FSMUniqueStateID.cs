using UnityEngine;


//Since types are used as unique IDs, type-safe code can be used to implement implicit casting operators for a types safe
//container, a convenient structure with which to search dictionaries.
public struct FSMUniqueStateID
{
	private readonly System.Type m_uniqueType;

	private FSMUniqueStateID (System.Type uniqueType)
	{
		m_uniqueType = uniqueType;
	}

	public override bool Equals(object other) 
	{
		// The cast is unconditional: a non-ID argument throws, and so does
		// default(FSMUniqueStateID), whose type is null.
		FSMUniqueStateID uniqueStateID = (FSMUniqueStateID)other;
		return m_uniqueType.Equals(uniqueStateID.m_uniqueType);
	}

	public override int GetHashCode()
	{
		return m_uniqueType.GetHashCode();
	}


	/// <summary>
	/// IDs are made only by conversion from a System.Type, so one type always maps to one ID.
	/// </summary>
	public static implicit operator FSMUniqueStateID (System.Type uniqueType)
	{
		return new FSMUniqueStateID (uniqueType);
	}

	public static bool operator == (FSMUniqueStateID left, FSMUniqueStateID right)
	{
		return left.m_uniqueType == right.m_uniqueType;
	}

	public static bool operator != (FSMUniqueStateID left, FSMUniqueStateID right)
	{
		return left.m_uniqueType != right.m_uniqueType;
	}
}
