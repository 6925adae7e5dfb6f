/*
 * Holds the game's user-facing text as public static string fields and fills them from a localized
 * string table. Most fields start out null and get a value only when DoStringTableLocalization
 * runs. That method looks each one up through UtilityMethods.GetLocalizedString, using a key
 * spelled exactly like the field name. A few fields have literal initializers and are never
 * touched by that method, so they read the same in every language. Two small groups are looked up
 * only when a particular scene is the loaded level, so their contents depend on which scene was
 * active when the method last ran.
 */
using UnityEngine;

/// <summary>
/// An ordinary class that has only static members, so nothing here needs an instance. Every caller
/// reads and writes the same single set of values, and those values outlive scene loads for as long
/// as the type stays loaded.
/// </summary>
public class TMCStrings
{
	/// <summary>
	/// Like every field below that has no initializer, this is null until DoStringTableLocalization
	/// has run. C# string concatenation treats null as empty, so reading it too early gives "Label"
	/// + NONE == "Label" rather than an exception. Other uses of a null string, such as calling a
	/// method on it, do throw.
	/// </summary>
	public static string NONE;
	/// <summary>
	/// Gets a literal here and is never assigned in DoStringTableLocalization. It therefore keeps
	/// this exact spelling whatever language is loaded, and calling the localization pass again
	/// does not reset it.
	/// </summary>
	public static string CREATURE_BOX_IDENTIFIER = "CreatureRidingBox";
	/// <summary>
	/// Same as the field above: a fixed literal outside the localization pass, with no key in the
	/// string table behind it.
	/// </summary>
	public static string ELEVATOR_TAG = "ElevatorCollider";
	public static string LABEL_NOTHING;
	public static string LABEL_EMPTY;
	public static string LABEL_REMOVEALL;
	public static string LABEL_ACTION_SENTENCE;
	public static string LABEL_MOVEMENT_SENTENCE;
	public static string LABEL_SPECIALS_SENTENCE;
	public static string LABEL_ENEMIES_SENTENCE;
	public static string LABEL_ALLIES_SENTENCE;
	public static string LABEL_ACTION_PROPERTY;
	public static string LABEL_MOVEMENT_PROPERTY;
	public static string LABEL_SPECIALS_PROPERTY;
    public static string LABEL_ENEMIES_PROPERTY;
    public static string LABEL_ALLIES_PROPERTY;
    /// <summary>
    /// The fields from here on follow the same rule as the ones above: null until the localization
    /// pass assigns them from the key of the same name.
    /// </summary>
    public static string POPUP_ACQUIRED_SUFFIX;
    public static string LOCKED_BY_GROUPTHINK;
    public static string UNDER_MANUAL_CONTROL;
	public static string HERO_INVENTORY;
	public static string HERO_DECLARATION;
	public static string HERO_NAME;
	public static string I_AM;
	public static string I_MIMIC;
	public static string PROPERTIES;
	public static string LABEL_TRUE;
	public static string LABEL_FALSE;
	public static string CANBEPICKEDUP;
    /// <summary>
    /// A literal that is not localized. Its leading space lets it be appended straight after other
    /// text: "Potion" + TIMES_INFINITY gives "Potion (∞)". Because DoStringTableLocalization never
    /// assigns it, it is the same in every language.
    /// </summary>
    public static string TIMES_INFINITY = " (∞)";
	public static string LABEL_MAXLIFE;
	public static string LABEL_ATTACK;
	public static string LABEL_SPEED;
	public static string WAYPOINT_NOALLIES;
	public static string TRAP_NOTENOUGHLIFE;
	public static string ABILITY_ADDED;
	public static string ABILITY_REMOVED;
	public static string GAMESAVED;
	public static string GOAL;
	public static string OPTIONS_SAVED;
	public static string HOSTILE;
    public static string FRIENDLY;
    public static string NEUTRAL;
	public static string CONFIRM_NEWGAME;
	public static string CONFIRM_NEWGAMEAFTERDESKTOP;
	public static string CONFIRM_CANCEL;
    public static string CONFIRM_NEWLAYOUT;
    public static string LAYOUT_FILENOTFOUND;
    public static string LAYOUT_FILEDETECTED;
    public static string CONFIRM_LAYOUTOVERWRITE;
	public static string OK;
	public static string CANCEL;
	public static string CONTINUE;
	public static string ACCOUNT_SETTINGS;
	public static string EXIT;
	public static string ON;
	public static string OFF;
    public static string SHOW_DELETED_CONTENT;
    public static string ATTEMPTING_ENTITY_RECOVER;
    public static string ENTITY_POSITION_QUERY;
    public static string RESTARTING_SESSION;
    public static string USERNAME;
    public static string INITIAL_PERMISSIONS;
    public static string STAT_UPGRADES;
    public static string INFO;
	public static string ACTION_PLURAL;
	public static string MOVEMENT_PLURAL;
	public static string NAME_PLURAL;
	public static string YOU_KNOW;
	public static string AND;
	public static string HOLD;
	public static string WITH;
	public static string AVAILABLE_NAMES;
	public static string AVAILABLE_MOVEMENT;
	public static string AVAILABLE_ACTIONS;
	public static string AVAILABLE_SPECIALS;
	public static string ENEMY;
	public static string ALLY;
	public static string EDIT;
	public static string FILL;
	public static string DRAIN;
	public static string PICKUP;
	public static string THROW;
	public static string DROP;
	public static string AIM;
	public static string USE;
	public static string USE_DOOR;
    public static string USE_TAKE;
    public static string TAKE_LIFE;
    public static string MENU;
	public static string INVENTORY;
	public static string MAP;
	public static string ZOOM;
	public static string SWITCH_TRAP;
	public static string SWITCH_WAYPOINT;
	public static string NO_ALLIES_TO_SUMMON;
	/// <summary>
	/// The only mixed-case name in this block. Its lookup key in DoStringTableLocalization uses the
	/// same mixed-case spelling, which keeps the rule that every key matches its field name
	/// character for character.
	/// </summary>
	public static string MapSummonWhileGhosted;
	public static string YES;
	public static string NO;
	public static string OPTIONS;
	public static string CONTROLS;
	public static string SAVE;
	public static string LOAD;
	public static string RETURN_TO_GAME;
	public static string RETURN_TO_TITLE;
	public static string RETURN_TO_DEV_DESKTOP;
	public static string QUIT_TO_REAL_DESKTOP;
	public static string CONFIRM_EXIT_WITHOUT_SAVE;
	public static string QUERY_SAVE_BEFORE_EXIT;
	public static string QUERY_SAVEOPTIONS_BEFORE_EXIT;
	public static string HELPTEXT_FLYMODE;
	public static string HELPTEXT_WALKMODE;
	public static string UP;
	public static string DOWN;
	public static string MAXIMIZE;
	public static string MINIMIZE;
    /// <summary>
    /// Despite the REDUX prefix, this one is looked up on every call to DoStringTableLocalization,
    /// not only in the scene-specific branch at the end of that method.
    /// </summary>
    public static string REDUX_RETURNTOEDIT;
    

    /* Tutorial */
    public static string TUTORIALTRAY_CONTROLS;
    /// <summary>
    /// This field and the other TUTORIALTRAY_ fields, including the one just above, are filled
    /// unconditionally during the localization pass. They cover the same six topics as the
    /// TUTORIALTOOLTIP_ group below.
    /// </summary>
    public static string TUTORIALTRAY_CREATURES;
    public static string TUTORIALTRAY_TRAPPING;
    public static string TUTORIALTRAY_GHOSTS;
    public static string TUTORIALTRAY_INVENTORY;
    public static string TUTORIALTRAY_ABILITIES;

    /// <summary>
    /// One tooltip string for each tray topic above, in the same order. Adding a topic means adding
    /// a field and a lookup to both groups.
    /// </summary>
    public static string TUTORIALTOOLTIP_CONTROLS;
    public static string TUTORIALTOOLTIP_CREATURES;
    public static string TUTORIALTOOLTIP_TRAPPING;
    public static string TUTORIALTOOLTIP_GHOSTS;
    public static string TUTORIALTOOLTIP_INVENTORY;
    public static string TUTORIALTOOLTIP_ABILITIES;

    public static string MAP_SUMMON;
    public static string MAP_TRAVELTO;

    public static string FILL_NOT_ENOUGH_LIFE;
    public static string FILL_UNFILLABLE;

    public static string TRAP_OUTOFRANGE;

    public static string DESKTOP_OVERWORLDCONFIRMATION;

    public static string CYCLE_ALLY;

    /// <summary>
    /// Mixed-case name like MapSummonWhileGhosted; its key is spelled the same way in
    /// DoStringTableLocalization.
    /// </summary>
    public static string Groupthink_BeyondRange;

    public static string GROUPTHINK_RANGE_ENTERED;

    public static string LIFERESERVEDEPLETED_SPAWNABORTED;
    public static string LIFERESERVEDEPLETED;

    public static string ADDEDTOINVENTORY;

    /// <summary>
    /// Five numbered entries, 0 through 4, each with its own key. Nothing here picks among them.
    /// Adding a sixth needs both a new field and a matching assignment in
    /// DoStringTableLocalization.
    /// </summary>
    public static string LOAD_FLAVOR0;
    public static string LOAD_FLAVOR1;
    public static string LOAD_FLAVOR2;
    public static string LOAD_FLAVOR3;
    public static string LOAD_FLAVOR4;

    /// <summary>
    /// The display names for controls and controller inputs come from the string table too, so they
    /// change with the language like any other text.
    /// </summary>
    public static string JUMP;
    public static string LEFT_MOUSE_BUTTON;
    public static string RIGHT_MOUSE_BUTTON;
    public static string MIDDLE_MOUSE_BUTTON;
    public static string LEFT_TRIGGER;
    public static string RIGHT_TRIGGER;
    public static string MOUSE_WHEEL;
    public static string LEFT_STICK;
    public static string RIGHT_STICK;
    public static string LEFT_BUMPER;
    public static string RIGHT_BUMPER;
    public static string LEFT_STICK_CLICK;
    public static string RIGHT_STICK_CLICK;
    public static string DPAD_UP;
    public static string DPAD_DOWN;
    public static string DPAD_LEFT;
    public static string DPAD_RIGHT;
    public static string BACK;
    public static string START;

    /// <summary>
    /// Text for the binding screens. It is filled in the same unconditional pass as the input names
    /// above.
    /// </summary>
    public static string BIND_HELPTEXT;
    public static string KEY_BINDINGS;
    public static string BUTTON_BINDINGS;
    public static string SPACE;
    public static string MOVE_FORWARD;
    public static string MOVE_LEFT;
    public static string MOVE_RIGHT;
    public static string MOVE_BACKWARDS;
    public static string THROW_PICKUP;
    public static string SUMMON_ALLIES;
    public static string TARGET_ALLY;
    public static string CHANGE_EQUIPMENT;
    public static string SELECT_TRAP;
    public static string SELECT_WAYPOINT;
    public static string NAVIGATE_BACK;
    public static string DEFAULTS;
    
    /// <summary>
    /// Each field in this group is looked up by its own name; STORY_PLACEHOLDER_TEXT is table text
    /// like the rest, not a literal.
    /// </summary>
    public static string ARCHIVES;
    public static string REFERENCE;
    public static string CREATURE_NAME;
    public static string GAME_TITLE;
    public static string STORY_TRIGGER;
    public static string STORY_PLACEHOLDER_TEXT;

    /// <summary>
    /// Names of keyboard keys. They are localized rather than hard-coded, so they can differ
    /// between languages.
    /// </summary>
    public static string TAB;
    public static string L_SHIFT;
    public static string R_SHIFT;
    public static string L_CTRL;
    public static string R_CTRL;
    public static string L_ALT;
    public static string R_ALT;
    public static string NUMPAD;

    public static string HOLD_FILL_DRAIN;

    public static string WAYPOINT_NOMOBILEALLIES;

    /// <summary>
    /// These five have literal initializers and no lookup in DoStringTableLocalization. Each
    /// language name stays in its own spelling, such as Deutsch, whichever language is active.
    /// </summary>
    public static string LANGUAGE_ENGLISH = "English";
    public static string LANGUAGE_FRENCH = "Français";
    public static string LANGUAGE_ITALIAN = "Italiano";
    public static string LANGUAGE_GERMAN = "Deutsch";
    public static string LANGUAGE_SPANISH = "Español";

    //Redux
    
    public static string REDUX_CRACKSOPENED;
    /// <summary>
    /// This field and the other Redux counters, including REDUX_CRACKSOPENED just above, are filled
    /// on every call, unlike the Redux labels further down, which are scene-specific. The prefix
    /// does not decide when a field is loaded; its place in DoStringTableLocalization does.
    /// </summary>
    public static string REDUX_LIFEUPGRADESACQUIRED;
    public static string REDUX_CREATURESMARKED;
    public static string REDUX_STATUPGRADESACQUIRED;
    public static string REDUX_AREASDISCOVERED;
    public static string REDUX_AUDIOLOGSACQUIRED;
    public static string REDUX_DEVNOTESACQUIRED;
    public static string REDUX_COMMENTARYACQUIRED;
    public static string REDUX_OBJECTSUNDELETED;

    //E4 Copy
    public static string E4_CAMCONTROL_ARROWS;
    /// <summary>
    /// This field, E4_CAMCONTROL_ARROWS above it and the two after it are assigned only when the
    /// loaded level is "3-DemoScene". In any other scene they stay null, or keep values from an
    /// earlier call made in that scene.
    /// </summary>
    public static string E4_CAMCONTROL_DPAD;
    public static string E4_STATUS_LIVE;
    public static string E4_STATUS_LOCKDOWN;

    /// <summary>
    /// These sixteen REDUX_ labels, ending with REDUX_WELCOME, are assigned only when the loaded
    /// level is "5-MenuScreenRedux". Elsewhere they remain null or hold whatever an earlier call in
    /// that scene stored.
    /// </summary>
    public static string REDUX_PLACE;
    public static string REDUX_REMOVE;
    public static string REDUX_CHANGE;
    public static string REDUX_CLOSELOOP;
    public static string REDUX_OPENLOOP;
    public static string REDUX_TILE;
    public static string REDUX_PREVIOUSTILE;
    public static string REDUX_WAYPOINT;
    public static string REDUX_LASTWAYPOINT;
    public static string REDUX_TREASURE;
    public static string REDUX_POTION;
    public static string REDUX_STORY;
    public static string REDUX_PATROL;
    public static string REDUX_CREATURE;
    public static string REDUX_MUSIC;
    public static string REDUX_WELCOME;
	
    /// <summary>
    /// Fills the static fields from the string table by calling UtilityMethods.GetLocalizedString
    /// once per field, with the field's own name as the key. Each assignment simply overwrites the
    /// field with whatever that call returns at the time, so calling the method again refreshes
    /// every field it covers. The literal-initialized fields are never changed here. Code that
    /// reads these fields should run after this method, or it sees null.
    /// </summary>
    public static void DoStringTableLocalization() {
		// Each assignment is independent of the others, so their order does not matter. The key
		// string must match an entry in the table; a typo here affects only this one field.
		NONE = UtilityMethods.GetLocalizedString("NONE");
		LABEL_NOTHING = UtilityMethods.GetLocalizedString("LABEL_NOTHING");
		LABEL_EMPTY = UtilityMethods.GetLocalizedString("LABEL_EMPTY");
		LABEL_REMOVEALL = UtilityMethods.GetLocalizedString("LABEL_REMOVEALL");
		LABEL_ACTION_SENTENCE = UtilityMethods.GetLocalizedString("LABEL_ACTION_SENTENCE");
		LABEL_MOVEMENT_SENTENCE = UtilityMethods.GetLocalizedString("LABEL_MOVEMENT_SENTENCE");
		LABEL_SPECIALS_SENTENCE = UtilityMethods.GetLocalizedString("LABEL_SPECIALS_SENTENCE");
		LABEL_ENEMIES_SENTENCE = UtilityMethods.GetLocalizedString("LABEL_ENEMIES_SENTENCE");
        LABEL_ALLIES_SENTENCE = UtilityMethods.GetLocalizedString("LABEL_ALLIES_SENTENCE");
		LABEL_ACTION_PROPERTY = UtilityMethods.GetLocalizedString("LABEL_ACTION_PROPERTY");
		LABEL_MOVEMENT_PROPERTY = UtilityMethods.GetLocalizedString("LABEL_MOVEMENT_PROPERTY");
		LABEL_SPECIALS_PROPERTY = UtilityMethods.GetLocalizedString("LABEL_SPECIALS_PROPERTY");
		LABEL_ENEMIES_PROPERTY = UtilityMethods.GetLocalizedString("LABEL_ENEMIES_PROPERTY");
        LABEL_ALLIES_PROPERTY = UtilityMethods.GetLocalizedString("LABEL_ALLIES_PROPERTY");
        POPUP_ACQUIRED_SUFFIX = UtilityMethods.GetLocalizedString("POPUP_ACQUIRED_SUFFIX");
        LOCKED_BY_GROUPTHINK = UtilityMethods.GetLocalizedString("LOCKED_BY_GROUPTHINK");
        UNDER_MANUAL_CONTROL = UtilityMethods.GetLocalizedString("UNDER_MANUAL_CONTROL");
		HERO_INVENTORY = UtilityMethods.GetLocalizedString("HERO_INVENTORY");
		HERO_DECLARATION = UtilityMethods.GetLocalizedString("HERO_DECLARATION");
		HERO_NAME = UtilityMethods.GetLocalizedString("HERO_NAME");
		I_AM = UtilityMethods.GetLocalizedString("I_AM");
		I_MIMIC = UtilityMethods.GetLocalizedString("I_MIMIC");
		PROPERTIES = UtilityMethods.GetLocalizedString("PROPERTIES");
		LABEL_TRUE = UtilityMethods.GetLocalizedString("LABEL_TRUE");
		LABEL_FALSE = UtilityMethods.GetLocalizedString("LABEL_FALSE");
		CANBEPICKEDUP = UtilityMethods.GetLocalizedString("CANBEPICKEDUP");
		LABEL_MAXLIFE = UtilityMethods.GetLocalizedString("LABEL_MAXLIFE");
		LABEL_ATTACK = UtilityMethods.GetLocalizedString("LABEL_ATTACK");
		LABEL_SPEED = UtilityMethods.GetLocalizedString("LABEL_SPEED");
		WAYPOINT_NOALLIES = UtilityMethods.GetLocalizedString("WAYPOINT_NOALLIES");
		TRAP_NOTENOUGHLIFE = UtilityMethods.GetLocalizedString("TRAP_NOTENOUGHLIFE");
		ABILITY_ADDED = UtilityMethods.GetLocalizedString("ABILITY_ADDED");
		ABILITY_REMOVED = UtilityMethods.GetLocalizedString("ABILITY_REMOVED");
		GAMESAVED = UtilityMethods.GetLocalizedString("GAMESAVED");
		GOAL = UtilityMethods.GetLocalizedString("GOAL");
		OPTIONS_SAVED = UtilityMethods.GetLocalizedString("OPTIONS_SAVED");
		HOSTILE = UtilityMethods.GetLocalizedString("HOSTILE");
		FRIENDLY = UtilityMethods.GetLocalizedString("FRIENDLY");
		NEUTRAL = UtilityMethods.GetLocalizedString("NEUTRAL");
		CONFIRM_NEWGAME = UtilityMethods.GetLocalizedString("CONFIRM_NEWGAME");
		CONFIRM_NEWGAMEAFTERDESKTOP = UtilityMethods.GetLocalizedString("CONFIRM_NEWGAMEAFTERDESKTOP");
		CONFIRM_CANCEL = UtilityMethods.GetLocalizedString("CONFIRM_CANCEL");
		// These two are assigned in a different order from their declarations, which is harmless
		// because no assignment reads another field.
		LAYOUT_FILENOTFOUND = UtilityMethods.GetLocalizedString("LAYOUT_FILENOTFOUND");
		CONFIRM_NEWLAYOUT = UtilityMethods.GetLocalizedString("CONFIRM_NEWLAYOUT");
		LAYOUT_FILEDETECTED = UtilityMethods.GetLocalizedString("LAYOUT_FILEDETECTED");
		CONFIRM_LAYOUTOVERWRITE = UtilityMethods.GetLocalizedString("CONFIRM_LAYOUTOVERWRITE");
		OK = UtilityMethods.GetLocalizedString("OK");
		CANCEL = UtilityMethods.GetLocalizedString("CANCEL");
		CONTINUE = UtilityMethods.GetLocalizedString("CONTINUE");
		ACCOUNT_SETTINGS = UtilityMethods.GetLocalizedString("ACCOUNT_SETTINGS");
		EXIT = UtilityMethods.GetLocalizedString("EXIT");
		ON = UtilityMethods.GetLocalizedString("ON");
		OFF = UtilityMethods.GetLocalizedString("OFF");
		SHOW_DELETED_CONTENT = UtilityMethods.GetLocalizedString("SHOW_DELETED_CONTENT");
        ATTEMPTING_ENTITY_RECOVER = UtilityMethods.GetLocalizedString("ATTEMPTING_ENTITY_RECOVER");
        ENTITY_POSITION_QUERY = UtilityMethods.GetLocalizedString("ENTITY_POSITION_QUERY");
        RESTARTING_SESSION = UtilityMethods.GetLocalizedString("RESTARTING_SESSION");
        USERNAME = UtilityMethods.GetLocalizedString("USERNAME");
		INITIAL_PERMISSIONS = UtilityMethods.GetLocalizedString("INITIAL_PERMISSIONS");
        STAT_UPGRADES = UtilityMethods.GetLocalizedString("STAT_UPGRADES");
        INFO = UtilityMethods.GetLocalizedString("INFO");
		ACTION_PLURAL = UtilityMethods.GetLocalizedString("ACTION_PLURAL");
		MOVEMENT_PLURAL = UtilityMethods.GetLocalizedString("MOVEMENT_PLURAL");
		NAME_PLURAL = UtilityMethods.GetLocalizedString("NAME_PLURAL");
		YOU_KNOW = UtilityMethods.GetLocalizedString("YOU_KNOW");
		AND = UtilityMethods.GetLocalizedString("AND");
		HOLD = UtilityMethods.GetLocalizedString("HOLD");
		WITH = UtilityMethods.GetLocalizedString("WITH");
		AVAILABLE_NAMES = UtilityMethods.GetLocalizedString("AVAILABLE_NAMES");
		AVAILABLE_MOVEMENT = UtilityMethods.GetLocalizedString("AVAILABLE_MOVEMENT");
		AVAILABLE_ACTIONS = UtilityMethods.GetLocalizedString("AVAILABLE_ACTIONS");
		AVAILABLE_SPECIALS = UtilityMethods.GetLocalizedString("AVAILABLE_SPECIALS");
		ENEMY = UtilityMethods.GetLocalizedString("ENEMY");
		ALLY = UtilityMethods.GetLocalizedString("ALLY");
		EDIT = UtilityMethods.GetLocalizedString("EDIT");
		FILL = UtilityMethods.GetLocalizedString("FILL");
		DRAIN = UtilityMethods.GetLocalizedString("DRAIN");
		PICKUP = UtilityMethods.GetLocalizedString("PICKUP");
		THROW = UtilityMethods.GetLocalizedString("THROW");
		DROP = UtilityMethods.GetLocalizedString("DROP");
		AIM = UtilityMethods.GetLocalizedString("AIM");
		USE = UtilityMethods.GetLocalizedString("USE");
		USE_DOOR = UtilityMethods.GetLocalizedString("USE_DOOR");
        USE_TAKE = UtilityMethods.GetLocalizedString("USE_TAKE");
        TAKE_LIFE = UtilityMethods.GetLocalizedString("TAKE_LIFE");
        MENU = UtilityMethods.GetLocalizedString("MENU");
		INVENTORY = UtilityMethods.GetLocalizedString("INVENTORY");
		MAP = UtilityMethods.GetLocalizedString("MAP");
		ZOOM = UtilityMethods.GetLocalizedString("ZOOM");
		SWITCH_TRAP = UtilityMethods.GetLocalizedString("SWITCH_TRAP");
		SWITCH_WAYPOINT = UtilityMethods.GetLocalizedString("SWITCH_WAYPOINT");
		NO_ALLIES_TO_SUMMON = UtilityMethods.GetLocalizedString("NO_ALLIES_TO_SUMMON");
		// The key keeps the field's mixed case exactly.
		MapSummonWhileGhosted = UtilityMethods.GetLocalizedString("MapSummonWhileGhosted");
		YES = UtilityMethods.GetLocalizedString("YES");
		NO = UtilityMethods.GetLocalizedString("NO");
		OPTIONS = UtilityMethods.GetLocalizedString("OPTIONS");
		CONTROLS = UtilityMethods.GetLocalizedString("CONTROLS");
		SAVE = UtilityMethods.GetLocalizedString("SAVE");
		LOAD = UtilityMethods.GetLocalizedString("LOAD");
		RETURN_TO_GAME = UtilityMethods.GetLocalizedString("RETURN_TO_GAME");
		RETURN_TO_TITLE = UtilityMethods.GetLocalizedString("RETURN_TO_TITLE");
		RETURN_TO_DEV_DESKTOP = UtilityMethods.GetLocalizedString("RETURN_TO_DEV_DESKTOP");
		QUIT_TO_REAL_DESKTOP = UtilityMethods.GetLocalizedString("QUIT_TO_REAL_DESKTOP");
		CONFIRM_EXIT_WITHOUT_SAVE = UtilityMethods.GetLocalizedString("CONFIRM_EXIT_WITHOUT_SAVE");
		QUERY_SAVE_BEFORE_EXIT = UtilityMethods.GetLocalizedString("QUERY_SAVE_BEFORE_EXIT");
		QUERY_SAVEOPTIONS_BEFORE_EXIT = UtilityMethods.GetLocalizedString("QUERY_SAVEOPTIONS_BEFORE_EXIT");
		HELPTEXT_FLYMODE = UtilityMethods.GetLocalizedString("HELPTEXT_FLYMODE");
        HELPTEXT_WALKMODE = UtilityMethods.GetLocalizedString("HELPTEXT_WALKMODE");
        UP = UtilityMethods.GetLocalizedString("UP");
        DOWN = UtilityMethods.GetLocalizedString("DOWN");
		MAXIMIZE = UtilityMethods.GetLocalizedString("MAXIMIZE");
        MINIMIZE = UtilityMethods.GetLocalizedString("MINIMIZE");
        // This REDUX field sits in the unconditional part of the method, so it is loaded in every
        // scene.
        REDUX_RETURNTOEDIT = UtilityMethods.GetLocalizedString("REDUX_RETURNTOEDIT");

        /* Tutorial */
        TUTORIALTRAY_CONTROLS = UtilityMethods.GetLocalizedString("TUTORIALTRAY_CONTROLS");
        TUTORIALTRAY_CREATURES = UtilityMethods.GetLocalizedString("TUTORIALTRAY_CREATURES");
        TUTORIALTRAY_TRAPPING = UtilityMethods.GetLocalizedString("TUTORIALTRAY_TRAPPING");
        TUTORIALTRAY_GHOSTS = UtilityMethods.GetLocalizedString("TUTORIALTRAY_GHOSTS");
        TUTORIALTRAY_INVENTORY = UtilityMethods.GetLocalizedString("TUTORIALTRAY_INVENTORY");
        TUTORIALTRAY_ABILITIES = UtilityMethods.GetLocalizedString("TUTORIALTRAY_ABILITIES");

        TUTORIALTOOLTIP_CONTROLS = UtilityMethods.GetLocalizedString("TUTORIALTOOLTIP_CONTROLS");
        TUTORIALTOOLTIP_CREATURES = UtilityMethods.GetLocalizedString("TUTORIALTOOLTIP_CREATURES");
        TUTORIALTOOLTIP_TRAPPING = UtilityMethods.GetLocalizedString("TUTORIALTOOLTIP_TRAPPING");
        TUTORIALTOOLTIP_GHOSTS = UtilityMethods.GetLocalizedString("TUTORIALTOOLTIP_GHOSTS");
        TUTORIALTOOLTIP_INVENTORY = UtilityMethods.GetLocalizedString("TUTORIALTOOLTIP_INVENTORY");
        TUTORIALTOOLTIP_ABILITIES = UtilityMethods.GetLocalizedString("TUTORIALTOOLTIP_ABILITIES");

        MAP_SUMMON = UtilityMethods.GetLocalizedString("MAP_SUMMON");
        MAP_TRAVELTO = UtilityMethods.GetLocalizedString("MAP_TRAVELTO");

        FILL_NOT_ENOUGH_LIFE = UtilityMethods.GetLocalizedString("FILL_NOT_ENOUGH_LIFE");
        FILL_UNFILLABLE = UtilityMethods.GetLocalizedString("FILL_UNFILLABLE");

        TRAP_OUTOFRANGE = UtilityMethods.GetLocalizedString("TRAP_OUTOFRANGE");

        DESKTOP_OVERWORLDCONFIRMATION = UtilityMethods.GetLocalizedString("DESKTOP_OVERWORLDCONFIRMATION");

        CYCLE_ALLY = UtilityMethods.GetLocalizedString("CYCLE_ALLY");

        // Mixed-case key, kept identical to the field name.
        Groupthink_BeyondRange = UtilityMethods.GetLocalizedString("Groupthink_BeyondRange");

        GROUPTHINK_RANGE_ENTERED = UtilityMethods.GetLocalizedString("GROUPTHINK_RANGE_ENTERED");

        LIFERESERVEDEPLETED_SPAWNABORTED = UtilityMethods.GetLocalizedString("LIFERESERVEDEPLETED_SPAWNABORTED");
        LIFERESERVEDEPLETED = UtilityMethods.GetLocalizedString("LIFERESERVEDEPLETED");

        ADDEDTOINVENTORY = UtilityMethods.GetLocalizedString("ADDEDTOINVENTORY");

        // The numbered loading strings each have a separate key; they are not built in a loop, so
        // each new one needs its own line here.
        LOAD_FLAVOR0 = UtilityMethods.GetLocalizedString("LOAD_FLAVOR0");
        LOAD_FLAVOR1 = UtilityMethods.GetLocalizedString("LOAD_FLAVOR1");
        LOAD_FLAVOR2 = UtilityMethods.GetLocalizedString("LOAD_FLAVOR2");
        LOAD_FLAVOR3 = UtilityMethods.GetLocalizedString("LOAD_FLAVOR3");
        LOAD_FLAVOR4 = UtilityMethods.GetLocalizedString("LOAD_FLAVOR4");

        // Control and input names, loaded unconditionally.
        JUMP = UtilityMethods.GetLocalizedString("JUMP");
        LEFT_MOUSE_BUTTON = UtilityMethods.GetLocalizedString("LEFT_MOUSE_BUTTON");
        RIGHT_MOUSE_BUTTON = UtilityMethods.GetLocalizedString("RIGHT_MOUSE_BUTTON");
        MIDDLE_MOUSE_BUTTON = UtilityMethods.GetLocalizedString("MIDDLE_MOUSE_BUTTON");
        LEFT_TRIGGER = UtilityMethods.GetLocalizedString("LEFT_TRIGGER");
        RIGHT_TRIGGER = UtilityMethods.GetLocalizedString("RIGHT_TRIGGER");
        MOUSE_WHEEL = UtilityMethods.GetLocalizedString("MOUSE_WHEEL");
        LEFT_STICK = UtilityMethods.GetLocalizedString("LEFT_STICK");
        RIGHT_STICK = UtilityMethods.GetLocalizedString("RIGHT_STICK");
        LEFT_BUMPER = UtilityMethods.GetLocalizedString("LEFT_BUMPER");
        RIGHT_BUMPER = UtilityMethods.GetLocalizedString("RIGHT_BUMPER");
        LEFT_STICK_CLICK = UtilityMethods.GetLocalizedString("LEFT_STICK_CLICK");
        RIGHT_STICK_CLICK = UtilityMethods.GetLocalizedString("RIGHT_STICK_CLICK");
        DPAD_UP = UtilityMethods.GetLocalizedString("DPAD_UP");
        DPAD_DOWN = UtilityMethods.GetLocalizedString("DPAD_DOWN");
        DPAD_LEFT = UtilityMethods.GetLocalizedString("DPAD_LEFT");
        DPAD_RIGHT = UtilityMethods.GetLocalizedString("DPAD_RIGHT");
        BACK = UtilityMethods.GetLocalizedString("BACK");
        START = UtilityMethods.GetLocalizedString("START");

        BIND_HELPTEXT = UtilityMethods.GetLocalizedString("BIND_HELPTEXT");
        KEY_BINDINGS = UtilityMethods.GetLocalizedString("KEY_BINDINGS");
        BUTTON_BINDINGS = UtilityMethods.GetLocalizedString("BUTTON_BINDINGS");
        SPACE = UtilityMethods.GetLocalizedString("SPACE");
        MOVE_FORWARD = UtilityMethods.GetLocalizedString("MOVE_FORWARD");
        MOVE_LEFT = UtilityMethods.GetLocalizedString("MOVE_LEFT");
        MOVE_RIGHT = UtilityMethods.GetLocalizedString("MOVE_RIGHT");
        MOVE_BACKWARDS = UtilityMethods.GetLocalizedString("MOVE_BACKWARDS");
        THROW_PICKUP = UtilityMethods.GetLocalizedString("THROW_PICKUP");
        SUMMON_ALLIES = UtilityMethods.GetLocalizedString("SUMMON_ALLIES");
        TARGET_ALLY = UtilityMethods.GetLocalizedString("TARGET_ALLY");
        CHANGE_EQUIPMENT = UtilityMethods.GetLocalizedString("CHANGE_EQUIPMENT");
        SELECT_TRAP = UtilityMethods.GetLocalizedString("SELECT_TRAP");
        SELECT_WAYPOINT = UtilityMethods.GetLocalizedString("SELECT_WAYPOINT");
        NAVIGATE_BACK = UtilityMethods.GetLocalizedString("NAVIGATE_BACK");
        DEFAULTS = UtilityMethods.GetLocalizedString("DEFAULTS");

        // Assigned in every scene, including the story placeholder.
        ARCHIVES = UtilityMethods.GetLocalizedString("ARCHIVES");
        REFERENCE = UtilityMethods.GetLocalizedString("REFERENCE");
        CREATURE_NAME = UtilityMethods.GetLocalizedString("CREATURE_NAME");
        GAME_TITLE = UtilityMethods.GetLocalizedString("GAME_TITLE");
        STORY_TRIGGER = UtilityMethods.GetLocalizedString("STORY_TRIGGER");
        STORY_PLACEHOLDER_TEXT = UtilityMethods.GetLocalizedString("STORY_PLACEHOLDER_TEXT");

        TAB = UtilityMethods.GetLocalizedString("TAB");
        L_SHIFT = UtilityMethods.GetLocalizedString("L_SHIFT");
        R_SHIFT = UtilityMethods.GetLocalizedString("R_SHIFT");
        L_CTRL = UtilityMethods.GetLocalizedString("L_CTRL");
        R_CTRL = UtilityMethods.GetLocalizedString("R_CTRL");
        L_ALT = UtilityMethods.GetLocalizedString("L_ALT");
        R_ALT = UtilityMethods.GetLocalizedString("R_ALT");
        NUMPAD = UtilityMethods.GetLocalizedString("NUMPAD");

        HOLD_FILL_DRAIN = UtilityMethods.GetLocalizedString("HOLD_FILL_DRAIN");

        WAYPOINT_NOMOBILEALLIES = UtilityMethods.GetLocalizedString("WAYPOINT_NOMOBILEALLIES");

        //Redux
        REDUX_CRACKSOPENED = UtilityMethods.GetLocalizedString("REDUX_CRACKSOPENED");
        // The Redux counters, starting with REDUX_CRACKSOPENED just above, are loaded
        // unconditionally before the scene check.
        REDUX_LIFEUPGRADESACQUIRED = UtilityMethods.GetLocalizedString("REDUX_LIFEUPGRADESACQUIRED");
        REDUX_CREATURESMARKED = UtilityMethods.GetLocalizedString("REDUX_CREATURESMARKED");
        REDUX_STATUPGRADESACQUIRED = UtilityMethods.GetLocalizedString("REDUX_STATUPGRADESACQUIRED");
        REDUX_AREASDISCOVERED = UtilityMethods.GetLocalizedString("REDUX_AREASDISCOVERED");
        REDUX_AUDIOLOGSACQUIRED = UtilityMethods.GetLocalizedString("REDUX_AUDIOLOGSACQUIRED");
        REDUX_DEVNOTESACQUIRED = UtilityMethods.GetLocalizedString("REDUX_DEVNOTESACQUIRED");
        REDUX_COMMENTARYACQUIRED = UtilityMethods.GetLocalizedString("REDUX_COMMENTARYACQUIRED");
        REDUX_OBJECTSUNDELETED = UtilityMethods.GetLocalizedString("REDUX_OBJECTSUNDELETED");

        // Picks the extra scene-specific strings by comparing the current level name exactly, so
        // the cases must match the scene names character for character. If no case matches, the
        // switch does nothing and both scene-specific groups keep their previous values. Because
        // it runs after every unconditional lookup, the common fields are already filled whichever
        // branch is taken.
        switch (Application.loadedLevelName) {
            // In the demo scene, only the four E4_ strings are added; the Redux editor labels are
            // left as they were.
            case "3-DemoScene":
                //E4 Copy
                E4_CAMCONTROL_ARROWS = UtilityMethods.GetLocalizedString("E4_CAMCONTROL_ARROWS");
                E4_CAMCONTROL_DPAD = UtilityMethods.GetLocalizedString("E4_CAMCONTROL_DPAD");
                E4_STATUS_LIVE = UtilityMethods.GetLocalizedString("E4_STATUS_LIVE");
                E4_STATUS_LOCKDOWN = UtilityMethods.GetLocalizedString("E4_STATUS_LOCKDOWN");

                // Ends the demo-scene case, so its four strings are never loaded alongside the
                // Redux labels.
                break;
            // In this scene the sixteen Redux editor labels are loaded, and the E4_ strings keep
            // whatever value they already had.
            case "5-MenuScreenRedux":
                REDUX_PLACE = UtilityMethods.GetLocalizedString("REDUX_PLACE");
                REDUX_REMOVE = UtilityMethods.GetLocalizedString("REDUX_REMOVE");
                REDUX_CHANGE = UtilityMethods.GetLocalizedString("REDUX_CHANGE");
                REDUX_CLOSELOOP = UtilityMethods.GetLocalizedString("REDUX_CLOSELOOP");
                REDUX_OPENLOOP = UtilityMethods.GetLocalizedString("REDUX_OPENLOOP");
                REDUX_TILE = UtilityMethods.GetLocalizedString("REDUX_TILE");
                REDUX_PREVIOUSTILE = UtilityMethods.GetLocalizedString("REDUX_PREVIOUSTILE");
                REDUX_WAYPOINT = UtilityMethods.GetLocalizedString("REDUX_WAYPOINT");
                REDUX_LASTWAYPOINT = UtilityMethods.GetLocalizedString("REDUX_LASTWAYPOINT");
                REDUX_TREASURE = UtilityMethods.GetLocalizedString("REDUX_TREASURE");
                REDUX_POTION = UtilityMethods.GetLocalizedString("REDUX_POTION");
                REDUX_STORY = UtilityMethods.GetLocalizedString("REDUX_STORY");
                REDUX_PATROL = UtilityMethods.GetLocalizedString("REDUX_PATROL");
                REDUX_CREATURE = UtilityMethods.GetLocalizedString("REDUX_CREATURE");
                REDUX_MUSIC = UtilityMethods.GetLocalizedString("REDUX_MUSIC");
                REDUX_WELCOME = UtilityMethods.GetLocalizedString("REDUX_WELCOME");
                // Ends the menu-scene case; together with the case above, these are the only
                // scene-dependent lookups in the method.
                break;
        }
    }
		
}
