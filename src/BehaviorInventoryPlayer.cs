/*
 * Keeps the player's inventory and builds the mindspace screens that show it. Group IDs sit in a
 * sorted list. Movements, actions and specials sit in sorted dictionaries that map each item to a
 * held count. While the body is a sky-bastard one (IsSkyBastard), the Add methods fill separate
 * known lists instead, and the trays and totals read those lists. First-time adds and removes that
 * pass triggerEvents are pushed to TMCListenForInventoryEvents actions in the active state of this
 * GameObject's PlayMaker FSMs. Saving uses tags built by CreateInventorySaveTag, and loading runs
 * PreLoadInventory, then LoadInventory, then PostLoadInventory; a long coroutine plays the
 * self-trap session before the workspace settings screen.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System.Collections;
using System.Collections.Generic;
using System;

// Something a BehaviorComPlayerExtension can have
public class BehaviorInventoryPlayer : MonoBehaviour
{
    /// <summary>
    /// Set true by GrantInventoryAfterVOCoroutine once the voice-over ends, and cleared by
    /// ResetInventory. SaveInventory writes it as true while that coroutine is still pending, so a
    /// save taken during the wait loads with the inventory already enabled.
    /// </summary>
    public bool m_playerInventoryEnabled = false;
    /// <summary>
    /// Starts true on a fresh component, but ResetInventory sets it false. A load then restores the
    /// saved value.
    /// </summary>
    public bool m_playerCanInspect = true;
    public bool m_playerCanSeeGhosts = false; // Needs to be earned in the story, would logically ride along with a player ability
    public bool m_playerCanAccessCL = false; // TMCCL :: Alpha feature to start getting player on board with upcoming CL program
    public bool m_playerCanSpray = false;
    public bool m_playerHasWaypointTool = true; // Starts true for now
    /// <summary>
    /// m_playerHasFinishedGame, m_playerHasEZBakeAccess and m_playerHasCheckedMazeVoicemail are
    /// saved and loaded here, and ResetInventory leaves them as they are.
    /// </summary>
    public bool m_playerHasFinishedGame = false;
    public bool m_playerHasEZBakeAccess = false; // Thrown in with the rest of the player stuff for expediancy
    public bool m_playerHasCheckedMazeVoicemail = false;

    /// <summary>
    /// Scratch enumerator shared by HasKey, HasGroupIDInInventory, SetLocalizedText and
    /// SaveInventory. Because it is one field, none of these methods may be called from inside
    /// another's loop over it, or the outer loop would go on walking the inner method's list.
    /// </summary>
    private List<GroupID>.Enumerator m_groupIDEnumerator;

    /// <summary>
    /// Group IDs the player holds, each at most once because AddGroupIDToInventory checks Contains.
    /// The list is sorted after each add, after a load and after a language change. OnPostLoad
    /// makes sure GroupID.ThePlayerID is in it.
    /// </summary>
    [NonSerialized]
    private List<GroupID> m_IDs = new List<GroupID>();
    /// <summary>
    /// Held movements mapped to their counts. Apart from ResetInventory, entries are never removed:
    /// a remove only lowers the count toward zero. The trays skip zero counts, and the totals add
    /// them as nothing.
    /// </summary>
    private SortedDictionary<MovementData, int> m_movements = new SortedDictionary<MovementData, int>();
    /// <summary>
    /// Like the other iterator fields below, it is reassigned with GetEnumerator right before each
    /// loop, so no method relies on its earlier position.
    /// </summary>
    private SortedDictionary<MovementData, int>.Enumerator m_movementsIterator;
        
    private SortedDictionary<ActionData, int> m_actions = new SortedDictionary<ActionData, int>();
    private SortedDictionary<ActionData, int>.Enumerator m_actionsIterator;

    private SortedDictionary<SpecialData, int> m_specials = new SortedDictionary<SpecialData, int>();
    private SortedDictionary<SpecialData, int>.Enumerator m_specialsIterator;

    /// <summary>
    /// IDs of creatures already scavenged. HasScavengedThisCreature looks here, and
    /// ExtractKnowledge lets the creature append to it through a ref.
    /// </summary>
    [NonSerialized]
    private List<GroupID> m_scavengedIDs = new List<GroupID>();
    private List<GroupID>.Enumerator m_scavengedIDsIterator;

    /// <summary>
    /// Movements met while collecting knowledge, with no counts. In sky-bastard mode the movement
    /// tray and the movement total read this list instead of m_movements.
    /// </summary>
    [NonSerialized]
    private List<MovementData> m_knownMovements = new List<MovementData>();
    private List<MovementData>.Enumerator m_knownMovementsIterator;

    [NonSerialized]
    private List<ActionData> m_knownActions = new List<ActionData>();
    private List<ActionData>.Enumerator m_knownActionsIterator;

    [NonSerialized]
    private List<SpecialData> m_knownSpecials = new List<SpecialData>();
    private List<SpecialData>.Enumerator m_knownSpecialsIterator;

    // Mindspace I/O
    private GameObject m_localBox;
    /// <summary>
    /// m_localBox and m_remoteBox are the two labels LocalRemoteBox moves a box between.
    /// m_boxObject is the box currently drawn, kept so the session sequence can destroy it after
    /// stopping that coroutine.
    /// </summary>
    private GameObject m_remoteBox;
    private GameObject m_boxObject;

    /// <summary>
    /// Shared by every instance. It is created by the first Start that finds it null and hidden on
    /// EverythingFullyLoaded. InitializeSessionSequence shows it, then destroys it and sets it back
    /// to null, so a later Start builds a fresh one.
    /// </summary>
    private static GameObject s_selfTrapSequenceAnimObject = null;
    private static ScriptedSequenceTrigger s_selfTrapTrigger = null;

    /// <summary>
    /// Point the player is turned to face when the self-trap sequence starts. It is set in the same
    /// Start call that creates the sequence object.
    /// </summary>
    private static Vector3 s_selfTrapBridgeTargetPos;

    // Array of all PlayMakerFSMs so we can broadcast Inventory modifications to them
    PlayMakerFSM[] m_playMakerFSMs;

    #region readOnlyStats
    // Optional scanning for gathering stats
    public bool m_hasVisitedMenu = false;
    /// <summary>
    /// Nothing in this class sets these stat flags to true; it only saves, loads and resets them.
    /// </summary>
    public bool m_hasVisitedInventory = false;
    public bool m_hasVisitedMap = false;
    public bool m_hasPlacedTrap = false;
    public bool m_hasPlacedWaypoint = false;
    public bool m_hasZoomed = false;
    public bool m_hasJumped = false;
    #endregion

    #region Completionist Stats
    /// <summary>
    /// GatherStatsForRedux fills these pairs only while the loaded level is 2-OverWorld; on other
    /// levels they keep the values last gathered or loaded. ResetInventory does not clear them.
    /// BuildMindspaceStatUpgrades shows a pair only when its acquired count is above zero.
    /// </summary>
    public int m_numCracksOpened = 0;
    public int m_numCracksTotal = 0;
    public int m_numAreasDiscovered = 0;
    public int m_numAreasTotal = 0;
    public int m_numNonspawnedCreaturesMarked = 0;
    public int m_numNonspawnedCreaturesTotal = 0;
    public int m_numStaticBodiesFilled = 0;
    public int m_numStaticBodiesTotal = 0;
    public int m_numLifeUpgradesAcquired = 0;
    public int m_numLifeUpgradesTotal = 0;
    public int m_numStatUpgradesAcquired = 0;
    public int m_numStatUpgradesTotal = 0;
    public int m_numAudioLogsAcquired = 0;
    public int m_numAudioLogsTotal = 0;
    public int m_numCommentaryInOverworldAcquired = 0;
    public int m_numCommentaryInOverworldTotal = 0;
    public int m_numDevNotesInOverworldAcquired = 0;
    public int m_numDevNotesInOverworldTotal = 0;
    #endregion

    private int m_creatureStatCount = 0; // Hold separate so don't have to go searching through the whole m_upgrades list every time

    /// <summary>
    /// Cached from IsSkyBastard in Start. The Add methods use it to decide whether to fill the
    /// known lists, while they check IsSkyBastard again, live, to decide whether to skip the
    /// counted dictionaries. Before Start runs it is false, so adds made earlier leave the known
    /// lists alone.
    /// </summary>
    [NonSerialized]
    private bool m_collectingKnowledge = false;
    
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Initialize 
        m_playMakerFSMs = GetComponents<PlayMakerFSM>();
    }
    
    // Use this for initialization
    void Start ()
    {
        m_collectingKnowledge = WorldManager.s_PlayerBody.IsSkyBastard();

        // Map screen inventory circuit stuff
        if (null == s_selfTrapSequenceAnimObject)
        {
            // can do this in Awake because SendMessage("GetHasWaypointTool") called by MapManager
            //  within its Start method:
            s_selfTrapSequenceAnimObject = Instantiate(GlobalManagers.GetInstance().m_TutorialManager.m_trapSelfPrefab, MindSpaceUIManager.m_MindSpaceObject.transform.position, Quaternion.identity) as GameObject;
            // The prefab needs a child named SceneMarker that carries a ScriptedSequenceTrigger,
            // because InitializeSessionSequence calls RunSequence on it.
            s_selfTrapTrigger = s_selfTrapSequenceAnimObject.transform.FindChild("SceneMarker").GetComponent<ScriptedSequenceTrigger>();

            {	// Position light hanging from bridge - look at override gameobject if there is one (should be in the
                // BWScenePrefab version of RC6 prefab), else assume 1000 units fwd of the player
                GameObject bridgeViewTarget = GameObject.Find("BridgeViewTarget");
                // Without a BridgeViewTarget in the scene, the target is 1000 units straight
                // ahead. Example: a player at (0,0,0) facing +z gets (0,0,1000).
                if (null == bridgeViewTarget)
                {
                    s_selfTrapBridgeTargetPos = this.transform.position + 1000f * this.transform.forward;
                }
                else
                {
                    s_selfTrapBridgeTargetPos = bridgeViewTarget.transform.position;
                }
            }
        }

        // TEMP: Remove any null GroupIDs from inventory
        UtilityMethods.TrimNullsFromList(ref m_IDs);
        
        // These delegates are registered in Start, so OnPostLoad and SetLocalizedText respond only
        // to events raised after this component has started.
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
        gm.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);
    }

    /// <summary>
    /// Acts only on EverythingFullyLoaded; every other post-load event falls through to the empty
    /// default. It hides the self-trap object until DoTrapIntro needs it and makes sure the
    /// player's own ID is held, localized and sorted into place.
    /// </summary>
    private void OnPostLoad(TMCPostLoadEvent notedEvent)
    {
        switch (notedEvent)
        {

            case TMCPostLoadEvent.EverythingFullyLoaded:
            {
                s_selfTrapSequenceAnimObject.SetActive(false);
                if (!m_IDs.Contains(GroupID.ThePlayerID))
                {
                    GroupID.ThePlayerID.EnsureLocalizedNameAndTooltips();
                    m_IDs.Add(GroupID.ThePlayerID);
                }
                m_IDs.Sort();
                break;

            }
            default:
            {
            	break;
            }
        }
    }

    /// <summary>
    /// Runs on a language change. It refreshes the name and tooltips of every item in the five
    /// lists and re-sorts each one. The three dictionaries cannot be re-sorted in place, so each is
    /// rebuilt by adding every key and count into a new SortedDictionary, which orders them by
    /// comparing the refreshed keys. If two keys now compare equal, that Add throws
    /// ArgumentException.
    /// </summary>
    private void SetLocalizedText()
    {
        m_groupIDEnumerator = m_scavengedIDs.GetEnumerator();
        while (m_groupIDEnumerator.MoveNext())
        {
            m_groupIDEnumerator.Current.EnsureLocalizedNameAndTooltips();
        }
        // Sorting right after the refresh puts the list in the order the refreshed items compare
        // in. List.Sort is not stable, so items that compare equal may swap places.
        m_scavengedIDs.Sort();

        m_knownMovementsIterator = m_knownMovements.GetEnumerator();
        while (m_knownMovementsIterator.MoveNext())
        {
            m_knownMovementsIterator.Current.EnsureLocalizedNameAndTooltips();
        }
        m_knownMovements.Sort();

        m_knownActionsIterator = m_knownActions.GetEnumerator();
        while (m_knownActionsIterator.MoveNext())
        {
            m_knownActionsIterator.Current.EnsureLocalizedNameAndTooltips();
        }
        m_knownActions.Sort();

        m_knownSpecialsIterator = m_knownSpecials.GetEnumerator();
        while (m_knownSpecialsIterator.MoveNext())
        {
            m_knownSpecialsIterator.Current.EnsureLocalizedNameAndTooltips();
        }
        m_knownSpecials.Sort();

        m_groupIDEnumerator = m_IDs.GetEnumerator();
        while (m_groupIDEnumerator.MoveNext())
        {
            m_groupIDEnumerator.Current.EnsureLocalizedNameAndTooltips();
        }
        m_IDs.Sort();

        // Sorted dictionaries cleverly sort by key, but the keys themselves have changed now
        SortedDictionary<MovementData, int> temp = new SortedDictionary<MovementData, int>();
        SortedDictionary<ActionData, int> temp2 = new SortedDictionary<ActionData, int>();
        SortedDictionary<SpecialData, int> temp3 = new SortedDictionary<SpecialData, int>();

        // Adding to temp while walking m_movements is allowed because only temp changes during the
        // loop. m_movements is replaced after the loop ends.
        m_movementsIterator = m_movements.GetEnumerator();
        MovementData tempMovementData = null;
        while (m_movementsIterator.MoveNext())
        {
            tempMovementData = m_movementsIterator.Current.Key;
            tempMovementData.EnsureLocalizedNameAndTooltips();
            temp.Add(tempMovementData, m_movementsIterator.Current.Value);
        }
        m_movements = temp;

        m_actionsIterator = m_actions.GetEnumerator();
        ActionData tempActionData = null;
        while (m_actionsIterator.MoveNext())
        {
            tempActionData = m_actionsIterator.Current.Key;
            tempActionData.EnsureLocalizedNameAndTooltips();
            temp2.Add(tempActionData, m_actionsIterator.Current.Value);
        }
        m_actions = temp2;

        m_specialsIterator = m_specials.GetEnumerator();
        SpecialData tempSpecialData = null;
        while (m_specialsIterator.MoveNext())
        {
            tempSpecialData = m_specialsIterator.Current.Key;
            tempSpecialData.EnsureLocalizedNameAndTooltips();
            temp3.Add(tempSpecialData, m_specialsIterator.Current.Value);
        }
        m_specials = temp3;
    }

    // Methods to make sure it's okay to add items to the inventory
    public bool HasKnowledgeWorthExtracting(BehaviorComCreature creatureCom)
    {
        // m_collectingKnowledge was fixed in Start, so this check does not follow a later change
        // of body.
        if (!m_collectingKnowledge)
        {
            return false;
        }
        // Only a sky-bastard body has knowledge worth extracting. For it the creature checks
        // the known lists, which are passed by ref.
        return creatureCom.HasLootToOffer(ref m_knownMovements, ref m_knownActions, ref m_knownSpecials);
    }
    /// <summary>
    /// Does nothing outside knowledge collection. Otherwise the creature appends to the scavenged
    /// IDs and the three known lists through the refs. Unlike the Add methods, nothing here
    /// localizes or re-sorts what was appended.
    /// </summary>
    public void ExtractKnowledge(BehaviorComCreature creatureCom)
    {
        if (m_collectingKnowledge)
        {
            creatureCom.ScavengeForKnowledge(ref m_scavengedIDs, ref m_knownMovements, ref m_knownActions, ref m_knownSpecials);
        }
    }
    /// <summary>
    /// These four Ensure methods add an item only if it is absent. They leave order and
    /// localization as they are, so the lists are sorted again only by SetLocalizedText, a load, or
    /// a later Add that inserts something.
    /// </summary>
    public void EnsureScavengedID(GroupID id)
    {
        UtilityMethods.AddToListIfUnique(ref m_scavengedIDs, id);
    }
    public void EnsureScavengedMovement(MovementData md)
    {
        UtilityMethods.AddToListIfUnique(ref m_knownMovements, md);
    }
    public void EnsureScavengedAction(ActionData ad)
    {
        UtilityMethods.AddToListIfUnique(ref m_knownActions, ad);
    }
    public void EnsureScavengedSpecial(SpecialData sd)
    {
        UtilityMethods.AddToListIfUnique(ref m_knownSpecials, sd);
    }

    /// <summary>
    /// Uses List.Contains, so the match follows GroupID's equality. An empty list gives false.
    /// </summary>
    public bool HasScavengedThisCreature(GroupID id)
    {
        return m_scavengedIDs.Contains(id);
    }

    // Methods that allow us to query what's in the inventory
    public bool HasKey(GroupID keyID)
    {
        // Walks every held ID and asks the requested key whether it is a candidate within that
        // ID's group, returning true on the first yes. An empty inventory, or no match at all,
        // gives false.
        m_groupIDEnumerator = m_IDs.GetEnumerator();
        while (m_groupIDEnumerator.MoveNext())
        {
            GroupID groupID = m_groupIDEnumerator.Current;
            // Vanilla: Always enemy view, but hero mode can use only allied or enemy, as
            // allied naturally passes as both...
            if (keyID.IsCandidateWithinThisGroup(groupID))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasGroupIDInInventory(GroupID keyID)
    {
        // Exact match with ==, unlike HasKey's group test. It returns on the first hit and gives
        // false for an empty list.
        m_groupIDEnumerator = m_IDs.GetEnumerator();
        while (m_groupIDEnumerator.MoveNext())
        {
            GroupID groupID = m_groupIDEnumerator.Current;
            if (keyID == groupID)
            {
                return true;
            }
        }
        return false;
    }
	
	// Used when receiving whitelists
	public void AddGroupIDToInventory(GroupID gd, bool triggerEvents = false)
	{
        // Null is ignored. An ID already held is not added again, and events fire only on its
        // first add. Events always use the AllyID type, whatever the ID is. NoteDataDiscovery gets
        // an empty message here, unlike the movement, action and special adds.
        if (null == gd)
        {
            return;
        }
		
        bool bWasAlreadyPossessed = m_IDs.Contains(gd);
        if (!bWasAlreadyPossessed)
        {
            gd.EnsureLocalizedNameAndTooltips();
            m_IDs.Add(gd); // So only one of each copy in the inventory
            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(gd, PlaymakerInventoryType.AllyID, true);
                MindSpaceUIManager.NoteDataDiscovery(string.Empty);
            }
            // The list is sorted only when it actually changed.
            m_IDs.Sort();
        }
	}

    /// <summary>
    /// Uses two separate gates. The known list is filled when m_collectingKnowledge (cached at
    /// Start) is set, and the counted dictionary is skipped when the body is a sky-bastard one
    /// right now. Example in normal mode: three adds of one movement leave a count of 3. Events and
    /// the popup come only from the first add, and only if that call passed triggerEvents.
    /// </summary>
    public void AddMovementToInventory(MovementData md, bool triggerEvents = false)
    {
        if (null == md)
        {
            return;
        }

        // Are we just collecting knowledge as we explore rather than running a real game with a limited inventory?
        if (m_collectingKnowledge)
        {
            // Yes, so just make sure we have the knowledge but don't add it to the inventory
            md.EnsureLocalizedNameAndTooltips();
            // AddToListIfUnique reports whether it inserted, so a repeat skips the sort.
            if (UtilityMethods.AddToListIfUnique(ref m_knownMovements, md))
            {
                m_knownMovements.Sort();
            }
        }

        // We don't bother putting knowledge in the player's inventory if return true here
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return;
        }

        int moveCount = 0;
        // TryGetValue leaves moveCount at 0 when the key is absent. A movement that was removed
        // down to 0 is still a key, so adding it again only bumps the count and fires no event or
        // popup.
        bool bWasAlreadyPossessed = m_movements.TryGetValue(md, out moveCount);

        if (bWasAlreadyPossessed)
        {
            moveCount++;
            m_movements[md] = moveCount;
        }
        else
        {
            m_movements.Add(md, 1);
            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(md, PlaymakerInventoryType.Movement, true);
                // The popup shows the localized movement name and, on a second line, the acquired
                // suffix.
                MindSpaceUIManager.NoteDataDiscovery(md.GetLocalizedMovementName() + '\n' + TMCStrings.POPUP_ACQUIRED_SUFFIX);
            }
            
        }

    }

    /// <summary>
    /// Lowers the count by one, never below zero, and never removes the key. A missing key or a
    /// zero count leaves everything unchanged and fires nothing. Sky-bastard bodies return early
    /// because their known lists hold no counts to lower.
    /// </summary>
    public void RemoveMovementFromInventory(MovementData md, bool triggerEvents)
    {
        if (null == md)
        {
            return;
        }

        // We don't bother putting knowledge in the player's inventory if return true here
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return;
        }

        int moveCount = 0;
        bool bWasAlreadyPossessed = m_movements.TryGetValue(md, out moveCount);

        if (bWasAlreadyPossessed && moveCount > 0)
        {
            --moveCount;
            m_movements[md] = moveCount;

            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(md, PlaymakerInventoryType.Movement, false);
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as AddMovementToInventory, with ActionData, m_knownActions,
    /// m_actions and the Action inventory type.
    /// </summary>
    public void AddActionToInventory(ActionData ad, bool triggerEvents = false)
    {
        if (null == ad)
        {
            return;
        }

        // Are we just collecting knowledge as we explore rather than running a real game with a limited inventory?
        if (m_collectingKnowledge)
        {
            ad.EnsureLocalizedNameAndTooltips();
            if (UtilityMethods.AddToListIfUnique(ref m_knownActions, ad))
            {
                m_knownActions.Sort();
            }
        }

        // We don't bother putting knowledge in the player's inventory if return true here
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return;
        }
        
        int actionCount = 0;
        bool bWasAlreadyPossessed = m_actions.TryGetValue(ad, out actionCount);

        if (bWasAlreadyPossessed)
        {
            actionCount++;
            m_actions[ad] = actionCount;
        }
        else
        {
            m_actions.Add(ad, 1);
            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(ad, PlaymakerInventoryType.Action, true);
                MindSpaceUIManager.NoteDataDiscovery(ad.GetLocalizedActionName() + '\n' + TMCStrings.POPUP_ACQUIRED_SUFFIX);
            }
        }
    }

    /// <summary>
    /// Same rules as RemoveMovementFromInventory: the count stops at zero, the key stays, and an
    /// event fires only when the count actually drops and triggerEvents is set.
    /// </summary>
    public void RemoveActionFromInventory(ActionData ad, bool triggerEvents)
    {
        if (null == ad)
        {
            return;
        }

        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return;
        }

        int actionCount = 0;
        bool bWasAlreadyPossessed = m_actions.TryGetValue(ad, out actionCount);

        if (bWasAlreadyPossessed && actionCount > 0)
        {
            actionCount--;
            m_actions[ad] = actionCount;

            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(ad, PlaymakerInventoryType.Action, false);
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as AddMovementToInventory, for specials and the Special inventory
    /// type.
    /// </summary>
    public void AddSpecialToInventory(SpecialData sd, bool triggerEvents = false)
    {
        if (null == sd)
        {
            return;
        }

        // Are we just collecting knowledge as we explore rather than running a real game with a limited inventory?
        if (m_collectingKnowledge)
        {
            sd.EnsureLocalizedNameAndTooltips();
            if (UtilityMethods.AddToListIfUnique(ref m_knownSpecials, sd))
            {
                m_knownSpecials.Sort();
            }
        }

        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return;
        }

        int specialCount = 0;
        bool bWasAlreadyPossessed = m_specials.TryGetValue(sd, out specialCount);

        if (bWasAlreadyPossessed)
        {
            specialCount++;
            m_specials[sd] = specialCount;
        }
        else
        {
            m_specials.Add(sd, 1);
            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(sd, PlaymakerInventoryType.Special, true);
                MindSpaceUIManager.NoteDataDiscovery(sd.GetLocalizedSpecialName() + '\n' + TMCStrings.POPUP_ACQUIRED_SUFFIX);
            }
        }
    }

    public void RemoveSpecialFromInventory(SpecialData sd, bool triggerEvents)
    {
        if (null == sd)
        {
            return;
        }

        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return;
        }

        int specialCount = 0;
        bool bWasAlreadyPossessed = m_specials.TryGetValue(sd, out specialCount);

        if (bWasAlreadyPossessed && specialCount > 0)
        {
            specialCount--;
            m_specials[sd] = specialCount;

            if (triggerEvents == true)
            {
                TriggerPlaymakerInventoryEvent(sd, PlaymakerInventoryType.Special, false);
            }
        }
    }

    public int GetCreatureStatCount()
    {
        return m_creatureStatCount;
    }

    /// <summary>
    /// Bumps the separate creature stat counter. It then shows a red popup for 7 seconds using the
    /// localized ReceivedStatUpgrade string. BuildMindspaceStatUpgrades prints this counter.
    /// </summary>
    public void AddCreatureStatToInventory()
    {
        m_creatureStatCount++;
		string message = UtilityMethods.GetLocalizedString("ReceivedStatUpgrade");
		
        GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(message,7f, Color.red,false);
    }

    public void RemoveCreatureStatFromInventory()
    {
        UtilityMethods.Assert(m_creatureStatCount > 0, "RemoveCreatureStatFromInventory got called when empty", gameObject);
        m_creatureStatCount--;
    }

    /// <summary>
    /// Reaches only the FSMs that Awake collected from this GameObject, and within them only the
    /// TMCListenForInventoryEvents actions of each FSM's current active state. An FSM with no
    /// active state, or whose active state lacks such an action, misses the change. Each matching
    /// action gets the item, its inventory type, the add or remove flag, and true as the last
    /// argument.
    /// </summary>
    private void TriggerPlaymakerInventoryEvent(MonoBehaviour prefabComponent, PlaymakerInventoryType inventoryType, bool bAdd)
    {
        if (m_playMakerFSMs != null)
        {
            foreach (PlayMakerFSM fsm in m_playMakerFSMs)
            {
                FsmState state = fsm.Fsm.ActiveState;
                if (state != null)
                {
                    FsmStateAction[] actions = state.Actions;
                    int actionCount = actions.Length;
                    for (int i = 0; i < actionCount; i++)
                    {
                        TMCListenForInventoryEvents inventoryEventAction = actions[i] as TMCListenForInventoryEvents;
                        if (inventoryEventAction != null)
                        {
                            inventoryEventAction.TriggerInventoryModified(prefabComponent, inventoryType, bAdd, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the tray title at the start position, shifted right by the box padding. When the tray
    /// is opened from a button while a creature is inspected, it also writes that creature's
    /// display name and the category beside the button. It boxes the button and draws a vertical
    /// line between the header's top edge and the back button's top edge. It returns the header's
    /// transform, which the scrollable tray is spawned under.
    /// </summary>
    private Transform BuildMindspaceTrayHeader(MC_GUIButton sourceButton, string trayTitle, string category, Vector3 startPosition, float trayTextSize)
    {
        // Add the small header which has the type of button at the top
        Vector3 headerStartPos = startPosition;
        headerStartPos.x += MindSpaceUIManager.kBoxPadding.x;
        MindSpaceUIManager.SetRegistrationPos(headerStartPos);
        GameObject headerText = MC_GUIText.SpawnGUIText(trayTitle,
                                                        MindSpaceUIManager.kMindspaceRegistration,
                                                        MindSpaceUIManager.s_HeroGUIColor,
                                                        trayTextSize,
                                                        TextAnchor.MiddleLeft,
                                                        TextAlignment.Left);

        // We're either going to use first line options for IDs or the rest for non-IDs - just taking safer path here
        BehaviorComCreature behaviourComForTrayOwner = MindSpaceUIManager.m_InspectedBehaviors as BehaviorComCreature;
        // The as-cast gives null for any inspected behavior that is not a BehaviorComCreature, and
        // that skips the whole block.
        if ((null != sourceButton) && (null != behaviourComForTrayOwner))
        {
            GlobalManagers gm = GlobalManagers.GetInstance();

            // Kick off trays tutorial if warranted
            if (TutorialManager.s_doAmbientCommentaryFromOldPro &&
                    gm.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.PlayerTray))
            {
                // WaitForTrayTutorial hides the back button and helper text until the tutorial's
                // voice-over ends.
                StartCoroutine(WaitForTrayTutorial());
            }

            headerStartPos.x = sourceButton.renderer.bounds.max.x;
            headerStartPos.x += MindSpaceUIManager.kBoxPadding.x;
            MindSpaceUIManager.SetRegistrationPos(headerStartPos);
            GameObject nestedText = MC_GUIText.SpawnGUIText((behaviourComForTrayOwner.GetOwningBody() as BodyComponentNPC).GetDisplayName() + " " + category,
                                                            MindSpaceUIManager.kMindspaceRegistration,
                                                            MindSpaceUIManager.s_DefaultGUITextColor,
                                                            trayTextSize,
                                                            TextAnchor.MiddleLeft,
                                                            TextAlignment.Left);

            // Parenting the nested text, and below it the box and the line, under the header means
            // destroying the header also destroys them.
            nestedText.transform.SetParent(headerText.transform);

            // Put a box and a line around the IDs they were inspecting that lead back to the button they clicked
            GameObject nestedTextBox = TMC_GUIUtilityMethods.DrawBoxAroundObject(sourceButton.gameObject,
                                                                                    MindSpaceUIManager.s_DefaultGUITextColor,
                                                                                    MindSpaceUIManager.kTrayBoxLineWidth,
                                                                                    MindSpaceUIManager.kBoxPadding);
            nestedTextBox.transform.SetParent(nestedText.transform);

            Vector3 boxLineStart = headerStartPos;
            boxLineStart.x += (0.5f * MindSpaceUIManager.kBoxPadding.x);
            boxLineStart.y = headerText.renderer.bounds.max.y;
            Vector3 boxLineEnd = boxLineStart;
            boxLineEnd.y = MC_GUIButton.s_associatedBackButton.renderer.bounds.max.y;
            TMC_GUIUtilityMethods.SpawnLine(nestedText.gameObject,
                                            boxLineStart,
                                            boxLineEnd,
                                            MindSpaceUIManager.s_DefaultGUITextColor,
                                            MindSpaceUIManager.kTrayBoxLineWidth);
        }

        MindSpaceUIManager.SetRegistrationPos(startPosition);
        // Moves the registration down 1.5 × kTrayLineOffset from the start, clearing the header
        // line for whatever is spawned next.
        MindSpaceUIManager.LineReturn(MindSpaceUIManager.kTrayLineOffset * 1.5f, startPosition);
        MindSpaceUIManager.m_mindSpaceInstance.m_mindspacePlayerTray.Add(headerText);

        return headerText.transform;
    }


    /// <summary>
    /// The implicit bool conversion of sourceButton picks the title: a live button gives the
    /// hero-inventory title, and null gives the available-names title. Without a source button the
    /// tray is view-only and has no Nothing entry. bEnemyButton chooses the enemy or ally category
    /// label and is passed to every ID button.
    /// </summary>
    public void BuildMindspaceIDTray(MC_GUIButton sourceButton, Vector3 startPosition, float trayTextSize, bool bEnemyButton)
    {
        Transform trayTransform = BuildMindspaceTrayHeader(sourceButton,
                                                            sourceButton ? TMCStrings.HERO_INVENTORY : TMCStrings.AVAILABLE_NAMES,
                                                            bEnemyButton ? TMCStrings.ENEMY : TMCStrings.ALLY,
                                                            startPosition,
                                                            trayTextSize);

        // Invoke the scrollable tray
        MC_GUIScrollableTray scrollTray = MC_GUIScrollableTray.SpawnScrollableTray(trayTransform, startPosition);

        // Populate the appropriate text for reliable button behavior
        MC_GUIButton_Back backButton = MC_GUIButton.s_associatedBackButton;
        MC_GUIButton.ButtonContext buttonContext = MC_GUIButton.ButtonContext.PlayerOwned;

        MC_GUIButton_ID noneSoFarButton = null;
        if (null == sourceButton)
        {
            buttonContext = MC_GUIButton.ButtonContext.ViewOnly;
        }
        else
        {
            noneSoFarButton = MC_GUIButton_ID.SpawnIDButton(TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, buttonContext, bEnemyButton, trayTextSize);
            scrollTray.AddButton(noneSoFarButton);
        }

        // True only on the level named 3-DemoScene. It is used below only while
        // GroupID.s_overrideHeroID is set.
        bool bE4Demo = Application.loadedLevelName == "3-DemoScene";

        // First NULL option is "blank" for selecting no ID
        for (int i = 0; i < m_IDs.Count; ++i)
        {
            GroupID nextID = m_IDs[i];
            // Null entries are skipped here as well as by the TrimNullsFromList call in Start.
            if (nextID == null)
            {
                continue;
            }

            // Do not use the player ID when we're overriding heroID since that's not how inventory works
            if (null != GroupID.s_overrideHeroID)
            {
                // we are overriding heroID, so don't list the player - confusing otherwise
                if (nextID == GroupID.ThePlayerID)
                {
                    continue;
                }
                
                // E4Demo restricts IDs beyond the player when overridingHeroID
                if (bE4Demo && !nextID.m_canBeUsedInE4Demo)
                {
                    continue;
                }

            }

            // Each ID shows its localized group name with the infinity suffix, because IDs carry
            // no counts.
            MC_GUIButton_ID newIDButton = MC_GUIButton_ID.SpawnIDButton(nextID.GetLocalizedGroupName() + TMCStrings.TIMES_INFINITY,
                                                                        MindSpaceUIManager.kMindspaceRegistration,
                                                                        nextID,
                                                                        buttonContext,
                                                                        bEnemyButton,
                                                                        trayTextSize);
            scrollTray.AddButton(newIDButton);
        }

        // Focus starts on the source button if it can still be selected, otherwise on the back
        // button. A view-only tray always starts on the back button.
        MC_GUIButton startSelection = sourceButton;
        if ((null == startSelection) || (!startSelection.IsSelectable()))
        {
            startSelection = backButton;
        }
        scrollTray.SetupTray(MindSpaceUIManager.kTrayBoxLineWidth,
                                MindSpaceUIManager.kBoxPadding,
                                backButton,
                                startSelection);
    }

    /// <summary>
    /// In sky-bastard mode it lists every known movement with the infinity suffix. Otherwise it
    /// lists each held movement with its count and skips zero counts. Example: held {A:2, B:0},
    /// opened from a button, gives a Nothing button and then one button reading A's localized name
    /// followed by " (2)".
    /// </summary>
    public void BuildMindspaceMovementTray(MC_GUIButton sourceButton, Vector3 startPosition, float trayTextSize)
    {
        Transform trayTransform = BuildMindspaceTrayHeader(sourceButton,
                                                            sourceButton ? TMCStrings.HERO_INVENTORY : TMCStrings.AVAILABLE_MOVEMENT,
                                                            TMCStrings.LABEL_MOVEMENT_PROPERTY,
                                                            startPosition,
                                                            trayTextSize);

        // Invoke the scrollable tray
        MC_GUIScrollableTray scrollTray = MC_GUIScrollableTray.SpawnScrollableTray(trayTransform, startPosition);

        // Populate the appropriate text for reliable button behavior
        MC_GUIButton_Back backButton = MC_GUIButton.s_associatedBackButton;
        MC_GUIButton.ButtonContext buttonContext = MC_GUIButton.ButtonContext.PlayerOwned;
        MC_GUIButton_Movement noneSoFarButton = null;
        if (null == sourceButton)
        {
            buttonContext = MC_GUIButton.ButtonContext.ViewOnly;
        }
        else
        {
            noneSoFarButton = MC_GUIButton_Movement.SpawnMovementButton(TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, buttonContext, trayTextSize);
            scrollTray.AddButton(noneSoFarButton);
        }

        MC_GUIButton_Movement lastButton = noneSoFarButton;

        // Special case for skybastard
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            // simple iterate over the list
            m_knownMovementsIterator = m_knownMovements.GetEnumerator();
            while (m_knownMovementsIterator.MoveNext())
            {
                MovementData md = m_knownMovementsIterator.Current;
                lastButton = MC_GUIButton_Movement.SpawnMovementButton(md.GetLocalizedMovementName() + TMCStrings.TIMES_INFINITY, MindSpaceUIManager.kMindspaceRegistration, md, buttonContext, trayTextSize);
                scrollTray.AddButton(lastButton);
            }
        }
        else
        {
            // More complex scenario: we have inventory counts
            // Now add one for each movement type, but skip empties
            m_movementsIterator = m_movements.GetEnumerator();
            while (m_movementsIterator.MoveNext())
            {
                KeyValuePair<MovementData, int> current = m_movementsIterator.Current;
                MovementData key = current.Key;
                int moveCount = current.Value;

                if (0 == moveCount)
                {
                    continue;
                }

                string message = key.GetLocalizedMovementName() + " (" + moveCount + ')';
                MC_GUIButton_Movement newMovementButton = MC_GUIButton_Movement.SpawnMovementButton(message, MindSpaceUIManager.kMindspaceRegistration, key, buttonContext, trayTextSize);
                scrollTray.AddButton(newMovementButton);
                lastButton = newMovementButton;
            }
        }

        MC_GUIButton startSelection = sourceButton;
        if ((null == startSelection) || (!startSelection.IsSelectable()))
        {
            startSelection = backButton;
        }
        scrollTray.SetupTray(MindSpaceUIManager.kTrayBoxLineWidth,
                                MindSpaceUIManager.kBoxPadding,
                                backButton,
                                startSelection);
    }

    /// <summary>
    /// Same layout as the movement tray. In sky-bastard mode on the 3-DemoScene level, known
    /// actions whose CanBeUsedInE4Demo is false are left out. The counted branch has no demo
    /// filter.
    /// </summary>
    public void BuildMindspaceActionTray(MC_GUIButton sourceButton, Vector3 startPosition, float trayTextSize)
    {
        Transform trayTransform = BuildMindspaceTrayHeader(sourceButton, 
                                                            sourceButton ? TMCStrings.HERO_INVENTORY : TMCStrings.AVAILABLE_ACTIONS,
                                                            TMCStrings.LABEL_ACTION_PROPERTY,
                                                            startPosition,
                                                            trayTextSize);

        // Invoke the scrollable tray
        MC_GUIScrollableTray scrollTray = MC_GUIScrollableTray.SpawnScrollableTray(trayTransform, startPosition);

        // Populate the appropriate text for reliable button behavior
        MC_GUIButton_Back backButton = MC_GUIButton.s_associatedBackButton;
        MC_GUIButton.ButtonContext buttonContext = MC_GUIButton.ButtonContext.PlayerOwned;
        MC_GUIButton_Action noneSoFarButton = null;
        if (null == sourceButton)
        {
            buttonContext = MC_GUIButton.ButtonContext.ViewOnly;
        }
        else
        {
            noneSoFarButton = MC_GUIButton_Action.SpawnActionButton(TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, buttonContext, trayTextSize);
            scrollTray.AddButton(noneSoFarButton);
        }

        MC_GUIButton_Action lastButton = noneSoFarButton;

        // Special case for skybastard
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            bool bE4Demo = Application.loadedLevelName == "3-DemoScene";

            // simple iterate over the list
            m_knownActionsIterator = m_knownActions.GetEnumerator();
            while (m_knownActionsIterator.MoveNext())
            {
                ActionData ad = m_knownActionsIterator.Current;
                if (bE4Demo && !ad.CanBeUsedInE4Demo())
                {
                    continue;
                }

                lastButton = MC_GUIButton_Action.SpawnActionButton(ad.GetLocalizedActionName() + TMCStrings.TIMES_INFINITY, MindSpaceUIManager.kMindspaceRegistration, ad, buttonContext, trayTextSize);
                scrollTray.AddButton(lastButton);
            }
        }
        else
        {
            // More complex scenario: we have inventory counts
            // Now add one for each movement type, but skip empties
            m_actionsIterator = m_actions.GetEnumerator();
            while (m_actionsIterator.MoveNext())
            {
                KeyValuePair<ActionData, int> current = m_actionsIterator.Current;
                ActionData key = current.Key;
                int actionCount = current.Value;

                if (0 == actionCount)
                {
                    continue;
                }

                string message = key.GetLocalizedActionName() + " (" + actionCount + ')';
                MC_GUIButton_Action newActionButton = MC_GUIButton_Action.SpawnActionButton(message, MindSpaceUIManager.kMindspaceRegistration, key, buttonContext, trayTextSize);
                scrollTray.AddButton(newActionButton);
                lastButton = newActionButton;
            }
        }

        MC_GUIButton startSelection = sourceButton;
        if ((null == startSelection) || (!startSelection.IsSelectable()))
        {
            startSelection = backButton;
        }
        scrollTray.SetupTray(MindSpaceUIManager.kTrayBoxLineWidth,
                                MindSpaceUIManager.kBoxPadding,
                                backButton,
                                startSelection);
    }

    /// <summary>
    /// Takes its parameters in (button, text size, position) order, unlike the ID, movement and
    /// action trays, which take the position before the size. In sky-bastard mode, known specials
    /// that fail CanBeUsedBySkyBastardPlayer are skipped. The counted branch skips only zero
    /// counts.
    /// </summary>
    public void BuildMindspaceSpecialTray(MC_GUIButton sourceButton, float trayTextSize, Vector3 startPosition)
    {
        Transform trayTransform = BuildMindspaceTrayHeader(sourceButton,
                                                             sourceButton ? TMCStrings.HERO_INVENTORY : TMCStrings.AVAILABLE_SPECIALS,
                                                             TMCStrings.LABEL_SPECIALS_PROPERTY,
                                                             startPosition,
                                                            trayTextSize);

        // Invoke the scrollable tray
        MC_GUIScrollableTray scrollTray = MC_GUIScrollableTray.SpawnScrollableTray(trayTransform, startPosition);

        // Populate the appropriate text for reliable button behavior
        MC_GUIButton_Back backButton = MC_GUIButton.s_associatedBackButton;
        MC_GUIButton_Special noneSoFarButton = null;
        MC_GUIButton.ButtonContext buttonContext = MC_GUIButton.ButtonContext.PlayerOwned;
        if (null == sourceButton)
        {
            buttonContext = MC_GUIButton.ButtonContext.ViewOnly;
        }
        else
        {
            noneSoFarButton = MC_GUIButton_Special.SpawnSpecialButton(TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, buttonContext, trayTextSize);
            scrollTray.AddButton(noneSoFarButton);
        }

        MC_GUIButton_Special lastButton = noneSoFarButton;

        // Special case for skybastard
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            // simple iterate over the list
            m_knownSpecialsIterator = m_knownSpecials.GetEnumerator();
            while (m_knownSpecialsIterator.MoveNext())
            {
                SpecialData sd = m_knownSpecialsIterator.Current;
                if (!sd.CanBeUsedBySkyBastardPlayer())
                {
                    continue;
                }
                lastButton = MC_GUIButton_Special.SpawnSpecialButton(sd.GetLocalizedSpecialName() + TMCStrings.TIMES_INFINITY, MindSpaceUIManager.kMindspaceRegistration, sd, buttonContext, trayTextSize);
                scrollTray.AddButton(lastButton);
            }
        }
        else
        {
            // More complex scenario: we have inventory counts
            // Now add one for each movement type, but skip empties
            m_specialsIterator = m_specials.GetEnumerator();
            while (m_specialsIterator.MoveNext())
            {
                KeyValuePair<SpecialData, int> current = m_specialsIterator.Current;
                SpecialData key = current.Key;
                int specialCount = current.Value;

                if (0 == specialCount)
                {
                    continue;
                }

                string message = key.GetLocalizedSpecialName() + " (" + specialCount + ')';
                MC_GUIButton_Special newSpecialButton = MC_GUIButton_Special.SpawnSpecialButton(message, MindSpaceUIManager.kMindspaceRegistration, key, buttonContext, trayTextSize);
                scrollTray.AddButton(newSpecialButton);
                lastButton = newSpecialButton;
            }
        }

        MC_GUIButton startSelection = sourceButton;
        if ((null == startSelection) || (!startSelection.IsSelectable()))
        {
            startSelection = backButton;
        }
        scrollTray.SetupTray(MindSpaceUIManager.kTrayBoxLineWidth,
                                MindSpaceUIManager.kBoxPadding,
                                backButton,
                                startSelection);
    }

#region saveLoadMethods
    /// <summary>
    /// One scratch list shared by all instances. SaveInventory clears and refills it for each list
    /// category in turn.
    /// </summary>
    static List<string> stringList = new List<string>();

    /// <summary>
    /// Example: a savedInstanceID of "X" and the property "movements" give the tag
    /// "X.Inventory.movements". Save and load build tags the same way, so the property names must
    /// match on both sides.
    /// </summary>
    protected static string CreateInventorySaveTag(string savedInstanceID, string propertyName)
    {
    	string fullname = savedInstanceID + ".Inventory." + propertyName;
    	return fullname;
    }
    /// <summary>
    /// Refreshes every completionist pair from the managers' out parameters, but only on the
    /// 2-OverWorld level. On any other level the fields keep their values, so a save or the stats
    /// screen there shows the figures last gathered or loaded.
    /// </summary>
    private void GatherStatsForRedux()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        switch (Application.loadedLevelName)
        {
            case "2-OverWorld":
                gm.m_LifePoolManager.GetNumActiveWells(out m_numCracksOpened, out m_numCracksTotal);
            	gm.m_MapManager.GetNumDiscoveredAreas(out m_numAreasDiscovered, out m_numAreasTotal);
            	gm.m_NPCManager.GetNumNonspawnedCreaturesMarked(out m_numNonspawnedCreaturesMarked, out m_numNonspawnedCreaturesTotal);
            	gm.m_WorldManager.GetNumStaticMasterBodiesFilled(out m_numStaticBodiesFilled, out m_numStaticBodiesTotal);
            	gm.m_WorldManager.GetNumLifeUpgrades(out m_numLifeUpgradesAcquired, out m_numLifeUpgradesTotal);
            	gm.m_WorldManager.GetNumCommentaries(out m_numCommentaryInOverworldAcquired, out m_numCommentaryInOverworldTotal, out m_numDevNotesInOverworldAcquired, out m_numDevNotesInOverworldTotal);
            	gm.m_WorldManager.GetNumStatUpgradesAndAudioLogs(out m_numStatUpgradesAcquired, out m_numStatUpgradesTotal, out m_numAudioLogsAcquired, out m_numAudioLogsTotal);
            	break;
            default:
            	break;
            // We could track a few others outside the overworld but they're so easy to count up here we'll skip them?
        }
    }
    /// <summary>
    /// Lists are written as lists of item names, and counted dictionaries as name-to-count
    /// dictionaries, so LoadInventory can map each name back through SaveLoadManager. The tags must
    /// match LoadInventory's exactly, including specials stored under savedSpecials and held IDs
    /// under groupIDs.
    /// </summary>
    public void SaveInventory(ES2Writer activeWriter, string savedInstanceID)
    {
        stringList.Clear();
        m_groupIDEnumerator = m_IDs.GetEnumerator();
        while (m_groupIDEnumerator.MoveNext())
        {
            GroupID groupID = m_groupIDEnumerator.Current;
            // Null IDs are left out of the saved groupIDs list.
            if (null == groupID)
            {
                continue;
            }
            stringList.Add(groupID.name);
        }
        activeWriter.Write(stringList, CreateInventorySaveTag(savedInstanceID, "groupIDs"));

        stringList.Clear();
        m_scavengedIDsIterator = m_scavengedIDs.GetEnumerator();
        while (m_scavengedIDsIterator.MoveNext())
        {
            GroupID groupID = m_scavengedIDsIterator.Current;
            stringList.Add(groupID.name);
        }
        activeWriter.Write(stringList, CreateInventorySaveTag(savedInstanceID, "m_scavengedIDs"));

        stringList.Clear();
        m_knownMovementsIterator = m_knownMovements.GetEnumerator();
        while (m_knownMovementsIterator.MoveNext())
        {
            MovementData movementData = m_knownMovementsIterator.Current;
            stringList.Add(movementData.name);
        }
        activeWriter.Write(stringList, CreateInventorySaveTag(savedInstanceID, "m_knownMovements"));

        stringList.Clear();
        m_knownActionsIterator = m_knownActions.GetEnumerator();
        while (m_knownActionsIterator.MoveNext())
        {
            ActionData actionData = m_knownActionsIterator.Current;
            stringList.Add(actionData.name);
        }
        activeWriter.Write(stringList, CreateInventorySaveTag(savedInstanceID, "m_knownActions"));

        stringList.Clear();
        m_knownSpecialsIterator = m_knownSpecials.GetEnumerator();
        while (m_knownSpecialsIterator.MoveNext())
        {
            SpecialData specialData = m_knownSpecialsIterator.Current;
            stringList.Add(specialData.name);
        }
        activeWriter.Write(stringList, CreateInventorySaveTag(savedInstanceID, "m_knownSpecials"));


        Dictionary<string, int> savedMovements = new Dictionary<string, int>();
        m_movementsIterator = m_movements.GetEnumerator();
        while (m_movementsIterator.MoveNext())
        {
            KeyValuePair<MovementData, int> current = m_movementsIterator.Current;
            MovementData key = current.Key;
            // Dictionary.Add throws if two keys share a name, so item names must be unique within
            // each category.
            savedMovements.Add(key.name, current.Value);
        }
        activeWriter.Write(savedMovements, CreateInventorySaveTag(savedInstanceID, "movements"));

        Dictionary<string, int> savedActions = new Dictionary<string, int>();
        m_actionsIterator = m_actions.GetEnumerator();
        while (m_actionsIterator.MoveNext())
        {
            KeyValuePair<ActionData, int> current = m_actionsIterator.Current;
            ActionData key = current.Key;
            savedActions.Add(key.name, current.Value);
        }
        activeWriter.Write(savedActions, CreateInventorySaveTag(savedInstanceID, "actions"));

        Dictionary<string, int> savedSpecials = new Dictionary<string, int>();
        m_specialsIterator = m_specials.GetEnumerator();
        while (m_specialsIterator.MoveNext())
        {
            KeyValuePair<SpecialData, int> current = m_specialsIterator.Current;
            SpecialData key = current.Key;
            int specialCount = current.Value;
            savedSpecials.Add(key.name, specialCount);
        }
        activeWriter.Write(savedSpecials, CreateInventorySaveTag(savedInstanceID, "savedSpecials"));

        // CL access is written first, then the inventory-enabled flag. That flag is written as
        // true when GrantInventoryAfterVOCoroutine is still pending, so a save made during the
        // wait loads with the inventory enabled.
        activeWriter.Write(m_playerCanAccessCL, CreateInventorySaveTag(savedInstanceID, "m_playerCanAccessCL"));

        // m_playerControl 
        activeWriter.Write(((m_playerInventoryEnabled == true) || (null != m_activeGrantInventoryAfterVOCoroutine)), CreateInventorySaveTag(savedInstanceID, "m_playerInventoryEnabled"));
        activeWriter.Write(m_playerCanSpray, CreateInventorySaveTag(savedInstanceID, "m_playerCanSpray"));
        activeWriter.Write(m_playerCanInspect, CreateInventorySaveTag(savedInstanceID, "m_playerCanInspect"));
        activeWriter.Write(m_playerCanSeeGhosts, CreateInventorySaveTag(savedInstanceID, "m_playerCanSeeGhosts"));
        activeWriter.Write(m_playerHasWaypointTool, CreateInventorySaveTag(savedInstanceID, "m_playerHasWaypointTool"));
        activeWriter.Write(m_playerHasEZBakeAccess, CreateInventorySaveTag(savedInstanceID, "m_playerHasEZBakeAccess"));
        activeWriter.Write(m_playerHasFinishedGame, CreateInventorySaveTag(savedInstanceID, "m_playerHasFinishedGame"));
        activeWriter.Write(m_playerHasCheckedMazeVoicemail, CreateInventorySaveTag(savedInstanceID, "m_playerHasCheckedMazeVoicemail"));

        // true stats stuff
        activeWriter.Write(m_hasVisitedMenu, CreateInventorySaveTag(savedInstanceID, "m_hasVisitedMenu"));
        activeWriter.Write(m_hasVisitedInventory, CreateInventorySaveTag(savedInstanceID, "m_hasVisitedInventory"));
        activeWriter.Write(m_hasVisitedMap, CreateInventorySaveTag(savedInstanceID, "m_hasVisitedMap"));
        activeWriter.Write(m_hasPlacedTrap, CreateInventorySaveTag(savedInstanceID, "m_hasPlacedTrap"));
        activeWriter.Write(m_hasPlacedWaypoint, CreateInventorySaveTag(savedInstanceID, "m_hasPlacedWaypoint"));
        activeWriter.Write(m_hasZoomed, CreateInventorySaveTag(savedInstanceID, "m_hasZoomed"));
        activeWriter.Write(m_hasJumped, CreateInventorySaveTag(savedInstanceID, "m_hasJumped"));

        // The stat counter is saved next. GatherStatsForRedux runs just before the completionist
        // pairs are written, so an overworld save carries current figures rather than the ones
        // from the last load.
        activeWriter.Write(m_creatureStatCount, CreateInventorySaveTag(savedInstanceID, "m_creatureStatCount"));

        // Gather up completionist stats
        GatherStatsForRedux();

        activeWriter.Write(m_numCracksOpened, CreateInventorySaveTag(savedInstanceID, "m_numCracksOpened"));
        activeWriter.Write(m_numCracksTotal, CreateInventorySaveTag(savedInstanceID, "m_numCracksTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numAreasDiscovered, CreateInventorySaveTag(savedInstanceID, "m_numAreasDiscovered"));
        activeWriter.Write(m_numAreasTotal, CreateInventorySaveTag(savedInstanceID, "m_numAreasTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numNonspawnedCreaturesMarked, CreateInventorySaveTag(savedInstanceID, "m_numNonspawnedCreaturesMarked"));
        activeWriter.Write(m_numNonspawnedCreaturesTotal, CreateInventorySaveTag(savedInstanceID, "m_numNonspawnedCreaturesTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numStaticBodiesFilled, CreateInventorySaveTag(savedInstanceID, "m_numStaticBodiesFilled"));
        activeWriter.Write(m_numStaticBodiesTotal, CreateInventorySaveTag(savedInstanceID, "m_numStaticBodiesTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numLifeUpgradesAcquired, CreateInventorySaveTag(savedInstanceID, "m_numLifeUpgradesAcquired"));
        activeWriter.Write(m_numLifeUpgradesTotal, CreateInventorySaveTag(savedInstanceID, "m_numLifeUpgradesTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numStatUpgradesAcquired, CreateInventorySaveTag(savedInstanceID, "m_numStatUpgradesAcquired"));
        activeWriter.Write(m_numStatUpgradesTotal, CreateInventorySaveTag(savedInstanceID, "m_numStatUpgradesTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numAudioLogsAcquired, CreateInventorySaveTag(savedInstanceID, "m_numAudioLogsAcquired"));
        activeWriter.Write(m_numAudioLogsTotal, CreateInventorySaveTag(savedInstanceID, "m_numAudioLogsTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numCommentaryInOverworldAcquired, CreateInventorySaveTag(savedInstanceID, "m_numCommentaryInOverworldAcquired"));
        activeWriter.Write(m_numCommentaryInOverworldTotal, CreateInventorySaveTag(savedInstanceID, "m_numCommentaryInOverworldTotal")); // Not strictly necessary, but useful it epxploring save files
        activeWriter.Write(m_numDevNotesInOverworldAcquired, CreateInventorySaveTag(savedInstanceID, "m_numDevNotesInOverworldAcquired"));
        activeWriter.Write(m_numDevNotesInOverworldTotal, CreateInventorySaveTag(savedInstanceID, "m_numDevNotesInOverworldTotal")); // Not strictly necessary, but useful it epxploring save files
    }

    /// <summary>
    /// Empties all eight collections and sets the inventory, CL, inspect, waypoint, spray and ghost
    /// flags, the stat flags and the creature stat count to false or zero. m_playerCanInspect and
    /// m_playerHasWaypointTool start true on a fresh component but are false after this.
    /// </summary>
    public void ResetInventory()
    {
        m_IDs.Clear();
        m_movements.Clear();
        m_actions.Clear();
        m_specials.Clear();

        m_scavengedIDs.Clear();
        m_knownMovements.Clear();
        m_knownActions.Clear();
        m_knownSpecials.Clear();

        m_playerInventoryEnabled = false;
        m_playerCanAccessCL = false;
        m_playerCanInspect = false;
        m_playerHasWaypointTool = false;
        m_playerCanSpray = false;
        m_playerCanSeeGhosts = false; // Needs to be earned in the story

        // True stats stuff
        m_hasVisitedMenu = false;
        m_hasVisitedInventory = false;
        m_hasVisitedMap = false;
        m_hasPlacedTrap = false;
        m_hasPlacedWaypoint = false;
        m_hasZoomed = false;
        m_hasJumped = false;

        m_creatureStatCount = 0;
    }

    /// <summary>
    /// Must run before LoadInventory, which appends to the lists and adds dictionary keys without
    /// clearing anything. Loading twice without it would duplicate list entries and make the
    /// dictionary Add throw on a repeated key.
    /// </summary>
    public void PreLoadInventory()
    {
        ResetInventory();
    }

    public void LoadInventory(ES2Reader activeReader, string savedInstanceID)
    {
        SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;

        // Each saved name is turned back into a GroupID by SaveLoadManager.GetGroupIDFromName and
        // localized before being appended. The list is sorted once at the end.
        IList<string> myGroupIDs = activeReader.ReadList<string>(CreateInventorySaveTag(savedInstanceID, "groupIDs"));
        GroupID tempGroupID;
        foreach (string idName in myGroupIDs)
        {
            tempGroupID = saveLoadManager.GetGroupIDFromName(idName);
            tempGroupID.EnsureLocalizedNameAndTooltips();
            m_IDs.Add(tempGroupID);
        }
        m_IDs.Sort();

        MovementData tempMoveData;
        ActionData tempActionData;
        SpecialData tempSpecialData;

        // This is a recent addition to the save table, so guard against missing it
        string scavTag = CreateInventorySaveTag(savedInstanceID, "m_scavengedIDs");
        // When the scavenged tag is absent, the three known lists are not read either, because the
        // four are read as one set, and they stay as PreLoadInventory left them.
        bool bExists = activeReader.TagExists(scavTag);
        if (bExists)
        {
            myGroupIDs = activeReader.ReadList<string>(scavTag);
            foreach (string idName in myGroupIDs)
            {
                tempGroupID = saveLoadManager.GetGroupIDFromName(idName);
                tempGroupID.EnsureLocalizedNameAndTooltips();
                m_scavengedIDs.Add(tempGroupID);
            }
            m_scavengedIDs.Sort();

            // scavengedIDs and knownKnowledge are companions - if the old data is missing one, the other makes no sense
            IList<string> knownMovements = activeReader.ReadList<string>(CreateInventorySaveTag(savedInstanceID, "m_knownMovements"));
            foreach (string knowledgeName in knownMovements)
            {
                tempMoveData = saveLoadManager.GetMovementFromName(knowledgeName);
                tempMoveData.EnsureLocalizedNameAndTooltips();
                m_knownMovements.Add(tempMoveData);
            }
            m_knownMovements.Sort();

            IList<string> knownActions = activeReader.ReadList<string>(CreateInventorySaveTag(savedInstanceID, "m_knownActions"));
            foreach (string knowledgeName in knownActions)
            {
                tempActionData = saveLoadManager.GetActionFromName(knowledgeName);
                tempActionData.EnsureLocalizedNameAndTooltips();
                m_knownActions.Add(tempActionData);
            }
            m_knownActions.Sort();

            IList<string> knownSpecials = activeReader.ReadList<string>(CreateInventorySaveTag(savedInstanceID, "m_knownSpecials"));
            foreach (string knowledgeName in knownSpecials)
            {
                tempSpecialData = saveLoadManager.GetSpecialFromName(knowledgeName);
                tempSpecialData.EnsureLocalizedNameAndTooltips();
                m_knownSpecials.Add(tempSpecialData);
            }
            m_knownSpecials.Sort();
        }

        // Counts are restored exactly as saved, zeros included. A zero entry therefore stays a
        // key, and a later add of that item fires no event or popup.
        Dictionary<string, int> dictNames = activeReader.ReadDictionary<string, int>(CreateInventorySaveTag(savedInstanceID, "movements"));
        foreach (KeyValuePair<string, int> names in dictNames)
        {
            tempMoveData = saveLoadManager.GetMovementFromName(names.Key);
            m_movements.Add(tempMoveData, names.Value);
        }

        dictNames = activeReader.ReadDictionary<string, int>(CreateInventorySaveTag(savedInstanceID, "actions"));
        foreach (KeyValuePair<string, int> names in dictNames)
        {
            tempActionData = saveLoadManager.GetActionFromName(names.Key);
            m_actions.Add(tempActionData, names.Value);
        }

        dictNames = activeReader.ReadDictionary<string, int>(CreateInventorySaveTag(savedInstanceID, "savedSpecials"));
        foreach (KeyValuePair<string, int> names in dictNames)
        {
            string specialsName = names.Key;
            tempSpecialData = saveLoadManager.GetSpecialFromName(specialsName);
            m_specials.Add(tempSpecialData, names.Value);
        }
                
        // Read player ability flags
        // TMCCL :: CL access is an oddball that slipping into pre-RC4 saves (not counting as a break?)
        m_playerCanAccessCL = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerCanAccessCL"));

        // These flags are read with plain Read, unlike the SafeRead calls below for the maze
        // voicemail flag and m_hasJumped.
        m_playerInventoryEnabled = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerInventoryEnabled"));
        m_playerCanSpray = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerCanSpray"));
        m_playerCanInspect = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerCanInspect"));
        m_playerCanSeeGhosts = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerCanSeeGhosts"));
        m_playerHasWaypointTool = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerHasWaypointTool"));
        m_playerHasFinishedGame = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerHasFinishedGame"));
        m_playerHasEZBakeAccess = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_playerHasEZBakeAccess"));

        UtilityMethods.SafeRead(ref m_playerHasCheckedMazeVoicemail, activeReader, CreateInventorySaveTag(savedInstanceID, "m_playerHasCheckedMazeVoicemail"));

        // True stats stuff
        m_hasVisitedMenu = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_hasVisitedMenu"));
        m_hasVisitedInventory = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_hasVisitedInventory"));
        m_hasVisitedMap = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_hasVisitedMap"));
        m_hasPlacedTrap = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_hasPlacedTrap"));
        m_hasPlacedWaypoint = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_hasPlacedWaypoint"));
        m_hasZoomed = activeReader.Read<bool>(CreateInventorySaveTag(savedInstanceID, "m_hasZoomed"));
        UtilityMethods.SafeRead(ref m_hasJumped, activeReader, CreateInventorySaveTag(savedInstanceID, "m_hasJumped"));

        // The rest of the completionist block is read only when SafeRead of m_numCracksOpened
        // returns true. Otherwise those fields keep the values they already hold.
        m_creatureStatCount = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_creatureStatCount"));

        // Stat stuff was broken out in redux, special slow down notification
        if (UtilityMethods.SafeRead(ref m_numCracksOpened, activeReader, CreateInventorySaveTag(savedInstanceID, "m_numCracksOpened")))
        {
            m_numCracksTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numCracksTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numAreasDiscovered = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numAreasDiscovered"));
        	m_numAreasTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numAreasTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numNonspawnedCreaturesMarked = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numNonspawnedCreaturesMarked"));
        	m_numNonspawnedCreaturesTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numNonspawnedCreaturesTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numStaticBodiesFilled = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numStaticBodiesFilled"));
        	m_numStaticBodiesTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numStaticBodiesTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numLifeUpgradesAcquired = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numLifeUpgradesAcquired"));
        	m_numLifeUpgradesTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numLifeUpgradesTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numStatUpgradesAcquired = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numStatUpgradesAcquired"));
        	m_numStatUpgradesTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numStatUpgradesTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numAudioLogsAcquired = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numAudioLogsAcquired"));
        	m_numAudioLogsTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numAudioLogsTotal")); // Not strictly necessary, but useful it epxploring save files
        	m_numCommentaryInOverworldAcquired = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numCommentaryInOverworldAcquired"));
        	m_numCommentaryInOverworldTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numCommentaryInOverworldTotal")); // Not strictly necessary, but useful it epxploring save files
            m_numDevNotesInOverworldAcquired = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numDevNotesInOverworldAcquired"));
            m_numDevNotesInOverworldTotal = activeReader.Read<int>(CreateInventorySaveTag(savedInstanceID, "m_numDevNotesInOverworldTotal")); // Not strictly necessary, but useful it epxploring save files
        }
    }

    public void PostLoadInventory()
    {
        // The FALSESTART achievement is unlocked through the steam manager whenever the post-load
        // happens on the 2-OverWorld level.
        if (Application.loadedLevelName == "2-OverWorld")
        {
            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_FALSESTART);
        }
    }
#endregion
#region mindspace screens

    /// <summary>
    /// Unpauses the simulation inside the mindspace, turns the corrupt look off and clears the
    /// text, then starts the self-trap coroutine. That coroutine needs the sequence object created
    /// in Start.
    /// </summary>
    public void DoTrapIntro()
    {
        MindSpaceUIManager.UnpauseSimulationWithinMindspace();
        MindSpaceUIManager.SetCorruptMindspace(false);
        MindSpaceUIManager.ClearMindspaceText(true);

        StartCoroutine(InitializeSessionSequence());
    }

    /// <summary>
    /// The Inventory tutorial is attempted only when ambient commentary is on. The inventory is
    /// built either way.
    /// </summary>
    public void DoMindspacePlayerInventory()
    {
        // Run Mindspace Collection Intro if needed
        GlobalManagers gm = GlobalManagers.GetInstance();
        if (TutorialManager.s_doAmbientCommentaryFromOldPro)
        {
            gm.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.Inventory);
        }

        BuildMindspacePlayerInventory();
    }

    /// <summary>
    /// Builds four panels: item listings, stat upgrades, archived narratives and archived
    /// tutorials. Each hands back four terminal points, and the panels are wired in a ring:
    /// listings to narratives, narratives to tutorials, tutorials to stats, and stats back to the
    /// listings. Each circuit starts at one terminal and moves 1.0 along x or z. It passes that
    /// inset point and a point 1.0 in from the far terminal to ConnectCircuitry, which works on the
    /// path list by ref, then ends at the far terminal.
    /// </summary>
    private void BuildMindspacePlayerInventory()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();

        GameObject circuitRoot;
        Vector3 leftIDCircuit;
        Vector3 rightMovementCircuit;
        Vector3 rightActionCircuit;
        Vector3 leftSpecialCircuit;
        BuildMindspaceItemListings(out circuitRoot, out leftIDCircuit, out rightMovementCircuit, out rightActionCircuit, out leftSpecialCircuit);

        Vector3 leftStatIn;
        Vector3 leftStatMid;
        Vector3 rightStatMid;
        Vector3 rightStatOut;
        BuildMindspaceStatUpgrades(out leftStatIn, out leftStatMid, out rightStatMid, out rightStatOut);

        Vector3 rightVoIn;
        Vector3 rightVoMid;
        Vector3 leftVoMid;
        Vector3 leftVoOut;
        gm.m_narrativeThreadManager.BuildMindspaceArchivedNarratives(out rightVoIn, out rightVoMid, out leftVoMid, out leftVoOut);

        Vector3 rightSafetyIn;
        Vector3 rightSafetyMid;
        Vector3 leftSafetyMid;
        Vector3 leftSafetyOut;
        gm.m_TutorialManager.BuildMindspaceArchivedTutorials(out rightSafetyIn, out rightSafetyMid, out leftSafetyMid, out leftSafetyOut);


        // Both insets are 1.0. Changing either one moves where every circuit leaves or reaches a
        // panel.
        const float kLeftWallDown = 1.0f;       // Inset of wall
        const float kRightWallDown = 1.0f; // Inset of wall
        Vector3 wallIsland;
        Vector3 rightWall;
        Vector3 leftWall;

        // From the item listings to the narratives
        wallIsland = rightActionCircuit;
        // The circuit lists are static and reused, so each is cleared before it is rebuilt.
        // Example: a start terminal at (4,2,0) adds (4,2,0), then passes the inset point (3,2,0)
        // on.
        s_circuitInvToNarrative.Clear();
        s_circuitInvToNarrative.Add(wallIsland);
        wallIsland.x -= kLeftWallDown;
        rightWall = rightVoIn;
        rightWall.z -= kRightWallDown;
        TMC_GUIUtilityMethods.ConnectCircuitry(ref s_circuitInvToNarrative, wallIsland, rightWall);
        s_circuitInvToNarrative.Add(rightVoIn);
        TMC_GUIUtilityMethods.SpawnCircuit(circuitRoot, s_circuitInvToNarrative);

        wallIsland = leftVoMid;
        s_circuitNarrativeToTutorials.Clear();
        s_circuitNarrativeToTutorials.Add(wallIsland);
        wallIsland.z += kRightWallDown;
        leftWall = rightSafetyIn;
        leftWall.x -= kLeftWallDown;
        TMC_GUIUtilityMethods.ConnectCircuitry(ref s_circuitNarrativeToTutorials, wallIsland, leftWall);
        s_circuitNarrativeToTutorials.Add(rightSafetyIn);
        TMC_GUIUtilityMethods.SpawnCircuit(circuitRoot, s_circuitNarrativeToTutorials);

        wallIsland = leftSafetyMid;
        s_circuitStatsToTutorials.Clear();
        s_circuitStatsToTutorials.Add(wallIsland);
        wallIsland.x += kLeftWallDown;
        rightWall = leftStatIn;
        rightWall.z += kRightWallDown;
        TMC_GUIUtilityMethods.ConnectCircuitry(ref s_circuitStatsToTutorials, wallIsland, rightWall);
        s_circuitStatsToTutorials.Add(leftStatIn);
        TMC_GUIUtilityMethods.SpawnCircuit(circuitRoot, s_circuitStatsToTutorials);

        wallIsland = rightStatMid;
        s_circuitInvToStats.Clear();
        s_circuitInvToStats.Add(wallIsland);
        wallIsland.z -= kRightWallDown;
        leftWall = leftIDCircuit;
        leftWall.x += kLeftWallDown;
        TMC_GUIUtilityMethods.ConnectCircuitry(ref s_circuitInvToStats, wallIsland, leftWall);
        s_circuitInvToStats.Add(leftIDCircuit);
        TMC_GUIUtilityMethods.SpawnCircuit(circuitRoot, s_circuitInvToStats);
    }

    /// <summary>
    /// Clears the mindspace and lays out one line each for the number of held IDs, the action
    /// total, the movement total and the specials total. Each line is followed by a view-only
    /// button that opens its tray. The combined bounds of these lines get a box and four corner
    /// terminals for the circuits. The goal line, the inspect hint and the exit button are not part
    /// of the boxed bounds.
    /// </summary>
    public void BuildMindspaceItemListings(out GameObject circuitRoot,
        out Vector3 topLeftTerminal, out Vector3 bottomLeftTerminal, out Vector3 topRightTerminal, out Vector3 bottomRightTerminal)
    {
        MindSpaceUIManager.SetCorruptMindspace(false);
        // Marks that the player's own inventory is on screen; ShowWorkspaceSettings and the
        // session sequence set the same flag.
        MindSpaceUIManager.bInspectingPlayerInventory = true;
        MindSpaceUIManager.ClearMindspaceText(true);

        Vector3 startPosition = MindSpaceUIManager.kMindspaceRegistration.position;
        GameObject inventoryHeaderText = MC_GUIText.SpawnGUIText(TMCStrings.HERO_DECLARATION, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);

        // Explicitly encapsulate header line since RendererToScreenPoints doesn't seem to count LineRendererText;
        // initialize back to beginning of new line
        MindSpaceUIManager.SetRegistrationPos(startPosition);
        MindSpaceUIManager.LineReturn(0.3f, startPosition);

        Bounds inventoryBounds = new Bounds(); // Just a default to replace at start, since Encapsulate is unreliable with nulls
        // m_IDs.Count includes ThePlayerID, which OnPostLoad makes sure is held.
        string newline = TMCStrings.YOU_KNOW + " " + m_IDs.Count;
        GameObject textObject = MC_GUIText.SpawnGUIText(newline, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        inventoryBounds = textObject.renderer.bounds;

        MC_GUIButton_ID idTrigger = null;
        idTrigger = MC_GUIButton_ID.SpawnIDButton(TMCStrings.NAME_PLURAL,
                                                    MindSpaceUIManager.kMindspaceRegistration,
                                                    null,
                                                    MC_GUIButton.ButtonContext.ViewOnly,
                                                    true,
                                                    MindSpaceUIManager.kStandardButtonSize);
        inventoryBounds.Encapsulate(idTrigger.renderer.bounds);

        MindSpaceUIManager.LineReturn(0.3f, startPosition);

        // Sky-bastard mode counts the distinct known actions; otherwise the held counts are
        // summed. Example: held actions {A:2, B:0, C:1} print 3.
        int nextCount = 0;
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            nextCount = m_knownActions.Count;
        }
        else
        {
            m_actionsIterator = m_actions.GetEnumerator();
            while (m_actionsIterator.MoveNext())
            {
                nextCount += m_actionsIterator.Current.Value;
            }
        }
        newline = TMCStrings.AND + " " + TMCStrings.HOLD + " " + nextCount;
        textObject = MC_GUIText.SpawnGUIText(newline, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        inventoryBounds.Encapsulate(textObject.renderer.bounds);

        MC_GUIButton_Action actionTrigger = null;
        actionTrigger = MC_GUIButton_Action.SpawnActionButton(TMCStrings.ACTION_PLURAL,
                                                                MindSpaceUIManager.kMindspaceRegistration,
                                                                null,
                                                                MC_GUIButton.ButtonContext.ViewOnly,
                                                                MindSpaceUIManager.kStandardButtonSize);
        inventoryBounds.Encapsulate(actionTrigger.renderer.bounds);

        MindSpaceUIManager.LineReturn(0.3f, startPosition);

        nextCount = 0;
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            nextCount = m_knownMovements.Count;
        }
        else
        {
            m_movementsIterator = m_movements.GetEnumerator();
            while (m_movementsIterator.MoveNext())
            {
                nextCount += m_movementsIterator.Current.Value;
            }
        }
        newline = TMCStrings.WITH + " " + nextCount;
        textObject = MC_GUIText.SpawnGUIText(newline, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        inventoryBounds.Encapsulate(textObject.renderer.bounds);

        MC_GUIButton_Movement movementTrigger = null;
        movementTrigger = MC_GUIButton_Movement.SpawnMovementButton(TMCStrings.MOVEMENT_PLURAL,
                                                                    MindSpaceUIManager.kMindspaceRegistration,
                                                                    null,
                                                                    MC_GUIButton.ButtonContext.ViewOnly,
                                                                    MindSpaceUIManager.kStandardButtonSize);
        inventoryBounds.Encapsulate(movementTrigger.renderer.bounds);
        
        MindSpaceUIManager.LineReturn(0.3f, startPosition);

        nextCount = 0;
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            nextCount = m_knownSpecials.Count;
        }
        else
        {
            m_specialsIterator = m_specials.GetEnumerator();
            while (m_specialsIterator.MoveNext())
            {
                nextCount += m_specialsIterator.Current.Value;
            }
        }
        newline = TMCStrings.AND + " " + nextCount;
        textObject = MC_GUIText.SpawnGUIText(newline, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        inventoryBounds.Encapsulate(textObject.renderer.bounds);

        MC_GUIButton_Special specialTrigger = null;
        specialTrigger = MC_GUIButton_Special.SpawnSpecialButton(TMCStrings.LABEL_SPECIALS_PROPERTY,
                                                                    MindSpaceUIManager.kMindspaceRegistration,
                                                                    null,
                                                                    MC_GUIButton.ButtonContext.ViewOnly,
                                                                    MindSpaceUIManager.kStandardButtonSize);
        inventoryBounds.Encapsulate(specialTrigger.renderer.bounds);

        // The goal line appears only when there is goal text, and it is not added to the boxed
        // bounds.
        if (WorldManager.m_CurrentGoalText.Length > 0)
        {
            MindSpaceUIManager.LineReturn(0.75f, startPosition);
            GameObject goalText = MC_GUIText.SpawnGUIText(TMCStrings.GOAL + ": " + WorldManager.m_CurrentGoalText,
                                                            MindSpaceUIManager.kMindspaceRegistration,
                                                            MindSpaceUIManager.s_HeroGUIColor);
        }

        GameObject inventoryBox = TMC_GUIUtilityMethods.DrawBoxAroundBounds(inventoryBounds,
                                                                            MindSpaceUIManager.s_HeroGUIColor,
                                                                            MindSpaceUIManager.kTrayBoxLineWidth,
                                                                            MindSpaceUIManager.kBoxPadding);
        // Kind of a hack, but mindspace I/O should stop spawning crazy numbers of transparent gameobjects
        inventoryBox.transform.SetParent(inventoryHeaderText.transform);

        // Place some sky play terminals for the Circuit system
        circuitRoot = inventoryBox;
        // Each terminal is the bounds center pushed out by the extents plus the padding. Example:
        // center (0,0,0), extents (2,1,0) and padding (0.1,0.05) give a top-left terminal at
        // (2.1,1.05,0) and a bottom-right one at (-2.1,-1.05,0).
        topLeftTerminal = inventoryBounds.center;
        topLeftTerminal.x += inventoryBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
        topLeftTerminal.y += inventoryBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        bottomLeftTerminal = inventoryBounds.center;
        bottomLeftTerminal.x += inventoryBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
        bottomLeftTerminal.y -= inventoryBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        topRightTerminal = inventoryBounds.center;
        topRightTerminal.x -= inventoryBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
        topRightTerminal.y += inventoryBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        bottomRightTerminal = inventoryBounds.center;
        bottomRightTerminal.x -= inventoryBounds.extents.x + MindSpaceUIManager.kBoxPadding.x;
        bottomRightTerminal.y -= inventoryBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;

        // Give instructions for inspect
        MindSpaceUIManager.LineReturn(1.5f);
        // The hint names the left mouse button for mouse and keyboard, and the right trigger
        // otherwise.
        bool bControlStyleMouse = TMCInputManager.IsUsingMouseAndKeyboard();
        if (bControlStyleMouse)
        {
            MC_GUIText.SpawnGUIText("L-Mouse: " + TMCStrings.INFO, MindSpaceUIManager.kMindspaceRegistration);
        }
        else
        {
            MC_GUIText.SpawnGUIText("R-Trigger: " + TMCStrings.INFO, MindSpaceUIManager.kMindspaceRegistration);
        }

        // Add the EXIT SESSION option
        // Space it down from the text-y stuff of the instructions
        const float kSpawnExitButtonOffset = 0.2f;
        MindSpaceUIManager.LineReturn(kSpawnExitButtonOffset);
        MC_GUIButton_ExitMindSpace.SpawnExitMindSpaceButton(TMCStrings.EXIT, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.kStandardButtonSize);
    }

    /// <summary>
    /// Starts at kMindspaceStatsReg and boxes the header together with the creature stat count,
    /// taking four terminals from that box. It then gathers completionist figures and prints
    /// "acquired/total" only for categories with at least one acquired. A category with zero
    /// acquired stays hidden whatever its total.
    /// </summary>
    public void BuildMindspaceStatUpgrades(out Vector3 topLeftTerminal, out Vector3 bottomLeftTerminal, out Vector3 topRightTerminal, out Vector3 bottomRightTerminal)
    {
        MindSpaceUIManager.SetRegistrationPos(MindSpaceUIManager.kMindspaceStatsReg.position, MindSpaceUIManager.kMindspaceStatsReg.rotation);

        GameObject statsHeaderText = MC_GUIText.SpawnGUIText(TMCStrings.STAT_UPGRADES + ": ", MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);

        // Save the bounding box from this "first line" for calculating the terminals at the end
        Bounds terminalBounds = new Bounds();
        terminalBounds = statsHeaderText.renderer.bounds;

        // Now the actual value we'll fill in with the bounding box coordinates to create terminals
        statsHeaderText = MC_GUIText.SpawnGUIText(m_creatureStatCount.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        terminalBounds.Encapsulate(statsHeaderText.renderer.bounds);

        GameObject statsBox = TMC_GUIUtilityMethods.DrawBoxAroundBounds(terminalBounds,
                                                                        MindSpaceUIManager.s_HeroGUIColor,
                                                                        MindSpaceUIManager.kTrayBoxLineWidth,
                                                                        MindSpaceUIManager.kBoxPadding);
        // Kind of a hack, but mindspace I/O should stop spawning crazy numbers of transparent gameobjects
        statsBox.transform.SetParent(statsHeaderText.transform);

        // Place some sky play terminals for the Circuit system
        topLeftTerminal = terminalBounds.center;
        // These terminals differ in y and z rather than x, with the padding's x applied along z.
        // Example: center (0,0,0), extents (0,0.2,1) and padding (0.1,0.05) give a top-left
        // terminal at (0,0.25,1.1).
        topLeftTerminal.y += terminalBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        topLeftTerminal.z += terminalBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;
        bottomLeftTerminal = terminalBounds.center;
        bottomLeftTerminal.y -= terminalBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        bottomLeftTerminal.z += terminalBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;
        topRightTerminal = terminalBounds.center;
        topRightTerminal.y += terminalBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        topRightTerminal.z -= terminalBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;
        bottomRightTerminal = terminalBounds.center;
        bottomRightTerminal.y -= terminalBounds.extents.y + MindSpaceUIManager.kBoxPadding.y;
        bottomRightTerminal.z -= terminalBounds.extents.z + MindSpaceUIManager.kBoxPadding.x;

        GatherStatsForRedux();

        // Example: 3 of 12 cracks opened prints the localized label followed by ": 3/12".
        if (m_numCracksOpened > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_CRACKSOPENED + ": " + m_numCracksOpened.ToString() + "/" + m_numCracksTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numLifeUpgradesAcquired > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_LIFEUPGRADESACQUIRED + ": " + m_numLifeUpgradesAcquired.ToString() + "/" + m_numLifeUpgradesTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numNonspawnedCreaturesMarked > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_CREATURESMARKED + ": " + m_numNonspawnedCreaturesMarked.ToString() + "/" + m_numNonspawnedCreaturesTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numStaticBodiesFilled > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_OBJECTSUNDELETED + ": " + m_numStaticBodiesFilled.ToString() + "/" + m_numStaticBodiesTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numStatUpgradesAcquired > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_STATUPGRADESACQUIRED + ": " + m_numStatUpgradesAcquired.ToString() + "/" + m_numStatUpgradesTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numAreasDiscovered > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_AREASDISCOVERED + ": " + m_numAreasDiscovered.ToString() + "/" + m_numAreasTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numAudioLogsAcquired > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_AUDIOLOGSACQUIRED + ": " + m_numAudioLogsAcquired.ToString() + "/" + m_numAudioLogsTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numDevNotesInOverworldAcquired > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_DEVNOTESACQUIRED + ": " + m_numDevNotesInOverworldAcquired.ToString() + "/" + m_numDevNotesInOverworldTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
        if (m_numCommentaryInOverworldAcquired > 0)
        {
            MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);
            MC_GUIText.SpawnGUIText(TMCStrings.REDUX_COMMENTARYACQUIRED + ": " + m_numCommentaryInOverworldAcquired.ToString() + "/" + m_numCommentaryInOverworldTotal.ToString(), MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor);
        }
    }

    /// <summary>
    /// Shows one of two screens depending on m_playerCanSeeGhosts. Without the ability, it shows a
    /// locked hero summary and an account setting with ON and OFF ghost-vision buttons, boxes the
    /// OFF button and locks mindspace exit. With the ability, it clears the text and, if the
    /// SeeGhosts tutorial is presented, starts OldProGhostVO to leave the mindspace once the
    /// voice-over ends.
    /// </summary>
    public void ShowWorkspaceSettings()
    {
        if (!m_playerCanSeeGhosts)
        {
            // These sizes are for the highlight box around the chosen ghost-vision button. The
            // padding applies on each side.
            float boxSize = 0.03f;
            Vector2 boxPadding = new Vector2(0.06f, 0.06f); // Padding on each side of enclosed objectBounds
            MindSpaceUIManager.bInspectingPlayerInventory = true;
            MindSpaceUIManager.ClearMindspaceText(true);
            MindSpaceUIManager.SetRegistrationPos(MindSpaceUIManager.kMindspaceRegistration.position - new Vector3(0.5f, 0.0f, 0.0f));
            MC_GUIText.SpawnGUIText(TMCStrings.HERO_NAME, MindSpaceUIManager.kMindspaceRegistration);

            MindSpaceUIManager.LineReturn(0.3f);
            MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("LOCKED_PENDING_APPROVAL"), MindSpaceUIManager.kMindspaceRegistration, Color.red);
            MindSpaceUIManager.LineReturn(0.3f);
            MC_GUIText.SpawnGUIText(TMCStrings.LABEL_MOVEMENT_PROPERTY + ":", MindSpaceUIManager.kMindspaceRegistration);
            MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("MOVEMENT_GROUND"), MindSpaceUIManager.kMindspaceRegistration, Color.red);
            MindSpaceUIManager.LineReturn(0.3f);
            MC_GUIText.SpawnGUIText(TMCStrings.LABEL_ACTION_PROPERTY + ":", MindSpaceUIManager.kMindspaceRegistration);
            MC_GUIText.SpawnGUIText(TMCStrings.NONE, MindSpaceUIManager.kMindspaceRegistration, Color.red);
            MindSpaceUIManager.LineReturn(0.3f);
            MC_GUIText.SpawnGUIText(TMCStrings.LABEL_SPECIALS_PROPERTY + ":", MindSpaceUIManager.kMindspaceRegistration);
            MC_GUIText.SpawnGUIText(TMCStrings.NONE, MindSpaceUIManager.kMindspaceRegistration, Color.red);
            MindSpaceUIManager.LineReturn(0.6f);

            GameObject settingsHeaderText = MC_GUIText.SpawnGUIText(TMCStrings.ACCOUNT_SETTINGS, MindSpaceUIManager.kMindspaceRegistration);
            MindSpaceUIManager.LineReturn(0.3f);
            MC_GUIText.SpawnGUIText(TMCStrings.SHOW_DELETED_CONTENT, MindSpaceUIManager.kMindspaceRegistration);
            
            GameObject ghostVisionButtonTrue = MC_GUIButton_SetPlayerAbility.SpawnSetPlayerAbilityButton(TMCStrings.ON, MindSpaceUIManager.kMindspaceRegistration, true, PlayerAbilities.GhostVision);
            GameObject ghostVisionButtonFalse = MC_GUIButton_SetPlayerAbility.SpawnSetPlayerAbilityButton(TMCStrings.OFF, MindSpaceUIManager.kMindspaceRegistration, false, PlayerAbilities.GhostVision);
            if (m_playerCanSeeGhosts)
            {
                TMC_GUIUtilityMethods.DrawBoxAroundObject(ghostVisionButtonTrue, MindSpaceUIManager.s_DefaultGUITextColor, boxSize, boxPadding);
                MindSpaceUIManager.LineReturn(1.0f);
                MC_GUIButton_ExitMindSpace.SpawnExitMindSpaceButton(TMCStrings.EXIT, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.kStandardButtonSize);
            }
            else
            {
                TMC_GUIUtilityMethods.DrawBoxAroundObject(ghostVisionButtonFalse, MindSpaceUIManager.s_DefaultGUITextColor, boxSize, boxPadding);
            }
            // Set after the buttons, so exit stays locked while ghost vision is off. OldProGhostVO
            // clears it after its voice-over.
            MC_GUIInput.bLockMindspaceExit = !m_playerCanSeeGhosts;
        }
        else
        {
            MindSpaceUIManager.ClearMindspaceText(true);

            bool bVoXPending = GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.SeeGhosts);
            if (bVoXPending)
            {
                // Started by name, so the method must keep the name OldProGhostVO.
                this.StartCoroutine("OldProGhostVO");
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole screen from the current m_playerCanSeeGhosts value.
    /// </summary>
    public void RefreshWorkspaceSettings()
    {
        ShowWorkspaceSettings();
    }

    /// <summary>
    /// Polls each frame until IsAnyVOInProgress(true) is false. It then leaves the mindspace with a
    /// transition and unlocks exit.
    /// </summary>
    IEnumerator OldProGhostVO()
    {
        // Wait for VO to end
        TMCVOManager vo = GlobalManagers.GetInstance().m_VOManager;
        while (vo.IsAnyVOInProgress(true))
        {
            yield return null;
        }

        MindSpaceUIManager.ExitMindspaceWithTransition();
        MC_GUIInput.bLockMindspaceExit = false;
    }
    
    /// <summary>
    /// Plays the self-trap session as a timed script. It locks mindspace input, clears the fog,
    /// turns the player toward s_selfTrapBridgeTargetPos and runs the sequence trigger, then types
    /// out status lines with pauses between them. Each wait subtracts
    /// UtilityMethods.GetSafeDeltaScaledTime once per frame, and the waits add up to roughly 29
    /// seconds. It ends by stopping LocalRemoteBox, destroying the box and the shared sequence
    /// object, playing mindspace audio, showing workspace settings and unlocking input.
    /// </summary>
    IEnumerator InitializeSessionSequence()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();

        MC_GUIInput.bLockMindspaceInput = true;

        // Initial sequence with hung program
        float origFog = RenderSettings.fogDensity;
        // The original density is saved above and put back after the first 5-second wait, so fog
        // is off only for that opening stretch.
        RenderSettings.fogDensity = 0f;
        Vector3 playerPosition = MindSpaceUIManager.GetPlayerWorldPosition();
        // Turns the player toward the point chosen in Start, seen from the player's current
        // position.
        Quaternion newPlayerRot = Quaternion.LookRotation(s_selfTrapBridgeTargetPos - playerPosition);
        MindSpaceUIManager.SetPlayerRotation(newPlayerRot);

        // The object was hidden in OnPostLoad. It is activated before RunSequence so the trigger
        // runs on an active object.
        s_selfTrapSequenceAnimObject.SetActive(true);
        s_selfTrapTrigger.RunSequence(true);

        MindSpaceUIManager.bInspectingPlayerInventory = true;
        // Each wait below follows this same countdown pattern, yielding one frame per step.
        float timer = 5.0f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        RenderSettings.fogDensity = origFog;

        // Out of where I came
        MindSpaceUIManager.ClearMindspaceText(true);
        GameObject text = MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("SELFTRAP_ENTITYLEFTWORLD"), MindSpaceUIManager.kMindspaceRegistration, Color.red);
        MindSpaceUIManager.LineReturn(0.6f);

        timer = 1.0f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        // Finding position
        text = MC_GUIText.SpawnGUIText(TMCStrings.ATTEMPTING_ENTITY_RECOVER, MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        MindSpaceUIManager.LineReturn(0.4f);
        text = MC_GUIText.SpawnGUIText(TMCStrings.ENTITY_POSITION_QUERY, MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.2f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        // Eight fixed strings handed to MC_GUIText_Cycling with the arguments 0.02 and 0.04.
        List<string> cyclingStrings = new List<string>();
        cyclingStrings.Add("(25,300,-32)");
        cyclingStrings.Add("(897,-436,gd55)");
        cyclingStrings.Add("(2555,15,753)");
        cyclingStrings.Add("(2345,-34sd,144)");
        cyclingStrings.Add("(21h,342,078)");
        cyclingStrings.Add("(-sdf,3466,12d)");
        cyclingStrings.Add("(7,45,976)");
        cyclingStrings.Add("(53,--56,234)");
        GameObject cyclingTextObject = MC_GUIText_Cycling.SpawnCyclingText(cyclingStrings,
                                                                            MindSpaceUIManager.kMindspaceRegistration,
                                                                            Color.white,
                                                                            0.02f,
                                                                            0.04f);
        // After this 3-second wait, only the last spawned text object and the cycler are
        // destroyed; the earlier lines stay on screen.
        timer = 3f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        // Erase the transient content
        Destroy(text);
        Destroy(cyclingTextObject);

        // Time wasted
        MindSpaceUIManager.LineReturn(0.0f);
        cyclingStrings.Clear();
        // The localized access-violation text is cycled with an empty string, using 0.5 and 0.5 as
        // the two cycling arguments.
        cyclingStrings.Add(UtilityMethods.GetLocalizedString("SELFTRAP_ACCESSVIOLATION"));
        cyclingStrings.Add(string.Empty);
        MC_GUIText_Cycling.SpawnCyclingText(cyclingStrings,
                                                                            MindSpaceUIManager.kMindspaceRegistration,
                                                                            Color.red,
                                                                            0.5f,
                                                                            0.5f);
        MindSpaceUIManager.LineReturn(0.3f);
        timer = 2f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        
        // Where was last a perfect state?
        text = MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("SELFTRAP_STACKTRACE") + ":", MindSpaceUIManager.kMindspaceRegistration);
        MindSpaceUIManager.LineReturn(0.3f);
        timer = 0.8f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        // Orient the required info window
        MindSpaceUIManager.SetRegistrationPos(MindSpaceUIManager.kMindspaceRegistration.position + new Vector3(0.0f, 0.1f, 0.0f));
        
        // Load data both required and dupe-looking
        TMCSteamManager steam = gm.m_steamManager;
        // The profile ID and the sanitized persona name come from the steam manager. SystemInfo
        // supplies the processor type, the memory sizes in megabytes and the graphics device name.
        string steamUserID = steam.GetUserProfileID();
        string steamPersona = steam.GetPersonaName();
        UtilityMethods.SanitizeUserString(ref steamPersona);
        string processorType = SystemInfo.processorType;
        int systemRAM = SystemInfo.systemMemorySize;
        int graphicsRAM = SystemInfo.graphicsMemorySize;
        string graphicsDevice = SystemInfo.graphicsDeviceName;

        // Builds the text typed out below: the profile ID after "0x", then system RAM and
        // processor, then graphics RAM and device, each pair joined by "~", followed by fixed
        // filler lines.
        string brokenUsername = "0x" + steamUserID + "\n" +
                                systemRAM.ToString() + "~" + processorType + "\n" +
                                graphicsRAM.ToString() + "~" + graphicsDevice + "\n" +
                                "w g0s9fgu0fjg s0g9u-s9fu gs90df g0a9\n" +
                                "dfgu 09gus0dfgus0dfg9 u90fg9\n" +
                                "t93ht09sugh s 09f09w78 ng9dfu \n" +
                                "gs9fgjsdlfgu9sfut09\n" +
                                "w g0s9fgu0fjg s0g9u-s9fu gs90df g0a9\n" +
                                "dfgu 09gus0dfgus0dfg9 u90fg90\n" +
                                "g9sd fmgusfgu90au0\n" +
                                "t93ht09sugh s 09f09w78 ng9dfu \n" +
                                "gs9fgjsdlfgu9sfut09\n" +
                                "w g0s9fgu0fjg s0g9u-s9fu gs90df g0a9\n" +
                                "dfgu 09gus0dfgus0dfg9 u90fg90";
        
        // Display more or less a version of the username with added junk
        text = MC_GUIText.SpawnGUIText(string.Empty, MindSpaceUIManager.kMindspaceRegistration, Color.white, 0.1f, TextAnchor.UpperLeft, TextAlignment.Left);
        int curChar = 0;
        MC_GUIText builder = text.GetComponent<MC_GUIText>();
        // Types one character per unpaused frame for 4.2 seconds. At 60 frames per second that is
        // about 252 characters, and any part of the text that the countdown does not reach is
        // never shown. While the app is paused, the loop yields without using up countdown or
        // characters.
        float countdown = 4.2f;
        while (countdown > 0.0f)
        {
            if (GlobalManagers.s_isAppExecutionPaused)
            {
                yield return null;
                continue;
            }

            if (curChar < brokenUsername.Length)
            {
                builder.m_Text.text += brokenUsername[curChar++];
            }
            
            countdown -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        // The original should be trimmed
        MindSpaceUIManager.ClearMindspaceText(true);
        
        // Time wasted
        timer = 1f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(TMCStrings.RESTARTING_SESSION, MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        text = MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        MindSpaceUIManager.LineReturn(0.4f);

        // Give info on self
        m_localBox = MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("SELFTRAP_LOCAL"), MindSpaceUIManager.kMindspaceRegistration);
        MC_GUIText.SpawnGUIText(("/"), MindSpaceUIManager.kMindspaceRegistration);
        m_remoteBox = MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("SELFTRAP_REMOTE"), MindSpaceUIManager.kMindspaceRegistration);
        // Started by name because Unity's StopCoroutine with a string stops only coroutines
        // started with the string overload; the cleanup at the end relies on that.
        this.StartCoroutine("LocalRemoteBox");

        timer = 1.0f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        MindSpaceUIManager.LineReturn(0.4f);

        // Show a Port connection issue
        text = MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("Session Port") + ":", MindSpaceUIManager.kMindspaceRegistration);
        List<string> portStrings = new List<string>();
        portStrings.Add("(25)");
        portStrings.Add("(976)");
        portStrings.Add("(2555)");
        portStrings.Add("(2344)");
        portStrings.Add("(897)");
        portStrings.Add("(2178)");
        portStrings.Add("(--564)");
        GameObject portCyclerObject = MC_GUIText_Cycling.SpawnCyclingText(portStrings,
                                                                        MindSpaceUIManager.kMindspaceRegistration,
                                                                        Color.white,
                                                                        0.02f,
                                                                        0.04f);
        timer = 1.0f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        // Echo what was lost
        MindSpaceUIManager.LineReturn(0.4f);
        text = MC_GUIText.SpawnGUIText(UtilityMethods.GetLocalizedString("SELFTRAP_SESSIONTYPE") + ":", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.5f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        cyclingStrings.Clear();
        cyclingStrings.Add(UtilityMethods.GetLocalizedString("SELFTRAP_LIVEEDIT"));
        cyclingStrings.Add(string.Empty);
        MC_GUIText_Cycling.SpawnCyclingText(cyclingStrings,
                                                                            MindSpaceUIManager.kMindspaceRegistration,
                                                                            Color.red,
                                                                            0.5f,
                                                                            0.5f);
        timer = 1f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        // Checking old credentials
        MindSpaceUIManager.LineReturn(0.4f);
        MC_GUIText.SpawnGUIText(TMCStrings.USERNAME + ":", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.5f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        // numChars is at least 1, and the reveal spreads over about 3 seconds. Example: "abcd"
        // gives 0.75 seconds per step and shows "****", "a***", "ab**", "abc*" and "abcd". An
        // empty name shows "*" twice.
        int numChars = System.Math.Max(1, steamPersona.Length);
        float timePerLetter = 3f / (float)numChars;
        text = MC_GUIText.SpawnGUIText(string.Empty, MindSpaceUIManager.kMindspaceRegistration, Color.red, 0.1f, TextAnchor.MiddleLeft, TextAlignment.Left);
        builder = text.GetComponent<MC_GUIText>();
        curChar = 0;
        while (curChar <= numChars)
        {
            if (GlobalManagers.s_isAppExecutionPaused)
            {
                yield return null;
                continue;
            }

            // timer still holds what the 0.5-second wait left, zero or slightly below, so the
            // all-asterisk frame appears at once.
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            if (timer > 0.0f)
            {
                yield return null;
                continue;
            }

            // Substring is capped at the name's length, and PadRight fills the rest with
            // asterisks. The last pass, where curChar equals numChars, shows the full name.
            builder.m_Text.text = steamPersona.Substring(0, System.Math.Min(curChar, steamPersona.Length)).PadRight(numChars, '*');
            curChar++;
            timer = timePerLetter;
            yield return null;
        }
        MindSpaceUIManager.LineReturn(0.4f);
        text = MC_GUIText.SpawnGUIText(TMCStrings.INITIAL_PERMISSIONS, MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.5f;
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);
        timer = 0.4f; // Reset timer
        while (timer > 0.0f)
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        MC_GUIText.SpawnGUIText(".", MindSpaceUIManager.kMindspaceRegistration);

        // Final cleanup
        StopCoroutine("LocalRemoteBox");
        // Destroying the shared object and setting it to null lets a later Start create a fresh
        // sequence object.
        Destroy(m_boxObject);
        Destroy(s_selfTrapSequenceAnimObject);
        s_selfTrapSequenceAnimObject = null;
        MindSpaceUIManager.PlayMindspaceAudio();
        ShowWorkspaceSettings();

        // Input is released only here, after the workspace settings are shown. If the coroutine
        // were stopped earlier, bLockMindspaceInput would stay true.
        MC_GUIInput.bLockMindspaceInput = false;
    }

    /// <summary>
    /// Moves one box back and forth between the local and remote labels until it is stopped by
    /// name. The first box goes around m_localBox.
    /// </summary>
    IEnumerator LocalRemoteBox()
    {
        Vector2 kBoxPadding = new Vector2(0.15f, 0.05f);

        GameObject currentBox = m_localBox;
        m_boxObject = TMC_GUIUtilityMethods.DrawBoxAroundObject(currentBox, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kTrayBoxLineWidth, kBoxPadding);

        while (true)
        {
            // Each swap waits a random 0.01 to 0.1 seconds of scaled time.
            float timer = UnityEngine.Random.Range(0.01f, 0.1f);
            while (timer > 0.0f)
            {
                timer -= UtilityMethods.GetSafeDeltaScaledTime();
                yield return null;
            }

            if (currentBox == m_localBox)
            {
                currentBox = m_remoteBox;
            }
            else
            {
                currentBox = m_localBox;
            }

            // Destroying the previous box before drawing the next keeps a single box alive, and
            // m_boxObject points at it for the final cleanup.
            Destroy(m_boxObject);
            m_boxObject = TMC_GUIUtilityMethods.DrawBoxAroundObject(currentBox, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kTrayBoxLineWidth, kBoxPadding);

            yield return null;
        }
    }

    /// <summary>
    /// Reused path buffers for the four circuits, shared by all instances.
    /// BuildMindspacePlayerInventory clears each one before filling it.
    /// </summary>
    private static List<Vector3> s_circuitInvToStats = new List<Vector3>();
    private static List<Vector3> s_circuitStatsToTutorials = new List<Vector3>();
    private static List<Vector3> s_circuitInvToNarrative = new List<Vector3>();
    private static List<Vector3> s_circuitNarrativeToTutorials = new List<Vector3>();
    /// <summary>
    /// Hides the back button and every helper text by turning off their renderers, and calls
    /// TMCInputManager.InhibitInput every frame while voice-over plays. It turns the renderers back
    /// on once IsAnyVOInProgress(false) is false.
    /// </summary>
    IEnumerator WaitForTrayTutorial()
    {
        TMCVOManager vom = GlobalManagers.GetInstance().m_VOManager;
        MC_GUIButton.s_associatedBackButton.renderer.enabled = false;
        scratchGameObjectIterator = MC_GUIButton.s_associatedHelperText.GetEnumerator();
        while (scratchGameObjectIterator.MoveNext())
        {
            scratchGameObjectIterator.Current.renderer.enabled = false;
        }

        while (vom.IsAnyVOInProgress(false))
        {
            TMCInputManager.InhibitInput();
            yield return null;
        }

        MC_GUIButton.s_associatedBackButton.renderer.enabled = true;
        scratchGameObjectIterator = MC_GUIButton.s_associatedHelperText.GetEnumerator();
        while (scratchGameObjectIterator.MoveNext())
        {
            scratchGameObjectIterator.Current.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Returns at once if the inventory is already enabled. Otherwise it starts the grant coroutine
    /// and keeps its handle, which SaveInventory checks.
    /// </summary>
    public void EnsureInventoryAfterVO()
    {
        if (m_playerInventoryEnabled)
        {
            return;
        }
        m_activeGrantInventoryAfterVOCoroutine = StartCoroutine(GrantInventoryAfterVOCoroutine());
    }

    /// <summary>
    /// Non-null while a grant is waiting on voice-over. SaveInventory treats that as an enabled
    /// inventory.
    /// </summary>
    private Coroutine m_activeGrantInventoryAfterVOCoroutine;

    /// <summary>
    /// Static scratch enumerator for WaitForTrayTutorial's loops over
    /// MC_GUIButton.s_associatedHelperText. It is reassigned before each loop.
    /// </summary>
    private static List<GameObject>.Enumerator scratchGameObjectIterator;
    /// <summary>
    /// Polls IsAnyVOInProgress(false) each frame, then enables the inventory and clears the handle,
    /// so SaveInventory no longer treats a grant as pending.
    /// </summary>
    IEnumerator GrantInventoryAfterVOCoroutine()
    {
        // Wait for VO to end
        TMCVOManager vom = GlobalManagers.GetInstance().m_VOManager;
        while (vom.IsAnyVOInProgress(false))
        {
            yield return null;
        }
        m_playerInventoryEnabled = true;
        m_activeGrantInventoryAfterVOCoroutine = null;
    }

#endregion
}
