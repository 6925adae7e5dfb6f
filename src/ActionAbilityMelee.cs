using UnityEngine;

/// <summary>
/// Melee strike. When the data has a tentacle beam, it is drawn as line-renderer tentacles, one per
/// body tentacle socket.
/// </summary>
public class ActionAbilityMelee : ActionAbility
{
	const int kNumTentacleVerts = 15;

	/// <summary>
	/// This holds until the action starts; afterwards it comes from the data or from the animation
	/// clip length.
	/// </summary>
	float m_meleeDuration = 0.5f;
	float m_meleeTimer = 0;
	bool m_meleeDurationConfirmed = false;
	bool m_hasDamageHappenedYet = false;

	BodyComponent m_victimBody;
	GameObject CurFX;

	ActionDataMelee m_ActionDataMelee;

	Transform[] m_tentacleSockets;	// The sockets they sprout from
	int m_numTentacles = 4;
	float m_tentacleReveal = 0f;	// 0...1 how much are the tentacles out of their sockets?
	Vector3 m_tentacleForward = Vector3.zero;	// Tentacles will be attempting to stab in this dir

	LineRenderer[] m_tentacleLines;	// Where the actual tentacles are drawn
	float[] m_tentacleProgressTimers; // How much time have they spent attacking/retracting?
	float[] m_tentacleWaveTimers; // Keeps track of the sine wave offset
	float m_tentacleRetractionDuration = 1f; // How long should a single tentacle take to retract
	float m_tentacleScale = 1f; // Since tentacle scale is relative to the parent's body settings

	enum TentacleStatus
	{
		Idle,
		Attacking,
		Retracting
	}

	TentacleStatus[] m_tentacleStatuses;
	Vector3[] m_tentacleFocus;	// The focus points for the tentacle tips
	bool m_lethalDamage = false;

	public ActionAbilityMelee(ActionDataMelee actionData, BodyComponentNPC owningBody) : base(actionData, owningBody)
	{	
		m_ActionDataMelee = m_actionData as ActionDataMelee;
	}

	protected override void OnActionAbilityAcquiredDerived()
	{
		if (null != m_ActionDataMelee.MeleeAddedFX)
		{
			CurFX = FXManager.PlayEffect(m_owningBody.gameObject, m_ActionDataMelee.MeleeAddedFX);
			CurFX.transform.rotation = m_owningBody.transform.rotation;
		}

		if (m_owningBody.m_bodySockets.m_meleeAttachmentSocket)
		{
			m_owningBody.m_bodySockets.m_meleeAttachmentSocket.gameObject.SetActive(true);
		}
		m_tentacleSockets = m_owningBody.m_bodySockets.m_tentacleSockets;

		// Create the tentacles
		if (null != m_ActionDataMelee.m_tentacleBeam)
		{
			m_tentacleReveal = 0f;
			m_tentacleForward = m_owningBody.transform.forward;

			// The arrays below are sized by the socket count, and Update and Unacquire index them
			// by m_numTentacles, so the two must match.
			m_numTentacles = m_tentacleSockets.Length;
			// Retraction is stretched by the tentacle count so that tentacles used in rotation
			// overlap. For example, 0.5 + 0.25 with 4 sockets gives 3 s.
			m_tentacleRetractionDuration = m_ActionDataMelee.m_defaultMeleeDuration + m_ActionDataMelee.m_actionInterval.m_max;
			m_tentacleRetractionDuration *= m_numTentacles;
			m_tentacleScale = m_owningBody.GetEffectiveHeight() / 20.18f;

			// A minimum width of 0.25 keeps small creatures' tentacles visible.
			float tentacleWidth = Mathf.Max(0.25f, m_tentacleScale * 0.5f);

			m_tentacleLines = new LineRenderer[m_numTentacles];
			m_tentacleProgressTimers = new float[m_numTentacles];
			m_tentacleWaveTimers = new float[m_numTentacles];
			m_tentacleStatuses = new TentacleStatus[m_numTentacles];
			m_tentacleFocus = new Vector3[m_numTentacles];

			for (int i = 0; i < m_numTentacles; i++)
			{
				Transform socket = m_tentacleSockets[i];
				GameObject tentacleObj = Object.Instantiate(m_ActionDataMelee.m_tentacleBeam.gameObject, socket.position, socket.rotation) as GameObject;
				tentacleObj.transform.SetParent(socket);
				m_tentacleLines[i] = tentacleObj.GetComponent<LineRenderer>();
				m_tentacleLines[i].SetVertexCount(kNumTentacleVerts);
				m_tentacleLines[i].SetWidth(tentacleWidth,0.01f);
				m_tentacleProgressTimers[i] = 0f;
				// A random phase start keeps the tentacles from waving in sync.
				m_tentacleWaveTimers[i] = Random.Range(0f, 10 * Mathf.PI);
				m_tentacleStatuses[i] = TentacleStatus.Idle;
			}
		}
	}

	private bool HasTentacles()
	{
		return null != m_ActionDataMelee.m_tentacleBeam;
	}
	
	protected override void OnActionAbilityUnacquiredDerived()
	{
		if (null != CurFX)
		{
			FXManager.StopEffect(CurFX);
		}
		if (m_owningBody.m_bodySockets.m_meleeAttachmentSocket)
		{
			m_owningBody.m_bodySockets.m_meleeAttachmentSocket.gameObject.SetActive(false);
		}

		if (null != m_ActionDataMelee.m_tentacleBeam)
		{
			for (int i = 0; i < m_numTentacles; i++)
			{
				LineRenderer tentacle = m_tentacleLines[i];
				tentacle.transform.SetParent(null);
				Object.Destroy(tentacle.gameObject);
				m_tentacleLines[i] = null;
			}
		}
	}
	
	protected override bool CanStartActionDerived(BodyComponent victimBody)
	{
		return true;
	}
	
	protected override bool WillActionHitDerived(BodyComponent victimBody, bool forStarting)
	{
		// When starting, the attack layer mask is tested; when applying damage, only terrain may
		// block.
		LayerMask layerMask = (forStarting) ? WorldManager.s_attackLayerMask : WorldManager.s_terrainLayerMask;
		RaycastHit rayInfo;
		bool hasClearLine = UtilityMethods.HasClearLineFromSelfToBody(m_owningBody, victimBody, out rayInfo, false, layerMask);
		return hasClearLine;
	}
	
	protected override void DoAction(BodyComponent victimBody)
	{	
		MeleeAttackRequest actionRequest = new MeleeAttackRequest(victimBody.gameObject, this);
		m_owningBody.AttemptSpecificBodyAction(actionRequest);

		// Save the body so that we can draw tendrils toward it
		this.m_victimBody = victimBody;
	}

	public void OnMeleeDamageAnimEvent(float duration)
	{
		// The animation event and OnActionEndDerived both try to deal damage; the flag makes sure
		// damage is applied once per action.
		if (false == m_hasDamageHappenedYet)
		{
			this.ApplyMeleeDamage();
		}
	}

	protected override void OnActionStartDerived()
	{
		m_meleeDuration = m_ActionDataMelee.m_defaultMeleeDuration;
		m_meleeTimer = 0f;
		m_hasDamageHappenedYet = false;

		// With tentacles, the default duration is final. Without them, UpdateActionDuringAttack
		// keeps asking the animator for the clip length.
		if (this.HasTentacles())
		{
			m_meleeDurationConfirmed = true;
			this.StartTentacleAttack();
		}
		else
		{
			m_meleeDurationConfirmed = false;
		}
	}
	
	protected override void OnActionEndDerived()
	{
		// If no animation event fired, damage is still applied when the action ends.
		if(false == m_hasDamageHappenedYet)
		{
			this.ApplyMeleeDamage();
		}

		if (this.HasTentacles())
		{
			this.EndTentacleAttack();
		}
	}

	private void StartTentacleAttack()
	{
		// Tentacles should pop back out!
		m_tentacleReveal = 1f;

		// Start a melee tentacle!
		// Starting from a random one, find the tentacle that's ready for action
		int start = Random.Range(0, m_numTentacles - 1);
		int remaining = m_numTentacles;
		int mostAvailable = -1;
		float smallestTimer = 0f;
		float leastTimeUntilAvailable = Mathf.Infinity;
		// Consider all tentacles
		for (;remaining > 0; remaining--)
		{
			switch(m_tentacleStatuses[start])
			{
			case TentacleStatus.Idle:
				// If this one is crafty, let's grab it!
				m_tentacleStatuses[start] = TentacleStatus.Attacking;
				return;
			case TentacleStatus.Attacking:
				// Attacking time is the time to retract and finish this attack
				smallestTimer = m_tentacleRetractionDuration + (m_meleeDuration - m_tentacleProgressTimers[start]);
				break;
			case TentacleStatus.Retracting:
				// Retracting time is just the time to retract
				smallestTimer = m_tentacleProgressTimers[start];
				break;
			}
			if (smallestTimer < leastTimeUntilAvailable)
			{
				leastTimeUntilAvailable = smallestTimer;
				mostAvailable = start;
			}
			start = (start + 1) % m_numTentacles;
		}
		// Don't have an Idle one? Grab the one that's closest to being Idle!
		m_tentacleStatuses[mostAvailable] = TentacleStatus.Attacking;
	}

	private void EndTentacleAttack()
	{
		// All tentacles that are attacking should spend a little time
		// slowly retracting to give the attack a more believable feel

		for (int i = 0; i < m_numTentacles; i++)
		{
			if (m_tentacleStatuses[i] == TentacleStatus.Attacking)
			{
				m_tentacleStatuses[i] = TentacleStatus.Retracting;
				// The progress timer now counts down the remaining retraction time.
				m_tentacleProgressTimers[i] = m_tentacleRetractionDuration;
				m_tentacleWaveTimers[i] = 0f;
			}
		}
	}
	
	public override void UpdateActionWhileAttached(float deltaSeconds)
	{
		this.UpdateTentacles(deltaSeconds);
	}

	private void UpdateTentacles(float deltaSeconds)
	{
		if (null == m_ActionDataMelee.m_tentacleBeam)
		{
			return;
		}

		BodyComponent target = m_owningBody.GetBrain().GetEnemyBody();

		if (false == m_owningBody.WasAliveAndWellLastFrame())
		{
			// Retract quickly since we're no longer alive and well
			float k = Mathf.Clamp(10 * deltaSeconds, 0.01f, 1f);
			m_tentacleReveal = Mathf.Lerp(m_tentacleReveal, 0f, k);
		}
		else if (null == target)
		{
			// Tentacles retract slowly when we don't have any target to focus on
			m_tentacleReveal = Mathf.Lerp(m_tentacleReveal, 0f, 0.5f * deltaSeconds);
		}
		else
		{
			// Reveal tentacles
			m_tentacleReveal = Mathf.Lerp(m_tentacleReveal, 1f, 0.5f * deltaSeconds);
			// Tentacles orient toward their target at 90 degrees a second
			Vector3 toward = target.GetColliderCenter() - m_owningBody.GetColliderCenter();
			toward.y = 0;
			if (toward.sqrMagnitude > 0)
			{
				toward.Normalize();
				// The forward direction is turned on the horizontal plane only, by at most 90
				// degrees per second, with no change in length.
				m_tentacleForward = Vector3.RotateTowards(m_tentacleForward, toward, deltaSeconds * 90 * Mathf.Deg2Rad, 0f);
			}
		}

		// Tentacles that are nearly hidden are switched off to skip the spline work.
		if (m_tentacleReveal < 0.01f)
		{
			for (int i = 0; i < m_numTentacles; i++)
			{
				m_tentacleLines[i].gameObject.SetActive(false);
			}
			// Early out since they're effectively hidden
			return;
		}

		float tentacleLength = m_ActionDataMelee.m_actionRange.m_max;
		for (int i = 0; i < m_numTentacles; i++)
		{
			Vector3 socket = m_tentacleSockets[i].position;
			float progressRatio = 0f;
			float waveRatio = 1f;
			switch (m_tentacleStatuses[i])
			{
				case TentacleStatus.Idle:
				{	// Focus on something far away so that it doesn't flail
					m_tentacleFocus[i] = socket + 25 * m_tentacleForward;
					break;
				}
				case TentacleStatus.Attacking:
				{
					// Focus on the target, remember how long we've been trying	
					m_tentacleProgressTimers[i] = m_meleeTimer;
					progressRatio = m_meleeTimer / m_meleeDuration;
					m_tentacleFocus[i] = (null == m_victimBody) ? (socket + 25 * m_tentacleForward) : m_victimBody.GetColliderCenter();
					waveRatio = 1f - progressRatio;
				}
					break;
				case TentacleStatus.Retracting:
				{
					// Focus on it's fake impact spot a little longer to indicate an overshoot
					m_tentacleProgressTimers[i] -= deltaSeconds;
					if (m_tentacleProgressTimers[i] < 0f)
					{
						progressRatio = 0f;
						m_tentacleProgressTimers[i] = 0f;
						m_tentacleStatuses[i] = TentacleStatus.Idle;
					}
					else
					{
						// Since we don't go straight back in a lot of cases,
						// use cubic easing in to show some reluctance to retract
						// and imply it's actually rather lowering itself down
						progressRatio = m_tentacleProgressTimers[i] / m_tentacleRetractionDuration;
						waveRatio = 1f - progressRatio;
						// This is cubic easing on 1 minus the remaining fraction. With half the
						// retraction left, progress is 1 - 0.5³ = 0.875, so the tip stays near its
						// target for a while.
						progressRatio = 1 - progressRatio;
						progressRatio = 1 - progressRatio * progressRatio * progressRatio;
					}
				}
					break;
			}

			// The tentacle's focus point to which it's aiming, or it's final rest position
			Vector3 tentacleTarget = m_tentacleFocus[i] - socket;
			// Where the tentacles nominally rest
			Vector3 rest = tentacleLength * m_tentacleSockets[i].forward;

			// For the tip of the tentacle, blend between the revealed rest position and the target by progress
			Vector3 baseTS = socket + (1 - progressRatio) * m_tentacleReveal * rest + progressRatio * tentacleTarget;
			Vector3 tipT = progressRatio * (tentacleTarget - rest);
			m_tentacleWaveTimers[i] += deltaSeconds;
			DrawTentacle(m_tentacleLines[i], socket, rest, baseTS, tipT, progressRatio, m_tentacleWaveTimers[i], waveRatio);
		}
	}

	private void DrawTentacle(
		LineRenderer tentacle
		, Vector3 startTS
		, Vector3 startTheta
		, Vector3 endTS
		, Vector3 endTheta
		, float progressRatio // How drawn out are they 0...1
		, float waveTimer // Sin wave parameter
		, float waveProportion)
	{
		tentacle.gameObject.SetActive(true);

		Vector3 TS = startTS;
		float t;
		// The wave fades as the attack progresses and as the tentacles hide. Its amplitude is
		// scaled by body size but never goes below 0.25.
		float amplitude = waveProportion * m_tentacleReveal * Mathf.Max(0.25f, m_tentacleScale); // Wave amplitude
		for (int i = 0; i < kNumTentacleVerts; i++)
		{
			t = i / ((float)kNumTentacleVerts - 1f);
			UtilityMethods.HermiteSplinePosition(ref TS, startTS, startTheta, endTS, endTheta, t);
			// The vertical wave grows with t, so the root stays at the socket while the tip sways.
			TS.y += amplitude * t * Mathf.Sin(2 * Mathf.PI * t + 8 * waveTimer);
			tentacle.SetPosition(i, TS);
		}
	}

	public override void UpdateActionDuringAttack(float fDeltaSeconds)
	{
		m_meleeTimer += fDeltaSeconds;
		if (m_meleeDurationConfirmed == false)
		{
			AnimTreeDriverCreature animDriver = m_owningBody.GetAnimDriver();
			// This retries every frame until the animator reports the duration of the melee clip.
			m_meleeDurationConfirmed = animDriver.RequestCurrentClipDuration("BaseLayer.MeleeAction", ref m_meleeDuration);
		}
	}
	
	private void ApplyMeleeDamage()
	{
		if ((m_victimBody != null) && m_owningBody.WasAliveAndWellLastFrame())
		{
			// The hit is re-checked with the looser landing range before damage is dealt.
			if (false == this.WillActionHit(m_victimBody, false))
			{
				return;
			}
			Vector3 impulseDir = m_victimBody.transform.position - m_owningBody.transform.position;
			impulseDir.Normalize();
			// The direction is normalized before the y value is set, so the impulse always has a
			// small fixed upward part of 0.25 and a length a little over 1.
			impulseDir.y = 0.25f;

			BehaviorComCreature creatureBehavior = m_owningBody.GetBehaviorCapabilities(true) as BehaviorComCreature;

			// Lethal mode deals the victim's max health and ignores upgrades.
			int damage = m_lethalDamage ? m_victimBody.GetMaxHealth() : 
				(m_ActionDataMelee.m_MeleeDamageAmount + (int)creatureBehavior.GetUpgradeContribution(CreatureStatType.Attack));

			m_victimBody.TakeDamage(damage, m_owningBody, DamageType.Melee, m_ActionDataMelee.m_impulseStrength * impulseDir, m_ActionDataMelee.m_impulseDuration);
		}
		// This is set even when the hit was skipped, so a miss is not tried again later in the
		// same action.
		m_hasDamageHappenedYet = true;
	}

	public void SetDamageToLethal()
	{
		m_lethalDamage = true;
	}

	public bool IsLethal()
	{
		return m_lethalDamage;
	}

	protected override bool IsActionFinishedDerived()
	{
		return (m_meleeTimer > m_meleeDuration);
	}
}
