/*
 * Ambient-priority HUD screen that owns five subscreens (targeted body info, scrolling info,
 * affordance info, tooltip and reticle), hands each to the base class at init, and forwards
 * callers' messages to the matching one. Its own lifecycle and update hooks are empty, so all
 * per-frame work happens in the subscreens. IsScreenFinished always returns false, so this screen
 * never ends itself.
 */
using UnityEngine;
using System;


[Serializable]
class TMCOutsideHUDScreen : TMCScreen
{
    private TMCTargetedBodyInfoScreen m_targetBodyInfoScreen = new TMCTargetedBodyInfoScreen(false);
    private TMCScrollingInfoScreen m_infoScreen = new TMCScrollingInfoScreen();
    private TMCAffordanceInfoScreen m_affordanceInfoScreen = new TMCAffordanceInfoScreen();
    private TMCTooltipScreen m_tooltipScreen = new TMCTooltipScreen(false, true, false);
    private TMCReticleScreen m_reticleScreen = new TMCReticleScreen(TMCReticleScreen.ReticleType.Outside);
    public TMCOutsideHUDScreen() : base(TMCScreenPriority.Ambient)
    {
    }

    public void SetStatusMsg(string statusMsg, float displayDuration, GameObject calloutSource)
    {
        // Passes yellow and white in the argument positions that SetStatusMsgWithCustomColors
        // fills with its tooltip and pulse colours, and ties the tooltip to calloutSource.
        m_tooltipScreen.SetTooltipMsgWithCallout(statusMsg, displayDuration, Color.yellow, Color.white, calloutSource);
    }

    public void SetStatusMsgWithCustomColors(string statusMsg, float displayDuration, Color tooltipColor, Color tooltipPulseColor)
    {
        // Passes null where SetStatusMsg passes a callout source, so these messages have no source
        // object.
        m_tooltipScreen.SetTooltipMsgWithCallout(statusMsg, displayDuration, tooltipColor, tooltipPulseColor, null);
    }

    public void QueueInfo(string infoMsg)
    {
        // With the notifications option off, the message is dropped, not held for later.
        if (!GlobalManagers.GetInstance().m_options.m_notifications)
            return;

        m_infoScreen.QueueInfo(infoMsg);
    }

    public void ShowBodyInfo(BodyComponent targetedBody, string creatureName)
    {
        // The middle argument is always an empty string here.
        m_targetBodyInfoScreen.SetBodyInfo(targetedBody, string.Empty, creatureName);
    }

    protected override void InitScreenDerived()
    {
        // The subscreens are built by the field initializers at construction; this only registers
        // each of the five with the base class.
        RegisterSubscreen(m_targetBodyInfoScreen);
        RegisterSubscreen(m_infoScreen);
        RegisterSubscreen(m_affordanceInfoScreen);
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
    }

    public override bool IsScreenFinished()
    {
        // Returns a constant false, so the HUD never reports itself done.
        return false;
    }
}
