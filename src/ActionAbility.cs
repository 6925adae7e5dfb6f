/*
 * Holds an NPC body's attack ability and checks whether it may start and whether it will still
 * hit. The constructor swaps in a matching override from the body for the shared action data.
 * Callers start an attempt with AttemptAction, which runs the checks in CanStartAction and then
 * the derived DoAction. OnActionStart and OnActionEnd set and clear the in-progress flag, and
 * acquire and unacquire set and clear the attached flag. IsActionFinished reads both flags, and
 * subclasses fill in the hit, timing and effect details.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ActionAbility
{
	[SerializeField]
	protected readonly ActionData m_actionData;
	
	protected readonly BodyComponentNPC m_owningBody;
	
	protected bool m_actionAbilityIsAttached = false;
		
	private bool m_actionInProgress = false;

	/// <summary>
	/// A single static enumerator is reused by the constructor of every ability.
	/// </summary>
	private static List<ActionData>.Enumerator s_actionIterator;
	
	protected ActionAbility(ActionData actionData, BodyComponentNPC owningBody)
	{
		m_actionData = actionData;
		m_owningBody = owningBody;

		// Look for a corresponding action override owned by the body
		s_actionIterator = owningBody.m_ActionOverrides.GetEnumerator();
		while (s_actionIterator.MoveNext())
		{
			ActionData curAction = s_actionIterator.Current;
			if (null == curAction)
			{
				continue;
			}
			if (curAction.GetType() != actionData.GetType())
			{
				continue;
			}
			m_actionData = curAction;
		}
	}
	
	public ActionData GetActionData()
	{
		return m_actionData;
	}
	
	public bool CanStartAction(BodyComponent victimBody)
	{
		if (null == victimBody)
		{
			return false;
		}
		// A body cannot target itself.
		if (victimBody == m_owningBody)
		{
			return false;
		}
		if (!victimBody.WasAliveAndWellLastFrame())
		{
			return false;
		}
		if (!this.CanStartActionDerived(victimBody))
		{
			return false;
		}
		return this.WillActionHit(victimBody, true);
	}
	
	public bool IsWithinRange(BodyComponent targetBody)
	{
		// Both radii count, so the reach is measured from surface to surface. For example, radii
		// of 1 and 2 with a maximum range of 5 give 8, and the check passes while the squared
		// distance is below 64.
		float justTooFar = targetBody.GetEffectiveRadius() + m_owningBody.GetEffectiveRadius() + m_actionData.m_actionRange.m_max;
		Vector3 targetBodyCenter = targetBody.GetPositionForSight(m_owningBody.transform);
		Vector3 myBodyCenter = m_owningBody.GetHeadPosition();
		return (targetBodyCenter - myBodyCenter).sqrMagnitude < UtilityMethods.Square(justTooFar);
	}
	
	public float GetEffectiveActionRange()
	{
		// Unlike IsWithinRange, this leaves out the target's radius.
		float justTooFar = m_owningBody.GetEffectiveRadius() + m_actionData.m_actionRange.m_max;
		return justTooFar;
	}
	
	public bool WillActionHit(BodyComponent victimBody, bool forStarting)
	{
		float justTooFar = victimBody.GetEffectiveRadius() + m_owningBody.GetEffectiveRadius() + m_actionData.m_actionRange.m_max;
		Vector3 targetBodyCenter = victimBody.GetPositionForSight(m_owningBody.transform);
		if (forStarting)
		{
			if (!UtilityMethods.IsWithinCreatureBodyDistanceAndAngles(m_owningBody, targetBodyCenter, m_actionData.m_actionRange.m_min, justTooFar, m_actionData.m_allowedYawDeg, m_actionData.m_allowedPitchDeg))
			{
				return false;
			}
		}
		else
		{
			// For a hit that is already under way, height is ignored when either body overlaps the
			// other's height band, and the distance gets 0.5 of slack. With a reach of 8, the
			// limit is 8.5, or 72.25 squared.
			Vector3 myBodyCenter = m_owningBody.GetHeadPosition();
			if (UtilityMethods.IsTargetWithinBodyHeightPlane(m_owningBody, targetBodyCenter) || UtilityMethods.IsTargetWithinBodyHeightPlane(victimBody, myBodyCenter))
			{
				myBodyCenter.y = targetBodyCenter.y;
			}
			if ((targetBodyCenter - myBodyCenter).sqrMagnitude > UtilityMethods.Square((0.5f + justTooFar)))
			{
				return false;
			}
		}
		return this.WillActionHitDerived(victimBody, forStarting);
	}

	public void AttemptAction(BodyComponent victimBody)
	{
		if(this.CanStartAction(victimBody))
		{
			this.DoAction(victimBody);
		}
	}
	
	public bool IsOfSameType(ActionData actionData)
	{
		if (null != actionData)
		{
			return 	actionData.GetType() == m_actionData.GetType();
		}
		return false;
	}
	
	public void OnActionStart()
	{
		m_actionInProgress = true;
		this.OnActionStartDerived();
	}
	
	public void CancelAction()
	{
		this.OnActionEnd();
	}
	
	public void OnActionEnd()
	{
		// This guard makes sure the derived end runs only once for each start, even when
		// CancelAction, unacquire and normal completion all reach it.
		if (m_actionInProgress)
		{
			this.OnActionEndDerived();
			m_actionInProgress = false;
		}
	}

	public void OnActionAbilityAcquired()
	{
		m_actionAbilityIsAttached = true;
		this.OnActionAbilityAcquiredDerived();
	}
	
	public void OnActionAbilityUnacquired()
	{
		m_actionAbilityIsAttached = false;
		// The attached flag is cleared first, and any running action is ended before the subclass
		// tears down its attachments.
		this.OnActionEnd();
		this.OnActionAbilityUnacquiredDerived();
	}
	
	public bool IsActionFinished()
	{
		// A detached ability or an idle action counts as finished without asking the subclass.
		return (!m_actionAbilityIsAttached || !m_actionInProgress || this.IsActionFinishedDerived());
	}
	
	public bool IsHostileAction()
	{
		return m_actionData.IsHostileAction();
	}
	
	public bool IsDamagingAction()
	{
		return m_actionData.IsDamagingAction();
	}
	
	public bool IsRangedAction()
	{
		return m_actionData.IsRangedAction();
	}
	
	protected abstract bool CanStartActionDerived(BodyComponent victimBody);
	
	protected abstract bool WillActionHitDerived(BodyComponent victimBody, bool forStarting);
	
	protected abstract void DoAction(BodyComponent victimBody);
	
	protected abstract void OnActionStartDerived();

	protected abstract void OnActionEndDerived();

	public abstract void UpdateActionDuringAttack(float fDeltaSeconds);
	
	public abstract void UpdateActionWhileAttached(float fDeltaSeconds);
	
	protected abstract void OnActionAbilityAcquiredDerived();
	
	protected abstract void OnActionAbilityUnacquiredDerived();
	
	protected abstract bool IsActionFinishedDerived();	
}
