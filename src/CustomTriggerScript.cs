using UnityEngine;

/// <summary>
/// Base class for when something special needs to go on to a script trigger
/// </summary>
public class CustomTriggerScript : MonoBehaviour
{
	/// <summary>
	/// Empty default so subclasses override only the hooks they need.
	/// </summary>
	public virtual void Trigger()
    {

    }

    public virtual void ScriptEnd()
    {
        
    }

    public virtual void ScriptInterrupt(float interruptLength)
    {
        
    }

}
