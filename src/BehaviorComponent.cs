/*
 * Abstract base for behaviors attached to a body, wrapping lifecycle, inspection and save/load
 * into fixed entry points that call derived hooks. AwakeBehavior caches the BodyComponent and
 * PlayMaker FSMs on the same object before the derived awake. The inspection entry points notify
 * the body before the derived hook. PreLoadBehaviors and PostLoadBehaviors bracket loading with a
 * flag that suppresses PlayMaker inventory events, so callers are expected to call them around
 * LoadBehaviors.
 */
using UnityEngine;

public abstract class BehaviorComponent : MonoBehaviour, IBuildMindSpace
{
	#region implement in derived class

	protected abstract void AwakeBehaviorDerived();
	protected abstract void StartBehaviorDerived();

	public abstract GroupID GetSelfIdentifierFromBehavior(); //works the same as our hash/checksum system to test if any two objects are the same rather than themselves

	public abstract bool HasGameplayValue();
	public abstract void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget);
	public abstract void BuildMindspaceStats(bool bBehaviorComesFromRemoteTarget);
	public abstract void RemoveAllToPlayerInventory(BehaviorInventoryPlayer playerInventory);

	protected abstract void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID);
	protected abstract void PreLoadBehaviorsDerived();
	protected abstract void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID);
	protected abstract void PostLoadBehaviorsDerived();
	#endregion

	/// <summary>
	/// Filled in AwakeBehavior; OnBeginInspection and OnEndInspection use it, so AwakeBehavior must
	/// run before them.
	/// </summary>
	protected BodyComponent m_owningBody;

	//derived classes should not override PlayMaker functionality
	protected PlayMakerFSM[] m_playMakerFSMs;

	/// <summary>
	/// True from PreLoadBehaviors until PostLoadBehaviors ends; while set, inventory events are
	/// dropped.
	/// </summary>
	private bool m_loadingFromASaveFile;

	public void AwakeBehavior()
	{
		m_owningBody = GetComponent<BodyComponent>();
		m_playMakerFSMs = GetComponents<PlayMakerFSM>();
		AwakeBehaviorDerived();
	}

	public void StartBehavior()
	{
		StartBehaviorDerived();
	}

	public virtual void UpdateBehaviorInMindspace(float deltaSeconds)
	{
	}


	public BodyComponent GetOwningBody()
	{
		return m_owningBody;
	}

	protected virtual void	OnBeginInspectionDerived(bool bBehaviorComesFromRemoteTarget) { }
	public void				OnBeginInspection(bool bBehaviorComesFromRemoteTarget) 
	{ 
		// The body is notified first, then the derived behavior.
		m_owningBody.OnBeginInspection(bBehaviorComesFromRemoteTarget);
		OnBeginInspectionDerived(bBehaviorComesFromRemoteTarget);
	}

	protected virtual void	OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget) { }
	public void				OnEndInspection(bool bBehaviorComesFromRemoteTarget) 
	{ 
		m_owningBody.OnEndInspection(bBehaviorComesFromRemoteTarget);
		OnEndInspectionDerived(bBehaviorComesFromRemoteTarget);
	}

	public void TriggerPlaymakerInventoryEvent(MonoBehaviour prefabComponent, PlaymakerInventoryType inventoryType, bool bAdd)
	{
		// No events reach PlayMaker while loading, nor when no FSMs were cached.
		if(m_loadingFromASaveFile) { return; }
		if(null == m_playMakerFSMs) { return; }

		foreach(PlayMakerFSM playmakerFSM in m_playMakerFSMs)
		{
			HutongGames.PlayMaker.FsmState activeState = playmakerFSM.Fsm.ActiveState;
			if(null == activeState) { continue; }

			// Only actions in each FSM's current active state receive the event, and only those
			// that are TMCListenForInventoryEvents listeners.
			foreach(HutongGames.PlayMaker.FsmStateAction stateAction in activeState.Actions)
			{
				HutongGames.PlayMaker.Actions.TMCListenForInventoryEvents inventoryListener = stateAction as HutongGames.PlayMaker.Actions.TMCListenForInventoryEvents;
				if(null == inventoryListener) { continue; }
				inventoryListener.TriggerInventoryModified(prefabComponent, inventoryType, bAdd, false);
			}
		}
	}

	protected static string CreateBehaviorSaveTag(string savedInstanceID, string propertyName)
	{
		// With savedInstanceID "c1" and propertyName "flag" the tag is "c1.Behavior.flag".
		string tag = savedInstanceID + ".Behavior." + propertyName;
		return tag;
	}

	public void SaveBehaviors(ES2Writer activeWriter, string savedInstanceID)
	{
		SaveBehaviorsDerived(activeWriter, savedInstanceID);
	}

	public void PreLoadBehaviors() 
	{
		m_loadingFromASaveFile = true;
		PreLoadBehaviorsDerived();
	}

	public void LoadBehaviors(ES2Reader activeReader, string savedInstanceID)
	{
		LoadBehaviorsDerived(activeReader, savedInstanceID);
	}

	public void PostLoadBehaviors()
	{
		// The derived post-load runs while the loading flag is still true, so inventory events it
		// triggers are suppressed.
		PostLoadBehaviorsDerived();
		m_loadingFromASaveFile = false;
	}
}
