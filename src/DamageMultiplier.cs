/*
 * Serializable pairing of a damage type with its multiplier.
 */
using UnityEngine;
using System;

[Serializable]
public class DamageMultiplier
{
    public float m_multiplier;
    /// <summary>
    /// Starts as Vacuum unless set.
    /// </summary>
    public DamageType m_damageType = DamageType.Vacuum;
}
