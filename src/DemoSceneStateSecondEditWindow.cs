/*
 * Runs the second edit window. Entry plays a scripted narrative action, then the state waits for
 * the hero to go idle before lifting the edit lockdown with montage music. After that, each tick
 * polls for the demo start, which needs voice-over to be finished, the player outside mind space
 * and the baby combat-ready. At that point inspection is switched off and the play-to-baby state
 * is requested, and leaving the state locks editing again with no music.
 */
using System;
using UnityEngine;


[Serializable]
public class DemoSceneStateSecondEditWindow : DemoSceneState
{
    public class Request : FSMStateRequest
    {
        public Request()
            : base( typeof( DemoSceneStateSecondEditWindow ) )
        {
        }
    }


    private enum SecondEditSubStates
    {
        WaitingForAttacksToSubside,
        WaitForBigThinking,
    }


    private SecondEditSubStates m_secondEditSubState;


    public DemoSceneStateSecondEditWindow()
    {
    }


    public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
    {
        {
            TMCNarrativeThreadManager threadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
            // No callbacks are given, so progress comes from polling in TickState rather than from
            // this action finishing.
            threadManager.PlayNarrativeAction( m_owningDemo.m_scriptedThread, m_owningDemo.m_proThinkBigger, null, null, null );
        }
        // ok no need to enter windowed mode, never leave it lol
        // also won't get to re-lock down demo music - last time it's going to happen (at least this session)


        m_secondEditSubState = SecondEditSubStates.WaitingForAttacksToSubside;
    }


    public override void TickState( float fDeltaSeconds )
    {
        switch ( m_secondEditSubState )
        {
            case SecondEditSubStates.WaitingForAttacksToSubside:
                // The lockdown stays on until the hero is idle, so any attacks in progress finish
                // first.
                if ( m_owningDemo.m_demoHero.IsIdle() )
                {
                    // well, now we'll let you do something.
                    m_owningDemo.DoEditLockdown( false, m_owningDemo.m_safetyMontageMusic, true );

                    m_secondEditSubState = SecondEditSubStates.WaitForBigThinking;
                }
                break;
            case SecondEditSubStates.WaitForBigThinking:
                // The bool result is ignored here; the state change request made inside is what
                // moves the demo on.
                CheckForDemoStart();
                break;
        }
    }


    public override void OnExitState( FSMStateRequest pendingStateRequest )
    {
        {
            // Locks editing again whichever state comes next, passing no music.
            m_owningDemo.DoEditLockdown( true, null, true );
        }

    }


    private bool CheckForDemoStart()
    {
        TMCVOManager vOManager = GlobalManagers.GetInstance().m_VOManager;

        if ( vOManager.IsAnyVOInProgress( true ) )
        {
            return false;
        }


        bool wasEmbarkment;
        // Both conditions must hold on the same tick; the out value is not read.
        bool startDemo = !MindSpaceUIManager.IsInsideMindSpace( out wasEmbarkment ) && m_owningDemo.IsBabyCombatReady();

        if ( startDemo )
        {
            // This is a static field, so it stays off until something sets it again.
            DemoSceneControl.s_inspectionIsAllowed = false;


            // true makes PlayToBaby enter windowed mode, start the resume mocap and lock editing
            // again with the demo music.
            m_owningDemo.m_demoSceneFSM.RequestStateChange( new DemoSceneStatePlayToBaby.Request( true ) );
        }


        return startDemo;
    }


    public override string GetDemoStateDebugInfo()
    {
        return "\t" + m_secondEditSubState.ToString() + "\n";
    }
}
