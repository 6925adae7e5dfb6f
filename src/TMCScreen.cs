/*
 * Base for screens arranged as a tree: each lifecycle call runs the screen's own derived hook
 * first, then forwards the same call to every registered sub-screen in registration order. A
 * per-screen state goes from OffTheStack to OnTheStackPaused on start, to OnTheStackActive on
 * resume, back to paused on pause, and to OffTheStack on stop. Each transition returns early when
 * the state makes it redundant, so a repeated call does nothing. Resuming an unstarted screen
 * starts it first, and stopping an active one pauses it first, so the derived hooks keep the
 * start, resume, pause, stop order.
 */
using System;
using System.Collections.Generic;

public abstract class TMCScreen
{
    //============================================
    // Data
    //============================================
    [NonSerialized]
    private readonly TMCScreenPriority m_screenPriority;

    [NonSerialized]
    protected TMCScreenManager m_owningManager;

    [NonSerialized]
    private TMCScreenState m_screenState;

    /// <summary>
    /// Filled through RegisterSubscreen, normally from InitScreenDerived; adding during a traversal
    /// invalidates the running enumerator, so its next MoveNext throws.
    /// </summary>
    [NonSerialized]
    private List<TMCScreen> m_subScreens=new List<TMCScreen>();

    /// <summary>
    /// Reassigned at the start of every traversal, so a traversal must finish before another starts
    /// on the same screen.
    /// </summary>
    [NonSerialized]
    private List<TMCScreen>.Enumerator m_subScreenIterator;

    //=============================================
    // TMCScreen
    //=============================================

    protected TMCScreen(TMCScreenPriority screenPriority)
    {
        m_screenPriority = screenPriority;
    }

    abstract protected void InitScreenDerived();
    abstract protected void StartScreenDerived();
    abstract protected void ResumeScreenDerived(TMCScreen previousScreen);
    abstract protected void PauseScreenDerived();
    abstract protected void StopScreenDerived();
    abstract protected void UpdateScreenDerived(float deltaSeconds);
    abstract protected void OnGUIScreenDerived();
    abstract public bool IsScreenFinished();

    protected void RegisterSubscreen(TMCScreen subScreen)
    {
        m_subScreens.Add(subScreen);
    }

    public TMCScreenPriority GetScreenPriority()
    {
        return m_screenPriority;
    }

    public virtual bool IsModal()
    {
        return false;
    }

    public void InitScreen(TMCScreenManager owningManager)
    {
        m_owningManager = owningManager;
        // Cleared before the derived hook, so registrations made by InitScreenDerived replace any
        // made by an earlier init.
        m_subScreens.Clear();
        InitScreenDerived();

        // Sub-screens are initialised after the parent's own hook, with the same manager.
        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            m_subScreenIterator.Current.InitScreen(owningManager);
        }
    }

    public void StartScreen()
    {
        switch (m_screenState)
        {
            case TMCScreenState.OffTheStack:
                break;
            case TMCScreenState.OnTheStackPaused:
            case TMCScreenState.OnTheStackActive:
                return;
        }
        StartScreenDerived();

        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            m_subScreenIterator.Current.StartScreen();
        }
        // Starting leaves the screen paused, not active; only ResumeScreen makes it active.
        m_screenState = TMCScreenState.OnTheStackPaused;
    }

    public void ResumeScreen(TMCScreen previousScreen)
    {
        switch (m_screenState)
        {
            case TMCScreenState.OffTheStack:
                // StartScreen moves the state to OnTheStackPaused, so control then continues into
                // the resume hook as if the screen had been paused.
                StartScreen();
                break;
            case TMCScreenState.OnTheStackPaused:
                break;
            case TMCScreenState.OnTheStackActive:
                return;
        }
        ResumeScreenDerived(previousScreen);

        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            m_subScreenIterator.Current.ResumeScreen(previousScreen);
        }
        m_screenState = TMCScreenState.OnTheStackActive;

    }

    public void PauseScreen()
    {
        switch (m_screenState)
        {
            case TMCScreenState.OffTheStack:
            case TMCScreenState.OnTheStackPaused:
                return;
            case TMCScreenState.OnTheStackActive:
                break;
        }
        PauseScreenDerived();

        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            m_subScreenIterator.Current.PauseScreen();
        }
        m_screenState = TMCScreenState.OnTheStackPaused;
    }

    public void StopScreen()
    {
        switch (m_screenState)
        {
            case TMCScreenState.OffTheStack:
                return;
            case TMCScreenState.OnTheStackPaused:
                break;
            case TMCScreenState.OnTheStackActive:
                // Pausing first means PauseScreenDerived runs before StopScreenDerived, and the
                // state is paused when the stop hook runs.
                PauseScreen();
                break;
        }
        StopScreenDerived();

        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            m_subScreenIterator.Current.StopScreen();
        }
        m_screenState = TMCScreenState.OffTheStack;
    }

    public void UpdateScreen(float deltaSeconds)
    {
        // The parent's own update runs even if its IsScreenFinished returns true; only sub-screens
        // are filtered.
        UpdateScreenDerived(deltaSeconds);

        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            TMCScreen subScreen = m_subScreenIterator.Current;
            // Finished sub-screens stay registered and are merely skipped each frame.
            if (subScreen.IsScreenFinished())
            {
                continue;
            }
            subScreen.UpdateScreen(deltaSeconds);
        }
    }

    public void OnGUIScreen()
    {
        OnGUIScreenDerived();

        m_subScreenIterator = m_subScreens.GetEnumerator();
        while (m_subScreenIterator.MoveNext())
        {
            TMCScreen subScreen = m_subScreenIterator.Current;
            if (subScreen.IsScreenFinished())
            {
                continue;
            }
            subScreen.OnGUIScreen();
        }
    }
    public virtual string GetDebugInfoForScreen()
    {
        // For a screen built with Ambient priority this yields a tab, the type name, " (Ambient)"
        // and a newline.
        return "\t" + GetType().ToString() + " (" + m_screenPriority.ToString() + ")\n";
    }

    public TMCScreenState GetScreenState()
    {
        return m_screenState;
    }
}
