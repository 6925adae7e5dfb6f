using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// A datatype for creating a timeline of subtitles in the Subtitle Editor Menu, and used at runtime to play those subtitles
/// </summary>
[Serializable]
public class TMCSubtitleEntry
{
    #region Members
    /// <summary>
    /// This is the start time from the beginning of the audio track.  Starting from there instead of the previous subtitle's end time allows
    /// you to configure subtitle timings without having to do math
    /// </summary>
    [Tooltip( "This is the start time from the beginning of the audio track. Starting from there instead of the previous subtitle's end time allows you to configure subtitle timings without having to do math" )]
    public float m_startTime = 0.0f;

    /// <summary>
    /// Governs the relationship between this entry and the previous entry
    /// </summary>
    [Tooltip( "Governs the relationship between this entry and the previous entry" )]
    public TMCSubtitleFlow m_subtitleFlow;

    /// <summary>
    /// Who is this? 
    /// How did you get my phone number?
    /// </summary>
    [Tooltip( "Who is this? How did you get my phone number?" )]
    public TMCSpeakerEnum m_speaker;

    /// <summary>
    /// Only relevant if the m_speaker is set to custom
    /// </summary>
    [Tooltip( "Only relevant if the speaker is set to custom" )]
    public string m_customSpeakerName = string.Empty;

    /// <summary>
    /// Only relevant if the m_speaker is set to custom
    /// </summary>
    [Tooltip( "Only relevant if the speaker is set to custom" )]
    public Color m_customSpeakerColor= Color.grey;

	/// <summary>
	/// These are LOCALIZATION TAGS, not readable text
	/// </summary>
	[Tooltip( "These are LOCALIZATION TAGS, not readable text" )]
	public string m_subtitleLocTag = string.Empty;

    /// <summary>
    /// This is for your convenience, human.  It does not get read by anything in code
    /// </summary>
    [Tooltip( "This is for your convenience, human. It does not get read by anything in code" )]
    [SerializeField]
    private string m_comment = string.Empty;

	#region CSV Stuff
	// CSV File version stuff
	public static string CreateCSVHeader()
	{
        // Column order must match CreateCSVEntry and the fixed indices used in
        // ExtractFromCSVEntry: 0 StartTime through 8 Comment.
        string csvline = "StartTime,";
        csvline += "SubtitleFlow,";
        csvline += "Speaker,";
        csvline += "CustomName,";
        csvline += "CustomColorR,";
        csvline += "CustomColorG,";
        csvline += "CustomColorB,";
        csvline += "SubtitleLocTag,";
        csvline += "Comment\n";

        return csvline;
	}

	public string CreateCSVEntry()
	{
		// Fields are joined without quoting. A comma in the speaker name or loc tag shifts every
		// later column. Only the comment tolerates commas, because the reader rejoins the tail.
		string csvLine = m_startTime.ToString( CultureInfo.InvariantCulture ) + ",";
        csvLine += m_subtitleFlow.ToString() + ",";
        csvLine += m_speaker.ToString() + ",";
        csvLine += m_customSpeakerName + ",";
        csvLine += m_customSpeakerColor.r.ToString( CultureInfo.InvariantCulture ) + ",";
        csvLine += m_customSpeakerColor.g.ToString( CultureInfo.InvariantCulture ) + ",";
        csvLine += m_customSpeakerColor.b.ToString( CultureInfo.InvariantCulture ) + ",";
        csvLine += m_subtitleLocTag + ",";
        csvLine += m_comment + "\n";

		return csvLine;
	}

    /// <summary>
    /// These are shared by all entries and are never reset here. Rows must be parsed in file order,
    /// and a blank cell in a file's first row inherits whatever an earlier parse left behind.
    /// </summary>
    private static TMCSubtitleFlow s_subtitleFlowPrevious;
    private static TMCSpeakerEnum s_speakerPrevious = TMCSpeakerEnum.Custom;
    private static string s_customSpeakerNamePrevious = string.Empty;
    private static Color s_customSpeakerColorPrevious = Color.black;

	public void ExtractFromCSVEntry( string csvEntry )
	{
		// A row needs at least 8 fields, or indexing throws. The start time cell must never be
		// blank, because float.Parse throws on an empty string.
		string[] entrySplit = csvEntry.Split( ',' );
		int numEntries = entrySplit.Length;

        m_startTime = float.Parse( entrySplit[0], CultureInfo.InvariantCulture );

        string flowString = entrySplit[1];

        // If the entry says _anything_, then initialize the previous entry to this.  Otherwise, it means that the entry is blank and we need to parse the previous one
        if ( flowString.Length > 0 )
        {
            // Enum.Parse throws on names that are not defined. The names written by ToString parse
            // back.
            m_subtitleFlow = (TMCSubtitleFlow)Enum.Parse( typeof( TMCSubtitleFlow ), flowString );
            s_subtitleFlowPrevious = m_subtitleFlow;
        }
        // If this entry doesn't say anything, set the subtitle flow to the previous entry
        else
        {
            m_subtitleFlow = s_subtitleFlowPrevious;
        }

        string speakerString = entrySplit[2];

        // If the entry says _anything_, then initialize the previous entry to this.  Otherwise, it means that the entry is blank and we need to parse the previous one
        if ( speakerString.Length > 0 )
        {
            m_speaker = (TMCSpeakerEnum)Enum.Parse( typeof( TMCSpeakerEnum ), speakerString );
            s_speakerPrevious = m_speaker;
        }
        // If this entry doesn't say anything, set the speaker to the previous entry
        else
        {
            m_speaker = s_speakerPrevious;
        }

        m_customSpeakerName = entrySplit[3];

        // If the entry says _anything_, then initialize the previous entry to this.  Otherwise, it means that the entry is blank and we need to parse the previous one
        if ( m_customSpeakerName.Length > 0 )
        {
            s_customSpeakerNamePrevious = m_customSpeakerName;
        }
        // If this entry doesn't say anything, set the speaker name to the previous entry
        else
        {
            m_customSpeakerName = s_customSpeakerNamePrevious;
        }

        // Each blank channel reads as 0, but the check below then swaps in the whole previous
        // color. Alpha is never read, so it keeps its current value unless that fallback replaces
        // it.
        m_customSpeakerColor.r = entrySplit[4].Length > 0 ? float.Parse( entrySplit[4], CultureInfo.InvariantCulture ) : 0.0f;
        m_customSpeakerColor.g = entrySplit[5].Length > 0 ? float.Parse( entrySplit[5], CultureInfo.InvariantCulture ) : 0.0f;
        m_customSpeakerColor.b = entrySplit[6].Length > 0 ? float.Parse( entrySplit[6], CultureInfo.InvariantCulture ) : 0.0f;

        // If this entry doesn't say anything, set the speaker color to the previous entry
        if ( entrySplit[4].Length == 0 || entrySplit[5].Length == 0 || entrySplit[6].Length == 0 )
        {
            m_customSpeakerColor = s_customSpeakerColorPrevious;
        }
        // If the entry says _anything_, then initialize the previous entry to this
        else
        {
            s_customSpeakerColorPrevious = m_customSpeakerColor;
        }

        m_subtitleLocTag = entrySplit[7];

        // A comment may have multiple commas, so concatenate the remainder of the strings until the line ends
        m_comment = string.Empty;
        // Commas inside the comment are lost, and every piece gets a trailing space. For example,
        // "Fix, later" reads back as "Fix later ". The line's trailing "\n" is removed by Trim.
        for( int iIndex = 8; iIndex < numEntries; iIndex++ )
        {
            m_comment += entrySplit[iIndex].Trim() + " ";
        }
    }
	#endregion //CSV Stuff

    #endregion //Members
}
