/*
 * Holds an ordered list of narrative actions plus an archive title and tooltip, and its nested
 * Instance tracks one thread's runtime state. The Instance builds one action instance per listed
 * action and marks which ones have been presented. It starts requested actions into a playing
 * list, and UpdateThread polls that list each tick, ending finished actions. It saves and loads
 * the presented set by action name, and as a GUI listener it builds the archive panel that lists
 * presented, archive-visible actions. Title and tooltip are localized on demand and cached until
 * the language option changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMCNarrativeThread : ScriptableObject
{
	[SerializeField]
	[Tooltip("The title seen in the archives of the player inventory. Put LOCALIZE: in front to treat this as a loc tag")] private string m_threadTitle = string.Empty;

	[SerializeField]
	[Tooltip("The text seen when highlighting within the archives of player inventory. Put LOCALIZE: in front to treat this as a loc tag")] private string m_threadTooltip = string.Empty;

	[Tooltip("All actions managed within this thread")]
	public List<TMCNarrativeAction> m_actionSequence = new List<TMCNarrativeAction>();

	[Tooltip("Should this thread be presented in the archives of the player inventory?")]
	public bool m_storeInArchives = true;
	
	/// <summary>
	/// Cached results of localization; an empty cached title means the cache is not filled, see
	/// EnsureLocalizedTitleAndTooltip.
	/// </summary>
	private string m_localizedTitle = string.Empty;
	private string m_localizedTooltip = string.Empty;
	private SupportedLanguage m_currentLocalizedLanguage;
	private List<TMCNarrativeAction>.Enumerator m_actionSequenceIterator;

	public class Instance : MC_GUIGenericButtonListenerInterface
	{
		public readonly TMCNarrativeThread m_threadPrefab;
		/// <summary>
		/// One instance per entry of the prefab's action sequence, in the same order, created once
		/// in the constructor; the presented flags that archives, progress counts and saves read
		/// live on these.
		/// </summary>
		private List<TMCNarrativeAction.Instance> m_knownActionInstances = new List<TMCNarrativeAction.Instance>();
		/// <summary>
		/// Instances started by PlaySpecificAction and not yet ended. Add has no duplicate check,
		/// so an action started again while still playing appears twice, and each Remove in
		/// UpdateThread takes out one copy.
		/// </summary>
		private List<TMCNarrativeAction.Instance> m_playingActionInstances = new List<TMCNarrativeAction.Instance>();

		/// <summary>
		/// These enumerators are fields reassigned at the start of each loop, so a loop must not
		/// call a method that reassigns the same field mid-loop; sequence loops that look up
		/// instances use the other field.
		/// </summary>
		private List<TMCNarrativeAction.Instance>.Enumerator m_actionInstancesIterator;
		private List<TMCNarrativeAction.Instance>.Enumerator m_currentActionInstancesUpdateIterator;
		private List<TMCNarrativeAction>.Enumerator m_actionSequenceIterator;
		// This is a scratch list used when we iterate over the action instances, because we may add new action instances to m_currentActionInstances during that loop
		private List<TMCNarrativeAction.Instance> m_actionInstancesForUpdating = new List<TMCNarrativeAction.Instance>();

		public Instance(TMCNarrativeThread threadPrefab)
		{
			m_threadPrefab = threadPrefab;

			// Iterate through the sequence of actions, instantiating an action instance for each one
			m_actionSequenceIterator = threadPrefab.m_actionSequence.GetEnumerator();
			while (m_actionSequenceIterator.MoveNext())
			{
				m_knownActionInstances.Add(m_actionSequenceIterator.Current.CreateNarrativeActionInstance());
			}
			// Clears every presented flag, so a new instance starts with nothing presented.
			ResetEntireThread();
		}

		/// <summary>
		/// Static scratch list shared by every thread instance: save fills it, and load replaces it
		/// with the list read from file.
		/// </summary>
		static private List<string> s_stringList = new List<string>();
		public string GetThreadTitle()
		{
			string title = m_threadPrefab.GetLocalizedTitle();
			// An empty localized title falls back to a fixed placeholder.
			if (title.Length == 0)
			{
				title = "UNTITLED NARRATIVE THREAD";
			}
			
			int numPublishedActions = 0;
			int numTotalActions = 0;
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				numTotalActions ++;
				
				if (m_actionInstancesIterator.Current.m_hasBeenPresented)
				{
					numPublishedActions ++;
				}
			}
			
			// Progress counts all known instances, including ones hidden from the archives; for
			// example 3 of 5 presented gives "Title (3/5)".
			title += " (" +
				numPublishedActions.ToString() + "/" +
				numTotalActions.ToString() + ")";
			return title;
		}
		
		public string GetThreadTooltip()
		{
			return m_threadPrefab.GetLocalizedTooltip();
		}

		/// <summary>
		/// True as soon as any instance is presented; a thread with no actions returns false.
		/// </summary>
		public bool HasThreadStarted()
		{
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				if (m_actionInstancesIterator.Current.m_hasBeenPresented)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Afterwards the archive panel lists every archive-visible action and the title shows n/n.
		/// </summary>
		public void UnlockEntireThread()
		{
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				m_actionInstancesIterator.Current.m_hasBeenPresented = true;
			}
		}

		public void ResetEntireThread()
		{
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				TMCNarrativeAction.Instance actioninstance = m_actionInstancesIterator.Current;
				// Only a null prefab is asserted; every flag is cleared regardless.
				UtilityMethods.Assert(null != actioninstance.m_actionPrefab, "NarrativeThread '" + m_threadPrefab.name + "' is missing an entry");
				actioninstance.m_hasBeenPresented = false;
			}
		}

		/// <summary>
		/// Returns true only when an instance was found and started. Every false path still calls
		/// the completion delegate with the prefab, so a caller waiting on it hears back either
		/// way.
		/// </summary>
		public bool PlaySpecificAction(TMCNarrativeAction actionPrefab, GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate, TMCNarrativeAction.CompletionDelegate completionDelegate)
		{
			// Search this thread for an action instance that matches the given action prefab
			TMCNarrativeAction.Instance currentActionInstance = null;
			
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				TMCNarrativeAction.Instance action = m_actionInstancesIterator.Current;

				if (action.m_actionPrefab != actionPrefab)
					continue;

				// We've found the instance that we we're looking for!

				if (action.m_hasBeenPresented && action.m_actionPrefab.CanOnlyBePresentedOnce())
				{
					if (completionDelegate != null)
					{
						completionDelegate(actionPrefab);
					}
					return false;
				}
				currentActionInstance = action;
				break;
			}

			// Did that fail because the thread's list of known action instances wasn't complete?
			if (currentActionInstance == null && m_threadPrefab.m_actionSequence.Contains(actionPrefab))
			{
				// The lookup compares prefabs by reference over the same known instance list.
				currentActionInstance = FindAssociatedActionInstance(actionPrefab);
			}

			if (currentActionInstance != null)
			{
				// We found an action instance to play
				m_playingActionInstances.Add(currentActionInstance);

				// The instance is already in the playing list when it starts, so UpdateThread
				// polls it for completion from then on.
				currentActionInstance.StartNarrativeAction(sourceObject, effectiveStartDelegate, completionDelegate);
				return true;
			}
			else
			{
				// action was specified not in the thread's sequence
				if (completionDelegate != null)
				{
					completionDelegate(actionPrefab);
				}
				return false;
			}
		}

		/// <summary>
		/// False both when the action is not in this thread and when it is present but not yet
		/// presented.
		/// </summary>
		public bool HasActionBeenPlayed(TMCNarrativeAction narrativeAction)
		{
			TMCNarrativeAction.Instance actionInstance = FindAssociatedActionInstance(narrativeAction);
			return (actionInstance != null && actionInstance.m_hasBeenPresented);
		}

		/// <summary>
		/// Linear search by reference; returns the first instance whose prefab matches, or null.
		/// </summary>
		private TMCNarrativeAction.Instance FindAssociatedActionInstance(TMCNarrativeAction actionPrefab)
		{
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				TMCNarrativeAction.Instance actionInstance = m_actionInstancesIterator.Current;
				if (actionPrefab == actionInstance.m_actionPrefab)
				{
					return actionInstance;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the prefab's sequence rather than the instances, so presented state is ignored;
		/// the first readable action whose log tag equals locTag exactly is returned, or null.
		/// </summary>
		public TMCNarrativeActionReadable FindReadableAction(string locTag)
		{
			m_actionSequenceIterator = m_threadPrefab.m_actionSequence.GetEnumerator();
			while (m_actionSequenceIterator.MoveNext())
			{
				TMCNarrativeActionReadable readableAction = m_actionSequenceIterator.Current as TMCNarrativeActionReadable;
				if (null == readableAction)
					continue;
				if (readableAction.m_LogLocalizedEntry == locTag)
				{
					return readableAction;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Walks the sequence in order, skipping explicit-only actions and presented ones; an
		/// action without an instance counts as unplayed. For example A presented, B explicit-only
		/// and C unplayed gives C, and null comes back once nothing eligible is left.
		/// </summary>
		public TMCNarrativeAction GetNextUnplayedActionPrefab()
		{
			m_actionSequenceIterator = m_threadPrefab.m_actionSequence.GetEnumerator();
			while (m_actionSequenceIterator.MoveNext())
			{
				TMCNarrativeAction currentVO = m_actionSequenceIterator.Current;
				if (currentVO.m_canOnlyBePlayedExplicitly)
					continue;
				TMCNarrativeAction.Instance actionInstance = FindAssociatedActionInstance(currentVO);
				if (actionInstance != null && actionInstance.m_hasBeenPresented)
					continue;
				return currentVO;
			}
			return null;
		}

		/// <summary>
		/// First non-null entry regardless of presented state; null for an empty or all-null
		/// sequence.
		/// </summary>
		public TMCNarrativeAction GetFirstActionPrefab()
		{
			m_actionSequenceIterator = m_threadPrefab.m_actionSequence.GetEnumerator();
			while (m_actionSequenceIterator.MoveNext())
			{
				TMCNarrativeAction action = m_actionSequenceIterator.Current;
				if (null != action)
				{
					return action;
				}
			}
			return null;
		}		
		
		public void UpdateThread(float deltaSeconds)
		{
			// Get all the actions currently active from this thread
			m_currentActionInstancesUpdateIterator = m_playingActionInstances.GetEnumerator();
			while (m_currentActionInstancesUpdateIterator.MoveNext())
			{
				m_actionInstancesForUpdating.Add(m_currentActionInstancesUpdateIterator.Current);
			}

			// Then update them without risking that iterator being invalidated.
			m_currentActionInstancesUpdateIterator = m_actionInstancesForUpdating.GetEnumerator();
			while (m_currentActionInstancesUpdateIterator.MoveNext())
			{
				TMCNarrativeAction.Instance currentActionInstance = m_currentActionInstancesUpdateIterator.Current;
				// Finish is checked before updating, so a finished instance is ended and removed
				// without a last update, and a running one gets this frame's time.
				if (currentActionInstance.IsNarrativeActionFinished())
				{
					currentActionInstance.EndNarrativeAction();
					m_playingActionInstances.Remove(currentActionInstance);
				}
				else
				{
					currentActionInstance.UpdateNarrativeAction(deltaSeconds);
				}
			}
			// Emptied after each pass so the next call copies only the playing list of that
			// moment.
			m_actionInstancesForUpdating.Clear();
		}

		public bool HasActionInPlay()
		{
			return m_playingActionInstances.Count > 0;
		}
		

		//////////////////////////////////////////////////////////
		// Load and Save methods ////////////////////////////////

		private string CreateNarrativeSaveTag(string propertyName)
		{
			// Keys are built from the asset name, so renaming a thread asset makes previously
			// saved state unreachable.
			string tag = m_threadPrefab.name + ".NarrativeThreadInstance." + propertyName;
			return tag;
		}
		
		// Signals this thread to write its state to the ES2 file if using the NarrativeSystem
		public void SaveNarrativeThreadInstance(ES2Writer activeWriter)
		{
			// Only names of presented actions are written; load matches them back by action asset
			// name, so renaming an action drops its saved presented state.
			s_stringList.Clear();
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				TMCNarrativeAction.Instance action = m_actionInstancesIterator.Current;
				if (action.m_hasBeenPresented)
				{
					s_stringList.Add(action.m_actionPrefab.name);
				}
			}
			activeWriter.Write(s_stringList, CreateNarrativeSaveTag("m_hasBeenPresented"));
		}

		/// <summary>
		/// Must run before LoadNarrativeThreadInstance, because loading only sets flags to true;
		/// without this reset, flags from the current session would survive the load.
		/// </summary>
		public void PreLoadNarrativeThreadInstance()
		{
			// Clear all the new post state
			ResetEntireThread();
		}

		// Signals this thread to load the ES2 file if using the NarrativeSystem
		public void LoadNarrativeThreadInstance(ES2Reader activeReader)
		{
			string tag = CreateNarrativeSaveTag("m_hasBeenPresented");
			// With no saved tag nothing changes, leaving every flag as the pre-load reset left it.
			if (activeReader.TagExists(tag))
			{
				// The list read from the file replaces the shared static scratch list.
				s_stringList = activeReader.ReadList<string>(tag);
				
				// Iterate through all the actions in this thread
				m_actionSequenceIterator = m_threadPrefab.m_actionSequence.GetEnumerator();
				while (m_actionSequenceIterator.MoveNext())
				{
					TMCNarrativeAction action = m_actionSequenceIterator.Current;
					
					// See if this action was played based on our saved data
					if (!s_stringList.Contains(action.name))
						continue;
					
					// Get the action instance associated with this action and let all the state be preserved
					TMCNarrativeAction.Instance actionInstance = FindAssociatedActionInstance(action);
					// Every sequence entry gets an instance in the constructor, so a null here
					// means the sequence and the instance list are out of step.
					UtilityMethods.Assert(!(null == actionInstance), "Something wrong happened because a narrative action instance is missing from a narrative thread");

					actionInstance.m_hasBeenPresented = true;
				}
			}
		}

		public void PostLoadNarrativeThreadInstance()
		{
		}

		//////////////////////////////////////////////////////////
		// MC_GUIGenericListener ////////////////////////////////

		public void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
		{
		}

        /// <summary>
        /// Builds this thread's archive panel. It hides the requesting button, anchors the layout
        /// next to it and places the waveform, then spawns the title with its progress count, and
        /// finally adds a tray with one button per presented, archive-visible action, each spawned
        /// with the action as its first argument.
        /// </summary>
        public void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton)
        {
            requestingButton.HideButton();

			// Setup target position
			Vector3 targetPosition = requestingButton.GetScreenCornerPos();

            // Left-align this box a bit against the requesting button
            Vector3 registrationPos = targetPosition;
            // Shifted along z by the box padding so the panel sits slightly off the button's
            // corner.
            registrationPos.z -= MindSpaceUIManager.kBoxPadding.x;
            MindSpaceUIManager.SetRegistrationPos(registrationPos, requestingButton.transform.rotation);

			// Position the waveform just below the bottom right corner of the target
			Vector3 waveformPosition = MindSpaceUIManager.kMindspaceRegistration.position + MindSpaceUIManager.kMindspaceRegistration.right * 4.0f + new Vector3(0.0f, -2.0f, 0.0f);
			MindSpaceUIManager.SetWaveformPositionAndRotation(MindSpaceUIManager.kMindspaceRegistration);
			// Assigned after the call above, so this position is the one that stands.
			MindSpaceUIManager.s_waveformObject.transform.position = waveformPosition;
			
			// Spawn title
			GameObject textObj = MC_GUIText.SpawnGUIText(
				GetThreadTitle(),
				MindSpaceUIManager.kMindspaceRegistration,
				MindSpaceUIManager.s_HeroGUIColor,
				MindSpaceUIManager.kStandardButtonSize,
				TextAnchor.MiddleLeft,
				TextAlignment.Left
				);
			MindSpaceUIManager.LineReturn(0.3f, targetPosition);

			// create tray for the buttons you can press
			MC_GUIScrollableTray tray = MC_GUIScrollableTray.SpawnScrollableTray(textObj.transform, targetPosition);

			// Spawn light text button for each piece of published content
			m_actionInstancesIterator = m_knownActionInstances.GetEnumerator();
			while (m_actionInstancesIterator.MoveNext())
			{
				TMCNarrativeAction.Instance actioninstance = m_actionInstancesIterator.Current;
				if (!actioninstance.m_hasBeenPresented)
					continue;
				TMCNarrativeAction action = actioninstance.m_actionPrefab;
				if (!action.IsVisibleInArchives())
					continue;
				string idString = action.GetLocalizedLabel();
				// Archive entries carry no price, so the price text is empty.
				string priceString = string.Empty;
				MC_GUIButton_Generic actionButton = MC_GUIButton_Generic.SpawnGenericButton(
					action,
					idString,
					priceString,
					MindSpaceUIManager.kMindspaceRegistration,
					null,
					MindSpaceUIManager.kTrayTextSize,
					false);
                tray.AddButton(actionButton);

			}
			
            // The same shared back button is passed for both back-button arguments.
            tray.SetupTray(MindSpaceUIManager.kTrayBoxLineWidth, MindSpaceUIManager.kBoxPadding, MC_GUIButton.s_associatedBackButton, MC_GUIButton.s_associatedBackButton);
        }

		/// <summary>
		/// Closing hides the waveform and rebuilds the inventory view the panel came from.
		/// </summary>
		public void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton)
		{
			MindSpaceUIManager.s_waveformObject.SetActive(false);
			MindSpaceUIManager.BuildPlayerInventory();
		}

		public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
		{
			return false;
		}

		public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
		{
			return false;
		}
	}

	private void EnsureLocalizedTitleAndTooltip()
	{
		TMCOptions options = GlobalManagers.GetInstance().m_options;
		// The cache is reused only when it is filled and the language still matches; an empty
		// localized title, as from an empty m_threadTitle, forces localization again on every
		// call.
		if (m_localizedTitle.Length > 0 && options.m_language == m_currentLocalizedLanguage)
			return;

		m_currentLocalizedLanguage = options.m_language;
		m_localizedTitle = UtilityMethods.GetOptionallyLocalizedString(m_threadTitle);
		m_localizedTooltip = UtilityMethods.GetOptionallyLocalizedString(m_threadTooltip);
	}

	public string GetLocalizedTitle()
	{
		EnsureLocalizedTitleAndTooltip();
		return m_localizedTitle;
	}

	public string GetLocalizedTooltip()
	{
		EnsureLocalizedTitleAndTooltip();
		return m_localizedTooltip;
	}
}
