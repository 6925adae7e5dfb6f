/*
 * Abstract steering source for an AI brain: InitSteeringInfluence stores the owning brain before
 * calling the derived init, so subclasses can use m_owningBrain there.
 */
using UnityEngine;

public abstract class SteeringInfluence
{
	protected BrainComponentAI m_owningBrain;

	public void InitSteeringInfluence(BrainComponentAI owningBrain)
	{
		m_owningBrain = owningBrain;
		InitSteeringInfluenceDerived();
	}

	protected abstract void InitSteeringInfluenceDerived();

	public abstract void ThinkSteeringInfluence(float secondsSinceLastThought);

	public abstract void UpdateSteeringInfluence(float fDeltaTime);

	public abstract void ShutdownSteeringInfluence();

	public abstract Vector3 GetSteeringValue();

	public abstract string GetSteeringInfluenceDebugInfo();
}
