using UnityEngine;

/// <summary>
/// Parent Debug script class.  All debug scripts should inherit from this.
/// </summary>
public class DebugScripts : MonoBehaviour 
{
	private string MySequence;
	
	/// <summary>
	/// The trigger sequence is this object's concrete class full name, compared case-insensitively
	/// in Trigger, so renaming a subclass changes its trigger.
	/// </summary>
	public virtual void Start () 
	{
		MySequence = this.GetType().FullName;
	}

	public virtual bool Trigger(string DebugSequence) 
	{
		bool bRan = false;
		if (DebugSequence.ToLower() == MySequence.ToLower())
		{
			RunScript();
			bRan = true;
		}
		
		return bRan;
	}
	
	public virtual void RunScript() {}
}
