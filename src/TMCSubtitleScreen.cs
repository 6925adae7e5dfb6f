/*
 * Shows timed subtitle lines on a canvas while a voice-over or movie plays, then fades them out. A
 * caller passes an entry list through one of the two Set methods, which prime an iterator. Each
 * UpdateScreenDerived call advances a clock, writes each entry once its start time passes, trims
 * overflowing top lines and fades the text in. It keeps the run in progress while entries remain
 * or the driving voice-over or movie still plays. When the run ends, or EndSubtitles is called,
 * the text fades over kFadeDuration and is cleared, and only then is the screen finished.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;


[Serializable]
class TMCSubtitleScreen : TMCScreen
{
	[SerializeField]
	private Canvas m_subtitleCanvasPrefab;

    private static float kFadeDuration = 2.5f;
    private static float kFadeInDuration = 0.25f;

    [NonSerialized]
    private List<TMCSubtitleEntry>.Enumerator m_entryIterator;

    [NonSerialized]
    private float m_entryChainElapsedTime = 0.0f;

    [NonSerialized]
    private TMCSubtitleEntry m_nextEntry = null;
    [NonSerialized]
    private bool m_inProgress = false;
    [NonSerialized]
    private float m_fadeTimer = kFadeDuration;
	/// <summary>
	/// Reset by ResumeScreenDerived, so every resume fades the text in again over kFadeInDuration.
	/// </summary>
	private float m_fadeInTimer = kFadeInDuration;

    [NonSerialized]
	private Canvas m_subtitleCanvasInstance;
	[NonSerialized]
	private Text m_subtitleCanvasText;
    [NonSerialized]
    private Image m_subtitleBacking;
    [NonSerialized]
    private string m_currentSpeaker = string.Empty;
    [NonSerialized]
    private RectTransform m_textRectTransform;

    private TMCManagedVO m_drivingVO = null;
    private MovieTexture m_drivingMovie = null;

    /// <summary>
    /// When set, the canvas is hidden and the subtitle clock stops for as long as mindspace is
    /// active.
    /// </summary>
    private bool m_canBePausedByMindspace = false;
    
    public TMCSubtitleScreen(TMCScreenPriority priority) : base(priority)
    {}

    /// <summary>
    /// Needs InitScreenDerived to have run, since it writes to the canvas text. An empty list
    /// leaves no next entry, so the run lasts only as long as the voice-over reports progress.
    /// </summary>
    public void SetSubtitleEntriesForVO(TMCManagedVO drivingVO, List<TMCSubtitleEntry> subtitleEntries)
    {
        m_entryChainElapsedTime = 0.0f;
        m_entryIterator = subtitleEntries.GetEnumerator();
        m_nextEntry = m_entryIterator.MoveNext() ? m_entryIterator.Current : null;
        m_subtitleCanvasText.text = string.Empty;
        m_currentSpeaker = string.Empty;
        m_inProgress = true;

        m_drivingVO = drivingVO;
        m_drivingMovie = null;

        //OldPro VO and all VO within mindspace need to not being paused by mindspace
        var voAudioCue = drivingVO as TMCManagedVOAudioCue;
        if( voAudioCue != null && GlobalManagers.GetInstance().m_VOManager.IsCueOnTheOldProBus(voAudioCue.m_audioCue) )
        {
            m_canBePausedByMindspace = false;
        }
        else 
        {
            bool ignored;
            m_canBePausedByMindspace = !MindSpaceUIManager.IsInsideMindSpace(out ignored);
        }
    }

    public void SetSubtitleEntriesForMovie(MovieTexture drivingMovie, List<TMCSubtitleEntry> subtitleEntries)
    {
        m_entryChainElapsedTime = 0.0f;
        m_entryIterator = subtitleEntries.GetEnumerator();
        m_nextEntry = m_entryIterator.MoveNext() ? m_entryIterator.Current : null;
        m_subtitleCanvasText.text = string.Empty;
        m_currentSpeaker = string.Empty;
        m_inProgress = true;

        m_drivingVO = null;
        m_drivingMovie = drivingMovie;
        // Movie-driven subtitles are never hidden by mindspace.
        m_canBePausedByMindspace = false;
    }

    public void EndSubtitles(bool instant)
    {
        if(IsScreenFinished())
        {
            return;
        }

        m_nextEntry = null;
        // With instant set, the next update drives the timer below zero and clears the text at
        // once.
        m_fadeTimer = instant ? 0.0f : kFadeDuration;
        m_inProgress = false;
    }

    private void SetSubtitleText(TMCSubtitleEntry entry)
    {
        string speaker = string.Empty;
        string speakerColor = "yellow";

        // Maps the speaker to a display name and a rich-text colour; a speaker not listed keeps an
        // empty name and so gets no header.
        switch(entry.m_speaker)
        {
            case TMCSpeakerEnum.OldPro:
                speaker = "Old Pro";
                speakerColor = "#880088";
                break;
            case TMCSpeakerEnum.Ish:
                speaker = "Ish Gilder";
                speakerColor = "#3333FF";
                break;
            case TMCSpeakerEnum.Maze:
                speaker = "Maze Evelyn";
                speakerColor = "#880000";
                break;
            case TMCSpeakerEnum.Coda:
                speaker = "Coda Soliz";
                speakerColor = "#FFFF00";
                break;
            case TMCSpeakerEnum.Saxon:
                speaker = "Saxon from HR";
                speakerColor = "#008800";
                break;

			case TMCSpeakerEnum.Custom:
				speaker = entry.m_customSpeakerName;
				speakerColor = TMC_GUIUtilityMethods.ConvertColorToHTMLString(entry.m_customSpeakerColor);
				break;
        }

        string speakerString = string.Empty;
        // A header is written when the speaker changes, and always for Replace.
        bool writeSpeaker = !m_currentSpeaker.Equals(speaker);

		bool shouldAppend = false;

        // Flows not listed here neither append nor add a prefix, so they replace the text but
        // write the header only on a speaker change.
        switch(entry.m_subtitleFlow)
        {
            case TMCSubtitleFlow.Replace:
                writeSpeaker = true;
                break;
            case TMCSubtitleFlow.AppendWithLineBreak:
				shouldAppend = true;
                speakerString = "\n";
                break;
            case TMCSubtitleFlow.AppendWithSpace:
				shouldAppend = true;
                // For example, the same speaker twice with AppendWithSpace adds a space; a change
                // of speaker adds a newline, the coloured name header and another newline before
                // the text.
                speakerString = writeSpeaker ? "\n" : " ";
                break;
        }

        if(writeSpeaker)
        {
            m_currentSpeaker = speaker;
            if(speaker.Length > 0)
            {
                speakerString += "<color="+speakerColor+">"+speaker+":</color>\n";
            }
        }

		string localizedText = UtilityMethods.GetLocalizedString(entry.m_subtitleLocTag);

        string textToDisplay = speakerString + localizedText;
		//posibly the text doesn't fit into the screen and we need to
		//draw only the bottom most lines
		//we'll handle it in ::UpdateScreenDerived(float deltaSeconds) method
		if(shouldAppend)
		{
			m_subtitleCanvasText.text += textToDisplay;
		}
		else
		{
            m_subtitleCanvasText.text = textToDisplay;
		}

    }

    protected override void InitScreenDerived()
    {
        m_subtitleCanvasInstance = UnityEngine.Object.Instantiate(m_subtitleCanvasPrefab) as Canvas;
        m_subtitleCanvasInstance.enabled = true;
        m_subtitleCanvasInstance.gameObject.SetActive(false);
        
        // Expects a first-level child of the prefab to carry the Image backing, and a first-level
        // child of that backing to carry the Text.
        m_subtitleBacking = UtilityMethods.GetComponentAmongstFirstLevelChildren<Image>(m_subtitleCanvasInstance.transform);
        m_subtitleCanvasText = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_subtitleBacking.transform);
        
        m_subtitleCanvasText.text = string.Empty;
		m_textRectTransform = m_subtitleCanvasText.GetComponent<RectTransform>();
    }

    protected override void StartScreenDerived()
    { }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
		m_fadeInTimer = kFadeInDuration;
    }

    protected override void PauseScreenDerived()
    {
        m_subtitleCanvasInstance.gameObject.SetActive(false);
    }

    protected override void StopScreenDerived()
    { }

    public TMCManagedVO GetDrivingVO()
    {
        return m_drivingVO;
    }

    public bool IsDrivingCallerInProgress()
    {
        if(m_drivingVO != null)
        {
            return m_drivingVO.IsVOInProgress();
        }
        else if(null != m_drivingMovie)
        {
            // A movie counts as running while it is still loading or while it is playing.
            return !m_drivingMovie.isReadyToPlay || m_drivingMovie.isPlaying;
        }

        return false;
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        if(m_canBePausedByMindspace)
        {
            bool insideMindSpace;
            MindSpaceUIManager.IsInsideMindSpace(out insideMindSpace);

            if(insideMindSpace)
            {
                // Returning early also stops the entry clock, the fades and the trimming until
                // mindspace is left.
                if(m_subtitleCanvasInstance.gameObject.activeSelf)
                {
                    m_subtitleCanvasInstance.gameObject.SetActive(false);
                }
                return;
            }
        }

        // Runs on every update, which also undoes PauseScreenDerived hiding the canvas on the next
        // update outside mindspace.
        if(!m_subtitleCanvasInstance.gameObject.activeSelf)
        {
            m_subtitleCanvasInstance.gameObject.SetActive(true);
        }

        if(m_nextEntry != null)
        {
            m_entryChainElapsedTime += deltaSeconds;

            // At most one entry is shown per update, and only once the clock is strictly past its
            // start time.
            if(m_entryChainElapsedTime > m_nextEntry.m_startTime)
            {
                SetSubtitleText(m_nextEntry);
                m_nextEntry = m_entryIterator.MoveNext() ? m_entryIterator.Current : null;
            }
        }

        // Overflow drops the text up to and including the first newline, one line per update,
        // until it fits; text with no newline stays as it is, since IndexOf gives -1 and
        // Substring(0) keeps it all.
        if(m_subtitleCanvasText.preferredHeight > m_textRectTransform.rect.height)
        {
            int indexOfFirstLineBreak = m_subtitleCanvasText.text.IndexOf('\n');
            m_subtitleCanvasText.text = m_subtitleCanvasText.text.Substring(indexOfFirstLineBreak + 1);
        }

		if(m_inProgress)
		{
			m_fadeInTimer -= deltaSeconds;
			if(m_fadeInTimer > 0.0f)
			{
				// Alpha rises from 0 to 1 over kFadeInDuration; 0.1 seconds left of 0.25 gives
				// 0.6.
				float fadeInRatio = Mathf.Clamp01(1.0f - m_fadeInTimer/kFadeInDuration);
				Color curColor = Color.white;
				curColor.a = fadeInRatio;
                m_subtitleCanvasText.color = curColor;
                m_subtitleBacking.color = curColor;
			}
			else
			{
                m_subtitleCanvasText.color = Color.white;
                m_subtitleBacking.color = Color.white;
			}

            // Recomputed on every update, so the run ends by itself once the entries are used up
            // and the driver stops; EndSubtitles ends it early.
            m_inProgress = (m_nextEntry != null) || IsDrivingCallerInProgress();
        }
        else
        {
            // Counts down from kFadeDuration as initialised, or from the value EndSubtitles set.
            m_fadeTimer -= deltaSeconds;
            if(m_fadeTimer < 0.0f)
            {
                m_subtitleCanvasText.text = string.Empty;
                m_currentSpeaker = string.Empty;
            }
            else
            {
                // Alpha falls linearly, so 1.25 seconds left of 2.5 gives 0.5.
                float fadeRatio = m_fadeTimer/kFadeDuration;
                Color curColor = Color.white;
                curColor.a = fadeRatio;
                m_subtitleCanvasText.color = curColor;
                m_subtitleBacking.color = curColor;
            }
        }
    }

    protected override void OnGUIScreenDerived()
    { }

    public override bool IsScreenFinished()
    {
        return !m_inProgress && (m_fadeTimer < 0.0f);
    }
}
