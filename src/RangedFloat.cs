using System;
using UnityEngine;

/// <summary>
/// RangedFloats are useful for two reasons:
/// 1) They can be properly serialized/deserialized unlike Unity Vector2's (and the Inspector displays them nicely)
/// 2) Common functionality can be put here instead of making global Util function everywhere, such as doing a Random.Range on a preset range
/// EXAMPLE USAGE:
/// 1) [SerializeField] private RangedFloat m_randomOscillationIntervalRange = new RangedFloat( 2.0f, 2.5f );
/// 2) float result = m_randomOscillationIntervalRange.GetRandomValue();
/// </summary>
[Serializable]
public class RangedFloat
{
	public float m_min; // The minimum value
	public float m_max; // The maximum value

	public RangedFloat( float fMin, float fMax )
	{
		m_min = fMin;
		m_max = fMax;
	}

	/// <summary>
	/// Mathf.Lerp clamps the ratio to 0..1. For example, with min 2 and max 4, a ratio of 0.5 gives
	/// 3, and a ratio of 1.5 gives 4.
	/// </summary>
	public float GetScaledValue( float fRatio )
	{
		return Mathf.Lerp( m_min, m_max, fRatio );
	}

	/// <summary>
	/// The result is clamped to 0..1, and it is 0 when m_min equals m_max.
	/// </summary>
	public float GetRatio( float value )
	{
		return Mathf.InverseLerp( m_min, m_max, value );
	}

	public float GetRandomValue()
	{
		return UnityEngine.Random.Range( m_min, m_max );
	}
}
