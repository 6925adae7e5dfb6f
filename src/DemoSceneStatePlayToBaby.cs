using System;
using UnityEngine;


[Serializable]
public class DemoSceneStatePlayToBaby : DemoSceneState
{
    public class Request : FSMStateRequest
    {
        public readonly bool m_afterTechnicalDifficulties;


        public Request( bool afterTechnicalDifficulties = true )
            : base( typeof( DemoSceneStatePlayToBaby ) )
        {
            m_afterTechnicalDifficulties = afterTechnicalDifficulties;
        }
    }


    private enum PlayToBabySubStates
    {
        WalkingTowardsChamber,
        ToTheBaby,
        OutsideDoor,
    }


    private PlayToBabySubStates m_playToBabySubState;


    public DemoSceneStatePlayToBaby()
    {
    }


    public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
    {
        // The cast is not checked, so a request of another type leaves this null and the next line
        // throws.
        Request castedRequest = stateRequest as Request;


        // Only the re-entry from the second edit window passes true; the first pass from the
        // chamber state has already set up windowed mode, lockdown and music.
        if ( castedRequest.m_afterTechnicalDifficulties )
        {
            m_owningDemo.EnterWindowedMode();
            m_owningDemo.m_mocapSceneIshResumeDemo.StartScene( null, true, false, false );
            m_owningDemo.DoEditLockdown( true, m_owningDemo.m_demoMusic, true );
            // don't need to unsynchronize later- this mocap scene is one usage, functionally.
            m_owningDemo.SetMocapToSynchronize( m_owningDemo.m_mocapSceneIshResumeDemo, 1.0f, 1.0f );
        }


        // Every entry starts at the first sub-state, so a re-entry replays the walk even if an
        // earlier pass got further.
        m_playToBabySubState = PlayToBabySubStates.WalkingTowardsChamber;
        m_owningDemo.m_demoHero.m_juggernaut = false;
    }


    private void AfterIshDoneResumingDemo( TMCNarrativeAction actionThatFinished )
    {
    }


    /// <summary>
    /// Each tick acts on one sub-state only; OutsideDoor waits for the mocap callback to move on to
    /// ToTheBaby.
    /// </summary>
    public override void TickState( float fDeltaSeconds )
    {
        switch ( m_playToBabySubState )
        {
            case PlayToBabySubStates.WalkingTowardsChamber:
                UpdateWalkingTowardsChamber();
                break;
            case PlayToBabySubStates.ToTheBaby:
                // Once at the baby, breaking the demo ends it in the conclusion state; otherwise
                // the baby keeps being aggroed every tick.
                if ( m_owningDemo.IsBabyBreakingTheDemo() )
                {
                    m_owningDemo.m_demoSceneFSM.RequestStateChange( new DemoSceneStateConclusion.Request() );
                }
                else
                {
                    m_owningDemo.AggroTheBaby();
                }
                break;
            case PlayToBabySubStates.OutsideDoor:
                // no-op, shortly will be waiting for mocap finish.
                break;
        }
    }


    /// <summary>
    /// Checks run in order and any one can hold the walk for this tick; breaking the demo is tested
    /// first so that a failure is never hidden behind VO or combat.
    /// </summary>
    private void UpdateWalkingTowardsChamber()
    {
        TMCVOManager vOManager = GlobalManagers.GetInstance().m_VOManager;


        // special candidate for total failure!
        if ( m_owningDemo.IsBabyBreakingTheDemo() )
        {
            // fail!!
            m_owningDemo.m_demoSceneFSM.RequestStateChange( new DemoSceneStateConclusion.Request() );
            return;
        }


        // if there's any VO currently, all waiting:
        if ( vOManager.IsAnyVOInProgress( true ) )
        {
            return;
        }


        // btw, these are all approximate ending conditions, because wouldn't want to check gliders *exactly* but we don't want to trigger like mid-fall or anything.
        if ( m_owningDemo.m_mazeEvelynBrain.IsInCombat() )
        {
            return;
        }


        // Evelyn must have left formation and reached home before the scene outside the chamber
        // starts.
        GameObject followTarget;
        if ( m_owningDemo.m_mazeEvelynBrain.IsInFormation( out followTarget ) )
        {
            return;
        }


        if ( !m_owningDemo.m_mazeEvelynBrain.IsNearHome() )
        {
            return;
        }

        
        // ok now we got here: -- end this, stage next area and move on!
        m_owningDemo.m_mocapSceneOutsideChamber.StartScene( AfterPauseBeforeBedchamber, true, false, false );

        // not going to completely unsync gliders yet - need it right at transition.
        m_owningDemo.SetMocapToSynchronize( m_owningDemo.m_mocapSceneOutsideChamber, 1.0f, 0.0f );

        // Switching sub-state here stops this check from running again and starting the scene
        // twice.
        m_playToBabySubState = PlayToBabySubStates.OutsideDoor;
    }


    /// <summary>
    /// Runs when the outside-chamber mocap ends, skipped or not, so the doors and trigger always
    /// open.
    /// </summary>
    private void AfterPauseBeforeBedchamber( MocapSceneNotifies mocapScene, bool wasSkipped )
    {
        m_owningDemo.m_babyTrigger.SetActive( true );
        m_owningDemo.m_door1.OpenDoor();
        m_owningDemo.m_door2.OpenDoor();


        // OK make Guilder and Evelyn prefer the player's position now, instead of coming back to r&d.
        m_owningDemo.m_ishGuilderBrain.m_home = m_owningDemo.m_demoHero.gameObject;
        // currently set *from* baby trigger, not from the destination point.
        m_owningDemo.m_mazeEvelynBrain.m_home = m_owningDemo.m_babyTrigger;


        
        // Reverses the earlier 1.0/0.0 weights on the same scene, now at the transition.
        m_owningDemo.SetMocapToSynchronize( m_owningDemo.m_mocapSceneOutsideChamber, 0.0f, 1.0f );
        // start babylair music

        GlobalManagers.GetInstance().m_VOManager.PlayMusic( m_owningDemo.m_babyMusic );

        m_playToBabySubState = PlayToBabySubStates.ToTheBaby;
    }


    public override void OnExitState( FSMStateRequest pendingStateRequest )
    {
    }


    /// <summary>
    /// Shows the current sub-state as one tab-indented line.
    /// </summary>
    public override string GetDemoStateDebugInfo()
    {
        return "\t" + m_playToBabySubState.ToString() + "\n";
    }
}
