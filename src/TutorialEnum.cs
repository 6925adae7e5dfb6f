/// <summary>
/// Forty tutorial identifiers numbered 0 to 39 with no gaps, so casting any int in that range
/// always yields a named member; RecallLife is 0 and the default, CycleAlly is 39, and
/// UNLOCK_FlyingCreaturesCantBeTrapped at 27 is a member separate from FlyingCreaturesCantBeTrapped
/// at 3.
/// </summary>
public enum TutorialEnum : int {
    RecallLife = 0,
    FirstTrap = 1,
    TooBigToTrap = 2,
    FlyingCreaturesCantBeTrapped = 3,
    RecallWaypoint = 4,
    SwitchTools = 5,
    Inventory = 6,
    Ghosts = 7,
    AudioLogs = 8,
    Throwing = 9,
    CreatureEdits = 10,
    FirstLaidEyesOnMindspace = 11,
    GuardDog = 12,
    DemonMonkeyDog = 13,
    PullingOffLegs = 14,
    SuckersGame = 15,
    PlayerTray = 16,
    YankingTeeth = 17,
    HowToTrap = 18,
    SkyBastardControls = 19,
    AlliesFollow = 20,
    IntroGhostBridge = 21,
    EscapeMenu = 22,
    MapTraining = 23,
    FrobWheel = 24,
    LostPets = 25,
    SummonPets = 26,
    UNLOCK_FlyingCreaturesCantBeTrapped = 27,
    FreeEditPets = 28,
    TrapSelf = 29,
    StatUpgrades = 30,
    SeeGhosts = 31,
    ImmuneToTractorBeam = 32,
    SummonAllAllies = 33,
    ChainFillGhostedAllies = 34,
    MindswapTreasure = 35,
    StrippedForParts = 36,
    FloatingCreature = 37,
    Groupthink = 38,
    CycleAlly = 39,
}
