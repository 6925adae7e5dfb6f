/*
 * PlayMaker action that asks the tutorial manager to attempt presenting one chosen tutorial.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory( "CALRERAGameplay" )]
    [Tooltip( "Trigger a tutorial" )]
    public class CALRERATriggerTutorial : TMCSingleShotPlaymakerAction
    {
        [RequiredField]
        [Tooltip( "Tutorial to Trigger" )]
        public global::TutorialEnum m_tutorialToTrigger;

        protected override void DoSingleShotResetDerived()
        {
            // By default the action fires once and names RecallLife.
            m_TriggerOnce = true;
            m_tutorialToTrigger = global::TutorialEnum.RecallLife;
        }

        protected override void DoSingleShotActionDerived()
        {
            GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation( m_tutorialToTrigger, null, null );
        }
    }
}
