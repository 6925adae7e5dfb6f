/*
 * Works out how much life the player earns from inventory progress and presents it one category at
 * a time. Entry sets capacity to 500 and available life to 0, then starts at Start. Each later
 * step calls DoTally, which frees a share of that category's fixed worth and shows a popup for
 * about 1.9 seconds, after which TickState advances to the next enum value. When the player has
 * already finished the game, popups are skipped and the timer is zeroed, so one step passes per
 * tick. OnExitState runs any steps still left immediately, so every category is counted, and then
 * spends the cost of the placed tiles.
 */
using System;

using UnityEngine;


[Serializable]
public class TMCShippingGameStateLifeTally : TMCShippingGameState
{
    /// <summary>
    /// The nine category worths add up to 500 (eight at 50 and audio logs at 100), the same as the
    /// capacity set in OnEnterState.
    /// </summary>
    private const int kCrackLife = 50;
    private const int kLifeUpgradeLife = 50;
    private const int kNonspawnedCreatureInspectedLife = 50;
    private const int kStaticBodyFilledLife = 50;
    private const int kStatUpgradeLife = 50;
    private const int kAreaDiscoveredLife = 50;
    private const int kAudioLogLife = 100;
    private const int kDevNoteLife = 50;
    private const int kCommentaryLife = 50;

    /// <summary>
    /// Declaration order is presentation order, because EndTallyCalculation advances with
    /// m_lifeTallyState + 1; Done must stay last or the walk would run past it.
    /// </summary>
    private enum LifeTallyState
    {
        Start,
        AreasDiscovered,
        CracksOpened,
        AudioLogs,
        DevNotes,
        Commentary,
        LifeUpgrades,
        NonspawnedCreaturesInspected,
        StaticBodiesFilled,
        StatUpgrades,
        Done
    }

    public TMCShippingGameStateLifeTally() : base() {}

    [NonSerialized]
    private float m_displayTimer = 0.0f;

    [NonSerialized]
    private LifeTallyState m_lifeTallyState = LifeTallyState.CracksOpened;

    [NonSerialized]
    private bool m_doTallyPresentation = true;

    [SerializeField]
    [Tooltip("The sound that plays when the reward is presented")]
    private SECTR_AudioCue m_upgradeCue = null;

    [SerializeField]
    private TMCNarrativeThread m_narrativeThread = null;

    [SerializeField]
    private TMCNarrativeActionVO m_explorationVO = null;

    [SerializeField]
    private TMCNarrativeActionVO m_generalVO = null;

    [SerializeField]
    private TMCNarrativeActionVO m_demoVO = null;

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        var inventory = WorldManager.s_playerInventory;
        // Matches the sum of the per-category worth constants above, so full marks in every
        // category fill the capacity.
        int totalLifeSpan = 500;

        m_owningGame.m_LevelLayoutControl.SetLifeCapacity(totalLifeSpan);
        m_owningGame.m_LevelLayoutControl.SetAvailableLife(0);
        m_owningGame.m_LevelLayoutControl.ActivatePaletteButtons(false);

        // Tally demo has already been played.
        m_doTallyPresentation = !inventory.m_playerHasFinishedGame;
        
        StartTallyCalculation(LifeTallyState.Start);
    }

    /// <summary>
    /// Gives the category's worth scaled by the fraction achieved, using integer division. For
    /// example, 7 of 10 cracks at 50 gives 50*7/10 = 35, and 3 of 7 gives 150/7 = 21. A total of 0
    /// contributes nothing and displays "0/0".
    /// </summary>
    private string DoTally(string category, int numAchieved, int maxAllowed, int categoryTotal)
    {
        // Clamping keeps an over-count from earning more than the category's worth.
        numAchieved = Math.Min(numAchieved, maxAllowed);
        string displayString = category;
        displayString += '\n' + numAchieved.ToString() + '/' + maxAllowed.ToString();

        // Contribution is determined as:
        // <how much this category is worth> times <amount achieved> divided by <amount possible>
        int lifeContribution =
            maxAllowed > 0
                ? (categoryTotal*numAchieved)/maxAllowed
                : 0;

        m_owningGame.m_LevelLayoutControl.LifeFree(lifeContribution);
        return displayString;
    }

    /// <summary>
    /// Runs one step: it sets the display timer, frees that category's life and builds its popup
    /// text. Areas and creature inspection also start a narrative VO, and Done forces creature
    /// placement. The state is recorded last.
    /// </summary>
    private void StartTallyCalculation(LifeTallyState stateToPresent)
    {
        var globalManagers = GlobalManagers.GetInstance();
        var inventory = WorldManager.s_playerInventory;

        string tallyText = string.Empty;

        // Length of time to show modal popups
        m_displayTimer = 1.9f;
        
        switch (stateToPresent)
        {
            case LifeTallyState.Start:
                break;
            case LifeTallyState.CracksOpened:
                tallyText = this.DoTally(TMCStrings.REDUX_CRACKSOPENED, inventory.m_numCracksOpened, inventory.m_numCracksTotal, kCrackLife);
                break;
            case LifeTallyState.LifeUpgrades:
                tallyText = this.DoTally(TMCStrings.REDUX_LIFEUPGRADESACQUIRED, inventory.m_numLifeUpgradesAcquired, inventory.m_numLifeUpgradesTotal, kLifeUpgradeLife);
                break;
            case LifeTallyState.NonspawnedCreaturesInspected:
                tallyText = this.DoTally(TMCStrings.REDUX_CREATURESMARKED, inventory.m_numNonspawnedCreaturesMarked, inventory.m_numNonspawnedCreaturesTotal, kNonspawnedCreatureInspectedLife);
                globalManagers.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_generalVO);
                break;
            case LifeTallyState.StaticBodiesFilled:
                tallyText = this.DoTally(TMCStrings.REDUX_OBJECTSUNDELETED, inventory.m_numStaticBodiesFilled, inventory.m_numStaticBodiesTotal, kStaticBodyFilledLife);
                break;
            case LifeTallyState.StatUpgrades:
                tallyText = this.DoTally(TMCStrings.REDUX_STATUPGRADESACQUIRED, inventory.m_numStatUpgradesAcquired, inventory.m_numStatUpgradesTotal, kStatUpgradeLife);
                break;
            case LifeTallyState.AreasDiscovered:
                tallyText = this.DoTally(TMCStrings.REDUX_AREASDISCOVERED, inventory.m_numAreasDiscovered, inventory.m_numAreasTotal, kAreaDiscoveredLife);
                globalManagers.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_explorationVO);
                break;
            case LifeTallyState.AudioLogs:
                tallyText = this.DoTally(TMCStrings.REDUX_AUDIOLOGSACQUIRED, inventory.m_numAudioLogsAcquired, inventory.m_numAudioLogsTotal, kAudioLogLife);
                break;
            case LifeTallyState.DevNotes:
                tallyText = this.DoTally(TMCStrings.REDUX_DEVNOTESACQUIRED, inventory.m_numDevNotesInOverworldAcquired, inventory.m_numDevNotesInOverworldTotal, kDevNoteLife);
                break;
            case LifeTallyState.Commentary:
                tallyText = this.DoTally(TMCStrings.REDUX_COMMENTARYACQUIRED, inventory.m_numCommentaryInOverworldAcquired, inventory.m_numCommentaryInOverworldTotal, kCommentaryLife);
                break;
            case LifeTallyState.Done:
                // The explanation dialogue is shown only on the first pass with presentation on.
                m_owningGame.m_LevelLayoutControl.ForceCreaturePlacement();
                if (m_doTallyPresentation)
                {
                    m_doTallyPresentation = false;
                    var displayString = UtilityMethods.GetLocalizedString("REDUX_EXPLANATION");
                    globalManagers.m_screenManager.ShowModalDialogue(displayString);
                }
                break;
            default:
                break;
        }

        m_lifeTallyState = stateToPresent;

        if (m_doTallyPresentation)
        {
            // Start and Done leave the text empty, so no popup or sound plays for them.
            if (tallyText.Length > 0)
            {
                globalManagers.m_screenManager.ShowAbilityPopup(tallyText, true, Color.white);
                SECTR_AudioSystem.Play(m_upgradeCue, WorldManager.s_PlayerObject.transform, Vector3.zero);
            }
        }
        else
        {
            // A zero timer goes negative on the next tick, so TickState advances without waiting.
            m_displayTimer = 0.0f;
        }
    }

    private void EndTallyCalculation()
    {
        // Done is terminal. At Start, the walk waits until no VO is playing before the first
        // category; otherwise it advances by one.
        switch (m_lifeTallyState)
        {
            case LifeTallyState.Done:
                break;
            case LifeTallyState.Start:
                if (GlobalManagers.GetInstance().m_VOManager.IsAnyVOInProgress(true))
                    break;
                StartTallyCalculation(m_lifeTallyState + 1);
                break;
            default:
                StartTallyCalculation(m_lifeTallyState + 1);
                break;
        }
    }

    public override void TickState(float fDeltaSeconds)
    {
        // Called on every tick, including after the tally reaches Done.
        TMCInputManager.InhibitInput(0.3f);

        m_displayTimer -= fDeltaSeconds;
        // With the timer at exactly 0 the step still waits one more tick.
        if (m_displayTimer >= 0.0f)
            return;

        // Don't cut short the VO
        if (m_lifeTallyState == LifeTallyState.LifeUpgrades &&
            GlobalManagers.GetInstance().m_VOManager.IsAnyVOInProgress(true))
        {
            return;
        }

        EndTallyCalculation();
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        var globalManagers = GlobalManagers.GetInstance();

        m_owningGame.EnsureThatPathsAreBuilt();

        // Finishes the tally at once if the state is left early. Start is stepped past directly
        // because EndTallyCalculation at Start does nothing while VO is playing, which would keep
        // this loop from ever ending.
        while (m_lifeTallyState != LifeTallyState.Done)
        {
            if (m_lifeTallyState == LifeTallyState.Start)
                StartTallyCalculation(LifeTallyState.Start + 1);
            else
                this.EndTallyCalculation();
        }

        // Checked before LifeMalloc below, so the cost of placed tiles does not count against the
        // maximum.
        if (m_owningGame.m_LevelLayoutControl.GetAvailableLife() ==
            m_owningGame.m_LevelLayoutControl.GetLifeCapacity())
        {
            globalManagers.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_REDUXMAXLIFE);
        }

        // Go ahead and use the materials needed to place the tiles, so
        //    the player sees the result of his actions
        int lifeSpent = m_owningGame.m_LevelLayoutControl.GetAllocatedLifeCost();
        m_owningGame.m_LevelLayoutControl.LifeMalloc(lifeSpent);
        m_owningGame.m_LevelLayoutControl.ActivatePaletteButtons(true);

        m_owningGame.m_LevelLayoutControl.SetControlsUIActive(true);
    }

    public override bool IsStateFinished()
    {
        // Becomes true only once the walk has reached Done.
        return (LifeTallyState.Done == m_lifeTallyState);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStateLifeTally)) {}
    }
}
