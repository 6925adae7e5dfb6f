/*
 * Holds a four-part save version (year, month, day, changelist), converts it to and from dotted
 * text such as "2017.3.5.1200", and compares two versions field by field so older and newer saves
 * can be ordered. ToString writes the same layout that the string constructor reads, so a version
 * survives a round trip.
 */
using System;

public class TMCSaveFileVersion
{
	public readonly int m_year;
	public readonly int m_month;
	public readonly int m_day;
    public readonly int m_changelist;

    public TMCSaveFileVersion( int year, int month, int day, int changelist )
	{
		m_year = year;
        m_month = month;
        m_day = day;
        m_changelist = changelist;
	}

	/// <summary>
	/// Expects at least four dot-separated integers. Fewer parts raise IndexOutOfRangeException,
	/// non-numeric parts raise FormatException from Convert.ToInt32, and parts beyond the fourth
	/// are ignored.
	/// </summary>
	public TMCSaveFileVersion( string serializedSaveVersion )
	{
		var versionSplit = serializedSaveVersion.Split( '.' );
		m_year = Convert.ToInt32( versionSplit[0] );
		m_month = Convert.ToInt32( versionSplit[1] );
		m_day = Convert.ToInt32( versionSplit[2] );
		m_changelist = Convert.ToInt32( versionSplit[3] );
	}

	public override string ToString()
	{
        string versionString = m_year.ToString() + '.' + m_month.ToString() + '.' + m_day.ToString() + '.' + m_changelist.ToString();
        return versionString;
	}

    private bool Equals( TMCSaveFileVersion other )
    {
        return m_year == other.m_year && m_month == other.m_month && m_day == other.m_day && m_changelist == other.m_changelist;
    }

    /// <summary>
    /// Compares lexicographically: the first field that differs decides. So 2017.3.5.100 &lt;
    /// 2017.4.1.0 is true from the month alone, and only equal dates fall through to the
    /// changelist. Equal versions give false here and in operator &gt;.
    /// </summary>
    public static bool operator <( TMCSaveFileVersion lhs, TMCSaveFileVersion rhs )
    {
        if( lhs.m_year != rhs.m_year )
        {
            return lhs.m_year < rhs.m_year;
        }
        else if( lhs.m_month != rhs.m_month )
        {
            return lhs.m_month < rhs.m_month;
        }
        else if( lhs.m_day != rhs.m_day )
        {
            return lhs.m_day < rhs.m_day;
        }
        else
        {
            return lhs.m_changelist < rhs.m_changelist;
        }
    }

    public static bool operator >( TMCSaveFileVersion lhs, TMCSaveFileVersion rhs )
    {
        if( lhs.m_year != rhs.m_year )
        {
            return lhs.m_year > rhs.m_year;
        }
        else if( lhs.m_month != rhs.m_month )
        {
            return lhs.m_month > rhs.m_month;
        }
        else if( lhs.m_day != rhs.m_day )
        {
            return lhs.m_day > rhs.m_day;
        }
        else
        {
            return lhs.m_changelist > rhs.m_changelist;
        }
    }

    /// <summary>
    /// Equality needs all four fields to match, so two distinct objects holding the same values
    /// compare equal.
    /// </summary>
    public static bool operator ==( TMCSaveFileVersion lhs, TMCSaveFileVersion rhs )
    {
        return lhs.Equals( rhs );
    }

    public static bool operator !=( TMCSaveFileVersion lhs, TMCSaveFileVersion rhs )
    {
        return !lhs.Equals( rhs );
    }
}
