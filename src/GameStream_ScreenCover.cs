/*
 * Runs the full-screen cover shown around a game stream, driving the texts and the Animator and
 * handing control back to the shipping game. IconClicked shows the canvas with every text hidden
 * and plays the open clip. TextOn fills in and shows the title texts, and FadeCover plays the fade
 * clip. CoverActive and EndFade hand control to m_shippingGame's intro and level steps. ExitStream
 * shows the ended message and plays the close clip, and CloseCanvas hides everything again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStream_ScreenCover : MonoBehaviour
{
    public TMCFinalShippingGame m_shippingGame;
    public Animator m_anim;
    public Text m_streamText;
    public Text m_gameTitleText;
    public Text m_codaNameText;
    public Text m_streamEndedText;

    public Canvas m_canvas;

    /// <summary>
    /// All four texts are hidden first so that none shows until TextOn runs.
    /// </summary>
    public  void IconClicked ()
    {
        m_canvas.enabled = true;
        m_streamText.enabled = false;
        m_gameTitleText.enabled = false;
        m_codaNameText.enabled = false;
        m_streamEndedText.enabled = false;

        m_anim.Play("CodaStream_Open");
    }

    public void CoverActive()
    {
        m_shippingGame.CodaStreamIntro();
    }

    public void TextOn ()
    {
        // Needs m_shippingGame.m_LevelLayoutControl to be assigned by the time this runs, because
        // the title is read from its layout.
        string gameTitle = m_shippingGame.m_LevelLayoutControl.m_layoutGameTitle;
        // The title text takes two lines: the layout's game title, then the localized episode
        // label.
        string gameTitle2 = gameTitle + "\n" + UtilityMethods.GetLocalizedString("EPISODE_1");
        m_streamText.text = UtilityMethods.GetLocalizedString("NOW_STREAMING");      
        m_gameTitleText.text = gameTitle2;

        m_streamText.enabled = true;
        m_gameTitleText.enabled = true;
        m_codaNameText.enabled = true;
    }

    public void FadeCover ()
    {
        m_anim.Play("CodaStream_Fade");
    }

    public void EndFade ()
    {
        m_shippingGame.CodaStreamLevel();
    }

    public void CloseCanvas ()
    {
        m_streamText.enabled = false;
        m_gameTitleText.enabled = false;
        m_codaNameText.enabled = false;
        m_streamEndedText.enabled = false;
        m_canvas.enabled = false;
    }

    /// <summary>
    /// m_streamText and m_gameTitleText are left as they are, so only the name and the ended
    /// message are switched on here.
    /// </summary>
    public void ExitStream ()
    {
        m_codaNameText.enabled = true;
        m_streamEndedText.enabled = true;
        m_streamEndedText.text = UtilityMethods.GetLocalizedString("STREAM_ENDED");
        m_canvas.enabled = true;
        m_anim.Play("CodaStream_Close");
    }
}
