using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// The zone manager's running state: combat turns, queued work, zone changes, boarding and the
    /// shared pathfinding buffers.
    /// </summary>
    public sealed partial class ZoneManager
    {
        #region combat and turns
        public bool combatMode = false;
        public bool cutsceneMode = false;
        public bool boardingMode = false;
        /// <summary>
        /// ID of the actor whose combat turn it is; empty between turns.
        /// </summary>
        public string currentTurn = "";
        public string previousTurn = "";
        public bool currentTurnMoved = false;
        public bool currentTurnActed = false;
        public bool previousTurnMoved = false;
        public bool previousTurnActed = false;
        public float timeSpentThisTurn = 0f;
        public float numberOfTurnsPassedWithoutAnAction = 0f;
        public int numberOfTurnsThisCombat = 0;
        public int numberOfEnemyKOsThisTurn = 0;
        public int NPCactorsFledThisCombat = 0;
        public bool cannotEndCombatYet = false;
        /// <summary>
        /// Reactions each actor has already made this turn, by actor ID, so one reaction fires
        /// once per turn.
        /// </summary>
        public Dictionary<string, List<string>> actorReactionsThisTurn = new Dictionary<string, List<string>>();
        public int actTimerAdvanceIndex = 0;
        public float delayBeforeTimerAdvance = 0f;
        public int XPtoAward = 0;
        public int XPtoAward_boats = 0;

        // A combat start asked for while something is still busy, retried by Update.
        public bool enterCombatASAP = false;
        public Vector2 enterCombatAt;
        public int enterCombatRadius;
        public string enterCombatActor = "";
        #endregion

        #region non-combat turns
        /// <summary>
        /// The player acted outside combat; NPCs take their turn once the player is still.
        /// </summary>
        public bool NPCTurn_ASAP_nonCombat = false;
        /// <summary>
        /// The NPCs' turn outside combat is running.
        /// </summary>
        public bool NPCTurn_nonCombat = false;
        /// <summary>
        /// The player is walking a path outside combat.
        /// </summary>
        public bool PCTurn_nonCombat = false;
        public bool realTimeMode_readyToUpdate = false;
        public int actorAIsUpdatedThisFrame = 0;
        public string currentActorUpdating = "";
        public bool safe = false;
        #endregion

        #region queued work
        public float delayUntilNextAction = 0f;
        /// <summary>
        /// While above zero, actors and queued work are held; set when a zone change fades out.
        /// </summary>
        public float pauseTimer = 0f;
        public bool actorsAndActions_paused = false;
        public List<ActionExecution> actionsToBeExecuted = new List<ActionExecution>();
        public List<TileAffecterTimer> tileAffecterTimers = new List<TileAffecterTimer>();
        public List<ItemReactTimer> itemReactTimers = new List<ItemReactTimer>();
        public List<TriggerEffectTimer> triggerTimers = new List<TriggerEffectTimer>();
        public List<Item> updateItems = new List<Item>();
        public List<Actor> actorsToAdd = new List<Actor>();
        public List<string> actorsToRemove = new List<string>();
        public bool autosaveASAP = false;
        public bool reconstructShadowHulls_ASAP = false;
        /// <summary>
        /// The tile actors and timers are updated around this frame.
        /// </summary>
        public Vector2 updatingAt = Vector2.Zero;
        #endregion

        #region zones
        public List<SpecialZone> specialZones = new List<SpecialZone>();
        /// <summary>
        /// Zones kept loaded after leaving them, so going back skips the disk.
        /// </summary>
        public List<Zone> extraZonesInMemory = new List<Zone>();
        public string settingUpSpecialZone = "";
        public bool setupZoneASAP = false;
        public string previousZone = "";
        public bool firstTimeEnteringThisZone = false;
        public bool enteringZoneViaConsole = false;
        public bool changeToBuildModeOnZoneEntry = false;
        public bool aboutToChangeZones = false;
        public bool cantGameOverUntilNewZoneLoaded = false;
        public bool loadedCombatActTimersWithZone = false;
        public bool saveCombatActTimersOnZoneExit = false;
        public float setPartyFacingOnZoneLoad = -1f;
        public bool setReturnPathASAP = false;
        public TileCoord returnPathTC = TileCoord.NegativeOne;
        public float returnPathFacing = -1f;
        /// <summary>
        /// Numbers of the current zone's triggers that a party member stands in, so entering them
        /// fires once.
        /// </summary>
        public List<int> triggersCurrentlyStandingIn = new List<int>();
        /// <summary>
        /// Mounts taken out of the old zone on a zone change, by rider ID.
        /// </summary>
        public Dictionary<string, Actor> mounts = new Dictionary<string, Actor>();
        #endregion

        #region fleets and boarding
        public Fleet enemyFleet;
        public Fleet assistFleet;
        public TileCoord enemyFleetTC_beforeCombat;
        public TileCoord assistFleetTC_beforeCombat;
        public bool defeatedEnemyFleet = false;
        public bool fledEnemyFleet = false;
        public string boardActor_target = "";
        public string boardActor_caster = "";
        public int maxActorsBoarding = 9;
        public bool enteringBoardingZone = false;
        #endregion

        #region pathfinding buffers
        public PriorityQueue<Spot, float> openSpotList = new PriorityQueue<Spot, float>();
        public HashSet<Spot> closedSpotHashSet = new HashSet<Spot>();
        public List<Spot> validSpots = new List<Spot>();
        public int pathfindAttempts = 0;
        public int maxPathfindAttempts = 2000;
        public int pathsFound = 0;
        public int minPathsToCheck = 5;
        TileCoord nextTerrain;
        /// <summary>
        /// Scratch coordinate for tile loops.
        /// </summary>
        TileCoord t = new TileCoord(0, 0);
        #endregion

        /// <summary>
        /// Stand-in actor returned when there is no player at all.
        /// </summary>
        Actor dummyActor
        {
            get { return Data.dummyActor; }
        }
    }
}
