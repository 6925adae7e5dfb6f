/*
 * PlayMaker action that puts an NPC into a scripted animation state, passing the clip along with
 * its interruptible, gravity and loop flags.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip( "Place an AI in a scripted Animation" )]
    [ActionCategory( "CALRERAGameplay" )]
    public class CALRERAScriptedAnim : TMCSingleShotPlaymakerAction
    {
        [CheckForComponent( typeof( BodyComponent ) )]
        [RequiredField]
        public GameObject           ScriptedAI;
        public AnimationClip        AnimClip;
        public bool                 AnimationInterruptable;
        public bool                 m_applyGravity;
        public bool                 m_loopAnim;

        protected override void DoSingleShotResetDerived()
        {
            ScriptedAI                  =   null;
            AnimClip                    =   null;
            AnimationInterruptable      =   false;
            m_applyGravity              =   false;
            m_loopAnim                  =   false;
        }

        protected override void DoSingleShotActionDerived()
        {
            // The field attribute only requires some BodyComponent; if the object has no
            // BodyComponentNPC, GetComponent yields null and the action has no effect.
            BodyComponentNPC thisNPC = ScriptedAI.GetComponent<BodyComponentNPC>();
            if ( null != thisNPC )
            {
                thisNPC.EnterScriptedState( AnimClip, AnimationInterruptable, m_applyGravity, m_loopAnim );
            }
        }
    }
}
