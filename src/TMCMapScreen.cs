/*
 * A map screen that hosts a targeted-info subscreen and stays open until it is released. The Show
 * methods forward creature or well data to the subscreen. Resuming sets the block, and
 * ReleaseBlocker lets IsScreenFinished report completion.
 */
using System;
using UnityEngine;

public class TMCMapScreen : TMCScreen
{
    /// <summary>
    /// The info subscreen is created here and handed to the base class in InitScreenDerived.
    /// </summary>
    private TMCTargetedBodyInfoScreen m_targetBodyInfoScreen = new TMCTargetedBodyInfoScreen(true);
    [NonSerialized]
    private bool m_continueBlocking;

    public TMCMapScreen() : base(TMCScreenPriority.Map) { }

    public void ShowMapCreatureInfo(BodyComponent targetedBody, string creatureLabel, Vector3 targetScreenPointFromMap)
    {
        m_targetBodyInfoScreen.SetMapCreatureInfo(targetedBody, creatureLabel, targetScreenPointFromMap);
    }

    public void ShowMapWellInfo(WellObjectScript well, string wellLabel, Vector3 targetScreenPointFromMap)
    {
        m_targetBodyInfoScreen.SetMapWellInfo(well, wellLabel, targetScreenPointFromMap);
    }

    protected override void InitScreenDerived()
    {
        RegisterSubscreen(m_targetBodyInfoScreen);
    }

    protected override void StartScreenDerived()
    {
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        // Every resume sets the block again, so the screen counts as unfinished until
        // ReleaseBlocker is called after that resume.
        m_continueBlocking = true;
    }

    public void ReleaseBlocker()
    {
        // If this runs before a resume, the next resume undoes it.
        m_continueBlocking = false;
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
        // Before the first resume the field is false, so the screen reports that it is finished.
        return !m_continueBlocking;
    }
}
