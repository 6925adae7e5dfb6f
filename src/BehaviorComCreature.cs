/*
 * Holds a creature's editable mind: its enemy and ally group lists, one movement, one action and
 * up to two specials, and lets the player inspect and rewrite them in the mindspace UI. Edits go
 * through Add, Remove and Set methods. These clear the one-entry allegiance caches and refresh the
 * owning NPC body, and can also fire Playmaker inventory events and queue live commentary. An
 * inspection snapshots these traits and may run a scrambled-text intro, driven each frame while a
 * voice line plays. On exit it diffs the snapshot against the current traits to queue info
 * messages, commentary and any acquisition narratives held back during the inspection. The class
 * also tracks stat upgrades bought with inventory items and saves and loads its traits by asset
 * name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BehaviorComCreature : BehaviorComponent, MC_GUIGenericButtonListenerInterface
{
    #region Constants

    /// <summary>
    /// Caps the special list at two entries; CanAddSpecial compares against it, and
    /// MoveSpecialFromInventory evicts index kNumAllowedSpecials - 1 (the second slot) when the cap
    /// is reached.
    /// </summary>
    private const int kNumAllowedSpecials = 2;
    /// <summary>
    /// Caps the enemy list and, separately, the ally list at two entries each, checked by
    /// CanAddEnemy and CanAddAlly; BuildMindspaceText offers an empty slot button only while a list
    /// is under this cap.
    /// </summary>
    private const int kNumAllowedNames = 2;

    #endregion

    #region Serialized Inspector Fields

    /// <summary>
    /// Returned by GetSelfIdentifierFromBehavior, so it is the identity used for scavenging, for
    /// the monologue exclusions and for the self-enemy commentary check; CheckForErrors warns in
    /// the editor when it is unset.
    /// </summary>
    public GroupIDCreature m_selfIDCreature;
    
    /// <summary>
    /// Group IDs this creature treats as hostile; IsEnemy tests a candidate against each entry
    /// through IsCandidateWithinThisGroup, and AwakeBehaviorDerived strips nulls from it.
    /// </summary>
    public List<GroupID> m_enemyIDList = new List<GroupID>();
    /// <summary>
    /// Group IDs this creature treats as friendly; an ally match wins over an enemy match in
    /// IsEnemy, and AddAlly and AddEnemy remove an ID from the other list so it does not sit in
    /// both.
    /// </summary>
    public List<GroupID> m_allyIDList = new List<GroupID>();

    /// <summary>
    /// The single movement trait, where null means none; SetMovement is the path that also
    /// refreshes the body and fires events.
    /// </summary>
    public MovementData m_movementData;
    /// <summary>
    /// The single action trait, where null means none; AddAlly also checks whether one is set
    /// before queuing the player-as-ally commentary.
    /// </summary>
    public ActionData m_actionData;

    /// <summary>
    /// Serialized but private, so it is edited in the inspector while other classes reach it
    /// through HasSpecial, the Move methods and InitializeSpecialsOnBody.
    /// </summary>
    [SerializeField]
    private List<SpecialData> m_specialDataList = new List<SpecialData>();

    /// <summary>
    /// When set, BuildMindspaceText shows only the name and a manual-control notice,
    /// BuildMindspaceStats shows nothing, and both the intro monologue and post-inspection
    /// commentary are skipped.
    /// </summary>
    [Tooltip("Indicates that Maze or Ish or Coda is directly driving this creature")]
    public bool m_lockedByAdmin;

    /// <summary>
    /// Toggled by the true/false buttons that BuildMindspaceText builds and
    /// OnMindspaceGenericButtonClick handles, and written to and read from saves.
    /// </summary>
    [Tooltip("This can be altered by the player within the creature's mindspace")]
    public bool m_canBePickedUp;

    /// <summary>
    /// Gate checked first in ConsiderLiveInspectionCommentaryFromOldPro; while false, no live
    /// commentary topic is ever queued for this creature.
    /// </summary>
    [Tooltip("Indicates that Old Pro will comment on specific actions within mindspace")]
    public bool m_provideLiveCommentaryFromOldPro;

    /// <summary>
    /// One of the conditions in PostInspectionCommentaryFromOldPro; while true, the post-inspection
    /// line is never attempted.
    /// </summary>
    [Tooltip("Prevents Old Pro from saying something when you exit this creature's mindspace")]
    [SerializeField]
    private bool m_excludePostInspectCommentaryFromOldPro;

    #endregion

    #region Private Fields

    // cached results of ally / enemy lookups
    private GroupID m_lastConfirmedAlly;
    /// <summary>
    /// Each of the four caches holds only the last candidate that got its result, so IsAlly and
    /// IsEnemy can answer a repeated query for the same ID without scanning the lists. Every method
    /// that changes the lists sets the matching caches back to null so a stale answer cannot
    /// survive an edit.
    /// </summary>
    private GroupID m_lastConfirmedNonAlly;
    private GroupID m_lastConfirmedEnemy;
    private GroupID m_lastConfirmedNonEnemy;

    // handling remove/add of various libraries
    private List<GroupID> m_enemiesSnapshot = new List<GroupID>();
    /// <summary>
    /// The snapshot lists are filled by StoreSnapshot when inspection begins. The recently added
    /// and removed lists are rebuilt from scratch in OnEndInspectionDerived by diffing those
    /// snapshots against the live lists.
    /// </summary>
    private List<GroupID> m_enemiesRecentlyRemovedFromBehavior = new List<GroupID>();
    private List<GroupID> m_enemiesRecentlyAddedToBehavior = new List<GroupID>();
    private List<GroupID> m_alliesSnapshot = new List<GroupID>();
    private List<GroupID> m_alliesRecentlyRemovedFromBehavior = new List<GroupID>();
    private List<GroupID> m_alliesRecentlyAddedToBehavior = new List<GroupID>();
    private List<SpecialData> m_specialDataSnapshot = new List<SpecialData>();
    private List<SpecialData> m_specialsRecentlyRemovedFromBehavior = new List<SpecialData>();
    private List<SpecialData> m_specialsRecentlyAddedToBehavior = new List<SpecialData>();
    /// <summary>
    /// The movement and action snapshots are compared by reference with the live values at
    /// inspection end to decide which info messages to queue.
    /// </summary>
    private MovementData m_movementSnapshot;
    private ActionData m_actionSnapshot;
    /// <summary>
    /// Set once in AwakeBehaviorDerived by casting the base owning body; most mutators call
    /// InduceBehaviorRefresh on it, so it must be non-null before any edit.
    /// </summary>
    private BodyComponentNPC m_owningBodyNPC;

    // commentary related
    private bool m_wasCommentedOnByOldProAfterInspection;

    // intro control
    private bool m_isBeingIntroducedByOldPro;
    /// <summary>
    /// Becomes true only once a voice line is seen playing during the intro, and gates both
    /// character translation and the intro countdown in DescrambleText.
    /// </summary>
    private bool m_oldProIntroStarted;
    /// <summary>
    /// Total characters across all scrambled text labels and all button labels, summed once when
    /// DescrambleText first captures the strings; together they set the translation rate.
    /// </summary>
    private int m_scrambledTextCharacterCount;
    private int m_scrambledButtonCharacterCount;
    /// <summary>
    /// Seconds left in the whole intro, seeded from the voice clip length; DescrambleText counts it
    /// down and finalizes the text once it is no longer positive.
    /// </summary>
    private float m_mindSpaceIntroTimer;
    /// <summary>
    /// Leftover time not yet turned into whole translated characters; it is reset to zero whenever
    /// at least one character is translated.
    /// </summary>
    private float m_accruedConversionDelta;
    /// <summary>
    /// Length of the current scramble pass, copied from the pass timer at the start of each pass
    /// and used as the divisor for the translation rate.
    /// </summary>
    private float m_scramblePassLength;
    private float m_scramblePassTimer;
    /// <summary>
    /// Spawned objects whose text is scrambled. Only those with an MC_GUIText component are copied
    /// into the extracted list below, and that extracted order is the one the string lists follow.
    /// </summary>
    private List<UnityEngine.GameObject> m_introScrambleText = new List<GameObject>(32);
    private List<MC_GUIText> m_introScrambleTextExtracted = new List<MC_GUIText>(32);
    private List<MC_GUIButton> m_introScrambleButtons = new List<MC_GUIButton>(16);
    /// <summary>
    /// Indexed in parallel with the extracted text components and the scramble buttons: originals
    /// are written back by FinalizeText, and the scrambled copies are regenerated every frame by
    /// ScrambleStrings.
    /// </summary>
    private List<string> m_originalTextStrings = new List<string>(32);
    private List<string> m_originalButtonsStrings = new List<string>(16);
    private List<string> m_scrambledTextStrings = new List<string>(32);
    private List<string> m_scrambledButtonsStrings = new List<string>(16);
    /// <summary>
    /// Character slots are numbered across all buttons first and then all text labels. Each index
    /// is either untranslated or translated. A translated index also enters the fixed list once
    /// WriteToButtons has written it, which freezes that character for the rest of the pass.
    /// </summary>
    private List<int> m_translatedEntries = new List<int>(512);
    private List<int> m_untranslatedEntries = new List<int>(512);
    private List<int> m_fixedEntries = new List<int>(512);
    /// <summary>
    /// Scramble passes left. DescrambleText decrements it at each pass end; at zero the pass timer
    /// spans the whole remaining intro, and the noise chance in WriteToButtons drops to none.
    /// </summary>
    private int m_scramblePasses = 7;
    private GameObject m_loopingScrambleFX;
    /// <summary>
    /// Starts true so that the first DescrambleText call sets a pass timer and length before
    /// anything divides by m_scramblePassLength.
    /// </summary>
    private bool m_scramblePassFinished = true;
    /// <summary>
    /// Padding passed to DrawBoxAroundObject for the boxes that frame the can-be-picked-up true and
    /// false buttons.
    /// </summary>
    private Vector2 kPickupBoxPadding = new Vector2(0.1f, 0.05f);

    // stat upgrades (only used when spawned)
    private int[] m_creatureStatUpgrades = UtilityMethods.CreatePopulatedArray(System.Enum.GetValues(typeof(CreatureStatType)).Length, () => 0);
    /// <summary>
    /// Number of marks a full stat bar shows; it matches the ten characters of s_statString that
    /// GetStatString slices, so a mark count above it cannot be sliced.
    /// </summary>
    private static int s_maxNumberOfStatMarks = 10;
    /// <summary>
    /// Per-stat caps indexed by the integer value of CreatureStatType. GetUpgradeContribution
    /// derives the amount per upgrade as the cap divided by ten, rounded up: a cap of 30 gives 3
    /// per upgrade and a cap of 10 gives 1.
    /// </summary>
    private static float[] s_statUpgradeCap = new float[] { 100, 30, 10 };
    /// <summary>
    /// Source string that GetStatString takes prefixes from to draw mark bars.
    /// </summary>
    private static string s_statString = "**********";

    // save/load scratch space
    private static List<string> scratchStrings = new List<string>();

    // id button persistent data
    private MC_GUIButton_Generic m_changeNameButton;
    /// <summary>
    /// Kept so that OnMindspaceGenericButtonClick can tell which generic button was clicked by
    /// comparing references; they are reassigned each time BuildMindspaceText spawns them.
    /// </summary>
    private MC_GUIButton_Generic m_canPickupTrueButton;
    private MC_GUIButton_Generic m_canPickupFalseButton;

    // shroom ability hints
    private GameObject m_boxAroundTrue;
    /// <summary>
    /// Highlight boxes around the pickup true and false buttons; RefreshBoxes shows the one that
    /// matches m_canBePickedUp.
    /// </summary>
    private GameObject m_boxAroundFalse;

    // commentary stuff
    private List<TutorialEnum> m_consideredLiveInspectionCommentaryFromOldPro = new List<TutorialEnum>();

    // queued unlocks handling
    private Queue<TMCNarrativeThread> m_queuedAbilityThreads = new Queue<TMCNarrativeThread>();
    /// <summary>
    /// Filled in pairs by CheckForAcquisitionNarrative while this creature is being inspected, and
    /// drained in pairs at the end of inspection, so the two queues must always gain and lose
    /// entries together to stay aligned.
    /// </summary>
    private Queue<TMCNarrativeAction> m_queuedAbilityActions = new Queue<TMCNarrativeAction>();

    #endregion

    #region Methods

    /// <summary>
    /// Exchanges enemies, allies, specials, movement and action with another creature by swapping
    /// list references and values; stat upgrades, snapshots and flags stay on each side. Both
    /// creatures' allegiance caches are cleared because the lists they described now belong to the
    /// other creature.
    /// </summary>
    public void MindSwap( BehaviorComCreature victimBehavior )
    {
        UtilityMethods.Swap( ref m_enemyIDList, ref victimBehavior.m_enemyIDList );
        UtilityMethods.Swap( ref m_allyIDList, ref victimBehavior.m_allyIDList );

        UtilityMethods.Swap( ref m_specialDataList, ref victimBehavior.m_specialDataList );
        UtilityMethods.Swap( ref m_movementData, ref victimBehavior.m_movementData );
        UtilityMethods.Swap( ref m_actionData, ref victimBehavior.m_actionData );

        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;
        m_lastConfirmedEnemy = null;
        m_lastConfirmedNonEnemy = null;

        victimBehavior.m_lastConfirmedAlly = null;
        victimBehavior.m_lastConfirmedNonAlly = null;
        victimBehavior.m_lastConfirmedEnemy = null;
        victimBehavior.m_lastConfirmedNonEnemy = null;

        // Both bodies are refreshed so each acts on the traits it just received.
        m_owningBodyNPC.InduceBehaviorRefresh();
        victimBehavior.m_owningBodyNPC.InduceBehaviorRefresh();
    }

    /// <summary>
    /// Reports whether this creature carries any movement, action or special that is missing from
    /// the caller's known lists. It checks the movement, then the action, then each special, and
    /// stops at the first unknown one; the lists are only read.
    /// </summary>
    public bool HasLootToOffer( ref List<MovementData>knownMovements, ref List<ActionData> knownActions, ref List<SpecialData> knownSpecials )
    {
        // looking to see if we have something that can bee extracted or not
        // note that vengeful eyes could be checked in some other way if movement type gets employed
      if ( null != m_movementData && false == knownMovements.Contains( m_movementData ) )
            return true;
        if ( null != m_actionData && false == knownActions.Contains( m_actionData ) )
            return true;
        
        foreach (SpecialData sd in m_specialDataList)
        {
            if (false == knownSpecials.Contains(sd))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Merges this creature's identity, movement, action and specials into the caller's knowledge
    /// lists. Each item added for the first time re-sorts its list and starts its acquisition
    /// narrative, while items already known are skipped without one. A missing movement or action
    /// is skipped, and null specials are ignored.
    /// </summary>
    public void ScavengeForKnowledge(ref List<GroupID> scavengedIDs, ref List<MovementData> knownMovements, ref List<ActionData> knownActions, ref List<SpecialData> knownSpecials )
    {
        GroupID id = GetSelfIdentifierFromBehavior();
        bool addedIdToKnownList = UtilityMethods.AddToListIfUnique( ref scavengedIDs, id );

        // always sort id list, since comes into matter
        if ( addedIdToKnownList )
        {
            // The sort runs only after a new entry was added and uses the element type's default
            // comparer.
            scavengedIDs.Sort();
            // add the is so narrative can play in case you earn access to a creature
            CheckForAcquisitionNarrative( id.m_narrativeThreadUponAcquisition, id.m_specificNarrativeActionUponAcquisition );
        }

        // The movement is tested with its type's implicit truth check, so a missing asset skips
        // this block the same way null does.
        if ( m_movementData )
        {
            addedIdToKnownList = UtilityMethods.AddToListIfUnique(ref knownMovements, m_movementData);
            // always sort id list, since comes into matter
            if ( addedIdToKnownList )
            {
                knownMovements.Sort();
                // add the is so narrative can play in case you earn access to a creature
                CheckForAcquisitionNarrative(m_movementData.m_narrativeThreadUponAcquisition, m_movementData.m_specificNarrativeActionUponAcquisition);
            }
        }

        if ( m_actionData )
        {
            addedIdToKnownList = UtilityMethods.AddToListIfUnique(ref knownActions, m_actionData);
            // always sort id list, since comes into matter
            if ( addedIdToKnownList )
            {
                knownActions.Sort();
                // add the is so narrative can play in case you earn access to a creature
                CheckForAcquisitionNarrative(m_actionData.m_narrativeThreadUponAcquisition, m_actionData.m_specificNarrativeActionUponAcquisition);
            }
        }

        // slightly different format, since we're working with a list of specials
        addedIdToKnownList = false;
        // Several specials can be added in one call, so the flag records whether any was new and
        // the list is sorted once after the loop instead of after each addition.
        foreach (SpecialData sd in m_specialDataList)
        {
            if ( null == sd )
                continue;

            if ( UtilityMethods.AddToListIfUnique(ref knownSpecials, sd) )
            {
                // add the is so narrative can play in case you earn access to a creature
                CheckForAcquisitionNarrative(sd.m_narrativeThreadUponAcquisition, sd.m_specificNarrativeActionUponAcquisition);
                addedIdToKnownList = true;
            }
        }

        // sort once, after all specials have been considered
        if ( addedIdToKnownList )
            knownSpecials.Sort();
    }

    /// <summary>
    /// Starts the acquisition narrative for a newly learned item. With no thread there is nothing
    /// to play, and with no specific action the manager's next unplayed action in the thread is
    /// used. If this creature is the one being inspected the pair is queued for the end of
    /// inspection; otherwise it plays at once on this game object.
    /// </summary>
    private void CheckForAcquisitionNarrative(TMCNarrativeThread narrativeThreadUponAcquisition, TMCNarrativeAction specificNarrativeActionUponAcquisition)
    {
        if (null == narrativeThreadUponAcquisition)
            return;

        TMCNarrativeThreadManager narrativeThreadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
        TMCNarrativeAction theNarrativeEvent = specificNarrativeActionUponAcquisition;
        if (null == theNarrativeEvent)
            theNarrativeEvent = narrativeThreadManager.GetNextUnplayedActionPrefab(narrativeThreadUponAcquisition);

        // Deferring while this creature is inspected keeps acquisition lines from starting inside
        // the mindspace; OnEndInspectionDerived plays them after the post-inspection commentary.
        if ( MindSpaceUIManager.m_InspectedBehaviors == this )
        {
            m_queuedAbilityThreads.Enqueue( narrativeThreadUponAcquisition );
            m_queuedAbilityActions.Enqueue( theNarrativeEvent );
        }
        else
            narrativeThreadManager.PlayNarrativeAction( narrativeThreadUponAcquisition, theNarrativeEvent, this.gameObject, null, null );
    }

    /// <summary>
    /// Copies the current enemies, allies and specials into the caller's lists, dropping null
    /// entries, and hands back the movement and action through the ref parameters. Each target list
    /// is cleared first, so a reused snapshot never keeps entries from an earlier call.
    /// </summary>
    public void StoreSnapshot( ref List<GroupID> enemiesSnapshot, ref List<GroupID> alliesSnapshot, ref List<SpecialData> specialsSnapshot, ref MovementData movementSnapshot, ref ActionData actionSnapshot )
    {
        enemiesSnapshot.Clear();
        foreach (GroupID enemy in m_enemyIDList)
        {
            if (null == enemy)
                continue;
            enemiesSnapshot.Add( enemy );
        }

        alliesSnapshot.Clear();
        foreach (GroupID ally in m_allyIDList)
        {
            if ( null == ally )
                continue;
            alliesSnapshot.Add( ally );
        }

        // Movement and action are handed back as references to the same assets.
        movementSnapshot = m_movementData;
        actionSnapshot = m_actionData;

        specialsSnapshot.Clear();
        foreach (SpecialData sd in m_specialDataList)
        {
            if (null == sd)
                continue;
            specialsSnapshot.Add( sd );
        }
    }

    /// <summary>
    /// Restores traits from a snapshot made by StoreSnapshot, rebuilding the live lists in place
    /// with nulls dropped instead of adopting the caller's lists, so later edits to the snapshot
    /// lists do not reach the creature. Fields are set directly, so no Playmaker events or
    /// commentary fire.
    /// </summary>
    public void RevertToSnapshot( List<GroupID> enemiesSnapshot, List<GroupID> alliesSnapshot, List<SpecialData> specialsSnapshot, MovementData movementSnapshot, ActionData actionSnapshot )
    {
        m_enemyIDList.Clear();
        foreach (GroupID enemy in enemiesSnapshot)
        {
            if (null == enemy)
                continue;
            m_enemyIDList.Add( enemy );
        }

        m_allyIDList.Clear();
        foreach (GroupID ally in alliesSnapshot)
        {
            if (null == ally)
                continue;
            m_allyIDList.Add( ally );
        }

        m_movementData = movementSnapshot;
        m_actionData = actionSnapshot;

        m_specialDataList.Clear();
        foreach (SpecialData sd in specialsSnapshot)
        {
            if (null == sd)
                continue;
            m_specialDataList.Add(sd);
        }

        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;
        m_lastConfirmedEnemy = null;
        m_lastConfirmedNonEnemy = null;

        // Refreshing after the restore makes the body act on the restored traits.
        m_owningBodyNPC.InduceBehaviorRefresh();
    }


    /// <summary>
    /// Always reports gameplay value, whatever traits the creature currently carries.
    /// </summary>
    public override bool HasGameplayValue()
    {
        // mark ourselves as directly being of use, since we've injected creature traits into another behavior
        return true;
    }

    public override GroupID GetSelfIdentifierFromBehavior()
    {
        return m_selfIDCreature;
    }





    /// <summary>
    /// Converts the upgrades bought for a stat into a stat amount: each upgrade is worth a tenth of
    /// that stat's cap rounded up, and the product is rounded up again. For a cap of 100 with 3
    /// upgrades, 100 / 10 = 10 per upgrade gives 30; with no upgrades the result is 0.
    /// </summary>
    public float GetUpgradeContribution( CreatureStatType creatureStatType )
    {
        int numCreatureStatUpgrades = m_creatureStatUpgrades[(int)creatureStatType];
        float amountPerBlankMark = Mathf.CeilToInt( s_statUpgradeCap[(int)creatureStatType] / s_maxNumberOfStatMarks);

        float amountContributedByToss = Mathf.CeilToInt(numCreatureStatUpgrades * amountPerBlankMark);
        return amountContributedByToss;
    }

    /// <summary>
    /// Spends one creature stat item from the inventory to add one upgrade to the given stat; with
    /// no items, nothing changes and false is returned. The cap is enforced only by
    /// BuildMindspaceStats hiding the "+" button once the value reaches it.
    /// </summary>
    public bool AttemptStatUpgrade( BehaviorInventoryPlayer sourceInventory, CreatureStatType creatureStatType )
    {
        bool successfulStatCommit = false;
        if ( sourceInventory.GetCreatureStatCount() > 0 )
        {
            sourceInventory.RemoveCreatureStatFromInventory();
            m_creatureStatUpgrades[(int)creatureStatType]++;
            successfulStatCommit = true;
        }

        return successfulStatCommit;
    }

    /// <summary>
    /// Turns a stat value into a bar of 1 to 10 marks by dividing it by a tenth of the max and
    /// rounding up. For value 17 and max 30, 17 / 3 = 5.67 rounds up to 6; zero or negative values
    /// still show one mark, and values above the max show ten.
    /// </summary>
    private static int GetNumStatMarks( float myAmnt, float maxAmnt )
    {
        int maxNumberOfStatMarks = s_maxNumberOfStatMarks;
        float amountPerBlankMark = maxAmnt / maxNumberOfStatMarks;
        int myStatMarks = Mathf.CeilToInt(myAmnt / amountPerBlankMark);
        myStatMarks = Mathf.Clamp( myStatMarks, 1, maxNumberOfStatMarks );
        return myStatMarks;
    }

    /// <summary>
    /// Splits a stat bar into a native part and an upgrade part. The upgrade part has one mark per
    /// upgrade, and the native part is the total marks minus that, floored at zero. For example, 4
    /// total marks with 2 upgrades gives two native and two upgrade marks. Both counts slice the
    /// ten-character s_statString.
    /// </summary>
    private static void GetStatString( float myAmnt, float maxAmnt, int numContributingUpgrades, out string nativeStatString, out string upgradeStatString )
    {
        int myStatMarks = GetNumStatMarks(myAmnt, maxAmnt);

        int numNativeStats = myStatMarks - numContributingUpgrades;
        if (numNativeStats < 0)
            numNativeStats = 0;

        nativeStatString = s_statString.Substring(0, numNativeStats);
        upgradeStatString = s_statString.Substring(0, numContributingUpgrades);
    }

    #endregion

    #region IdSelectorInterface members



    /// <summary>
    /// Decides hostility toward a candidate. An ally match always wins: the candidate is reported
    /// as not hostile, becauseIsAlly is set, and the ID is cached as a non-enemy. Otherwise the
    /// enemy caches are consulted, then each enemy group is asked whether it contains the
    /// candidate, and the answer is cached either way. A null candidate is neither enemy nor ally.
    /// </summary>
    public bool IsEnemy( GroupID candidateID, out bool becauseIsAlly )
    {
        becauseIsAlly = false;
        if (null == candidateID)
            return false;

        // Checked before the enemy caches, so the ally answer is always worked out again and
        // becauseIsAlly is filled even when the enemy cache could have answered.
        becauseIsAlly = IsAlly(candidateID);
        if (true == becauseIsAlly)
        {
            m_lastConfirmedNonEnemy = candidateID;
            return false;
        }

        // Cache hits return here; a candidate that matches neither cached ID falls through to the
        // full scan.
        if ( candidateID == m_lastConfirmedEnemy )
            return true;
        if ( candidateID == m_lastConfirmedNonEnemy )
            return false;

        foreach( GroupID candidateEnemyID in m_enemyIDList )
        {
            if ( null == candidateEnemyID )
                continue;

            if ( candidateEnemyID.IsCandidateWithinThisGroup(candidateID) )
            {
                m_lastConfirmedEnemy = candidateID;
                return true;
            }
        }

        // Only the last miss is remembered, so alternating between two unlisted candidates rescans
        // on each call.
        m_lastConfirmedNonEnemy = candidateID;
        return false;
    }

    /// <summary>
    /// Works like IsEnemy but on the ally list: a hit on the last confirmed ally or non-ally
    /// returns immediately; otherwise each non-null ally group is tested with
    /// IsCandidateWithinThisGroup and the result is cached.
    /// </summary>
    public bool IsAlly( GroupID candidateID )
    {
        if ( null == candidateID )
            return false;

        if ( candidateID == m_lastConfirmedAlly )
            return true;
        if ( candidateID == m_lastConfirmedNonAlly )
            return false;

        foreach ( GroupID candidateAllyID in m_allyIDList )
        {
            if ( null == candidateAllyID )
                continue;

            if ( candidateAllyID.IsCandidateWithinThisGroup( candidateID ) )
            {
                m_lastConfirmedAlly = candidateID;
                return true;
            }
        }

        m_lastConfirmedNonAlly = candidateID;
        return false;
    }

    /// <summary>
    /// Maps the hero's group ID onto Enemy, Ally or Neutral: Enemy when IsEnemy is true, Ally when
    /// the ally check decided the result, and Neutral when the hero matches neither list.
    /// </summary>
    public TMCAllegiance DetermineAllegianceToHero()
    {
        GroupID heroGroupID = GroupID.GetRelevantHeroID();
        bool becauseIsAlly;
        bool becomeEnemy = IsEnemy( heroGroupID, out becauseIsAlly );
        if ( becomeEnemy )
            return TMCAllegiance.Enemy;
        if ( becauseIsAlly )
            return TMCAllegiance.Ally;

        return TMCAllegiance.Neutral;
    }

    /// <summary>
    /// True while fewer than two enemies are listed.
    /// </summary>
    public bool CanAddEnemy()
    {
        int enemiesListSize = m_enemyIDList.Count;
        return ( enemiesListSize < kNumAllowedNames );
    }

    /// <summary>
    /// With an ID, reports whether that exact entry is listed; this is a list lookup, not the group
    /// containment that IsEnemy uses. With null, reports whether any enemy is listed, so
    /// AddEnemy(null) passes this check only when the list is empty.
    /// </summary>
    public bool HasEnemy(GroupID enemyID)
    {
        if (null != enemyID)
            return m_enemyIDList.Contains(enemyID);

        // possible no-op

        int enemiesListSize = m_enemyIDList.Count;
        return (enemiesListSize > 0);
    }

    public bool AddEnemy( GroupID enemyID, bool triggerEvents = false )
    {
        // The caches are cleared before the capacity check, so even a rejected add invalidates
        // them.
        m_lastConfirmedEnemy = null;
        m_lastConfirmedNonEnemy = null;

        // The add fails when two enemies are already listed or the ID is already present, and both
        // cases return false without firing events.
        bool added = CanAddEnemy() && false == HasEnemy(enemyID);
        if ( added )
        {
            // The ID is appended before events fire and before any conflicting ally entry is
            // removed.
            m_enemyIDList.Add( enemyID );

            if (triggerEvents)
            {
                TriggerPlaymakerInventoryEvent(enemyID, PlaymakerInventoryType.EnemyID, true);

                // A creature made an enemy of its own group queues the DemonMonkeyDog topic, which
                // ConsiderLiveInspectionCommentaryFromOldPro places ahead of other queued topics.
                bool isEnemySelf = enemyID == GetSelfIdentifierFromBehavior();
                if (isEnemySelf)
                    ConsiderLiveInspectionCommentaryFromOldPro(TutorialEnum.DemonMonkeyDog);
            }

            // automatically remove any conflicting ally entries
            if ( HasAlly( enemyID ) )
                RemoveAlly( enemyID, triggerEvents );
        }

        return added;
    }

    /// <summary>
    /// Removes one matching entry; an ID that is not listed leaves the list unchanged. With events
    /// on, the removal event fires even if nothing was removed. The SuckersGame topic is queued
    /// when the player ID was the one removed and the player is not in the ally list.
    /// </summary>
    public void RemoveEnemy(GroupID enemyID, bool triggerEvents = false)
    {
        // okay to hand a null case along, since that's potentially a valid remove attempt

        m_lastConfirmedEnemy = null;
        m_lastConfirmedNonEnemy = null;

        // List.Remove drops only the first match and does nothing for an ID that is absent or
        // null.
        m_enemyIDList.Remove(enemyID);

        if (triggerEvents)
        {
            TriggerPlaymakerInventoryEvent(enemyID, PlaymakerInventoryType.EnemyID, false);

            bool heroIsRemoved = enemyID == GroupID.ThePlayerID;
            // Both conditions together mean the creature no longer lists the player as an enemy or
            // as an ally.
            bool heroIsNoLongerAnAlly = false == m_allyIDList.Contains(GroupID.ThePlayerID);
            if ( heroIsRemoved && heroIsNoLongerAnAlly )
                ConsiderLiveInspectionCommentaryFromOldPro(TutorialEnum.SuckersGame);
        }
    }

    /// <summary>
    /// True while fewer than two allies are listed.
    /// </summary>
    public bool CanAddAlly()
    {
        int allysListSize = m_allyIDList.Count;
        return ( allysListSize < kNumAllowedNames );
    }

    /// <summary>
    /// Mirrors HasEnemy for allies: exact lookup with an ID, and "any ally listed" with null.
    /// </summary>
    public bool HasAlly(GroupID allyID)
    {
        if (null != allyID)
            return m_allyIDList.Contains(allyID);

        // possible no-op

        int allysListSize = m_allyIDList.Count;
        return (allysListSize > 0);
    }

    /// <summary>
    /// Mirrors AddEnemy for allies, except the body is refreshed right after the add. With events
    /// on, making the player an ally queues GuardDog only when the creature has an action. An ID
    /// that was an enemy is then removed from enemies, with triggerEvents passed through so its
    /// removal event also fires.
    /// </summary>
    public bool AddAlly(GroupID allyID, bool triggerEvents)
    {
        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;

        bool added = CanAddAlly() && false == HasAlly(allyID);
        if (added)
        {
            m_allyIDList.Add(allyID);
            m_owningBodyNPC.InduceBehaviorRefresh();

            if (triggerEvents)
            {
                TriggerPlaymakerInventoryEvent(allyID, PlaymakerInventoryType.AllyID, true);

                bool isAllyMaze = allyID == GroupID.ThePlayerID;
                bool heroIsValidTarget = null != m_actionData;
                if (isAllyMaze && heroIsValidTarget)
                    ConsiderLiveInspectionCommentaryFromOldPro(TutorialEnum.GuardDog);
            }

            // automatically remove any conflicting enemy entries
            if ( HasEnemy( allyID ) )
                RemoveEnemy( allyID, triggerEvents );
        }

        return added;

    }

    /// <summary>
    /// Empties the ally list without firing Playmaker events or queuing commentary, unlike
    /// RemoveAlly; the caches are cleared and the body refreshed.
    /// </summary>
    public void ClearAllAllies()
    {
        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;

        m_allyIDList.Clear();
        m_owningBodyNPC.InduceBehaviorRefresh();
    }

    /// <summary>
    /// Removes one matching ally and refreshes the body; when requested, the removal event fires
    /// whether or not the ID was listed. AddEnemy calls it to resolve an ally conflict.
    /// </summary>
    public void RemoveAlly(GroupID allyID, bool triggerEvents)
    {
        // okay to hand a null case along, since that's potentially a valid remove attempt
        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;

        m_allyIDList.Remove(allyID);
        m_owningBodyNPC.InduceBehaviorRefresh();

        if (triggerEvents)
            TriggerPlaymakerInventoryEvent(allyID, PlaymakerInventoryType.AllyID, false);
    }



    /// <summary>
    /// With a movement, tests for that exact one; with null, reports whether any movement is set.
    /// </summary>
    public bool HasMovement( MovementData md )
    {
        if (null != md)
            return (m_movementData == md);

        return (null != m_movementData);
    }

    /// <summary>
    /// Replaces the movement, refreshes the body and returns the previous one. Events fire only
    /// when requested and the value actually changes: a removal event for the old movement, then an
    /// add event for the new one. Setting the same movement again refreshes the body but fires
    /// nothing.
    /// </summary>
    public MovementData SetMovement( MovementData md, bool triggerEvents )
    {
        MovementData originalMD = m_movementData;

        m_movementData = md;
        m_owningBodyNPC.InduceBehaviorRefresh();

        if (triggerEvents && originalMD != md)
        {   // th checks are to make sure we don't spam remove, then add, again
            if (null != originalMD)
            {
                TriggerPlaymakerInventoryEvent(originalMD, PlaymakerInventoryType.Movement, false);
                
                // PullingOffLegs is queued only when the slot was emptied, not when one movement
                // replaced another.
                bool isRemove = null == m_movementData;
                if (isRemove)
                    ConsiderLiveInspectionCommentaryFromOldPro(TutorialEnum.PullingOffLegs);
            }
            if (null != md)
                TriggerPlaymakerInventoryEvent(md, PlaymakerInventoryType.Movement, true);
        }

        return originalMD;
    }





    /// <summary>
    /// With an action, tests for that exact one; with null, reports whether any action is set.
    /// </summary>
    public bool HasAction( ActionData ad )
    {
        if (null != ad)
            return (m_actionData == ad);

        return (null != m_actionData);
    }

    /// <summary>
    /// Follows the same flow as SetMovement for the action slot; emptying the slot with events on
    /// queues YankingTeeth.
    /// </summary>
    public ActionData SetAction( ActionData ad, bool triggerEvents )
    {
        ActionData originalAD = m_actionData;

        m_actionData = ad;
        m_owningBodyNPC.InduceBehaviorRefresh();

        if (triggerEvents && originalAD != ad)
        {
            if (null != originalAD)
            {
                TriggerPlaymakerInventoryEvent(originalAD, PlaymakerInventoryType.Action, false);

                bool isRemove = null == m_actionData;
                if (isRemove)
                    ConsiderLiveInspectionCommentaryFromOldPro(TutorialEnum.YankingTeeth);
            }
            if (null != ad)
                TriggerPlaymakerInventoryEvent(ad, PlaymakerInventoryType.Action, true);
        }

        return originalAD;
    }


    #endregion

    #region BehaviorComponent members

    /// <summary>
    /// Reads the broadcast range from the body's group-think special attribute, and returns 0 when
    /// the body has no such attribute. The attribute's special data is cast to
    /// SpecialDataGroupThink and read directly, so it must be of that type.
    /// </summary>
    public float GetGroupThinkRange()
    {
        float groupThinkRange = 0.0f;
        SpecialAttributeGroupThink groupThinkAttribute = m_owningBodyNPC.GetSpecialAttribute<SpecialAttributeGroupThink>();
        if (null != groupThinkAttribute)
        {
            SpecialDataGroupThink groupThinkData = groupThinkAttribute.m_specialData as SpecialDataGroupThink;
            groupThinkRange = groupThinkData.m_broadcastRange;
        }
        return groupThinkRange;
    }

    /// <summary>
    /// The Conditional attribute keeps this method and its calls only in editor builds.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void CheckForErrors()
    {
        if (null == GetSelfIdentifierFromBehavior())
        {
            UtilityMethods.LogWarning(name + " is missing a selfID on its BehaviorComponent", gameObject);
        }
    }
    /// <summary>
    /// Caches the body as an NPC body and removes null entries from the three serialized lists,
    /// logging an error for each list that had one. Later code still skips nulls, but after this
    /// step the lists start without any.
    /// </summary>
    protected override void AwakeBehaviorDerived()
    {
        m_owningBodyNPC = m_owningBody as BodyComponentNPC;
        // TrimNullsFromList reports whether it removed anything, and that is when the error is
        // logged.
        if (UtilityMethods.TrimNullsFromList(ref m_enemyIDList))
            UtilityMethods.Error("enemyIDList has a null in it. Make sure something is not missing", gameObject);

        if (UtilityMethods.TrimNullsFromList(ref m_allyIDList))
            UtilityMethods.Error("allyIDList has a null in it. Make sure something is not missing", gameObject);

        if (UtilityMethods.TrimNullsFromList(ref m_specialDataList))
            UtilityMethods.Error("specialDataList has a null in it. Make sure something is not missing", gameObject);
    }
    
    protected override void StartBehaviorDerived()
    {

    }

    /// <summary>
    /// Rebuilds the body's specials from this list: every special is first removed from the body,
    /// then each non-null entry is added, so the body ends up carrying exactly this creature's
    /// specials.
    /// </summary>
    public void InitializeSpecialsOnBody(BodyComponentNPC body)
    {
        body.RemoveAllSpecials();
        foreach (SpecialData sd in m_specialDataList)
        {
            if ( null == sd )
                continue;

            body.AddSpecialAttribute(sd);
        }
    }

    #endregion SpecialsMembers
    #region SpecialMembers

    /// <summary>
    /// True while fewer than two specials are held.
    /// </summary>
    public bool CanAddSpecial()
    {
        int specialsListSize = m_specialDataList.Count;
        return ( specialsListSize < kNumAllowedSpecials );
    }

    public bool HasSpecial(SpecialData sd)
    {
        return m_specialDataList.Contains(sd);
    }

    /// <summary>
    /// Moves a special from the player's inventory into this creature; a special already held is
    /// ignored. When both slots are full, the one at index 1 goes back to the inventory before the
    /// new one is appended, so [A, B] plus C becomes [A, C] with B returned. The inventory removal
    /// and body refresh follow.
    /// </summary>
    public void MoveSpecialFromInventory(SpecialData sd, BehaviorInventoryPlayer inventory)
    {
        if (null == sd)
            return;

        if ( false == HasSpecial(sd) )
        {
            if (false == CanAddSpecial())
            {   // basic churn, toss something out to make room for the new entry

                // this will change if more than one additions are allowed
                int idxToRemove = kNumAllowedSpecials - 1;

                SpecialData replacedSD = m_specialDataList[idxToRemove];
                if (null != replacedSD)
                {
                    m_specialDataList.Remove(replacedSD);
                    inventory.AddSpecialToInventory(replacedSD, true);
                }
            }

            inventory.RemoveSpecialFromInventory(sd, true);
            m_specialDataList.Add(sd);
            m_owningBodyNPC.InduceBehaviorRefresh();
        }
    }

    /// <summary>
    /// Moves a special into the player's inventory and refreshes the body; the inventory add
    /// happens even when the special was not in this creature's list.
    /// </summary>
    public void MoveSpecialToInventory(SpecialData sd, BehaviorInventoryPlayer inventory)
    {
        if (null == sd)
            return;

        m_specialDataList.Remove(sd);
        inventory.AddSpecialToInventory(sd, true);
        m_owningBodyNPC.InduceBehaviorRefresh();
    }



    #endregion

    #region Mindspace methods

    /// <summary>
    /// Begins a local inspection, while remote group-think inspections skip all of it. Knowledge is
    /// extracted into the player inventory before the snapshot, so the snapshot records the traits
    /// at entry. The first-mindspace intro may then start. If it does not, and the player is an
    /// ally with stat items on hand, the stat-upgrade tutorial is shown.
    /// </summary>
    protected override void OnBeginInspectionDerived( bool bBehaviorComesFromRemoteTarget )
    {
        if (bBehaviorComesFromRemoteTarget)
            return;

        WorldManager.s_playerInventory.ExtractKnowledge(this);
        StoreSnapshot( ref m_enemiesSnapshot, ref m_alliesSnapshot, ref m_specialDataSnapshot, ref m_movementSnapshot, ref m_actionSnapshot );

        GlobalManagers gm = GlobalManagers.GetInstance();
        TutorialManager tutManager = gm.m_TutorialManager;

        GroupID selfID = GetSelfIdentifierFromBehavior();
        
        // -------------------- monologue
        // this avoids people being attached to admin creatures uselessly or creature types like (0,0)
        bool eligibleForMonologue = !m_lockedByAdmin && TutorialManager.s_doAmbientCommentaryFromOldPro && selfID != tutManager.m_skyBastardID && selfID != tutManager.m_shroomID && null != m_owningBodyNPC;
        if ( eligibleForMonologue )
        {
            // let's make sure playmaker doesn't have something clashing to occur
            bool noPlayMakerMotionsToObserve = null == m_playMakerFSMs || 0 == m_playMakerFSMs.Length;
            // A creature with any PlayMaker FSMs attached never gets the intro.
            if (noPlayMakerMotionsToObserve )
            {
                // AttemptTutorialPresentation reports whether the tutorial was shown, and the
                // scramble intro runs only then.
                m_isBeingIntroducedByOldPro = tutManager.AttemptTutorialPresentation( TutorialEnum.FirstLaidEyesOnMindspace, null, AfterOldProIntroduction );
                if (m_isBeingIntroducedByOldPro)
                {
                    // we'll just have to deal with extracting audio cue length in beginning - after that, let's make sure there are no edge cases with 1 character or 0 length sounds
                    TMCNarrativeAction firstIntroLineBuild = tutManager.m_firstLaidEyesOnMindspace.m_narrativeAction;
                    // The first tutorial action is cast to a VO action to reach its audio cue; the
                    // cast is assumed to succeed.
                    SECTR_AudioCue voiceLine = ( firstIntroLineBuild as TMCNarrativeActionVO ).m_audioCue;
                    // The intro lasts as long as the cue's longest clip, and DescrambleText
                    // divides this time across the scramble passes.
                    m_mindSpaceIntroTimer = voiceLine.MaxClipLength();
                    // we set this in order to introduce mindspace entry only after the above line has triggered in full. A vital initial info dump
                    MC_GUIInput.bLockMindspaceInput = true;
                }
            }
        }

        // --------------------------------------- inspection

        // auto-read into the log about how many stat upgrades you have, because there is a one time use item
        if (false == m_isBeingIntroducedByOldPro)
        {
            // The stat-upgrade tutorial is offered only when the player's ID matches an ally group
            // and the inventory holds at least one stat item.
            bool contributorIsPlayer = IsAlly(GroupID.ThePlayerID);
            bool hasAStatUpgradeToConsider = WorldManager.s_playerInventory.GetCreatureStatCount() > 0;
            if ( contributorIsPlayer && hasAStatUpgradeToConsider )
                tutManager.AttemptTutorialPresentation( TutorialEnum.StatUpgrades, null, null );
        }
    }

    /// <summary>
    /// Passed as the intro tutorial's completion callback and does nothing; the end of the intro is
    /// detected in UpdateBehaviorInMindspace by polling voice playback.
    /// </summary>
    private void AfterOldProIntroduction( TMCNarrativeAction narrativeActionThatJustGotCompleted )
    {
    }


    /// <summary>
    /// Per-frame mindspace update. During the intro it keeps descrambling while any voice line
    /// plays. Once voice stops, it ends the intro, unlocks input, writes the original text back and
    /// builds the stats panel, which BuildMindspaceStats skipped while the intro flag was set.
    /// Outside the intro it tries to present queued live commentary.
    /// </summary>
    public override void UpdateBehaviorInMindspace( float deltaSeconds )
    {
        // start intros in particular are to throw some game control back to the player, since the way I coded January 2016
        if (m_isBeingIntroducedByOldPro)
        {
            // running the intro, which is naturally handled by scrambling, then reintroducing actual values
            GlobalManagers gm = GlobalManagers.GetInstance();
            // Voice playback is polled each frame, and the intro ends on the first frame with no
            // voice in progress.
            bool stillTalking = gm.m_VOManager.IsAnyVOInProgress(false);
            // we want to facilitate an initial lag before starting the scramble, just to draw attention to the new mindspace
            if (stillTalking)
            {
                if ( false == m_oldProIntroStarted )
                {
                    // Character translation and the intro countdown in DescrambleText wait for
                    // this flag, so nothing decodes until voice is first seen.
                    m_oldProIntroStarted = true;
                }
                DescrambleText(deltaSeconds);
            }
            else
            {
                // The flag is cleared before BuildMindspaceStats is called because that method
                // returns early while it is set.
                m_isBeingIntroducedByOldPro = false;
                // now, let's restore the mindspace controls
                MC_GUIInput.bLockMindspaceInput = false;
                FinalizeText();

                // cases where we need to avoid attempting to collect various stats are some restricted contexts
                bool bBehaviorComesFromRemoteTarget = MindSpaceUIManager.m_InspectedBody != m_owningBody;
                BuildMindspaceStats(bBehaviorComesFromRemoteTarget);
            }
        }
        else
        {
            EvaluateLiveInspectionCommentaryFromOldPro();
        }
    }

    /// <summary>
    /// Ends a local inspection. It drops unpresented live commentary and undoes the intro input
    /// lock if the player left mid-intro. It diffs traits against the entry snapshot to fill the
    /// added and removed lists and queue info messages, and resets the brain's home if the player
    /// stopped being an ally. Post-inspection commentary, the inventory check and queued
    /// acquisition narratives then run in that order.
    /// </summary>
    protected override void OnEndInspectionDerived( bool bBehaviorComesFromRemoteTarget )
    {
        if (bBehaviorComesFromRemoteTarget)
            return;

        // for the time being, this buffer is flushed from our console - it can be maintained if still relevant, but we're not taking advantage of relevance checks

        m_consideredLiveInspectionCommentaryFromOldPro.Clear();

        // restoring from any potential race issues between old pro and the player leaving mindspace
        if (m_isBeingIntroducedByOldPro)
        {
            // Without this, leaving during the intro would keep mindspace input locked, because
            // the update loop that normally unlocks it stops running.
            m_isBeingIntroducedByOldPro = false;
            // restore the mindspace controls
            MC_GUIInput.bLockMindspaceInput = false;
        }

        // compare prior-to-inspection and post-inspection states
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCScreenManager screenManager = gm.m_screenManager;

        // The added and removed lists are cleared first so they describe only this inspection.
        m_enemiesRecentlyAddedToBehavior.Clear();
        m_enemiesRecentlyRemovedFromBehavior.Clear();
        m_alliesRecentlyAddedToBehavior.Clear();
        m_alliesRecentlyRemovedFromBehavior.Clear();
        m_specialsRecentlyAddedToBehavior.Clear();
        m_specialsRecentlyRemovedFromBehavior.Clear();
        
        // --------------------------------------- compare enemies

        // see if has removals
        foreach ( GroupID snapSavedID in m_enemiesSnapshot )
        {
            // A snapshot entry missing from the live list counts as removed, and a live entry
            // missing from the snapshot counts as added. Containment is by reference, and
            // duplicates are not counted separately.
            if ( false == m_enemyIDList.Contains( snapSavedID ) )
                m_enemiesRecentlyRemovedFromBehavior.Add(snapSavedID);
        }

        // see if something made it in from internal changes
        foreach (GroupID activeID in m_enemyIDList)
        {
            if (null == activeID)
                continue;

            if (false == m_enemiesSnapshot.Contains(activeID))
                m_enemiesRecentlyAddedToBehavior.Add(activeID);
        }

        // --------------------------------------- compare allies

        // see if has removals
        foreach (GroupID snapSavedID in m_alliesSnapshot)
        {
            if (false == m_allyIDList.Contains(snapSavedID))
                m_alliesRecentlyRemovedFromBehavior.Add(snapSavedID);
        }

        // see if we potentially need to nuke our home settings
        bool playerIDConflictWasResolved = m_alliesRecentlyRemovedFromBehavior.Contains( GroupID.ThePlayerID );

        // The home reset runs only when the player ID was removed from allies and the hero is not
        // in Sky Bastard form; a body without a brain is left as it is.
        bool heroIsNotUsingShroom = false == WorldManager.s_PlayerBody.IsSkyBastard();
        
        if (playerIDConflictWasResolved && heroIsNotUsingShroom)
        {   // alter movement presence to become wild
            BrainComponentAI monsterBrain = m_owningBodyNPC.GetBrain();
            if (monsterBrain)
            {   // clear out home gameObject references
                monsterBrain.ResetNaturalHome();
            }
        }

        // see if something made it in from internal changes
        foreach (GroupID activeID in m_allyIDList)
        {
            if ( null == activeID )
                continue;

            if ( false == m_alliesSnapshot.Contains(activeID) )
                m_alliesRecentlyAddedToBehavior.Add(activeID);
        }

        // Info messages are queued only while the player inventory is enabled; the added and
        // removed lists are filled either way.
        bool playerInventoryMingling = WorldManager.s_playerInventory.m_playerInventoryEnabled;

        // --------------------------------------- compare movement

        bool movementDelta = m_movementSnapshot != m_movementData;
        // A trait that left the creature is reported with ABILITY_ADDED, and a trait now on it
        // with ABILITY_REMOVED, so swapping one movement for another queues both messages.
        if ( movementDelta && playerInventoryMingling )
        {
            if (null != m_movementSnapshot)
                screenManager.QueueInfo( m_movementSnapshot.GetLocalizedMovementName() + " " + TMCStrings.ABILITY_ADDED );
            if (null != m_movementData)
                screenManager.QueueInfo( m_movementData.GetLocalizedMovementName() + " " + TMCStrings.ABILITY_REMOVED );
        }

        // --------------------------------------- compare action

        bool actionDelta = m_actionSnapshot != m_actionData;
        if ( actionDelta && playerInventoryMingling )
        {
            if (null != m_actionSnapshot)
                screenManager.QueueInfo( m_actionSnapshot.GetLocalizedActionName() + " " + TMCStrings.ABILITY_ADDED );
            if (null != m_actionData)
                screenManager.QueueInfo( m_actionData.GetLocalizedActionName() + " " + TMCStrings.ABILITY_REMOVED );
        }

        // --------------------------------------- compare specials

        foreach ( SpecialData savedSD in m_specialDataSnapshot )
        {
            // Specials are diffed the same way, with the same pairing of messages as movement and
            // action.
            if (false == m_specialDataList.Contains(savedSD))
            {
                m_specialsRecentlyRemovedFromBehavior.Add(savedSD);

                if (playerInventoryMingling)
                    screenManager.QueueInfo( savedSD.GetLocalizedSpecialName() + " " + TMCStrings.ABILITY_ADDED );
            }
        }

        foreach ( SpecialData sd in m_specialDataList )
        {
            if (null == sd)
                continue;

            if (false == m_specialDataSnapshot.Contains(sd))
            {
                m_specialsRecentlyAddedToBehavior.Add(sd);

                if (playerInventoryMingling)
                    screenManager.QueueInfo( sd.GetLocalizedSpecialName() + " " + TMCStrings.ABILITY_REMOVED );
            }
        }

        // --------------------------------------- dump status updates to (possibly) Old Pro
        PostInspectionCommentaryFromOldPro();

        // prevent VO werewithal when we need to make sure we don't steal all their knowledge
        WorldManager.s_playerInventory.EnsureInventoryAfterVO();

        // only put out these other unlock dialogue cues if this was an observation, and not some incidental setting tweak for 'in the 1st place' unlocks
        TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;
        // Drains the narratives that CheckForAcquisitionNarrative deferred during this inspection,
        // taking one thread and one action per play so each pair stays matched.
        while( m_queuedAbilityThreads.Count > 0 )
        {  // emtpy the queue into narratives
            narrativeThreadManager.PlayNarrativeAction(m_queuedAbilityThreads.Dequeue(), m_queuedAbilityActions.Dequeue(), gameObject, null, null);
        }
    }

    /// <summary>
    /// Plays the next unplayed post-inspection line at most once per creature. It is refused when
    /// the line already played, the creature is excluded, admin-locked or the Sky Bastard or
    /// shroom, ambient commentary is off, the body is not an NPC, or any PlayMaker FSMs are
    /// attached. The played flag takes PlayNarrativeAction's result, so a line that fails to start
    /// is tried on a later exit; the flag is saved.
    /// </summary>
    private void PostInspectionCommentaryFromOldPro()
    {
        bool processedPostInspectionMonologue = m_wasCommentedOnByOldProAfterInspection;
        bool commentaryExcludedFromPostFSM = m_excludePostInspectCommentaryFromOldPro;
        bool bCreatureIsAdminLocked = m_lockedByAdmin;
        bool commentaryWanted = TutorialManager.s_doAmbientCommentaryFromOldPro;

        bool bodyIsValid = null != m_owningBodyNPC;
        GroupID selfGroupID = GetSelfIdentifierFromBehavior();
        GlobalManagers gm = GlobalManagers.GetInstance();
        TutorialManager tutManager = gm.m_TutorialManager;
        bool isSelfSkyBastard = selfGroupID == tutManager.m_skyBastardID;
        bool isSelfShroom = selfGroupID == tutManager.m_shroomID;
        bool playMakerPathwayFallbackIsNotClear = null != m_playMakerFSMs && m_playMakerFSMs.Length > 0;

        // must avoid all of the other narrative, and only play in cases when the priority narrative is not playing
        bool nextPassIsFullyClear = false == playMakerPathwayFallbackIsNotClear;

        bool eligibleForPostInspectCommentary = false == processedPostInspectionMonologue && false == commentaryExcludedFromPostFSM && false == bCreatureIsAdminLocked && commentaryWanted && bodyIsValid && nextPassIsFullyClear && false == isSelfSkyBastard && false == isSelfShroom;

        TMCNarrativeThread hoverMonologue = tutManager.m_oldProCommentsAfterInspection;
        if ( eligibleForPostInspectCommentary )
        {
            TMCNarrativeAction readyToPlayLine = gm.m_narrativeThreadManager.GetNextUnplayedActionPrefab(hoverMonologue);
            m_wasCommentedOnByOldProAfterInspection = gm.m_narrativeThreadManager.PlayNarrativeAction(hoverMonologue, readyToPlayLine, this.gameObject, null, null);
        }
    }

    /// <summary>
    /// This is used to observe conditions that have presented over the course of an inspection, and evaluate if they qualify for being reported by old pro, based on what has just transpired within this new mindspace environment. 
    /// </summary>
    /// <param name="tutorialFromOldPro"></param>
    private void ConsiderLiveInspectionCommentaryFromOldPro( TutorialEnum tutorialFromOldPro )
    {
        // Queues a topic for presentation during inspection, unless live commentary is off for
        // this creature or globally. DemonMonkeyDog is inserted at the front so it is tried first,
        // every other topic is appended, and repeats are not filtered out.
        if (false == m_provideLiveCommentaryFromOldPro)
            return;

        if (false == TutorialManager.s_doAmbientCommentaryFromOldPro)
            return;

        // need to weigh whether we should discard reports that have occurred (ex: abilties stolen are discarded if corruption occurs) or keep as situational commentary?
        if (TutorialEnum.DemonMonkeyDog == tutorialFromOldPro)
            m_consideredLiveInspectionCommentaryFromOldPro.Insert(0, tutorialFromOldPro);
        else
            m_consideredLiveInspectionCommentaryFromOldPro.Add(tutorialFromOldPro);
    }

    /// <summary>
    /// Presents at most one queued topic per call, and only when no voice is playing. Topics are
    /// tried in order until one presentation succeeds, and then the whole queue is cleared. Topics
    /// not reached or refused are discarded rather than retried.
    /// </summary>
    private void EvaluateLiveInspectionCommentaryFromOldPro()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        if (gm.m_VOManager.IsAnyVOInProgress(false))
            return;

        bool queuedPresentationSuccess = false;

        TutorialManager tutManager = gm.m_TutorialManager;
        foreach (TutorialEnum tutorialFromOldPro in m_consideredLiveInspectionCommentaryFromOldPro)
        {
            queuedPresentationSuccess = tutManager.AttemptTutorialPresentation( tutorialFromOldPro, null, null);
            // don't pile on multiple narratives for each inspection - reserve that for post-inspect dialogue
            if ( queuedPresentationSuccess )
                break;
        }

        // flush out old reports
        m_consideredLiveInspectionCommentaryFromOldPro.Clear();
    }

    /// <summary>
    /// Builds a plain multi-line summary for the map and returns the hero allegiance through the
    /// out parameter. Each present trait becomes one line: its label, a colon, then space-separated
    /// names and a newline; absent traits add nothing. For example, a movement and two enemies give
    /// two lines, the second listing both enemies' plural group names.
    /// </summary>
    public string BuildMapInfo( out TMCAllegiance allegianceToHero )
    {
        allegianceToHero = DetermineAllegianceToHero();

        string useInfo = string.Empty;

        if ( null != m_movementData )
        {
            useInfo += TMCStrings.LABEL_MOVEMENT_PROPERTY + ':'; useInfo += ' '; useInfo += m_movementData.GetLocalizedMovementName();
            useInfo += '\n';
        }
        if ( null != m_actionData )
        {
            useInfo += TMCStrings.LABEL_ACTION_PROPERTY + ':'; useInfo += ' '; useInfo += m_actionData.GetLocalizedActionName();
            useInfo += '\n';
        }

        if (m_specialDataList.Count > 0)
        {
            useInfo += TMCStrings.LABEL_SPECIALS_PROPERTY + ':';
            foreach (SpecialData sd in m_specialDataList)
            {
                useInfo += ' '; useInfo += sd.GetLocalizedSpecialName();
            }
            useInfo += '\n';
        }

        if (m_enemyIDList.Count > 0)
        {
            useInfo += TMCStrings.LABEL_ENEMIES_PROPERTY + ':';
            foreach (GroupID enemyID in m_enemyIDList)
            {
                useInfo += ' '; useInfo += enemyID.GetPluralGroupName();
            }
            useInfo += '\n';
        }

        if (m_allyIDList.Count > 0)
        {
            useInfo += TMCStrings.LABEL_ALLIES_PROPERTY + ':';
            foreach (GroupID allyID in m_allyIDList)
            {
                useInfo += ' '; useInfo += allyID.GetPluralGroupName();
            }
            useInfo += '\n';
        }

        return useInfo;
    }

    /// <summary>
    /// Builds the preview strings for the creature. The stat text has one line per upgraded stat,
    /// made by padding the label with one '+' per upgrade; stats without upgrades are left out, and
    /// lines are joined with '\n'. Each trait string is its label and a colon, then each name on
    /// its own line after a space, or empty when the trait is absent.
    /// </summary>
    public void BuildMindspacePreview( out string statUpgradeText, out string movement, out string action, out string specials, out string enemies, out string allies )
    {
        statUpgradeText = string.Empty;
        string appendText;
        int numBuffUpgrades = m_creatureStatUpgrades[(int)CreatureStatType.MaxLife];
        if (numBuffUpgrades > 0)
        {
            appendText = TMCStrings.LABEL_MAXLIFE;
            // Padding to the current length plus n appends exactly n '+' characters, so two
            // upgrades add "++".
            appendText = appendText.PadRight( appendText.Length + numBuffUpgrades, '+');
            statUpgradeText = appendText;
        }
        numBuffUpgrades = m_creatureStatUpgrades[(int)CreatureStatType.Attack];
        if (numBuffUpgrades > 0)
        {
            if (statUpgradeText.Length > 0)
                statUpgradeText += '\n';
            appendText = TMCStrings.LABEL_ATTACK;
            appendText = appendText.PadRight( appendText.Length + numBuffUpgrades, '+');
            statUpgradeText += appendText;
        }
        numBuffUpgrades = m_creatureStatUpgrades[(int)CreatureStatType.Speed];
        if (numBuffUpgrades > 0)
        {
            if (statUpgradeText.Length > 0)
                statUpgradeText += '\n';
            appendText = TMCStrings.LABEL_SPEED;
            appendText = appendText.PadRight( appendText.Length + numBuffUpgrades, '+');
            statUpgradeText += appendText;
        }

        movement = string.Empty;
        if ( null != m_movementData )
        {
            movement = TMCStrings.LABEL_MOVEMENT_PROPERTY + ':';
            movement += '\n'; movement += ' '; movement += m_movementData.GetLocalizedMovementName();
        }


        action = string.Empty;
        if ( null != m_actionData )
        {
            action = TMCStrings.LABEL_ACTION_PROPERTY + ':';
            action += '\n';
            action += ' ';
            action += m_actionData.GetLocalizedActionName();
        }

        specials = string.Empty;
        if (m_specialDataList.Count > 0)
        {
            specials = TMCStrings.LABEL_SPECIALS_PROPERTY + ':';
            foreach (SpecialData sd in m_specialDataList)
            {
                specials += '\n'; specials += ' '; specials += sd.GetLocalizedSpecialName();
            }
        }

        enemies = string.Empty;
        if (m_enemyIDList.Count > 0)
        {
            enemies = TMCStrings.LABEL_ENEMIES_PROPERTY + ':';
            foreach (GroupID enemyID in m_enemyIDList)
            {
                enemies += '\n'; enemies += ' '; enemies += enemyID.GetPluralGroupName();
            }
        }

        allies = string.Empty;
        if (m_allyIDList.Count > 0)
        {
            allies = TMCStrings.LABEL_ALLIES_PROPERTY + ':';
            foreach (GroupID allyID in m_allyIDList)
            {
                allies += '\n'; allies += ' '; allies += allyID.GetPluralGroupName();
            }
        }
    }

    /// <summary>
    /// Spawns the mindspace layout: a header, then rows for movement, action, specials, enemies and
    /// allies. Then come an optional pickup toggle, helper text, the exit button and, unless
    /// details are muted, a remove-all button. Each header text and editable button joins the
    /// scramble lists in spawn order, the order DescrambleText uses to capture strings and number
    /// characters. Remote inspections show red read-only text and no empty slots.
    /// </summary>
    public override void BuildMindspaceText( bool bBehaviorComesFromRemoteTarget )
    {
        MindSpaceUIManager.SetCorruptMindspace(false);

        // prepare for an intro where the text and buttons are scrambled, storing this in class memory to enable shuffling
        m_introScrambleButtons.Clear();
        // These lists are cleared because DescrambleText captures its strings from them.
        m_introScrambleText.Clear();
        m_introScrambleTextExtracted.Clear();

        //create name
        Vector3 originalRegistration = MindSpaceUIManager.m_OriginalRegistration;
        // The header starts half a unit above the original registration position.
        originalRegistration.y += 0.5f;
        MindSpaceUIManager.SetRegistrationPos( originalRegistration );

        float up;
        string creatureName = m_owningBodyNPC.GetDisplayName();
        bool isSkyBastard = WorldManager.s_PlayerBody.IsSkyBastard();

        // keep track of whether we should show off actual details, or simply tease about them
        bool noDetailsDisplayableInfo = false;

        // redundant for special elites, ahem. header doubles for cases when you're controlling marion
        if (m_lockedByAdmin)
        {
            // An admin-locked creature gets only a red name and a manual-control line, then the
            // method returns before any trait or button is spawned, which leaves the scramble
            // lists empty.
            MC_GUIText.SpawnGUIText( creatureName, MindSpaceUIManager.kMindspaceRegistration, Color.red );
            MindSpaceUIManager.LineReturn(0.25f, originalRegistration);

            MC_GUIText.SpawnGUIText( TMCStrings.UNDER_MANUAL_CONTROL, MindSpaceUIManager.kMindspaceRegistration, Color.red );

            return;
        }

        // presence of line break inplanted into the creature name alreday shields against the original remote text display, by exploiting that this remote behavior is the base behavior instead (now in last group think instance)

        // can display a remote body's name (though uses color overrides when we're remote) - and branch display logic based off of bodyCheck != behaviorCheck
        if (bBehaviorComesFromRemoteTarget)
        {
            // A remote group-think target gets a red locked banner, and every later row is muted.
            string remoteMapText = "//" + TMCStrings.LOCKED_BY_GROUPTHINK + "//";
            MC_GUIText.SpawnGUIText( remoteMapText, MindSpaceUIManager.kMindspaceRegistration, Color.red );
            MindSpaceUIManager.LineReturn(0.3f, originalRegistration);

            noDetailsDisplayableInfo = true;
        }


        string intro = string.Empty;
        if ( isSkyBastard )
        {
            if (bBehaviorComesFromRemoteTarget)
            {
                intro = creatureName;
                intro += ' ';
                intro += TMCStrings.PROPERTIES + ":";

                MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration );
            }
            else
            {
                // The name is a button here so that clicking it opens the rename dialogue; in Sky
                // Bastard form it is not added to the scramble list.
                m_changeNameButton = MC_GUIButton_Generic.SpawnGenericButton( this, creatureName, string.Empty, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kCreatureButtonSize, false );

                intro = TMCStrings.PROPERTIES + ":";
                MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration );
            }
        }
        else
        {
            // flag these for scrambling
            if (bBehaviorComesFromRemoteTarget)
            {
                intro = TMCStrings.I_MIMIC;
                intro += ' ';
                intro += creatureName;
                MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration );
            }
            else
            {
                // beginning of scrambling part
                intro = TMCStrings.I_AM;
                // Only the local header outside Sky Bastard form is scrambled: the I_AM text and
                // the name button.
                m_introScrambleText.Add( MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration ) );

                m_changeNameButton = MC_GUIButton_Generic.SpawnGenericButton( this, creatureName, string.Empty, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kCreatureButtonSize, false );
                // end of scrambling part
                m_introScrambleButtons.Add( m_changeNameButton );
            }
        }

        MindSpaceUIManager.LineReturn(0.25f, originalRegistration);


        // ------------------------------------------ stats
        // 1. movement properties
        // 2. action properies

        #region Buttons

        // Movement
        MC_GUIButton_Movement movementGUIButton = null;
        // Action
        MC_GUIButton_Action actionGUIButton = null;
        // Specials
        List<MC_GUIButton_Special> specialGUIButtons = new List<MC_GUIButton_Special>();
        // Enemies
        List<MC_GUIButton_ID> enemyGUIButtons = new List<MC_GUIButton_ID>();
        // Allies
        List<MC_GUIButton_ID> allyGUIButtons = new List<MC_GUIButton_ID>();
        // Remove all button
        MC_GUIButton_RemoveAll removeAllButton = null;

        #endregion

        // check our unique rules for whether we are encapsulating the hero, hiding everything over this remote group think instance
        bool muteCriticalMindspaceData = noDetailsDisplayableInfo;

        // -------------------------------------- display movement
        

        up = 0.25f;
        // Sky Bastard form uses compact property labels with a colon, while other forms use
        // sentence labels.
        intro = isSkyBastard ? TMCStrings.LABEL_MOVEMENT_PROPERTY + ':' : TMCStrings.LABEL_MOVEMENT_SENTENCE;

        // Each row's header text joins the scramble list whether or not the row is muted; the
        // muted red value texts below do not.
        m_introScrambleText.Add( MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left ));
        if ( null != m_movementData )
        {
            if (muteCriticalMindspaceData)
            {
                MC_GUIText.SpawnGUIText( m_movementData.GetLocalizedMovementName(), MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left);
            }
            else
            {
                // An editable row spawns a button bound to the trait, and an empty slot spawns a
                // LABEL_NOTHING button bound to null so a trait can be placed there.
                movementGUIButton = MC_GUIButton_Movement.SpawnMovementButton( m_movementData.GetLocalizedMovementName(), MindSpaceUIManager.kMindspaceRegistration, m_movementData, MC_GUIButton.ButtonContext.CreatureEdit, MindSpaceUIManager.kCreatureButtonSize);
                // line break is only needed when we want to go down
                m_introScrambleButtons.Add( movementGUIButton );
            }
        }
        else
        {
            if (muteCriticalMindspaceData)
            {
                MC_GUIText.SpawnGUIText(TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left);
            }
            else
            {
                movementGUIButton = MC_GUIButton_Movement.SpawnMovementButton( TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, MC_GUIButton.ButtonContext.CreatureEdit, MindSpaceUIManager.kCreatureButtonSize);
                // line break is only needed when we want to go down
                m_introScrambleButtons.Add( movementGUIButton );
            }
        }

        MindSpaceUIManager.LineReturn(up, originalRegistration);

        // -------------------------------------- display action

        up = 0.25f;
        intro = isSkyBastard ? TMCStrings.LABEL_ACTION_PROPERTY + ':' : TMCStrings.LABEL_ACTION_SENTENCE;
        m_introScrambleText.Add( MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left ));
        if ( null != m_actionData )
        {
            if (muteCriticalMindspaceData)
            {
                MC_GUIText.SpawnGUIText( m_actionData.GetLocalizedActionName(), MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left );
            }
            else
            {
                actionGUIButton = MC_GUIButton_Action.SpawnActionButton( m_actionData.GetLocalizedActionName(), MindSpaceUIManager.kMindspaceRegistration, m_actionData, MC_GUIButton.ButtonContext.CreatureEdit, MindSpaceUIManager.kCreatureButtonSize);
                // line break is only needed when we want to go down
                m_introScrambleButtons.Add( actionGUIButton );
            }
        }
        else
        {
            if (muteCriticalMindspaceData)
            {
                MC_GUIText.SpawnGUIText( TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left );
            }
            else
            {
                actionGUIButton = MC_GUIButton_Action.SpawnActionButton( TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, MC_GUIButton.ButtonContext.CreatureEdit, MindSpaceUIManager.kCreatureButtonSize);
                // line break is only needed when we want to go down
                m_introScrambleButtons.Add( actionGUIButton );
            }
        }

        MindSpaceUIManager.LineReturn(up, originalRegistration);

        // -------------------------------------- display specials
        
        up = 0.25f;
        intro = isSkyBastard ? TMCStrings.LABEL_SPECIALS_PROPERTY + ':' : TMCStrings.LABEL_SPECIALS_SENTENCE;
        
        m_introScrambleText.Add( MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left ));
        // primarily for SkyBastard compressed bit
        if (false == isSkyBastard)
        {
            // In sentence form the specials start on the next line; Sky Bastard form keeps them on
            // the header line.
            MindSpaceUIManager.LineReturn(up, originalRegistration);
        }

        bool hasSpecials = false;
        if (m_specialDataList.Count > 0)
        {
            foreach (SpecialData sd in m_specialDataList)
            {
                if (null == sd)
                {
                    // A null entry is logged and skipped so one empty slot does not break the
                    // layout.
                    UtilityMethods.LogWarning( this.gameObject.name + ": m_specialDataList has a null entry. Shift-Delete that empty slot for better safety", this.gameObject);
                    continue;
                }

                hasSpecials = true;

                if (muteCriticalMindspaceData)
                {
                    MC_GUIText.SpawnGUIText( sd.GetLocalizedSpecialName(), MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left );
                }
                else
                {
                    MC_GUIButton_Special specialGUIButton = MC_GUIButton_Special.SpawnSpecialButton( sd.GetLocalizedSpecialName(), MindSpaceUIManager.kMindspaceRegistration, sd, MC_GUIButton.ButtonContext.CreatureEdit, MindSpaceUIManager.kCreatureButtonSize);
                    // line break is only needed when we want to go down
                    specialGUIButtons.Add(specialGUIButton);

                    m_introScrambleButtons.Add( specialGUIButton );
                }
            }
        }
        // One empty special slot is offered while fewer than two specials are held and the row is
        // editable.
        if ( !muteCriticalMindspaceData && CanAddSpecial())
        {
            hasSpecials = true;

            MC_GUIButton_Special specialGUIButton = MC_GUIButton_Special.SpawnSpecialButton( TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, MC_GUIButton.ButtonContext.CreatureEdit, MindSpaceUIManager.kCreatureButtonSize);
            specialGUIButtons.Add(specialGUIButton);

            m_introScrambleButtons.Add( specialGUIButton );
        }
        // In Sky Bastard form with no specials shown, the line break is skipped to keep the layout
        // compact.
        if (hasSpecials || false == isSkyBastard)
        {
            MindSpaceUIManager.LineReturn(up, originalRegistration);
        }

        // -------------------------------------- display enemies

        up = 0.25f;
        intro = isSkyBastard ? TMCStrings.LABEL_ENEMIES_PROPERTY + ':' : TMCStrings.LABEL_ENEMIES_SENTENCE;
        m_introScrambleText.Add( MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left ));
        foreach (GroupID enemyID in m_enemyIDList)
        {
            if (null == enemyID)
            {
                UtilityMethods.LogWarning( this.gameObject.name + ": m_enemyIDList has a null entry. Shift-Delete that empty slot for better safety", this.gameObject);
                continue;
            }

            if (muteCriticalMindspaceData)
            {
                MC_GUIText.SpawnGUIText( enemyID.GetPluralGroupName(), MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left );
            }
            else
            {
                // The boolean argument marks enemy buttons as true and ally buttons as false in
                // SpawnIDButton.
                MC_GUIButton_ID enemyGUIButton = MC_GUIButton_ID.SpawnIDButton( enemyID.GetPluralGroupName(), MindSpaceUIManager.kMindspaceRegistration, enemyID, MC_GUIButton.ButtonContext.CreatureEdit, true, MindSpaceUIManager.kCreatureButtonSize);
                enemyGUIButtons.Add(enemyGUIButton);
                m_introScrambleButtons.Add( enemyGUIButton );
            }
        }
        // An empty enemy slot is offered only while the list is under the two-enemy cap.
        if ( !muteCriticalMindspaceData && CanAddEnemy())
        {
            MC_GUIButton_ID enemyGUIButton = MC_GUIButton_ID.SpawnIDButton( TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, MC_GUIButton.ButtonContext.CreatureEdit, true, MindSpaceUIManager.kCreatureButtonSize);
            enemyGUIButtons.Add(enemyGUIButton);
            m_introScrambleButtons.Add( enemyGUIButton );
        }
        MindSpaceUIManager.LineReturn(up, originalRegistration);

        // -------------------------------------- display allies

        intro = isSkyBastard ? TMCStrings.LABEL_ALLIES_PROPERTY + ':' : TMCStrings.LABEL_ALLIES_SENTENCE;
        m_introScrambleText.Add( MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left ));
        foreach (GroupID allyID in m_allyIDList)
        {
            if (null == allyID)
            {
                UtilityMethods.LogWarning( this.gameObject.name + ": m_allyIDList has a null entry. Shift-Delete that empty slot for better safety", this.gameObject);
                continue;
            }

            if (muteCriticalMindspaceData)
            {
                MC_GUIText.SpawnGUIText( allyID.GetPluralGroupName(), MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left );
            }
            else
            {
                MC_GUIButton_ID allyGUIButton = MC_GUIButton_ID.SpawnIDButton( allyID.GetPluralGroupName(), MindSpaceUIManager.kMindspaceRegistration, allyID, MC_GUIButton.ButtonContext.CreatureEdit, false, MindSpaceUIManager.kCreatureButtonSize);
                allyGUIButtons.Add(allyGUIButton);
                m_introScrambleButtons.Add( allyGUIButton );
            }
        }
        // An empty ally slot is offered only while the list is under the two-ally cap.
        if ( !muteCriticalMindspaceData && CanAddAlly())
        {
            MC_GUIButton_ID allyGUIButton = MC_GUIButton_ID.SpawnIDButton( TMCStrings.LABEL_NOTHING, MindSpaceUIManager.kMindspaceRegistration, null, MC_GUIButton.ButtonContext.CreatureEdit, false, MindSpaceUIManager.kCreatureButtonSize);
            allyGUIButtons.Add(allyGUIButton);
            m_introScrambleButtons.Add( allyGUIButton );
        }

        // -------------------------------------- display toggle for acting as a pickup
        // this is always made false on generation to protect against accidental item theft
        BodyComponentNPC remoteBody = MindSpaceUIManager.m_InspectedBody as BodyComponentNPC;
        // The pickup toggle is judged on the inspected body when that is an NPC, and otherwise on
        // this behavior's own body.
        if ( null == remoteBody )
            remoteBody = m_owningBodyNPC;
        // The toggle is never shown in Sky Bastard form, nor for a body whose CanPickupBeToggled
        // returns false.
        bool eligibleForPickupToggle = false == isSkyBastard && remoteBody.CanPickupBeToggled();
        if (eligibleForPickupToggle)
        {
            // line break is only needed when we want to go down
            MindSpaceUIManager.LineReturn(0.3f, originalRegistration);

            intro = TMCStrings.CANBEPICKEDUP + ":";
            m_introScrambleText.Add( MC_GUIText.SpawnGUIText(intro, MindSpaceUIManager.kMindspaceRegistration, Color.white, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left ));

            // Editable rows get true and false buttons with boxes, while muted rows show the
            // current value as red text.
            if ( false == muteCriticalMindspaceData )
            {
                m_canPickupTrueButton = MC_GUIButton_Generic.SpawnGenericButton(this, TMCStrings.LABEL_TRUE, string.Empty, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kCreatureButtonSize, false);
                m_canPickupFalseButton = MC_GUIButton_Generic.SpawnGenericButton(this, TMCStrings.LABEL_FALSE, string.Empty, MindSpaceUIManager.kMindspaceRegistration, null, MindSpaceUIManager.kCreatureButtonSize, false);

                m_introScrambleButtons.Add( m_canPickupTrueButton );
                m_introScrambleButtons.Add( m_canPickupFalseButton );

                // visual fixes for template toggle buttons
                m_boxAroundTrue = TMC_GUIUtilityMethods.DrawBoxAroundObject( m_canPickupTrueButton.gameObject, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kTrayBoxLineWidth, kPickupBoxPadding );
                m_boxAroundFalse = TMC_GUIUtilityMethods.DrawBoxAroundObject( m_canPickupFalseButton.gameObject, MindSpaceUIManager.s_DefaultGUITextColor, MindSpaceUIManager.kTrayBoxLineWidth, kPickupBoxPadding );

                // Shows the box that matches the current pickup flag as soon as the boxes exist.
                RefreshBoxes();
            }
            else
            {
                intro = m_canBePickedUp ? TMCStrings.LABEL_TRUE : TMCStrings.LABEL_FALSE;
                MC_GUIText.SpawnGUIText( intro, MindSpaceUIManager.kMindspaceRegistration, Color.red, MindSpaceUIManager.kCreatureButtonSize, TextAnchor.MiddleLeft, TextAlignment.Left );
            }
        }

        // -------------------------------------- display text about the buttons before adding remove all button
        
        up = 0f;
        MindSpaceUIManager.LineReturn(up);

        GameObject introhelper, exitCueHelper;
        // The helper texts and the exit button join the scramble lists so they decode with the
        // rest.
        MC_GUIButton_ExitMindSpace exitButton = MindSpaceUIManager.DisplayHelperText( MindSpaceUIManager.kMindspaceRegistration, out introhelper, out exitCueHelper);
        m_introScrambleText.Add( introhelper );
        m_introScrambleText.Add( exitCueHelper );

        m_introScrambleButtons.Add( exitButton );

        // ------------------------------------- display remove all button
        if (false == muteCriticalMindspaceData)
        {
            // The remove-all button is spawned after the helper text and only for editable rows.
            up = 0.375f;
            MindSpaceUIManager.LineReturn(up);

            removeAllButton = MC_GUIButton_RemoveAll.SpawnRemoveAllButton(TMCStrings.LABEL_REMOVEALL, MindSpaceUIManager.kMindspaceRegistration);
            m_introScrambleButtons.Add( removeAllButton );
        }
    }

    /// <summary>
    /// Shows exactly one of the two boxes, around the button that matches m_canBePickedUp. Both
    /// boxes must already exist, which is the case only when the toggle was built as editable.
    /// </summary>
    private void RefreshBoxes()
    {
        m_boxAroundTrue.SetActive( m_canBePickedUp );
        m_boxAroundFalse.SetActive( !m_canBePickedUp );
    }

    /// <summary>
    /// Draws max life, attack and speed as mark bars, with upgrade marks in the hero color. A "+"
    /// button appears beside a stat when upgrading is allowed and the value is below its cap.
    /// Nothing is drawn during the intro or for admin-locked creatures. Upgrading is refused for
    /// remote targets, with no stat items, when this object is not the body's object, or in Sky
    /// Bastard form.
    /// </summary>
    public override void BuildMindspaceStats( bool bBehaviorComesFromRemoteTarget )
    {
        // now is the time to stop displaying stats in cases where we imagined them
        if ( m_isBeingIntroducedByOldPro )
            return;

        // or for creature types where they've been restricted from display
        if ( m_lockedByAdmin )
            return;

        // As in BuildMindspaceText, the inspected NPC body is preferred and this behavior's own
        // body is the fallback.
        BodyComponentNPC remoteBody = MindSpaceUIManager.m_InspectedBody as BodyComponentNPC;
        if (null == remoteBody)
        {
            remoteBody = m_owningBodyNPC;
        }
        BehaviorInventoryPlayer playerInventory = WorldManager.s_playerInventory;

        // skyBastard edit -- don't bother showing any of these prefixes
        // relevantness: don't show these overrides for id'd creatures that we are stealing from (even if plundering) - prepatory to replacing monkeyHeads with Regenerating Micks

        // buttons for upgrading should not be present in cases where we're:
        //  -uisng the shroom
        //  -number of stat upgrades are 0
        //  -we're inspecting a different creature
        //  -we're on sky bastard
        bool justInspectingBody = m_lockedByAdmin || bBehaviorComesFromRemoteTarget || playerInventory.GetCreatureStatCount() == 0 || this.gameObject != m_owningBodyNPC.gameObject || WorldManager.s_PlayerBody.IsSkyBastard();

        // Stats are laid out from their own registration point, separate from the trait rows.
        MindSpaceUIManager.SetRegistrationPos( MindSpaceUIManager.kMindspaceStatsReg.position, MindSpaceUIManager.kMindspaceStatsReg.rotation );
        Vector3 pad = new Vector3(0, 0, -0.25f);

        // -------------------- health status
        CreatureStatType currentType = CreatureStatType.MaxLife;
        string myBuffStat = TMCStrings.LABEL_MAXLIFE + ": ";
        // Max life is read from the body as it is, while attack and speed below add
        // GetUpgradeContribution themselves.
        int myStat = remoteBody.GetMaxHealth();
        int numCreatureStatUpgrades = m_creatureStatUpgrades[(int)currentType];
        float maxAmountOfBuff = s_statUpgradeCap[(int)currentType];
        // The "+" button appears only while the value is below the cap, so a max life equal to its
        // cap shows none.
        if (false == justInspectingBody && myStat < maxAmountOfBuff)
        {
            MC_GUIButton_UpgradeStat.SpawnButton("+", MindSpaceUIManager.kMindspaceRegistration, this, currentType);
        }
        MindSpaceUIManager.LineReturn(0, MindSpaceUIManager.kMindspaceStatsReg.position + pad);
        string statString, upgradeStatString;
        GetStatString(myStat, maxAmountOfBuff, numCreatureStatUpgrades, out statString, out upgradeStatString);
        // Word spacing is turned off while stat text is spawned and turned back on afterwards; it
        // is a static flag, so skipping the restore would affect every later text.
        MindSpaceUIManager.s_addSpaceToWords = false;
        GameObject statObj = MC_GUIText.SpawnGUIText( myBuffStat + statString, MindSpaceUIManager.kMindspaceRegistration );
        if ( numCreatureStatUpgrades > 0)
        {
            MC_GUIText buffText = (MC_GUIText.SpawnGUIText(upgradeStatString, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor)).GetComponent<MC_GUIText>();
            // Upgrade marks are spawned as a separate text in the hero color with color cycling,
            // and only when the stat has at least one upgrade.
            buffText.SetColorCycling(true);
        }
        MindSpaceUIManager.s_addSpaceToWords = true;
        MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);


        // -------------------- attack status
        float myAttack = 5.0f;
        // Attack starts at 5 when no override matches. The first melee override wins and stops the
        // search. A fire-spurt override sets its damage per second but the loop continues, so a
        // later melee override still replaces it.
        foreach (ActionData ad in remoteBody.m_ActionOverrides)
        {
            ActionDataMelee adm = ad as ActionDataMelee;
            if (adm)
            {
                myAttack = adm.m_MeleeDamageAmount;
                break;
            }
            
            ActionDataFireSpurt afs = ad as ActionDataFireSpurt;
            if (afs)
            {
                myAttack = afs.m_DamagePerSecond;
            }
        }

        currentType = CreatureStatType.Attack;
        // Example: base 5 with two upgrades on a stat capped at 30 adds 2 × 3 = 6, giving 11.
        // GetStatString shows this as ceil(11 / 3) = 4 marks, two native and two upgrade.
        myAttack += GetUpgradeContribution(currentType);

        myBuffStat = TMCStrings.LABEL_ATTACK + ": ";

        numCreatureStatUpgrades = m_creatureStatUpgrades[(int)currentType];
        maxAmountOfBuff = s_statUpgradeCap[(int)currentType];
        if (false == justInspectingBody && myAttack < maxAmountOfBuff)
        {
            MC_GUIButton_UpgradeStat.SpawnButton("+", MindSpaceUIManager.kMindspaceRegistration, this, currentType);
        }
        MindSpaceUIManager.LineReturn(0, MindSpaceUIManager.kMindspaceStatsReg.position + pad);

        GetStatString(myAttack, maxAmountOfBuff, numCreatureStatUpgrades, out statString, out upgradeStatString);
        MindSpaceUIManager.s_addSpaceToWords = false;
        statObj = MC_GUIText.SpawnGUIText( myBuffStat + statString, MindSpaceUIManager.kMindspaceRegistration );
        if ( numCreatureStatUpgrades > 0)
        {
            MC_GUIText buffText = (MC_GUIText.SpawnGUIText(upgradeStatString, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor)).GetComponent<MC_GUIText>();
            buffText.SetColorCycling(true);
        }
        MindSpaceUIManager.s_addSpaceToWords = true;
        MindSpaceUIManager.LineReturn(0.3f, MindSpaceUIManager.kMindspaceStatsReg.position);

        // -------------------- speed status
        float mySpeed = 6.0f;
        // Speed starts at 6, and ground movement takes priority over flight the same way melee
        // does over fire spurt.
        foreach (MovementData md in remoteBody.m_MovementOverrides)
        {
            MovementDataGround mdg = md as MovementDataGround;
            if (mdg)
            {
                mySpeed = mdg.m_MovementSpeed;
                break;
            }

            MovementDataFlight mdf = md as MovementDataFlight;
            if (mdf)
            {
                mySpeed = mdf.m_MovementSpeed;
            }
        }

        currentType = CreatureStatType.Speed;
        mySpeed += GetUpgradeContribution(currentType);
        myBuffStat = TMCStrings.LABEL_SPEED + ": ";

        numCreatureStatUpgrades = m_creatureStatUpgrades[(int)currentType];
        maxAmountOfBuff = s_statUpgradeCap[(int)currentType];
        if (false == justInspectingBody && mySpeed < maxAmountOfBuff)
        {
            MC_GUIButton_UpgradeStat.SpawnButton("+", MindSpaceUIManager.kMindspaceRegistration, this, currentType);
        }
        MindSpaceUIManager.LineReturn(0, MindSpaceUIManager.kMindspaceStatsReg.position + pad);
        GetStatString(mySpeed, maxAmountOfBuff, numCreatureStatUpgrades, out statString, out upgradeStatString);
        MindSpaceUIManager.s_addSpaceToWords = false;
        statObj = MC_GUIText.SpawnGUIText( myBuffStat + statString, MindSpaceUIManager.kMindspaceRegistration );
        if ( numCreatureStatUpgrades > 0)
        {
            MC_GUIText buffText = (MC_GUIText.SpawnGUIText(upgradeStatString, MindSpaceUIManager.kMindspaceRegistration, MindSpaceUIManager.s_HeroGUIColor)).GetComponent<MC_GUIText>();
            buffText.SetColorCycling(true);
        }
        MindSpaceUIManager.s_addSpaceToWords = true;
    }

    /// <summary>
    /// Advances the intro scramble by one frame. The first call captures the original strings of
    /// every scramble button and text, numbers their characters and starts the looping FX. While
    /// intro time remains, it moves a time-based number of random characters to translated, rerolls
    /// the noise, rewrites the labels and counts down the pass timer. A finished pass resets
    /// translation and uses up one pass. When intro time runs out, the originals are written back.
    /// </summary>
    private void DescrambleText( float deltaSeconds )
    {
        // let's see how we take minimal load keeping track of where we need to write normally - guiText components are our anchor
        if ( 0 == m_scramblePasses || m_scramblePassFinished )
        {
            // timer in this mode is used as a countdown on remaining total intro (+1 to re-enable manual interaction after all output text is restored)
            m_scramblePassTimer = 0 == m_scramblePasses ? m_mindSpaceIntroTimer : m_mindSpaceIntroTimer / (m_scramblePasses + 1);
        }
        // The pass length is refreshed only at a pass boundary, so the rate stays fixed within a
        // pass. Example: 7 passes left and 7 s of remaining intro give passes of 7 / (7 + 1) =
        // 0.875 s.
        if ( m_scramblePassFinished )
        {
            m_scramblePassLength = m_scramblePassTimer;
        }
        m_scramblePassFinished = false;

        // This factor scales the translation rate up to 1.9 times the even rate the pass length
        // alone would give.
        float whateveramplifyer = 1.9f; // we need this extra out, because a margin of error without it leaves text obfuscated
        // Characters to translate per second in this pass: with 100 characters and a 0.875 s pass,
        // 100 / 0.875 × 1.9 ≈ 217 per second. On the very first call the counts have not been
        // summed yet, so that frame translates nothing.
        float amntPerSec = (m_scrambledButtonCharacterCount+m_scrambledTextCharacterCount) / m_scramblePassLength * whateveramplifyer;
        int i = 0;

        // Strings are captured once per intro, detected by the extracted text list being empty.
        bool haveToGenerateReferences = m_introScrambleTextExtracted.Count == 0;
        if (haveToGenerateReferences)
        {
            // Only spawned objects that carry an MC_GUIText join the text list; the rest are never
            // scrambled.
            foreach (GameObject textObject in m_introScrambleText )
            {
                MC_GUIText textExtraction = textObject.GetComponent<MC_GUIText>();
                if (textExtraction)
                    m_introScrambleTextExtracted.Add( textExtraction );
            }

            foreach (MC_GUIText textComp in m_introScrambleTextExtracted)
            {
                string textString = textComp.m_Text.text;
                m_originalTextStrings.Add( textString );
                m_scrambledTextStrings.Add( textString );
            }

            // Each button's current text is taken as its original and also seeds its scrambled
            // copy, which gives the copy the right length.
            foreach (MC_GUIButton buttonComp in m_introScrambleButtons)
            {
                string buttonString = buttonComp.m_Text.text;
                m_originalButtonsStrings.Add( buttonString );
                m_scrambledButtonsStrings.Add( buttonString );
            }

            // Button characters are numbered before text characters, which matches the order
            // WriteToButtons walks them in; changing either order would misalign the indices.
            foreach (string buttonString in m_originalButtonsStrings)
            {
                int buttonStringLen = buttonString.Length;
                m_scrambledButtonCharacterCount += buttonStringLen;
                for (int j = 0; j < buttonStringLen; j++)
                {
                    m_untranslatedEntries.Add( i );
                    i++;
                }
            }

            foreach (string textString in m_originalTextStrings)
            {
                int textStringLen = textString.Length;
                m_scrambledTextCharacterCount += textStringLen;
                for (int j = 0; j < textStringLen; j++)
                {
                    m_untranslatedEntries.Add( i );
                    i++;
                }
            }

            // let's also sprinkle an fx over the player
            m_loopingScrambleFX = FXManager.PlayEffect(WorldManager.s_PlayerBody.gameObject, GlobalManagers.GetInstance().m_FXManager.m_decodeLoopPrefab);
        }

        // accumulate delta for when we want to add back in our visual representation for live text
        if (m_mindSpaceIntroTimer > 0)
        {
            // Example: at 217 per second a 0.016 s frame gives floor(3.47) = 3 characters, and the
            // accumulator restarts at zero, dropping the 0.47 remainder; frames too short for one
            // character keep accumulating.
            m_accruedConversionDelta += deltaSeconds;
            int numShouldBeTranslated = Mathf.FloorToInt( amntPerSec * m_accruedConversionDelta );

            // make sure that if we end up with > 0 entries to convert, that the next addition starts from 0 again
            m_accruedConversionDelta = numShouldBeTranslated > 0 ? 0 : m_accruedConversionDelta;

            // make sure we only convert only as many entries as we can, or as much as we're supposed to
            for ( ; numShouldBeTranslated > 0 && ( 0 < m_untranslatedEntries.Count ) && m_oldProIntroStarted ; --numShouldBeTranslated)
            {
                // Moves a random untranslated index to the translated list. The loop stops early
                // once none remain, or while voice has not yet started.
                int untranslatedEntryIndex = m_untranslatedEntries[Random.Range(0, m_untranslatedEntries.Count - 1)];
                m_translatedEntries.Add( untranslatedEntryIndex );
                m_untranslatedEntries.Remove( untranslatedEntryIndex );
            }

            ScrambleStrings();

            WriteToButtons();

            // The intro countdown waits until voice has been seen.
            m_mindSpaceIntroTimer = m_oldProIntroStarted ? m_mindSpaceIntroTimer - deltaSeconds : m_mindSpaceIntroTimer;

            m_scramblePassTimer -= deltaSeconds;

            // okay, now see if we have to loop
            m_scramblePassFinished = m_scramblePassTimer <= 0;
            // At a pass end the translated characters return to noise for the next pass; when no
            // passes remain, this reset is skipped.
            if (m_scramblePassFinished && m_scramblePasses != 0)
            {
                // don't restore the effect on final pass
                ResetScramble();
            }

            // especially to get this out of the 'harvestable' state for any checks, make sure we do this
            m_scramblePasses = m_scramblePassFinished ? m_scramblePasses - 1 : m_scramblePasses;
        }
        else
        {
            // Runs every frame once intro time has run out, rewriting the originals until the
            // voice stops and the update loop ends the intro.
            FinalizeText();
        }
    }

    /// <summary>
    /// Returns every translated index to the untranslated pool, unfreezes all characters and plays
    /// a flash effect on the player to mark the new pass.
    /// </summary>
    private void ResetScramble()
    {
        foreach ( int translatedEntry in m_translatedEntries )
        {
            m_untranslatedEntries.Add( translatedEntry );
        }

        m_translatedEntries.Clear();
        m_fixedEntries.Clear();

        FXManager.PlayEffect(WorldManager.s_PlayerBody.gameObject, GlobalManagers.GetInstance().m_FXManager.m_decodeFlashPrefab);
    }

    /// <summary>
    /// Writes each captured original string back onto its button or text by position, then stops
    /// the looping FX.
    /// </summary>
    private void FinalizeText()
    {
        string completedString;
        int i = 0;
        // The i-th button gets the i-th original string, so buttons and originals must have been
        // captured from the same list in the same order.
        foreach (MC_GUIButton buttonComp in m_introScrambleButtons)
        {
            completedString = m_originalButtonsStrings[i];
            buttonComp.m_Text.text = completedString;
            i++;
        }

        i = 0;
        foreach (MC_GUIText textComp in m_introScrambleTextExtracted)
        {
            completedString = m_originalTextStrings[i];
            textComp.m_Text.text = completedString;
            i++;
        }

        // kill the looping fx once this animation is done!
        FXManager.StopEffect( m_loopingScrambleFX );
    }

    /// <summary>
    /// Replaces each scrambled string with the same number of random characters from the local
    /// character pool, so every frame shows fresh noise of unchanged length.
    /// </summary>
    private void ScrambleStrings()
    {
        string charInfo = "askldjhfklawjeh                                        usdhfjasdvnlao   owiefhKLJFKLAJSIHJASNFKLJSAHD982374912083471902357819025';;',.[,;.][;]k[l;[)(@#*^&%!*()&@#()*&_)(+*(^&@(*&#)(&*$)(*";
        // The pool's length bounds the random index chosen for each character.
        int charInfoLen = charInfo.Length;

        int stringLen;

        for (int i = 0; i < m_scrambledButtonsStrings.Count; i++)
        {
            string originalString = m_scrambledButtonsStrings[i];
            string altString = string.Empty;

            stringLen = originalString.Length;
            for ( int j = 0; j < stringLen; j++)
            {
                altString += charInfo[ Random.Range( 0, charInfoLen-1 ) ];
            }

            m_scrambledButtonsStrings[i] = altString;
        }

        for (int i = 0; i < m_scrambledTextStrings.Count; i++)
        {
            string originalString = m_scrambledTextStrings[i];
            string altString = string.Empty;

            stringLen = originalString.Length;
            for ( int j = 0; j < stringLen; j++)
            {
                altString += charInfo[ Random.Range( 0, charInfoLen-1 ) ];
            }

            m_scrambledTextStrings[i] = altString;
        }
    }

    /// <summary>
    /// Rebuilds each label character by character, in the index order set up by DescrambleText.
    /// Untranslated characters show noise. The first time a translated character is written it
    /// shows noise or its original, chosen at random, and from then on it keeps what it last
    /// showed. A roll in [0, passes) above 0.9 picks noise: about 87% of the time with 7 passes
    /// left, never with 0.
    /// </summary>
    private void WriteToButtons()
    {
        int currEntry = 0;

        int i = 0;
        foreach (MC_GUIButton buttonComp in m_introScrambleButtons)
        {
            string sw = m_scrambledButtonsStrings[i];
            string origs = m_originalButtonsStrings[i];
            string current = buttonComp.m_Text.text;

            string sb = string.Empty;
            int origLen = origs.Length;
            for ( int j = 0; j < origLen; j++ )
            {
                char rndChar;
                if (m_translatedEntries.Contains(currEntry))
                {
                    bool decodeChance = Random.Range(0.0f, (float)m_scramblePasses) > 0.9f;
                    rndChar = decodeChance ? sw[j] : origs[j];

                    // Indexing current[j] relies on the label keeping the original's length, which
                    // holds because the scrambled strings keep each length.
                    sb += m_fixedEntries.Contains(currEntry) ? current[j] : rndChar;
                    m_fixedEntries.Add( currEntry );
                }
                else
                {
                    sb += sw[j];
                }
                currEntry++;
            }

            buttonComp.m_Text.text = sb;
            i++;
        }

        i = 0;
        foreach (MC_GUIText textComp in m_introScrambleTextExtracted)
        {
            string sw = m_scrambledTextStrings[i];
            string origs = m_originalTextStrings[i];
            string current = textComp.m_Text.text;
            string sb = string.Empty;
            int origLen = origs.Length;
            for ( int j = 0; j < origLen; j++ )
            {
                char rndChar;
                if (m_translatedEntries.Contains(currEntry))
                {
                    bool decodeChance = Random.Range(0.0f, (float)m_scramblePasses) > 0.9f;
                    rndChar = decodeChance ? sw[j] : origs[j];

                    sb += m_fixedEntries.Contains(currEntry) ? current[j] : rndChar;
                    m_fixedEntries.Add(currEntry);
                }
                else
                {
                    sb += sw[j];
                }
                currEntry++;
            }

            textComp.m_Text.text = sb;
            i++;
        }
    }

    #endregion

    #region Save/Load Methods for Player

    /// <summary>
    /// Empties the creature into the player's inventory. Specials, enemies and allies are added
    /// with events and their lists cleared directly. Movement and action go through SetMovement and
    /// SetAction with null so their removal events and commentary fire. StrippedForParts is queued
    /// first, ahead of any PullingOffLegs or YankingTeeth topic. The final refresh also covers the
    /// case where neither setter ran.
    /// </summary>
    public override void RemoveAllToPlayerInventory( BehaviorInventoryPlayer playerInventory )
    {
        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;
        m_lastConfirmedEnemy = null;
        m_lastConfirmedNonEnemy = null;

        // let's clear out the others too!
        ConsiderLiveInspectionCommentaryFromOldPro( TutorialEnum.StrippedForParts );

        foreach (SpecialData sd in m_specialDataList)
        {
            if (null == sd)
                continue;

            playerInventory.AddSpecialToInventory(sd, true);
        }
        m_specialDataList.Clear();

        foreach (GroupID enemyID in m_enemyIDList)
        {
            if (null == enemyID)
                continue;

            playerInventory.AddGroupIDToInventory(enemyID, true);
        }
        m_enemyIDList.Clear();

        foreach (GroupID allyID in m_allyIDList)
        {
            if (null == allyID)
                continue;

            playerInventory.AddGroupIDToInventory(allyID, true);
        }
        m_allyIDList.Clear();

        if (null != m_movementData)
        {
            playerInventory.AddMovementToInventory( m_movementData, true );
            // Clearing through SetMovement with events on fires the removal event and queues
            // PullingOffLegs.
            SetMovement(null, true);
        }
        if (null != m_actionData)
        {
            playerInventory.AddActionToInventory( m_actionData, true );
            SetAction(null, true);
        }

        // needed to signal revert to default action behavior
        m_owningBodyNPC.InduceBehaviorRefresh();
    }

    /// <summary>
    /// Saves traits as asset names under per-instance tags. Special, enemy and ally names go out as
    /// string lists with nulls skipped, and movement and action as a name, or an empty string for
    /// none. The pickup flag, the post-inspection commentary flag and the stat upgrade array
    /// follow. LoadBehaviorsDerived must read back the same tags.
    /// </summary>
    protected override void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID)
    {
        // scratchStrings is a static buffer shared by every instance; it is cleared before each
        // list is built and written.
        scratchStrings.Clear();
        foreach (SpecialData sd in m_specialDataList)
        {
            if (null == sd)
                continue;

            scratchStrings.Add(sd.name);
        }
        activeWriter.Write(scratchStrings, CreateBehaviorSaveTag(savedInstanceID, "m_specialDataList"));

        scratchStrings.Clear();
        foreach (GroupID enemyID in m_enemyIDList)
        {
            if (null == enemyID)
                continue;

            scratchStrings.Add( enemyID.name );
        }
        activeWriter.Write(scratchStrings, CreateBehaviorSaveTag(savedInstanceID, "m_enemyIDList"));

        scratchStrings.Clear();
        foreach (GroupID allyID in m_allyIDList)
        {
            if (null == allyID)
                continue;

            scratchStrings.Add( allyID.name );
        }
        activeWriter.Write(scratchStrings, CreateBehaviorSaveTag(savedInstanceID, "m_allyIDList"));

        // An empty string marks no movement, and LoadBehaviorsDerived maps it back to null.
        string movementName = (null == m_movementData) ? string.Empty : m_movementData.name;
        activeWriter.Write(movementName, CreateBehaviorSaveTag(savedInstanceID, "m_movementData"));

        string actionName = (null == m_actionData) ? string.Empty : m_actionData.name;
        activeWriter.Write(actionName, CreateBehaviorSaveTag(savedInstanceID, "m_actionData"));

        activeWriter.Write(m_canBePickedUp, CreateBehaviorSaveTag(savedInstanceID, "m_canBePickedUp"));
        activeWriter.Write(m_wasCommentedOnByOldProAfterInspection, CreateBehaviorSaveTag(savedInstanceID, "m_wasCommentedOnByOldPro"));

        activeWriter.Write(m_creatureStatUpgrades, CreateBehaviorSaveTag(savedInstanceID, "m_creatureStatUpgrades"));
    }

    /// <summary>
    /// Empties the lists and clears movement and action before loading, because
    /// LoadBehaviorsDerived appends to the lists instead of replacing them.
    /// </summary>
    protected override void PreLoadBehaviorsDerived()
    {
        m_specialDataList.Clear();
        m_enemyIDList.Clear();
        m_allyIDList.Clear();

        m_movementData = null;
        m_actionData = null;
    }

    /// <summary>
    /// Rebuilds traits from saved names through the save/load manager, and names that do not
    /// resolve are dropped. The allegiance caches are cleared first because the lists are about to
    /// change. The stat upgrade array is replaced by the saved one and takes its length from the
    /// save.
    /// </summary>
    protected override void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID)
    {
        m_lastConfirmedAlly = null;
        m_lastConfirmedNonAlly = null;
        m_lastConfirmedEnemy = null;
        m_lastConfirmedNonEnemy = null;

        SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
        // The static scratch reference is replaced by the list the reader returns, not refilled.
        scratchStrings = activeReader.ReadList<string>(CreateBehaviorSaveTag(savedInstanceID, "m_specialDataList"));
        foreach (string sdName in scratchStrings)
        {
            SpecialData sd = saveLoadManager.GetSpecialFromName( sdName );
            if (sd)
                m_specialDataList.Add(sd);
        }

        scratchStrings = activeReader.ReadList<string>(CreateBehaviorSaveTag(savedInstanceID, "m_enemyIDList"));
        foreach (string enemyName in scratchStrings)
        {
            GroupID eidSelector = saveLoadManager.GetGroupIDFromName( enemyName );
            if (eidSelector)
                m_enemyIDList.Add(eidSelector);
        }

        scratchStrings = activeReader.ReadList<string>(CreateBehaviorSaveTag(savedInstanceID, "m_allyIDList"));
        foreach (string allyName in scratchStrings)
        {
            GroupID aidSelector = saveLoadManager.GetGroupIDFromName( allyName );
            if (aidSelector)
                m_allyIDList.Add(aidSelector);
        }

        string movementName = activeReader.Read<string>(CreateBehaviorSaveTag(savedInstanceID, "m_movementData"));
        // An empty name is read back as no movement without any lookup.
        MovementData readMovement = (0 == movementName.Length) ? null : saveLoadManager.GetMovementFromName( movementName );
        m_movementData = readMovement;

        string actionName = activeReader.Read<string>(CreateBehaviorSaveTag(savedInstanceID, "m_actionData"));
        ActionData readAction = (0 == actionName.Length) ? null : saveLoadManager.GetActionFromName( actionName );
        m_actionData = readAction;

        m_canBePickedUp = activeReader.Read<bool>(CreateBehaviorSaveTag(savedInstanceID, "m_canBePickedUp"));

        m_wasCommentedOnByOldProAfterInspection = activeReader.Read<bool>(CreateBehaviorSaveTag(savedInstanceID, "m_wasCommentedOnByOldPro"));

        m_creatureStatUpgrades = activeReader.ReadArray<int>(CreateBehaviorSaveTag(savedInstanceID, "m_creatureStatUpgrades"));
    }

    protected override void PostLoadBehaviorsDerived()
    {

    }

    #endregion 

    #region MC_GUIGenericButtonListenerInterface members

    /// <summary>
    /// Handles the creature's generic buttons by comparing references. The pickup true and false
    /// buttons set the flag and update the boxes. The name button opens a text input prefilled with
    /// the display name. Any other button is ignored.
    /// </summary>
    public void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
    {
        if (clickedButton == m_canPickupTrueButton)
        {
            m_canBePickedUp = true;
            RefreshBoxes();
        }
        else if (clickedButton == m_canPickupFalseButton)
        {
            m_canBePickedUp = false;
            RefreshBoxes();
        }
        else if (clickedButton == m_changeNameButton)
        {
            GlobalManagers gm = GlobalManagers.GetInstance();
            TMCFinalShippingGame finalGame = gm.GetFinalShippingGame();
            // The final game's rename screen is used when GetFinalShippingGame returns one, and
            // the screen manager's own otherwise.
            TMCModalTextInputScreen textInput = ( finalGame ) ? finalGame.m_editCreatureNameScreen : gm.m_screenManager.m_editCreatureNameScreen;
            gm.m_screenManager.ShowTextInputDialogue( textInput, m_owningBodyNPC.GetDisplayName(), string.Empty, TMCStrings.CREATURE_NAME, string.Empty, OnCreatureNameInputFinished );
        }
    }

    /// <summary>
    /// The fly-in, fly-out and highlight callbacks do nothing, and both highlight handlers return
    /// false.
    /// </summary>
    public void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton)
    {
    }

    public void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton)
    {
    }

    public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
    {
        return false;
    }

    public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
    {
        return false;
    }

    /// <summary>
    /// Applies a confirmed rename by writing the entered text into the body's description and
    /// refreshing the creature display; a cancelled dialogue changes nothing, and empty text is
    /// accepted as it is.
    /// </summary>
    private void OnCreatureNameInputFinished( TMCModalTextInputScreen finishedTextInput, bool wasCanceled, string harvestedText )
    {
        if ( wasCanceled )
            return;

        m_owningBodyNPC.m_Description = harvestedText;

        MindSpaceUIManager.RefreshCreatureDisplay();
    }

    #endregion
}
