/*
 * Gathers the game's tuning numbers, asset names, colors and run-time switches into one class that
 * has no methods. Each const is fixed at compile time and copied into every place that reads it,
 * so changing one means rebuilding the code that uses it. Each public static field starts at a
 * default, and any code may reassign it while the game runs. A few statics carry passing state
 * between callers, such as the current and previous actor value affecter, and every reader sees
 * whatever was written last. Some statics are initialized from earlier ones, and C# runs static
 * initializers in file order, so their order matters.
 */
using Microsoft.Xna.Framework;

namespace Tactics {
    /// <summary>
    /// The class is not declared static, so it can be instantiated, but every member is static or
    /// const and an instance holds no state of its own.
    /// </summary>
    public class Globals {
        /// <summary>
        /// The mixed-case static bools from here on are run-time switches. Each keeps its initial
        /// value until some code assigns it, and nothing in this class saves or reloads them.
        /// </summary>
        public static bool refreshDataOnWindowFocus = true;
        /// <summary>
        /// Data refresh on window focus starts on and texture refresh starts off; the two are set
        /// independently, so turning one on or off leaves the other as it is.
        /// </summary>
        public static bool refreshTexOnWindowFocus = false;
        public static bool showHPBars = true;
        public static bool tradeMode = false;
        /// <summary>
        /// Kept apart from the const ITEM_BUY_PRICE_MULTIPLIER, which is also 1. Only this one can
        /// change at run time, and while it stays at 1 it leaves any value it multiplies as it was.
        /// </summary>
        public static float buyPriceMult = 1f;
        public static bool highlightAllItems = false;
        public static bool highlightAllActors = false;
        /// <summary>
        /// Starts at 1, a third of CAMERA_DEFAULT_SCALE (3). forcedScreenScale further down starts
        /// at -1, outside the positive range that both of these use.
        /// </summary>
        public static float screenScale = 1f;
        public static bool realtimeMode = true;
        public static bool realtimeAIEngageStartsCombatMode = true;
        /// <summary>
        /// This run-time flag and the const ENABLE_COMBAT_MODE share a name and both start true,
        /// but they are separate members. Only this one can be switched off while the game runs;
        /// the const stays true until a rebuild.
        /// </summary>
        public static bool enableCombatMode = true;
        /// <summary>
        /// The PLATFORMER_ consts further down are fixed at compile time. This flag can change at
        /// run time, but the gravity, jump and air-speed values that share its prefix cannot.
        /// </summary>
        public static bool platformerMode = false;
        public static bool drawTooltips = true;
        public static bool drawDamageNumbers = true;
        public static bool drawDebugMessages = true;
        public static bool enableDeathTimers = true;
        public static bool canSaveOutsidePort = true;
        public static bool unlockAllClasses = false;

        /// <summary>
        /// GAME_NAME and GAME_EXE_NAME hold the same text at present but are separate constants, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public const string GAME_NAME = "Kingsvein";

        public const string GAME_EXE_NAME = "Kingsvein";

        /// <summary>
        /// The integer GAME_VERSION and GAME_VERSION_STRING are not derived from one another;
        /// raising one does not update the other, so both must be edited together to stay in step.
        /// </summary>
        public const int GAME_VERSION = 1;

        public const string GAME_VERSION_STRING = "v1.1";

        public const string COPYRIGHT_STRING = "Copyright 2024 Robin Castell";

        public const int STEAM_APPID = 0;

        public const string STEAM_MODDING_GUIDE_URL = "https://modding-guide.example/guide";

        /// <summary>
        /// ENABLE_STEAM is a compile-time switch. steamAPIInit further down is a separate run-time
        /// flag that starts false, so the value of this const says nothing about the value of
        /// steamAPIInit.
        /// </summary>
        public const bool ENABLE_STEAM = true;

        public const bool SHOW_TITLE_FX = true;

        public const bool ENABLE_MODS_WINDOW = true;

        public const bool ENABLE_MODS_MENU = true;

        public const bool ENABLE_MOUSE_CONTROL = true;

        public const bool ENABLE_TACTICS_INTERFACE = true;

        public const bool ENABLE_GAMEPAD_BINDINGS = true;

        public const int MAX_DRAWORDERS = 30000;

        /// <summary>
        /// Named like the run-time flags but declared const, so unlike them it cannot be toggled
        /// while the game runs.
        /// </summary>
        public const bool RoguelikeMode = false;

        /// <summary>
        /// Gravity (26) is over twice the jump power (10), and air speed is 2.5; all three are
        /// consts, so testing new values means recompiling.
        /// </summary>
        public const float PLATFORMER_FALL_GRAVITY = 26f;

        public const float PLATFORMER_JUMP_POWER = 10f;

        public const float PLATFORMER_AIR_SPEED = 2.5f;

        /// <summary>
        /// A static string rather than a const, so the palette file name can be replaced at run
        /// time, and any code that reads it afterwards sees the new name.
        /// </summary>
        public static string paletteFile = "palettes";

        public static bool bigHeadMode = false;

        public static bool steamAPIInit = false;

        /// <summary>
        /// The previous* fields form one group: an affecter, caster and target strings, and two
        /// outcome bools. Being static, only one set exists for the whole program, and each write
        /// replaces whatever an earlier caller left there.
        /// </summary>
        public static ActorValueAffecter previousAvAffecter;

        /// <summary>
        /// Reference-type statics without an initializer, such as these strings and
        /// pressurePlateDownReactor, start as null until code assigns them, unlike the string
        /// consts, which always hold text. Readers must allow for null before the first assignment.
        /// </summary>
        public static string previousAvAffecterCaster;

        public static string previousAvAffecterTarget;

        public static bool previousAVAffecterHit = false;

        public static bool previousAVAffecterChanceYes = false;

        /// <summary>
        /// Like the previous* group, a single shared slot: a new assignment overwrites the last one
        /// for every reader. evaluatingAvAffecter below is a separate bool that starts false.
        /// </summary>
        public static ActorValueAffecter currentAvAffecter;

        /// <summary>
        /// Initialized from TileCoord.NegativeOne when the class initializes; as a plain static it
        /// then keeps whatever value code last wrote.
        /// </summary>
        public static TileCoord currentActionTaskTC = TileCoord.NegativeOne;

        public static float tilesDistanceFromCaster = 0f;

        public static bool evaluatingAvAffecter = false;

        public static float currentlySpawningPowerLevel = 0f;

        public static string pressurePlateDownReactor;

        /// <summary>
        /// Starts at -1 while screenScale starts at 1 and every scale const in this class is
        /// positive, so its starting value sits apart from any scale the class defines.
        /// </summary>
        public static float forcedScreenScale = -1f;

        public static bool enableButtonCursor = false;

        public static bool funmode = false;

        public static bool debugMode = false;

        public static bool enableErrorMessages = true;

        /// <summary>
        /// playerBonusMove, enemyStatsMultiplier and enemySpawnPowerMod start equal to their NORMAL
        /// tier consts (0, 1 and 0), and playerXPMultiplier starts at 1 like the const
        /// XP_MULTIPLIER. They are separate fields, so changing a const does not change their
        /// starting values.
        /// </summary>
        public static float playerXPMultiplier = 1f;

        public static float playerBonusMove = 0f;

        public static float enemyStatsMultiplier = 1f;

        public static float enemySpawnPowerMod = 0f;

        /// <summary>
        /// ruinModeOn and timedHitsMode are run-time flags; RUIN_TOUCH_MULT (1.34) and
        /// TIMED_HITS_TIME_LEEWAY (0.28), whose names match theirs, are consts.
        /// </summary>
        public static bool ruinModeOn = false;

        public static bool timedHitsMode = false;

        /// <summary>
        /// An int starting at 2. No constant in this class names its possible values, so its range
        /// is set only by the code that reads it.
        /// </summary>
        public static int travelDifficulty = 2;

        /// <summary>
        /// AIPlan_ratingThresholdMod and AIMaxTimePerTurnMod start at 0, matching the NORMAL_AI
        /// tier consts. The two speedup mods that follow also start at 0 but have no tier consts in
        /// this class.
        /// </summary>
        public static float AIPlan_ratingThresholdMod = 0f;

        public static float AIMaxTimePerTurnMod = 0f;

        public static float AIMaxTimePerTurnSpeedupMod = 0f;

        public static float AIMaxTimePerTurnSpeedupMod2 = 0f;

        /// <summary>
        /// Starts at 1; multiplied into BASE_DIALOG_SPEED (58) it would leave that rate as 58.
        /// </summary>
        public static float dialogSpeedMult = 1f;

        public static float cursorScale = 2f;

        /// <summary>
        /// The accessibility and visual switches from here on start at their defaults on every run,
        /// and nothing in this class stores or restores them between sessions.
        /// </summary>
        public static bool IntenseVisualEffectsEnabled = true;

        public static bool ColorblindAdjustments = false;

        public static bool RetroVisualsMode = false;

        public static bool PauseOnLossOfFocus = true;

        public static bool DyslexicFontMode = false;

        public static bool prioritizeKeyboardControls = false;

        public static bool unlockedExtrasThisSession = false;

        public static bool extraRacesUnlocked = false;

        public static bool extraOptionsUnlocked = false;

        /// <summary>
        /// 0.3 is shorter than TIME_TO_PREVENT_END_TURN_FROM_REPEAT_USE (0.4) and
        /// TIME_TO_HOLD_SPACEBAR_TO_END_TURN_EARLY (0.8), so it is the briefest of these three
        /// timing windows.
        /// </summary>
        public static float controls_multiPressMaximumTime = 0.3f;

        /// <summary>
        /// Starts at 8, the same number as CAMERA_DEFAULT_TRACKING_SPEED, but the two are separate,
        /// so changing the const leaves this default alone.
        /// </summary>
        public static float cameraSpeed_combat = 8f;

        /// <summary>
        /// Window, fullscreen and desired resolutions all start at 800 × 600, a 4:3 size inside the
        /// 300 minimum and the 2048 maximum defined further down. Each axis and mode has its own
        /// field, so they can drift apart once code assigns them.
        /// </summary>
        public static int windowResolutionX = 800;

        public static int windowResolutionY = 600;

        public static bool windowMaximized = false;

        public static bool windowShouldMaximizeASAP = false;

        public static int fullscreenResolutionX = 800;

        public static int fullscreenResolutionY = 600;

        public static int desiredWResolutionX = 800;

        public static int desiredWResolutionY = 600;

        public static int desiredFResolutionX = 800;

        public static int desiredFResolutionY = 600;

        public static bool desiredFullscreen = false;

        /// <summary>
        /// XNA's Reach graphics profile limits textures to 2048 pixels a side, the same number as
        /// MAX_RESOLUTION_WIDTH_REACH_PROFILE and MAX_RESOLUTION_HEIGHT_REACH_PROFILE; this flag
        /// starts false.
        /// </summary>
        public static bool usingHiDefProfile = false;

        /// <summary>
        /// The default, UPDATE_RANGE_IN_TILE_DISTANCE_SQUARED, is 30 squared, the same 30 as
        /// MAX_TILE_RANGE_TO_UPDATE_NONCOMBAT_ITEM_ACTTIMERS.
        /// </summary>
        public static int maxRangeActorUpdate = UPDATE_RANGE_IN_TILE_DISTANCE_SQUARED;

        /// <summary>
        /// Stored squared so it can be compared with a squared tile distance without taking a
        /// square root. As a static copy of the const it can be changed at run time while
        /// UPDATE_RANGE_IN_TILE_DISTANCE_SQUARED stays 900; referencing a const is safe whatever
        /// the field order.
        /// </summary>
        public const float REALTIME_PLAYER_ANIM_SPEED_MULT = 1f;

        public const float REALTIME_PLAYER_BUSYTIMER_CLEAR_FASTER_MULT = 0f;

        public const float REALTIME_ENEMY_MOVE_SPEED_MULT = 1f;

        public const float REALTIME_ENEMY_ANIM_SPEED_MULT = 1f;

        public const bool REALTIME_AUTOCAST_ABILS = false;

        public const bool REALTIME_HIDE_ALLIES = false;

        /// <summary>
        /// Six stat tiers run 0.4, 0.8, 1, 1.2, 1.6 and 1.8. Applied as factors to a stat of 50
        /// they give 20, 40, 50, 60, 80 and 90. The steps are uneven: 0.4 between the lowest two
        /// and between hard and harder, 0.2 elsewhere.
        /// </summary>
        public const float ENEMY_STATS_MULTIPLIER_EASIEST_MODE = 0.4f;

        public const float ENEMY_STATS_MULTIPLIER_EASY_MODE = 0.8f;

        public const float ENEMY_STATS_MULTIPLIER_NORMAL_MODE = 1f;

        public const float ENEMY_STATS_MULTIPLIER_HARD_MODE = 1.2f;

        public const float ENEMY_STATS_MULTIPLIER_HARDER_MODE = 1.6f;

        public const float ENEMY_STATS_MULTIPLIER_HARDEST_MODE = 1.8f;

        /// <summary>
        /// The AI tiers have five levels, with no HARDER entry like the stat tiers. Added to
        /// AI_DEFAULT_PLAN_RATING_THRESHOLD (350), these mods would give thresholds from 150 at the
        /// easiest to 1150 at the hardest.
        /// </summary>
        public const float AI_PLAN_RATING_THRESHOLD_MOD_EASIEST_AI = -200f;

        public const float AI_PLAN_RATING_THRESHOLD_MOD_EASY_AI = -100f;

        public const float AI_PLAN_RATING_THRESHOLD_MOD_NORMAL_AI = 0f;

        public const float AI_PLAN_RATING_THRESHOLD_MOD_HARD_AI = 300f;

        public const float AI_PLAN_RATING_THRESHOLD_MOD_HARDEST_AI = 800f;

        /// <summary>
        /// Added to AI_MAX_TIME_PER_TURN (8.5), these five mods would give 2.5, 5.5, 8.5, 12.5 and
        /// 18.5, all below the 36 of AI_FORCE_END_TURN_AFTER_THIS_LONG.
        /// </summary>
        public const float AI_MAX_TIME_PER_TURN_MOD_EASIEST_AI = -6f;

        public const float AI_MAX_TIME_PER_TURN_MOD_EASY_AI = -3f;

        public const float AI_MAX_TIME_PER_TURN_MOD_NORMAL_AI = 0f;

        public const float AI_MAX_TIME_PER_TURN_MOD_HARD_AI = 4f;

        public const float AI_MAX_TIME_PER_TURN_MOD_HARDEST_AI = 10f;

        /// <summary>
        /// Only the easiest tier is nonzero here, at 1; the other five are all 0, the value
        /// playerBonusMove starts at.
        /// </summary>
        public const float PLAYER_MOVE_BONUS_EASIEST_MODE = 1f;

        public const float PLAYER_MOVE_BONUS_EASY_MODE = 0f;

        public const float PLAYER_MOVE_BONUS_NORMAL_MODE = 0f;

        public const float PLAYER_MOVE_BONUS_HARD_MODE = 0f;

        public const float PLAYER_MOVE_BONUS_HARDER_MODE = 0f;

        public const float PLAYER_MOVE_BONUS_HARDEST_MODE = 0f;

        /// <summary>
        /// Spawn mods run 10, 10, 0, 0, 0, 10 from easiest to hardest: the two easiest tiers and
        /// the hardest share 10, and the middle three share 0.
        /// </summary>
        public const float ENEMY_SPAWNMOD_EASIEST_MODE = 10f;

        public const float ENEMY_SPAWNMOD_EASY_MODE = 10f;

        public const float ENEMY_SPAWNMOD_NORMAL_MODE = 0f;

        public const float ENEMY_SPAWNMOD_HARD_MODE = 0f;

        public const float ENEMY_SPAWNMOD_HARDER_MODE = 0f;

        public const float ENEMY_SPAWNMOD_HARDEST_MODE = 10f;

        public const bool ENEMY_STATS_MULTIPLIER_AFFECT_DEFENSE = false;

        public const bool ENABLE_EXPLORATION_DIFFICULTY = false;

        public const int PIXELS_PER_TILE_HEIGHT = 1;

        /// <summary>
        /// Height thresholds: 9 blocks line of effect, a lower 6 blocks projectiles, and a
        /// difference of 9 blocks either way; all sit well below the 94 cap.
        /// </summary>
        public const int HEIGHT_TO_BLOCK_LOE = 9;

        public const int HEIGHT_TO_BLOCK_PROJECTILE_LOE = 6;

        public const int HEIGHT_DIFFERENCE_TO_BLOCK_LOE_EITHER_DIRECTION = 9;

        /// <summary>
        /// HEIGHT_DIFFERENCE_TO_AFFECT_TERRAIN_DEPTH, 99 in the depth block, is larger than this 94
        /// cap.
        /// </summary>
        public const int MAX_HEIGHT_ALLOWED = 94;

        /// <summary>
        /// Twenty-one separate achievement switches follow, thirteen true and eight false. The
        /// class count for one of them, NUMBER_OF_CLASSES_TO_GET_ACHIEVEMENT, is a float (16)
        /// defined further down.
        /// </summary>
        public const bool ACHIEVEMENT_PARTY_6MEMBERS = false;

        public const bool ACHIEVEMENT_CRAFT_ANYTHING = true;

        public const bool ACHIEVEMENT_EQUIP_FULLKIT = false;

        public const bool ACHIEVEMENT_JOURNAL_50PERCENT = true;

        public const bool ACHIEVEMENT_JOURNAL_300ENTRIES = false;

        public const bool ACHIEVEMENT_DIG_FINDITEM = false;

        public const bool ACHIEVEMENT_ITEM_AUGMENT = true;

        public const bool ACHIEVEMENT_CLASS_ALLABILITIES = true;

        public const bool ACHIEVEMENT_CLASS_ALLUNLOCKED = true;

        public const bool ACHIEVEMENT_WIN_ANYDIFFICULTY = true;

        public const bool ACHIEVEMENT_DEFEAT_SM_FLEET = false;

        public const bool ACHIEVEMENT_DEFEAT_MERCHANT_FLEET = false;

        public const bool ACHIEVEMENT_DEFEAT_BATTLE_FLEET = false;

        public const bool ACHIEVEMENT_DEFEAT_ELITE_FLEET = false;

        public const bool ACHIEVEMENT_ACTORFALL = true;

        public const bool ACHIEVEMENT_4KOS_1TURN = true;

        public const bool ACHIEVEMENT_KILL_4WISPS = true;

        public const bool ACHIEVEMENT_KILL_CASTELLAN = true;

        public const bool ACHIEVEMENT_KILL_PRINCE = true;

        public const bool ACHIEVEMENT_KILL_ANMYRA = true;

        public const bool ACHIEVEMENT_KILL_UNDERSCARAB = true;

        public const bool DEFAULT_FRAME_LIMITER_ON = true;

        /// <summary>
        /// The default camera scale is 3 and the UI border scale 2, while screenScale starts at 1;
        /// none of these is computed from another.
        /// </summary>
        public const float CAMERA_DEFAULT_SCALE = 3f;

        public const int UI_BORDERS_DEFAULT_SCALE = 2;

        public const bool ENABLE_TINT_APPLY_TO_UI = true;

        public const float CAMERA_DEFAULT_TRACKING_SPEED = 8f;

        /// <summary>
        /// Both axes share the same limits, so anything from 300 × 300 up to 2048 × 2048 is in
        /// range on each side.
        /// </summary>
        public const int MIN_RESOLUTION_WIDTH = 300;

        public const int MIN_RESOLUTION_HEIGHT = 300;

        public const int MAX_RESOLUTION_WIDTH_REACH_PROFILE = 2048;

        public const int MAX_RESOLUTION_HEIGHT_REACH_PROFILE = 2048;

        /// <summary>
        /// The three height thresholds rise 410, 801, 960; the starting 600-pixel height lies
        /// between the lowest two.
        /// </summary>
        public const int RESOLUTION_HEIGHT_TO_INCREASE_SCALE = 960;

        public const int RESOLUTION_HEIGHT_TO_DECREASE_SCALE = 410;

        public const int RESOLUTION_HEIGHT_TO_INCREASE_SCALE_BY_50PERCENT = 801;

        /// <summary>
        /// The reflect amplitude 0.0014 is about a seventh of the normal 0.01 (0.01 / 0.0014 ≈
        /// 7.1).
        /// </summary>
        public const float SCREEN_WAVE_DEFAULT_SPEED = 0.2f;

        public const float SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE = 0.01f;

        public const float SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE_REFLECT = 0.0014f;

        public const float DEFAULT_WORLDTINT_FADE_SPEED = 10f;

        public const float DEFAULT_WORLDTINT_DURATION = 0.2f;

        /// <summary>
        /// The darkness fade speed (30) is three times the world-tint fade speed (10).
        /// </summary>
        public const float DEFAULT_DARK_FADE_SPEED = 30f;

        public const bool ENABLE_KRYPTON_LIGHTING = true;

        public const bool KRYPTON_LIGHT_ILLUMINATED_SHADOWTYPE = true;

        public const int KRYPTON_LIGHT_SIZE_MULT = 100;

        public const float KRYPTON_TILE_SHADOW_OPACITY = 1f;

        public const float KRYPTON_BLURRINESS = 0f;

        /// <summary>
        /// The 19-tile distance here is wider than the 14-tile fog reveal range defined further
        /// down.
        /// </summary>
        public const float KRYPTON_IGNORE_ALL_HULLS_THIS_MANY_TILES_AWAY = 19f;

        public const bool KRYPTON_USE_SIMPLE_HULLS = true;

        public const bool KRYPTON_ACTOR_HULLS = false;

        public const float KRYPTON_ACTOR_SHADOW_OPACITY = 1f;

        public const bool ENABLE_TACTICS_LIGHTING = true;

        /// <summary>
        /// On the 0–1 color scale, 0.45 is about 115 of 255 per channel.
        /// </summary>
        public const float SKY_LIGHT_MINIMUM_RGB = 0.45f;

        public const bool STORE_SPACES_IN_GLOBALVARS_AS_SPECIAL_CHAR = true;

        /// <summary>
        /// The six save names are all distinct strings; two are capitalized (Autosave, Quicksave)
        /// and the rest begin lowercase.
        /// </summary>
        public const string SAVENAME_AUTOSAVE = "Autosave";

        public const string SAVENAME_QUICKSAVE = "Quicksave";

        public const string SAVENAME_NEWGAME = "newGame";

        public const string SAVENAME_CURRENT = "current";

        public const string SAVENAME_MAINMENU = "mainMenu";

        public const string SAVENAME_BACKUP = "backup";

        public const string STATNAME_TIME_TO_ACT = "actTime";

        /// <summary>
        /// PLAYER_FACTION and ALWAYS_ADD_THIS_ACTORID_TO_LANDING_PARTY hold the same text but are
        /// independent constants, so changing one does not change the other.
        /// </summary>
        public const string PLAYER_FACTION = "player";

        /// <summary>
        /// STARS_ICON and DIALOG_OPTION_SYMBOL are both an asterisk yet separate, so either can
        /// change alone.
        /// </summary>
        public const string STARS_ICON = "*";

        public const string DIALOG_OPTION_SYMBOL = "*";

        /// <summary>
        /// A single space, not an empty string.
        /// </summary>
        public const string DIALOG_OPTION_APPEND_AT_END = " ";

        public const string BASE_WALL = "c_wallset1";

        public const string BASE_GROUND = "c_dirt1";

        public const string REPLACABLE_SOLID_WALL = "c_wallset2";

        public const string ZONE_NAME_OVERWORLD = "eral";

        public const bool OVERWORLD_USES_WORLD_WRAP = true;

        /// <summary>
        /// The days key begins with the whole text of the plain key, so any lookup by prefix would
        /// match both; earnedXP and earnedXPTotal below overlap the same way.
        /// </summary>
        public const string GLOBALVAR_NAME_WORLDTIME_SINCE_LAST_VISIT_TO_ZONE = "lastVisit";

        public const string GLOBALVAR_NAME_WORLDTIME_SINCE_LAST_VISIT_TO_ZONE_DAYS = "lastVisit_days";

        public const string GLOBALVAR_NAME_ESCORT_SPAWNDATA_ID = "playerEscort";

        public const string GLOBALVAR_NAME_MAP_PERCENT_PAID = "mapPercentPaid";

        public const string GLOBALVAR_NAME_XP_EARNED = "earnedXP";

        public const string GLOBALVAR_NAME_XP_EARNED_TOTAL = "earnedXPTotal";

        public const string GLOBALVAR_NAME_CASH_EARNED_TOTAL = "earnedCashTotal";

        public const string GLOBALVAR_NAME_XP_SHARE = "XPShare";

        public const string GLOBALVAR_DIALOGNODE_SEEN_PREFIX = "D_";

        /// <summary>
        /// This key and the two after it are names of global variables, while
        /// ENABLE_FORMATION_PHASE further down is a separate compile-time bool; nothing here links
        /// the string key to the const.
        /// </summary>
        public const string GLOBALVAR_NAME_KEEP_WEAPONS_UNSHEATHED = "alwaysKeepWeaponsUnsheathed";

        public const string GLOBALVAR_NAME_ENABLE_FORMATION_PHASE = "enableFormationPhase";

        public const string GLOBALVAR_NAME_ENABLE_ENEMY_TEAM_RANDOM_ACT_TIMERS = "enableEnemyRandomActTimers";

        public const string BARRACKS_ZONE_NAME = "zTown_barracks1";

        public const string DEFAULT_BOARDING_ZONE_NAME = "bz_boat";

        /// <summary>
        /// These TileCoord fields are static but not readonly, so despite their all-caps names any
        /// code can assign new coordinates to them, and every later reader sees the change.
        /// </summary>
        public static TileCoord DEFAULT_RECRUIT_SPAWN_TC = new TileCoord(5, 5);

        public static TileCoord DISMISS_PUT_ITEMS_TC = new TileCoord(35, 26);

        public const string WARP_JUMP_ANIMATION_NAME = "jump_gate";

        public const string SUPPORT_ABILITY_THAT_ALLOWS_MOVING_ITEMS_IN_COMBAT_WITHOUT_USING_AN_ACTION = "heavyBandolier";

        public const string SUPPORT_ABILITY_THAT_ALLOWS_RIDER_TO_MOVE_ITEMS_IN_COMBAT_WITHOUT_USING_AN_ACTION = "";

        public const string SUPPORT_ABILITY_THAT_ALLOWS_CHANGING_SKILLS_IN_COMBAT = "adaptability";

        public const string SUPPORT_ABILITY_THAT_ALLOWS_VIEWING_ENEMY_ABILITIES = "abilityScanner";

        public const string SUPPORT_ABILITY_THAT_ALLOWS_VIEWING_ENEMY_DETECTAOE = "";

        public const string ACTOR_VALUE_THAT_ALLOWS_VIEWING_ENEMY_DETECTAOE = "u_stealthsense";

        public const string SUPPORT_ABILITY_THAT_ALLOWS_INCREASED_ITEM_INTERACTION_RANGE = "c_gateHand";

        public const string ALWAYS_ADD_THIS_ACTORID_TO_LANDING_PARTY = "player";

        public const string TERM_TO_CALL_ENTIRE_PARTY_UPPERCASE = "PARTY";

        public const string TERM_TO_CALL_ENTIRE_PARTY_LOWERCASE = "Party";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_COMBAT_START = "tEnterCombat";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_COMBAT_END = "tExitCombat";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_ZONE_ENTRY = "tEnterZone";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_ZONE_EXIT = "tExitZone";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_GAME_LOAD = "tLoadGame";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_NEW_DAY = "tNewDay";

        public const string GLOBAL_TRIGGER_TO_EXECUTE_ON_KILL = "tKill";

        /// <summary>
        /// Screenshake on harmful hits is off, yet its magnitude (1) and duration (0.1) stay
        /// defined beside it.
        /// </summary>
        public const bool HARMFUL_HIT_SCREENSHAKE = false;

        public const float HARMFUL_HIT_SCREENSHAKE_MAG = 1f;

        public const float HARMFUL_HIT_SCREENSHAKE_TIME = 0.1f;

        /// <summary>
        /// One flicker on-off cycle takes 0.15 + 0.07 = 0.22.
        /// </summary>
        public const float FLICKER_ON_ANIM_TIME = 0.15f;

        public const float FLICKER_OFF_ANIM_TIME = 0.07f;

        public const float BASE_DIALOG_SPEED = 58f;

        public const float BASE_DIALOG_PAUSE_MULT = 5f;

        /// <summary>
        /// The per-item-affecter step of 0.1 is twice the per-action step of 0.05.
        /// </summary>
        public const float REALTIME_TIME_PER_ACTION = 0.05f;

        public const float REALTIME_TIME_PER_ITEM_AFFECTER = 0.1f;

        public const bool ENABLE_USE_ANIMATION = true;

        public const string USE_ANIMATION = "c_interact";

        public const bool ENABLE_GET_ANIMATION = true;

        public const string GET_ANIMATION = "c_interact_lean";

        public const float SHEATHE_WEAPONS_FOR_GET_ANIMATION_DURATION = 1.3f;

        public const bool USE_ATTEMPTS_ITEM_COMBINATION = true;

        /// <summary>
        /// The slow tooltip delay (0.25) is 0.1 longer than the normal 0.15.
        /// </summary>
        public const float TIME_BEFORE_SHOWING_TOOLTIP = 0.15f;

        public const float TIME_BEFORE_SHOWING_TOOLTIP_SLOW = 0.25f;

        /// <summary>
        /// Holding to end a turn takes 0.8, twice the 0.4 guard against repeat use.
        /// </summary>
        public const float TIME_TO_HOLD_SPACEBAR_TO_END_TURN_EARLY = 0.8f;

        public const float TIME_TO_PREVENT_END_TURN_FROM_REPEAT_USE = 0.4f;

        public const float DEFAULT_LOADING_FADE_SPEED = 2.5f;

        public const float HELPGEM_FADE_SPEED = 0.4f;

        public const float GAME_OVER_FADE_SPEED = 0.3f;

        public const bool DARKNESS_PREVENTS_ENEMY_DETECTION = false;

        public const bool ENABLE_DELAYED_CHARGE_ACTIONS_ON_ENEMIES_IN_TRAVEL_MODE = false;

        /// <summary>
        /// The standard speed 4.5 is under the 7 limit in
        /// MAX_MOVESPEED_TO_USE_PLAYER_NONBOAT_USE_SPECIAL_NON_MOVEMENT_MOVE_SYSTEM, and falling at
        /// 16 is over three times as fast.
        /// </summary>
        public const float PLAYER_STANDARD_MOVEMENT_SPEED = 4.5f;

        public const float ACTOR_FALLING_SPEED = 16f;

        public const float MOVE_COST_MOVEMENT_SPEED_MULT = 0.7f;

        public const bool ENABLE_FLEETS = false;

        public const bool PLAYER_ONLY_ACTORTYPES_THAT_CAN_USE_EQUIPMENT_CAN_APPLY_PLAYERPUSHEDINTO = false;

        public const bool PLAYER_NONBOAT_USE_SPECIAL_NON_MOVEMENT_MOVE_SYSTEM = true;

        public const float MAX_MOVESPEED_TO_USE_PLAYER_NONBOAT_USE_SPECIAL_NON_MOVEMENT_MOVE_SYSTEM = 7f;

        /// <summary>
        /// Kept squared for comparison with squared lengths; the plain threshold is about 1.389,
        /// the square root of 1.93.
        /// </summary>
        public const float SPECIAL_MOVE_CORNER_ASSIST_LENGTH_SQUARED_THRESHOLD = 1.93f;

        /// <summary>
        /// A radius of 0.4374 gives a diameter of 0.8748, just under one unit.
        /// </summary>
        public const float PLAYER_SPECIAL_MOVE_COLLISION_RADIUS = 0.4374f;

        public const bool PLAYER_CAN_MOVE_DIAGONALLY = true;

        public const bool PLAYER_GRIDFREE_MIDMOVEMENT_CONTROL = true;

        public const bool PLAYER_EXTEND_MOVEMENT_INPUTS_TO_SMOOTH_MOTION = true;

        public const bool PLAYER_CORNER_TURN_MOVEMENT_ASSIST = false;

        public const bool PLAYER_CAN_ENTER_PORTS_BY_MOVING_INTO_THEM = true;

        /// <summary>
        /// Travel-mode actors snap to the grid when still, while the non-boat player snaps to
        /// pixels instead, since the grid snap for that case is off.
        /// </summary>
        public const bool ACTOR_SNAP_TO_GRID_WHEN_NOT_MOVING_IN_TRAVEL_MODE = true;

        public const bool PLAYER_NONBOAT_ACTOR_SNAP_TO_GRID_WHEN_NOT_MOVING = false;

        public const bool PLAYER_NONBOAT_ACTOR_SNAP_TO_PIXEL_WHEN_NOT_MOVING = true;

        public const bool PLAYER_BOAT_KEEPS_MOVING_AUTOMATICALLY_UNLESS_STOPPED = false;

        public const float PLAYER_TIME_TO_DO_SOMETHING_AGAINST_WALL = 0.32f;

        public const string PLAYER_ACTION_WHEN_BUMPING_AN_ENEMY = "";

        public const string PLAYER_ACTION_WHEN_BUMPING_AN_ENEMY_WHILE_ON_AN_ENEMY = "";

        public const string PLAYER_ANIM_WHEN_MOVING_OFF_AN_ENEMY = "";

        public const float TAP_TO_LOOK_TIME = 0.01f;

        public const float FALL_DAMAGE_PER_DIST = 2f;

        public const float FALL_DAMAGE_BASE = 1f;

        /// <summary>
        /// MAX_PARTY_SIZE (6) is one more than EXPECTED_PARTY_SIZE (5) further down; partySizeMod
        /// is the name of a global variable, not a number.
        /// </summary>
        public const int MAX_PARTY_SIZE = 6;

        public const string MAX_PARTY_SIZE_MOD_GLOBALVAR_NAME = "partySizeMod";

        /// <summary>
        /// Sweeping a full circle at 2 degrees per step takes 360 / 2 = 180 steps, each reaching
        /// out to 14 tiles.
        /// </summary>
        public const int MAX_TILE_RANGE_TO_REVEAL_FOG = 14;

        public const int PLAYER_ANGLE_PER_REVEAL_FOG_DEGREES = 2;

        /// <summary>
        /// A base of 4 plus 2 per rank reaches 10 at rank 3.
        /// </summary>
        public const int MAX_TILE_RANGE_OF_STEALTHSENSE = 4;

        public const int MAX_TILE_RANGE_OF_STEALTHSENSE_PER_RANK = 2;

        public const int MAX_TILE_RANGE_OF_DIALOG = 9;

        public const int MAX_TILE_RANGE_MOUNT = 1;

        public const bool ENABLE_ACTOR_GATE_INVENTORY = false;

        public const float DISTANCE_ACTIONS_ATTRACT_ATTENTION = 12f;

        public const bool CAN_REACH_DISTANT_ITEMS_NEAR_ENEMIES = false;

        /// <summary>
        /// The 2-tile distance at which enemies do not block reach is smaller than the 5-tile
        /// distance at which they do.
        /// </summary>
        public const float DISTANCE_ENEMIES_DONT_BLOCK_ITEM_REACH_FROM_PLAYER = 2f;

        public const float DISTANCE_ENEMIES_BLOCK_ITEM_REACH = 5f;

        /// <summary>
        /// Equals half of OVERWORLD_SIZE_X and OVERWORLD_SIZE_Y (800 × 500) but is a literal, not
        /// computed from them, so resizing the overworld leaves it where it is.
        /// </summary>
        public static TileCoord overworldCenterTC = new TileCoord(400, 250);

        /// <summary>
        /// Static, not const, despite its all-caps name, so it can change at run time.
        /// </summary>
        public static bool USE_NOTCHES_FOR_RANKS = false;

        /// <summary>
        /// One action (30 ticks) costs as much as three tile moves (10 each), and the minimum per
        /// tile equals the normal 10.
        /// </summary>
        public const float TICKS_PER_TILE_MOVEMENT_IN_TRAVEL_MODE = 10f;

        public const float TICKS_PER_ACTION_IN_TRAVEL_MODE = 30f;

        public const float MIN_TICKS_PER_TILE_MOVEMENT_IN_TRAVEL_MODE = 10f;

        public const float TICKS_PER_INCREMENT_IN_REALTIME_TRAVEL_MODE = 1f;

        /// <summary>
        /// Per tile, MP recovers at half the HP rate: ten tiles would give 5 HP and 2.5 MP. In real
        /// time both recover at the same 0.8.
        /// </summary>
        public const float HP_HEALED_PER_TILE_MOVEMENT_IN_TRAVEL_MODE = 0.5f;

        public const float MP_HEALED_PER_TILE_MOVEMENT_IN_TRAVEL_MODE = 0.25f;

        public const float HP_HEALED_PER_REALTIME = 0.8f;

        public const float MP_HEALED_PER_REALTIME = 0.8f;

        public const string GLOBAL_TRIGGER_CALLED_EVERY_OVERWORLD_TILE_MOVEMENT = "tOverworldEveryTile";

        /// <summary>
        /// The combat radius (14) equals the fog reveal range, and the ally-killed detection radius
        /// (7) is half of it.
        /// </summary>
        public const int RADIUS_OF_COMBAT_AREA = 14;

        public const bool CREATE_COMBAT_LIMITS_ON_COMBAT_START = true;

        public const int RADIUS_OF_ALLY_KILLED_DETECTION = 7;

        public const int MIN_DISTANCE_OF_HOSTILES_FOR_RESTING = 15;

        public const int MIN_DISTANCE_OF_HARMFUL_ATS_FOR_RESTING = 8;

        public const bool CAN_ABANDON_ALLIES = false;

        /// <summary>
        /// The travel distance, 26, is far larger than the combat distance, 3.
        /// </summary>
        public const int DISTANCE_TO_ABANDON_INCAPPED_ALLIES_WHEN_LEAVING_ZONE_TRAVEL = 26;

        public const int DISTANCE_TO_ABANDON_INCAPPED_ALLIES_WHEN_LEAVING_ZONE_COMBAT = 3;

        public const float TICS_UNTIL_HELPGEM_RECHARGES = 9999f;

        public const string HELPGEM_ZONE = "zCathedral2";

        public const float HELPGEM_X = 23f;

        public const float HELPGEM_Y = 50f;

        /// <summary>
        /// At 0.14 per power level with a multiplier of 1, a power level of 100 would cost 14.
        /// </summary>
        public const float EXTRA_POWER_LEVEL_FOR_BEING_A_BOAT = 30f;

        public const float SPAWN_DESIRED_POWERLEVEL_MOD = 80f;

        public const float BRIBE_COST_PER_POWER_LEVEL = 0.14f;

        public const float BRIBE_COST_MULT = 1f;

        public const float MINIMUM_VALUE_OF_INVENTORY_TO_TRADE_WITH_AUTO_NPCS = 30f;

        public const bool CAN_ATTRACT_NONHOSTILE_ATTENTION_IN_PEACEFUL_ZONE = false;

        public const float DAYS_BEFORE_RESPAWNING_HIRES = 1f;

        public const bool DISABLE_COLLISIONS_IN_OVERWORLD_BOAT_ZONES = true;

        public const int LOCATION_ITEM_ID_SEARCH_RANGE = 0;

        public const float LOCATION_DISCOVERY_RANGE = 99f;

        public const float LOCATION_DISCOVERY_RANGE_PORT_BONUS = 4f;

        public const bool LOCATION_DISCOVERY_DIALOG = false;

        public const bool AUTOSAVE_ON_ENTERING_LOCATION = false;

        public const float PLAYER_FLEET_INVISIBILITY_AFTER_FLEEING_COMBAT_DURATION = 16f;

        public const bool CREW_TAKES_UP_CARGO_SPACE = false;

        public const float PERCENT_MAP_THAT_COUNTS_AS_COMPLETELY_EXPLORED = 0.94f;

        public const bool ENABLE_COMBAT_MODE = true;

        /// <summary>
        /// ENABLE_FORMATION_PHASE is on but ENABLE_FORMATION_PHASE_DURING_BOARDING is off, so
        /// boarding has its own switch.
        /// </summary>
        public const bool ENABLE_FORMATION_PHASE = true;

        public const bool ENABLE_FORMATION_PHASE_DURING_BOARDING = false;

        public const bool ENABLE_ADJACENT_TILES_FORMATION_AREA_AROUND_LAST_TEAM_MEMBER = true;

        /// <summary>
        /// In cutscene mode the speedup button value is 3, against 1 otherwise.
        /// </summary>
        public const float TIME_SPEED_MOD_SPEEDUP_BTN = 1f;

        public const float TIME_SPEED_MOD_SPEEDUP_BTN_CUTSCENEMODE = 3f;

        /// <summary>
        /// Both are bytes (0–255). In C#, adding bytes yields an int, so a sum of three channels,
        /// up to 765, can be compared with 200 without wrapping.
        /// </summary>
        public const byte MAX_RGB_TOTAL_TO_COUNT_AS_DARK = 200;

        public const byte DARKNESS_RGB_LEEWAY = 20;

        public const bool ITCHY_NEGATES_GUARD = true;

        public const bool ENABLE_FACING_ROT_IN_COMBAT = false;

        public const bool ENABLE_COMBAT_TUTORIAL = true;

        public const bool DISPEL_CANCELS_CASTING = false;

        public const bool ENABLE_ENEMY_SELF_INFLICTED_MORALE_PENALTY = false;

        public const bool BLIND_REDUCES_MAX_RANGES_TO_1 = true;

        public const bool MOUNTED_REDUCES_MAX_MOVE_TO_1 = true;

        public const bool SHOW_DYING_STATUS = false;

        public const bool SHOW_DYING_STATUS_WHILE_HOLDING_SHOW_TOOLTIPS = true;

        public const bool SHOW_DYING_STATUS_ONLY_FOR_ALLIES = false;

        public const bool REVIVE_RESETS_ACT_TIMER_TO_0 = true;

        /// <summary>
        /// As probabilities, 0.2 is one in five and 0.05 one in twenty.
        /// </summary>
        public const float ACTOR_TIME_TO_BLEED_OUT = 91f;

        public const float CHANCE_FOR_PARTY_ACTOR_TO_AVOID_DEATH = 0.2f;

        public const float CHANCE_FOR_PARTY_ACTOR_TO_SELF_REVIVE = 0.05f;

        public const float BONUS_TIME_FROM_NOT_ACTING_MULT = 0f;

        public const float BONUS_TIME_FROM_NOT_MOVING_MULT = 0f;

        public const int BONUS_TIME_FROM_INITIATING_COMBAT = 0;

        /// <summary>
        /// Enemy min and max are both 15, so any pick between them is 15. Boarding enemies get 4 to
        /// 8, and boat enemies a fixed 8.
        /// </summary>
        public const int BONUS_TIME_FOR_PLAYER_TEAM = 30;

        public const int BONUS_TIME_FOR_ENEMY_TEAM_MIN = 15;

        public const int BONUS_TIME_FOR_ENEMY_TEAM_MAX = 15;

        public const bool BONUS_TIME_FOR_PLAYER_TEAM_IN_ORDER = false;

        public const bool CAN_REORDER_TURN_ORDER_OF_PLAYER_TEAM_IN_FORMATION_PHASE = false;

        public const bool CAN_SWAP_TURN_TO_CONTROLLABLE_ALLIES_DURING_COMBAT = true;

        public const bool ENEMIES_ALL_GET_TURNS_TOGETHER = true;

        public const int BONUS_TIME_FOR_BOARDINGMODE_PLAYER_TEAM = 20;

        public const int BONUS_TIME_FOR_BOARDINGMODE_ENEMY_TEAM_MIN = 4;

        public const int BONUS_TIME_FOR_BOARDINGMODE_ENEMY_TEAM_MAX = 8;

        public const int BONUS_TIME_FOR_PLAYER_TEAM_BOAT = 20;

        public const int BONUS_TIME_FOR_ENEMY_TEAM_BOAT = 8;

        public const bool SHOW_TIMES_ON_TURN_ORDER = false;

        /// <summary>
        /// Dividing a stored act time of 90 by 30 shows 3. The divisor also equals
        /// TICKS_PER_ACTION_IN_TRAVEL_MODE, though neither is defined from the other.
        /// </summary>
        public const float DIVIDE_UI_ACT_TIMES_BY_THIS = 30f;

        /// <summary>
        /// Evasion factors fall from front to back: 1, 0.7, 0.5, 0.3, 0.1, and 0 when
        /// incapacitated. Multiplied into an evasion of 40 they give 40, 28, 20, 12, 4 and 0.
        /// </summary>
        public const float EVASION_MULTIPLIER_FRONT = 1f;

        public const float EVASION_MULTIPLIER_SIDE_FRONT = 0.7f;

        public const float EVASION_MULTIPLIER_SIDE = 0.5f;

        public const float EVASION_MULTIPLIER_SIDE_BACK = 0.3f;

        public const float EVASION_MULTIPLIER_BACK = 0.1f;

        public const float EVASION_MULTIPLIER_INCAP = 0f;

        public const float EVASION_PER_SHIELD_SKILL = 5f;

        public const bool USE_ROLL_AVERAGING = false;

        public const int MORALE_BONUS_POWER_MULT = 0;

        public const int MORALE_BONUS_DEFENSE_MULT = 0;

        /// <summary>
        /// Both XP multipliers are 1, so at their defaults they leave XP as it is.
        /// </summary>
        public const float XP_MULTIPLIER = 1f;

        public const float XP_MULTIPLIER_ENEMY_POWER_LEVEL = 1f;

        /// <summary>
        /// Fleeing enemies, crewless boats and negotiated peace each keep 0.9 of the XP, while
        /// fleeing boats keep only 0.05.
        /// </summary>
        public const float XP_MULTIPLIER_FOR_FLEEING_ENEMIES = 0.9f;

        public const float XP_MULTIPLIER_FOR_FLEEING_BOATS = 0.05f;

        public const float XP_MULTIPLIER_FOR_CREWLESS_BOATS = 0.9f;

        public const float XP_MULTIPLIER_FOR_NEGOTIATING_PEACE = 0.9f;

        public const float XP_MULT_DEDUCTED_FOR_EACH_PARTY_MEMBER = 0f;

        /// <summary>
        /// At 0.01 per previous kill, a linear cut would reach the 0.5 floor after 50 kills; the
        /// boat value, 0.75, would pass it on the first.
        /// </summary>
        public const float XP_REDUCTION_PER_PREVIOUS_KILL_OF_ACTORTYPE = 0.01f;

        public const float XP_REDUCTION_PER_PREVIOUS_KILL_OF_BOAT_NONDIEWHENCREWLESS_ACTORTYPE = 0.75f;

        public const float XP_MIN_PERCENT_AFTER_REDUCTION = 0.5f;

        public const int EXPECTED_PARTY_SIZE = 5;

        public const float SHARED_XP_PERCENTAGE = 0.03f;

        /// <summary>
        /// With 25 percent of true max HP, a 40-point maximum gives 10, while the flat threshold is
        /// 1.
        /// </summary>
        public const float THRESHOLD_OF_HP_THAT_IS_CRITICAL_HP = 1f;

        public const float PERCENT_OF_TRUEMAXHP_THAT_IS_CRITICAL_HP = 0.25f;

        /// <summary>
        /// Combat and push movement share speed 6; the fast and slow multipliers would make that 12
        /// and 1.2.
        /// </summary>
        public const float COMBAT_MOVEMENT_SPEED = 6f;

        public const float PUSH_MOVEMENT_SPEED = 6f;

        public const float FAST_ACTION_MOVEMENT_SPEED_MULT = 2f;

        public const float SLOW_ACTION_MOVEMENT_SPEED_MULT = 0.2f;

        public const float RUIN_TOUCH_MULT = 1.34f;

        /// <summary>
        /// A multiplier of 1 and a mod of 0 leave weapon power unchanged.
        /// </summary>
        public const float WEAPON_POWER_MULT = 1f;

        public const float WEAPON_POWER_MOD = 0f;

        /// <summary>
        /// Push damage per tile is 1 into an obstacle, and 2 and 3 for the two bleed levels.
        /// </summary>
        public const float HP_DAMAGE_PER_TILE_PUSHED_INTO_OBSTACLE = 1f;

        public const bool ALSO_DAMAGE_TILE_PUSHED_INTO = true;

        public const float HP_DAMAGE_PER_TILE_PUSHED_FROM_BLEED1 = 2f;

        public const float HP_DAMAGE_PER_TILE_PUSHED_FROM_BLEED2 = 3f;

        public const bool CAN_FLEE_COMBAT = false;

        /// <summary>
        /// Both flee distances are 99, while CAN_FLEE_COMBAT is false.
        /// </summary>
        public const int PLAYER_TILE_DISTANCE_REQUIRED_TO_FLEE = 99;

        public const int AI_TILE_DISTANCE_REQUIRED_TO_FLEE = 99;

        public const int TILE_DISTANCE_TO_ADD_ACTOR_TO_COMBAT = 10;

        public const int NUMBER_OF_INACTIVE_ROUNDS_REQUIRED_TO_END_COMBAT = 8;

        public const float DURATION_OF_AUTO_DIALOG_MORALE_BOOST = 65f;

        public const bool PLAYER_FLAGSHIP_DESTROYED_CAUSES_GAME_OVER = false;

        public const float DEAD_FLAGSHIP_AI_POWER_MULT = 0.5f;

        /// <summary>
        /// Max HP loss is flat: the multiplier is 0 and the mod 3, with half of max as the floor. A
        /// 40-point maximum would go 37, 34, 31 and so on, and stop at 20.
        /// </summary>
        public const bool LOSE_MAX_HP_ON_FIRST_KO = true;

        public const bool NONPLAYERS_LOSE_MAX_HP_ON_KO = false;

        public const bool CAN_LOSE_MAX_HP_MULTIPLE_TIMES_PER_COMBAT = false;

        public const int CORPSE_LOOT_REMAINING_GLOW_WHEN_CARRYING_THIS_MUCH_VALUE = 30;

        public const float MAX_HP_LOST_PER_DEATH_MULT = 0f;

        public const float MAX_HP_LOST_PER_DEATH_MOD = 3f;

        public const float LEAST_MAX_HP_PERCENT_POSSIBLE = 0.5f;

        public const bool ONLY_RESTORE_MAX_HP_IF_STAYING_AT_BARRACKS = false;

        public const bool KILL_WEAK_CREW_ON_SHIP_DEATH = false;

        public const float TIMED_HITS_TIME_LEEWAY = 0.28f;

        public const bool CANT_DRAW_ROOFS_DURING_COMBAT = true;

        public const bool PUSHED_ITEMS_CAN_DEAL_DAMAGE = true;

        public const bool AUTO_OPEN_PLAYER_BAG_INVENTORY_WHEN_HOLDING_ITEM = false;

        public const bool AUTO_OPEN_NONPLAYER_BAG_INVENTORY_WHEN_HOLDING_ITEM = true;

        public const bool AUTO_OPEN_NONPLAYER_BAG_INVENTORY_WHEN_CURSOR_IS_NEAR_LEFT_SIDE_OF_SCREEN = true;

        public const bool AUTO_OPEN_NONPLAYER_BAG_INVENTORY_WHEN_BUTTONCURSOR = true;

        public const bool AUTO_OPEN_PLAYER_BAG_WITH_NONPLAYER_BAGS = true;

        public const bool OPEN_INVENTORY_WHEN_HOLDING_ITEM_OVER_ACTOR = false;

        public const bool TRYING_TO_USE_ITEM_CAN_CHANGE_PLAYER_ACTOR = false;

        public const bool AUTO_OPEN_SIDESTASH_WHEN_CURSOR_IS_NEAR_LEFT_SIDE_OF_SCREEN = true;

        public const bool ENABLE_SIDE_INVENTORY_WITH_BUTTONCURSOR = true;

        public const bool ENABLE_ACTOR_CONTAINER_UI = false;

        public const bool INCAPPED_ACTORS_DISAPPEAR_WHEN_LOOTED_IN_TRAVEL_MODE = true;

        /// <summary>
        /// For an item worth 100, these factors give 20 to sell, 100 to buy and 50 to replace.
        /// </summary>
        public const float ITEM_SELL_PRICE_MULTIPLIER = 0.2f;

        public const float ITEM_BUY_PRICE_MULTIPLIER = 1f;

        public const float ITEM_REPLACE_PRICE_MULTIPLIER = 0.5f;

        public const float BROKEN_WEAPON_POWER = -99f;

        public const int DEFAULT_NUMBER_OF_ENHANCEMENT_SLOTS_WEAPON = 1;

        public const int DEFAULT_NUMBER_OF_ENHANCEMENT_SLOTS_ARMOR = 2;

        public const float WEIGHT_THRESHOLD_TO_TRIGGER_PRESSURE_PLATE = 10f;

        /// <summary>
        /// The weight and volume caps differ: 300 to push, 99 to pick up, 100 to bury or stash, 99
        /// in an actor's inventory and 9999 on a boat.
        /// </summary>
        public const float MAX_PUSHABLE_WEIGHT = 300f;

        public const float MAX_PICKUP_WEIGHT = 99f;

        public const float MAX_BURY_VOLUME = 100f;

        public const float STASH_MAX_VOLUME = 100f;

        public const int MAX_ITEMS_IN_ONE_TILE = 20;

        public const float ACTOR_INVENTORY_MAX_VOLUME = 99f;

        public const float ACTOR_BOAT_INVENTORY_MAX_VOLUME = 9999f;

        public const bool ENABLE_ITEM_HIGHLIGHTS = true;

        public const float ITEM_MOVEMENT_SPEED_MULT = 10f;

        public const float DELAY_AFTER_ITEM_MOVE_REACTION = 0.9f;

        public const float ITEM_GRID_SNAP_DISTANCE = 0.01f;

        /// <summary>
        /// The item stacking depth mod, -0.0008, equals
        /// DEPTH_IF_TERRAIN_ABOVE_UPWARD_TERRAIN_HEIGHT, and the actor stacking offset (-2) is half
        /// the item one (-4).
        /// </summary>
        public const float ITEM_STACKING_DRAWPT_Y_MOD = -4f;

        public const float ITEM_STACKING_DEPTH_MOD = -0.0008f;

        public const float ACTOR_STACKING_DRAWPT_Y_MOD = -2f;

        /// <summary>
        /// Throw speed runs from 18 down to a floor of 10, and spin from 1222 down to 0.
        /// </summary>
        public const float ITEM_BASE_THROW_FX_SPEED = 18f;

        public const float ITEM_MIN_THROW_FX_SPEED = 10f;

        public const float ITEM_BASE_THROW_FX_ROTVELOC = 1222f;

        public const float ITEM_MIN_THROW_FX_ROTVELOC = 0f;

        public const float ITEM_THROW_WEIGHT_PER_DISTANCE_PENALTY = 6f;

        public const float ITEM_MAX_ACTTIMER_TO_SHOW = 200f;

        /// <summary>
        /// The overworld is 800 × 500, or 400,000 tiles. At CHANCE_TO_SPAWN_OVERWORLD_LOOT_PER_TILE
        /// of 7.5e-6, one roll per tile would average 3 spawns across the whole map.
        /// </summary>
        public const int OVERWORLD_SIZE_X = 800;

        public const int OVERWORLD_SIZE_Y = 500;

        public const float ITEM_TRADEGOOD_PRICE_MULT_PER_DISTANCE = 0.002f;

        public const float ITEM_TRADEGOOD_PRICE_MULT_PER_DISTANCE_PER_DISTANCE = 7E-06f;

        public const float ITEM_TRADEGOOD_PRICE_MOD_PER_DISTANCE = 0.12f;

        public const float ITEM_TRADEGOOD_NONPORT_SELL_PENALTY_MULT = 0.5f;

        public const float TRADEGOOD_RESTOCK_RATE = 5f;

        public const float TRADEGOOD_MAXIMUM_STOCK_BASE = 5500f;

        public const float WEALTH_DECAY_PER_TIME = 0f;

        public const float WEALTH_DECAY_MIN_LEVEL = 40f;

        public const bool ENABLE_LOCATION_MARKET_RATE = true;

        /// <summary>
        /// Selling 1000 worth of goods at -0.001 each would lower the market rate by 1, inside the
        /// 50 to 120 span.
        /// </summary>
        public const float MARKET_RATE_CHANGE_PER_VALUE_SOLD = -0.001f;

        public const float MARKET_RATE_MINIMUM = 50f;

        public const float MARKET_RATE_MAXIMUM = 120f;

        /// <summary>
        /// Daily recovery (0.5) is larger than the daily decrease (0.3).
        /// </summary>
        public const float MARKET_RATE_RECOVERY_PER_DAY_BASE = 0.5f;

        public const float MARKET_RATE_DECREASE_PER_DAY_BASE = 0.3f;

        public const float MARKET_RATE_CHANGE_PER_DAY_PER_NEARBY_ALLIED_PORT = 0.5f;

        public const float MARKET_RATE_CHANGE_SPREAD_DISTANCE = 120f;

        public const float MARKET_RATE_CHANGE_PER_INVESTED_GP = 0.002f;

        public const float FACTION_CHANGE_PER_GP_INVESTED = 0.004f;

        /// <summary>
        /// Wealth gain per gold halves at each band: 0.002, then 0.001 above 70, then 0.0005 above
        /// 90. So 1000 gold gives 2, 1 or 0.5.
        /// </summary>
        public const float WEALTH_CHANGE_PER_GP_INVESTED = 0.002f;

        public const float WEALTH_CHANGE_PER_GP_INVESTED_ABOVE_70 = 0.001f;

        public const float WEALTH_CHANGE_PER_GP_INVESTED_ABOVE_90 = 0.0005f;

        /// <summary>
        /// Per visit a merchant fleet invests 1500 and a battle fleet half that, 750; the elite
        /// figure of 1000 is named as a bonus.
        /// </summary>
        public const int NPC_MERCHANT_GP_INVESTMENT_PER_VISIT = 1500;

        public const int NPC_BATTLE_GP_INVESTMENT_PER_VISIT = 750;

        public const int NPC_ELITE_BONUS_GP_INVESTMENT_PER_VISIT = 1000;

        public const bool NPC_INVESTMENT_AFFECTS_WEALTH = false;

        /// <summary>
        /// Ports at 60 wealth reach both 3 quests and 2 crew hires; 4 quests need 90, and the 999
        /// for 3 hires lies far above the others.
        /// </summary>
        public const float PORT_WEALTH_THRESHOLD_FOR_3_QUESTS = 60f;

        public const float PORT_WEALTH_THRESHOLD_FOR_4_QUESTS = 90f;

        public const float PORT_WEALTH_THRESHOLD_FOR_2_CREW_HIRES = 60f;

        public const float PORT_WEALTH_THRESHOLD_FOR_3_CREW_HIRES = 999f;

        public const bool ENABLE_SAVE_MODE_OPTIONS = false;

        public const bool ENABLE_XP = true;

        public const bool DISABLE_LOOK = false;

        public const bool DISABLE_JOURNAL = false;

        public const bool JOURNAL_IS_FOR_HELP_ONLY = false;

        public const bool REQUIRE_FLEET_TO_USE_STASH = false;

        public const bool ENABLE_ABORT_MISSION_BUTTON = false;

        public const string ON_A_MISSION_GLOBALVAR = "onAMission";

        public const string CANT_ESCAPE_GLOBALVAR = "cantEscape";

        public const string CANT_AUTOSAVE_GLOBALVAR = "cantAutosave";

        public const string DONT_AUTOSAVE_AFTER_COMBAT_GLOBALVAR = "dontAutosaveAfterCombat";

        public const string CAN_SAVE_REGARDLESS_OF_HARDCORE_MODE_GLOBALVAR = "ignoreHardcore";

        public const bool OVERSEER_MODE_CAN_USE_UI = false;

        public const bool CAN_GET_MANDATORY_SETPIECES_TWICE_IN_A_ROW = false;

        public const bool TILES_CAN_REACT_INTO_BLOCKWALKING_TERRAIN_IF_OCCUPIED = true;

        public const bool MERCHANTS_EQUIP_SOLD_ITEMS = false;

        public const bool ENABLE_CHARGEN = true;

        public const bool USE_MAIN_PLAYER_ACTOR = true;

        public const bool ALLOW_RACE_CHANGE_IN_CHARGEN = true;

        public const bool AUTOMATICALLY_RETURN_MISSING_ACTORS_IN_TRAVEL_MODE = true;

        public const bool TWO_PHASE_CHARGEN = true;

        public const bool STUDY_ADDS_JOURNAL_ENTRIES = false;

        public const bool STATS_INCREASE_USING_STARS = true;

        /// <summary>
        /// At 300 XP per star, the 54 to 84 starting XP range lies below a single star.
        /// </summary>
        public const float EARN_STAR_EVERY_THIS_MUCH_XP = 300f;

        public const bool DEFEATING_ENEMIES_WHILE_BOARDING_GRANTS_XP = true;

        /// <summary>
        /// 9 slots in 3 rows gives 3 per row.
        /// </summary>
        public const int HUMANOID_INVENTORY_CAPACITY = 9;

        public const int HUMANOID_INVENTORY_ROWS = 3;

        public const bool ALWAYS_ADD_ACTORTYPE_EXTRA_HURTBOXES_TO_MOVEMENT_AOE = false;

        public const int STARTING_XP_MIN = 54;

        public const int STARTING_XP_MAX = 84;

        public const int TIRED_AFFECTS_XP_AT_WHAT_VALUE_OR_GREATER = 99;

        /// <summary>
        /// Tiredness at 99 or more applies a 0.5 XP factor.
        /// </summary>
        public const float TIRED_XP_MULT = 0.5f;

        public const int XP_AWARDED_FOR_COMPLETING_JOURNAL_GOAL = 50;

        public const bool CLASS_UNLOCKS_REQUIRE_EITHER_FREQ_OR_STAT_REQS = false;

        public const bool CONVERT_PURCHASED_CRAFT_KIT_INTO_GLOBALVAR = false;

        public const bool CAN_BUY_EQUIPPED_ITEMS = false;

        public const bool SEND_PURCHASED_ITEMS_TO_STASH = true;

        /// <summary>
        /// Squared form of MAX_TILE_RANGE_TO_UPDATE_NONCOMBAT_ITEM_ACTTIMERS: it must stay 30 × 30
        /// for the two to describe one range, yet neither is computed from the other, so both need
        /// editing together.
        /// </summary>
        public const int UPDATE_RANGE_IN_TILE_DISTANCE_SQUARED = 900;

        public const int MAX_TILE_RANGE_TO_UPDATE_NONCOMBAT_ITEM_ACTTIMERS = 30;

        public const float LOE_ACTOR_SIZE_RADIUS = 0.2f;

        public const int DEFAULT_NEW_ZONE_SIZE = 50;

        public const bool PLAYER_CANT_ACT_WHEN_MOUNTED = false;

        public const bool PLAYER_CANT_BE_DETECTED_WHEN_MOUNTED = false;

        public const bool ACTORS_CAN_BE_PUSHED_INTO_OCCUPIED_ACTORFALL_TILES = false;

        public const bool CANT_GAME_OVER_IN_PEACEFUL_ZONE = true;

        /// <summary>
        /// GAME_OVER_RETURNS_TO_MAIN_MENU is true and GAME_OVER_LOADS_MOST_RECENT_SAVE false, while
        /// GAME_OVER_RETURNS_TO_ZONE still names a zone.
        /// </summary>
        public const bool GAME_OVER_RETURNS_TO_MAIN_MENU = true;

        public const bool GAME_OVER_LOADS_MOST_RECENT_SAVE = false;

        public const string GAME_OVER_RETURNS_TO_ZONE = "zTown1";

        public const bool ENABLE_FOLLOW_STANDBY_ALLIES = false;

        public const bool ALLIES_IGNORE_OBSTACLES_WHEN_FOLLOWING = true;

        public const bool ALLIES_RIDE_WITH_PLAYER_ON_MOUNTS = true;

        public const bool AUTOKILL_INCAPPED_HOSTILES_IN_TRAVEL_MODE = false;

        public const bool INCAPPED_ACTORS_CAN_CHANGE_ACTORTYPE_VIA_REACTIONS = false;

        /// <summary>
        /// A float, not an int like most counts here; comparing an int count with it promotes the
        /// count to float, and 16 is exact in float.
        /// </summary>
        public const float NUMBER_OF_CLASSES_TO_GET_ACHIEVEMENT = 16f;

        public const bool ASSIGN_GLOBALVAR_FOR_EACH_DIALOGNODE_SEEN = true;

        public const bool MANDATORY_SETPIECE_PREVENTS_CENTERPIECE = true;

        public const bool SHOW_PATHING_FOR_NORMAL_ACTORS = true;

        public const bool ALWAYS_ALLOW_MANUAL_PATHING_FOR_NORMAL_ACTORS = false;

        public const bool ALLOW_MANUAL_PATHING_FOR_NORMAL_ACTORS_WHEN_HOLDING_TAB = true;

        public const bool ACTORS_SHEATHE_WEAPONS_IN_PEACEFUL_ZONES_ONLY = false;

        /// <summary>
        /// Vector2 is a struct, so readers get a copy, while code that writes to a component of
        /// this static field changes the one shared value.
        /// </summary>
        public static Vector2 BED_OFFSET_FROM_DEFAULT_BARRACKS_POS = new Vector2(-1f, 0f);

        public const int MAX_BOATS_PER_FLEET = 9;

        /// <summary>
        /// A quarter of cargo is salvaged, and captured ships lose 2 max HP.
        /// </summary>
        public const float PERCENT_OF_CARGO_SALVAGED = 0.25f;

        public const float CAPTURED_SHIPS_MAXHP_PENALTY = -2f;

        /// <summary>
        /// Cartographer pay rises from 100 to 250 per percent, with a threshold of 30 between them;
        /// a full map also pays a 25000 bonus and 1000 fame.
        /// </summary>
        public const int MONEY_EARNED_PER_PERCENT_MAP_CARTOGRAPHER_EARLY = 100;

        public const int MONEY_EARNED_PER_PERCENT_MAP_CARTOGRAPHER_THRESHOLD = 30;

        public const int MONEY_EARNED_PER_PERCENT_MAP_CARTOGRAPHER_LATER = 250;

        public const int MONEY_EARNED_MAP_COMPLETION_BONUS = 25000;

        public const int FAME_MAP_COMPLETION_BONUS = 1000;

        /// <summary>
        /// Quest destinations reach 350 at most, and fame reductions begin at a distance of 70.
        /// </summary>
        public const int MAX_QUEST_DESTINATION_DISTANCE = 350;

        public const int MAX_QUEST_DESTINATION_DISTANCE_REDUCE_FAME_THRESHOLD = 70;

        public const float MONEY_PAID_LETTER_DELIVERY_BASE = 50f;

        public const float MONEY_PAID_CARGO_DELIVERY_BASE = 600f;

        public const float MONEY_PAID_PER_DISTANCE_LETTER_DELIVERY = 1.5f;

        public const float MONEY_PAID_PER_DELIVERY_CARGO_VALUE = 1.4f;

        public const float MONEY_PAID_PER_DELIVERY_CARGO_VALUE_RAND = 0.1f;

        public const int MONEY_PAID_DEFEAT_PIRATES_BASE = 3500;

        public const int MONEY_PAID_DEFEAT_SM_BASE = 500;

        /// <summary>
        /// The slay base is negative: at 25 per power level, a target at level 20 would pay -100 +
        /// 500 = 400, and a level of 4 or less would pay 0 or less.
        /// </summary>
        public const int MONEY_PAID_SLAY_BASE = -100;

        public const int MONEY_PAID_SLAY_POWERLEVEL_MULT = 25;

        /// <summary>
        /// For den levels 1 and 2, 50 + 450 per level gives 500 and 950; level 3 has its own flat
        /// 3000.
        /// </summary>
        public const int MONEY_PAID_CLEAR_MONSTERDEN_BASE = 50;

        public const int MONEY_PAID_CLEAR_MONSTERDEN_PER_DEN_LEVEL = 450;

        public const int MONEY_PAID_CLEAR_MONSTERDEN_FOR_LEVEL3_DEN = 3000;

        public const int COMBAT_FAME_REQ_FOR_LEVEL_2_MONSTERDENS = 80;

        public const int COMBAT_FAME_REQ_FOR_LEVEL_3_MONSTERDENS = 699;

        /// <summary>
        /// The salvage quest wait (33) is eleven times the monster den wait (3).
        /// </summary>
        public const float WORLDTIME_DELAY_BEFORE_ALLOWING_ANOTHER_MONSTERDEN_QUEST = 3f;

        public const bool ENABLE_SALVAGE_QUEST = true;

        public const int MONEY_PAID_CLEAR_SALVAGE_BASE = 1250;

        /// <summary>
        /// At 0.8 per tile on a 1250 base, a 200-tile salvage would pay 1250 + 160 = 1410.
        /// </summary>
        public const float MONEY_PAID_CLEAR_SALVAGE_PER_DISTANCE_TILES = 0.8f;

        public const int MIN_TILE_DISTANCE_FROM_ZONE_EDGE_FOR_SALVAGE_TC = 40;

        public const int MIN_TILE_DISTANCE_FROM_CENTRAL_POINT_FOR_SALVAGE_TC = 60;

        public const int MIN_TILE_DISTANCE_FROM_PORT_OF_ORIGIN_FOR_SALVAGE_TC = 40;

        /// <summary>
        /// A check of 6 tiles either way in x and 4 in y would cover 13 × 9 = 117 tiles, and the
        /// minimum of 9 land tiles is under a tenth of that.
        /// </summary>
        public const int TILE_DISTANCE_TO_CHECK_FOR_LAND_FOR_SALVAGE_TC_X = 6;

        public const int TILE_DISTANCE_TO_CHECK_FOR_LAND_FOR_SALVAGE_TC_Y = 4;

        public const int MINIMUM_NEARBY_LAND_TILES_SALVAGE_TC = 9;

        public const float WORLDTIME_DELAY_BEFORE_ALLOWING_ANOTHER_SALVAGE_QUEST = 33f;

        public const float EXPLORE_FAME_REQUIRED_BEFORE_ALLOWING_SALVAGE_QUEST = 200f;

        /// <summary>
        /// Static and mutable like the other TileCoord fields; it lies inside the 800 × 500
        /// overworld.
        /// </summary>
        public static TileCoord SALVAGE_TC_CENTRAL_POINT = new TileCoord(320, 262);

        /// <summary>
        /// Rising from 200 by 2 at a time reaches the 600 cap after 200 increments.
        /// </summary>
        public const int PORT_GOAL_SEARCH_DISTANCE = 200;

        public const int PORT_GOAL_SEARCH_DISTANCE_INCREASE_PER_DAY = 2;

        public const int PORT_GOAL_SEARCH_DISTANCE_MAX = 600;

        public const float CHANCE_TO_DOCK_AT_CAPITAL = 0.25f;

        /// <summary>
        /// Favor spans -99 to 99 at most. A base of 20 plus 10 per rank would reach 100 at rank 8,
        /// past the 99 cap and before MAX_ROYAL_RANK of 9.
        /// </summary>
        public const float MINIMUM_FAVOR = -99f;

        public const float MAXIMUM_FAVOR_BASE = 20f;

        public const float MAXIMUM_FAVOR_INCREASE_PER_RANK = 10f;

        public const float MAXIMUM_FAVOR_CAP = 99f;

        public const bool SHOW_FAME_CHANGES = false;

        public const float FAVOR_INCREASE_MULT_AT_MAX_RANK = 2f;

        public const float FAVOR_INCREASE_MULT_AT_MAX_RANK_DONATE = 1.5f;

        public const float MAX_ROYAL_RANK = 9f;

        public const float FAME_INCREASE_CREWMORALE_MULT = 0.05f;

        public const int EXPLORE_FAME_BASE_LOCATION_DISCOVERY = 0;

        public const int EXPLORE_FAME_GROVE_DISCOVERY_MOD = 5;

        public const int EXPLORE_FAME_DEN_DISCOVERY_MOD = 1;

        public const float EXPLORE_FAME_PER_MONEY_EARNED_VIA_CARTOGRAPHER = 0.005f;

        /// <summary>
        /// Player-faction favor per gold invested is ±0.0002, so 5000 gold moves favor by 1 each
        /// way; a donation (0.001) gives five times as much per gold.
        /// </summary>
        public const float PLAYER_FACTION_FAVOR_PER_GOLD_INVESTED = 0.0002f;

        public const float PLAYER_OPPOSING_FACTION_FAVOR_PER_GOLD_INVESTED = -0.0002f;

        public const float TRADE_FAME_PER_GOLD_INVESTED = 0.002f;

        public const float PIRACY_FAME_PER_GOLD_INVESTED = -0.0001f;

        /// <summary>
        /// MINMAX_FAVOR_BOUND (50) is about half the ±99 favor span.
        /// </summary>
        public const float MINMAX_FAVOR_BOUND = 50f;

        public const float FACTION_FAVOR_PER_GOLD_DONATED = 0.001f;

        public const float TRADE_FAME_PER_GOLD_DONATED = 0.001f;

        public const float PIRACY_FAME_PER_GOLD_DONATED = -0.001f;

        /// <summary>
        /// Trade fame per gold earned drops as trade fame rises: 0.05 below 200, 0.01 below 600, then
        /// 0.0075. 200 gold at the first rate gives 10 fame.
        /// </summary>
        public const float TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_EARLY = 0.05f;

        public const float TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_EARLY_THRESHOLD = 200f;

        public const float TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_MED = 0.01f;

        public const float TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_MED_THRESHOLD = 600f;

        public const float TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT = 0.0075f;

        /// <summary>
        /// The favor threshold for lower food prices, 999, lies outside the -99 to 99 span; the
        /// rank threshold of 4 is a separate number.
        /// </summary>
        public const float FAVOR_THRESHOLD_INCREASE_FOOD_PRICE = -10f;

        public const float FAVOR_THRESHOLD_DECREASE_FOOD_PRICE = 999f;

        public const float RANK_THRESHOLD_DECREASE_FOOD_PRICE = 4f;

        /// <summary>
        /// As favor falls, the fleet threshold (-30) is reached before the port threshold (-40).
        /// </summary>
        public const float FAVOR_THRESHOLD_FLEETS_ATTACK = -30f;

        public const float FAVOR_THRESHOLD_PORTS_HATE_YOU = -40f;

        /// <summary>
        /// Defeating a fleet costs -4 favor, four times the -1 for attacking, and the ally
        /// multiplier of 2 would make it -8.
        /// </summary>
        public const float FAVOR_ATTACK_FLEET_PENALTY = -1f;

        public const float FAVOR_DEFEAT_FLEET_PENALTY = -4f;

        public const float FAVOR_DEFEAT_ALLY_FLEET_MULT = 2f;

        public const float FAVOR_DEFEAT_ENEMY_FLEET_REWARD = 1f;

        public const float FAVOR_DEFEAT_ENEMY_BATTLE_FLEET_REWARD = 2f;

        public const float FAVOR_DEFEAT_ENEMY_ELITE_FLEET_REWARD_MOD = 1f;

        public const float FAVOR_DEFEAT_PIRATE_FLEET_ALLFACTION_REWARD = 1f;

        /// <summary>
        /// Of the fleet fame mods, battle (22) is well above faction (8) and merchant (6), and
        /// 0.035 per power level adds 3.5 at power 100.
        /// </summary>
        public const float COMBAT_FAME_DEFEAT_FLEET_ANY_BASE = 2f;

        public const float COMBAT_FAME_DEFEAT_FLEET_FACTION_MOD = 8f;

        public const float COMBAT_FAME_DEFEAT_MERCHANT_FLEET_MOD = 6f;

        public const float COMBAT_FAME_DEFEAT_BATTLE_FLEET_MOD = 22f;

        public const float COMBAT_FAME_DEFEAT_FLEET_POWERLEVEL_MULT = 0.035f;

        /// <summary>
        /// At 0.05 fame per combat XP, 200 XP gives 10 fame.
        /// </summary>
        public const float COMBAT_FAME_PER_COMBAT_XP_EARNED = 0.05f;

        public const float DAILY_CHANCE_TO_ALLOW_SPAWN_FACTION_FLEET = 0.7f;

        public const float FACTION_FLEETS_POWERLEVEL_MOD = -55f;

        public const float FACTION_FLEETS_DEFEATED_POWERLEVEL_MULT = 3f;

        public const float FACTION_FLEETS_TOTALWEALTH_POWERLEVEL_MULT = 0.035f;

        public const float FACTION_PLAYER_COMBATFAME_FLEETS_POWERLEVEL_MULT = 0.0075f;

        /// <summary>
        /// Elite fleets and the first pirate step both use 80; the second pirate step is 200.
        /// </summary>
        public const float SPAWN_ELITE_FLEETS_AT_THIS_MUCH_POWERLEVEL_PLUS_DAYS_PASSED = 80f;

        public const float SPAWN_MORE_PIRATE_FLEETS_AT_THIS_MUCH_DAYS_PASSED1 = 80f;

        public const float SPAWN_MORE_PIRATE_FLEETS_AT_THIS_MUCH_DAYS_PASSED2 = 200f;

        /// <summary>
        /// The daytime bounds 0.1 and 0.85 lie between 0 and 1, unlike the 24-unit day length.
        /// </summary>
        public const float WORLDTIME_DAYTIME_STARTS = 0.1f;

        public const float WORLDTIME_DAYTIME_ENDS = 0.85f;

        /// <summary>
        /// A week is 6 days, a month 30 (exactly five weeks) and a year 9 months, so a year is 270
        /// days, or 6480 time units at 24 per day.
        /// </summary>
        public const float WORLDTIME_DAY_LENGTH = 24f;

        public const float WORLDTIME_DAYS_PER_WEEK = 6f;

        public const float WORLDTIME_DAYS_PER_MONTH = 30f;

        public const float WORLDTIME_MONTHS_PER_YEAR = 9f;

        public const float WORLDTIME_PER_WAIT_BUTTON_PRESS = 0.3f;

        public const float WORLDTIME_WIND_CHANGE_BASE = 14f;

        public const float WORLDTIME_WIND_CHANGE_RANDOM = 2f;

        public const int DISTANCE_TO_CHECK_FOR_WINDBEACONS = 30;

        public const int DISTANCE_TO_CHECK_FOR_WEATHERBEACONS = 30;

        public const bool APPLY_DAY_STAT_BONUSES = false;

        public const float DEFAULT_NPC_CREWMORALE = 0.7f;

        /// <summary>
        /// Sailing-time morale factors grow stronger over the periods 4, 20 and 50: 0, then -0.045,
        /// -0.05 and -0.07.
        /// </summary>
        public const float CREWMORALE_SAILING_TIME0_MULT = 0f;

        public const float CREWMORALE_SAILING_TIME1_PERIOD = 4f;

        public const float CREWMORALE_SAILING_TIME1_MULT = -0.045f;

        public const float CREWMORALE_SAILING_TIME2_PERIOD = 20f;

        public const float CREWMORALE_SAILING_TIME2_MULT = -0.05f;

        public const float CREWMORALE_SAILING_TIME3_PERIOD = 50f;

        public const float CREWMORALE_SAILING_TIME3_MULT = -0.07f;

        /// <summary>
        /// Over the cargo limit the penalty is -0.5, and at the extreme amount of 2 it doubles to
        /// -1.
        /// </summary>
        public const float CREWMORALE_SAILING_OVER_CARGO_LIMIT = -0.5f;

        public const float EXTREMELY_OVER_CARGO_LIMIT_AMOUNT = 2f;

        public const float CREWMORALE_SAILING_WAY_OVER_CARGO_LIMIT = -1f;

        public const float DONT_APPLY_SAILINGTIME_PENALTY_BELOW_THIS_CREWMORALE = 10f;

        public const float CREWMORALE_HIGH_THRESHOLD = 90f;

        public const float CREWMORALE_HIGH_THRESHOLD_MULT = 0.5f;

        public const float CREWMORALE_NEW_HIRE_MOD_THRESHOLD = 70f;

        public const float CREWMORALE_NEW_HIRE_MOD = -1f;

        public const float CREWMORALE_KO_RECOVERY_MOD_THRESHOLD = 30f;

        public const float CREWMORALE_KO_RECOVERY_MOD = -0.1f;

        public const float CREWMORALE_COMBAT_DEMORALIZE_THRESHOLD = 20f;

        public const float CREWMORALE_NOFOOD_PENALTY_MULT = 0.6f;

        public const float CREWMORALE_NOFOOD_PENALTY_MOD = -2f;

        public const float CREWMORALE_WIN_FLEET_COMBAT_BONUS = 2f;

        public const float CREW_WAGES_PER_DAY = 1f;

        public const bool SHOW_NOWAGES_PENALTY_FX = false;

        public const float CREWMORALE_NOWAGES_PENALTY_MOD = -1f;

        public const float DONT_APPLY_NOWAGES_PENALTY_BELOW_THIS_CREWMORALE = 5f;

        /// <summary>
        /// At 4 knots per speed unit, a speed of 1.5 would read 6 knots.
        /// </summary>
        public const float BOAT_KNOTS_PER_SPEED = 4f;

        public const float BOAT_SPEED_CREWLESS = 0.8f;

        public const float BOAT_SPEED_BASE = 1f;

        public const float BOAT_MOVEDISTANCE_SPEED_MULT = 0.2f;

        public const float BOAT_CREWMORALE_SPEED_MULT = 0.25f;

        /// <summary>
        /// Downwind mods fall from 2.45 with the wind to 0 against it, and upwind mods rise from 0
        /// to 2 over the same headings, so the two tables run in opposite directions.
        /// </summary>
        public const float BOAT_DOWNWIND_HIDDEN_BONUS = 1f;

        public const float BOAT_DOWNWIND_WITHWIND_SPEED_MOD = 2.45f;

        public const float BOAT_DOWNWIND_BROADREACH_SPEED_MOD = 1.95f;

        public const float BOAT_DOWNWIND_BEAMREACH_SPEED_MOD = 1f;

        public const float BOAT_DOWNWIND_CLOSEHAULED_SPEED_MOD = 0.75f;

        public const float BOAT_DOWNWIND_AGAINSTWIND_SPEED_MOD = 0f;

        public const float BOAT_UPWIND_HIDDEN_BONUS = 0f;

        public const float BOAT_UPWIND_WITHWIND_SPEED_MOD = 0f;

        public const float BOAT_UPWIND_BROADREACH_SPEED_MOD = 0.5f;

        public const float BOAT_UPWIND_BEAMREACH_SPEED_MOD = 1f;

        public const float BOAT_UPWIND_CLOSEHAULED_SPEED_MOD = 1.5f;

        public const float BOAT_UPWIND_AGAINSTWIND_SPEED_MOD = 2f;

        public const float BOAT_AGAINSTWIND_EXTRA_SPEED_PENALTY = -0.25f;

        public const float BOAT_WEATHER_SPEED_PENALTY = -0.1f;

        public const float BOAT_NPC_SPEED_PENALTY = -0.5f;

        /// <summary>
        /// The three wind chances, 0.4, 0.15 and 0.05, add up to 0.6.
        /// </summary>
        public const float CHANCE_TO_USE_WINDBEACON_ROT = 0.4f;

        public const float CHANCE_TO_USE_RANDOM_WIND_ROT = 0.15f;

        public const float CHANCE_TO_USE_NO_WIND = 0.05f;

        /// <summary>
        /// 0.125 per day is one day in eight.
        /// </summary>
        public const float CHANCE_OF_RAIN_PER_DAY = 0.125f;

        public const float CHANCE_TO_USE_WEATHERBEACON_BASE = 0.5f;

        /// <summary>
        /// At 0.06 per tile closer than 10, a beacon 5 tiles away would add 0.3 to the 0.5 base,
        /// giving 0.8.
        /// </summary>
        public const float CHANCE_TO_USE_WEATHERBEACON_PER_TILE_CLOSER_THAN_10 = 0.06f;

        public const float CHANCE_OF_SAME_WEATHER_CONTINUING = 0.015f;

        public const int DIST_TO_AFFECT_WIND_GALES_AND_GUSTS = 24;

        public const float CHANCE_TO_SPAWN_OVERWORLD_LOOT_PER_TILE = 7.5E-06f;

        public const float CHANCE_TO_SPAWN_OVERWORLD_GUSTS_PER_TILE = 0.0013f;

        public const float CHANCE_TO_SPAWN_OVERWORLD_GALES_PER_TILE = 0.0013f;

        public const int DIST_TO_AFFECT_OVERWORLD_LIGHTNING = 11;

        public const float CHANCE_TO_SPAWN_OVERWORLD_LIGHTNING_PER_TILE_STORM_WEATHER = 0.006f;

        public const float CHANCE_TO_SPAWN_BOATZONE_LIGHTNING_PER_TILE_STORM_WEATHER = 0.01f;

        public const float CHANCE_TO_SPAWN_ZONE_LIGHTNING_PER_TILE_STORM_WEATHER = 0.05f;

        /// <summary>
        /// Storm puddles (0.175) are more likely than rain puddles (0.125).
        /// </summary>
        public const float CHANCE_TO_SPAWN_ZONE_PUDDLE_PER_TILE_STORM_WEATHER = 0.175f;

        public const float CHANCE_TO_SPAWN_ZONE_PUDDLE_PER_TILE_RAIN_WEATHER = 0.125f;

        public const string PLAYER_BOOST_MODE_FX1 = "";

        public const string PLAYER_BOOST_MODE_FX2 = "";

        public const string PLAYER_BOOST_MODE_START_FX = "boostStartEffect";

        /// <summary>
        /// Boost mode begins after 1 unit of moving and ends after 0.3 without moving.
        /// </summary>
        public const float PLAYER_TIME_MOVING_UNTIL_BOOST_MODE = 1f;

        public const float PLAYER_BOOST_MODE_BONUS_MOD = 3.5f;

        public const float PLAYER_BOOST_MODE_BONUS_MULT = 0.09f;

        public const float PLAYER_TIME_NOT_MOVING_UNTIL_BOOST_MODE_ENDS = 0.3f;

        public const float BOAT_REPAIR_COST_PER_HULL = 10f;

        /// <summary>
        /// Only the first reduction threshold, 10, lies inside the ±99 favor span; the other four
        /// are 999.
        /// </summary>
        public const float BOAT_REPAIR_COST_FACTION_FAVOR_REDUCE_BY1_THRESHOLD = 10f;

        public const float BOAT_REPAIR_COST_FACTION_FAVOR_REDUCE_BY2_THRESHOLD = 999f;

        public const float BOAT_REPAIR_COST_FACTION_FAVOR_REDUCE_BY3_THRESHOLD = 999f;

        public const float BOAT_REPAIR_COST_FACTION_FAVOR_REDUCE_BY4_THRESHOLD = 999f;

        public const float BOAT_REPAIR_COST_FACTION_FAVOR_REDUCE_BY5_THRESHOLD = 999f;

        public const float BOAT_REPAIR_COST_FACTION_RANK_REDUCTION_PER = 1f;

        /// <summary>
        /// Boats sell at 0.3 of their value, a higher share than the 0.2 item sell multiplier.
        /// </summary>
        public const float BOAT_SELL_MULT = 0.3f;

        public const float FOOD_PER_ENEMY_POWERLEVEL_SEAMONSTER_CARGO = 0.075f;

        public const float FOOD_PER_ENEMY_SHIP_CARGO = 20f;

        public const float GP_PER_ENEMY_MERCHANT_SHIP_CARGO_BASE = 110f;

        public const float GP_PER_ENEMY_MERCHANT_SHIP_CARGO_PER_FACTION_WEALTH = 1f;

        public const float GP_PER_ENEMY_BATTLE_SHIP_CARGO_BASE = 90f;

        public const float GP_PER_ENEMY_BATTLE_SHIP_CARGO_PER_FACTION_WEALTH = 1f;

        public const float TRADEGOOD_VALUE_PER_ENEMY_SHIP_CARGO = 300f;

        /// <summary>
        /// A faction wealth of 50 would add 15 to the 300 tradegood base.
        /// </summary>
        public const float TRADEGOOD_VALUE_PER_ENEMY_SHIP_PER_FACTION_WEALTH = 0.3f;

        public const int NPC_DOCK_WHEN_CARGO_REACHES_THIS_MUCH_VALUE = 9000;

        public const float CHANCE_MERCHANT_FLEETS_SPAWN_WITH_CAPITAL_TRADEGOODS = 0.5f;

        public const string PALETTE_UNARMORED = "pUnarmored";

        public const string PALETTE_FADED_ROOF = "pFade";

        /// <summary>
        /// 120 of 255 alpha is about 47 percent opacity.
        /// </summary>
        public const byte TERRAIN_TRANSPARENT_ALPHA = 120;

        /// <summary>
        /// The base depths increase from cursor (0.00001) through UI (0.05), behind UI (0.09) and
        /// game world (0.1) to sky (0.8), so each layer keeps its own band.
        /// </summary>
        public const float DEPTH_CURSOR = 1E-05f;

        public const float DEPTH_UI = 0.05f;

        public const float DEPTH_BEHIND_UI = 0.09f;

        public const float DEPTH_GAMEWORLD = 0.1f;

        public const float DEPTH_ROLLING_PIN_SKY = 0.8f;

        /// <summary>
        /// For 32-bit floats in [0.5, 1), neighboring values are 2^-24 (about 5.96e-8) apart, so
        /// 6e-8 is close to the finest step available near the sky depth; DEPTH_PER_UIPART_DEPTHMOD
        /// is exactly its negative.
        /// </summary>
        public const float DEPTH_SMALLEST_UNIT = 6E-08f;

        /// <summary>
        /// A window step of 0.001 is 1000 per-part steps of -1e-6, or 10,000 nested steps of -1e-7.
        /// </summary>
        public const float DEPTH_PER_WINDOW = 0.001f;

        public const float DEPTH_PER_UIPART_IN_WINDOW = -1E-06f;

        public const float DEPTH_PER_NESTED_UIPART = -1E-07f;

        public const float DEPTH_PER_UIPART_DEPTHMOD = -6E-08f;

        public const float DEPTH_CAMERA_MULTIPLIER = 0.01f;

        public const float DEPTH_TERRAIN_OFFSET = 0.001f;

        public const float DEPTH_TILE_SELECTOR_OFFSET = -1E-06f;

        public const float DEPTH_ITEM_OFFSET = -1E-07f;

        public const float DEPTH_FX_OFFSET = -0.0001f;

        /// <summary>
        /// The damage number offset, -0.1, is exactly the negative of DEPTH_GAMEWORLD.
        /// </summary>
        public const float DEPTH_DAMAGE_NUMBERS_OFFSET = -0.1f;

        public const float DEPTH_HIGHLIGHTS_OFFSET = 0.0001f;

        public const float DEPTH_PER_BODYPART_MOD = -1E-07f;

        public const float DEPTH_INCAPACITATED_ACTOR_MOD = 2E-06f;

        public const float DEPTH_PER_ITEM_DEPTHMOD = -1E-06f;

        public const float DEPTH_PER_TERRAIN_DEPTHMOD = -1E-06f;

        public const float DEPTH_PER_FX_DEPTHMOD = -1E-06f;

        public const float DEPTH_IF_TERRAIN_ABOVE_UPWARD_TERRAIN_HEIGHT = -0.0008f;

        /// <summary>
        /// At -0.00025 per height unit, the 94 cap shifts depth by -0.0235.
        /// </summary>
        public const float DEPTH_PER_TERRAIN_HEIGHT = -0.00025f;

        public const int HEIGHT_DIFFERENCE_TO_AFFECT_TERRAIN_DEPTH = 99;

        public const string NORMAL_WINDOW_BORDER_SET_TEXTURE = "ui_stoneBorder";

        public const string NORMAL_WINDOW_BGFILL = "ui_stoneFill";

        public const string DEFAULT_TEXT_INPUT_CURSOR = "journalCursor";

        public const string DEFAULT_TEXT_INPUT_FX = "";

        public const string DEFAULT_TEXT_DELETE_FX = "";

        public const bool DISABLE_UI_ON_NEWGAME = true;

        public const bool MAIN_MENU_USES_LAST_SAVED_GAME = false;

        public const bool COMBAT_START_UI_COMES_FROM_LEFT_SIDE_OF_SCREEN = true;

        public const bool DISABLE_COMBAT_START_UI = false;

        public const bool ENABLE_TRAVEL_COMMANDS_WINDOW = true;

        public const bool ENABLE_OPEN_ALL_INVENTORY_TRAVEL_COMMAND = false;

        public const bool ENABLE_WAIT_TRAVEL_COMMAND = false;

        public const bool ENABLE_MENU_TRAVEL_COMMAND = true;

        public const bool ENABLE_CLASS_BUTTON_TRAVEL_COMMAND = false;

        public const bool ENABLE_CLASS_WINDOW_FOLD_BUTTON = false;

        public const bool ENABLE_TRAVEL_COMMANDS_WINDOW_DURING_COMBAT = true;

        public const bool ENABLE_TRAVEL_INFO_WINDOW = false;

        public const bool DISABLE_ESCMENU_LEFT_WINDOW = true;

        public const bool DISABLE_ESCMENU_RIGHT_WINDOW = true;

        public const bool ENABLE_NEWDAY_TRAVELWINDOW_REFRESH = false;

        /// <summary>
        /// For Color, integer arguments are 0–255 channels and float arguments 0–1. Both forms
        /// appear in this block, and the three-argument forms set alpha to fully opaque.
        /// </summary>
        public static Color color_friendlyInventoryBG = new Color(0.11f, 0.09f, 0.14f, 1f);

        public static Color color_enemyInventoryBG = new Color(0.1f, 0.1f, 0.1f, 1f);

        public static Color color_itemInventoryBG = new Color(0.12f, 0.1f, 0.09f, 1f);

        public static Color screenBGColor = Color.Black;

        public static Color screenBGColor_build = Color.Transparent;

        public static int oceanFXAlphaMod = 0;

        public static int waterFXAlphaMod = -20;

        public static string WATERFX_TINT_PATTERN_TEXTURE = "tintPattern";

        public static Color waterFX_color1 = new Color(0f, 0f, 0.8f, 0.95f);

        public static Color waterFX_color2 = new Color(0f, 0f, 0.3f, 0.5f);

        /// <summary>
        /// UI_stone equals color_darkGrey (72, 72, 89) and UI_stoneDarker equals color_darkGreen
        /// (14, 35, 39), but each is its own field, so changing one leaves the other alone.
        /// </summary>
        public static Color UI_stone = new Color(72, 72, 89);

        public static Color UI_stoneLight = new Color(121, 129, 135);

        public static Color UI_stoneLighter = new Color(181, 192, 199);

        /// <summary>
        /// Uses the float form: 0.28 and 0.35 are about 71 and 89 on the 0–255 scale.
        /// </summary>
        public static Color UI_stoneDark = new Color(0.28f, 0.28f, 0.35f);

        public static Color UI_stoneDarker = new Color(14, 35, 39);

        public static Color UI_parchmentLighter = new Color(255, 221, 155);

        public static Color UI_parchmentLight = new Color(252, 181, 111);

        public static Color UI_parchmentLight2 = new Color(250, 195, 144);

        public static Color UI_parchmentFaint = new Color(230, 161, 91);

        public static Color UI_parchmentFainter = new Color(245, 174, 104);

        public static Color UI_parchmentDark = new Color(0.76f, 0.49f, 0f);

        public static Color UI_parchmentDarker = new Color(0.7f, 0.44f, 0f);

        public static Color UI_parchmentDarkest = new Color(0.31f, 0.188f, 0f);

        public static Color UI_parchmentInk = new Color(0.21f, 0.13f, 0f);

        public static Color UI_parchmentInkDark = new Color(0.11f, 0.04f, 0f);

        public static Color UI_textColor = Color.Black;

        public static Color UI_windowColor = new Color(121, 139, 135);

        public static Color UI_windowColor_build = new Color(0f, 0f, 0f, 0.75f);

        public static Color UI_windowColor_quickbar = Color.Black;

        public static Color UI_windowColor_actionWindow = Color.Black;

        /// <summary>
        /// Copied from UI_stoneLight when the class initializes; since Color is a struct, later
        /// changes to UI_stoneLight do not reach it. It must stay below UI_stoneLight in the file,
        /// or it would copy the all-zero default Color.
        /// </summary>
        public static Color UI_windowColor_escMenu = UI_stoneLight;

        public static Color UI_windowColor_saveMenu = Color.Black;

        /// <summary>
        /// Nearly opaque white: alpha 0.99 rather than 1.
        /// </summary>
        public static Color ActorShadowColor = new Color(1f, 1f, 1f, 0.99f);

        /// <summary>
        /// HP uses the float form, while MP below uses the int form (104, 68, 252), so compare them
        /// on one scale.
        /// </summary>
        public static Color color_HP = new Color(1f, 0.15f, 0.33f);

        public static Color color_HP_boat = new Color(0.6f, 0.3f, 0.1f);

        public static Color color_HP_dark = new Color(0.3f, 0f, 0f);

        public static Color color_MP = new Color(104, 68, 252);

        public static Color color_MP_dark = new Color(0f, 0f, 0.3f);

        public static Color color_HPBar_BG = new Color(0.2f, 0.2f, 0.2f);

        public static Color color_brightRed = new Color(255, 38, 84);

        public static Color color_brightBlue = new Color(154, 187, 211);

        public static Color color_brighterBlue = new Color(227, 243, 249);

        public static Color color_brightGreen = new Color(22, 150, 120);

        public static Color color_darkGreen = new Color(14, 35, 39);

        public static Color color_darkRed = new Color(62, 20, 45);

        public static Color color_darkGrey = new Color(72, 72, 89);

        public static Color color_medGrey = new Color(115, 124, 132);

        /// <summary>
        /// Both stats backgrounds copy UI_windowColor at initialization, so they start as (121,
        /// 139, 135) and keep that value even if UI_windowColor is reassigned later.
        /// </summary>
        public static Color color_friendlyCharStatsBG = UI_windowColor;

        public static Color color_enemyCharStatsBG = UI_windowColor;

        public static Color color_facingArrows_hover = new Color(1f, 0.8f, 0.8f, 1f);

        /// <summary>
        /// The hostile assist fleet uses (120, 0, 254) on the 0–255 scale; the other labels use
        /// named presets.
        /// </summary>
        public static Color actor_combatLabel_enemyFleet = Color.Red;

        public static Color actor_combatLabel_assistFleet_hostile = new Color(120, 0, 254);

        public static Color actor_combatLabel_assistFleet = Color.Green;

        public static Color actor_combatLabel_playerFleet = Color.Blue;

        /// <summary>
        /// Both ability colors are grey with partial alpha: 0.8 for not learned and 0.5 for not
        /// usable.
        /// </summary>
        public static Color ability_notLearned = new Color(0.45f, 0.45f, 0.45f, 0.8f);

        public static Color ability_notUsable = new Color(0.3f, 0.3f, 0.3f, 0.5f);

        /// <summary>
        /// Another copy of UI_stoneLight taken at initialization, independent of
        /// UI_windowColor_escMenu, which copies the same source.
        /// </summary>
        public static Color UI_minimapFog = UI_stoneLight;

        /// <summary>
        /// A Vector2 of 200 × 120; as a mutable static struct field, code that assigns its X or Y
        /// changes it for every reader.
        /// </summary>
        public static Vector2 confirmWindowSize = new Vector2(200f, 120f);

        public const bool ALWAYS_SHOW_DETAILED_ACTOR_DESCRIPTION = false;

        public const bool MERGE_HP_DAMAGE_NUMBERS = true;

        public const float DAMAGE_NUMBER_SCALE_MULT = 3f;

        public const float DAMAGE_NUMBER_OFFSET_X = 0.1f;

        public const float DAMAGE_NUMBER_OFFSET_Y = 0.645f;

        public const float DAMAGE_NUMBER_ERROR_DURATION_OVERRIDE = 1.7f;

        /// <summary>
        /// Stored squared; its square root is about 374.
        /// </summary>
        public const float UI_MAX_SCREEN_DISTANCE_TO_DRAW_WINDOW_SOURCE_SQUARED = 140000f;

        /// <summary>
        /// A drag starts after 0.2, or after 0.06 while the mouse is moving.
        /// </summary>
        public const float UI_MIN_TIME_FOR_UI_DRAG = 0.2f;

        public const float UI_MIN_TIME_FOR_UI_DRAG_WITH_MOVING_MOUSE = 0.06f;

        /// <summary>
        /// Delete and character repeat both wait 0.65; cursor-move repeat waits less, at 0.45.
        /// </summary>
        public const float TIME_TO_HOLD_DELETE_TO_DELETE_TEXT = 0.65f;

        public const float TIME_TO_HOLD_KEY_TO_REPEAT_TEXT = 0.65f;

        public const float TIME_TO_HOLD_KEY_TO_REPEAT_MOVE_TEXT = 0.45f;

        public const bool SHOW_ACTION_HIGHLIGHTS_WHILE_HOLDING_SHOWTOOLTIPS = false;

        public const bool SHOW_PARTY_MEMBER_ACTORPREFABS_ON_SAVE_SLOT = false;

        public const int DIALOG_ICON_SIZE = 18;

        public const int NUMBER_OF_QUICKSLOTS = 12;

        public const bool ENABLE_HOVER_ITEM_TO_SHOW_REACTIONS_AVAFFECTER = false;

        public const bool USE_BACKGROUND_ELEMENT_ICONS = true;

        public const bool USE_LARGE_MAGNIFYING_GLASS_FOR_EXAMINE_MODE = true;

        public const bool SINGLE_CLICK_TO_CHANGE_PLAYER_ACTOR = true;

        public const bool DOUBLE_CLICK_OPENS_PLAYER_ACTOR_CLASS_WINDOW = true;

        public const bool CLASS_WINDOW_DEFAULTS_TO_OPEN = true;

        public const bool ENABLE_MAP_OVERWORLD_BUTTON = false;

        public const bool ENABLE_STASH_CREW_SIDE_TAB_BUTTON = false;

        public const bool HOVER_ACTOR_SHOWS_TARGETSTATS = true;

        public const float HOVER_ACTOR_SHOWS_TARGETSTATS_TIME = 0.35f;

        public const bool HOVER_ITEM_ALWAYS_SHOWS_DESCRIPTION = true;

        public const bool NPC_DIALOG_PORTRAIT_SHOWS_ENTIRE_BODY = true;

        public const float NPC_DIALOG_TEXT_OFFSET_MOD = 12f;

        /// <summary>
        /// The text width mod (-96) would leave 664 of the 760 maximum dialog width.
        /// </summary>
        public const float DIALOG_TEXT_MAXWIDTH_MOD = -96f;

        public const float DIALOG_WINDOW_SIZE_Y = 200f;

        public const float DIALOG_WINDOW_MAX_SIZE_X = 760f;

        public const bool DIALOG_SHOW_PC_PORTRAIT = true;

        /// <summary>
        /// Copies UI_textColor, black, at initialization; it sits below its source because static
        /// initializers run in file order.
        /// </summary>
        public static Color DIALOG_OPTIONS_COLOR = UI_textColor;

        public const bool TOGGLE_PARTY_INVENTORY_OPENS_BAGS = false;

        public const bool TOGGLE_PARTY_INVENTORY_OPENS_ACTORPAGE = false;

        public const bool TOGGLE_PARTY_INVENTORY_PINS_AUTOINVENTORY = true;

        public const bool ENABLE_JOURNAL_ENTRY_DELETE_BUTTON = false;

        public const bool ENABLE_JOURNAL_ENTRY_ARRANGE_BUTTONS = false;

        public const bool ENABLE_JOURNAL_HELP = false;

        public const bool ENABLE_JOURNAL_GOALS = false;

        public const bool ENABLE_JOURNAL_ARTIFACTS = false;

        public const bool ENABLE_JOURNAL_CLASSES = false;

        public const bool ENABLE_JOURNAL_ENTRY_RATINGS = false;

        public const int NUMBER_OF_AVAFFECTERS_TO_DISPLAY = 15;

        public const bool SHOW_AUTOSAVE_INDICATOR = false;

        public const bool SHOW_BLACK_BAR = false;

        /// <summary>
        /// INVENTORY_QUICKSLOTS (9) differs from NUMBER_OF_QUICKSLOTS (12); they are separate
        /// counts.
        /// </summary>
        public const int INVENTORY_QUICKSLOTS = 9;

        public const int QUICKSLOT_WINDOW_OFFSET_Y = -16;

        public const float STATS_WINDOWS_OFFSET_FROM_SCREEN_EDGE = 8f;

        public const float CHARSELECT_WINDOW_OFFSET_FROM_SCREEN_EDGE = 6f;

        public const bool DEFAULT_HIDE_CHARSTATS_WHEN_NOT_ACTIVE = false;

        public const float CHARSELECT_WINDOW_MIN_WIDTH = 136f;

        public const int CHARSELECT_MAX_CHARS_TO_SHOW = 7;

        public const bool SHOW_TURN_ORDER_COMBAT_LABELS_DURING_FORMATION_PHASE = false;

        public const bool MOUNTS_SHOW_RIDER_ABILITIES_IN_QUICKSLOTS = false;

        public const bool SHOW_UNLEARNED_ABILITIES = false;

        public const float JOURNAL_MAX_ENTRY_WIDTH = 274f;

        public const bool ENABLE_JOURNAL_ALERT = false;

        /// <summary>
        /// Expanding the class window adds 436 - 148 = 288 to its width.
        /// </summary>
        public const int SIZE_X_CLASSWINDOW_FOLDED = 148;

        public const int SIZE_X_CLASSWINDOW_EXPANDED = 436;

        public const float GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_ON_SELECT_NEW_TILE = 0.4f;

        public const float GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_SPEED = -4f;

        public const string UI_BOAT_INVENTORY_SLOT_TEXTURE = "invSlotIcon_cannon";

        public const bool CAN_SWAP_CREWLESS_BOATS_INTO_FRONT_OF_FLEET = true;

        public const bool INVENTORY_VIEW_BUTTON_OPENS_ACTOR_INV_IN_TRAVEL_MODE = false;

        public static Vector2 POSITION_CONTAINERUI_ITEMS_GRID_OFFSET = new Vector2(4f, 21f);

        public static bool CONTAINER_LIST_DRAW_VALUE_FIRST = false;

        /// <summary>
        /// The container grid (12 × 7) and the side stash grid (6 × 14) each hold 84 slots, the
        /// same as STASH_INVENTORY_SIZE, while cargo holds 99.
        /// </summary>
        public const int MAX_SLOTS_WIDTH_OF_CONTAINER_UI = 12;

        public const int MAX_SLOTS_HEIGHT_OF_CONTAINER_UI = 7;

        public const int STASH_INVENTORY_SIZE = 84;

        public const int CARGO_INVENTORY_SIZE = 99;

        public const int MAX_SLOTS_WIDTH_OF_SIDESTASH_UI = 6;

        public const int MAX_SLOTS_HEIGHT_OF_SIDESTASH_UI = 14;

        public const bool SEND_ITEMS_TO_PLAYER_INVENTORY_IF_CANT_FIT_IN_STASH = false;

        public const bool ALLOW_HOVERING_CLASSWINDOW_SELECTED_TAB_WITH_BUTTONCURSOR = true;

        public const bool SHOW_PREVIEW_OF_COMPLETE_TEXT_FOR_LONG_TEXT_UITEXTINPUT = false;

        public const bool INVENTORYVIEW_TOGGLES_BETWEEN_CARGO_AND_STASH = false;

        public const bool ENABLE_CARGO_TAB = false;

        public const bool SHOW_TRAVELINFOWINDOW_EVEN_WHEN_NOT_A_BOAT = true;

        public const bool USE_QUICKSLOTS_ABILITY_BAR_FOR_BOATS = true;

        public const bool SHOW_QUICKSLOT_ITEM_SLOTS_FOR_BEASTS = false;

        public const bool SHOW_PIRACY_STAT = false;

        public const bool SHOW_AMOUNT_OF_FAME_FAVOR_MOD = false;

        /// <summary>
        /// JOURNAL_FONT and EDITOR_FONT name the same font, and DIALOG_FONT_DYSLEXICMODE matches
        /// the run-time DyslexicFontMode flag by name only.
        /// </summary>
        public const string JOURNAL_FONT = "thickIconsRevise";

        public const string DIALOG_FONT = "bigDPComic";

        public const string DIALOG_FONT_DYSLEXICMODE = "dyslexic";

        public const string EDITOR_FONT = "thickIconsRevise";

        public const string SPECIAL_MENU_FONT = "flagstaff2";

        /// <summary>
        /// Deflection under 0.19 of full stick travel counts as the dead zone.
        /// </summary>
        public const float JOYSTICK_DEADZONE = 0.19f;

        public const float TIME_TO_HOLD_HIGHLIGHT_ALL_ON_CONTROLLER_BEFORE_HIGHLIGHTING = 0f;

        public const bool ENABLE_MOUSE_ACTOR_SELECTION_HEAD_DETECTION = false;

        public const bool ENTER_KEY_CAN_SELECT_ACTION_OR_MOVE = false;

        public const bool CAMERA_POINT_AHEAD_OF_PLAYER_FACING = false;

        public const bool CAMERA_TWEEN_TO_TARGET_POSITION = true;

        public const bool CAMERA_ALWAYS_SNAP_TO_NONBOAT_PLAYER_IN_TRAVEL_MODE = false;

        public const bool CAMERA_SNAP_TO_NONBOAT_PLAYER_IN_TRAVEL_MODE_WHEN_MOVING = true;

        /// <summary>
        /// Stored squared; the plain distance is about 0.141.
        /// </summary>
        public const float CAMERA_SNAP_TO_NONBOAT_PLAYER_IN_TRAVEL_MODE_WHEN_MOVING_DISTANCE_MAX_SQUARED = 0.02f;

        public const float CAMERA_TRACKING_SPEED_BONUS_TO_NONBOAT_PLAYER_IN_TRAVEL_MODE_WHEN_MOVING = 22f;

        public const bool CAMERA_ALWAYS_SNAP_TO_ZONE_EDGE = false;

        /// <summary>
        /// The camera may stray 10 from the actor in combat and 5 in travel, and the passive bonus
        /// of 40 is tied to the ability named by CAMERA_PASSIVE_BONUS_MAX_DISTANCE_ABILNAME.
        /// </summary>
        public const float CAMERA_COMBAT_MAX_DISTANCE_FROM_ACTOR = 10f;

        public const float CAMERA_TRAVEL_MAX_DISTANCE_FROM_ACTOR = 5f;

        public const float CAMERA_PASSIVE_BONUS_MAX_DISTANCE = 40f;

        public const string CAMERA_PASSIVE_BONUS_MAX_DISTANCE_ABILNAME = "c_realmsense";

        public const int EXTRA_OFFSCREEN_TILES_TO_DRAW_LIGHTS_ONLY = 2;

        public const int MIN_TILE_DISTANCE_TO_MOVE_CAMERA_TO_ACTIVE_AI_ACTOR = 1;

        /// <summary>
        /// The realtime threat radius (16) is larger than the 14-tile combat radius.
        /// </summary>
        public const int REALTIME_ENEMY_THREAT_RADIUS = 16;

        public const bool REALTIME_PLAY_COMBAT_MUSIC_WHEN_AI_TARGETS_PLAYER = false;

        public const float PERCENT_OF_TOTAL_AI_UPDATED_PER_FRAME = 1f;

        public const string DEFAULT_AI_SCRIPT = "idle";

        public const bool NPC_AI_ONLY_TRIES_DETECTION_NEAR_PLAYER = true;

        public const float ENEMY_CONFIDENCE_LEVEL_MULT = 1.5f;

        public const float AITARGET_MAX_TRACKING_DISTANCE = 20f;

        public const int AI_BONUS_DETECTION_MAXRANGE_AFTER_AITARGET_ACQUIRED = 2;

        public const int PATHFIND_MAX_RANGE_PER_CALCULATION = 30;

        public const float AI_TIME_BEFORE_THINKING_BUBBLE_APPEARS = 1.5f;

        public const float AI_NEGOTIATION_MIN_WEALTH_TO_TRADE = 5f;

        public const float AI_MORALE_EFFECT_ON_BRAVERY_MULT = 0.5f;

        public const float AI_AGGRESSIVENESS_CAUTION_MULT = 0.1f;

        public const float AI_CONFIDENCE_FLEE_THRESHOLD = 0f;

        /// <summary>
        /// Fleeing boats weight movement at 50, two and a half times the 20 for other actors.
        /// </summary>
        public const float AI_FLEE_MODE_MOVE_PRIORITY_MULT = 20f;

        public const float AI_FLEE_MODE_MOVE_PRIORITY_MULT_BOAT = 50f;

        /// <summary>
        /// Adding 250 per intelligence to the 350 default would give 600 at intelligence 1 and 850
        /// at 2.
        /// </summary>
        public const float AI_DEFAULT_PLAN_RATING_THRESHOLD = 350f;

        public const float AI_PLAN_RATING_THRESHOLD_PER_INTELLIGENCE = 250f;

        /// <summary>
        /// With 1 extra per intelligence, the 8.5 budget would be 10.5 at intelligence 2, still far
        /// below the forced end at 36.
        /// </summary>
        public const float AI_MAX_TIME_PER_TURN = 8.5f;

        public const float AI_EXTRA_TIME_PER_INTELLIGENCE = 1f;

        public const float AI_PLAN_IGNORE_THRESHOLD_IF_IT_IS_THIS_HIGH = 999f;

        /// <summary>
        /// Pushes start to matter at intelligence 0.2, and complex item reactions at 0.31.
        /// </summary>
        public const float AI_INTELLIGENCE_REQUIRED_TO_CARE_ABOUT_PUSHES = 0.2f;

        public const float AI_INTELLIGENCE_REQUIRED_TO_CARE_ABOUT_COMPLEX_ITEM_REACTIONS = 0.31f;

        public const float AI_FORCE_END_TURN_AFTER_THIS_LONG = 36f;

        public const float AI_PRIORITYRATING_INFLUENCE_MULTIPLIER = 0.01f;

        /// <summary>
        /// At 0.033 per tic, capped at 150 tics, duration adds at most 4.95.
        /// </summary>
        public const float AI_DURATION_RATING_PER_TIC = 0.033f;

        public const float AI_MAXIMUM_AMOUNT_OF_DURATION_THAT_MATTERS = 150f;

        public const float AI_ACTION_RATING_MULTIPLIER = 4f;

        public const float AI_KO_RATING = 90f;

        public const float AI_ACT_FIRST_THEN_MOVE_RATING_BONUS = 0f;

        public const float AI_DONT_MOVE_RATING_MOD = 0f;

        /// <summary>
        /// Not moving carries no penalty (0), not acting costs -20, and doing nothing costs -40,
        /// twice that.
        /// </summary>
        public const float AI_DONT_ACT_RATING_MOD = -20f;

        public const float AI_DO_NOTHING_RATING_MOD = -40f;

        /// <summary>
        /// The distance multipliers differ widely: 4 for the closest enemy, 0.05 for allies and
        /// 0.001 for other enemies.
        /// </summary>
        public const float AI_ALLY_DISTANCE_RATING_MULTIPLIER = 0.05f;

        public const float AI_CLOSEST_ENEMY_DISTANCE_RATING_MULTIPLIER = 4f;

        public const float AI_ENEMY_DISTANCE_RATING_MULTIPLIER = 0.001f;

        public const float AI_DISTANCE_WHILE_BLEEDING_RATING_MULTIPLIER = -1f;

        public const float AI_RATING_PENALTY_PER_DIRECTION_OF_ENEMIES = 2f;

        public const float AI_RATING_BONUS_PER_LOE_BLOCKED_SIDE = 1f;

        public const float AI_RATING_BONUS_PER_WALKING_BLOCKED_SIDE = 0.5f;

        public const float AI_RATING_MULT_FOR_STANDING_IN_AOES = 1.5f;

        public const float AI_RATING_MULT_DELAYED_SPELL_ON_UNLIKELY_TARGET_MAX = 0.08f;

        public const float AI_RATING_MORALE_MULTIPLIER = 0.2f;

        public const float AI_RATING_MOD_TO_PUSHING_ENEMY_OUT_OF_HARMFUL_AOE = -10f;

        public const float AI_RATING_MOD_TO_NS_EDGE_TILES = -120f;

        /// <summary>
        /// Music and sound both default to 0.5 of a master volume of 1.
        /// </summary>
        public const float DEFAULT_MASTER_VOLUME = 1f;

        public const float DEFAULT_MUSIC_VOLUME = 0.5f;

        public const float DEFAULT_SOUND_VOLUME = 0.5f;

        /// <summary>
        /// Music is scaled by 0.9 and shifted by -0.05, while sound uses 1 and 0, which leaves it
        /// as set.
        /// </summary>
        public const float MUSIC_VOLUME_MULT = 0.9f;

        public const float SOUND_VOLUME_MULT = 1f;

        public const float MUSIC_VOLUME_MOD = -0.05f;

        public const float SOUND_VOLUME_MOD = 0f;

        /// <summary>
        /// Past 11 tiles, 0.02 per tile takes full volume down to the 0.2 floor over another 40
        /// tiles, at 51.
        /// </summary>
        public const float SOUND_MIN_DISTANCE_BEFORE_FADE = 11f;

        public const float SOUND_FADE_PER_TILE = 0.02f;

        public const float SOUND_FADE_MIN_VOLUME = 0.2f;

        public const float DEFAULT_SONG_DELAY_MOD = 1.8f;

        /// <summary>
        /// Songs scale to 0.88 after 140 of play, and to 0.7 during weather.
        /// </summary>
        public const float PLAY_TIME_TO_REDUCE_SONG_VOLUME = 140f;

        public const float PERCENT_TO_REDUCE_SONG_VOLUME_TO = 0.88f;

        public const float SONG_FADE_SPEED = 0.2f;

        public const float SONG_CHANGE_VOLUME_SPEED = 0.3f;

        public const float SONG_CHANGE_PITCH_SPEED = 0.3f;

        public const int MAX_SONGS_IN_MEMORY = 4;

        public const bool ENABLE_WEATHER_SOUNDMANAGER = false;

        public const float PERCENT_TO_REDUCE_SONG_VOLUME_DURING_WEATHER = 0.7f;

        /// <summary>
        /// Several sound names repeat across constants, such as sfx_cloth2, sfx_step and
        /// sfx_quietThunk; they are separate consts, so changing one leaves the others as they are.
        /// </summary>
        public const string ITEM_MANIP_SOUND = "sfx_step_rand";

        public const string ITEM_PICKUP_SOUND = "sfx_step";

        public const string ITEM_COMBINE_SOUND = "sfx_sandPuff";

        public const string ITEM_PUSHED_SOUND = "sfx_rockDrag";

        public const string ITEM_CONTAINER_OPEN_SOUND = "sfx_cloth1";

        public const string ITEM_CONTAINER_CLOSE_SOUND = "sfx_cloth2";

        public const string ITEM_STASH_CONTAINER_OPEN_SOUND = "sfx_click_quiet";

        public const string ITEM_CARGO_CONTAINER_OPEN_SOUND = "sfx_click_quiet";

        public const string ITEM_BOAT_EQUIP_SOUND = "sfx_heavyEquip";

        public const string ITEM_BOAT_UNEQUIP_SOUND = "sfx_heavyUnequip";

        public const string ITEM_EQUIP_ARMOR_SOUND = "sfx_equipArmor";

        public const string ITEM_UNEQUIP_ARMOR_SOUND = "sfx_unequipArmor";

        public const string ITEM_EQUIP_ACCESSORY_SOUND = "sfx_cloth2";

        public const string ITEM_UNEQUIP_ACCESSORY_SOUND = "sfx_cloth1";

        public const string ITEM_REPAIR_SOUND = "sfx_hitMetal";

        public const string ITEM_HIGHLIGHT_SOUND = "sfx_quieterThunk";

        public const string MONEY_CHANGE_SOUND = "sfx_coin";

        public const string GET_ON_MOUNT_SOUND = "sfx_heavyEquip";

        public const string DISMOUNT_SOUND = "sfx_step";

        public const string CHANGE_PARTY_LEADER_SOUND = "sfx_selectBlip_q";

        public const string SOUND_OPEN_CLASS_WINDOW = "sfx_quietThunk";

        public const string SOUND_CLOSE_CLASS_WINDOW = "sfx_cloth2";

        public const string SOUND_OPEN_FLEET_WINDOW = "sfx_quietThunk";

        public const string SOUND_EXPAND_CLASS_WINDOW = "sfx_pageFlip";

        public const string SOUND_FOLD_CLASS_WINDOW = "sfx_pageFlip";

        public const string SOUND_OPEN_ESC_WINDOW = "sfx_quietThunk";

        public const string SOUND_CLOSE_ESC_WINDOW = "sfx_cloth2";

        public const string SOUND_OPEN_CONFIRM_WINDOW = "sfx_quietThunk";

        public const string SOUND_HIGHLIGHT_ITEM = "sfx_selectBlip";

        public const string SOUND_ORGANIZE_CONTAINER = "sfx_cloth2";

        public const string BUTTON_PRESS_SOUND = "sfx_switchOption";

        public const string BUTTON_HOVER_SOUND = "sfx_ui_tk";

        public const string GRID_DRAG_START_SOUND = "sfx_step";

        public const string GRID_DRAG_RELEASE_SOUND = "sfx_step";

        public const string CREW_ACTOR_DRAG_START_SOUND = "sfx_step";

        public const string CREW_ACTOR_DRAG_RELEASE_SOUND = "sfx_step";

        public const string ACTION_HOVER_SOUND = "sfx_ui_click";

        public const string ACTION_PRESS_SOUND = "sfx_switchOption";

        public const string SUPPORT_EQUIP_SOUND = "sfx_unequipArmor";

        public const string SUPPORT_UNEQUIP_SOUND = "sfx_equipArmor";

        public const string CHANGE_MAP_LOCATION_ICON_SOUND = "sfx_unequipArmor";

        public const string REVERT_MAP_LOCATION_ICON_SOUND = "sfx_equipArmor";

        public const string SOUND_TILESELECTOR_HOVER = "sfx_selectBlip_q";

        public const string SOUND_TILESELECTOR_SELECT = "sfx_selectBlip_high";

        public const string MAP_OPEN_CLOSE_SOUND = "sfx_cloth2";

        public const string JOURNAL_OPEN_SOUND = "sfx_cloth2";

        public const string JOURNAL_NEW_ENTRY_SOUND = "sfx_bating";

        public const string JOURNAL_PAGE_FLIP_SOUND = "sfx_pageFlip";

        public const string SOUND_UNBURY_WITH_LOOK = "sfx_bating";

        public const string DEFAULT_DIALOG_SOUND = "sfx_ui_click";

        public const string DEFAULT_DIALOG_SOUND_MALE_HUMANOID = "vfx1m";

        public const string DEFAULT_DIALOG_SOUND_FEMALE_HUMANOID = "vfx1f";

        public const string DEFAULT_TEXTOVERLAY_SOUND = "sfx_ui_click";

        public const string COMBAT_START_FX = "fx_enterCombat";

        public const string COMBAT_START_FX2 = "fx_enterCombat2";

        public const string COMBAT_START_FX3 = "fx_enterCombat3";

        public const string COMBAT_VICTORY_SOUND = "sfx_victory_fanfare_short";

        public const string XP_GAIN_SOUND = "sfx_boodle";

        public const string ABILITY_LEARNED_SOUND = "sfx_goodConfirm";

        public const string ABILITY_RANK_UP_SOUND = "sfx_goodConfirm_fast";

        public const string FAME_FAVOR_MOD_UP_SOUND = "sfx_boodle_quiet";

        public const string FAME_FAVOR_MOD_DOWN_SOUND = "";

        public const string OPTIONS_SWITCH_KEYBINDS_SETTINGS_SOUND = "sfx_pageFlip";

        public const string MAIN_MENU_BUTTON_SOUND = "sfx_quietThunk_low";

        public const string CHARGEN_BUTTON_SOUND = "sfx_quietThunk_low";

        public const string SHORT_FALL_SOUND = "sfx_tweep";

        public const string LONG_FALL_SOUND = "sfx_longFall";

        public const string ENEMY_FLEE_SOUND = "sfx_cloth1";

        public const string SAVE_SOUND = "sfx_goodConfirm_fast_q";

        public const string SAVE_LOAD_SOUND = "sfx_goodConfirm_fast_q";

        public const string SAVE_DELETE_SOUND = "sfx_stomp";

        public const string SCROLL_SOUND = "sfx_ui_click";

        public const string CHECKBOX_TOGGLE_SOUND = "vfx3";

        public const string ERROR_SOUND = "sfx_error";

        public const string GAME_OVER_FX = "blackenScreen_gameOver";

        public const string GAME_OVER_SOUND = "sfx_thunder_quiet";

        public const string GAME_OVER_SOUND2 = "sfx_gameOver";

        public const string MAINMENU_MUSIC = "";

        public const string MAINMENU_MUSIC2 = "";

        public const float MAINMENU_MUSIC2_VOLUME = 0.6f;

        public const string MAINMENU_SOUND = "sfx_title";

        public const string GAME_OVER_MUSIC = "";

        public const string CHARGEN_MUSIC = "KP-CreationIntro";

        public const string REST_MUSIC = "RestFanfare";

        /// <summary>
        /// Setpiece placement is capped at 300 tries.
        /// </summary>
        public const int NUMBER_TRIES_FOR_ADDING_SETPIECE = 300;

        public const int NUMBER_OF_PROCGEN_GROVES_LEVEL_1 = 22;

        public const int NUMBER_OF_PROCGEN_DENS_LEVEL_1 = 0;

        public const float CHANCE_TO_END_GROVE_NAME_WITH_GROVE = 0.35f;

        public const int DEFAULT_PIXEL_SNAP_FOR_ALL_FX = 1;

        public const bool APPLY_ARMOR_ITEM_PALETTES_TO_ACTORS = false;

        public const bool APPLY_ARMOR_ITEM_PALETTES_TO_PLAYER_ACTORS_IF_UNARMORED_BASE = false;

        /// <summary>
        /// MAX_FX_AT_ONCE (5000) is a sixth of MAX_DRAWORDERS (30000).
        /// </summary>
        public const int MAX_FX_AT_ONCE = 5000;

        /// <summary>
        /// Entering a port and entering the overworld both use blackenScreen_load.
        /// </summary>
        public const string ENTER_PORT_FX = "blackenScreen_load";

        public const string ENTER_OVERWORLD_FX = "blackenScreen_load";

        public const float LEAVE_ZONE_FX_FADE_TIME = 0.3f;

        public const string FOG_OF_WAR_REVEAL_FX = "fx_darkenedTileFade";

        public const string PLACE_ITEM_FX = "item_impact_small";

        public const string CHANGE_PARTY_LEADER_FX = "act_Circle_expand";

        public const string CHANGE_PARTY_LEADER_FX2 = "actor_select1";

        public const string CLICKED_SWAPPABLE_ACTOR_FX = "sfx_selectBlip_low";

        public const string USE_WEAPONFX_FXNAME = "weaponFX";

        public const string USE_WEAPONFX2_FXNAME = "weaponFX2";

        public const string USE_THROWN_WEAPONFX_FXNAME = "weaponThrowFX";

        public const string XP_GAIN_FX = "upwardLines_quick";

        public const string XP_GAIN_FX2 = "pixelBurst_bright";

        public const string CLASS_UNLOCKED_FX = "classUnlockFanfare";

        public const string DYING_FX = "deathDarken";

        public const string DYING_FX2 = "circleLight";

        public const string DYING_FX3 = "";

        public const string ACTOR_KO_FX = "KOsplash";

        public const string DEATH_FX = "hitDustQuiet";

        public const string DEATH_FX2 = "smog";

        public const string DEATH_FX_COLOR = "Black";

        public const string BLOCK_FX = "hitDust_shield";

        public const string STAR_GET_FX = "fx_starGet";

        public const string STUDY_SUCCESS_FX = "studySuccessFX";

        public const string PORT_LOYALTY_CHANGE_FX = "longGoodAuraSound";

        public const string QUICKSLOT_NORMAL_PALETTE = "pGreyD2";

        public const string QUICKSLOT_ACTED_PALETTE = "pBlack";

        public const string QUICKSLOT_CRITICAL_PALETTE = "pRed";

        public const string QUICKSLOT_UNUSABLE_ACTION_PALETTE = "unusableAction";

        public const string PLAYER_SHIP_CLOTH_PALETTE = "p26";

        public const bool ACTION_ICONS_USE_PALETTES = false;

        public const float TIME_THRESHOLD_TO_SPAWN_ZONE_FX_ON_ZONE_LOAD = 0f;

        public const bool ZONE_BGFX_ARE_REFLECTIVE = true;

        public const bool SAVE_BY_ZIPPING_FILES = true;

        public const bool STORE_SOME_ZONES_IN_MEMORY = true;

        public const int MAX_ZONES_IN_MEMORY = 2;

        public const bool ENABLE_TEXTURE_SAFETY_CHECKS = true;

        public const bool USE_ALT_LOADING_METHOD = false;

        public const bool BATLING_PASSIVE_VISUALS_ENABLED = false;

        public const bool VIXLING_PASSIVE_VISUALS_ENABLED = true;

        public const bool ENABLE_INTRO_SKIP_ALWAYS = false;

        public const bool ENABLE_MOVECOSTOVERRIDE_TILE_DATA_SYSTEM = false;

        public const bool CATCH_ERRORS_WHILE_SAVING = false;

        public const int NUMBER_OF_CONSOLE_COMMANDS_TO_SAVE = 3;

        public const bool DEBUG_PRINT_NAME_OF_WINDOW_MOUSE_IS_OVER = false;

        public const bool DEBUG_DRAW_WINDOW_COLLISIONS = false;

        public const bool DEBUG_DRAW_BUTTON_COLLISIONS = false;

        public const bool DEBUG_SHOW_PLAYER_ACTOR_HITBOX_MARKERS = false;

        public const bool DEBUG_VISUALIZE_LOE_LOS_CHECKS = false;

        public const bool DEBUG_SHOW_MOUSE_ACTOR_DETECTION = false;

        public const bool DEBUG_SHOW_PLAYER_ACTOR_MOVE_INPUTS_AND_DEST = false;

        public const bool DEBUG_SHOW_PROCGEN_STEPS = false;

        public const string DEBUG_ALL_QUESTS_ARE_OF_TYPE = "";

        public const int DEBUG_FORCE_SALVAGE_TCX = -1;

        public const int DEBUG_FORCE_SALVAGE_TCY = -1;

        public const bool DEBUG_SHOW_CURSOR_GET_ITEM_HIGHLIGHT_TEST_DIAGRAM = false;

        public const bool DEBUG_SHOW_FACTION_FLEET_SPAWN_CHANCE_CALCULATIONS = false;

        public const bool DEBUG_SHOW_GC_TOTAL_MEMORY = false;

        public const bool ENABLE_FAST_TILE_DRAWORDER_METHOD = true;

        public const bool ENABLE_FOG_OF_WAR = true;

        public const bool DEBUG_SHOW_NUMBER_TEXTURE_SWITCHES = false;

        public const float BUILD_TERRAINTEXT_X_OFFSET = 6f;

        public const bool RIGHT_CLICK_IS_SPIDERS = false;

        /// <summary>
        /// Unlike the const DEBUG_ switches above, these last five are static fields, so the AI
        /// rating displays can be toggled while the game runs.
        /// </summary>
        public static bool DEBUG_SHOW_POSITION_AIRATINGS = false;

        public static bool DEBUG_SHOW_AOE_POSITION_MOD_AIRATINGS = false;

        public static bool DEBUG_SHOW_ACTION_AIRATINGS = false;

        public static bool DEBUG_SHOW_PLAN_AIRATINGS = false;

        public static bool DEBUG_SHOW_AI_THRESHOLDS_MET = false;
    }
}
