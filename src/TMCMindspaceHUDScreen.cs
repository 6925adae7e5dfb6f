/*
 * A heads-up screen for mind space that registers a tooltip subscreen and a Mindspace reticle
 * subscreen. SetStatusMsg passes a yellow-on-white message with a callout source to the tooltip,
 * but only while the player body is in a cutscene. The screen counts as finished whenever
 * MindSpaceUIManager.IsInsideMindSpace returns false.
 */
using UnityEngine;

[System.Serializable()]
internal class TMCMindspaceHUDScreen : TMCScreen
{
    private TMCTooltipScreen m_tooltipScreen = new TMCTooltipScreen(true, true, true); // This screen handles two kinds of tooltips: ambient (top of screen) and hotspot-activated hints, so use true for both greedy control properties.
    /// <summary>
    /// The reticle type is fixed at construction to the Mindspace variant.
    /// </summary>
    private TMCReticleScreen m_reticleScreen = new TMCReticleScreen(TMCReticleScreen.ReticleType.Mindspace);
 
    public TMCMindspaceHUDScreen() : base(TMCScreenPriority.AmbientInMindspace) { }

    public void SetStatusMsg(string statusMsg, float displayDuration, GameObject calloutSource)
    {
        if (!WorldManager.s_PlayerBody.m_InCutscene)
        {
            return;
        }

        m_tooltipScreen.SetTooltipMsgWithCallout(statusMsg, displayDuration, Color.yellow, Color.white, calloutSource);
    }

    protected override void InitScreenDerived()
    {
        // The subscreens are registered in this order: tooltip first, then reticle.
        RegisterSubscreen(m_tooltipScreen);
        RegisterSubscreen(m_reticleScreen);
    }

    protected override void StartScreenDerived()
    {
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
    }

    protected override void PauseScreenDerived()
    {
    }

    protected override void StopScreenDerived()
    {
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
    }

    protected override void OnGUIScreenDerived()
    {
        if (MapManager.m_DisplayingMap)
        {
            return;
        }
    }

    public override bool IsScreenFinished()
    {
        bool insideMindSpace;
        // Only the return value of IsInsideMindSpace decides the result. The insideMindSpace out
        // value is never read.
        return !MindSpaceUIManager.IsInsideMindSpace(out insideMindSpace);
    }
}
