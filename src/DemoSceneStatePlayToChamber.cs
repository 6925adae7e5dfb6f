/*
 * Drives the stretch of the demo where the player and companions head for the chamber. Entry can
 * first play a scripted outro, then starts the presentation: windowed mode, edit lockdown with
 * demo music and the intro mocap, whose completion callback gives both companions new homes. Each
 * tick then either drops to the fix-demo state when combat or a visible guard breaks the run, or
 * hands off to the play-to-baby state once the chamber is reached and the companion is near her
 * new home.
 */
using System;
using UnityEngine;


[Serializable]
public class DemoSceneStatePlayToChamber : DemoSceneState
{
    public class Request : FSMStateRequest
    {
        /// <summary>
        /// When true, entry plays the super-cut outro action and holds back the presentation until
        /// that action finishes.
        /// </summary>
        public readonly bool m_doSuperCutOutro;


        public Request( bool doSuperCutOutro )
            : base( typeof( DemoSceneStatePlayToChamber ) )
        {
            m_doSuperCutOutro = doSuperCutOutro;
        }
    }


    public DemoSceneStatePlayToChamber()
    {
    }


    public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
    {
        // (entering mode presuppose determination of following the player)
        m_owningDemo.m_mazeEvelynBrain.SetFollowAlly( true );

        // The request must be this state's Request; any other type casts to null and the field
        // read below throws.
        Request castedRequest = stateRequest as Request;
        if ( castedRequest.m_doSuperCutOutro )
        {
            // The started callback plays the backing audio at the origin and the finished callback
            // calls BeginDemoPresentation, so on this branch the presentation begins only after
            // the outro ends, with firing locked down meanwhile.
            TMCNarrativeThreadManager threadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
            // kinda non-standard, he "starts" before the mocap, actually! Really just meaning when I should like stop fire etc.
            threadManager.PlayNarrativeAction( m_owningDemo.m_scriptedThread, m_owningDemo.m_IshSuperCutOutro, null, OnSuperCutOutroStarted, OnSuperCutOutroFinished );


            // and make sure firing is suppressed during this time:
            m_owningDemo.DoEditLockdown( true, null, true );
        }
        else
        {
            BeginDemoPresentation();
        }
    }


    private void OnSuperCutOutroStarted()
    {
        SECTR_AudioSystem.Play( m_owningDemo.m_ishSuperCutOutroBacking, Vector3.zero, false );
    }


    private void OnSuperCutOutroFinished( TMCNarrativeAction actionThatFinished )
    {
        BeginDemoPresentation();
    }


    private void BeginDemoPresentation()
    {
        // now safe to enter windowed mode and do parts that would have appeared wrong after the outro.
        m_owningDemo.EnterWindowedMode();
        m_owningDemo.DoEditLockdown( true, m_owningDemo.m_demoMusic, true );

        // Starting the intro mocap registers OnMazeStartWalking as its completion callback, which
        // is where the companions get their new homes.
        m_owningDemo.m_mocapSceneIntroIntoCharacter.StartScene( OnMazeStartWalking, true, false, false );
    }


    private void OnMazeStartWalking( MocapSceneNotifies mocapScene, bool wasSkipped )
    {
        // From here this brain's home follows the hero object, and the companion's home becomes
        // the chamber pause point that IsNearHome in TickState measures against.
        m_owningDemo.m_ishGuilderBrain.m_home = m_owningDemo.m_demoHero.gameObject;
        // maze is prepping to reunite with the player.
        m_owningDemo.m_mazeEvelynBrain.m_home = m_owningDemo.m_chamberPause;

        // Undoes the follow-ally setting made on entry.
        m_owningDemo.m_mazeEvelynBrain.SetFollowAlly( false );

        // ok, NOW (hopefully)
        m_owningDemo.SetMocapToSynchronize( m_owningDemo.m_mocapSceneIntroIntoCharacter, 0.0f, 1.0f );
    }


    public override void TickState( float fDeltaSeconds )
    {
        // Breakage is checked before progress, so a combat or guard problem on the same tick as
        // arrival still goes to the fix-demo state.
        if ( IsAnythingBreakingTheDemo( m_owningDemo.m_hasReachedTheChamber ) )
        {
            m_owningDemo.m_demoSceneFSM.RequestStateChange( new DemoSceneStateFixDemo.Request() );
        }
        else
        {
            if ( m_owningDemo.m_hasReachedTheChamber
            && m_owningDemo.m_mazeEvelynBrain.IsNearHome() )
            {
                // false makes PlayToBaby skip its windowed-mode, resume-scene and lockdown setup,
                // since this path has already done those steps.
                m_owningDemo.m_demoSceneFSM.RequestStateChange( new DemoSceneStatePlayToBaby.Request( false ) );
            }
        }
    }


    public override void OnExitState( FSMStateRequest pendingStateRequest )
    {
    }


    /// <summary>
    /// True if either companion brain is in combat; otherwise returns whatever the guard visibility
    /// check gives for the chamber flag.
    /// </summary>
    private bool IsAnythingBreakingTheDemo( bool hasReachedChamberEntrance )
    {
        if ( m_owningDemo.m_mazeEvelynBrain.IsInCombat() )
        {
            return true;
        }


        if ( m_owningDemo.m_ishGuilderBrain.IsInCombat() )
        {
            return true;
        }


        return m_owningDemo.IsAnyGuardBreakingTheDemoThatIshCanSee( hasReachedChamberEntrance );
    }


    public override string GetDemoStateDebugInfo()
    {
        string s = "\tHasReachedTheChamber: " + m_owningDemo.m_hasReachedTheChamber + "\n";

        return s;
    }
}
