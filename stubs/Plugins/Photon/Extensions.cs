// Stand-in for Photon Unity Networking's Extensions: the AlmostEquals tolerance comparisons and StripKeysWithNullValues.
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    // As Photon: the precision is compared with the squared distance.
    public static bool AlmostEquals(this Vector3 target, Vector3 second, float sqrMagnitudePrecision)
    {
        return (target - second).sqrMagnitude < sqrMagnitudePrecision;
    }

    public static bool AlmostEquals(this Quaternion target, Quaternion second, float maxAngle)
    {
        return Quaternion.Angle(target, second) < maxAngle;
    }

    public static bool AlmostEquals(this float target, float second, float floatDiff)
    {
        return Mathf.Abs(target - second) < floatDiff;
    }

    /// <summary>
    /// Removes the entries whose value is null (Photon's meaning) and, as the callers here rely on,
    /// those whose key is null; a destroyed Unity object counts as null, as Unity's == says.
    /// </summary>
    public static void StripKeysWithNullValues<TKey, TValue>(this Dictionary<TKey, TValue> original)
    {
        List<TKey> strip = new List<TKey>();
        foreach (KeyValuePair<TKey, TValue> entry in original)
        {
            if (IsNull(entry.Key) || IsNull(entry.Value))
            {
                strip.Add(entry.Key);
            }
        }
        strip.ForEach(key => original.Remove(key));
    }

    static bool IsNull(object value)
    {
        return value == null || (value is Object && (Object)value == null);
    }
}
