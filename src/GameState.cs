/*
 * Holds the saved state of one run and the rules that change it as time passes. That state covers
 * money, party rosters, the world clock, weather and wind, crew morale, locations, fog-of-war
 * grids, the journal, trigger flags and string-keyed global variables. One constructor starts a
 * new game and the other rebuilds state from a parsed save dictionary; ToString writes it back out
 * in the key=value; section form that the constructor, loadTriggerFlags and
 * createActionsOfActorFromDict read. Time flows from Update into advanceWorldTime, which drives
 * morale drift, sky darkness, the new-day routine (weather, food, wages, faction spawns, market
 * rates) and wind changes. Progress flags and counters live in the g/gt pair, where the setters
 * here store strings and stamp each write with worldTime. Party, fleet, zone and UI work goes
 * through the ZoneManager, FleetManager, InputManager and UIManager singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    /// <summary>
    /// Single mutable record of one run. Several methods reach it through Game1.currentGameState
    /// instead of this, so they act on whichever instance Game1 holds, which is the same object
    /// only when this is the live game.
    /// </summary>
    public class GameState
    {
        /// <summary>
        /// World time since the last wind change. advanceWorldTime subtracts the interval when a
        /// change fires, so any overshoot carries into the next interval instead of being lost.
        /// </summary>
        internal float wind_timer;
        /// <summary>
        /// Starts at 1, so the first wind change comes after one unit of world time; every
        /// changeWind call then replaces it with a base-plus-random interval.
        /// </summary>
        internal float wind_nextChangeInterval = 1f; // default value

        public string saveName;
        public string currentZoneName;

        public int money
        {
            get { return _money; }
            // Every assignment refreshes the money indicator with the previous amount, even when
            // the value ends up unchanged, so InputManager.I must already exist whenever money is
            // set; the load constructor writes _money directly for that reason.
            set
            {
                int oldValue = _money;
                _money = value;
                _money = Math.Max(0, _money); //we can't have LESS than zero gold (i.e. trying to set it to -500 will change it to 0)
                // Upper cap: assigning 12,000,000 stores 9,999,999.
                _money = Math.Min(_money, 9999999);
                InputManager.I.refreshMoneyIndicator(oldValue);
            }
        }

        /// <summary>
        /// ID of the actor the player controls. clearParty empties it and addToParty fills it when
        /// it is empty, so an empty string means no actor is under control;
        /// returnMissingPartyMembers treats that as a reason to pick a new player.
        /// </summary>
        public string playerActorID;

        /// <summary>
        /// Filled from the save by createObjectFromDict. The load constructor puts a non-empty
        /// value into landingParty, and removeFromParty never sends this actor to the barracks.
        /// </summary>
        public string mainPlayerActorID;

        /// <summary>
        /// Actors in the active party. addToParty refuses duplicates and pulls a joining actor out
        /// of the missing, barracks, dead and corpse lists; ToString writes each list under its own
        /// section tag.
        /// </summary>
        public List<Actor> partyActors;
        public List<Actor> partyActors_missing; //where the units go that you didn't add to your group
        public List<Actor> partyActors_barracks; //where the units go that you left at a newZone
        public List<Actor> partyActors_overboard; //where the units go that are overboard
        /// <summary>
        /// Both lists are saved as their own sections by ToString and searched by partyContains
        /// when it is asked to look beyond the active party.
        /// </summary>
        public List<Actor> partyActors_corpse;
        public List<Actor> partyActors_dead;

        public List<string> reservedActorIDs; //generic actorIDs that aren't party actors, but can still be playerActorID (used for custom party dialogue)
        /// <summary>
        /// Holds actor IDs, not actors. Both constructors make sure "player" is in it, and
        /// addToParty only adds non-boat actors while the list is shorter than getMaxPartySize.
        /// </summary>
        public List<string> landingParty; //the actors who will go inside .peaceful areas and do things according to their aiType

        public List<string> knownClasses;
        /// <summary>
        /// Kept grouped by category through sortJournalEntriesByCategory; the load constructor
        /// drops IDs that Data.journalEntries no longer defines, and a "notes" page may be inserted
        /// at index 1.
        /// </summary>
        public List<string> kj; //journal entries that the player knows about
        public List<string> journalEntries_sold; //journal entries that the player has sold for 10% of price, and can no longer view.

        public List<string> journalNote;
        public List<string> texturesToSave;

        /// <summary>
        /// Trigger ID to a list of integers. ToString writes each list as a comma-separated value
        /// under [TriggerFlags], and loadTriggerFlags parses that form back.
        /// </summary>
        public Dictionary<string, List<int>> triggersFlaggedAsDone;

        /// <summary>
        /// One TileMemory grid per zone name, indexed [x, y]. A tile whose known flag is set is
        /// drawn clear and counts as not fogged; every other tile is fog.
        /// </summary>
        public Dictionary<string, TileMemory[,]> zoneFogOfWar;
        /// <summary>
        /// Rebuilt from the named zone's grid at the end of every initFogOfWar call.
        /// </summary>
        private Texture2D fogOfWarTex2D;

        /// <summary>
        /// Actor ID to the action IDs that actor may use. setup_actionsOfPartyActor and
        /// createActionsOfActorFromDict fill it, sanitizeActionsOfActor trims it, and
        /// getActorActionsString writes it out as action0, action1 and so on.
        /// </summary>
        public Dictionary<string, List<string>> actionsOfPartyActors; //string should be an action ID that the actor has access to
        public float gameTime = 0; //TOTAL play time of game CARRIED OVER FROM LAST SAVE! (not the current session time)

        /// <summary>
        /// Values are always strings. The string setter stores spaces as %20 and
        /// getGlobalVar_string turns them back; a missing key reads as 0 from getGlobalVar and as
        /// "0" from getGlobalVar_string, which is why many checks here compare against "0".
        /// </summary>
        public Dictionary<string, string> g; // GlobalVariables (stored as strings, but can be set and retrieved as floats)
        /// <summary>
        /// Every setter and modGlobalVar stamps the key with the current worldTime, which
        /// getGlobalVarWorldTimeSinceAssigned turns into an age.
        /// </summary>
        public Dictionary<string, float> gt; // Times of GlobalVariables above

        /// <summary>
        /// Grows only through advanceWorldTime here. The day counter, the clock string and the
        /// global-variable timestamps all derive from it.
        /// </summary>
        public float worldTime = 0; //how long since the world began
        /// <summary>
        /// Time into the current day. It is reset to worldTime modulo the day length when a new day
        /// starts, and it feeds isItDaytime and getSkyBrightness.
        /// </summary>
        public float worldTime_daytimer = 0;
        /// <summary>
        /// worldTime divided by the day length, kept as a fraction. The new-day test compares its
        /// whole part with the whole part of the freshly computed value.
        /// </summary>
        public float worldTime_days = 0;

        /// <summary>
        /// Advanced with worldTime; getCrewMoraleTimeMult makes morale loss steeper as this passes
        /// 4, 20 and 50.
        /// </summary>
        public float worldTime_sinceZoneChange = 0;

        /// <summary>
        /// Keyed by zone ID; getWorldTimeSinceLastVisitToZone subtracts the stored worldTime from
        /// the current one.
        /// </summary>
        public Dictionary<string, float> zV_wT; //zoneVisit_worldTime

        /// <summary>
        /// Wind heading in degrees. changeWind moves it in 45-degree steps or re-rolls it, and -360
        /// is the value its CHANCE_TO_USE_NO_WIND branch assigns.
        /// </summary>
        public float windRot = 90;

        /// <summary>
        /// Both containers are rebuilt with identical settings in each constructor. acquireItem
        /// sends items with the cargo property to cargoInventory and everything else to
        /// stashInventory, with the held-items container as the overflow.
        /// </summary>
        public Container stashInventory;
        public Container cargoInventory;

        /// <summary>
        /// Zone ID to (location ID to Location). Most lookups use the "eral" table, and the
        /// overworld helpers treat that zone as an 800 by 500 map whose edges wrap around.
        /// </summary>
        public Dictionary<string, Dictionary<string, Location>> locations;

        /// <summary>
        /// Kill counts per actor type, stored as floats and raised by 1 in incrementKillTally;
        /// getNumberOfKills reads 0 for types never killed.
        /// </summary>
        public Dictionary<string, float> killsOfActorType;

        public WeatherType currentWeather = WeatherType.none;

        /// <summary>
        /// Kept within 0..100 by modCrewMorale; dropping below 1 opens the no-morale game-over
        /// dialogue.
        /// </summary>
        public float crewMorale = 75;

        public List<string> recentlyUsedRandomNames;

        private int _money = 0;

        private float enemyStatsMult = 1;

        private float spawnPowerLevelMod = 0;

        /// <summary>
        /// These help-gem values and hiddenUI are written into the save by ToString alongside the
        /// other one-off fields.
        /// </summary>
        public float ticsUntilHelpGemIsUsable = 0;
        public bool helpGemEnabled = true;
        public bool helpGemUnlocked = false;

        public bool hiddenUI = true;

        /// <summary>
        /// Starts a new game. Every collection begins empty, money and gameTime are 0, and "player"
        /// is the only landing-party entry.
        /// </summary>
        public GameState(string saveName, string playerActorID, string currentZoneName)
        {
            this.saveName = saveName;
            this.playerActorID = playerActorID;
            this.currentZoneName = currentZoneName;

            recentlyUsedRandomNames = new List<string>();


            #region Setup collections

            reservedActorIDs = new List<string>();
            journalNote = new List<string>();
            partyActors = new List<Actor>();
            partyActors_missing = new List<Actor>();
            partyActors_barracks = new List<Actor>();
            partyActors_dead = new List<Actor>();
            partyActors_corpse = new List<Actor>();
            partyActors_overboard = new List<Actor>();
            landingParty = new List<string>();
            knownClasses = new List<string>();
            kj = new List<string>();
            journalEntries_sold = new List<string>();
            texturesToSave = new List<string>();

            g = new Dictionary<string, string>();
            gt = new Dictionary<string, float>();

            triggersFlaggedAsDone = new Dictionary<string, List<int>>();
            killsOfActorType = new Dictionary<string, float>();

            locations = new Dictionary<string, Dictionary<string, Location>>();




            texturesToSave = new List<string>();
            zV_wT = new Dictionary<string, float>();

            actionsOfPartyActors = new Dictionary<string, List<string>>();

            zoneFogOfWar = new Dictionary<string, TileMemory[,]>();

            #endregion


            // The stash takes its slot count and volume from the STASH_INVENTORY_SIZE and
            // STASH_MAX_VOLUME globals; the same style and colour string are set in both
            // constructors.
            stashInventory = new Container("", Globals.STASH_INVENTORY_SIZE, Globals.STASH_MAX_VOLUME);
            stashInventory.style = "ui_stashBorder";
            stashInventory.bgColor = "30,25,15";

            // The cargo container holds 99 slots and only accepts items with the cargo special
            // property; its maxVolume and maxWeight are then raised far above the 100000 passed to
            // its constructor.
            cargoInventory = new Container("", 99, 100000);
            cargoInventory.style = "ui_cargoCBorder";
            cargoInventory.bgColor = "45,30,10";
            cargoInventory.canOnlyContainItemsWithThisProperty = ItemType.specialProperty.cargo;
            cargoInventory.maxVolume = 100000000000000;
            cargoInventory.maxWeight = 100000000000000;
            gameTime = 0;

            // The list is always empty at this point, so a new game's landing party is exactly
            // "player".
            if (!landingParty.Contains("player"))
            {
                landingParty.Add("player");
            }
        }

        //load from a save
        public GameState(Dictionary<string, string> v)
        {
            // saveName, playerActorID and currentZoneName must be in the dictionary, because the
            // indexer throws KeyNotFoundException for a missing key; every other key is read only
            // when present.
            saveName = v["saveName"];
            playerActorID = v["playerActorID"];
            currentZoneName = v["currentZoneName"];

            texturesToSave = new List<string>();

            // _money bypasses the setter, so the saved amount is restored without the 0..9,999,999
            // clamp and without calling into InputManager. A non-numeric value makes int.Parse
            // throw.
            if (v.ContainsKey("money"))
                _money = int.Parse(v["money"]);

            // The weather name is turned into a WeatherType through Data.stringToEnum; without the
            // key the field keeps its default of none.
            if (v.ContainsKey("currentWeather"))
                currentWeather = Data.stringToEnum<WeatherType>(v["currentWeather"]);


            #region Setup collections

            // Every collection is created before createObjectFromDict runs, so whatever that call
            // stores into them is kept; creating them afterwards would replace loaded contents
            // with empty ones.
            stashInventory = new Container("", Globals.STASH_INVENTORY_SIZE, Globals.STASH_MAX_VOLUME);
            stashInventory.style = "ui_stashBorder";
            stashInventory.bgColor = "30,25,15";

            cargoInventory = new Container("", 99, 100000);
            cargoInventory.style = "ui_cargoCBorder";
            cargoInventory.bgColor = "45,30,10";
            cargoInventory.canOnlyContainItemsWithThisProperty = ItemType.specialProperty.cargo;
            cargoInventory.maxVolume = 100000000000000;
            cargoInventory.maxWeight = 100000000000000;

            recentlyUsedRandomNames = new List<string>();
            reservedActorIDs = new List<string>();
            journalNote = new List<string>();
            partyActors = new List<Actor>();
            partyActors_missing = new List<Actor>();

            partyActors_barracks = new List<Actor>();

            partyActors_dead = new List<Actor>();
            partyActors_corpse = new List<Actor>();
            partyActors_overboard = new List<Actor>();

            landingParty = new List<string>();
            knownClasses = new List<string>();
            kj = new List<string>();
            journalEntries_sold = new List<string>();
            texturesToSave = new List<string>();

            g = new Dictionary<string, string>();
            gt = new Dictionary<string, float>();

            triggersFlaggedAsDone = new Dictionary<string, List<int>>();

            killsOfActorType = new Dictionary<string, float>();

            locations = new Dictionary<string, Dictionary<string, Location>>();
            zV_wT = new Dictionary<string, float>();

            zoneFogOfWar = new Dictionary<string, TileMemory[,]>();
            actionsOfPartyActors = new Dictionary<string, List<string>>();
            actionsOfPartyActors.Clear();

            #endregion


            //Create all the properties in this object
            DataManager.createObjectFromDict(this, v);


            // Ruin mode is switched off and all fleets are cleared before settings are applied;
            // ruin mode comes back on only if the loaded enemy stats multiplier equals the
            // hardest-mode value.
            Globals.ruinModeOn = false;
            FleetManager.I.clearFleets();


            // A main player ID is added only when it is non-empty and not already present, so
            // repeated loads never duplicate it.
            if (!landingParty.Contains(mainPlayerActorID))
                if (!String.IsNullOrEmpty(mainPlayerActorID))
                    landingParty.Add(mainPlayerActorID);

            if (!landingParty.Contains("player"))
                landingParty.Add("player");

            //Some stuff that doesn't need to be tracked by GameState itself - these relate to global game settings and only have a kind of concocted relevance in-game
            if (v.ContainsKey("AIPlan_ratingThresholdMod")) Globals.AIPlan_ratingThresholdMod = float.Parse(v["AIPlan_ratingThresholdMod"]);
            // The save key AIMaxTimePerTurnMod fills AIMaxTimePerTurnSpeedupMod; ToString writes
            // that field under the same key, so the pair round-trips.
            if (v.ContainsKey("AIMaxTimePerTurnMod")) Globals.AIMaxTimePerTurnSpeedupMod = float.Parse(v["AIMaxTimePerTurnMod"]);
            if (v.ContainsKey("playerXPMultiplier")) Globals.playerXPMultiplier = float.Parse(v["playerXPMultiplier"]);
            if (v.ContainsKey("enemyStatsMultiplier")) Globals.enemyStatsMultiplier = float.Parse(v["enemyStatsMultiplier"]);
            if (v.ContainsKey("playerBonusMove")) Globals.playerBonusMove = float.Parse(v["playerBonusMove"]);
            if (v.ContainsKey("enemySpawnPowerMod")) Globals.enemySpawnPowerMod = float.Parse(v["enemySpawnPowerMod"]);
            if (v.ContainsKey("travelDifficulty")) Globals.travelDifficulty = int.Parse(v["travelDifficulty"]);
            if (v.ContainsKey("canSaveOutsidePort")) Globals.canSaveOutsidePort = bool.Parse(v["canSaveOutsidePort"]);
            if (v.ContainsKey("timedHitsMode")) Globals.timedHitsMode = bool.Parse(v["timedHitsMode"]);
            // Window positions and list modes live on InputManager.I, so it must exist before a
            // save is loaded; each value is parsed only when its key is present.
            if (v.ContainsKey("stashListMode")) InputManager.I.stash_listModeLast = bool.Parse(v["stashListMode"]);
            if (v.ContainsKey("cargoListMode")) InputManager.I.cargo_listModeLast = bool.Parse(v["cargoListMode"]);
            if (v.ContainsKey("openStashCargoPosX")) InputManager.I.openStashCargoPos.X = float.Parse(v["openStashCargoPosX"]);
            if (v.ContainsKey("openStashCargoPosY")) InputManager.I.openStashCargoPos.Y = float.Parse(v["openStashCargoPosY"]);
            if (v.ContainsKey("openPlayerInventoryPosX")) InputManager.I.openPlayerInventoryPos.X = float.Parse(v["openPlayerInventoryPosX"]);
            if (v.ContainsKey("openPlayerInventoryPosY")) InputManager.I.openPlayerInventoryPos.Y = float.Parse(v["openPlayerInventoryPosY"]);
            if (v.ContainsKey("openCrewInventoryPosX")) InputManager.I.openCrewInventoryPos.X = float.Parse(v["openCrewInventoryPosX"]);
            if (v.ContainsKey("openCrewInventoryPosY")) InputManager.I.openCrewInventoryPos.Y = float.Parse(v["openCrewInventoryPosY"]);


            // Ruin mode is not saved itself, so it is recognised from the enemy stats multiplier it uses.
            if (Globals.enemyStatsMultiplier == Globals.ENEMY_STATS_MULTIPLIER_HARDEST_MODE)
                Globals.ruinModeOn = true;

            // ToString always writes version=1, which applyVersionFixes receives here.
            if (v.ContainsKey("version"))
                applyVersionFixes(int.Parse(v["version"]));


            //Let's go through the player journal now...
            for (int i = 0; i < kj.Count; i++)
            {
                // Drops journal IDs that are no longer defined. After RemoveAt the i-- makes the
                // loop look at the same slot again: with [a, gone, b], removing index 1 shifts b
                // into slot 1, which is then checked.
                if (!Data.journalEntries.ContainsKey(kj[i]))
                {
                    kj.RemoveAt(i);
                    i--;
                    continue;
                }
            }

            //And refresh the player's notes on the journal pause menu
            if (Game1.firstGameLoaded)
            {
                // Only when Game1.firstGameLoaded is set. A non-empty journal without a notes page
                // gets "notes" at index 1, right after the first entry.
                if (kj.Count > 0)
                    if (!kj.Contains("notes"))
                        kj.Insert(1, "notes");

                // Every note text box is cleared before refilling, so boxes beyond the saved notes
                // don't keep text from a previous game.
                foreach (UITextInput input in (InputManager.I.journalWindow.uiPartsDict["notesInput"] as UIGroup).uiParts)
                {
                    input.text = "";
                }

                // Saved notes fill boxes named note0, note1 and so on in order, so the journal
                // window needs a box for each saved note; the dictionary indexer throws on a
                // missing name.
                int i = 0;
                foreach (string note in journalNote)
                {
                    (InputManager.I.journalWindow.uiPartsDict["notesInput"] as UIGroup).uiPartsDict["note" + i].text = note;
                    i++;
                }
            }
        }

        /// <summary>
        /// World time moves only in travel mode with no interaction delay pending, and only while a
        /// boat-type player actor is moving; those ticks eat food at day change and affect morale.
        /// A player on foot or a stationary boat leaves the clock unchanged.
        /// </summary>
        public void Update(float elapsedTime, Actor playerActor)
        {
            if (InputManager.I.delay_preventInteraction > 0 || InputManager.I.currentMode != InputManager.gameMode.travel) return;

            if (Data.actorTypes_array[playerActor.actorTypeIDnum].iAmABoat)
                if (playerActor.movement != Vector2.Zero)
                {
                    advanceWorldTime(elapsedTime, true, true);
                }
        }

        /// <summary>
        /// Advances every world clock by time, applies time-based morale drift, recolours overworld
        /// darkness, and fires the new-day and wind routines when their thresholds pass.
        /// consumeFood defaults to false, so only callers that opt in, such as Update, eat food at
        /// a day change.
        /// </summary>
        public void advanceWorldTime(float time, bool consumeFood = false, bool affectMorale = true)
        {
            worldTime += time;
            worldTime_daytimer += time;
            worldTime_sinceZoneChange += time;

            if (affectMorale)
            {
                // getCrewMoraleTimeMult returns a rate per unit of time, so longer steps cost
                // proportionally more: a rate of -0.05 over 2 units removes 0.1 morale.
                modCrewMorale(time * getCrewMoraleTimeMult());
            }

            if (ZoneManager.I.z.overworld)
            {
                // On the overworld the camera and the zone get the same darkness colour on every
                // advance, which keeps the two in step with the clock.
                Game1.camera.darknessColor = getOutdoorZoneDarknessColor(getCurrentLocation());
                ZoneManager.I.z.darknessColor = Game1.camera.darknessColor;
            }

            //check if a new day
            if ((int)convertWorldTimeToDays(worldTime) > (int)worldTime_days)
            {
                worldTime_daytimer = worldTime % Globals.WORLDTIME_DAY_LENGTH;
                worldTime_days = convertWorldTimeToDays(worldTime);


                // affectMorale drives both the morale penalties and crew wages, so a call with
                // affectMorale false also pays no wages.
                newDay_stuff(consumeFood, affectMorale, affectMorale);

                // Runs on days whose whole number is a multiple of 30, such as day 30, 60 or 90.
                if (Math.Floor(worldTime_days) % 30 == 0)
                    newMonth_stuff();
            }

            // Overshoot carries over: with an interval of 15 and wind_timer at 15.4, the timer
            // drops to 0.4 before changeWind picks the next interval. Only one change fires per
            // call, even after a long jump.
            wind_timer += time;

            if (wind_timer > wind_nextChangeInterval)
            {
                wind_timer -= wind_nextChangeInterval;
                changeWind();
            }
        }


        /// <summary>
        /// Daytime is the open window where the day timer is strictly between 2.4 and about 20.4;
        /// both boundaries count as night.
        /// </summary>
        public bool isItDaytime()
        {
            if (worldTime_daytimer > 2.4f && worldTime_daytimer < 20.400002f)
                return true;
            
            return false;
        }

        /// <summary>
        /// Realtime only when the global realtime option is on and the current zone is not in
        /// combat.
        /// </summary>
        public bool isItRealtimeMode()
        {
            if (!Globals.realtimeMode) return false;
            if (ZoneManager.I.combatMode) return false;

            return true;
        }

        /// <summary>
        /// Daily routine called from advanceWorldTime: new weather, zone reactions and the tNewDay
        /// trigger always run. Food, wages, faction fleet spawns, end-of-day effects, KO recovery,
        /// market rates and the travel info refresh only run when a player fleet exists, because of
        /// the early return below.
        /// </summary>
        private void newDay_stuff(bool consumeFood, bool affectMorale, bool payCrew)
        {
            changeWeather();

            // Four staggered zone reactions, 0.1 s apart, whose last argument steps 0, 200, 400,
            // 600.
            UIManager.I.timer(0.1f,"reactZone200","newDay",0,"",0);
            UIManager.I.timer(0.2f,"reactZone200","newDay",0,"",200);
            UIManager.I.timer(0.3f,"reactZone200","newDay",0,"",400);
            UIManager.I.timer(0.4f,"reactZone200","newDay",0,"",600);

            
            // The tNewDay global trigger runs only when it is defined and its own checks pass for
            // the current player.
            if (Data.globalTriggers.ContainsKey("tNewDay"))
                if (Data.globalTriggers["tNewDay"].checkIfCanTrigger(ZoneManager.I.getPlayer(false, false), true))
                    Data.globalTriggers["tNewDay"].executeTrigger(ZoneManager.I.getPlayer(false, false));

            if (FleetManager.I.getPlayerFleet() == null) return;

            // Crew count plus a held actor that is controllable, the same count
            // getFoodConsumedPerDay uses; here it sets the day's wages.
            int totalCrewSize = (int)FleetManager.I.getPlayerFleet().getNumCrew();
            
            if (InputManager.I.heldActor != null)
                if (InputManager.I.heldActor.controllable)
                    totalCrewSize++;
            

            float delay;

            int foodRequired;
            int foodAvail;
            float multiplier;
            float adjustedMult;
            if (consumeFood)
            {
                foodRequired = getFoodConsumedPerDay();
                // Food is counted in the cargo container only.
                foodAvail = cargoInventory.numOfItem("food");

                // When food falls short, a single foodDX item covers the whole shortfall and no
                // morale is lost. Without one, morale is scaled and then cut: 3 food for 8 needed
                // gives a multiplier of 0.625 and a scale of 1 - 0.4 × 0.625 = 0.75, so morale 80
                // falls to 60 and then by 1.25 to 58.75.
                if (foodAvail < foodRequired)
                {
                    if (cargoInventory.numOfItem("foodDX") > 0)
                    {
                        cargoInventory.removeItem("foodDX", 1);
                    }
                    else if(affectMorale)
                    {
                        multiplier = (1f - (float)foodAvail / (float)foodRequired);
                        adjustedMult = (1f - 0.39999998f * multiplier);
                        multiplyCrewMorale(adjustedMult);

                        modCrewMorale(-2 * multiplier);

                        // The out-of-food effect and floating text are skipped while quickslots
                        // and character stats are hidden.
                        if (!InputManager.I.ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL)
                        {
                            Camera.addFXtoQueue("circleExplosion_fancy_moraleLoss2", "White", UIManager.I.windowsDict["travelInfo"].position + UIManager.I.windowsDict["travelInfo"].uiPartsDict["morale"].position - new Vector2(18, 16), true);
                            UIManager.I.addDamageNumber("OUT OF FOOD!!", ZoneManager.I.getPlayer(false, false).position, false, false, true, -1);
                        }                     
                    }
                }

                // The full requirement is always requested from cargo, whether or not that much is
                // held.
                cargoInventory.removeItem("food", foodRequired);
            }

            float foodRequired_new;
            if (payCrew)
            {
                // Wages are 1 money per crew member beyond the first two: a count of 8 costs 6,
                // and 2 or fewer cost nothing. If the purse can't cover the amount, nothing is
                // paid and morale drops by 1 unless it is already 5 or below.
                foodRequired_new = totalCrewSize;
                foodRequired_new -= 2; //captain and first mate get days free
                foodRequired_new = Math.Max(0, foodRequired_new);
                foodRequired_new *= 1;
                foodRequired_new = (int)foodRequired_new;

                if (Game1.currentGameState.money >= foodRequired_new)
                {
                    Game1.currentGameState.money -= (int)foodRequired_new;
                }
                else
                {
                    if (crewMorale > 5)
                        modCrewMorale(-1);
                }
            }


            //We start at 0.1s because the player takes some time to start moving
            delay = 0.1f;
            // In boat zones each faction gets a merchant fleet spawn and then a battle fleet
            // spawn, 0.15 s apart: with three factions the six timers fire at 0.1, 0.25, 0.4,
            // 0.55, 0.7 and 0.85 s.
            if (ZoneManager.I.z.boatZone)
            {
                foreach (Faction faction in Data.factions.Values)
                {
                    UIManager.I.timer(delay, "spawnFactionFleets_merchant", faction.ID, -1, "", -1);
                    delay += 0.15f;
                    UIManager.I.timer(delay, "spawnFactionFleets_battle", faction.ID, -1, "", -1);
                    delay += 0.15f;
                }
            }

            // End-of-day effects run on every boat and every crew member. A KO effect on HPMax has
            // its magnitude raised by 1 each day and is removed once that reaches 0, so a
            // magnitude of -3 clears after three days; each KO'd crew member costs 0.1 morale a
            // day while morale is above 30.
            foreach (Actor s in FleetManager.I.getPlayerFleet().getBoats())
            {
                s.updateActiveEffects_endDay();

                foreach (Actor d in s.crew)
                {
                    d.updateActiveEffects_endDay();

                    if (d.getActiveEffect("HPMax", "KO") != null)
                    {
                        d.getActiveEffect("HPMax", "KO").magnitude++;
                        if (d.getActiveEffect("HPMax", "KO").magnitude >= 0)
                            d.removeAVEffect("KO");

                        if(affectMorale)
                            if(crewMorale > 30)
                                modCrewMorale(-0.1f);
                    }
                }
            }

            // Only ports in the "eral" table get market updates, and that key must exist because
            // the indexer is used directly.
            foreach (Location loc in locations["eral"].Values)
                if (loc.port) newDay_updateMarketRates(loc);

            InputManager.I.refreshTravelInfoWindow();
        }

        private void newMonth_stuff()
        {
            
        }

        /// <summary>
        /// Rotates the trade special. The pair picked last time (the next_ variables) becomes
        /// current, and a fresh pair becomes next. l1 is a cafe-icon port that can change faction
        /// and has no hidden or sport tag; l2 is another cafe-icon port within 100 tiles of l1 with
        /// a different trade good, and l2's good is the one paired with l1.
        /// </summary>
        public void refreshTradeSpecial()
        {
            List<string> excludeList = new List<string>();
            excludeList.Add("hidden");
            excludeList.Add("sport");

            Location l1 = getRandomLocation("eral", true, TileCoord.One, -1, -1, "", "sign_icon_cup", "", true, excludeList); //first location is the first randomly generated place
            Location l2 = getRandomLocation("eral", true, l1.xy, 100, -1, l1.ID, "sign_icon_cup", "", true, null); //second location is another place with a different trade good
            // Re-rolls l2 until its trade good differs from l1's.
            while (l2.tradeGood_itemTypeID == l1.tradeGood_itemTypeID)
                l2 = getRandomLocation("eral", true, l1.xy, 100, -1, l1.ID, "sign_icon_cup", "", true, null);

            // getGlobalVar_string returns "0" for a missing key, so only the very first run takes
            // the else branch.
            if (getGlobalVar_string("next_tradeSpecial_locID") != "0") //swap the one we just got with the one we normally have
            {
                setGlobalVar("tradeSpecial_locID", getGlobalVar_string("next_tradeSpecial_locID"));
                setGlobalVar("tradeSpecial_goodsID", getGlobalVar_string("next_tradeSpecial_goodsID"));
            }
            else //create a default for initial first time run
            {
                // First run: next_ is seeded and the method calls itself twice. The first nested
                // call moves this call's pair into current and picks a new next; the second moves
                // that into current; the lines below then set next back to this call's pair.
                setGlobalVar("next_tradeSpecial_locID", l1.ID);
                setGlobalVar("next_tradeSpecial_goodsID", l2.tradeGood_itemTypeID);
                
                refreshTradeSpecial();
                refreshTradeSpecial();
            }

            setGlobalVar("next_tradeSpecial_locID", l1.ID);
            setGlobalVar("next_tradeSpecial_goodsID", l2.tradeGood_itemTypeID);
        }

        /// <summary>
        /// Applies the change gathered the day before, snapping to 100 if it would cross it, then
        /// gathers tomorrow's change from wealth and nearby ports and clamps the rate. Example:
        /// rate 95 with a change of +8 becomes 100, not 103; rate 96 with +2 becomes 98.
        /// </summary>
        private void newDay_updateMarketRates(Location l)
        {
            //Nudge market's influence towards 100% thanks to supply and demand
            if (l.marketRate < 100 && l.marketRate + l.marketRate_newDay_change > 100)
                l.marketRate = 100;
            else if (l.marketRate > 100 && l.marketRate + l.marketRate_newDay_change < 100)
                l.marketRate = 100;
            else
                l.marketRate += l.marketRate_newDay_change;
            
            // Reset before new pressure is added, so the checks below compare marketRate alone
            // with 100 and the pressure gathered here takes effect on the next day.
            l.marketRate_newDay_change = 0;

            //Add market pressure from the location's own wealth
            if (l.marketRate + l.marketRate_newDay_change < 100)
                l.marketRate_newDay_change += (0.5f) * (l.wealthLevel / 100);

            //Add market pressure from nearby ports of the same faction, nudging it upwards
            if (l.marketRate + l.marketRate_newDay_change < 100)
                foreach (Location loc in locations[l.zoneThisLocationIsIn].Values)
                {
                    if (!loc.port) continue;
                    if (l.getFactionID() != loc.getFactionID()) continue;

                    if(getOverworldDistance(l.xy, loc.xy) < 120)
                        l.marketRate_newDay_change += (0.5f) * (loc.wealthLevel / 100);
                }

            //Previous changes might have put us over the limit, so let's prune the result here to ensure we're in the range we want
            if (l.marketRate > 100)
                l.marketRate = Math.Max(100, l.marketRate - Globals.MARKET_RATE_DECREASE_PER_DAY_BASE);
            l.marketRate = Math.Max(Globals.MARKET_RATE_MINIMUM, l.marketRate);
            l.marketRate = Math.Min(Globals.MARKET_RATE_MAXIMUM, l.marketRate);
        }

        /// <summary>
        /// Picks the next interval, then sets a new heading from a nearby wind beacon, a random
        /// re-roll, or a turn of one 45-degree step, and on the overworld queues zone reactions and
        /// special spawns.
        /// </summary>
        private void changeWind()
        {
            wind_nextChangeInterval = Globals.WORLDTIME_WIND_CHANGE_BASE + ((float)Game1.random.NextDouble() * Globals.WORLDTIME_WIND_CHANGE_RANDOM); // 14 - 16 seconds per change.

            // Check for wind beacons (these can shift the wind too)
            float beaconRot = -1;
            // A wind-beacon item within 30 tiles of the player offers its rotation as a heading;
            // -1 means no beacon was found.
            if (ZoneManager.I.getPlayer(false, false) != null)
            {
                Item beacon = ZoneManager.I.getNearestItem(ZoneManager.I.getPlayer(false, false).positionTC, 30, "", ItemType.specialProperty.windBeacon);
                if (beacon != null)
                    beaconRot = beacon.rot;
            }

            // Do stuff with beacon
            if (beaconRot != -1 && Game1.random.NextDouble() < Globals.CHANCE_TO_USE_WINDBEACON_ROT)
            {
                // With a beacon in range, CHANCE_TO_USE_WINDBEACON_ROT decides whether the wind
                // takes its heading outright.
                windRot = beaconRot;
            }
            else
            {
                //So basically, if wind rot is -360, we chance things to change to something else, or the wind keeps being -360
                bool rotChangeChanced = false;
                // While windRot is -360 a re-roll is forced on every change; otherwise
                // CHANCE_TO_USE_RANDOM_WIND_ROT decides.
                if (windRot == -360) rotChangeChanced = true;
                if (Game1.random.NextDouble() < Globals.CHANCE_TO_USE_RANDOM_WIND_ROT) rotChangeChanced = true;
                // Without a re-roll the heading turns by -45, 0 or +45, since Next(-1, 2) returns
                // -1, 0 or 1.
                if (rotChangeChanced)
                {
                    // A re-roll gives -360 with CHANCE_TO_USE_NO_WIND, else any whole degree from
                    // 0 to 359.
                    if (Game1.random.NextDouble() < Globals.CHANCE_TO_USE_NO_WIND)
                        windRot = -360;
                    else
                        windRot = Game1.random.Next(0, 360);
                }
                //Otherwise, just rotate a bit!
                else
                    windRot += Game1.random.Next(-1, 2) * 45;
            }

            // Every branch ends by passing the heading through Data.getNearestRot with a step of
            // 45 and -360 as its third argument.
            windRot = Data.getNearestRot(windRot, 45, -360);

            // On the overworld a wind change queues four zone reactions, the gale, gust and loot
            // special spawns, and the current weather's overworld spawns, staggered from 0.1 to
            // 0.8 s.
            if (ZoneManager.I.z.overworld)
            {
                UIManager.I.timer(0.1f, "reactZone200", "wind", 24, "", 0);
                UIManager.I.timer(0.2f, "reactZone200", "wind", 24, "", 200);
                UIManager.I.timer(0.3f, "reactZone200", "wind", 24, "", 400);
                UIManager.I.timer(0.4f, "reactZone200", "wind", 24, "", 600);

                UIManager.I.timer(0.5f, "applySpecialSpawn", "overworld_hazard_gale", -1, "", -1);
                UIManager.I.timer(0.6f, "applySpecialSpawn", "overworld_hazard_gust", -1, "", -1);
                UIManager.I.timer(0.7f, "applySpecialSpawn", "overworld_loot1", -1, "", -1);

                foreach (string specSpawn in Data.weather[currentWeather].specialSpawnOnOverworld)
                    UIManager.I.timer(0.8f, "applySpecialSpawn", specSpawn, -1, "", -1);
            }
        }

        /// <summary>
        /// Daily weather step. From clear weather a weather beacon within 30 tiles may bring its
        /// own weather, otherwise rain comes with a 12.5% chance; a storm always eases to rain, and
        /// any other weather clears unless a 1.5% roll keeps it.
        /// </summary>
        private void changeWeather()
        {
            int weatherBeaconVal = -1;

            TileCoord weatherBeaconTC = new TileCoord();
            if (ZoneManager.I.getPlayer(false, false) != null)
            {
                Item beacon = ZoneManager.I.getNearestItem(ZoneManager.I.getPlayer(false, false).positionTC, 30, "", ItemType.specialProperty.weatherBeacon);
                if (beacon != null)
                {
                    weatherBeaconTC = ZoneManager.I.getNearestItem_tc(ZoneManager.I.getPlayer(false, false).positionTC, 30, "", ItemType.specialProperty.weatherBeacon);
                    // The beacon's quantity minus one is the weather index later passed to
                    // Data.intToEnum, so a quantity of 1 gives index 0.
                    weatherBeaconVal = beacon.quantity - 1;
                }
            }


            //Currently clear weather: a nearby weather beacon may bring its weather, otherwise there's a chance of rain
            if (currentWeather == WeatherType.none)
            {
                // Chance of the beacon's weather: 0 with no beacon, 0.5 with one, plus 0.06 for
                // each tile closer than 10. Example: a beacon 4 tiles away gives 0.5 + 6 × 0.06 =
                // 0.86.
                float chanceOfNotNone = 0.5f;

                if (weatherBeaconVal == -1)
                    chanceOfNotNone = 0;
                else
                {
                    float d = weatherBeaconTC.distanceInTiles(ZoneManager.I.getPlayer(false, false).positionTC);
                    if (d < 10)
                        chanceOfNotNone += ((10 - d) * 0.06f);
                }

                // The rain roll is a second, independent draw made only when the beacon roll
                // fails.
                if (Game1.random.NextDouble() < chanceOfNotNone)
                    setWeather(Data.intToEnum<WeatherType>(weatherBeaconVal)); //(we're just going off index values here, might not be the best to do it this way but who knows!)
                else if (Game1.random.NextDouble() < 0.125f)
                    setWeather(WeatherType.rain);

                //else, it's none.
            }
            //Changing weather from something not base
            else
            {
                switch (currentWeather)
                {
                    case WeatherType.storm:

                        setWeather(WeatherType.rain);
                        break;

                    // Every weather other than storm and none lands here.
                    default:

                        //small chance that the current weather stays
                        if (!(Game1.random.NextDouble() < 0.015f))
                            setWeather(WeatherType.none);
                        break;
                }
            }

            //Put spice into the overworld here
            if (ZoneManager.I.z.overworld)
            {
                // Overworld spawns for the new weather are queued at 0.3 s; Data.weather needs an
                // entry for every WeatherType, none included, because the indexer is used
                // directly.
                foreach (string specSpawn in Data.weather[currentWeather].specialSpawnOnOverworld)
                    UIManager.I.timer(0.3f, "applySpecialSpawn", specSpawn, -1, "", -1);
            }
        }

        /// <summary>
        /// Stops every weather song, not only the outgoing one, each time the weather is set.
        /// </summary>
        public void setWeather(WeatherType newWeather)
        {
            currentWeather = newWeather;

            foreach (Weather w in Data.weather.Values)
                SoundManager.I.stopSound(w.song);
        }

        /// <summary>
        /// Runs the weather's combat action on the actor's own tile and reports whether one ran; an
        /// empty action string means this weather has none.
        /// </summary>
        public bool executeWeatherActionOnTarget(Actor a)
        {
            if(Data.weather[currentWeather].combatActionOnActors != "")
            {
                ZoneManager.I.executeAction(a.positionTC, Data.weather[currentWeather].combatActionOnActors, a.positionTC);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Triangle wave over the day: 0 at the start, rising to 1 at the half-day mark and falling
        /// back toward 0. At a quarter of the day 0.25 × 2 gives 0.5; at three quarters 1.5
        /// reflects to 0.5.
        /// </summary>
        public float getSkyBrightness()
        {
            float brightness = ((Game1.currentGameState.worldTime_daytimer / Globals.WORLDTIME_DAY_LENGTH)) * 2f;
            if (brightness > 1f)
                brightness = 1f - (brightness - 1f);

            return brightness;
        }

        /// <summary>
        /// truncateToInt drops the fractional day but still returns a float: 2.75 days becomes 2.
        /// </summary>
        public float convertWorldTimeToDays(float wtime, bool truncateToInt = false)//converts in-game worldTime value to a float that equals days (1 day = 24)
        {
            if (truncateToInt)
                return (int)(wtime / Globals.WORLDTIME_DAY_LENGTH);
            
            return wtime / Globals.WORLDTIME_DAY_LENGTH;
        }

        /// <summary>
        /// Builds a 12-hour label from worldTime modulo the day length. Example: 13.5 is past 12,
        /// so it reads evening; 13.5 mod 12 = 1.5 gives hour floor(1.5) + 1 = 2 and 30 minutes, so
        /// "2:30 Even". The hour shown is one more than the whole part, so 0.25 reads "1:15 Morn".
        /// </summary>
        public string getHourMinTime()
        {
            string result = "";

            bool isAM = true;
            float currentHours = Game1.currentGameState.worldTime;

            currentHours = currentHours % Globals.WORLDTIME_DAY_LENGTH;

            float clockRange = 12f;

            if (currentHours > clockRange)
                isAM = false;

            currentHours = currentHours % clockRange;

            result += (Math.Floor(currentHours) + 1).ToString();
            result += ":";
            float minutes = (float)Math.Floor((currentHours % 1 * 60));

            // Pads single-digit minutes with a leading zero, so 5 minutes prints as 05.
            if (minutes < 10)
                result += "0";
            result += minutes.ToString();

            if (isAM)
                result += " Morn";
            else
                result += " Even";

            return result;
        }

        /// <summary>
        /// Steps through Data.days by whole day number: with 7 entries, day 9.4 gives index 2.
        /// </summary>
        public Day whatDayIsIt()
        {
            int num = (int)(worldTime_days % Data.days.Count);
            return Data.days[num];
        }

        /// <summary>
        /// Month 1 to 9 from 30-day months that wrap after nine: day 45 gives month 2, and day 275
        /// wraps back to month 1.
        /// </summary>
        public int whatMonthIsIt(float days)
        {
            return (int)((days / 30) % 9) + 1;
        }

        /// <summary>
        /// One unit per crew member plus a held controllable actor. At travel difficulty 0 or below
        /// the count is halved and rounded up, and the result is never below 1: 7 crew plus one
        /// held actor at difficulty 0 eat ceil(4) = 4. With no player fleet it returns 0.
        /// </summary>
        public int getFoodConsumedPerDay()
        {
            if (FleetManager.I.getPlayerFleet() == null) return 0;

            int count = (int)FleetManager.I.getPlayerFleet().getNumCrew();

            if (InputManager.I.heldActor != null)
                if (InputManager.I.heldActor.controllable)
                    count++;
            
            int result = count;
            if (Globals.travelDifficulty <= 0)
                result = (int)Math.Ceiling(result * 0.5f);

            result = Math.Max(result, 1);

            return result;
        }

        /// <summary>
        /// Night gives (0.4, 0.4, 0.6) and brightness 0.5 gives (0.725, 0.725, 0.825); channels
        /// above 1 are clamped by Color. applyTownZoneColorMult doubles brightness first, and a
        /// location then adds its own per-channel darkness adjustments.
        /// </summary>
        public Color getOutdoorZoneDarknessColor(Location loc = null, bool applyTownZoneColorMult = false)
        {        
            float skyBrightness = getSkyBrightness();
            if (applyTownZoneColorMult)
                skyBrightness *= 2;

            Color result = new Color((skyBrightness * 0.65f) + 0.4f, (skyBrightness * 0.65f) + 0.4f, (skyBrightness * 0.45f) + 0.6f);

            if (loc != null)
                result = Data.addToColor(result, loc.adjustDarknessR, loc.adjustDarknessG, loc.adjustDarknessB);

            return result;
        } 

        /// <summary>
        /// Zones never visited have no zV_wT entry and read as 100000000, so age checks treat them
        /// as visited long ago.
        /// </summary>
        public float getWorldTimeSinceLastVisitToZone(string zoneID)
        {
            if (Game1.currentGameState.zV_wT.ContainsKey(zoneID))
            {
                return (worldTime - Game1.currentGameState.zV_wT[zoneID]);
            }
            else return 100000000;
        }

        /// <summary>
        /// Distance on an 800 by 500 map whose edges wrap, taking the shorter way round on each
        /// axis. Example: (10, 10) to (790, 490) gives dx 780 → 20 and dy 480 → 20, so √800 ≈ 28.3
        /// rather than about 923.
        /// </summary>
        public float getOverworldDistance(TileCoord tc1, TileCoord tc2)
        {
            float distance = 0;

            Vector2 v = new Vector2(0, 0);
            v.X = Math.Abs(tc1.X - tc2.X);
            if (v.X > 400)
                v.X = 800 - v.X;
            v.Y = Math.Abs(tc1.Y - tc2.Y);
            if (v.Y > 250)
                v.Y = 500 - v.Y;
            distance = v.Length();

            return distance;
        }

        //-----------------------------------------------------------
        //-----------------------Location---------------------------
        //-----------------------------------------------------------

        public Location getLocation(string locationID)
        {
            // Searches every zone table and returns the first match in dictionary order; null when
            // no table holds the ID.
            foreach (string zone in locations.Keys)
                foreach (string loc in locations[zone].Keys)
                    if (loc == locationID)
                        return locations[zone][locationID];

            return null;
        }

        /// <summary>
        /// Returns the first location in the zone within maxSearchDistance tiles of XY in
        /// dictionary order, not the nearest one. Distance is plain distanceInTiles without the
        /// overworld wrap, and an unknown zone or no match gives null.
        /// </summary>
        public Location getLocation(string zoneID, TileCoord XY, float maxSearchDistance = 2)
        {
            if (locations.ContainsKey(zoneID))
            {
                foreach (Location loc in locations[zoneID].Values)
                    if (loc.xy == XY || loc.xy.distanceInTiles(XY) <= maxSearchDistance)
                        return loc;
            }
            else
                return null;

            return null;
        }

        //this is only for when you're not in an outdoor zoneID (with a certain XY), but you want to know if you're in a certain named zone (i.e. the overworld)
        public Location getLocation_byItsZone(string locationZone)
        {
                // Compares locationZone against each location's getZoneID(), so it finds the
                // location whose zone you are standing in; the first match across all tables wins.
                foreach (string z in locations.Keys)
                    foreach (Location loc in locations[z].Values)
                        if (loc.getZoneID() == locationZone)
                            return loc;

            return null;
        }

        /// <summary>
        /// A zone with a locID is looked up by that ID; otherwise the location owning the zone, if
        /// any, is found by getLocation_byItsZone, and null means neither applies.
        /// </summary>
        public Location getCurrentLocation()
        {
            if (ZoneManager.I.z.locID != "")
                return getLocation(ZoneManager.I.z.locID); //Basically any place of which we have a specific entry

            //We're somewhere generic like the overworld or ruins, might have XY
            return getLocation_byItsZone(ZoneManager.I.z.ID);
        }

        /// <summary>
        /// Reloads location definitions from defaultLocations.txt, plus the mod folders when mods
        /// add locations. With no ID every location is replaced and procgen groves and dens are
        /// rebuilt; with an ID only that "eral" location takes its freshly loaded state and the
        /// rest come back from the backup.
        /// </summary>
        public void resetLocation(string locID = "")
        {
            bool empty = locID == "";

            Dictionary<string, Dictionary<string, Location>> backup = new Dictionary<string, Dictionary<string, Location>>();
            // The backup copies only the outer dictionary, so its per-zone dictionaries are the
            // same objects as in locations.
            if (!empty)
                backup = new Dictionary<string, Dictionary<string, Location>>(locations);

            locations.Clear();

            // The default file is loaded with addingLocationModsOnly set before the mod folders,
            // and the flag is cleared afterwards so later loads aren't filtered by it.
            if (DataManager.I.modsAddLocations)
            {
                List<string> excludedMods = DataManager.getExcludeMods();

                //Default at first
                DataManager.I.addingMissingLocationsOnly = false;
                DataManager.I.addingLocationModsOnly = true; //ensure this is set to TRUE, so we only load the mods
                DataManager.loadTextFile("Content/SystemSaves/defaultLocations.txt");

                //The other stuff, if we're allowing mods to work as well
                DataManager.loadTextFilesInFolder(Data.filepath_ModData, excludedMods, true);
                DataManager.loadTextFilesInFolder(Data.filepath_ModData_Steam, excludedMods, true);
                DataManager.I.addingLocationModsOnly = false;
            }
            else //load normally, we are not adding mods
                DataManager.loadTextFile("Content/SystemSaves/defaultLocations.txt");

            DataManager.I.addingMissingLocationsOnly = false;

            if (!empty)
            {
                Dictionary<string, Dictionary<string, Location>> freshLocCollection = new Dictionary<string, Dictionary<string, Location>>(locations);
                locations.Clear();

                locations = backup;
                // locID must exist in the freshly loaded "eral" table and "eral" must exist in the
                // backup, since both indexers throw otherwise.
                locations["eral"][locID] = freshLocCollection["eral"][locID]; //only this one location gets its freshly loaded state
            }

            if (empty)
                createProcgenLocations(); //Locations are all being reset, so might as well bring in some cool procgen locations :)
        }

        /// <summary>
        /// Clears the grove counters and every set piece's _added flag, then rebuilds groves and
        /// dens only when the current zone is "eral". The counters are cleared even when the
        /// rebuild is refused.
        /// </summary>
        public void resetProcgenLocations()
        {
            setGlobalVar("grovesDiscovered", 0);
            setGlobalVar("spGroveEnc", 0);

            foreach (string s in Data.setPieces.Keys)
                setGlobalVar(s + "_added", 0);
            
            if ("eral" == ZoneManager.I.z.ID)
            {
                createProcgenLocations();
                Game1.debug_drawString("NOTE", "Procgen locations reset complete!");
            }
            else
                Game1.debug_error("Can only reset procgen locations while in overworld!");
        }

        /// <summary>
        /// Loads location definitions in add-missing mode, mods first so their entries take
        /// precedence over the defaults, and compares the location total before and after. Only
        /// when the total grew does it walk every zone and place a marker item on each location
        /// tile that lacks one, saving and releasing zones it had to load.
        /// </summary>
        public void addMissingLocations(bool modLocationsOnly = false)
        {
            int originalLocationCount = 0;
            foreach (string zone in locations.Keys)
                originalLocationCount += locations[zone].Count;

            DataManager.I.addingMissingLocationsOnly = true;

            //Addon Locations Support
            if (DataManager.I.modsAddLocations)
            {
                List<string> excludedMods = DataManager.getExcludeMods();
                DataManager.I.addingLocationModsOnly = true;
                DataManager.loadTextFilesInFolder(Data.filepath_ModData, excludedMods, true);
                DataManager.loadTextFilesInFolder(Data.filepath_ModData_Steam, excludedMods, true);
                DataManager.I.addingLocationModsOnly = false;
            }

            //Now do defaultLocations after mod locations, which means any modded locations are going to be used preferentially over defaults
            if (!modLocationsOnly)
                DataManager.loadTextFile("Content/SystemSaves/defaultLocations.txt");
            DataManager.I.addingMissingLocationsOnly = false;


            int newLocationCount = 0;

            foreach (string zone in locations.Keys)
                newLocationCount += locations[zone].Count;

            // Only the total count is compared; an unchanged total ends the method without
            // touching any zone.
            if (originalLocationCount == newLocationCount) //didn't have to refresh locations because no new ID's were found
                return;

            //We have to add some locations
            foreach (string zone in locations.Keys)
            {
                //get zone
                Zone z = null;
                // The loaded zone is used directly; any other zone is pulled in through
                // loadSpecialZone, and a zone that can't be found is logged and skipped.
                if (ZoneManager.I.z != null && ZoneManager.I.z.ID == zone) //this zone is currently loaded
                    z = ZoneManager.I.z;
                else //this zone isnt loaded, pull it in. if it doesnt exist, skip this
                {
                    var sz = ZoneManager.I.loadSpecialZone(zone);
                    if (sz == null)
                    {
                        Game1.debug_error("No such zone as " + zone + " found to put Location into");
                        continue;
                    }
                    else
                        z = sz.zone;
                }

                bool zoneHasChanged = false;

                //Add each location, only if they dont already exist
                foreach (Location loc in locations[zone].Values)
                {
                    // Locations for which checkForZoneBounds returns true are skipped before the
                    // tile lookup.
                    if (z.checkForZoneBounds(loc.xy))
                        continue;
                    
                    bool addTheLoc = false;

                    Tile t = z.tiles[loc.xy.X, loc.xy.Y];
                    // A tile that already has an item with the location property is left alone, so
                    // repeated runs don't stack markers.
                    if (t.hasAnyItemsWithProperty(ItemType.specialProperty.location, null))
                        addTheLoc = true; //Tile already has one

                    //create item, put on the tile
                    if (!addTheLoc)
                    {
                        Item newLocItem;
                        // Marker choice: the location's own item when set, the port item for
                        // ports, else the base item. Undiscovered locations get a buried marker,
                        // and specialInfoTC ties the item to the location's coordinates.
                        if (loc.locationItem != "")
                            newLocItem = new Item(loc.locationItem, -1, -1);
                        else if (loc.port)
                            newLocItem = new Item("port_bighouses3", -1, -1);
                        else
                            newLocItem = new Item("locBase", -1, -1);

                        if(!loc.discovered)
                            newLocItem.buried = true;

                        newLocItem.specialInfoTC = loc.xy;
                        t.addItem(newLocItem);
                        zoneHasChanged = true;
                    }
                }

                // A zone registered as a special zone is saved only when a marker was placed, and
                // is removed from specialZones either way.
                if (ZoneManager.I.getSpecialZone(z.ID) != null)
                {
                    if(zoneHasChanged)
                        ZoneManager.I.saveZone(ref z);
                    ZoneManager.I.specialZones.Remove(ZoneManager.I.getSpecialZone(z.ID));
                }
            }
        }

        //grove stuff ------------------------------------------------------------------
        private void createProcgenLocations()
        {
            // The name pools are copies of Data's lists; each grove takes one prefix and one
            // suffix out of the copies, so the originals stay whole.
            List<string> groveNamesLeft_prefix = new List<string>(Data.grove_randomNames_prefix);
            List<string> groveNamesLeft_suffix = new List<string>(Data.grove_randomNames_suffix);

            // Guaranteed grove spots become grove_g0, grove_g1 and so on, and every one is
            // discoverable.
            List<TileCoord> mustShowUpGroves = ZoneManager.I.getAllItem_tc(ItemType.specialProperty.grove_guaranteed);
            for (int i = 0; i < mustShowUpGroves.Count; i++)
            {
                string mustShowUpGroveID = "grove_g" + i;
                Location newGroveTiger = createNewGrove(mustShowUpGroves[i], mustShowUpGroveID, ref groveNamesLeft_prefix, ref groveNamesLeft_suffix);
                newGroveTiger.discoverable = true;
            }

            List<TileCoord> groveLocs = ZoneManager.I.getAllItem_tc(ItemType.specialProperty.grove);
            ListHelper.shuffleList(groveLocs);

            // With 22 or fewer random grove spots the method stops here: no random groves are
            // made, nothing is buried and no dens are created.
            if (groveLocs.Count <= 22)
                return;

            // Each pass picks and removes a random spot while i rises, so the loop ends once i
            // meets the shrinking count. Example: 30 spots give 15 groves, grove0 to grove14, and
            // the 15 spots left in groveLocs are buried below.
            for (int i = 0; i < groveLocs.Count; i++)
            {
                string groveID = "grove" + i;
                int randLocNum = Game1.random.Next(0, groveLocs.Count);
                Location newGrove = createNewGrove(groveLocs[randLocNum], groveID, ref groveNamesLeft_prefix, ref groveNamesLeft_suffix);

                groveLocs.RemoveAt(randLocNum);

                if (i > 22) //chance of being discoverable normally: up to this amount
                    newGrove.discoverable = false;
            }

            //bury the rest
            foreach (TileCoord loc in groveLocs)
                foreach (Item groveItem in ZoneManager.I.getTile(loc).getAllItemsWithProperty(ItemType.specialProperty.grove))
                    groveItem.buried = true;

            
            // ZoneManager's special zones are cleared between the grove and den passes and again
            // at the end.
            ZoneManager.I.clearSpecialZones();


            groveLocs.Clear();

            // groveLocs is reused for monster-den spots, refilled and shuffled.
            groveLocs = ZoneManager.I.getAllItem_tc(ItemType.specialProperty.monsterden);
            ListHelper.shuffleList(groveLocs);

            if (groveLocs.Count <= 0)
                return;


            int dm = 0;
            // i stays 0 while dm counts dens, so the loop runs until every den spot has been
            // removed; dens are named den0, den1 and so on.
            for (int i = 0; i < groveLocs.Count; dm++)
            {
                string denID = "den" + dm;
                int randLocNum = Game1.random.Next(0, groveLocs.Count);
                
                //remove the little item that is being replaced by the monster den replacing it
                foreach (Item denMarkerItem in ZoneManager.I.getTile(groveLocs[randLocNum]).getAllItemsWithProperty(ItemType.specialProperty.location))
                    denMarkerItem.buried = true;

                // Dens are made without generating their zone; createLocation_procgen gives each
                // the zone ID built from its ID and den1 instead.
                Location newDen = createNewMonsterDen(denID, groveLocs[randLocNum], "eral", "den1", false);
                groveLocs.RemoveAt(randLocNum);

                // Every den ends up with discoverable set to false here.
                if (dm >= 0)
                    newDen.discoverable = false;

                // When the current zone has a table, a new den ID is added to the "eral" table and
                // an existing one is replaced in the current zone's table.
                if (locations.ContainsKey(ZoneManager.I.z.ID))
                {
                    if (!locations[ZoneManager.I.z.ID].ContainsKey(denID))
                        locations["eral"].Add(denID, newDen);
                    else
                        locations[ZoneManager.I.z.ID][denID] = newDen;
                }
            }


            ZoneManager.I.clearSpecialZones();
        }

        //default name = "Grove"
        private Location createNewGrove(TileCoord tc, string ID, ref List<string> groveNamesLeft_prefix, ref List<string> groveNamesLeft_suffix)
        {
            // Builds the grove's zone at once from grove1 level data, with tLeaveLocation as its
            // bottom exit.
            Location newGrove = createLocation_procgen("grove1", ID, tc, ZoneManager.I.z.ID, "tLeaveLocation");

            // Names come from the shared prefix and suffix pools, with "Grove" appended by chance.
            newGrove.name = makeNewLocationName(ref groveNamesLeft_prefix, ref groveNamesLeft_suffix, "Grove", Globals.CHANCE_TO_END_GROVE_NAME_WITH_GROVE);

            newGrove.showNameAsAPopupOnEntering = false;
            newGrove.discoveryFameMod = 5;

            newGrove.tags.Add("grove"); //a locationTag
            newGrove.useWorldtimeZoneDarkness = true;

            // Groves lower the world-time darkness colour by these amounts on the red, green and
            // blue channels.
            newGrove.adjustDarknessR = -14;
            newGrove.adjustDarknessG = -12;
            newGrove.adjustDarknessB = -10;

            // Registered in the current zone's table, adding or replacing by ID; nothing is stored
            // when that zone has no table, though the grove is still returned.
            if (locations.ContainsKey(ZoneManager.I.z.ID))
            {
                if (!locations[ZoneManager.I.z.ID].ContainsKey(ID))
                    locations[ZoneManager.I.z.ID].Add(ID, newGrove);
                else
                    locations[ZoneManager.I.z.ID][ID] = newGrove;
            }

            return newGrove;
        }


        /// <summary>
        /// Dens use fixed zone darkness, a grey map icon and a discovery fame mod of 1, and they
        /// are not stored in locations here, so the caller keeps the returned location.
        /// </summary>
        public Location createNewMonsterDen(string denID, TileCoord xy, string withinZoneID, string levelData = "den1", bool actuallyDoProcgenNow = true)
        {
            Location newDen = createLocation_procgen(levelData, denID, xy, withinZoneID, "tLeaveMonsterDen", actuallyDoProcgenNow);

            newDen.name = "Monster Den";

            newDen.useWorldtimeZoneDarkness = false;
            newDen.minimapIcon = "ui_map_nonport_grey";
            newDen.tags.Add("monsterden"); //a locationTag
            newDen.showNameAsAPopupOnEntering = false;
            newDen.discoveryFameMod = 1;

            return newDen;
        }

        /// <summary>
        /// Draws one random prefix and one random suffix, removes both from their pools and joins
        /// them without a space. The type name is appended by chance only if the joined name
        /// doesn't already end with it (as given or lower-cased) and has no space: "Ash" + "fen"
        /// may become "Ashfen Grove". Both pools must be non-empty, because indexing an empty list
        /// throws.
        /// </summary>
        private string makeNewLocationName(ref List<string> groveNamesLeft_prefix, ref List<string> groveNamesLeft_suffix, string locationTypeName, float chanceOfAddingTypeName)
        {
            string result = "";

            string prefix = groveNamesLeft_prefix[Game1.random.Next(0, groveNamesLeft_prefix.Count)];
            string suffix = groveNamesLeft_suffix[Game1.random.Next(0, groveNamesLeft_suffix.Count)];

            groveNamesLeft_prefix.Remove(prefix);
            groveNamesLeft_suffix.Remove(suffix);

            result = prefix + suffix;

            if (!result.EndsWith(locationTypeName) && !result.EndsWith(locationTypeName.ToLower()) && !result.Contains(" "))
                if (Game1.random.NextDouble() < chanceOfAddingTypeName)
                    result = result + " " + locationTypeName;

            return result;
        }

        //grove stuff end------------------------------------------------------------
        private Location createLocation_procgen(string levelData, string ID, TileCoord xy, string parentZone, string bottomExitOverride = "tLeaveLocation", bool actuallyDoProcgenNow = true)
        {
            // With actuallyDoProcgenNow the zone is generated at xy and its returned ID stored.
            // Otherwise the ID is built by concatenation: ID den3 with level data den1 gives
            // "den3den1_0,0".
            Location a = new Location(ID, xy.X, xy.Y, parentZone);

            if (actuallyDoProcgenNow)
                a.zoneID = ZoneManager.I.createProceduralWorld(levelData, "", false, true, xy.X, xy.Y, bottomExitOverride, ID + "_", ID);
            else
                a.zoneID = ID + levelData + "_" + 0 + ",0";

            return a;
        }

        /// <summary>
        /// Uniform random pick among discoverable locations in one zone that pass every filter;
        /// null for an unknown zone or no match. A maxDist of 0 or less turns the distance filter
        /// off, that filter uses distanceInTiles without the overworld wrap, and a location
        /// carrying any excludeTags entry is rejected.
        /// </summary>
        public Location getRandomLocation(string withinZone, bool portsOnly, TileCoord origin, int minDist, int maxDist, string excludeID = "", string requireTooltipIcon = "", string onlyThisFaction = "", bool canChangeFactionOnly = false,  List<string> excludeTags = null)
        {
            List<string> locations_i = new List<string>();

            if (!locations.ContainsKey(withinZone))
                return null;

            foreach (Location loc in locations[withinZone].Values)
            {
                if (!loc.discoverable) continue;

                if (excludeID == loc.ID) continue;

                if (portsOnly)
                    if (!loc.port) continue;

                if (maxDist > 0)
                    if (origin.distanceInTiles(loc.xy) > maxDist) continue;

                if (requireTooltipIcon != "")
                    if (!loc.tooltipIcons.Contains(requireTooltipIcon)) continue;

                if (onlyThisFaction != "")
                    if (loc.getFactionID() != onlyThisFaction) continue;

                if (canChangeFactionOnly)
                    if (!loc.canChangeFaction()) continue;
                

                bool failed = false;

                if (excludeTags != null)
                {
                    foreach (string s in excludeTags)
                        if (loc.tags.Contains(s))
                            failed = true;
                }

                if (failed) continue; 


                //passed all requirements, so we want to consider it in our returned result
                locations_i.Add(loc.ID);
            }

            

            if (locations_i.Count == 0)
                return null;

            return locations[withinZone][locations_i[Game1.random.Next(0, locations_i.Count)]];
        }

        /// <summary>
        /// Keeps the closest candidate, with maxDist as the starting bound. A candidate exactly as
        /// close as the current best replaces it, so ties go to the later one. With candidates at
        /// 50 and 30 and maxDist 9999, the one at 30 wins; with maxDist 20 neither qualifies and
        /// null is returned.
        /// </summary>
        public Location getNearestLocation(string withinZone, bool portsOnly, TileCoord origin, int minDist = -1, int maxDist = 9999, string excludeID = "", string requireTooltipIcon = "", string onlyThisFaction = "", bool canChangeFactionOnly = false, string requiredTag = "", bool onlyWithExternalSongs = false, bool discoverableOnly = true)
        {
            List<string> locations_i = new List<string>();

            float nearestDist = maxDist;
            Location result = null;

            if (!locations.ContainsKey(withinZone))
                return null;

            foreach (Location loc in locations[withinZone].Values)
            {
                if(discoverableOnly)
                    if (!loc.discoverable) continue;
                
                if (excludeID == loc.ID) continue;

                if (portsOnly)
                    if (!loc.port) continue;

                float distNew = origin.distanceInTiles(loc.xy);
                if (withinZone == "eral")
                    distNew = getOverworldDistance(origin, loc.xy);

                // The bound only tightens after a candidate passes every filter below, so a
                // filtered-out location never lowers it.
                if (distNew > nearestDist) continue;

                if (minDist > 0)
                    if (distNew < minDist) continue;

                if (requireTooltipIcon != "")
                    if (!loc.tooltipIcons.Contains(requireTooltipIcon)) continue;

                if (onlyThisFaction != "")
                    if (loc.getFactionID() != onlyThisFaction) continue;

                if (canChangeFactionOnly)
                    if (!loc.canChangeFaction()) continue;

                if (requiredTag != "")
                    if (!loc.tags.Contains(requiredTag)) continue;

                if (onlyWithExternalSongs)
                    if (loc.externalSong == "") continue;


                //passed all requirements, so we want to consider it in our returned result

                nearestDist = distNew;
                result = loc;
            }

            

            return result;
        }

        /// <summary>
        /// Same nearest search over a caller's list; each location's distance wraps only when it
        /// lies in "eral".
        /// </summary>
        public Location getNearestLocation(List<Location> locs, TileCoord origin, int minDist = -1, int maxDist = 9999)
        {
            float nearestDist = maxDist;
            Location result = null;

            foreach (Location loc in locs)
            {
                float distNew = origin.distanceInTiles(loc.xy);
                if (loc.zoneThisLocationIsIn == "eral")
                    distNew = getOverworldDistance(origin, loc.xy);

                if (distNew > nearestDist) continue;

                if (minDist > 0)
                    if (distNew < minDist)
                        continue;
                
                nearestDist = distNew;
                result = loc;
            }

            return result;
        }

        /// <summary>
        /// Returns every discoverable location in the zone that passes the filters, in dictionary
        /// order; an unknown zone gives an empty list, never null. Distances in "eral" wrap, and
        /// minDist sets a lower bound.
        /// </summary>
        public List<Location> getLocations(string withinZone, bool portsOnly, TileCoord origin, int minDist = -1, int maxDist = 9999, string excludeID = "", string requireTooltipIcon = "", string onlyThisFaction = "", bool canChangeFactionOnly = false, string requiredTag = "", string excludeTag = "", bool onlyWithExternalSongs = false, bool undiscoveredOnly = false)
        {
            List<Location> results = new List<Location>();

            if (!locations.ContainsKey(withinZone))
                return results;

            foreach (Location loc in locations[withinZone].Values)
            {
                if (!loc.discoverable) continue;

                if (excludeID == loc.ID) continue;

                if (portsOnly)
                    if (!loc.port) continue;


                float distNew = origin.distanceInTiles(loc.xy);
                if (withinZone == "eral")
                    distNew = getOverworldDistance(origin, loc.xy);

                if (minDist > 0)
                    if (distNew < minDist) continue;

                if (requireTooltipIcon != "")
                    if (!loc.tooltipIcons.Contains(requireTooltipIcon)) continue;

                if (onlyThisFaction != "")
                    if (loc.getFactionID() != onlyThisFaction) continue;

                if (canChangeFactionOnly)
                    if (!loc.canChangeFaction()) continue;

                if (requiredTag != "")
                    if (!loc.tags.Contains(requiredTag)) continue;

                if (excludeTag != "")
                    if (loc.tags.Contains(excludeTag)) continue;

                if (onlyWithExternalSongs)
                    if (loc.externalSong == "") continue;

                if (undiscoveredOnly)
                    if (loc.discovered) continue;
                

                //passed all requirements, so we want to consider it in our returned result
                
                results.Add(loc);
            }

            return results;
        }

        /// <summary>
        /// Saving is allowed if the option permits it anywhere, the ignoreHardcore variable is 1 or
        /// more, the current location is a port, or the zone being entered belongs to a port
        /// location, checked in that order.
        /// </summary>
        public bool isSavingAllowedByHardcoreMode(string nextZone = "")
        {
            if (Globals.canSaveOutsidePort)
                return true;

            if (getGlobalVar("ignoreHardcore") >= 1)
                return true;

            if (getCurrentLocation() != null)
                if (getCurrentLocation().port)
                    return true;


            if(nextZone != "")
                if (getLocation_byItsZone(nextZone) != null)
                    if (getLocation_byItsZone(nextZone).port)
                        return true;

            return false;
        }

        /// <summary>
        /// Autosaves first when allowed for the destination, fades music unless a cutscene runs,
        /// then hands the move to ZoneManager.
        /// </summary>
        public void travelToZone(string zoneName, TileCoord xyTC, bool canAutosave = true, float newFacingRot = -1, float fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED, bool showLoadingIcon = true)
        {
            if(canAutosave)
                if (isSavingAllowedByHardcoreMode(zoneName))
                {
                    DataManager.autosave(false);
                }

            if (!ZoneManager.I.cutsceneMode)
                SoundManager.I.song_targetVolume = 0;

            ZoneManager.I.moveToNewZone(zoneName, xyTC, newFacingRot, fadeSpeed, showLoadingIcon:showLoadingIcon);
            // Keeps any longer pending delay; otherwise blocks interaction for 0.2 s.
            InputManager.I.delay_preventInteraction = Math.Max(0.2f, InputManager.I.delay_preventInteraction);
        }

        /// <summary>
        /// Defers the move to tasks so a fade plays first: the zone pauses for 0.3 s, an optional
        /// screenshot and save run just before the load, and the fade-to-black effect is set to
        /// fade in over the same 0.3 s.
        /// </summary>
        public void travelToZone_actualFade(string zoneName, TileCoord xyTC, bool canAutosave = true, float newFacingRot = -1, float fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED)
        {
            float delay = 0.3f;           

            ZoneManager.I.pauseTimer = delay;


            if (canAutosave)
                if (isSavingAllowedByHardcoreMode(zoneName))
                {
                    Game1.addTexture("screenshot", Game1.getScreenshot(Game1.camera.position));
                    // The save task is scheduled 0.01 s before the load task, after a screenshot
                    // of the current camera view is taken.
                    Tasker.addTask(new Task("save", "", "", 0, -1, -1, false, false, delay - 0.01f));
                }

            if (!ZoneManager.I.cutsceneMode)
                SoundManager.I.song_targetVolume = 0;

            Data.FXs["fadeToBlack_load"].tint.fadeInTime = delay;
            Camera.addFXtoQueue("fadeToBlack_load", true);

            // The load task carries the zone name, facing and tile coordinates, and 99 is added to
            // its float list. Interaction is blocked for delay + 0.5 = 0.8 s unless a longer delay
            // is already pending.
            Task t = new Task("loadItOnUpYo", zoneName, "", newFacingRot, xyTC.X, xyTC.Y, false, false, delay);
            InputManager.I.delay_preventInteraction = Math.Max(delay + 0.5f, InputManager.I.delay_preventInteraction);
            t.floats.Add(99);
            Tasker.addTask(t);
        }

        /// <summary>
        /// The point number travels in the Y of a TileCoord whose X is -99, and both overloads pass
        /// that on unchanged.
        /// </summary>
        public void travelToZone(string zoneName, int pointNumber, bool canAutosave = true, float newFacingRot = -1, float fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED, bool showLoadingIcon = true)
        {
            travelToZone(zoneName, new TileCoord(-99, pointNumber), canAutosave, newFacingRot, fadeSpeed, showLoadingIcon);
        }

        public void travelToZone_actualFade(string zoneName, int pointNumber, bool canAutosave = true, float newFacingRot = -1, float fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED)
        {
            travelToZone_actualFade(zoneName, new TileCoord(-99, pointNumber), canAutosave, newFacingRot, fadeSpeed);
        }

        /// <summary>
        /// Only acts when the current zone belongs to a location. Held items go into the stash,
        /// then cargo, and anything left is dropped at the player's tile; the party then fades back
        /// to the location's overworld tile plus destinationOffset.
        /// </summary>
        public void leaveLocation(TileCoord destinationOffset, bool canAutosave)
        {
            Location before = getLocation_byItsZone(ZoneManager.I.z.ID);
            if (before != null)
            {
                //Always drop your stuff back where you have it stashed OR in your cargo
                if (InputManager.I.heldItems.numOfItem() > 0)
                {
                    Game1.currentGameState.stashInventory.dumpContainerIntoMe(InputManager.I.heldItems);
                    Game1.currentGameState.cargoInventory.dumpContainerIntoMe(InputManager.I.heldItems);

                    ZoneManager.I.addItems(InputManager.I.heldItems.getAllItems(true), ZoneManager.I.getPlayer(false, false).positionTC, true);
                }

                Game1.currentGameState.travelToZone_actualFade(before.zoneThisLocationIsIn, before.xy + destinationOffset, canAutosave, fadeSpeed: 7.5f);
            }
        }

        /// <summary>
        /// True when an actor with an act timer, other than one present in the zone and not
        /// hostile, has its ID appear in the fledFrom global string. Contains is a substring test,
        /// and a missing fledFrom reads as "0".
        /// </summary>
        public bool areWeFleeingFromTheSameEnemies()
        {
            bool weShouldBeStealthy = false;

            string lastEncArray = Game1.currentGameState.getGlobalVar_string("fledFrom");

            foreach (ActTimer act in ZoneManager.I.z.actTimers)
            {
                if (!String.IsNullOrEmpty(act.actorID))
                {
                    if (ZoneManager.I.getActor(act.actorID, false, false, false, false) != null)
                        if (!ZoneManager.I.getActor(act.actorID, false, false, false, false).hostile)
                            continue;

                    if (lastEncArray.Contains(act.actorID))
                        weShouldBeStealthy = true;
                }
            }

            return weShouldBeStealthy;
        }

        /// <summary>
        /// Parses comma lists into integers, skipping empty pieces: "2,,5" becomes [2, 5].
        /// Dictionary.Add throws if a key is already present, so this expects a table that doesn't
        /// yet hold these keys.
        /// </summary>
        public void loadTriggerFlags(Dictionary<string, string> v)
        {
            foreach (string key in v.Keys)
            {
                triggersFlaggedAsDone.Add(key, new List<int>());
                string[] vals = v[key].Split(',');

                foreach (string g in vals)
                    if (g != "")
                        triggersFlaggedAsDone[key].Add(int.Parse(g));
            }
        }

        /// <summary>
        /// Rebuilds the actor's list from keys action0 to action11; keys that are missing or name
        /// actions not in Data.actions are skipped, so the order of the rest is kept.
        /// </summary>
        public void createActionsOfActorFromDict(string ID, Dictionary<string, string> v)
        {
            if (!actionsOfPartyActors.ContainsKey(ID))
                actionsOfPartyActors.Add(ID, new List<string>());
            else
                actionsOfPartyActors[ID] = new List<string>();

            for (int j = 0; j < 12; j++)
            {
                if (v.ContainsKey("action" + j))
                    if (Data.actions.ContainsKey(v["action" + j]))
                        actionsOfPartyActors[ID].Add(v["action" + j]);
            }
        }

        /// <summary>
        /// Removes actions the actor has no right to, then duplicates. The unarmed action always
        /// stays; otherwise an action is kept if it is innate, belongs to the primary or secondary
        /// class, or is the chosen ability of class 3 or 4.
        /// </summary>
        public void sanitizeActionsOfActor(string actorID)
        {
            if (!actionsOfPartyActors.ContainsKey(actorID)) return;

            Actor a = ZoneManager.I.getActor(actorID, false, false, false, false);
            if (a == null) return;

            // RemoveAt is followed by i-- so the action that shifts into slot i is checked on the
            // next pass.
            for (int i = 0; i < actionsOfPartyActors[actorID].Count; i++)
            {
                string actionID = actionsOfPartyActors[actorID][i];

                //all actors need to keep their unarmed action, so let's make sure nothing weird gets to edit that
                if (Data.actorTypes_array[a.actorTypeIDnum].unarmedAction == actionID)
                    continue;

                //if any of these conditions are met, the actor is allowed to have the action
                if (Data.actorTypes_array[a.actorTypeIDnum].innateActions.Contains(actionID) ||
                    (Data.actorClasses.ContainsKey(a.actorClass) && Data.actorClasses[a.actorClass].actions.Contains(actionID)) ||
                    (Data.actorClasses.ContainsKey(a.secondaryClass) && Data.actorClasses[a.secondaryClass].actions.Contains(actionID)) ||
                    ((a.actorClass3 != "") && (Data.actorClasses.ContainsKey(a.actorClass3) && Data.actorClasses[a.actorClass3].actions.Contains(actionID) && a.chosenAbilityOfEachClass.ContainsKey(a.actorClass3) && a.chosenAbilityOfEachClass[a.actorClass3] == actionID)) ||
                    ((a.actorClass4 != "") && (Data.actorClasses.ContainsKey(a.actorClass4) && Data.actorClasses[a.actorClass4].actions.Contains(actionID) && a.chosenAbilityOfEachClass.ContainsKey(a.actorClass4) && a.chosenAbilityOfEachClass[a.actorClass4] == actionID)))
                    continue;

                //character doesnt get to have the action, just remove it from their actions for now
                actionsOfPartyActors[actorID].RemoveAt(i);
                i--;
            }

            

            //remove dupes
            if (Game1.currentGameState.actionsOfPartyActors.ContainsKey(actorID))
            {
                // The deduplicated list replaces the old one under the same key.
                List<string> sanitizedList = Data.removeDuplicatesFromList(Game1.currentGameState.actionsOfPartyActors[actorID]);
                Game1.currentGameState.actionsOfPartyActors[actorID].Clear();
                Game1.currentGameState.actionsOfPartyActors[actorID] = sanitizedList;
            }
            //set up actionsOfPartyActors
            else
                Game1.currentGameState.setup_actionsOfPartyActor(actorID);
        }






        /// <summary>
        /// Creates the zone's grid when missing or when forced, fills it from a saved fog image if
        /// one exists, and rebuilds the fog texture. A resize skips the saved-image load.
        /// </summary>
        public void initFogOfWar(string zoneName, int sizeX, int sizeY, bool forceReInit = false, bool resizingZone = false)
        {
            if (!zoneFogOfWar.ContainsKey(zoneName) || forceReInit)
            {
                if (zoneFogOfWar.ContainsKey(zoneName) && forceReInit)
                    zoneFogOfWar.Remove(zoneName);

                zoneFogOfWar.Add(zoneName, new TileMemory[sizeX, sizeY]);

                for (int i = 0; i < sizeX; i++)
                {
                    for (int j = 0; j < sizeY; j++)
                    {
                        // New grids start fully known when the loaded zone has fog of war off and
                        // fully unknown when it is on; the flag is read from ZoneManager's current
                        // zone, not from zoneName.
                        zoneFogOfWar[zoneName][i, j] = new TileMemory(i, j, !ZoneManager.I.z.fogOfWar);
                    }
                }
            }

            if(!resizingZone)
                if (!Game1.loading_dontLoadFog)
                {
                    // A saved fog image overrides the fresh grid; without one, a single retry is
                    // scheduled a second later through a UI timer.
                    if(DataManager.checkIfFileExistsInSave("current", zoneName + "_fog.png"))
                    { 
                        Texture2D tex_fog = DataManager.loadTexture2D("Content/SystemSaves/current/" + zoneName + "_fog.png");
                        loadFogOfWarFromTex2D(tex_fog, zoneName);
                    }
                    else //try to load again later, we DEFINITELY dont want this to be in an update loop though
                    {
                        UIManager.I.timer(1, "retryLoadFog", zoneName);
                    }
                }

            // Game1.loading_dontLoadFog suppresses the saved-image load for one call and is
            // cleared here either way.
            Game1.loading_dontLoadFog = false;
            fogOfWarTex2D = createTex2DFromFogOfWar(zoneName, Color.Black);
        }

        /// <summary>
        /// Fog is reported only when the camera draws fog and the current zone has a grid; tc must
        /// lie inside that grid.
        /// </summary>
        public bool isTileFog(TileCoord tc)
        {
            if (Game1.camera.drawFogOfWar)
                if (Game1.currentGameState.zoneFogOfWar.ContainsKey(Game1.currentGameState.currentZoneName))
                    return !Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName][tc.X, tc.Y].known;

            return false;
        }

        /// <summary>
        /// Adds an actor present in the zone to the party. Boats join or create the player fleet,
        /// non-boat actors may join the landing party, and the actor is turned into a controllable
        /// ally unless convertToAlly is false.
        /// </summary>
        public void addToParty(string actorID, bool convertToAlly = true, bool tryAddingToLandingParty = true, bool addToFleet = false)
        {
            Actor a = ZoneManager.I.getActor(actorID, false, false, false, false);
            if (a == null)
            {
                Game1.debug_error("Can't addToParty- no such actor as " + actorID);
                return;
            }

            // An actor already in partyActors is left untouched, so repeat calls don't rerun the
            // conversion below.
            if (partyActors.Contains(a)) return; //No double adding

            bool playerControlsBoat = Data.actorTypes[ZoneManager.I.getPlayer(false, false).actorTypeID].iAmABoat;
            bool iAmABoat = Data.actorTypes[a.actorTypeID].iAmABoat;

            //if we're adding a boat to the party
            if (iAmABoat)
            {
                // A boat coming from another fleet has that fleet removed first.
                if (FleetManager.I.getPlayerFleet() != FleetManager.I.getFleet(a))
                    FleetManager.I.removeFleet(FleetManager.I.getFleet(a), false);

                //If this is the first boat in our party, init fleet
                if (FleetManager.I.getPlayerFleet() == null  || FleetManager.I.getPlayerFleet().boats.Count == 0)
                {
                    // First boat: a fresh player fleet is created, and every current party member
                    // joins this boat's crew.
                    initPlayerFleet();                    
    
                    foreach (Actor partyActor in Game1.currentGameState.partyActors)
                        if(!a.crew.Contains(partyActor))
                            a.crew.Add(partyActor);
                }

                if (!FleetManager.I.getPlayerFleet().getBoats().Contains(a))
                    FleetManager.I.getPlayerFleet().addBoat(a);
            }
            //Otherwise, it's a humanoid and we want to try adding them to the landing party
            else if(tryAddingToLandingParty)
                if (landingParty.Count < Game1.currentGameState.getMaxPartySize())
                    if (!landingParty.Contains(a.ID))
                        landingParty.Add(a.ID);
            
            // Boats only enter partyActors inside a boat zone; other actors always do.
            if (!iAmABoat || ZoneManager.I.z.boatZone)
            {
                if (!partyActors.Contains(a))
                    partyActors.Add(a);
            }
            
            // The actor leaves the missing, barracks, dead and corpse lists; the overboard list is
            // not touched.
            if (partyActors_missing.Contains(a))
                partyActors_missing.Remove(a);
            if (partyActors_barracks.Contains(a))
                partyActors_barracks.Remove(a);
            if (partyActors_dead.Contains(a))
                partyActors_dead.Remove(a);
            if (partyActors_corpse.Contains(a))
                partyActors_corpse.Remove(a);

            // forceRefresh is false, so actions are only built for an actor that has no entry yet.
            setup_actionsOfPartyActor(actorID, false);

            a.favoredHand = 0;
            a.aiTarget = Game1.currentGameState.playerActorID;


            a.controllable = true;
            a.canDespawn = false;


            // Humanoids get movement speed 4.5 and base XP, and one on the pCGrey palette takes
            // the player's palette. Every converted actor switches to the player faction and the
            // party script, stops being hostile, and loses invincible and peaceful effects.
            if (convertToAlly)
            {
                if (Data.actorTypes[a.actorTypeID].humanoid)
                {
                    a.movementSpeed = 4.5f;
                    a.awardBaseXP();

                    if (a.clothPalette == "pCGrey")
                        a.clothPalette = ZoneManager.I.getPlayer(true, false).clothPalette;
                }

                a.faction = "player";
                if(!iAmABoat)
                    a.movementAoE.faction = "player";
                a.ai_lua.gotoScript("party");
                a.hostile = false;

                a.removeAVEffect("", false, "invincible");
                a.removeAVEffect("peaceful");
            }

            if (addToFleet)
            {
                if (FleetManager.I.getPlayerFleet() != null)
                    if (!FleetManager.I.getPlayerFleet().getAllCrew().Contains(ZoneManager.I.getActor(actorID, false, false, false, false)))
                        FleetManager.I.getPlayerFleet().getFlagship().addActorToCrew(ZoneManager.I.getActor(actorID, false, false, false, false));
            }

            // The first actor added while no actor is controlled becomes the player.
            if (playerActorID == "")
                playerActorID = actorID;
            
            
            ZoneManager.I.getActor(actorID, false, false, false, false).idleAnimOverride = "";

            a.refreshStatModifiers(true);

            InputManager.I.refresh_party_charSelectWindow();
        }

        //called when we add a boat to an empty party with no player fleet
        public void initPlayerFleet(Actor firstBoat = null)
        {
            // Called without a boat, as addToParty does, the fleet starts empty and the caller
            // adds boats and crew.
            Fleet pF = new Fleet();
            pF.controllable = true;
            pF.faction = "player";

            FleetManager.I.addFleet(pF);

            if (firstBoat != null)
            {
                pF.boats.Add(firstBoat);

                foreach (Actor partyActor in partyActors)
                    firstBoat.crew.Add(partyActor);
            }
        }

        public void setup_actionsOfPartyActor(string actorID, bool forceRefresh = false)
        {
            //Set up actionsOfPartyActors (includes all class abilities this character has access to, not bought or equipped, just the class negating the equipment)
            if (forceRefresh)
                if (actionsOfPartyActors.ContainsKey(actorID))
                    actionsOfPartyActors.Remove(actorID);

            if (!actionsOfPartyActors.ContainsKey(actorID))
            {
                Actor act = ZoneManager.I.getActor(actorID, false, false, false, false);
                if (act == null) return;

                var newActions = new List<string>();
                // Data.actorClasses must hold both the primary and secondary class, because the
                // indexer throws otherwise.
                foreach (string aa in Data.actorClasses[act.actorClass].actions)
                    if (Data.actions.ContainsKey(aa))
                        if (ZoneManager.I.getActor(actorID, false, false, false, false).getActorValue(aa) > 0)
                            newActions.Insert(0, aa);
                        else
                            newActions.Add(aa);


                foreach (string aa in Data.actorClasses[act.secondaryClass].actions)
                    if (Data.actions.ContainsKey(aa))
                        if (ZoneManager.I.getActor(actorID, false, false, false, false).getActorValue(aa) > 0)
                            newActions.Insert(0, aa);
                        else
                            newActions.Add(aa);

                //Add the chosen ability from that class
                if (ZoneManager.I.getActor(actorID, false, false, false, false).chosenAbilityOfEachClass.ContainsKey(act.actorClass3))
                    newActions.Add(act.chosenAbilityOfEachClass[act.actorClass3]);


                if (ZoneManager.I.getActor(actorID, false, false, false, false).chosenAbilityOfEachClass.ContainsKey(act.actorClass4))
                    newActions.Add(act.chosenAbilityOfEachClass[act.actorClass4]);


                foreach (string aa in Data.actorTypes_array[act.actorTypeIDnum].innateActions)
                {
                    if (Data.actions.ContainsKey(aa))
                        newActions.Insert(0, aa);
                }


                actionsOfPartyActors[actorID] = newActions;
            }
        }

        /// <summary>
        /// true switches control to the flagship, with the party on foot aboard as its crew. false
        /// lands the party: an empty landing party is seeded with the boat's first crew member, and
        /// the first party member becomes the player.
        /// </summary>
        public void swapToBoatOrCrew(bool boat)
        {
            // The player's tile is read before any branch, so every call needs a player actor in
            // the zone.
            TileCoord player = ZoneManager.I.getPlayer(false, false).positionTC;

            if (boat)
            {
                if (FleetManager.I.getPlayerFleet() == null) return;
                if (FleetManager.I.getPlayerFleet().getBoats().Count == 0) return;

                // The fleet takes the zone's object of its flagship, where the zone holds one.
                FleetManager.I.refreshActors_zonePriority();
                Actor newPlayer = FleetManager.I.getPlayerFleet().getFlagship();
                // The party on foot goes aboard: who is not yet in the fleet joins the flagship's crew.
                foreach (Actor a in partyActors)
                    if (!Data.actorTypes[a.actorTypeID].iAmABoat && FleetManager.I.getFleet(a) == null)
                        newPlayer.addActorToCrew(a);

                // clearParty empties partyActors and playerActorID before the flagship is put back
                // as the only party member.
                clearParty();

                if (ZoneManager.I.getActor(newPlayer.ID) == null)
                    ZoneManager.I.addActor(newPlayer, true);
                addToParty(newPlayer.ID, false, true);
                playerActorID = newPlayer.ID;
            }
            else
            {
                if (Data.actorTypes[ZoneManager.I.getPlayer(false, false).actorTypeID].iAmABoat)
                {
                    if (FleetManager.I.getPlayerFleet().getAllCrew().Count <= 0) return;

                    if (landingParty.Count <= 0)
                    {
                        Actor newPlayer = ZoneManager.I.getPlayer(false, false).crew[0];
                        landingParty.Add(newPlayer.ID);
                    }

                    clearParty();

                    // A landing member is added to the zone only when the fleet has that actor and
                    // the zone doesn't yet; each ID then goes through addToParty, which logs and
                    // returns for IDs not found in the zone.
                    foreach (string g in landingParty)
                    {
                        // Each member comes ashore from the ship's crew into the zone.
                        Actor member = FleetManager.I.getActor(g);
                        if (member != null && ZoneManager.I.getActor(g) == null)
                            ZoneManager.I.addActor(member, true);
                        addToParty(g, false, true);
                    }

                    // partyActors must be non-empty here; the first member added becomes the
                    // player.
                    playerActorID = partyActors[0].ID;
                }
            }
        }

        /// <summary>
        /// Removes the actor from the party, landing party and optionally the player fleet. A
        /// barracks move keeps the actor allied; otherwise the actor loses control, faction and AI
        /// script.
        /// </summary>
        public void removeFromParty(string actorID, bool addToBarracks = false, bool removeFromFleet = false)
        {
            Actor a = ZoneManager.I.getActor(actorID, true, true, false, false);
            if (a == null) return;

            //Remove them from party lists
            if (partyActors.Contains(a))
                partyActors.Remove(a);

            if (landingParty.Contains(actorID))
                landingParty.Remove(actorID);

            if (removeFromFleet)
            {
                Fleet f = FleetManager.I.getPlayerFleet();
                if (f != null)
                    f.removeActor(actorID);
            }

            //Change various settings and AI targeting, if they are party member
            a.aiTarget = "";

            InputManager.I.refresh_party_charSelectWindow();

            // The main player actor is never placed in the barracks, and no actor is added twice.
            if (addToBarracks)
            {
                if (!partyActors_barracks.Contains(a))
                    if (mainPlayerActorID != a.ID)
                        partyActors_barracks.Add(a);
            }
            else
            {
                a.controllable = false;
                a.faction = "";
                a.ai_lua.gotoScript("idle");
            }
        }

        /// <summary>
        /// Base party size 6 plus the partySizeMod global; with partySizeMod 2 the cap is 8.
        /// </summary>
        public float getMaxPartySize()
        {
            float baseParty = 6f;

            baseParty += Game1.currentGameState.getGlobalVar("partySizeMod");

            return baseParty;
        }

        /// <summary>
        /// Clears control and camera tracking and empties partyActors; the actors are also removed
        /// from the zone only when removePartyFromZone is set.
        /// </summary>
        public void clearParty(bool removePartyFromZone = false)
        {
            if (removePartyFromZone)
            {
                foreach (Actor party in partyActors)
                    ZoneManager.I.removeActor(party.ID, false, false);
            }

            playerActorID = "";
            Game1.camera.trackActor("");

            // Each removed actor's aiTarget is cleared along the way.
            while (partyActors.Count > 0)
            {
                partyActors[0].aiTarget = "";
                partyActors.RemoveAt(0);
            }

            InputManager.I.refresh_party_charSelectWindow();
        }

        /// <summary>
        /// Checks the active party first, then optionally the barracks, corpse, dead and missing
        /// lists; the overboard list is not searched.
        /// </summary>
        public bool partyContains(string actorID, bool checkBarracksAndOther = false)
        {
            foreach (Actor a in partyActors)
            {
                if (a.ID == actorID)
                    return true;
            }

            if (checkBarracksAndOther)
            {
                foreach (Actor a in partyActors_barracks)
                    if (a.ID == actorID)
                        return true;

                foreach (Actor a in partyActors_corpse)
                    if (a.ID == actorID)
                        return true;

                foreach (Actor a in partyActors_dead)
                    if (a.ID == actorID)
                        return true;

                foreach (Actor a in partyActors_missing)
                    if (a.ID == actorID)
                        return true;
            }

            return false;
        }

        public Actor getPartyActor(string actorID)
        {
            foreach (Actor a in partyActors)
            {
                if (a.ID == actorID)
                    return a;
            }

            return null;
        }

        /// <summary>
        /// Crew of every player boat first, then party actors not already listed, so an actor who
        /// is both crew and party appears once.
        /// </summary>
        public List<Actor> getAllPlayerCrewAndParty()
        {
            List<Actor> actorsToCheck = new List<Actor>();

            if (FleetManager.I.getPlayerFleet() != null)
            {
                foreach (Actor boat in FleetManager.I.getPlayerFleet().getBoats())
                {
                    foreach(Actor crew in boat.getCrew(true))
                        actorsToCheck.Add(crew);
                }
            }

            foreach (Actor party in Game1.currentGameState.partyActors)
                if (!actorsToCheck.Contains(party))
                    actorsToCheck.Add(party);

            return actorsToCheck;
        }

        /// <summary>
        /// Sums each crew and party inventory through numOfItem with its second argument true, then
        /// adds stash and cargo counts.
        /// </summary>
        public int numOfItemInParty(string itemID, bool includeStashCargo = true)
        {
            int total = 0;

            foreach (Actor a in getAllPlayerCrewAndParty())
                total += a.inventory.numOfItem(itemID, true);

            total += stashInventory.numOfItem(itemID, false, false);
            total += cargoInventory.numOfItem(itemID, false, false);

            return total;
        }

        /// <summary>
        /// Takes items from the stash, then cargo, then held items, returning true as soon as the
        /// need reaches 0. Example: needing 5 with 2 in the stash leaves 3 for cargo. Whatever
        /// remains is then requested from each crew and party member's inventory.
        /// </summary>
        public bool takeItemFromParty(string itemToRemove, int quantity)
        {
            bool result = false;

            Item first = Game1.currentGameState.stashInventory.removeItem(itemToRemove, quantity);
            if (first != null)
                quantity = Math.Max(0, quantity - first.quantity);
            if (quantity == 0) return true;

            Item first2 = Game1.currentGameState.cargoInventory.removeItem(itemToRemove, quantity);
            if (first2 != null)
                quantity = Math.Max(0, quantity - first2.quantity);
            if (quantity == 0) return true;

            Item first3 = InputManager.I.heldItems.removeItem(itemToRemove, quantity);
            if (first3 != null)
                quantity = Math.Max(0, quantity - first3.quantity);
            if (quantity == 0) return true;


            // -1 is passed on when the counted total is not more than what is still needed; with
            // -1 the loop below does not stop at the first actor that reports a removal.
            if (!(numOfItemInParty(itemToRemove, false) > quantity))
                quantity = -1;

            foreach (Actor a in getAllPlayerCrewAndParty())
                if (ZoneManager.I.removeItemFromInventory(a.ID, itemToRemove, quantity))
                {
                    result = true;

                    if (quantity != -1)
                        break;
                }

            // Fallback when no actor removal succeeded: one-unit requests, each repeating the
            // stash, cargo, held and actor order.
            if (!result && quantity > 1)
                for (int i = 0; i < quantity; i++)
                {
                    takeItemFromParty(itemToRemove, 1);
                }

            return result;
        }

        //missing party memebers logic
        public void returnMissingPartyMembers(int healHPamount = 1, bool useTeleportGraphics = false)
        {
            // Brings every missing member who is not already in the zone back near an anchor tile,
            // revives them, and in combat gives them a fresh act timer.
            if (partyActors_missing.Count == 0) return;

            bool reassignPlayer = false;
            if (playerActorID == "" || ZoneManager.I.getPlayer(false, false) == null)
                reassignPlayer = true;

            
            if (reassignPlayer)
            {
                // With no player and an empty party, the game ends.
                if (partyActors.Count == 0)
                {
                    ZoneManager.I.gameOver();
                    return;
                }
                    
                if (!ZoneManager.I.combatMode)
                    InputManager.I.changePlayerActor(partyActors[0].ID, false, false, false, true, true);
            }

            // The anchor is the player's tile, or when the player was just reassigned, the current
            // turn actor if controllable, else the first party member.
            TileCoord tc = TileCoord.One;
            if (playerActorID != "" && !reassignPlayer)
                tc = ZoneManager.I.getPlayer(false, false).positionTC;
            else
            {
                Actor current = ZoneManager.I.getCurrentActor();
                if (current != null && current.controllable)
                    tc = current.positionTC;
                else
                    tc = partyActors[0].positionTC;
            }

            for (int i = 0; i < partyActors_missing.Count; i++)
            {

                // Members already present in the zone are skipped and stay in the missing list.
                if (ZoneManager.I.getActor(partyActors_missing[i].ID, false, false, false, false) != null)
                    continue;

                partyActors.Add(partyActors_missing[i]);


                // Placed on the free tile within 3 tiles on each axis closest to the anchor, or on
                // the anchor itself when none is free.
                var tcs = ZoneManager.I.getOccupiableTCWithin(tc - new TileCoord(3, 3), tc + new TileCoord(3, 3), partyActors_missing[i], true);
                if (tcs.Count > 0)
                    partyActors_missing[i].positionTC = ZoneManager.getClosestTCtoGoal(tcs, tc, tc, 0);
                else
                    partyActors_missing[i].positionTC = tc;

                if (useTeleportGraphics)
                {
                    Camera.addFXtoQueue("sfx_highestHum", partyActors_missing[i].position, "White");
                    Camera.addFXtoQueue("horizSpark_many_wideArea", partyActors_missing[i].position, "White");
                    Camera.addFXtoQueue("gateClose", partyActors_missing[i].position, "White");
                }

                //Revive
                partyActors_missing[i].applyAVEffect("revive", -partyActors_missing[i].getActorValue("HP", true, false) + healHPamount, -2);

                // Both effects are sized as healHPamount minus current HP: HP -4 with a heal of 1
                // gives 5.
                partyActors_missing[i].applyAVEffect("HP", -partyActors_missing[i].getActorValue("HP", true, false) + healHPamount, -2);
                partyActors_missing[i].removeAVEffect("", false, "drowning");
                partyActors_missing[i].loseHPFromBeingKOd();
                partyActors_missing[i].animateIdle();
                partyActors_missing[i].alreadyLostMaxHPThisCombat = false;
                partyActors_missing[i].mountedOn = "";
                partyActors_missing[i].mountedBy = "";
                ZoneManager.I.addActor(partyActors_missing[i], true, false);


                // In combat any old act timer for the actor is dropped before a matching one is
                // added.
                if (ZoneManager.I.combatMode)
                {
                    ActTimer a = ZoneManager.I.z.getActTimerWithID(partyActors_missing[i].ID);
                    if (a != null) ZoneManager.I.z.removeActTimer(a);

                    ZoneManager.I.addMatchingActTimer(partyActors_missing[i], true, 0f, 0f);
                }


                // RemoveAt with i-- keeps the index on the next member after each return.
                partyActors_missing.RemoveAt(i);
                i--;
            }

            InputManager.I.refresh_party_charSelectWindow();
        }

        /// <summary>
        /// Sum of each party member's power level; getBasePower is passed through unchanged.
        /// </summary>
        public float getPartyPowerLevel(bool getBasePower = true)
        {
            float powerLevel = 0f;
            
            foreach (Actor a in partyActors)
                powerLevel += a.getPowerLevel(getBasePower);
            
            return powerLevel;
        }

        public bool partyHasSupportAbility(string supportAbil)
        {
            foreach (Actor party in partyActors)
                if (party.supportAbilities.Contains(supportAbil))
                    return true;

            return false;
        }

        public float partyTotalActorValue(string actorValue)
        {
            float value = 0;

            foreach (Actor party in partyActors)
                value += party.getActorValue(actorValue, false, false);

            return value;
        }

        public bool isActorInParty(string actorID)
        {
            foreach (Actor a in partyActors)
                if (a.ID == actorID) return true;

            return false;
        }

        /// <summary>
        /// In peaceful zones a party member dropped from the landing party is also removed from the
        /// zone after the fleet refreshes its actors.
        /// </summary>
        public void removeActorFromLandingParty(string actorID)
        {
            Game1.currentGameState.landingParty.Remove(actorID);

            if (ZoneManager.I.z.peaceful)
                if (isActorInParty(actorID))
                {
                    FleetManager.I.refreshActors_zonePriority();
                    ZoneManager.I.removeActor(actorID, false, true);
                }
        }

        /// <summary>
        /// The ID is added even when already present. In peaceful zones a non-party actor is taken
        /// from the fleet, placed on the player's tile and added to the party while there is room.
        /// </summary>
        public void addActorToLandingParty(string actorID)
        {
            Game1.currentGameState.landingParty.Add(actorID);

            if (ZoneManager.I.z.peaceful)
                if(!isActorInParty(actorID))
                    if (partyActors.Count < getMaxPartySize())
                    {
                        FleetManager.I.refreshActors_zonePriority();

                        Actor addThis = FleetManager.I.getActor(actorID);
                        addThis.positionTC = ZoneManager.I.getPlayer(false, false).positionTC;
                        ZoneManager.I.addActor(addThis, false, false);

                        addToParty(actorID);
                    }
        }

        /// <summary>
        /// Scales morale through modCrewMorale so its cap and game-over checks still apply: a
        /// multiplier of 0.75 at morale 80 becomes a change of -20.
        /// </summary>
        public void multiplyCrewMorale(float mult)
        {
            modCrewMorale(-((1f - mult) * crewMorale));
        }

        /// <summary>
        /// Gains past 90 count at half: from 86, +10 becomes 6 full plus 2 half, giving 93; from
        /// 95, +4 becomes +2. Losses are never halved, since delta is then not positive.
        /// </summary>
        public void modCrewMorale(float mod, float minMorale = 0)
        {
            //Gains above 90 morale are halved
            float delta = Math.Min(mod, ((crewMorale + mod) - 90));
            if (delta > 0)
                mod = mod - delta + (delta * 0.5f);

            crewMorale += mod;

            // Kept within minMorale..100, and never below 1 at travel difficulty 0 or lower; under
            // 1 the no-morale game-over dialogue opens.
            crewMorale = Math.Min(crewMorale, 100);
            crewMorale = Math.Max(crewMorale, minMorale);

            if (Globals.travelDifficulty <= 0)
                crewMorale = Math.Max(1, crewMorale);

            if (crewMorale < 1)
            {
                InputManager.I.delay_preventInteraction += 0.3f;
                InputManager.I.talkToNoOne("gameOver_noMorale");
            }
        }

        /// <summary>
        /// Adds to the fame global for that type, clamped to 0..9,999,999, and gives 5% of it as
        /// morale, so +40 fame adds 2 morale before the royal quest is refreshed.
        /// </summary>
        public void modFame(string fameType, float mod, bool showDamageNumber = true, bool playSound = true)
        {
            if (mod == 0) return; // dont do anything

            modGlobalVar("fame_" + fameType, mod, 0, 9999999);
            modCrewMorale(mod * 0.05f);
            refreshRoyalQuest();
        }

        //doesnt have to be positive, it's favor!
        public void modFavor(string faction, float mod, bool showDamageNumber = true, bool playSound = true, bool donationFavor = false)
        {
            // Favor only changes for factions that exist and track favor; zero changes do nothing.
            if (mod == 0) return; // dont do anything

            if (Data.factions.ContainsKey(faction))
                if (Data.factions[faction].trackFavor)
                {
                    // At rank 9 or higher in your own faction positive favor counts double, or 1.5
                    // times when it comes from a donation.
                    if (mod > 0)
                        if (getGlobalVar("playerRank") >= 9)
                            if (getGlobalVar_string("playerFaction") == faction)
                            {
                                if (donationFavor)
                                    mod *= 1.5f;
                                else
                                    mod *= 2;
                            }

                    // Clamped to -99..getMaxFavor(faction).
                    modGlobalVar("favor_" + faction, mod, -99, getMaxFavor(faction));
                    refreshRoyalQuest();

                    // The icon popup and sound need a factionIcon_ texture for the faction; losses
                    // pass an empty sound name.
                    if (Game1.textures.ContainsKey("factionIcon_" + faction))
                    {
                        if (showDamageNumber)
                            addPosNegFameFavorDamageNumber(mod, "factionIcon_" + faction, Game1.screenCenter + new Vector2(10, 0));

                        if (playSound)
                        {
                            if (mod > 0)
                                SoundManager.I.playSound("sfx_boodle_quiet", 1, 0);
                            else
                                SoundManager.I.playSound("", 1, 0);
                        }
                    }
                }
        }

        /// <summary>
        /// 20, plus 10 per rank for the player's own faction, capped at 99: rank 5 gives 70 and
        /// rank 9 gives 99 instead of 110.
        /// </summary>
        public float getMaxFavor(string faction)
        {
            float result = 20;
            if (getGlobalVar_string("playerFaction") == faction) result += (10 * getGlobalVar("playerRank"));
            result = Math.Min(result, 99);

            return result;
        }

        /// <summary>
        /// Shows a screen-space popup with the faction icon and an up or down arrow.
        /// </summary>
        private void addPosNegFameFavorDamageNumber(float mod, string icon, Vector2 screenPos)
        {
            string text = "";

            DamageNumber dm = new DamageNumber(text, screenPos);
            dm.useWorldPos = false;
            dm.iconsSuffix.Add(icon);

            if (mod > 0)
                dm.iconsSuffix.Add("icon_arrowIncrease");
            else
                dm.iconsSuffix.Add("icon_arrowDecrease");

            // Each popup already on screen adds 0.5 s: with two present the new one lasts 3.25 s.
            // It is moved up 30 pixels while it shares an exact position with another.
            dm.durationOverride = 2.25f + (UIManager.I.damageNumbers.Count * 0.5f);

            foreach (DamageNumber d in UIManager.I.damageNumbers)
                while (d.position == dm.position)
                    dm.position.Y -= 30;

            dm.scale = 2f;
            dm.scaleMult = 3;
            dm.scaleSpeed = 3;
            dm.scaleMinMult = 2;

            UIManager.I.addDamageNumber(dm);
        }

        /// <summary>
        /// Outside combat only. The new leader is moved onto the old player's position before
        /// control changes, then the old player actor is removed from the zone and the camera jumps
        /// to the new leader.
        /// </summary>
        public void swapLeaderBoat(string newLeader)
        {
            if (ZoneManager.I.combatMode) return;

            string a = Game1.currentGameState.playerActorID;

            if (ZoneManager.I.getActor(newLeader, false, false, false, false) == null) return;

            ZoneManager.I.getActor(newLeader, false, false, false, false).position = ZoneManager.I.getPlayer(false, false).position;

            if (ZoneManager.I.getActor(newLeader, false, false, false, false) == null)
                ZoneManager.I.addActor(ZoneManager.I.getActor(newLeader, false, false, false, false), true, false);

            Game1.camera.trackActor("");
            Game1.camera.pointCameraAt(newLeader, true);

            InputManager.I.changePlayerActor(newLeader, false, false, false, true, false);
            ZoneManager.I.removeActor(a, true, true);

            Game1.camera.setCameraTo(ZoneManager.I.getActor(newLeader, false, false, false, false).positionTC);
        }

        public float getNumberOfKills(string actorTypeID)
        {
            if (killsOfActorType.ContainsKey(actorTypeID))
                return killsOfActorType[actorTypeID];

            return 0;
        }

        /// <summary>
        /// Morale change per unit of world time. Away from a zone change for over 4 it is -0.045,
        /// over 20 -0.05, over 50 -0.07; travel difficulty below 2 halves it and above 2 multiplies
        /// it by 1.25, so 30 units at difficulty 3 gives -0.0625. Below 10 morale it is 0.
        /// </summary>
        public float getCrewMoraleTimeMult()
        {
            float result = 0;

            if (worldTime_sinceZoneChange > 4)
                result = -0.09f * 0.5f;

            if (worldTime_sinceZoneChange > 20)
                result = -0.1f * 0.5f;

            if (worldTime_sinceZoneChange > 50)
                result = -0.07f;


            if (Globals.travelDifficulty < 2)
                result *= 0.5f;
            else if (Globals.travelDifficulty > 2)
                result *= 1.25f;

            if (crewMorale < 10) //fixed at 10%
                result = 0;

            // Overloaded cargo overrides everything above: 1 or 2 over costs 0.5 per unit time,
            // more than 2 over costs 1; 45 carried with 40 capacity gives -1.
            if (getCargoCurrent() - getCargoMax() > 2)
                result = -1;
            else if (getCargoCurrent() - getCargoMax() > 0)
                result = -0.5f;

            // Below 3 morale there is never any drift, cargo or not.
            if (crewMorale < 3)
                result = 0;

            return result;
        }

        /// <summary>
        /// Without a player fleet cargo counts as 0 even if the container holds items.
        /// </summary>
        public int getCargoCurrent()
        {
            if(Game1.currentGameState.cargoInventory == null)
                return 0;

            if(FleetManager.I.getPlayerFleet() == null)
                return 0;

            int cargoSum = Game1.currentGameState.cargoInventory.numOfItem();

            return cargoSum;
        }

        /// <summary>
        /// Sum of each player boat's cargo actor value, truncated to int per boat.
        /// </summary>
        public int getCargoMax()
        {
            if (FleetManager.I.getPlayerFleet() == null) return 0;

            int cargoMaxSum = 0;

            foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
                cargoMaxSum += (int)a.getActorValue("cargo", true, false);

            return cargoMaxSum;
        }

        /// <summary>
        /// Never negative: 40 capacity with 45 carried gives 0.
        /// </summary>
        public int getCargoSpace()
        {
            return Math.Max(0, getCargoMax() - getCargoCurrent());
        }

        /// <summary>
        /// Needs a player fleet to exist.
        /// </summary>
        public int getRepairsNeeded()
        {
            return FleetManager.I.getPlayerFleet().getRepairsNeeded();
        }

        //favorReduction means if they're at your port and they're allied, you pay less
        public int getRepairCost(bool price_favorReduction)
        {
            // Base cost is 10 per missing HP. With favor reduction, favor 10 or more takes 1 off
            // and the player's own faction takes a further rank minus 1, then the rate is held to
            // 1..10. At rank 4 with favor 10 the rate is 6, so a boat missing 20 HP costs 120.
            int cost = 0;

            float costPerHP = 10;
            Location loc = getCurrentLocation();
            string playerFaction = getGlobalVar_string("playerFaction");
            //Check if repairs are reduced
            if (loc != null)
            {

                if (price_favorReduction)
                {
                    float currentFavor = getGlobalVar("favor_" + loc.getFactionID());
                    float playerRank = getGlobalVar("playerRank");
                    if (currentFavor >= 10) costPerHP--;
                    if (currentFavor >= 999) costPerHP--;
                    if (currentFavor >= 999) costPerHP--;
                    if (currentFavor >= 999) costPerHP--;
                    if (currentFavor >= 999) costPerHP--;

                    if (loc.getFactionID() == playerFaction)
                        costPerHP -= (1 * (playerRank - 1));

                    costPerHP = Math.Max(costPerHP, 1);
                    costPerHP = Math.Min(costPerHP, 10);
                }
            }

            if (FleetManager.I.getPlayerFleet() != null)
            {
                foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
                {
                    cost += (int)((a.getActorValue("HPMax") - a.getActorValue("HP")) * costPerHP);
                }
            }

            return cost;
        }

        /// <summary>
        /// Cargo items go to cargo if they fit; others go to the stash if they fit. Anything that
        /// doesn't fit ends up in the held items, and a cargo item is never tried in the stash.
        /// </summary>
        public void acquireItem(Item item)
        {
            if (item.hasSpecialProperty(ItemType.specialProperty.cargo))
            {
                if (cargoInventory.canItemFit(item, true))
                {
                    cargoInventory.addItem(item);
                    return;
                }
            }
            else if (stashInventory.canItemFit(item, true))
            {
                stashInventory.addItem(item);
                return;
            }

            InputManager.I.heldItems.addItem(item);
        }

        /// <summary>
        /// Picks a royal quest for the player's faction and stores its type, goal and faction in
        /// globals. It does nothing without a player faction and keeps an existing quest unless
        /// forced or the faction changed; a quest needs at least one fame score at
        /// getRoyalQuestFameReq for the current rank.
        /// </summary>
        public void refreshRoyalQuest(bool forceRefresh = false, string notThisQuestType = "")
        {
            List<string> questTypesAvailable = new List<string>();

            String playerRoyalFaction = getGlobalVar_string("playerFaction");
            if (playerRoyalFaction == "" || playerRoyalFaction == "0")
                return;

            if (playerRoyalFaction != getGlobalVar_string("royalQuestFaction")) //refresh if our faction changed!
                forceRefresh = true;


            if (!forceRefresh)
                if (getGlobalVar_string("royalQuestType") != "" && getGlobalVar_string("royalQuestType") != "0")
                    return;

            // The old quest is cleared before the fame check, so a forced refresh without enough
            // fame leaves no quest.
            setGlobalVar("royalQuestType", "");
            setGlobalVar("royalQuestGoal", "");
            setGlobalVar("royalQuestFaction", "");

            float fameReq = getRoyalQuestFameReq();
            int rank = (int)getGlobalVar("playerRank");

            float exploreFame = getGlobalVar("fame_explore");
            float tradeFame = getGlobalVar("fame_trade");
            float combatFame = getGlobalVar("fame_combat");


            if (exploreFame < fameReq && tradeFame < fameReq && combatFame < fameReq) return;
            
            bool questionExplorer = false;
            bool questionTrader = false;
            bool questionCombat = false;

            // The leading fame score picks the quest family. Explore wins ties with either other
            // score, and combat must strictly beat both, so explore 300, combat 500, trade 500
            // goes to trade.
            if (exploreFame >= combatFame && exploreFame >= tradeFame)
                questionExplorer = true;
            else if (combatFame > tradeFame && combatFame > exploreFame)
                questionCombat = true;
            else
                questionTrader = true;


            if (questionExplorer)
            {
                // Item, cargo and alliance quests are each offered only while their completion
                // counter is below 3.
                if (getGlobalVar("questComplete_r_item") < 3) //keep this at 3 (like the others)
                    questTypesAvailable.Add("item");
            }
            else if (questionCombat)
            {
                // Combat quests are defeat below rank 4 and defeatbattle from rank 4.
                if (rank < 4)
                    questTypesAvailable.Add("defeat");
                else
                    questTypesAvailable.Add("defeatbattle");
            }
            else
            {
                if (getGlobalVar("questComplete_r_cargo") < 3) //keep this at 3 (like the others)
                    questTypesAvailable.Add("cargo");

                // From rank 3 trade also offers alliance while the faction has fewer than 20
                // allied ports; at 20 or more, a second cargo entry is added instead, doubling its
                // odds.
                if (rank >= 3)
                {
                    if (Data.factions[playerRoyalFaction].getNumberOfAlliedPorts() < 20)
                    {
                        if (getGlobalVar("questComplete_r_alliance") < 3)
                            questTypesAvailable.Add("alliance");
                    }
                    else
                        questTypesAvailable.Add("cargo");
                }
            }


            // An empty list falls back to an even pick of cargo, item or letter.
            if (questTypesAvailable.Count <= 0)
            {
                questTypesAvailable.Add("cargo");
                questTypesAvailable.Add("item");
                questTypesAvailable.Add("letter");
            }


            string finalQuestType = questTypesAvailable[Game1.random.Next(0, questTypesAvailable.Count)];




            //now to make the quest already
            string goal = "";

            // Rank then overrides the pick: ranks 2, 5 and 7 always give letter, explorers at
            // ranks 3, 6 and 8 get grove, and combat at rank 8 gets defeatbattle; other ranks keep
            // the random pick.
            switch (rank)
            {
                //Novice
                case 1:

                    break;


                //Apprentice
                case 2:

                    finalQuestType = "letter";
                    break;

                //Iron Squire
                case 3:

                    if (questionExplorer)
                        finalQuestType = "grove";

                    break;

                //Bronze Squire
                case 4:

                    break;

                //Small Gold Word
                case 5:

                    finalQuestType = "letter";
                    break;

                //Gold Word
                case 6:

                    if (questionExplorer)
                        finalQuestType = "grove";

                    break;

                //Marshal
                case 7:

                    finalQuestType = "letter";
                    break;

                //Quartenion
                case 8:

                    if (questionCombat)
                        finalQuestType = "defeatbattle";

                    if (questionExplorer)
                        finalQuestType = "grove";

                    break;


                //King
                case 9:

                    break;
            }



            // A match with notThisQuestType becomes letter; the grove case relies on this when no
            // grove is left.
            if (notThisQuestType == finalQuestType)
                finalQuestType = "letter";



            Location l;
            switch (finalQuestType)
            {
                case "letter":
                case "defeat":
                case "defeatbattle":
                case "defeatelite":

                    // Walks the factions in order, skipping the player's own and those that can't
                    // invest; each eligible one is passed over with chance 1/factionCount, and the
                    // walk repeats until one is taken, so it needs at least one eligible faction.
                    while (goal == "")
                    {
                        foreach (Faction faction in Data.factions.Values)
                        {
                            if (faction.ID == playerRoyalFaction) continue;
                            if (!faction.canInvest) continue;
                            if (Game1.random.NextDouble() < (1f / Data.factions.Count)) continue; //chance of picking each next faction is higher if previous factions arent selected!

                            goal = faction.ID;
                            break;
                        }
                    }

                    break;

                case "cargo":
                    // Looks for a balance-icon port within 400 tiles of the point new
                    // TileCoord(800, 500) / 2, then re-rolls up to 99 times, excluding the
                    // capital, until it finds a player-faction port with a non-empty trade good
                    // that differs from the capital's.
                    l = Game1.currentGameState.getRandomLocation("eral", true, new TileCoord(800, 500) / 2, 150, 400, "", "sign_icon_balance");

                    for (int i = 0; i < 99; i++)
                    {
                        if (l != null && l.tradeGood_itemTypeID != getLocation(Data.factions[playerRoyalFaction].capital_locationID).tradeGood_itemTypeID && l.tradeGood_itemTypeID != "" && l.getFactionID() == playerRoyalFaction) break;//OK

                        l = Game1.currentGameState.getRandomLocation("eral", true, new TileCoord(800, 500) / 2, 150, 400, Data.factions[playerRoyalFaction].capital_locationID, "sign_icon_balance");
                    }


                    // If the search fails the goal becomes cargo_gold.
                    if (l == null || l.getFactionID() != playerRoyalFaction || l.tradeGood_itemTypeID == getLocation(Data.factions[playerRoyalFaction].capital_locationID).tradeGood_itemTypeID)
                        goal = "cargo_gold"; //give the player a break if they couldnt find anything to generate!
                    else
                        goal = l.tradeGood_itemTypeID;
                    break;

                case "alliance":

                    // Alliance goals grow with rank: 1 below rank 4, 2 from rank 4 and 3 from rank
                    // 8.
                    if (rank >= 8)
                        goal = "3";
                    else if (rank >= 4)
                        goal = "2";
                    else
                        goal = "1";
                    break;

                case "item":

                    // Loot tier by rank: up to 3 the base table, 4 to 6 the hard one, 7 and above
                    // the harder one; the goal is the ID left after replaceWith_toMake.
                    string itemID3 = "loot_royal_quest";

                    if (rank > 3) 
                        itemID3 = "loot_royal_quest_hard";

                    if (rank > 6)
                        itemID3 = "loot_royal_quest_harder";

                    Item newItem = new Item(itemID3, -1, -1);
                    newItem.replaceWith_toMake();

                    goal = newItem.ID;

                    break;

                case "grove":

                    // The first non-discoverable grove in "eral" becomes the goal; with none left,
                    // the method restarts with grove excluded, which turns a repeated grove pick
                    // into letter.
                    foreach (Location loc in locations["eral"].Values)
                    {
                        if (loc.discoverable) continue;
                        if (!loc.tags.Contains("grove")) continue;

                        goal = loc.ID;
                        break;
                    }

                    if (goal == "")
                    {
                        refreshRoyalQuest(true, "grove"); //we're out of groves, there is none to find!
                        return;
                    }
                    
                    break;
            }


            // The three values are written together, so royalQuestFaction matching playerFaction
            // marks the quest as current for the check at the top.
            setGlobalVar("royalQuestType", finalQuestType);
            setGlobalVar("royalQuestGoal", goal);
            setGlobalVar("royalQuestFaction", playerRoyalFaction);
        }

        /// <summary>
        /// Fame needed for a royal quest at each rank from 1 to 9; any other rank, such as 0, needs
        /// 100.
        /// </summary>
        public float getRoyalQuestFameReq()
        {
            float baseFameReq = 100;

            int rank = (int)getGlobalVar("playerRank");
            switch (rank)
            {
                //Novice
                case 1:
                    return 200;

                //Apprentice
                case 2:
                    return 400;

                //Iron Squire
                case 3:
                    return 700;

                //Bronze Squire
                case 4:
                    return 1000;

                //Small Gold Word
                case 5:
                    return 1500;

                //Gold Word
                case 6:
                    return 2000;

                //Marshal
                case 7:
                    return 2500;

                //Quartenion
                case 8:
                    return 3000;

                //King
                case 9:
                    return 999999;
            }

            return baseFameReq;
        }

        /// <summary>
        /// Learns a defined entry that isn't yet known, re-sorts the journal, works out the entry's
        /// page and queues an unread alert. It returns false for an empty ID, an unknown ID or an
        /// entry already known.
        /// </summary>
        public bool tryLearnNewJournalEntry(string ID, bool showAlert = true, bool playSound = true)
        {
            if (ID == "") return false;

            bool result = false;


            if (Data.journalEntries.ContainsKey(ID) && !kj.Contains(ID))
            {
                //Learn new entry!
                kj.Add(ID);
                sortJournalEntriesByCategory();

                int pageOfNewEntry = kj.Count - 1;
                for (int i = 0; i < kj.Count; i++)
                {
                    if (ID == kj[i])
                        pageOfNewEntry = i;
                }

                // A half-page entry may share a page with the one before it, so the page index can
                // move back by one.
                adjustForHalfPagesPrior(ref pageOfNewEntry);


                //Display an alert!
                if (showAlert)
                {
                    InputManager.I.newUnreadJournalEntries.Add(ID);
                    if (playSound)
                        SoundManager.I.playSound("sfx_bating");
                }

                result = true;

                // The achievement fires once known entries reach half the defined total under
                // integer division: with 101 definitions, 50 known are enough.
                if (!(kj.Count < Data.journalEntries.Count / 2))
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "JOURNAL_50PERCENT", -1);
            }




            return result;
        }

        /// <summary>
        /// Regroups known entries in the order help, notes, item, equipment, creature, class,
        /// artifact, other, keeping the existing order within each group; IDs with no definition
        /// are dropped.
        /// </summary>
        public void sortJournalEntriesByCategory()
        {
            List<string> notesEntries = new List<string>();
            List<string> helpEntries = new List<string>();

            List<string> creatureEntries = new List<string>();
            List<string> classEntries = new List<string>();

            List<string> itemEntries = new List<string>();
            List<string> equipmentEntries = new List<string>();

            List<string> artifactEntries = new List<string>();
            List<string> otherEntries = new List<string>();


            foreach (string s in kj)
            {
                if (!Data.journalEntries.ContainsKey(s))
                    continue;

                if (Data.journalEntries[s].category == JournalEntry.JournalCategory.help)
                    helpEntries.Add(s);
                else if (Data.journalEntries[s].category == JournalEntry.JournalCategory.notes)
                    notesEntries.Add(s);
                else if (Data.journalEntries[s].category == JournalEntry.JournalCategory.item)
                    itemEntries.Add(s);
                else if (Data.journalEntries[s].category == JournalEntry.JournalCategory.equipment)
                    equipmentEntries.Add(s);
                else if (Data.journalEntries[s].category == JournalEntry.JournalCategory.creature)
                    creatureEntries.Add(s);
                else if (Data.journalEntries[s].category == JournalEntry.JournalCategory.actorClass)
                    classEntries.Add(s);
                else if (Data.journalEntries[s].category == JournalEntry.JournalCategory.artifact)
                    artifactEntries.Add(s);
                else
                    otherEntries.Add(s);

            }

            kj.Clear();


            kj.AddRange(helpEntries);
            kj.AddRange(notesEntries);
            kj.AddRange(itemEntries);
            kj.AddRange(equipmentEntries);
            kj.AddRange(creatureEntries);
            kj.AddRange(classEntries);
            kj.AddRange(artifactEntries);
            kj.AddRange(otherEntries);
        }

        /// <summary>
        /// When the entry is half-page, counts consecutive half-page entries just before it,
        /// stopping at the first full page or at index 1. An odd count moves it back one: one
        /// half-page entry before index 5 gives 4, two give 5.
        /// </summary>
        public void adjustForHalfPagesPrior(ref int currentEntry)
        {
            if (!Data.journalEntries.ContainsKey(kj[currentEntry]))
                Game1.debug_error("No such journal entry as " + kj[currentEntry]);
            else if (Data.journalEntries[kj[currentEntry]].halfPage)
            {
                int entriesAccountedFor = 0;

                for (int i = currentEntry - 1; i > 0; i--)
                    if (Data.journalEntries[kj[i]].halfPage)
                        entriesAccountedFor++;
                    else
                        break;

                if (entriesAccountedFor % 2 > 0)
                    currentEntry = currentEntry - 1;
            }
        }

        /// <summary>
        /// Linear search by ID; null when the list has no match.
        /// </summary>
        public Actor getActor(ref List<Actor> actors, string ID)
        {
            foreach (Actor a in actors)
                if (a.ID == ID)
                    return a;

            return null;
        }

        /// <summary>
        /// Builds one gossip line with the talker's statementPrefix. A trade-special hint for the
        /// location you stand in wins outright; otherwise one of ten seeded topics is tried, then a
        /// quest-goal hint, then a random cafe or fleet line from Data, and the first non-empty
        /// result is used.
        /// </summary>
        public string generateGossip(string actorID)
        {
            string result = "";
            string prefix = "";

            // The talker must be present in the zone, because its prefix and position are read
            // directly.
            Actor talker = ZoneManager.I.getActor(actorID, false, false, false, false);
            prefix = talker.statementPrefix;

            bool talkerIsInLocation = false;
            Location thisLoc = getCurrentLocation();
            string zoneID = "";

            if (thisLoc != null)
            {
                // zoneID holds the current location's ID when standing in a location and stays
                // empty elsewhere.
                zoneID = thisLoc.ID;
                talkerIsInLocation = true;
            }



            TileCoord talkerLoc = talker.positionTC;
            // Inside a location, nearby-place hints measure from the location's overworld tile
            // rather than the talker's own tile.
            if (thisLoc != null)
                talkerLoc = thisLoc.xy;


            // Game1.random is replaced by a generator seeded from the talker's ID hash plus the
            // 6-day block number, so within a run the same talker repeats the same topic and picks
            // for six in-game days; later users of Game1.random draw from this generator too.
            Game1.random = new Random(talker.ID.GetHashCode() + (int)(Game1.currentGameState.worldTime_days / 6f));

            int gossip = Game1.random.Next(0, 10);

            List<string> excludeList = new List<string>();
            excludeList.Add("hidden");

            if (talkerIsInLocation)
            {
                //Saying that a certain location has a special
                string specialLoc = getGlobalVar_string("next_tradeSpecial_locID");
                string specialGoods = Game1.currentGameState.getGlobalVar_string("next_tradeSpecial_goodsID");

                // Standing in the location named as the next trade special yields the demand hint
                // for its goods.
                if (zoneID == specialLoc)
                {
                    result = "Feels like everyone here has been buying <color=DarkRed><itemBig=" + specialGoods + "> " + Data.itemTypes[specialGoods].name + "<color=> lately... I bet there'll be a big demand for it soon.";
                    return prefix + result;
                }
            }

            switch (gossip)
            {
                //Saying that a location has a special
                case 0:
                case 1:
                case 2:
                case 3:

                    // Topics 0 to 3 advertise the current trade special unless you stand in it.
                    // When the special's ID isn't an "eral" location, for instance when it reads
                    // "0", topics 0 and 1 fall to pirate news, 2 to a cafe food tip and 3 to a
                    // shipwright tip.
                    string specialLoc = Game1.currentGameState.getGlobalVar_string("tradeSpecial_locID");
                    string specialGoods = Game1.currentGameState.getGlobalVar_string("tradeSpecial_goodsID");


                    if (specialLoc == zoneID) break;
                    
                    if (Game1.currentGameState.locations["eral"].ContainsKey(specialLoc))
                        result = "I heard there's a big demand for <color=DarkRed><itemBig_low=" + specialGoods + "> " + Data.itemTypes[specialGoods].name + "<color=><n=>in <color=DarkRed>" + Game1.currentGameState.getLocation(specialLoc).name + "<color=> this month.";
                    else
                    {
                        if (gossip == 0 || gossip == 1) //Pirates are back ones
                        {
                            result = getPirateGossip();
                        }
                        else if (gossip == 2) //random cafe food try it out
                        {
                            // A cafe-icon port within 300 tiles of the overworld centre, excluding
                            // hidden ones and the current location; no match leaves this topic
                            // empty.
                            Location randomLoc = getRandomLocation("eral", true, Globals.overworldCenterTC, -1, 300, zoneID, "sign_icon_cup", "", false, excludeList);
                            if (randomLoc == null) break;
                            result = "Have you tried the <color=DarkRed><itemBig=" + randomLoc.cafeFood_itemTypeID + "> " + Data.itemTypes[randomLoc.cafeFood_itemTypeID].name + "<color=> at <color=DarkRed>" + randomLoc.name + "<color=>?";
                            // Only the food's first effect is read; a positive magnitude names the
                            // actor value it raises, with an icon when a texture of that name
                            // exists.
                            if (Data.itemTypes[randomLoc.cafeFood_itemTypeID].effects[0].magnitude > 0)
                            {
                                result += "<p=> Supposedly it helps your <color=DarkRed>";
                                if (Game1.textures.ContainsKey(Data.itemTypes[randomLoc.cafeFood_itemTypeID].effects[0].actorValue))
                                    result = result + "<iconBig=" + Data.itemTypes[randomLoc.cafeFood_itemTypeID].effects[0].actorValue + "> ";
                                result = result + Data.avs[Data.itemTypes[randomLoc.cafeFood_itemTypeID].effects[0].actorValue].name + "<color=>.";
                            }
                            else
                                result += "<p=> It's quite good.";
                        }
                        else if (gossip == 3) //random shipwright boats advertising
                        {
                            Location randomLoc = getRandomLocation("eral", true, Globals.overworldCenterTC, -1, 400, zoneID, "sign_icon_boat", "", false, excludeList);
                            if (randomLoc == null) break;

                            string actorWithHighestValue = "";
                            float highestValue = 0;

                            // Chooses the highest-value boat type sold there; >= lets a later boat
                            // of equal value win.
                            for (int i = 0; i < randomLoc.shipwright_boatTypes.Count; i++)
                            {
                                if (Data.actorTypes[randomLoc.shipwright_boatTypes[i]].value >= highestValue)
                                {
                                    actorWithHighestValue = randomLoc.shipwright_boatTypes[i];
                                    highestValue = Data.actorTypes[randomLoc.shipwright_boatTypes[i]].value;
                                }
                            }

                            result = "They say the best ship you can get from <color=DarkRed>" + randomLoc.name + "<color=> is the <actorBig_low=" + actorWithHighestValue + "><color=DarkRed>" + Data.actorTypes[actorWithHighestValue].name + "<color=> for $" + highestValue + ".";
                        }
                    }

                    break;

                //Where's a trainer
                case 4:

                    // Trainer and undiscovered-place topics need at least 200 explore fame.
                    if (getGlobalVar("fame_explore") < 200) break;
                    
                    Location trainerLoc = getRandomLocation("eral", true, Globals.overworldCenterTC, -1, 300, zoneID, "sign_icon_book", "", false, excludeList);
                    // With no trainer within 300 tiles, the search drops the distance limit and
                    // the hidden exclusion.
                    if (trainerLoc == null)
                        trainerLoc = getRandomLocation("eral", true, Globals.overworldCenterTC, -1, 9999, zoneID, "sign_icon_book", "", false, null);

                    if (trainerLoc != null)
                    {
                        // A coordinate offset by up to 1 tile, of which only the latitude or the
                        // longitude half, chosen at random, is revealed.
                        string directionStr = getLatLongOverworldPos(trainerLoc.xy, 1);
                        string firstPart = "";
                        firstPart = directionStr.Split(',')[Game1.random.Next(0,2)];
                        result = "You looking for training?<p=1.5> I think there's a trainer in <color=DarkRed>" + trainerLoc.name + "<color=>...<p=2> where was that...?<p> " + firstPart + ", but I can't remember the other coordinate.";
                    }
                    

                    break;

                //Random undiscovered locations near the talker
                case 5:
                case 6:

                    if (getGlobalVar("fame_explore") < 200) break;

                    // Undiscovered balance-icon locations at least 20 tiles from the talker. Ports
                    // get a wealth-based hint with 2 tiles of noise, groves 5 tiles, and anything
                    // else 3 tiles.
                    List<Location> undiscoveredLocs = getLocations("eral", false, talkerLoc, 20, 300, "", "sign_icon_balance", "", false, "", "", false, true);
                    if (undiscoveredLocs.Count == 0) break; // whatever

                    Location hintedLoc = undiscoveredLocs[Game1.random.Next(0, undiscoveredLocs.Count)];

                    if(hintedLoc.port)
                    {
                        if (hintedLoc.wealthLevel > 50)
                            result = "You know, you should visit <color=DarkRed>" + hintedLoc.name + "<color=> sometime if you haven't.<p=> I think it's at <color=DarkRed>" + getLatLongOverworldPos(hintedLoc.xy, 2) + "<color=>.";
                        else
                            result = "I heard <color=DarkRed>" + hintedLoc.name + "<color=> was around <color=DarkRed>" + getLatLongOverworldPos(hintedLoc.xy, 2) + "<color=>...<p> not sure it's worth visiting, though.";
                    }
                    else if (hintedLoc.tags.Contains("grove"))
                        result = "Someone told me there was a hidden grove at <color=DarkRed>" + getLatLongOverworldPos(hintedLoc.xy, 5) + "<color=>, but I'm not sure I believe that.";
                    else
                        result = "I heard there was something interesting at <color=DarkRed>" + getLatLongOverworldPos(hintedLoc.xy, 3) + "<color=>. Might be worth checking out.";

                    break;

                //Who's buying an item here?
                case 7:
                case 8:
                case 9:

                    if (!talkerIsInLocation) break;

                    List<string> itemTypeIDs = new List<string>();

                    // Candidates are item or actor types whose unlock formula contains
                    // m:locWealth( and whose unlockable quantity is -2; nothing is said if the
                    // location already stocks the pick in cargo or stash.
                    foreach (string itID in thisLoc.itemType_formula_unlockable.Keys)
                        if (thisLoc.itemType_formula_unlockable[itID].Contains("m:locWealth("))
                            if (thisLoc.itemType_quantity_unlockable[itID] == -2) //only ones that dont exist yet
                                itemTypeIDs.Add(itID);

                    if (itemTypeIDs.Count == 0) break;

                    string randomItemTypeID = itemTypeIDs[Game1.random.Next(0, itemTypeIDs.Count)];
                    
                    //double check to prevent contradictions
                    if (thisLoc.cargo.numOfItem(randomItemTypeID) > 0) break;
                    if (thisLoc.stash.numOfItem(randomItemTypeID) > 0) break;

                    // Reads the wealth target between m:locWealth( and the next ). A formula
                    // m:locWealth(60) at wealthLevel 45 gives a gap of 15, the nearest tier of 20
                    // or less; 90 against 45 gives 45, the far tier.
                    string[] arr = thisLoc.itemType_formula_unlockable[randomItemTypeID].Split(new string[] { "m:locWealth(" }, 2, StringSplitOptions.None);
                    string[] arr2 = arr[1].Split(')');
                    float targetWealth = float.Parse(arr2[0]);

                    float diff = targetWealth - thisLoc.wealthLevel;

                    bool isItem = false;

                    // IDs found in itemTypes get item wording; anything else is looked up as an
                    // actor type and gets shipyard wording.
                    if (Data.itemTypes.ContainsKey(randomItemTypeID))
                    {
                        randomItemTypeID = "<color=DarkRed><itemBig_low=" + randomItemTypeID + "> " + Data.stripCodeFromString(Data.itemTypes[randomItemTypeID].name) + "<color=>";
                        isItem = true;
                    }
                    else randomItemTypeID = "<color=DarkRed><actorBig_low=" + randomItemTypeID + "> " + Data.stripCodeFromString(Data.actorTypes[randomItemTypeID].name) + "<color=>";


                    if (isItem)
                    {
                        if (diff <= 20)
                            result = "I hear they've been working on selling " + randomItemTypeID + " here.<p> Just a bit more investment until they can.";
                        else if (diff <= 40)
                            result = "Industry folks've been trying to sell " + randomItemTypeID + " here.<p> Not happening unless this port gets way wealthier!";
                        else
                            result = "I heard someone wants to sell " + randomItemTypeID + " here...<p> Hah!<p> That'll never happen!";
                    }
                    else
                    {
                        if (diff <= 20)
                            result = "Shipyard's been thinking of making " + randomItemTypeID + ".<p=> If the market were more developed, I bet they could do it.";
                        else if (diff <= 40)
                            result = "I heard " + randomItemTypeID + " might be built here someday.<p=> Seems pretty far fetched to me.";
                        else
                            result = "Shipwright told me they wanted to make " + randomItemTypeID + ".<p=> I told 'em forget it - <p=>" + thisLoc.name + " would need a fortune for ships like that!";

                    }


                    break;

            }
            
            // Fallback when no topic produced text: an item quest goal that the party doesn't hold
            // leads to a hint about where to buy it, and a pirate goal leads to pirate news.
            if (result == "")
            {
                if (Data.itemTypes.ContainsKey(getGlobalVar_string("questGoal")))
                {
                    string itemID = getGlobalVar_string("questGoal");

                    if (numOfItemInParty(itemID) < 1)
                    {
                        result = "You're looking for <itemBig_low=" + itemID + "> " + Data.itemTypes[getGlobalVar_string("questGoal")].name + "?";
                        
                        // Candidate markets are balance-icon ports without the hidden tag. One
                        // counts if it has the item in stash or cargo, trades it as its good, or
                        // is fully empty but lists the item in itemType_quantity.
                        List<Location> allLocsWithItem = getLocations("eral", true, talkerLoc, -1, 9999, "", "sign_icon_balance", "", false, "", "hidden");
                        for (int i = 0; i < allLocsWithItem.Count; i++)
                        {
                            bool itemIsHere = false;

                            if (allLocsWithItem[i].stash.numOfItem(itemID, false, true) > 0)
                                itemIsHere = true;
                            else if (allLocsWithItem[i].cargo.numOfItem(itemID, false, true) > 0)
                                itemIsHere = true;
                            else if (allLocsWithItem[i].tradeGood_itemTypeID == itemID)
                                itemIsHere = true;

                            //an empty market that can still stock the item counts too
                            if (!itemIsHere)
                            {
                                if (allLocsWithItem[i].stash.numOfItem() <= 0 && allLocsWithItem[i].cargo.numOfItem() <= 0)
                                    if (allLocsWithItem[i].itemType_quantity.ContainsKey(itemID))
                                        itemIsHere = true;
                            }

                            if (!itemIsHere)
                            {
                                // RemoveAt with i-- keeps the index on the market that shifts into
                                // this slot.
                                allLocsWithItem.RemoveAt(i);
                                i--;
                            }
                        }

                        if (allLocsWithItem.Count > 0)
                        {
                            Location closestLocWithItem = allLocsWithItem[0];

                            // The nearest remaining market is named, with wrapped distance for
                            // "eral" locations, and the wording changes when it is the current
                            // location.
                            closestLocWithItem = getNearestLocation(allLocsWithItem, talkerLoc);

                            if (closestLocWithItem == thisLoc)
                                result = result + " You can buy that here in " + closestLocWithItem.name + ".";
                            else
                                result = result + " I think you can buy that at " + closestLocWithItem.name + ".";
                        }
                        else
                            result += " I don't know of any place you can buy that.";

                    }
                }
                else if (getGlobalVar_string("questGoal") == "pirate")
                    result = getPirateGossip();
            }

            // Last resort: a random cafe line inside a location, or a fleet line elsewhere.
            if (result == "")
            {
                if (thisLoc != null)
                    result = Data.randomGossips_cafe[Game1.random.Next(0, Data.randomGossips_cafe.Count)];
                else
                    result = Data.randomGossips_fleet[Game1.random.Next(0, Data.randomGossips_fleet.Count)];
            }

            return prefix + result;
        }


        /// <summary>
        /// Names the port nearest a random pirate flagship. An empty result when no port is found
        /// lets the caller fall through to other gossip.
        /// </summary>
        private string getPirateGossip()
        {
            string result = "";

            List<Fleet> pirateFleets = FleetManager.I.getFleets("pirate", true, true);

            if (pirateFleets.Count <= 0)
                result = "Supposedly, pirates haven't been seen around much lately.";
            else
            {
                Location pirateLocAlert = Game1.currentGameState.getNearestLocation("eral", true, pirateFleets[Game1.random.Next(0, pirateFleets.Count)].getFlagship().positionTC, -1, 9999, "", "", "", false, "", false, true);
                if (pirateLocAlert != null)
                    result = "I hear there have been pirates sailing near " + pirateLocAlert.name + " lately.";
                else
                    result = "";
            }

            return result;
        }

        /// <summary>
        /// Parses the stored string as a float; a missing key and a non-numeric value both read as
        /// 0.
        /// </summary>
        public float getGlobalVar(string var)
        {
            string result;
            if (g.TryGetValue(var, out result))
            {
                float value = 0.0f;
                if (float.TryParse(result, out value))
                    return float.Parse(result);
                else
                    return 0f; //not a number
            }
            else
                return 0f;
        }

        /// <summary>
        /// The worldTime when the key was last written, or 0 if never written.
        /// </summary>
        public float getGlobalVarWorldTime(string var)
        {
            if (gt.ContainsKey(var))
                return (gt[var]);
            else
                return 0;
        }

        /// <summary>
        /// Age since the key was last written; a key never written reads as 100000000.
        /// </summary>
        public float getGlobalVarWorldTimeSinceAssigned(string var)
        {
            if (gt.ContainsKey(var))
                return (worldTime - gt[var]);
            else
                return 100000000;
        }

        /// <summary>
        /// Turns stored %20 back into spaces; a missing key reads as "0", not an empty string.
        /// </summary>
        public string getGlobalVar_string(string var)
        {
            string result;
            if (g.TryGetValue(var, out result))
            {
                result = result.Replace("%20", " ");
                return result;
            }
            else
                return "0";
        }

        /// <summary>
        /// Stores spaces as %20 and stamps the write time.
        /// </summary>
        public void setGlobalVar(string var, string value, bool checkAchievements = true)
        {
            value = value.Replace(" ", "%20");
            g[var] = value;
            gt[var] = worldTime;


            if (checkAchievements)
                checkGlobalVarAchievements();
        }

        /// <summary>
        /// Stores the float's ToString form and stamps the write time.
        /// </summary>
        public void setGlobalVar(string var, float value, bool checkAchievements = true)
        {
            g[var] = value.ToString();
            gt[var] = worldTime;


            if (checkAchievements)
                checkGlobalVarAchievements();
        }

        //sets global var as 1 if true, or 0 if false
        public void setGlobalVar(string var, bool value, bool checkAchievements = true)
        {
            // Booleans are stored as "1" or "0", so getGlobalVar reads them back as 1 or 0.
            if (value)
                g[var] = "1";
            else
                g[var] = "0";         

            gt[var] = worldTime;


            if (checkAchievements)
                checkGlobalVarAchievements();
        }

        /// <summary>
        /// Adds mod to the stored number and clamps the result: a stored "5" plus 3 within
        /// 0..9,999,999 gives "8". A missing key starts from mod alone, clamped the same way; a
        /// stored value that isn't a number makes float.Parse throw.
        /// </summary>
        public void modGlobalVar(string var, float mod = 1f, float minimum = -9999999f, float maximum = 9999999f)
        {
            string value;
            g.TryGetValue(var, out value);

            if (value != null)
                value = Math.Min(Math.Max(float.Parse(value) + mod, minimum), maximum).ToString();
            else
                value = Math.Min(Math.Max(mod, minimum), maximum).ToString();


            g[var] = value;
            gt[var] = worldTime;


            checkGlobalVarAchievements();
        }

        private void checkGlobalVarAchievements()
        {
            if (Globals.steamAPIInit)
            {
            }
        }

        /// <summary>
        /// With the achievement API initialised, re-sends every listed achievement whose same-named
        /// global variable is 1 or more.
        /// </summary>
        public void tryAllAchievements()
        {
            if (Globals.steamAPIInit)
            {
                if (getGlobalVar("ITEM_AUGMENT") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "ITEM_AUGMENT", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("CRAFT_ANYTHING") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "CRAFT_ANYTHING", "", 0, -1, -1, false, false, 0));


                if (getGlobalVar("WIN_ANYDIFFICULTY") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "WIN_ANYDIFFICULTY", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("JOURNAL_50PERCENT") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "JOURNAL_50PERCENT", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("CLASS_ALLABILITIES") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "CLASS_ALLABILITIES", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("CLASS_ALLUNLOCKED") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "CLASS_ALLUNLOCKED", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("ACTORFALL") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "ACTORFALL", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("4KOS_1TURN") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "4KOS_1TURN", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("KILL_4WISPS") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "KILL_4WISPS", "", 0, -1, -1, false, false, 0));

                if (getGlobalVar("KILL_PRINCE") >= 1)
                    Tasker.executeTask(new Task("trySetAchievement", "KILL_PRINCE", "", 0, -1, -1, false, false, 0));
            }
        }
        
        //should only be called in combat
        public void incrementKillTally(string actorTypeID, string actorID)
        {
            // The tally starts at 0 for a new type; the kill-prince, wisp, castellan, anmyra and
            // underscarab achievement checks run only with the achievement API initialised.
            if (!killsOfActorType.ContainsKey(actorTypeID))
                killsOfActorType.Add(actorTypeID, 0);

            if (Globals.steamAPIInit)
            {
                if (actorID == "prince")
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "KILL_PRINCE", -1);
            }

            killsOfActorType[actorTypeID]++;



            // The tKill global trigger runs with no actor after every counted kill.
            if (Data.globalTriggers.ContainsKey("tKill"))
                if (Data.globalTriggers["tKill"].checkIfCanTrigger(null, true))
                    Data.globalTriggers["tKill"].executeTrigger(null);


            if (Globals.steamAPIInit)
            {
                if (Data.formulaGlobals["wispQuestKills"].calculate(null, null, 0) >= 4)
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "KILL_4WISPS", -1);


                // Any castellan variant counts toward the same achievement, as do both underscarab
                // variants below.
                if (getNumberOfKills("castellan") + getNumberOfKills("castellan_sword") + getNumberOfKills("castellan_spear") + getNumberOfKills("castellan_flail") > 0)
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "KILL_CASTELLAN", -1);


                if (getNumberOfKills("anmyra") > 0)
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "KILL_ANMYRA", -1);


                if (getNumberOfKills("underscarab") + getNumberOfKills("underscarab_mad") > 0)
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "KILL_UNDERSCARAB", -1);
            }
        }

        //Create tex2D in real-time whilst the Zone.cs class is doing a new save (NOTE) - this could be slow
        public Texture2D createTex2DFromFogOfWar(string zoneName, Color fogColor)
        {
            // With no grid for the zone, the saved fog image is loaded and its black recoloured to
            // fogColor, or null is returned when no image exists.
            if (!zoneFogOfWar.ContainsKey(zoneName))
            {
                if (DataManager.checkIfFileExistsInSave("current", zoneName + "_fog.png"))
                {
                    Texture2D t1 = DataManager.loadTexture2D("Content/SystemSaves/current/" + zoneName + "_fog.png");
                    DataManager.replaceColorTexture2D(ref t1, Color.Black, fogColor);
                    return t1;
                }
                else
                    return null;
            }


            // The texture is sized to the grid, one pixel per tile.
            int X = zoneFogOfWar[zoneName].GetLength(0);
            int Y = zoneFogOfWar[zoneName].GetLength(1);

            //WORLDMAP OVERLAY
            Texture2D result = new Texture2D(Game1.graphics.GraphicsDevice, X, Y);

            bool useMap = false;
            Texture2D map = null;

            if (zoneName == "eral")
            {
                useMap = true;
                map = Game1.textures["ui_worldmap_bg"];
            }


            // The pixels are built in a [y, x] array and then flattened row by row, pixel (x, y)
            // landing at index y × width + x as SetData expects.
            Color[] data = new Color[result.Width * result.Height];
            Color[,] data2 = new Color[result.Height, result.Width];
            Color[] data1 = null;


            if (useMap)
            {
                data1 = new Color[map.Width * map.Height];
                map.GetData(data1);
            }

            for (int x = 0; x < X; x++)
            {
                for (int y = 0; y < Y; y++)
                {
                    if (zoneFogOfWar[zoneName][x, y].known)
                        data2[y, x] = Color.Transparent;
                    else
                    {
                        // On the overworld a fogged pixel copies the world map pixel at the same x
                        // and y, so the map image must be at least as wide and tall as the grid.
                        if (useMap)
                            data2[y, x] = data1[x + (y * map.Width)];
                        else
                            data2[y, x] = fogColor;
                    }
                }
            }

            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    data[y * result.Width + x] = data2[y, x];
                }
            }

            result.SetData(data);
            return result;
        }

        /// <summary>
        /// Encodes each tile's spriteOffset modulo 255 in the red channel with full alpha: an
        /// offset of 300 stores 45, and 255 stores 0.
        /// </summary>
        public Texture2D createTex2DFromZoneInfo(ref Zone zone)
        {
            Texture2D result = new Texture2D(Game1.graphics.GraphicsDevice, zone.sizeX, zone.sizeY);

            Color[] data = new Color[result.Width * result.Height];
            Color[,] data2 = new Color[result.Height, result.Width];

            for (int x = 0; x < zone.sizeX; x++)
            {
                for (int y = 0; y < zone.sizeY; y++)
                {
                    data2[y, x] = new Color((byte)(zone.tiles[x, y].spriteOffset % 255), (byte)0, (byte)0, (byte)255);
                }
            }

            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    data[y * result.Width + x] = data2[y, x];
                }
            }

            result.SetData(data);
            return result;
        }

        /// <summary>
        /// Redraws only the tiles from topLeft up to but not including btmRight into the existing
        /// texture and returns it. topLeft (10, 20) with btmRight (14, 22) covers 4 × 2 tiles, x 10
        /// to 13 and y 20 to 21.
        /// </summary>
        public Texture2D updateTex2DFromFogOfWar(string zoneName, Texture2D tex, Color fogColor, TileCoord topLeft, TileCoord btmRight)
        {
            if (!zoneFogOfWar.ContainsKey(zoneName))
                return null;

            int X = btmRight.X - topLeft.X;
            int Y = btmRight.Y - topLeft.Y;

            bool useMap = false;
            Texture2D map = null;
            if (zoneName == "eral")
            {
                useMap = true;
                map = Game1.textures["ui_worldmap_bg"];
            }

            Color[] texData = new Color[tex.Width * tex.Height];
            tex.GetData(texData);

            Color[,] data2 = new Color[Y, X];
            Color[] data1 = null;

            if (useMap)
            {
                data1 = new Color[X*Y];
                // On the overworld the matching rectangle of the world map is read, so fogged
                // tiles show the map beneath them.
                map.GetData(0, new Rectangle(topLeft.X, topLeft.Y, X, Y), data1, 0, X*Y);
            }

            for (int x = topLeft.X; x < X + topLeft.X; x++)
            {
                for (int y = topLeft.Y; y < Y + topLeft.Y; y++)
                {
                    if (zoneFogOfWar[zoneName][x, y].known)
                        data2[y - topLeft.Y, x - topLeft.X] = Color.Transparent;
                    else
                    {
                        if (useMap)
                            data2[y - topLeft.Y, x - topLeft.X] = data1[(x - topLeft.X)+ (y - topLeft.Y) * X];
                        else
                            data2[y - topLeft.Y, x - topLeft.X] = fogColor;
                    }
                }
            }

            // Only the rectangle's pixels change; the rest of the texture is written back as it
            // was read.
            for (int y = topLeft.Y; y < Y + topLeft.Y; y++)
            {
                for (int x = topLeft.X; x < X + topLeft.X; x++)
                {
                    texData[y * tex.Width + x] = data2[y - topLeft.Y, x - topLeft.X];
                }
            }

            tex.SetData(texData);
            return tex;
        }

        /// <summary>
        /// Records the texture ID once for the save and writes the texture to the current save
        /// folder on every call.
        /// </summary>
        public void addTextureToSave(string texID)
        {
            if(!texturesToSave.Contains(texID))
                texturesToSave.Add(texID);

            DataManager.writeTexture("Content/SystemSaves//current/" + texID + ".png", Game1.textures[texID]);
        }

        /// <summary>
        /// Turns an overworld tile into a degree label on an 800 by 500 map, with an optional
        /// random offset. (600, 375) gives Y 125 → 90 S and X 200 → 90 E, so "90 S, 90 E"; the
        /// corners read 180. A negative X returns an empty string.
        /// </summary>
        public string getLatLongOverworldPos(TileCoord overworldXY, int randTileOffset = 0)
        {
            TileCoord overworldXY2 = new TileCoord(overworldXY);

            string latLongStr = "";

            if (overworldXY2.X < 0) // this is how cargos are differentiated from actual locational stuff
                return "";
            else
            {
                if (randTileOffset != 0)
                    overworldXY2 += new TileCoord(Game1.random.Next(-randTileOffset, randTileOffset + 1), Game1.random.Next(-randTileOffset, randTileOffset + 1));

                overworldXY2.Y -= 250;

                float latitude = (overworldXY2.Y / 250f) * 180f; //degrees

                latLongStr += Math.Abs((int)latitude).ToString();
                if (overworldXY2.Y < 0)
                    latLongStr += " N, ";
                else
                    latLongStr += " S, ";

                overworldXY2.X -= 400;

                float longitude = (overworldXY2.X / 400f) * 180f; //degrees

                latLongStr += Math.Abs((int)longitude).ToString();
                if (overworldXY2.X < 0)
                    latLongStr += " W";
                else
                    latLongStr += " E";

                return latLongStr;
            }
        }

        /// <summary>
        /// A fully transparent pixel marks its tile known; every other pixel marks it fogged. The
        /// zone's grid must already exist and be at least as large as the texture.
        /// </summary>
        public void loadFogOfWarFromTex2D(Texture2D tex, string zoneName)
        {
            int X = tex.Width;
            int Y = tex.Height;
            Color[] data = new Color[tex.Width * tex.Height];
            tex.GetData(data);

            for (int x = 0; x < X; x++)
            {
                for (int y = 0; y < Y; y++)
                {
                    if (data[x + (y * X)] == Color.Transparent)
                        zoneFogOfWar[zoneName][x, y].known = true;
                    else
                        zoneFogOfWar[zoneName][x, y].known = false;
                }
            }
        }





        /// <summary>
        /// Applies only the keys present; when a fullscreen resolution is missing, the monitor's
        /// size is stored instead.
        /// </summary>
        public void loadGameSettings(Dictionary<string, string> v)
        {
            if (v.ContainsKey("masterVolume")) SoundManager.I.masterVolume = float.Parse(v["masterVolume"]);
            if (v.ContainsKey("soundVolume")) SoundManager.I.soundVolume = float.Parse(v["soundVolume"]);
            if (v.ContainsKey("musicVolume")) SoundManager.I.musicVolume = float.Parse(v["musicVolume"]);

            if (v.ContainsKey("intenseVisuals")) Globals.IntenseVisualEffectsEnabled = bool.Parse(v["intenseVisuals"]);

            if (v.ContainsKey("retroVisuals")) Globals.RetroVisualsMode = bool.Parse(v["retroVisuals"]);

            if (v.ContainsKey("DyslexicFontMode")) Globals.DyslexicFontMode = bool.Parse(v["DyslexicFontMode"]);

            if (v.ContainsKey("colorblind")) Globals.ColorblindAdjustments = bool.Parse(v["colorblind"]);

            if (v.ContainsKey("PauseOnLossOfFocus")) Globals.PauseOnLossOfFocus = bool.Parse(v["PauseOnLossOfFocus"]);

            if (v.ContainsKey("prioritizeKeyboardControls")) Globals.prioritizeKeyboardControls = bool.Parse(v["prioritizeKeyboardControls"]);

            // Cursor scale resets to 1 and becomes 2 only when DoubleCursorSize is true, matching
            // the settings writer, which writes that key only at scale 2.
            Globals.cursorScale = 1;
            if (v.ContainsKey("DoubleCursorSize")) if (bool.Parse(v["DoubleCursorSize"])) Globals.cursorScale = 2;

            if (v.ContainsKey("fullscreen")) Globals.desiredFullscreen = bool.Parse(v["fullscreen"]);

            if (v.ContainsKey("borderless")) Game1.useBorderlessFullscreen = bool.Parse(v["borderless"]);

            if (v.ContainsKey("forcedScreenScale")) Globals.forcedScreenScale = float.Parse(v["forcedScreenScale"]);

            if (v.ContainsKey("windowResolutionX")) Game1.changeToDisplayWidth = int.Parse(v["windowResolutionX"]);
            if (v.ContainsKey("windowResolutionY")) Game1.changeToDisplayHeight = int.Parse(v["windowResolutionY"]);

            if (v.ContainsKey("windowMaximized")) Globals.windowShouldMaximizeASAP = bool.Parse(v["windowMaximized"]);

            if (v.ContainsKey("fullscreenResolutionX")) Globals.desiredFResolutionX = int.Parse(v["fullscreenResolutionX"]);
            else Globals.fullscreenResolutionX = Game1.monitorRectangle.Width;

            if (v.ContainsKey("fullscreenResolutionY")) Globals.desiredFResolutionY = int.Parse(v["fullscreenResolutionY"]);
            else Globals.fullscreenResolutionY = Game1.monitorRectangle.Height;

            // With fullscreen desired, the pending display size becomes the desired fullscreen
            // resolution, overriding any window size read above.
            if (Globals.desiredFullscreen)
            {
                Game1.shouldBeFullscreen = true;
                Game1.changeToDisplayWidth = Globals.desiredFResolutionX;
                Game1.changeToDisplayHeight = Globals.desiredFResolutionY;
            }
            
            if (v.ContainsKey("debugMode")) Globals.debugMode = bool.Parse(v["debugMode"]);
            if (v.ContainsKey("controls_multiPressMaximumTime")) Globals.controls_multiPressMaximumTime = float.Parse(v["controls_multiPressMaximumTime"]);
            if (v.ContainsKey("cameraSpeed_combat")) Globals.cameraSpeed_combat = float.Parse(v["cameraSpeed_combat"]);
            if (v.ContainsKey("dialogSpeedMult")) Globals.dialogSpeedMult = float.Parse(v["dialogSpeedMult"]);

            if (v.ContainsKey("extraRacesUnlocked"))
            {
                Globals.extraRacesUnlocked = bool.Parse(v["extraRacesUnlocked"]);
                // Unlocking extra races refreshes the player-usable types at once.
                if (Globals.extraRacesUnlocked)
                    Data.refreshPlayerUsableTypes();
            }
            if (v.ContainsKey("extraOptionsUnlocked")) Globals.extraOptionsUnlocked = bool.Parse(v["extraOptionsUnlocked"]);

        }

        /// <summary>
        /// Binds one saved key to a command. Mouse side buttons, bumpers, sticks and directions
        /// have a single slot; face buttons, Start, Select and triggers have two, where the first
        /// binding fills slot 1 and any later one overwrites slot 2.
        /// </summary>
        public void loadKeybinding(Dictionary<string, string> v)
        {
            string key = v["key"];

            if (key == "MouseX1")
                ControlsManager.I.commandMouseX1 = v["command"];

            else if (key == "MouseX2")
                ControlsManager.I.commandMouseX2 = v["command"];


            else if (key == "(A)")
            {
                if (ControlsManager.I.commandPadA1 == "")
                    ControlsManager.I.commandPadA1 = v["command"];
                else
                    ControlsManager.I.commandPadA2 = v["command"];
            }
            else if (key == "(B)")
            {
                if (ControlsManager.I.commandPadB1 == "")
                    ControlsManager.I.commandPadB1 = v["command"];
                else
                    ControlsManager.I.commandPadB2 = v["command"];
            }
            else if (key == "(X)")
            {
                if (ControlsManager.I.commandPadX1 == "")
                    ControlsManager.I.commandPadX1 = v["command"];
                else
                    ControlsManager.I.commandPadX2 = v["command"];
            }
            else if (key == "(Y)")
            {
                if (ControlsManager.I.commandPadY1 == "")
                    ControlsManager.I.commandPadY1 = v["command"];
                else
                    ControlsManager.I.commandPadY2 = v["command"];
            }
            else if (key == "Start")
            {
                if (ControlsManager.I.commandPadStart1 == "")
                    ControlsManager.I.commandPadStart1 = v["command"];
                else
                    ControlsManager.I.commandPadStart2 = v["command"];
            }
            else if (key == "Select")
            {
                if (ControlsManager.I.commandPadSelect1 == "")
                    ControlsManager.I.commandPadSelect1 = v["command"];
                else
                    ControlsManager.I.commandPadSelect2 = v["command"];
            }
            else if (key == "(LT)")
            {
                if (ControlsManager.I.commandPadLT1 == "")
                    ControlsManager.I.commandPadLT1 = v["command"];
                else
                    ControlsManager.I.commandPadLT2 = v["command"];
            }
            else if (key == "(RT)")
            {
                if (ControlsManager.I.commandPadRT1 == "")
                    ControlsManager.I.commandPadRT1 = v["command"];
                else
                    ControlsManager.I.commandPadRT2 = v["command"];
            }
            else if (key == "(LB)")
                ControlsManager.I.commandPadLB = v["command"];
            else if (key == "(RB)")
                ControlsManager.I.commandPadRB = v["command"];

            else if (key == "LeftStick")
                ControlsManager.I.commandPadLeftStick = v["command"];
            else if (key == "RightStick")
                ControlsManager.I.commandPadRightStick = v["command"];

            else if (key == "LJoyUp")
                ControlsManager.I.commandPadLJoyUp = v["command"];
            else if (key == "LJoyDown")
                ControlsManager.I.commandPadLJoyDown = v["command"];
            else if (key == "LJoyLeft")
                ControlsManager.I.commandPadLJoyLeft = v["command"];
            else if (key == "LJoyRight")
                ControlsManager.I.commandPadLJoyRight = v["command"];

            else if (key == "DpadUp")
                ControlsManager.I.commandPadDUp = v["command"];
            else if (key == "DpadDown")
                ControlsManager.I.commandPadDDown = v["command"];
            else if (key == "DpadLeft")
                ControlsManager.I.commandPadDLeft = v["command"];
            else if (key == "DpadRight")
                ControlsManager.I.commandPadDRight = v["command"];

            else if (key == "RJoyUp")
                ControlsManager.I.commandPadRJoyUp = v["command"];
            else if (key == "RJoyDown")
                ControlsManager.I.commandPadRJoyDown = v["command"];
            else if (key == "RJoyLeft")
                ControlsManager.I.commandPadRJoyLeft = v["command"];
            else if (key == "RJoyRight")
                ControlsManager.I.commandPadRJoyRight = v["command"];
            else
            {
                // Any other key name is parsed as a keyboard key; names that don't parse are
                // ignored.
                Keys keyboardKey;
                if (Enum.TryParse(key, out keyboardKey))
                    ControlsManager.I.bindKey(keyboardKey, v["command"], 0);
            }

        }

        /// <summary>
        /// Receives the version read from a save; version 1 needs no changes.
        /// </summary>
        public void applyVersionFixes(int oldVersion)
        {
            switch (oldVersion)
            {
                case 1:
                    break;
            }
        }



        /// <summary>
        /// Writes the save text: a [GameState] block of scalar fields and global settings, the g,
        /// gt, zV_wT, kill and list collections, journal notes, window positions, trigger flags,
        /// every location, party actors by list, stash and cargo items, and finally the fleets.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            //Main stuff
            result.Append("[GameState] \n saveName=");
            result.Append(saveName);
            result.Append("; playerActorID=");
            result.Append(playerActorID);
            result.Append("; currentZoneName=");
            result.Append(currentZoneName);
            result.Append("; gameTime=");
            result.Append(gameTime);
            result.Append("; ");

            
            result.Append("\n");
            result.Append("money=");
            result.Append(money);
            result.Append("; ");
            result.Append("worldTime=");
            result.Append(worldTime);
            result.Append("; ");
            result.Append("worldTime_daytimer=");
            result.Append(worldTime_daytimer);
            result.Append("; ");
            result.Append("worldTime_days=");
            result.Append(worldTime_days);
            result.Append("; ");

            result.Append("crewMorale=");
            result.Append(crewMorale);
            result.Append("; ");



            //Some one-offs
            result.Append("windRot=");
            result.Append(windRot);
            result.Append("; ");

            result.Append("wind_timer=");
            result.Append(wind_timer);
            result.Append("; ");

            result.Append("wind_nextChangeInterval=");
            result.Append(wind_nextChangeInterval);
            result.Append("; ");

            result.Append("currentWeather=");
            result.Append(currentWeather);
            result.Append("; ");

            


            result.Append("ticsUntilHelpGemIsUsable=");
            result.Append(ticsUntilHelpGemIsUsable);
            result.Append("; ");

            result.Append("helpGemEnabled=");
            result.Append(helpGemEnabled);
            result.Append("; ");

            result.Append("helpGemUnlocked=");
            result.Append(helpGemUnlocked);
            result.Append("; ");

            result.Append("hiddenUI=");
            result.Append(hiddenUI);
            result.Append("; ");

            result.Append("playerXPMultiplier=");
            result.Append(Globals.playerXPMultiplier);
            result.Append("; ");

            result.Append("enemyStatsMultiplier=");
            result.Append(Globals.enemyStatsMultiplier);
            result.Append("; ");

            result.Append("playerBonusMove=");
            result.Append(Globals.playerBonusMove);
            result.Append("; ");

            result.Append("AIPlan_ratingThresholdMod=");
            result.Append(Globals.AIPlan_ratingThresholdMod);
            result.Append("; ");

            result.Append("AIMaxTimePerTurnMod=");
            result.Append(Globals.AIMaxTimePerTurnSpeedupMod);
            result.Append("; ");
            
            result.Append("enemySpawnPowerMod=");
            result.Append(Globals.enemySpawnPowerMod);
            result.Append("; ");

            result.Append("travelDifficulty=");
            result.Append(Globals.travelDifficulty);
            result.Append("; ");

            result.Append("canSaveOutsidePort=");
            result.Append(Globals.canSaveOutsidePort);
            result.Append("; ");

            result.Append("timedHitsMode=");
            result.Append(Globals.timedHitsMode);
            result.Append("; ");




            result.Append("mainPlayerActorID=");
            result.Append(mainPlayerActorID);
            result.Append("; ");

            result.Append("\n");

            //version
            result.Append("version=");
            // The version is always written as 1.
            result.Append(1);
            result.Append("; ");


            result.Append("\n");


            //Collections of stuff
            result.Append(DataManager.convert_Dictionary_toSaveString("g", g));
            result.Append("\n");

            result.Append(DataManager.convert_Dictionary_toSaveString("gt", gt));
            result.Append("\n");

            result.Append(DataManager.convert_Dictionary_toSaveString("zV_wT", zV_wT));
            result.Append("\n");

            result.Append(DataManager.convert_Dictionary_toSaveString("killsOfActorType", killsOfActorType));
            result.Append("\n");

            result.Append(DataManager.convert_List_toSaveString("landingParty", landingParty));
            result.Append("\n\n");

            result.Append(DataManager.convert_List_toSaveString("reservedActorIDs", reservedActorIDs));
            result.Append("\n\n");

            result.Append(DataManager.convert_List_toSaveString("knownClasses", knownClasses));
            result.Append("\n\n");

            result.Append(DataManager.convert_List_toSaveString("kj", kj));
            result.Append("\n\n");

            result.Append(DataManager.convert_List_toSaveString("journalEntries_sold", journalEntries_sold));

            result.Append(DataManager.convert_List_toSaveString("texturesToSave", texturesToSave));
            result.Append("\n\n");


            // Journal notes are taken from the notes text boxes in the journal window, one
            // journalNote line per box, not from the journalNote list.
            foreach(UITextInput uti in (InputManager.I.journalWindow.uiPartsDict["notesInput"] as UIGroup).uiParts)
            {
                result.Append("journalNote=");
                result.Append(uti.text);
                result.Append(";\n");
            }

            result.Append("openPlayerInventoryPosX=");
            result.Append(InputManager.I.openPlayerInventoryPos.X);
            result.Append(";\n");

            result.Append("openPlayerInventoryPosY=");
            result.Append(InputManager.I.openPlayerInventoryPos.Y);
            result.Append(";\n");

            result.Append("openCrewInventoryPosX=");
            result.Append(InputManager.I.openCrewInventoryPos.X);
            result.Append(";\n");

            result.Append("openCrewInventoryPosY=");
            result.Append(InputManager.I.openCrewInventoryPos.Y);
            result.Append(";\n");

            result.Append("openStashCargoPosX=");
            result.Append(InputManager.I.openStashCargoPos.X);
            result.Append(";\n");

            result.Append("openStashCargoPosY=");
            result.Append(InputManager.I.openStashCargoPos.Y);
            result.Append(";\n");

            result.Append("stashListMode=");
            result.Append(InputManager.I.stash_listModeLast);
            result.Append(";\n");

            result.Append("cargoListMode=");
            result.Append(InputManager.I.cargo_listModeLast);
            result.Append(";\n");


            // Each trigger is written as key=v1,v2; so [2, 5] under t1 becomes "t1=2,5; ", the
            // form loadTriggerFlags parses.
            result.Append("[TriggerFlags] \n");
            foreach (string key in triggersFlaggedAsDone.Keys)
            {
                result.Append(key + "=");

                bool noComma = true;
                foreach (int val in triggersFlaggedAsDone[key])
                {
                    if (!noComma)
                        result.Append(",");

                    result.Append(val);
                    noComma = false;
                }

                result.Append("; ");
            }
            result.Append("\n\n");



            //Locations
            foreach (string zone in locations.Keys)
            {
                // Every location writes its own section through its ToString, zone by zone.
                foreach (string loc in locations[zone].Keys)
                    result.Append(locations[zone][loc].ToString());
            }
            result.Append("\n\n");


            //Player Actor
            foreach (Actor a in partyActors)
            {
                // Each party list has its own section tag, so a loader can tell active, missing,
                // barracks, dead and corpse members apart.
                result.Append(a.ToString("[PlayerActor]"));
                result.Append("\n\n");
            }

            //Allies missing/barracks/dead/corpse
            foreach (Actor a in partyActors_missing)
            {
                result.Append(a.ToString("[PlayerActorMissing]"));
                result.Append("\n\n");
            }

            foreach (Actor a in partyActors_barracks)
            {
                result.Append(a.ToString("[PlayerActorBarracks]"));
                result.Append("\n\n");
            }

            foreach (Actor a in partyActors_dead)
            {
                result.Append(a.ToString("[PlayerActorDead]"));
                result.Append("\n\n");
            }

            foreach (Actor a in partyActors_corpse)
            {
                result.Append(a.ToString("[PlayerActorCorpse]"));
                result.Append("\n\n");
            }
            
            
            //Stash and cargo items
            List<int> completedSets = new List<int>();

            result.Append("");
                // Only occupied slots are written, each with its slot index and the completedSets
                // list shared by reference across stash and cargo.
                for (int i = 0; i < stashInventory.items.Length; i++)
                {
                    if (stashInventory.items[i] != null)
                    {
                        result.Append("\n");
                        result.Append(stashInventory.items[i].ToString(ref completedSets, i, "[StashItem]"));
                    }
                }

                for (int i = 0; i < cargoInventory.items.Length; i++)
                {
                    if (cargoInventory.items[i] != null)
                    {
                        result.Append("\n");
                        result.Append(cargoInventory.items[i].ToString(ref completedSets, i, "[CargoItem]"));
                    }
                }
            result.Append("\n");


            
            //fleets
            result.Append(FleetManager.I.ToString());

            // Fleets are appended last through FleetManager's own writer.
            return result.ToString();
        }

        /// <summary>
        /// Writes the actor's actions as action0=…; action1=…; and then, recursively, those of each
        /// crew member, whose numbering starts at action0 again.
        /// </summary>
        public string getActorActionsString(Actor a)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();

            if (actionsOfPartyActors.ContainsKey(a.ID))
            {
                for (int i = 0; i < actionsOfPartyActors[a.ID].Count; i++)
                {
                    result.Append("action");
                    result.Append(i);
                    result.Append("=");
                    result.Append(actionsOfPartyActors[a.ID][i]);
                    result.Append("; ");
                }
            }

            if (a.crew != null)
                if (a.crew.Count > 0)
                {
                    foreach (Actor ac in a.crew)
                        result.Append(getActorActionsString(ac));
                }

            return result.ToString();
        }

        /// <summary>
        /// Builds the short preview for the load screen: time, play time, money, day count and
        /// faction, followed by actor IDs numbered from 1 and their full prefab sections.
        /// </summary>
        public string ToPreviewDataString(string saveName)
        {
            StringBuilder result = new StringBuilder();


            StringBuilder actorPrefabs = new StringBuilder();

            result.Append("[SavePreview]");

            // The timestamp uses the local clock; the tt part gives the current culture's AM/PM
            // designator.
            result.Append(" lastPlayed=" + DateTime.Now.ToString("M/d/yyyy h:mm:ss tt"));
            result.Append("; ");

            result.Append(" gameTime=" + (int)gameTime);
            result.Append(";");

            result.Append(" money=" + money);
            result.Append(";");

            result.Append(" worldTime=" + worldTime_days);
            result.Append(";");

            if (getGlobalVar_string("playerFaction") != "0")
            {
                result.Append(" faction=" + getGlobalVar_string("playerFaction"));
                result.Append("; ");
            }



            result.Append("\n");

            //fleets
            int actorNum = 0;

            actorNum = 1;
            // Order: flagship if present, then the player, then the first mate; with no fleet the
            // player becomes actor1.
            if (FleetManager.I.getPlayerFleet() != null)
                if (FleetManager.I.getPlayerFleet().getFlagship() != null)
                    writeActorPrefabDataToSB(FleetManager.I.getPlayerFleet().getFlagship(), ref actorNum, ref result, ref actorPrefabs);

            if (ZoneManager.I.getPlayer(true, false) != null)
                writeActorPrefabDataToSB(ZoneManager.I.getPlayer(true, false), ref actorNum, ref result, ref actorPrefabs);
            else
                writeActorPrefabDataToSB(ZoneManager.I.getPlayer(false, false), ref actorNum, ref result, ref actorPrefabs);

            if (ZoneManager.I.getActor(getGlobalVar_string("firstmate"), false, false, false, false) != null)
                writeActorPrefabDataToSB(ZoneManager.I.getActor(getGlobalVar_string("firstmate"), false, false, false, false), ref actorNum, ref result, ref actorPrefabs);
           
            result.Append(actorPrefabs.ToString());

            return result.ToString();
        }

        /// <summary>
        /// Writes the numbered ID line to sb, the prefab section to sb2, and advances the shared
        /// counter.
        /// </summary>
        private void writeActorPrefabDataToSB(Actor a, ref int i, ref StringBuilder sb, ref StringBuilder sb2)
        {
            sb.Append(" actor");
            sb.Append(i);
            sb.Append("=");
            sb.Append(a.ID);
            sb.Append("; ");
            i++;

            sb2.Append(a.ToString("[ActorSavePrefab]"));
            sb2.Append("\n\n");
        }

        /// <summary>
        /// Writes the [GameSettings] block that loadGameSettings reads back, plus the error-message
        /// and debug flags.
        /// </summary>
        public string ToGameSettingsString()
        {
            StringBuilder result = new StringBuilder();

            result.Append("[GameSettings]\n");
            result.Append("masterVolume="); result.Append(SoundManager.I.masterVolume); result.Append(";\n");
            result.Append("soundVolume="); result.Append(SoundManager.I.soundVolume); result.Append(";\n");
            result.Append("musicVolume="); result.Append(SoundManager.I.musicVolume); result.Append(";\n");

            result.Append("\n");

            result.Append("intenseVisuals="); result.Append(Globals.IntenseVisualEffectsEnabled); result.Append(";\n");
            result.Append("retroVisuals="); result.Append(Globals.RetroVisualsMode); result.Append(";\n");
            result.Append("DyslexicFontMode="); result.Append(Globals.DyslexicFontMode); result.Append(";\n");
            result.Append("colorblind="); result.Append(Globals.ColorblindAdjustments); result.Append(";\n");
            result.Append("PauseOnLossOfFocus="); result.Append(Globals.PauseOnLossOfFocus); result.Append(";\n");
            result.Append("prioritizeKeyboardControls="); result.Append(Globals.prioritizeKeyboardControls); result.Append(";\n");

            if (Globals.cursorScale == 2)
            {
                result.Append("DoubleCursorSize=True"); result.Append(";\n");
            }

            result.Append("forcedScreenScale=" + Globals.forcedScreenScale + ";\n");


            // Fullscreen saves the back buffer size as the fullscreen resolution; windowed saves
            // the window size and maximised state instead.
            if (Game1.isFullscreen || Game1.shouldBeFullscreen)
            {
                result.Append("fullscreen="); result.Append(Game1.isFullscreen); result.Append(";\n");
                result.Append("borderless="); result.Append(Game1.useBorderlessFullscreen); result.Append(";\n");
                result.Append("fullscreenResolutionX="); result.Append(Game1.graphics.PreferredBackBufferWidth.ToString());
                result.Append(";\n");
                result.Append("fullscreenResolutionY="); result.Append(Game1.graphics.PreferredBackBufferHeight.ToString());
                result.Append(";\n");
            }
            else
            {
                result.Append("windowResolutionX=" + Globals.windowResolutionX);
                result.Append(";\n");
                result.Append("windowResolutionY=" + Globals.windowResolutionY);
                result.Append(";\n");
                result.Append("windowMaximized=" + Globals.windowMaximized);
                result.Append(";\n");
            }

            result.Append("\n");

            result.Append("controls_multiPressMaximumTime="); result.Append(Globals.controls_multiPressMaximumTime); result.Append(";\n");
            result.Append("cameraSpeed_combat="); result.Append(Globals.cameraSpeed_combat); result.Append(";\n");
            result.Append("dialogSpeedMult="); result.Append(Globals.dialogSpeedMult); result.Append(";\n");

            result.Append("\n");

            result.Append("extraRacesUnlocked="); result.Append(Globals.extraRacesUnlocked); result.Append(";\n");
            result.Append("extraOptionsUnlocked="); result.Append(Globals.extraOptionsUnlocked); result.Append(";\n");

            result.Append("\n");
            result.Append("enableErrorMessages="); result.Append(Globals.enableErrorMessages); result.Append(";\n");
            // These two lines are comment text for whoever edits the settings file by hand.
            result.Append("--Enables the console '~' and build mode 'B'.\n--Please don't use debug unless you have backed up both the game data and your save data.\n");     
            result.Append("debugMode="); result.Append(Globals.debugMode); result.Append(";\n");
            
            result.Append("\n");

            return result.ToString();
        }

        /// <summary>
        /// One [Keybinding] block per key bound to each named command, giving the command and key
        /// pairs that loadKeybinding reads.
        /// </summary>
        public string ToKeybindsString()
        {
            string result = "";

            foreach (string action in Data.keybindingNames.Keys)
            {
                List<string> keyStrings = ControlsManager.I.getRawKeyStringsOfCommand(action, -1);

                foreach (string key in keyStrings)
                {
                    result += "[Keybinding]\ncommand=" + action + "; ";
                    result += "key=" + key + ";";
                    result += "\n";
                }
            }

            result += "\n";

            return result;
        }

        /// <summary>
        /// Formats seconds as hours and leftover minutes, dropping leftover seconds: 3725 gives "1h
        /// 2m", and 59 gives "0h 0m".
        /// </summary>
        public static string convertGameTimeToString(int gameTime)
        {
            int seconds = gameTime;
            int minutes = seconds / 60;
            int hours = minutes / 60;


            string minStr = (minutes % 60).ToString();
            string hourStr = hours.ToString();

            string result = hourStr + "h " + minStr + "m";


            return result;
        }


        /// <summary>
        /// One fog cell: its tile coordinate and whether the player has uncovered it.
        /// </summary>
        public class TileMemory
        {
            TileCoord t;
            public bool known;

            public TileMemory(int X, int Y, bool known)
            {
                t = new TileCoord(X, Y);
                this.known = known;
            }
        }
    }
}
