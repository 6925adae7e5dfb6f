/*
 * Base for PlayMaker actions that run derived work at most once per state entry. OnEnter queues
 * the work unless a save is being restored, and whichever of OnUpdate or OnExit sees the queue
 * first runs it. With m_TriggerOnce set, only the first run after Reset reaches the derived
 * action.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory( "CALRERAGameplay" )]
    public abstract class TMCSingleShotPlaymakerAction : FsmStateAction
    {
        [Tooltip( "In case you only want this to happen once" )]
        public bool m_TriggerOnce        = false;

        private bool m_hasBeenTriggered  = false;
        private bool m_actionPending     = false;

        protected abstract void DoSingleShotResetDerived();
        protected abstract void DoSingleShotActionDerived();

        public override void Reset()
        {
            m_TriggerOnce       = false;
            m_hasBeenTriggered  = false;
            m_actionPending     = false;

            DoSingleShotResetDerived();
        }

        public override void OnEnter()
        {
            if( !GlobalManagers.GetInstance().m_SaveLoadManager.IsRestoringSceneFromSaveFile() )
            {
                m_actionPending = true;
            }
        }

        public override void OnUpdate()
        {
            if( m_actionPending )
            {
                DoSingleShotAction();
            }

            // Finish is called on the first update whether or not anything was queued, so the
            // action always ends after one frame.
            Finish();
        }

        public override void OnExit()
        {
            if ( m_actionPending )
            {
                DoSingleShotAction();
            }
        }

        private void DoSingleShotAction()
        {
            // The queue flag is cleared before the once-only check, so a skipped run still uses it
            // up and OnExit cannot retry it.
            m_actionPending = false;

            if ( m_TriggerOnce && m_hasBeenTriggered ) { return; }
            m_hasBeenTriggered = true;

            DoSingleShotActionDerived();
        }
    }
}
