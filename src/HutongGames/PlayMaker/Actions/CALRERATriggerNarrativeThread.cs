/*
 * PlayMaker action that plays one action from a narrative thread through the narrative thread
 * manager, either a chosen action or the thread's next unplayed one.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip( "Trigger an action within a narrative thread" )]
    [ActionCategory( "CALRERAGameplay" )]
    public class CALRERATriggerNarrativeThread : TMCSingleShotPlaymakerAction
    {
        [RequiredField]
        [SerializeField]
        [Tooltip( "Narrative thread to trigger" )]
        public TMCNarrativeThread   m_narrativeThreadReference;

        [SerializeField]
        [Tooltip( "If empty, then play the next action in the thread. Otherwise, play this specific action" )]
        public TMCNarrativeAction   m_specificNarrativeAction;

        protected override void DoSingleShotResetDerived()
        {
            // Reset sets the inherited m_TriggerOnce so the action fires once by default.
            m_TriggerOnce               = true;
            m_narrativeThreadReference  = null;
            m_specificNarrativeAction   = null;
        }

        protected override void DoSingleShotActionDerived()
        {
            GlobalManagers globalManagers = GlobalManagers.GetInstance();
            TMCNarrativeAction actionToPlay = m_specificNarrativeAction;

            // Load the next track whose flag is not set if an action is not specified.
            if ( null == actionToPlay ) { actionToPlay = globalManagers.m_narrativeThreadManager.GetNextUnplayedActionPrefab( m_narrativeThreadReference ); }

            // Play the action.
            globalManagers.m_narrativeThreadManager.PlayNarrativeAction( m_narrativeThreadReference, actionToPlay, Owner, null, null );
        }
    }
}
