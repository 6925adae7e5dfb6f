/*
 * Holds its stack slot at the priority passed in until it is released. Resuming the screen sets
 * the blocking flag, ReleaseBlocker clears it, and the screen reports finished only while the flag
 * is clear.
 */
using UnityEngine;

using System;


class TMCStackBlockerScreen : TMCScreen
{
    [NonSerialized]
    private bool m_continueBlocking = false;

    public TMCStackBlockerScreen(TMCScreenPriority priorityToBlockAt) : base(priorityToBlockAt)
    {}

    protected override void InitScreenDerived()
    { }

    protected override void StartScreenDerived()
    { }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        // A release made before the screen resumes is undone here.
        m_continueBlocking = true;
    }

    public void ReleaseBlocker()
    {
        m_continueBlocking = false;
    }

    protected override void PauseScreenDerived()
    { }

    protected override void StopScreenDerived()
    { }

    protected override void UpdateScreenDerived(float deltaSeconds)
    { }

    protected override void OnGUIScreenDerived()
    { }

    public override bool IsScreenFinished()
    {
        return !m_continueBlocking;
    }
}
