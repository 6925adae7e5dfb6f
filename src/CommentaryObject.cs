/*
 * Runs a narrative beat when the player uses an object in the world, then either leaves the object
 * visible as a used readable or hides it. On Start it registers with the world manager as usable,
 * and on destroy it unregisters unless the managers are shutting down. On use, it first sends a
 * Frob event to PlayMaker listeners. It then picks a narrative action (the fixed one, the
 * remembered readable, or the thread's next unplayed action) and plays it. Finally it calls
 * NoteUsage to change the object's look. The frobbable flag, the used flag and the remembered
 * readable tag are saved, and PostLoadComponent re-applies the used look.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class CommentaryObject : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	/// <summary>
	/// NoteUsage clears this when it hides the object, and the flag is saved, so a hidden object
	/// stays unusable after a load.
	/// </summary>
	public bool m_Frobbable = true;
	public float m_frobDistanceOverride = 5.0f;

	[SerializeField]
	[Tooltip("Source of narrative")]
	protected TMCNarrativeThread m_narrativeThreadReference = null;
	[SerializeField]
	[Tooltip("If empty, then play the next action in the thread. Otherwise, play this specific action")]
	protected TMCNarrativeAction m_specificNarrativeAction = null;

	public GameObject[] Children;
	private PlayMakerFSM[] m_playMakerFSMs;

	public Material m_usedMat;

	[System.NonSerialized]
	private bool m_hasBeenUsed = false;
	/// <summary>
	/// Loc tag of the readable this object played first, empty until then. Once it is set, OnFrob
	/// replays that readable instead of advancing the thread, and ShouldLingerAfterUsage returns
	/// true at once.
	/// </summary>
	[System.NonSerialized]
	private string m_associatedReadableLocTag = string.Empty; // dependant on the story AND how far we progressed

	/// <summary>
	/// Editor-only check: a specific action with no owning thread would never be played, because
	/// OnFrob and both economy queries do nothing when the thread is null.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void CheckForErrors()
	{
		if(null != m_specificNarrativeAction)
		{
			UtilityMethods.Assert(null != m_narrativeThreadReference, "Need to specify the owning narrative thread of " + m_specificNarrativeAction.name + " for it to be properly tracked by the gameplay systems", gameObject);
		}
	}

	private void Awake()
	{
		m_playMakerFSMs = GetComponents<PlayMakerFSM>();
	}

	private void Start()
	{
		GlobalManagers.GetInstance().m_WorldManager.RegisterFrobbable(this);
		m_hasBeenUsed = false;
	}

	private void OnDestroy()
	{
		if (GlobalManagers.AreShuttingDown())
		{
			return;
		}

		GlobalManagers.GetInstance().m_WorldManager.UnRegisterFrobbable(this);
	}

	public bool HasBeenUsed()
	{
		return m_hasBeenUsed;
	}

	/// <summary>
	/// Classifies the object by the action it would start with: the specific action, or else the
	/// thread's first action prefab. Anything that is not a readable, including a null action,
	/// counts as commentary. With no thread, the object counts toward neither economy.
	/// </summary>
	public bool ContributesToCommentaryEconomy()
	{
		if(null == m_narrativeThreadReference)
		{
			return false;
		}

		TMCNarrativeAction narrativeAction = m_specificNarrativeAction;
		if(null == narrativeAction)
		{
			narrativeAction = GlobalManagers.GetInstance().m_narrativeThreadManager.GetFirstActionPrefab(m_narrativeThreadReference);
		}

		return !(narrativeAction is TMCNarrativeActionReadable);
	}

	/// <summary>
	/// When a thread is set, this always returns the opposite of ContributesToCommentaryEconomy.
	/// </summary>
	public bool ContributesToDevNoteEconomy()
	{
		if(null == m_narrativeThreadReference)
		{
			return false;
		}

		TMCNarrativeAction narrativeAction = m_specificNarrativeAction;
		if(null == narrativeAction)
		{
			narrativeAction = GlobalManagers.GetInstance().m_narrativeThreadManager.GetFirstActionPrefab(m_narrativeThreadReference);
		}

		return (narrativeAction is TMCNarrativeActionReadable);
	}

	public GameObject GetOwningObject()
	{
		return gameObject;
	}

	public string GetUseLabel()
	{
		return TMCStrings.USE;
	}

	public float GetFrobDistanceOverride()
	{
		return m_frobDistanceOverride;
	}

	/// <summary>
	/// Only the player can use the object, and only while its collider is enabled. NoteUsage turns
	/// off both the collider and the flag for objects that do not linger.
	/// </summary>
	public bool CanBeFrobbed(BodyComponent frobber)
	{
		return m_Frobbable && collider.enabled && frobber is BodyComponentPlayer; // nah, I don't think this requires them to be sentient, imho
	}
	
	public virtual void OnFrob( BodyComponent frobber )
	{
		if(!CanBeFrobbed(frobber))
		{
			return;
		}

		// The PlayMaker event fires even when no thread is set, so scripted reactions still work
		// on objects without narrative.
		TriggerPlaymakerBodyFrobEvent();

		if(null != m_narrativeThreadReference)
		{
			TMCNarrativeThreadManager manager = GlobalManagers.GetInstance().m_narrativeThreadManager;
			TMCNarrativeAction narrativeAction = m_specificNarrativeAction;

			if(null == narrativeAction)
			{
				// An empty tag means no readable has been remembered yet. A remembered one takes
				// priority, so using a readable again reopens the same entry instead of advancing
				// the thread.
				if(m_associatedReadableLocTag.Length > 0)
				{
					narrativeAction = manager.FindReadableAction(m_narrativeThreadReference, m_associatedReadableLocTag);
				}
				else
				{
					narrativeAction = manager.GetNextUnplayedActionPrefab(m_narrativeThreadReference);
				}
			}

			if(null != narrativeAction)
			{
				manager.PlayNarrativeAction(m_narrativeThreadReference, narrativeAction, gameObject, null, OnReadCompletion);

				// The tag is stored before NoteUsage runs, so ShouldLingerAfterUsage sees it and
				// the object stays in place as a used readable.
				if(m_associatedReadableLocTag.Length == 0) // store for repeated usage
				{
					TMCNarrativeActionReadable readableAction = narrativeAction as TMCNarrativeActionReadable;
					if(null != readableAction)
					{
						m_associatedReadableLocTag = readableAction.m_LogLocalizedEntry;
					}
				}
			}
		}


		// The object is marked used even when nothing played, for example when there is no thread
		// or the thread has no unplayed action left.
		m_hasBeenUsed = true;
		NoteUsage();
	}

	protected virtual void OnReadCompletion( TMCNarrativeAction narrativeActionThatJustGotCompleted )
	{
		// nothing to do yet...
	}
	
	public void EndFrob( BodyComponent frobber )
	{
	}

	/// <summary>
	/// Returns true for readables. A stored tag decides the answer at once; otherwise the code
	/// checks the specific action or the thread's next unplayed action.
	/// </summary>
	private bool ShouldLingerAfterUsage()
	{
		if(null == m_narrativeThreadReference)
		{
			return false;
		}

		if(m_associatedReadableLocTag.Length > 0)
		{
			return true;
		}

		TMCNarrativeThreadManager manager = GlobalManagers.GetInstance().m_narrativeThreadManager;
		TMCNarrativeAction narrativeAction = m_specificNarrativeAction;
		if(null == narrativeAction)
		{
			narrativeAction = manager.GetNextUnplayedActionPrefab(m_narrativeThreadReference);
		}

		TMCNarrativeActionReadable readableAction = narrativeAction as TMCNarrativeActionReadable;
		bool isReadable = (null != readableAction);

		return isReadable;
	}

	/// <summary>
	/// Lingering objects keep their children and give each child's renderer m_usedMat. Other
	/// objects deactivate every child and disable both the collider and the frob flag, which also
	/// makes CanBeFrobbed fail.
	/// </summary>
	protected void NoteUsage()
	{
		if(ShouldLingerAfterUsage())
		{
			foreach (GameObject obj in Children)
			{
				obj.renderer.material = m_usedMat;
			}
		}
		else
		{
			foreach (GameObject obj in Children)
			{
				obj.SetActive(false);
			}

			collider.enabled = false;
			m_Frobbable = false;
		}
	}

	/// <summary>
	/// Walks each PlayMaker FSM on this object and sends a Frob body event to every
	/// TMCListenForBodyEvents action in that FSM's active state. FSMs with no active state are
	/// skipped.
	/// </summary>
	public void TriggerPlaymakerBodyFrobEvent()
	{
		if (null == m_playMakerFSMs)
		{
			return;
		}

		foreach (PlayMakerFSM playMakerFSM in m_playMakerFSMs)
		{
			FsmState currentState = playMakerFSM.Fsm.ActiveState;

			if (null == currentState)
			{
				continue;
			}

			foreach (FsmStateAction action in currentState.Actions)
			{
				TMCListenForBodyEvents bodyEventAction = action as TMCListenForBodyEvents;

				if (null == bodyEventAction)
				{
					continue;
				}

				bodyEventAction.TriggerBodyEvent(PlaymakerBodyEventType.Frob, null);
			}
		}
	}

	#region SaveLoadComponentInterface
	public bool ShouldSaveLoadTheTransform() { return false; } // doesn't move
	/// <summary>
	/// Tags look like "&lt;id&gt;.Commentary.m_hasBeenUsed", and the property names must match
	/// between SaveComponent and LoadComponent.
	/// </summary>
	public string CreateSaveTag(string savedInstanceID, string propertyName) { return savedInstanceID + ".Commentary." + propertyName; }
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(m_Frobbable, CreateSaveTag(savedInstanceID, "m_Frobbable"));
		activeWriter.Write(m_hasBeenUsed, CreateSaveTag(savedInstanceID, "m_hasBeenUsed"));
		activeWriter.Write(m_associatedReadableLocTag, CreateSaveTag(savedInstanceID, "m_associatedReadableLocTag"));
	}

	public void PreLoadComponent() { }
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		m_Frobbable = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_Frobbable"));
		m_hasBeenUsed = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_hasBeenUsed"));
		UtilityMethods.SafeRead<string>(ref m_associatedReadableLocTag, activeReader, CreateSaveTag(savedInstanceID, "m_associatedReadableLocTag"));
	}

	/// <summary>
	/// NoteUsage's effects are not saved, so they are rebuilt here from the loaded flag. Unused
	/// objects keep their scene setup.
	/// </summary>
	public void PostLoadComponent()
	{
		if (m_hasBeenUsed)
		{
			NoteUsage();
		}
	}
	#endregion
}
