/*
 * Gives an NPC a timed fire spurt that burns every body within the action's maximum range.
 * DoAction only submits a ranged request to the owning body. The spurt timer, the flame effect,
 * the damage accumulator and the looping audio are set up in OnActionStartDerived.
 * UpdateActionDuringAttack counts the timer down and deals damage each frame until
 * IsActionFinishedDerived reports that the timer has dropped below zero. OnActionEndDerived then
 * stops the effect and the loop and plays a stop cue. Acquiring or unacquiring shows or hides the
 * attachment and FX socket objects.
 */
using UnityEngine;

public class ActionAbilityFireSpurt : ActionAbility
{
	float m_fRangedActionTimer = 0;
	GameObject m_FlameEffectInstance;
	GameObject m_CurFX;

    Transform m_fireAttachedFX = null;
	SECTR_AudioCueInstance m_fireSpurtLoopAudioInstance;

	ActionDataFireSpurt m_ActionDataFireSpurt;

	private float m_damageAccumulator;
	
	public ActionAbilityFireSpurt(ActionDataFireSpurt actionData, BodyComponentNPC owningBody) : base(actionData, owningBody)
	{	
		// The cast reads the base field rather than the argument, so any override chosen by the
		// base constructor is the data that gets used.
		m_ActionDataFireSpurt = m_actionData as ActionDataFireSpurt;
		if (null != m_ActionDataFireSpurt.m_FlameEffect)
		{
			m_FlameEffectInstance = m_ActionDataFireSpurt.m_FlameEffect;
		}
	}

	protected override bool CanStartActionDerived(BodyComponent victimBody)
	{
		// Starting relies only on the base checks for distance, angle and the victim's state.
		return true;
	}
	
	protected override bool WillActionHitDerived(BodyComponent victimBody, bool forStarting)
	{
		LayerMask terrainLayerMask = WorldManager.s_terrainLayerMask;
		RaycastHit rayInfo;
		// Only terrain is passed as blocking, so other bodies in between do not stop the spurt.
		bool hasClearLine = UtilityMethods.HasClearLineFromSelfToBody(m_owningBody, victimBody, out rayInfo, false, terrainLayerMask);
		return hasClearLine;
	}
	
	protected override void DoAction(BodyComponent victimBody)
	{	
		RangedActionRequest actionRequest = new RangedActionRequest(victimBody.gameObject, this);
		m_owningBody.AttemptSpecificBodyAction(actionRequest);
	}

	protected override void OnActionStartDerived()
	{
		m_fRangedActionTimer = m_ActionDataFireSpurt.m_DurationPerSpurt;
		if (null != m_FlameEffectInstance)
		{
			// When the body has no fire spurt socket, the flame is attached to the body center.
			Transform parentBone = null != m_owningBody.m_bodySockets.m_firespurtSocket ? m_owningBody.m_bodySockets.m_firespurtSocket : m_owningBody.m_BodyCenter;
			m_CurFX = FXManager.PlayEffect(parentBone, m_FlameEffectInstance, true);
		}

		m_damageAccumulator = 0.0f;

		// A loop left over from an earlier spurt is stopped so that two loops never play at once.
		if(m_fireSpurtLoopAudioInstance)
		{
			m_fireSpurtLoopAudioInstance.Stop();
		}
		
		TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
		SECTR_AudioSystem.Play(audioConfig.m_fireSpurtStartCue, m_owningBody.transform, Vector3.zero, false);
		m_fireSpurtLoopAudioInstance = SECTR_AudioSystem.Play(audioConfig.m_fireSpurtLoopCue, m_owningBody.transform, Vector3.zero, true);
	}
	
	protected override void OnActionEndDerived()
	{
		if (null != m_CurFX)
		{
			FXManager.StopEffect(m_CurFX);
		}

		if(m_fireSpurtLoopAudioInstance)
		{
			m_fireSpurtLoopAudioInstance.Stop();
		}
		TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
		SECTR_AudioSystem.Play(audioConfig.m_fireSpurtStopCue, m_owningBody.transform, Vector3.zero, false);
	}

	public override void UpdateActionWhileAttached(float fDeltaSeconds)
	{

	}

	public override void UpdateActionDuringAttack(float fDeltaSeconds)
	{
		m_fRangedActionTimer -= fDeltaSeconds;

		BehaviorComCreature creatureBehavior = m_owningBody.GetBehaviorCapabilities(true) as BehaviorComCreature;

		// The attack upgrade adds a flat amount to the base damage per second.
		float damagePerSecond = m_ActionDataFireSpurt.m_DamagePerSecond + creatureBehavior.GetUpgradeContribution(CreatureStatType.Attack);

		// The damage is added up across frames, and the accumulator is reset only when a spurt
		// starts.
		m_damageAccumulator += fDeltaSeconds * damagePerSecond;

		int roundedDamage = UtilityMethods.ExtractIntFromFloat(ref m_damageAccumulator);

		// Damage goes out only on frames where the extracted amount is at least one.
		if (roundedDamage > 0)
		{
			GlobalManagers.GetInstance().m_WorldManager.DamageAllBodiesWithinRange(this, roundedDamage, m_owningBody, DamageType.Fire
				, m_ActionDataFireSpurt.m_impulseStrength, m_ActionDataFireSpurt.m_impulseDuration, m_ActionDataFireSpurt.m_actionRange.m_max, false);
		}
	}

	protected override bool IsActionFinishedDerived()
	{
		// Strictly below zero: with a 2 s duration and 0.5 s frames, the timer goes 1.5, 1, 0.5, 0
		// and then -0.5, so the action finishes after the fifth update.
		return (m_fRangedActionTimer < 0);
	}
	
	protected override void OnActionAbilityAcquiredDerived()
	{
        if (m_owningBody.m_bodySockets.m_firespurtAttachmentSocket)
        {
            m_owningBody.m_bodySockets.m_firespurtAttachmentSocket.gameObject.SetActive(true);
        }
		if (m_owningBody.m_bodySockets.m_firespurtFXSocket)
        {
			// The socket is cached so that unacquiring can hide the same object.
			m_fireAttachedFX = m_owningBody.m_bodySockets.m_firespurtFXSocket;
			m_fireAttachedFX.gameObject.SetActive(true);
		}
	}
	
	protected override void OnActionAbilityUnacquiredDerived()
	{
        if (m_owningBody.m_bodySockets.m_firespurtAttachmentSocket)
        {
			m_owningBody.m_bodySockets.m_firespurtAttachmentSocket.gameObject.SetActive(false);
        }
        if (m_fireAttachedFX)
        {
            m_fireAttachedFX.gameObject.SetActive(false);
		}
	}
}
