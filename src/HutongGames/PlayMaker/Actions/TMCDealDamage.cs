/*
 * Applies a fixed amount and type of damage to the BodyComponent on the victim, which defaults to
 * the FSM owner, and optionally credits an NPC perpetrator.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Deal Damage to the BodyComponent attached to the owning GameObject")]
    [ActionCategory("TMCGameplay")]
    public class TMCDealDamage : TMCSingleShotPlaymakerAction
    {
		[RequiredField]
		[CheckForComponent(typeof(BodyComponent))]
        public FsmOwnerDefault victim;
		
		[CheckForComponent(typeof(BodyComponent))]
		//kind of confusing. damage is dealt by perpetrator to victim.
        public GameObject perpetrator;

        [Tooltip("How much hurt to give")]
        public int damageAmount = 0;

        [Tooltip("What kind of hurt is it?")]
        public DamageType damageType = DamageType.Scripted;

        protected override void DoSingleShotResetDerived()
        {
            victim = null;
            perpetrator = null;
            damageAmount = 0;
            damageType = DamageType.Scripted;
        }

        protected override void DoSingleShotActionDerived()
        {
            // GetOwnerDefaultTarget resolves the field either to the owner or to the object picked
            // in the inspector. If that object has no BodyComponent, nothing happens.
            GameObject victimObj = Fsm.GetOwnerDefaultTarget(victim);
            BodyComponent victimBody = victimObj.GetComponent<BodyComponent>();

            if (null != victimBody)
            {
                BodyComponentNPC perpetratorBodyNPC = null;
                if (null != perpetrator)
                {
                    // Only an NPC body can be credited. A perpetrator without BodyComponentNPC, a
                    // player for example, is passed as null, exactly as if no perpetrator were
                    // set.
                    perpetratorBodyNPC = perpetrator.GetComponent<BodyComponentNPC>();
                }
                victimBody.TakeDamage(damageAmount, perpetratorBodyNPC, damageType);
            }
        }
	}
}
