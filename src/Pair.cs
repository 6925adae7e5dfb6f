using System;

/// <summary>
/// A wrapper for a templated pair of things, in case you need to use this in a dictionary key or something
/// </summary>
[Serializable]
public class Pair<T, U> where T : IComparable where U : IComparable
{
    public T m_first;
    public U m_second;

    public Pair(T first, U second)
    {
        m_first = first;
        m_second = second;
    }

    /// <summary>
    /// Both members must match by value. A null m_first or a null otherPair throws.
    /// </summary>
    public bool Equals(Pair<T, U> otherPair)
    {
        return m_first.Equals(otherPair.m_first) && m_second.Equals(otherPair.m_second);
    }

    public override bool Equals(object obj)
    {
        Pair<T, U> otherPair = obj as Pair<T, U>;
        return otherPair != null && Equals(otherPair);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = (m_first == null) ? 0 : m_first.GetHashCode();
            return hash * 31 + ((m_second == null) ? 0 : m_second.GetHashCode());
        }
    }
}
