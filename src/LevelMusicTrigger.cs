/*
 * Defines a placeable music trigger that plays its SECTR audio cue through the VO manager. It
 * fires when an object tagged DemoHero enters its trigger collider or when a body frobs it.
 * OnGameStartDerived and OnGameEndDerived switch an in-progress flag, which decides whether firing
 * also reports music-changed excitement. They also hide the renderer during play and show it again
 * afterwards. The song title is localized on demand and cached until the current language changes.
 */
using UnityEngine;

public class LevelMusicTrigger : PlaceableLevelObject
{
    [Tooltip("LOCALIZED Tag for the song title displayed when user selects the song from the palette")]
    [SerializeField] private string m_songTitle;
    [Tooltip("How many dimes do ya gotta put in this jukebox, daddy-o?")]
    [SerializeField] private int m_musicLifeCost = 10;
    [Tooltip("Song associated with this trigger")]
    [SerializeField] private SECTR_AudioCue m_song;

    /// <summary>
    /// Latch so that music and excitement fire only once between resets; OnGameStart and OnGameEnd
    /// clear it, so each test play starts unlatched.
    /// </summary>
    [System.NonSerialized] private bool triggered = false;
    /// <summary>
    /// Cached localized title. An empty string means the title has not been localized yet.
    /// </summary>
    [System.NonSerialized] private string m_localizedSongTitle = string.Empty;
    /// <summary>
    /// Language the cached title was built for; EnsureLocalizedSongTitle compares it with the
    /// current language.
    /// </summary>
    [System.NonSerialized] private SupportedLanguage m_currentLocalizedLanguage;
    /// <summary>
    /// True only between OnGameStartDerived and OnGameEndDerived; TriggerSong checks it before
    /// passing in excitement.
    /// </summary>
    [System.NonSerialized] private bool m_gameInProgress = false;

    protected override void AwakePlaceableDerived()
    {
    }

	protected override void StartPlaceableDerived()
	{
    }

    protected override GameObject PlayLayerSelectedFX(TMCUserContentPalette cp)
    {
        return FXManager.PlayEffect(gameObject, cp.m_musicLayerSelect.gameObject);
    }

    protected override GameObject PlayLayerUnSelectedFX(TMCUserContentPalette cp)
    {
        return FXManager.PlayEffect(gameObject, cp.m_musicLayerUnselect.gameObject);
    }

    public override int GetPlacementCost()
    {
        return m_musicLifeCost;
    }

    private void EnsureLocalizedSongTitle()
    {
        SupportedLanguage languageEnum = GlobalManagers.GetInstance().GetCurrentLanguageEnum();
        // The cache counts as valid only if it is non-empty and matches the current language. If
        // the lookup returns an empty string, the lookup is repeated on every call.
        if (m_localizedSongTitle.Length > 0 && languageEnum == m_currentLocalizedLanguage)
        {
            return;
        }

        m_currentLocalizedLanguage = languageEnum;
        m_localizedSongTitle = UtilityMethods.GetLocalizedString(m_songTitle);
    }

    public string GetLocalizedSongTitle()
    {
        EnsureLocalizedSongTitle();
        return m_localizedSongTitle;
    }

    void OnTriggerEnter(Collider other)
    {
        // Only colliders tagged DemoHero trigger the song; any other object entering is ignored.
        if (other.tag.Equals("DemoHero"))
        {
            TriggerSong();
        }
    }

    public void TriggerSong()
    {
        if (!triggered)
        {
            GlobalManagers managers = GlobalManagers.GetInstance();
            managers.m_VOManager.PlayMusic(m_song);
            triggered = true;

            // Firing outside a game, such as in the editor, still plays the song and sets the
            // latch but reports no excitement.
            if (m_gameInProgress)
            {
                TMCFinalShippingGame game = managers.GetFinalShippingGame();
                game.PassInExcitement(game.m_ExcitementValues.m_musicChanged);
            }
        }
    }

    public void PlaySong()
    {
        // Plays the cue with no latch check and no excitement, so each call plays it again.
        GlobalManagers.GetInstance().m_VOManager.PlayMusic(m_song);
    }

    public override void OnInterestedFrob(BodyComponent frobber)
    {
        if (!triggered)
        {
            TriggerSong();
        }
    }

    protected override void OnGameStartDerived(TMCFinalShippingGame finalShippingGame)
    {
        m_gameInProgress = true;
        triggered = false;
        // The trigger is hidden while the game runs and shown again in OnGameEndDerived.
        renderer.enabled = false;
    }

    protected override void OnGameEndDerived(TMCFinalShippingGame finalShippingGame)
    {
        m_gameInProgress = false;
        renderer.enabled = true;
        triggered = false;
    }

    protected override void SaveComponentDerived(ES2Writer activeWriter, string savedInstanceID)
    {
    }

    protected override void PreLoadComponentDerived()
    {
    }

    protected override void LoadComponentDerived(ES2Reader activeReader, string savedInstanceID)
    {
    }

    protected override void PostLoadComponentDerived()
    {
    }
}
