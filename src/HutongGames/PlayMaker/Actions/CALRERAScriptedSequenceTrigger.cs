/*
 * PlayMaker action that runs an assigned scripted sequence, passing through whether it should run
 * in real time.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory( "CALRERAGameplay" )]
    [Tooltip( "Play a scripted sequence" )]
    public class CALRERAScriptedSequenceTrigger : TMCSingleShotPlaymakerAction
    {
        [RequiredField]
        public global::ScriptedSequenceTrigger      ScriptedSequence    =   null;
        [Tooltip( "If true, then this scripted sequence will be immune to being paused during mindspace" )]
        public bool                                 m_realtime;

        protected override void DoSingleShotResetDerived()
        {
            ScriptedSequence = null;
            m_realtime      = false;
        }

        protected override void DoSingleShotActionDerived()
        {
            // A sequence must be assigned; m_realtime goes straight to RunSequence.
            ScriptedSequence.RunSequence( m_realtime );
        }

    }
}
