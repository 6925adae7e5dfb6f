/*
 * Base for helper routines that run alongside a mental state. InitializeSubProcess must run first
 * to set the brain the hooks use.
 */
using UnityEngine;

public abstract class MentalSubProcess
{
    protected BrainComponentAI m_owningBrainAI;

    public void InitializeSubProcess(BrainComponentAI owningAIBrain)
    {
        m_owningBrainAI = owningAIBrain;
    }

    public abstract void StartSubProcess();
    public abstract void ThinkSubProcess(float timeSinceLastThought);
    public abstract void TickSubProcess(float fDeltaSeconds);
    public abstract void StopSubProcess();
}
