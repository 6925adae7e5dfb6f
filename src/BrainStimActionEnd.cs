/*
 * Defines the base stimulus type, whose IgnoreWhenInactive returns true by default, and a stimulus
 * carrying the ActionData of an ended action.
 */
using UnityEngine;

public class BrainStim
{
    public virtual bool IgnoreWhenInactive()
    {
        return true;
    }
}

public class BrainStimActionEnd : BrainStim
{
    public readonly ActionData m_actionData = null;

    public BrainStimActionEnd(ActionData actionData)
    {
        m_actionData = actionData;
    }
}
