using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TMCNarrativeThreadManager
{
	// iterator members- to avoid GC
	private List<TMCNarrativeThread>.Enumerator m_trackedNarrativeThreadsIterator;

	// glitch sphere
	[Tooltip("This prefab will be used to spawn glitch spheres on creatures with narrative threads embedded in them")]
	public GameObject m_glitchSphere;

	// instances of tracked threads. Note the threads themselves are ScriptableObjects on disk.
	// Instances are the data-representations of the state of the threads, and are serialized.
	// For efficiency, we use a dictionary instead of a list. We need fast access by key (the prefabs),
	// and also fast access when iterating through the whole collection for updating
	private Dictionary<TMCNarrativeThread, TMCNarrativeThread.Instance> m_narrativeThreadInstances = new Dictionary<TMCNarrativeThread, TMCNarrativeThread.Instance>();

	// iterator members- to avoid GC
	private Dictionary<TMCNarrativeThread, TMCNarrativeThread.Instance>.ValueCollection m_narrativeThreadInstanceValues;
	private Dictionary<TMCNarrativeThread, TMCNarrativeThread.Instance>.ValueCollection.Enumerator m_narrativeThreadInstanceIterator;

	[Tooltip("Place your narrative thread in this list to let the official game systems know about it")]
	[SerializeField]
	private List<TMCNarrativeThread> m_trackedNarrativeThreads = new List<TMCNarrativeThread>();

	private List<TMCNarrativeThread.Instance> m_playingThreads = new List<TMCNarrativeThread.Instance>();

	// iterator members for m_playingThreads- to avoid GC
	private List<TMCNarrativeThread.Instance> m_playingThreadsForUpdating = new List<TMCNarrativeThread.Instance>();
	private List<TMCNarrativeThread.Instance>.Enumerator m_playingThreadsUpdateIterator;

	/// <summary>
	/// Called from TMCGlobalGameplayData after waking up, to do setup that has to be done for the official
	/// game systems and the modder's narrative thread, but can't be done in the narrative thread itself.
	/// </summary>
	public void SetupNarrativeThreads()
	{
		// Values is a live view of the dictionary, cached once so later loops reuse it; instances
		// added afterwards by EnsureThreadInstance still appear in it.
		m_narrativeThreadInstanceValues = m_narrativeThreadInstances.Values;

		m_trackedNarrativeThreadsIterator = m_trackedNarrativeThreads.GetEnumerator();
		while(m_trackedNarrativeThreadsIterator.MoveNext())
		{
			TMCNarrativeThread narrativeThread = m_trackedNarrativeThreadsIterator.Current;
			if(null == narrativeThread)
			{
				UtilityMethods.Error("null NarrativeThread detected in GlobalInfo prefab");
				continue;
			}

			TMCNarrativeThread.Instance instance = new TMCNarrativeThread.Instance(narrativeThread);
			// Add throws on a key already present, so listing the same thread twice in
			// m_trackedNarrativeThreads stops setup at the duplicate.
			m_narrativeThreadInstances.Add(narrativeThread, instance);
		}
	}

	// API for values that could be used to script narrative threads, or simply get the status of narrative threads:

	/// <summary>
	/// Returns the narrative thread instance associated with the narrative thread prefab.
	/// Do not keep the returned reference across scenes, as it might get destroyed.
	/// </summary>
	public TMCNarrativeThread.Instance GetThreadInstance(TMCNarrativeThread narrativeThreadPrefab)
	{
		// Returns null for a thread never registered; unlike the methods below, this never creates
		// an instance.
		TMCNarrativeThread.Instance instance;
		bool foundInstance = m_narrativeThreadInstances.TryGetValue(narrativeThreadPrefab, out instance);
		if(!foundInstance)
		{
			instance = null;
		}

		return instance;
	}

	// make sure the instance is registered and create one/fix one if necessary
	private TMCNarrativeThread.Instance EnsureThreadInstance(TMCNarrativeThread narrativeThreadPrefab)
	{
		TMCNarrativeThread.Instance instance;
		bool foundInstance = m_narrativeThreadInstances.TryGetValue(narrativeThreadPrefab, out instance);
		if(!foundInstance)
		{
			// Logs but still creates the instance so callers never get null; SaveNarrativeThreads
			// will write it, though registering it in the tracked list is what the error asks for.
			Debug.LogError(narrativeThreadPrefab.name+" needs to be included in GlobalInfo prefab for SaveLoad to know about it", narrativeThreadPrefab);
			instance = new TMCNarrativeThread.Instance(narrativeThreadPrefab);
			m_narrativeThreadInstances.Add(narrativeThreadPrefab, instance);
		}
		return instance;
	}



	public bool HasActionBeenPlayed(TMCNarrativeThread narrativeThreadPrefab, TMCNarrativeAction narrativeAction)
	{
		TMCNarrativeThread.Instance threadInstance = EnsureThreadInstance(narrativeThreadPrefab);
		return threadInstance.HasActionBeenPlayed(narrativeAction);
	}

	public TMCNarrativeActionReadable FindReadableAction(TMCNarrativeThread narrativeThreadPrefab, string locTag)
	{
		TMCNarrativeThread.Instance threadInstance = EnsureThreadInstance(narrativeThreadPrefab);
		return threadInstance.FindReadableAction(locTag);
	}

	public TMCNarrativeAction GetNextUnplayedActionPrefab(TMCNarrativeThread narrativeThreadPrefab)
	{
		TMCNarrativeThread.Instance threadInstance = EnsureThreadInstance(narrativeThreadPrefab);
		return threadInstance.GetNextUnplayedActionPrefab();
	}
	public TMCNarrativeAction GetFirstActionPrefab(TMCNarrativeThread narrativeThreadPrefab)
	{
		TMCNarrativeThread.Instance threadInstance = EnsureThreadInstance(narrativeThreadPrefab);
		return threadInstance.GetFirstActionPrefab();
	}

	// Methods for scripting the narrative threads. Parameter names are from the prefabs, not the instances.
	public bool PlayNarrativeAction(
		TMCNarrativeThread narrativeThreadPrefab,
		TMCNarrativeAction narrativeAction,
		GameObject sourceObject = null,
		EffectiveStartDelegate effectiveStartDelegate = null,
		TMCNarrativeAction.CompletionDelegate completionDelegate = null)
	{
		// A null action still fires the completion delegate, passing null, so callers waiting on
		// completion are not left hanging.
		if(null == narrativeAction)
		{
			if(null != completionDelegate)
			{
				completionDelegate(narrativeAction);
			}
			return false;
		}

		// Only asserts; an unregistered thread still plays through the instance
		// EnsureThreadInstance creates.
		UtilityMethods.Assert(m_trackedNarrativeThreads.Contains(narrativeThreadPrefab), narrativeThreadPrefab.name + " is not registered within GlobalInfo prefab's Tracked Narrative Threads. Save/Load will not restore this thread.");
		
		TMCNarrativeThread.Instance threadInstance = EnsureThreadInstance(narrativeThreadPrefab);

		bool threadHasActionInPlay = threadInstance.PlaySpecificAction(
			narrativeAction,
			sourceObject,
			effectiveStartDelegate,
			completionDelegate);

		// Contains keeps each instance in the playing list at most once, so it is updated once per
		// frame even when several of its actions are started.
		if(threadHasActionInPlay && !m_playingThreads.Contains(threadInstance))
		{
			m_playingThreads.Add(threadInstance);
		}

		// if PlaySpecificAction returned false, that means the action was already playing, or had started
		// and the delegate is invoked. No other cleanup is needed besides setting the proper return value.
		return threadHasActionInPlay;
	}

	public void UpdateNarrativeThreads(float deltaSeconds)
	{
		m_playingThreadsUpdateIterator = m_playingThreads.GetEnumerator();
		while(m_playingThreadsUpdateIterator.MoveNext())
		{
			m_playingThreadsForUpdating.Add(m_playingThreadsUpdateIterator.Current);
		}

		m_playingThreadsUpdateIterator = m_playingThreadsForUpdating.GetEnumerator();
		while(m_playingThreadsUpdateIterator.MoveNext())
		{
			TMCNarrativeThread.Instance threadInstance = m_playingThreadsUpdateIterator.Current;
			// Threads whose action has finished are dropped here rather than when the action
			// completes, so a thread may sit in the list for one frame after finishing.
			if(threadInstance.HasActionInPlay())
			{
				threadInstance.UpdateThread(deltaSeconds);
			}
			else
			{
				m_playingThreads.Remove(threadInstance);
			}
		}

		m_playingThreadsForUpdating.Clear();
	}

	public void SaveNarrativeThreads(ES2Writer activeWriter)
	{
		// Save and load walk the same dictionary value collection, so the read order matches the
		// write order only while the set of instances is the same at both times.
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			m_narrativeThreadInstanceIterator.Current.SaveNarrativeThreadInstance(activeWriter);
		}
	}

	/// <summary>
	/// PreLoad, Load and PostLoad each run over every instance in turn, so a PostLoad step can rely
	/// on all instances already having read their data.
	/// </summary>
	public void PreLoadNarrativeThreads()
	{
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			m_narrativeThreadInstanceIterator.Current.PreLoadNarrativeThreadInstance();
		}
	}

	public void LoadNarrativeThreads(ES2Reader activeReader)
	{
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			m_narrativeThreadInstanceIterator.Current.LoadNarrativeThreadInstance(activeReader);
		}
	}

	public void PostLoadNarrativeThreads()
	{
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			m_narrativeThreadInstanceIterator.Current.PostLoadNarrativeThreadInstance();
		}
	}

	/// <summary>
	/// Builds the box of archived narrative threads, with a button for each started thread that is stored in the archives.
	/// Returns the locations the terminals should be built in the mindspace prefab.
	/// </summary>
	public void BuildMindspaceArchivedNarratives(out Vector3 topLeftTerminal, out Vector3 bottomLeftTerminal, out Vector3 topRightTerminal, out Vector3 bottomRightTerminal)
	{
		Vector3 buttonReg = MindSpaceUIManager.kRightWallRegistration.position;
		// Takes the right wall's rotation and x/z but the stats column's height, so the archive
		// list starts level with the stats.
		buttonReg.y = MindSpaceUIManager.kMindspaceStatsReg.position.y;
		MindSpaceUIManager.SetRegistrationPos(buttonReg, MindSpaceUIManager.kRightWallRegistration.rotation);

		GameObject titleObj = MC_GUIText.SpawnGUIText(TMCStrings.ARCHIVES, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
		MindSpaceUIManager.LineReturn(0.3f, buttonReg);

		Bounds archiveTrayBounds = new Bounds();
		// Bounds can't start empty without including the origin, so the first button's bounds seed
		// the tray and later ones are encapsulated.
		bool firstBound = true;
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			TMCNarrativeThread.Instance threadInstance = m_narrativeThreadInstanceIterator.Current;
			if(!threadInstance.HasThreadStarted())
			{
				continue;
			}

			// Only threads that have started and are flagged for the archives get a button.
			if(!threadInstance.m_threadPrefab.m_storeInArchives)
			{
				continue;
			}

			// get the title of the thread and it's tooltip from the last action in the thread that was played
			string threadTitle = threadInstance.GetThreadTitle();
			string threadTooltip = threadInstance.GetThreadTooltip();

			// create a shortcut button to open the associated minigame with the last action selected
			MC_GUIButton_Generic buttonObj = MC_GUIButton_Generic.SpawnGenericButton(
				threadInstance,
				threadTitle,
				threadTooltip,
				MindSpaceUIManager.kMindspaceRegistration,
				null,
				MindSpaceUIManager.kStandardButtonSize,
				true);
			MindSpaceUIManager.LineReturn(0.3f, buttonReg);

			if(firstBound)
			{
				firstBound = false;
				archiveTrayBounds = buttonObj.renderer.bounds;
			}
			else
			{
				archiveTrayBounds.Encapsulate(buttonObj.renderer.bounds);
			}
		}

		// If there are no narratives to list, we'll place the "NONE" text in the tray.
		if(firstBound)
		{
			titleObj = MC_GUIText.SpawnGUIText(TMCStrings.NONE, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
			archiveTrayBounds = titleObj.renderer.bounds;
		}

		GameObject lineArchiveTray = TMC_GUIUtilityMethods.DrawBoxAroundBounds(archiveTrayBounds, MindSpaceUIManager.s_HeroGUIColor, MindSpaceUIManager.kTrayBoxLineWidth, MindSpaceUIManager.kBoxPadding);
		lineArchiveTray.transform.SetParent(titleObj.transform);

		// Terminals sit at the tray's corners pushed out by the padding; padding.x is applied
		// along z because the tray lies on a wall facing along x. Example: center (0,2,0), extents
		// (0,1,3), padding (0.5,0.2) gives top left (0,3.2,-3.5).
		topLeftTerminal = archiveTrayBounds.center;
		topLeftTerminal.y += archiveTrayBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		topLeftTerminal.z -= archiveTrayBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;

		bottomLeftTerminal = archiveTrayBounds.center;
		bottomLeftTerminal.y -= archiveTrayBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		bottomLeftTerminal.z -= archiveTrayBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;

		topRightTerminal = archiveTrayBounds.center;
		topRightTerminal.y += archiveTrayBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		topRightTerminal.z += archiveTrayBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;

		bottomRightTerminal = archiveTrayBounds.center;
		bottomRightTerminal.y -= archiveTrayBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
		bottomRightTerminal.z += archiveTrayBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;
	}

	/// <summary>
	/// Unlock and reset act on every instance, including ones created by EnsureThreadInstance for
	/// unregistered threads.
	/// </summary>
	public void UnlockAllNarratives()
	{
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			TMCNarrativeThread.Instance threadInstance = m_narrativeThreadInstanceIterator.Current;
			threadInstance.UnlockEntireThread();
		}
	}

	public void ResetAllNarratives()
	{
		m_narrativeThreadInstanceIterator = m_narrativeThreadInstanceValues.GetEnumerator();
		while(m_narrativeThreadInstanceIterator.MoveNext())
		{
			TMCNarrativeThread.Instance threadInstance = m_narrativeThreadInstanceIterator.Current;
			threadInstance.ResetEntireThread();
		}
	}

	/// <summary>
	/// Creates the instance first if it is missing, so resetting an unknown thread leaves a fresh,
	/// reset entry behind.
	/// </summary>
	public void ResetNarrativeThread(TMCNarrativeThread narrativeThreadPrefab)
	{
		TMCNarrativeThread.Instance threadInstance = EnsureThreadInstance(narrativeThreadPrefab);
		threadInstance.ResetEntireThread();
	}
}
