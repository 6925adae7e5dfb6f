/*
 * PlayMaker action that either plays an effect prefab on a target through FXManager and stores the
 * returned object, or stops the effect already stored.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory( "CALRERAGameplay" )]
    [Tooltip( "Play Effect on a target object" )]
    public class CALRERAPlayEffect : TMCSingleShotPlaymakerAction
    {
        [RequiredField]
        [Tooltip( "Who to play effect on" )]
        public GameObject       target;
        [Tooltip( "Effect to play" )]
        public GameObject       effect;

        [Tooltip( "Store effect to stop it" )]
        [UIHint( UIHint.Variable )]
        public FsmGameObject    storeEffectObject;
        /// <summary>
        /// When true, the play branch is skipped and the object in storeEffectObject is stopped;
        /// with nothing stored, the action does nothing.
        /// </summary>
        public bool             StopStoredEffect;

        /// <summary>
        /// Reset leaves storeEffectObject as it is, so a stored effect can still be stopped later.
        /// </summary>
        protected override void DoSingleShotResetDerived()
        {
            target          = null;
            effect          = null;
            StopStoredEffect= false;
        }

        protected override void DoSingleShotActionDerived()
        {
            if ( null != target && null != effect && !StopStoredEffect )
            {
                storeEffectObject.Value = FXManager.PlayEffect( target, effect );
            }
            else if ( StopStoredEffect && null != storeEffectObject.Value )
            {
                FXManager.StopEffect( storeEffectObject.Value );
            }
        }
    }
}
