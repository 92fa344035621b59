/*
 * Holds one map's tile grid, actors, triggers, act timers and timed ambient FX, and either creates
 * that map blank or generates it procedurally from a LevelData preset. Generation runs in a fixed
 * order: size and settings, default tiles, walls, preset triggers, set pieces, exits, carved
 * paths, deferred set pieces, terrain borders, scattered items, special spawns and an optional
 * black border. Each later step reads the terrain IDs left by the earlier ones, so reordering them
 * changes what gets placed. At runtime the zone ticks its FX, projects the upcoming turn order
 * from its act timers without touching the real ones, and supports merging, rotating, flipping and
 * resizing. ToString writes the zone as "key=value;" text, and setupZone and applyHeightmap take
 * key/value dictionaries back in. The five zoneFX lists are parallel and must stay index-aligned
 * through every add, remove and reset.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// Most fields are public so generation code, setupZone and other systems can set them
    /// directly. ToString writes each saved setting under a key spelled like its field, so renaming
    /// a field also means changing the matching key string there.
    /// </summary>
    public class Zone
    {
        /// <summary>
        /// Used as the key into the game state's triggersFlaggedAsDone and as currentZoneName when
        /// this is the active zone; rename() keeps currentZoneName in step when the ID changes.
        /// </summary>
        public string ID;
        public string locID = "";
        /// <summary>
        /// sizeX and sizeY must always match the dimensions of tiles; setSize, rotateZone and the
        /// constructors update them together with the array.
        /// </summary>
        public int sizeX;
        public int sizeY;

        public List<string> backgroundTex;

        /// <summary>
        /// Entry i of zoneFX, zoneFXTime, zoneFXTimers, zoneFX_x and zoneFX_y together describe one
        /// repeating FX: its name, its interval, the time elapsed since it last fired, and its
        /// position, where -1 on an axis means the camera position at fire time.
        /// </summary>
        public List<string> zoneFX;
        public List<float> zoneFXTime;
        /// <summary>
        /// The elapsed-time list is private and ToString does not write it; it is rebuilt as zeros
        /// by resetFXTimers after every load or preset copy.
        /// </summary>
        List<float> zoneFXTimers;
        public List<float> zoneFX_x;
        public List<float> zoneFX_y;

        //Conditions
        public bool showFogOfWar = true;
        public bool fogOfWar = true;
        public bool minimapEnabled = true;
        public bool dark = false;
        public Color darknessColor = Color.Black;
        public bool allowCameraPastZoneEdges = false;
        public bool rollingPinStyle = false;
        public bool drawSky = false;
        public float drawSky_overrideYpos = -1;
        public bool peaceful = false;
        public bool overseerMode = false;
        public bool boatZone = false;
        public bool wind = false;
        public bool overworld = false;
        public bool cantAct = false;
        public bool canDropItems = true;
        public bool cantGameOver = false;
        public bool alwaysKeepWeaponsUnsheathed = false;

        //Overwrite interface palettes
        public string zoneDirtPalette = "p92";
        public string zoneDirtDarkPalette = "p68";
        public string zoneRockPalette = "p68";
        public string zoneGrassPalette = "p93";
        public string zoneGrassDarkPalette = "p82";
        public string zoneStonePalette = "p87";
        public string zoneStoneLightPalette = "pGrey3";
        public string zoneStoneDarkPalette = "p105";
        public string zoneWaterPalette = "p69";
        public string zoneWoodPalette = "pWood";
        public string zoneWoodDarkPalette = "pWoodDark";
        public string zoneMisc1Palette = "p1";
        public string zoneMisc2Palette = "pMythril";
        public string zoneMisc3Palette = "pRed";
        public string zoneMisc4Palette = "pBlue";
        public string zoneMisc5Palette = "pGreen";
        public string zoneMisc6Palette = "pOrange";
        public string zoneMisc7Palette = "pYellow";
        public string zoneMisc8Palette = "pPurple";
        /// <summary>
        /// An empty string means no override; Update and setupZone only push a non-empty value into
        /// Game1.paletteOverride.
        /// </summary>
        public string paletteOverride = "";

        public string darkenedTileTexture = "darkenedTile";

        //Background Stuff
        public string bgTerrainTypeID = "";

        //Weather
        public string bgFXID = "";
        public float bgFX_sineWave = 0;
        public float bgScale = 1f;
        public float bgParallaxRatio = 1;
        public float bgMoveSpeedX = 0;
        public float bgMoveSpeedY = 0;

        //Music
        public string travelSong = "";
        public float travelSongVolume = 1;
        public float travelSongPitch = 0;
        public float travelSongDelay = 0;
        public string combatSong = "";
        public float combatSongVolume = 1;
        public float combatSongPitch = 0;
        public float combatSongDelay = 0;

        //FX
        public float screenWaveFreq = 0;
        public float screenDarkWaveFreq = 0;
        public float screenWaveAmp = Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE;
        public float screenDarkWaveAmp = Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE;
        public float screenWaveSpeed = Globals.SCREEN_WAVE_DEFAULT_SPEED;
        public float screenWaveAmp_reflect = Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE_REFLECT;

        //Camera
        public float lockCameraAtX = -1;
        public float lockCameraAtY = -1;

        public float timeUntilNewDay = 24f;

        /// <summary>
        /// Indexed as tiles[x, y], with x in 0..sizeX-1 and y in 0..sizeY-1; the y axis grows
        /// southward, as the wall and exit code below assumes.
        /// </summary>
        public Tile[,] tiles;
        /// <summary>
        /// Keyed by actor ID. Callers here add with Dictionary.Add, which throws on a duplicate
        /// key, so the special-spawn path renames clashing IDs before adding.
        /// </summary>
        public Dictionary<string, Actor> actors;
        /// <summary>
        /// Triggers are told apart by numID, handed out by getUnusedTriggerNum as the smallest
        /// number not yet in this list.
        /// </summary>
        public List<Trigger> triggers;

        /// <summary>
        /// The list order is meaningful: the swap methods reorder it to move turns, and
        /// clearAllNonItemActTimers keeps only item timers and boarding timers.
        /// </summary>
        public List<ActTimer> actTimers;

        /// <summary>
        /// Builds a blank zone filled with one terrain type and no walls, triggers or actors; every
        /// collection is created here so later methods can assume none is null.
        /// </summary>
        public Zone(string ID, int sizeX, int sizeY, string defaultTerrainType = "c_dirt1")
        {
            this.ID = ID;
            this.sizeX = sizeX;
            this.sizeY = sizeY;
            actors = new Dictionary<string, Actor>();
            tiles = new Tile[sizeX, sizeY];
            triggers = new List<Trigger>();
            zoneFX = new List<string>();
            zoneFXTime = new List<float>();
            zoneFXTimers = new List<float>();
            zoneFX_x = new List<float>();
            zoneFX_y = new List<float>();
            actTimers = new List<ActTimer>();
            backgroundTex = new List<string>();

            // Needs tiles allocated and sizeX/sizeY set first, which is why it runs last.
            setupDefaultTiles(defaultTerrainType);
        }

        /// <summary>
        /// Generate a zone procedurally based on some user defined presets.
        /// </summary>
        /// <param name="ID">The ID of the new zone</param>
        /// <param name="levelData">Presets to aid in designing the level - they determine size, setpieces pool, etc</param>
        /// <param name="exitNorth">Can be blank for no exit, an existing zone or another levelData name (a new zone will be generated). Can also be an existing trigger</param>
        /// <param name="exitSouth">Can be blank for no exit, an existing zone or another levelData name (a new zone will be generated). Can also be an existing trigger</param>
        /// <param name="exitEast">Can be blank for no exit, an existing zone or another levelData name (a new zone will be generated). Can also be an existing trigger</param>
        /// <param name="exitWest">Can be blank for no exit, an existing zone or another levelData name (a new zone will be generated). Can also be an existing trigger</param>
        /// <param name="noCenterPiece">Don't put a random centerpiece from the selection in the levelData</param>
        public Zone(string ID, string levelData, string exitNorth = "", string exitSouth = "", string exitEast = "", string exitWest = "", bool noCenterPiece = false, string mandatoryCenterPiece = "", string mandatorySetPiece = "")
        {
            // With an unknown preset name the constructor returns at once, leaving tiles, actors,
            // triggers and the FX lists null, so callers must pass an existing levelData key.
            if (!Data.levelData.ContainsKey(levelData)) { Game1.debug_error("No such levelData as " + levelData); return; }

            LevelData lD = Data.levelData[levelData];
            this.ID = ID;

            //Set up the size
            sizeX = Game1.random.Next(lD.minZoneSizeX, lD.maxZoneSizeX + 1);
            sizeY = Game1.random.Next(lD.minZoneSizeY, lD.maxZoneSizeY + 1) + 1;//adding 1 extra to offset the spawnplace and tombstone banner
            // Emptying the done-list for this ID lets every trigger of a regenerated zone fire
            // again once, even if an earlier zone with the same ID had used them.
            if (Game1.currentGameState.triggersFlaggedAsDone.ContainsKey(ID)) Game1.currentGameState.triggersFlaggedAsDone[ID].Clear();//When we generate the zone, allow all triggers to trigger once with this ID.

            //Clear the FX
            zoneFX = new List<string>();
            zoneFXTime = new List<float>();
            zoneFXTimers = new List<float>();
            zoneFX_x = new List<float>();
            zoneFX_y = new List<float>();
            actTimers = new List<ActTimer>();
            backgroundTex = new List<string>();

            // When the preset has no zoneData, every setting keeps its field default and the FX
            // lists stay empty.
            if (lD.zoneData != null)//Starting zone data
            {
                //Set palletes
                zoneDirtPalette = lD.zoneData.zoneDirtPalette;
                zoneDirtDarkPalette = lD.zoneData.zoneDirtDarkPalette;
                zoneRockPalette = lD.zoneData.zoneRockPalette;
                zoneGrassPalette = lD.zoneData.zoneGrassPalette;
                zoneGrassDarkPalette = lD.zoneData.zoneGrassDarkPalette;
                zoneStonePalette = lD.zoneData.zoneStonePalette;
                zoneStoneLightPalette = lD.zoneData.zoneStoneLightPalette;
                zoneStoneDarkPalette = lD.zoneData.zoneStoneDarkPalette;
                zoneWaterPalette = lD.zoneData.zoneWaterPalette;
                zoneWoodPalette = lD.zoneData.zoneWoodPalette;
                zoneWoodDarkPalette = lD.zoneData.zoneWoodDarkPalette;
                zoneMisc1Palette = lD.zoneData.zoneMisc1Palette;
                zoneMisc2Palette = lD.zoneData.zoneMisc2Palette;
                zoneMisc3Palette = lD.zoneData.zoneMisc3Palette;
                zoneMisc4Palette = lD.zoneData.zoneMisc4Palette;
                zoneMisc5Palette = lD.zoneData.zoneMisc5Palette;
                zoneMisc6Palette = lD.zoneData.zoneMisc6Palette;
                zoneMisc7Palette = lD.zoneData.zoneMisc7Palette;
                zoneMisc8Palette = lD.zoneData.zoneMisc8Palette;

                //Set conditions
                dark = lD.zoneData.dark;
                darknessColor = lD.zoneData.darknessColor;
                showFogOfWar = lD.zoneData.showFogOfWar;
                fogOfWar = lD.zoneData.fogOfWar;
                minimapEnabled = lD.zoneData.minimapEnabled;
                canDropItems = lD.zoneData.canDropItems;
                overworld = lD.zoneData.overworld;
                cantGameOver = lD.zoneData.cantGameOver;
                cantAct = lD.zoneData.cantAct;
                peaceful = lD.zoneData.peaceful;
                overseerMode = lD.zoneData.overseerMode;
                paletteOverride = lD.zoneData.paletteOverride;

                //Set background stuff
                bgTerrainTypeID = lD.zoneData.bgTerrainTypeID;
                
                bgScale = lD.zoneData.bgScale;
                bgParallaxRatio = lD.zoneData.bgParallaxRatio;
                bgMoveSpeedX = lD.zoneData.bgMoveSpeedX;
                bgMoveSpeedY = lD.zoneData.bgMoveSpeedY;

                //Set background song
                travelSong = lD.zoneData.travelSong;
                travelSongVolume = lD.zoneData.travelSongVolume;
                travelSongPitch = lD.zoneData.travelSongPitch;
                travelSongDelay = lD.zoneData.travelSongDelay;
                combatSong = lD.zoneData.combatSong;
                combatSongVolume = lD.zoneData.combatSongVolume;
                combatSongPitch = lD.zoneData.combatSongPitch;
                combatSongDelay = lD.zoneData.combatSongDelay;

                //Set up screen fx
                screenWaveFreq = lD.zoneData.screenWaveFreq;
                screenDarkWaveFreq = lD.zoneData.screenDarkWaveFreq;
                screenWaveAmp = lD.zoneData.screenWaveAmp;
                screenDarkWaveAmp = lD.zoneData.screenDarkWaveAmp;
                screenWaveSpeed = lD.zoneData.screenWaveSpeed;
                screenWaveAmp_reflect = lD.zoneData.screenWaveAmp_reflect;
                // The preset's FX entries are appended in index order to all five lists so they
                // stay aligned; the copied timer values are then discarded by resetFXTimers below.
                zoneFX.AddRange(lD.zoneData.zoneFX);
                zoneFXTime.AddRange(lD.zoneData.zoneFXTime);
                zoneFXTimers.AddRange(lD.zoneData.zoneFXTimers);
                zoneFX_x.AddRange(lD.zoneData.zoneFX_x);
                zoneFX_y.AddRange(lD.zoneData.zoneFX_y);

                backgroundTex.AddRange(lD.zoneData.backgroundTex);

                // Zeroes every FX timer and pads any short time or position list, so Update can
                // index all five lists by the same i.
                resetFXTimers();
            }

            //Set up the new Zone
            actors = new Dictionary<string, Actor>();
            tiles = new Tile[sizeX, sizeY];
            triggers = new List<Trigger>();

            //Add a specific trigger here that carves out the path the player has traveled on exiting
            Trigger enterProceduralZone = new Trigger(Data.globalTriggers["tEnterProcZone"]);
            enterProceduralZone.numID = getUnusedTriggerNum();
            triggers.Add(enterProceduralZone);

            // Default floor must exist before walls, because buildWalls only overwrites terrain
            // IDs on tiles that already exist.
            setupDefaultTiles(lD.defaultTile);

            //Build walls first
            for (int i = 0; i < lD.wallType.Count; i++) buildWalls(levelData, i);
            foreach (string trigger in lD.triggers)
            {
                // Trigger names not found in Data.globalTriggers are skipped without an error.
                if (!Data.globalTriggers.ContainsKey(trigger)) continue;
                Trigger newEffect = new Trigger(Data.globalTriggers[trigger]);
                newEffect.numID = getUnusedTriggerNum();
                triggers.Add(newEffect);
            }

            //Next set up any setpieces
            List<TileCoord> spTopLeft = new List<TileCoord>();
            List<TileCoord> spBtmRight = new List<TileCoord>();
            bool onlyOneExit = isThereOnlyOneExit(exitNorth, exitSouth, exitEast, exitWest);
            //Should we put a setpiece in the center?
            bool centerPiece = false;
            // Upper bound +1 again makes the preset's maximum reachable, so min 2 and max 4 gives
            // 2, 3 or 4 pieces.
            int numberOfSetPieces = Game1.random.Next(lD.minSetPiecesPerRoom, lD.maxSetPiecesPerRoom + 1);
            // The centerpiece chance depends on the room kind: an exitSouth whose name starts with
            // "z" uses the first-room chance, otherwise a room with at most one exit uses the
            // dead-end chance, and any other room uses the normal chance.
            if (exitSouth.StartsWith("z"))
            {
                if (Game1.random.NextDouble() < lD.centerPieceChance_1stRoom) centerPiece = true;
            }
            else if (onlyOneExit) //dead ends!
            {
                if (Game1.random.NextDouble() < lD.centerPieceChance_deadEnd) centerPiece = true;
            }
            //normal rooms
            else if (Game1.random.NextDouble() < lD.centerPieceChance_normal) centerPiece = true;

            // Placing the mandatory centerpiece before anything else makes it entry 0 of the
            // rectangle lists; when it fits, the random centerpiece roll is cancelled so two
            // centerpieces are not added.
            if (mandatoryCenterPiece != "") //If the procedural question has a mandatory setpiece, add it - do not consider the minimum number of setpieces 
            {
                if(addSetPiece(mandatoryCenterPiece, levelData, ref spTopLeft, ref spBtmRight)) 
                {
                    centerPiece = false;
                }
            }

            // A mandatory set piece that fits uses up one of the rolled slots, but the count never
            // drops below zero.
            if (mandatorySetPiece != "") //If the procedural question has a mandatory setpiece, add it - do not consider the minimum number of setpieces 
            {
                if (addSetPiece(mandatorySetPiece, levelData, ref spTopLeft, ref spBtmRight))
                {
                    if (numberOfSetPieces > 0) numberOfSetPieces--;
                }
            }


            //A list of all special spawn setpieces after everything is carved out (which may depend on number of floors, etc.)
            List<string> specialSetPiecesToAdd = new List<string>();

            // With the flag set, guaranteed pieces claim space before the centerpiece and random
            // pieces; without it they are queued further down and merged after paths are carved.
            if (lD.addGuaranteedSetPiecesFirst)
            {
                foreach (string guaranteedSetPiece in lD.guaranteedSetPieces) addSetPiece(guaranteedSetPiece, levelData, ref spTopLeft, ref spBtmRight);
            }

            // Up to 100 draws. In ordered mode the draw number picks the candidate and the search
            // stops after the last one; otherwise each draw picks at random. A candidate is taken
            // when a random roll exceeds its reroll formula and its fReq formula is positive, so a
            // reroll value of 0.7 accepts about 30% of draws.
            if (centerPiece && !noCenterPiece) if(Data.levelData[levelData].centerPieces.Count > 0) 
                {
                    bool setPieceNotPicked = true;
                    int ongoingtries = 0;
                    while (setPieceNotPicked && ongoingtries < 100)
                    {
                        ongoingtries++;
                        int chosen = ongoingtries - 1;
                        //It is possible to pick the setpieces in order instead
                        if (lD.chooseCenterPiecesInOrder)
                        {
                            if (!(chosen < lD.centerPieces.Count)) break;
                        }
                        else chosen = Game1.random.Next(0, lD.centerPieces.Count);
                        if (Game1.random.NextDouble() > lD.centerPiecesChanceToReroll[chosen].calculate() && Data.setPieces[lD.centerPieces[chosen]].fReq.calculate() > 0)
                        {
                            setPieceNotPicked = false;
                            // Pieces marked addSPAfterCarvingPaths are only queued here; they are
                            // merged after exits and paths exist, so they land on top of carved
                            // terrain instead of paths being routed around them.
                            if (Data.setPieces[lD.centerPieces[chosen]].addSPAfterCarvingPaths) specialSetPiecesToAdd.Add(lD.centerPieces[chosen]);
                            else addSetPiece(lD.centerPieces[chosen], levelData, ref spTopLeft, ref spBtmRight);
                            break;
                        }
                    }
                }

            //This list and operations ensures there aren't any repeats!
            List<string> setPiecesMiddleVersion = new List<string>();
            List<Formula> setPiecesMiddleVersion_chanceToReroll = new List<Formula>();
            setPiecesMiddleVersion.AddRange(lD.setPieces);
            setPiecesMiddleVersion_chanceToReroll.AddRange(lD.setPiecesChanceToReroll);

            // The per-slot attempt budget bounds the loop when every remaining candidate keeps
            // rerolling or fails its requirement.
            int maxSPpicks = 300 + lD.extraSetPieceTries;//try this many times before giving up
            if (setPiecesMiddleVersion.Count > 0)
            {
                // This count can go negative when both a mandatory centerpiece and a mandatory set
                // piece were given, in which case the loop below simply does not run.
                if (mandatoryCenterPiece != "") numberOfSetPieces--;//if center setpiece is mandatory, the minimum will have to be one less to compensate
                for (int i = 0; i < numberOfSetPieces; i++)
                {
                    bool success = false;
                    bool setPieceNotPicked = true;
                    int ongoingtries = 0;
                    while (setPieceNotPicked && ongoingtries < maxSPpicks)
                    {
                        ongoingtries++;
                        //Choose a setpiece at random
                        int chosen = Game1.random.Next(0, setPiecesMiddleVersion.Count);
                        if (setPiecesMiddleVersion.Count <= 0) break;
                        // Uses >= here against the reroll value, so a reroll value of 0 always
                        // accepts and a value of 1 almost never does.
                        if (Game1.random.NextDouble() >= setPiecesMiddleVersion_chanceToReroll[chosen].calculate() && Data.setPieces[setPiecesMiddleVersion[chosen]].fReq.calculate() > 0)
                        {
                            setPieceNotPicked = false;
                            if (Data.setPieces[setPiecesMiddleVersion[chosen]].addSPAfterCarvingPaths) specialSetPiecesToAdd.Add(setPiecesMiddleVersion[chosen]);
                            else success = addSetPiece(setPiecesMiddleVersion[chosen], levelData, ref spTopLeft, ref spBtmRight);

                            // The accepted entry is removed whether or not it could be placed, so
                            // each preset entry is tried at most once per zone.
                            setPiecesMiddleVersion.RemoveAt(chosen);
                            setPiecesMiddleVersion_chanceToReroll.RemoveAt(chosen);
                        }
                    }
                }
            }

            if (!lD.addGuaranteedSetPiecesFirst)
            {
                foreach (string guaranteedSetPiece in lD.guaranteedSetPieces) specialSetPiecesToAdd.Add(guaranteedSetPiece);//Add any special spawns
            }

            //Figure out how far in the walls are so we can put the generated exits inside them
            int maxWallThickness = lD.maxWallThickness[0];
            int minWallThickness = lD.minWallThickness[0];//We dont need the other wall thickness because we're just trying to get it off of the wall
            int minPathPos = maxWallThickness + lD.maxExitWidth / 2;
            int maxPathPosX = sizeX - maxWallThickness - lD.maxExitWidth / 2;
            int maxPathPosY = sizeY - maxWallThickness - lD.maxExitWidth / 2;

            //Guess where exits might go
            int exitX_N = Game1.random.Next(minPathPos, maxPathPosX);
            int exitX_S = Game1.random.Next(minPathPos, maxPathPosX);
            int exitY_W = Game1.random.Next(minPathPos, maxPathPosY);
            int exitY_E = Game1.random.Next(minPathPos, maxPathPosY);

            //If exits are not random but centered, set the guesses
            if (lD.centeredExits)
            {
                exitX_N = (sizeX / 2);
                exitX_S = (sizeX / 2);
                exitY_W = (sizeY / 2) + 1;
                exitY_E = (sizeY / 2) + 1;
            }

            //add exits
            addExit(exitNorth, levelData, exitX_N, 0, true, true);
            addExit(exitSouth, levelData, exitX_S, sizeY - 1, true, false);
            addExit(exitWest, levelData, 0, exitY_W, false, false);
            addExit(exitEast, levelData, sizeX - 1, exitY_E, false, true);

            //Get starting points for mini carve paths
            TileCoord eastSideCoord = new TileCoord(sizeX - 1 - minWallThickness, exitY_E);
            TileCoord westSideCoord = new TileCoord(minWallThickness, exitY_W);//Check from bounds of west wall
            TileCoord nortSideCoord = new TileCoord(exitX_N, minWallThickness);//Check from bounds of north wall
            TileCoord southSideCoord = new TileCoord(exitX_S, sizeY - 1 - minWallThickness);//Check from bounds of south wall

            //After building exits, we need to draw a path between them (and to the middle)
            //Draw a path between the exits
            if (lD.carvePath_betweenExits_terrainTypeID != "")
            {
                if (exitNorth != "")
                {
                    if (exitWest != "")carvePath(nortSideCoord, westSideCoord, levelData, lD.carvePath_betweenExits_terrainTypeID, lD.carvePath_betweenExits_straight_minLength, lD.carvePath_betweenExits_turn_minLength, lD.carvePath_betweenExits_width, lD.carvePath_betweenExits_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                    if (exitEast != "") carvePath(nortSideCoord, eastSideCoord, levelData, lD.carvePath_betweenExits_terrainTypeID, lD.carvePath_betweenExits_straight_minLength, lD.carvePath_betweenExits_turn_minLength, lD.carvePath_betweenExits_width, lD.carvePath_betweenExits_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                    if (exitSouth != "") carvePath(nortSideCoord, southSideCoord, levelData, lD.carvePath_betweenExits_terrainTypeID, lD.carvePath_betweenExits_straight_minLength, lD.carvePath_betweenExits_turn_minLength, lD.carvePath_betweenExits_width, lD.carvePath_betweenExits_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                }
                if (exitSouth != "")
                {
                    if (exitWest != "") carvePath(southSideCoord, westSideCoord, levelData, lD.carvePath_betweenExits_terrainTypeID, lD.carvePath_betweenExits_straight_minLength, lD.carvePath_betweenExits_turn_minLength, lD.carvePath_betweenExits_width, lD.carvePath_betweenExits_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                    if (exitEast != "") carvePath(southSideCoord, eastSideCoord, levelData, lD.carvePath_betweenExits_terrainTypeID, lD.carvePath_betweenExits_straight_minLength, lD.carvePath_betweenExits_turn_minLength, lD.carvePath_betweenExits_width, lD.carvePath_betweenExits_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                }
                if (exitWest != "")
                {
                    if(exitEast != "") carvePath(westSideCoord, eastSideCoord, levelData, lD.carvePath_betweenExits_terrainTypeID, lD.carvePath_betweenExits_straight_minLength, lD.carvePath_betweenExits_turn_minLength, lD.carvePath_betweenExits_width, lD.carvePath_betweenExits_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                }
            }

            //Connect path from exits to the large centerpiece, if one exists
            if (lD.carvePath_fromExitToCenterPiece_terrainTypeID != "")
            {
                // Targets are midpoints of the centerpiece's edges: with top-left (10,12) and
                // bottom-right (20,18), the north exit aims at (15,12), the south at (15,18), the
                // west at (10,15) and the east at (20,15).
                if (spTopLeft.Count > 0)//if a centerpiece has been added..
                {
                    if (exitNorth != "") carvePath(nortSideCoord, new TileCoord(spTopLeft[0].X + ((spBtmRight[0].X - spTopLeft[0].X) / 2), spTopLeft[0].Y), levelData, lD.carvePath_fromExitToCenterPiece_terrainTypeID, lD.carvePath_fromExitToCenterPiece_straight_minLength, lD.carvePath_fromExitToCenterPiece_turn_minLength, lD.carvePath_fromExitToCenterPiece_width, lD.carvePath_fromExitToCenterPiece_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                    if (exitSouth != "") carvePath(southSideCoord, new TileCoord(spTopLeft[0].X + ((spBtmRight[0].X - spTopLeft[0].X) / 2), spBtmRight[0].Y), levelData, lD.carvePath_fromExitToCenterPiece_terrainTypeID, lD.carvePath_fromExitToCenterPiece_straight_minLength, lD.carvePath_fromExitToCenterPiece_turn_minLength, lD.carvePath_fromExitToCenterPiece_width, lD.carvePath_fromExitToCenterPiece_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                    if (exitWest != "") carvePath(westSideCoord, new TileCoord(spTopLeft[0].X, spTopLeft[0].Y + ((spBtmRight[0].Y - spTopLeft[0].Y) / 2)), levelData, lD.carvePath_fromExitToCenterPiece_terrainTypeID, lD.carvePath_fromExitToCenterPiece_straight_minLength, lD.carvePath_fromExitToCenterPiece_turn_minLength, lD.carvePath_fromExitToCenterPiece_width, lD.carvePath_fromExitToCenterPiece_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                    if (exitEast != "") carvePath(eastSideCoord, new TileCoord(spBtmRight[0].X, spTopLeft[0].Y + ((spBtmRight[0].Y - spTopLeft[0].Y) / 2)), levelData, lD.carvePath_fromExitToCenterPiece_terrainTypeID, lD.carvePath_fromExitToCenterPiece_straight_minLength, lD.carvePath_fromExitToCenterPiece_turn_minLength, lD.carvePath_fromExitToCenterPiece_width, lD.carvePath_fromExitToCenterPiece_chanceToTurn, false, ref spTopLeft, ref spBtmRight);
                }
            }

            //NOW go ahead and add any set pieces that had higher priority
            foreach (string set_piece in specialSetPiecesToAdd) addSetPiece(set_piece, levelData, ref spTopLeft, ref spBtmRight);

            //Border tiles based on the LevelData border rules
            foreach (string tToBorder in lD.borderTheseTiles.Keys) borderTile(levelData, tToBorder, lD.borderTheseTiles[tToBorder]);

            //Name any random named actors 
            foreach (Actor a in actors.Values) if(a.name == "" || a.name == "?") a.assignRandomName();

            //Finally, go through and add any items on walls or into the general level area
            for (int i = lD.minWallThickness[0]; i < sizeX - lD.minWallThickness[0]; i++)
            {
                for (int j = lD.minWallThickness[0]; j < sizeY - lD.minWallThickness[0]; j++)
                {
                    // Wall-bottom tiles of the first wall type may get a wall item, picked by
                    // retrying random entries until one beats its reroll chance.
                    if (tiles[i, j].terrainTypeID == lD.wallTypeBottom[0])
                    {
                        if (Game1.random.NextDouble() < lD.spawnItems_onWall_chance)
                        {
                            bool loop = true;
                            while (loop)
                            {
                                if (lD.spawnItems_onWall.Count <= 0) break;
                                int chosen = Game1.random.Next(lD.spawnItems_onWall.Count);
                                if (Game1.random.NextDouble() > lD.spawnItems_onWall_chanceToReroll[chosen])
                                {
                                    loop = false;
                                    tiles[i, j].addItem(new Item(lD.spawnItems_onWall[chosen]));
                                }
                            }
                        }
                    }
                    else if (tiles[i, j].terrainTypeID == lD.defaultTile || tiles[i, j].terrainTypeID == lD.carvePath_betweenExits_terrainTypeID || tiles[i, j].terrainTypeID == lD.carvePath_fromExitToCenterPiece_terrainTypeID)
                    {
                        //Check to exclude items in or next to setpieces
                        bool insideSetPiece = false;
                        for (int k = 0; k < spTopLeft.Count; k++) if(new TileCoord(i, j).isWithin(spTopLeft[k], spBtmRight[k], true)) insideSetPiece = true; 
                        // Tiles inside a set-piece rectangle are skipped entirely unless the
                        // preset allows spawning there, and even then a tile that already holds
                        // items is skipped.
                        if (insideSetPiece)
                        {//even if they're in a setpiece, let them spawn their sometimes. Usually allow things to be in setpieces 
                            if (!lD.canSpawnItemsWithinSetPieces) continue;
                            if (tiles[i, j].items.Count > 0) continue;
                        }
                        // A tile counts as near a wall when its east, west, south or lower
                        // diagonal neighbour is a wall, or its north neighbour is a wall bottom,
                        // or an upper diagonal is either; wall bottoms are what lies directly
                        // south of walls, so a floor tile meets a bottom on its north side.
                        bool nextToWall_E = tiles[i + 1, j].terrainTypeID == lD.wallType[0];
                        bool nextToWall_W = tiles[i - 1, j].terrainTypeID == lD.wallType[0];
                        bool nextToWallMiddle_N = tiles[i, j - 1].terrainTypeID == lD.wallTypeBottom[0];
                        bool nextToWall_S = tiles[i, j + 1].terrainTypeID == lD.wallType[0];
                        bool nextToWall_SE = tiles[i + 1, j + 1].terrainTypeID == lD.wallType[0];
                        bool nextToWall_SW = tiles[i - 1, j + 1].terrainTypeID == lD.wallType[0];
                        bool nextToWallMiddle_NE = tiles[i + 1, j - 1].terrainTypeID == lD.wallTypeBottom[0] || tiles[i + 1, j - 1].terrainTypeID == lD.wallType[0];
                        bool nextToWallMiddle_NW = tiles[i - 1, j - 1].terrainTypeID == lD.wallTypeBottom[0] || tiles[i - 1, j - 1].terrainTypeID == lD.wallType[0];
                        if (nextToWall_E || nextToWall_W || nextToWall_S || nextToWall_SE || nextToWall_SW || nextToWallMiddle_N || nextToWallMiddle_NE || nextToWallMiddle_NW)
                        {
                            if (Game1.random.NextDouble() < lD.spawnItems_nearWall_chance)
                            {
                                bool loop = true;
                                while (loop)
                                {
                                    if (lD.spawnItems_nearWall.Count <= 0) break;
                                    int chosen = Game1.random.Next(lD.spawnItems_nearWall.Count);
                                    if (Game1.random.NextDouble() > lD.spawnItems_nearWall_chanceToReroll[chosen])
                                    {
                                        loop = false;
                                        tiles[i, j].addItem(new Item(lD.spawnItems_nearWall[chosen]));
                                    }
                                }
                            }
                        }
                        else //near the center
                        {
                            // Open-floor items are limited to 50 attempts and must also pass
                            // canItemFit, so a tile where nothing fits stays empty.
                            if (Game1.random.NextDouble() < lD.spawnItems_nearCenter_chance)
                            {
                                bool loop = true;
                                int passes = 0;
                                while (loop && passes < 50)
                                {
                                    passes++;
                                    if (lD.spawnItems_nearCenter.Count <= 0) break;
                                    int chosen = Game1.random.Next(lD.spawnItems_nearCenter.Count);
                                    if (Game1.random.NextDouble() > lD.spawnItems_nearCenter_chanceToReroll[chosen])
                                    {
                                        Item item = new Item(lD.spawnItems_nearCenter[chosen]);
                                        if (canItemFit(item, new TileCoord(i, j)))
                                        {
                                            loop = false;
                                            tiles[i, j].addItem(item);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Apply any special spawns at the start based on prefab levels, now that walls and paths and setpeices are added
            applySpecialSpawn(levelData);

            // With a border of b, the first call grows each dimension by 2b and leaves content at
            // the top-left; the second shifts everything by b toward the bottom-right. With b = 2
            // and width 30, the zone becomes 34 wide with the old columns at 2 to 31 and border
            // terrain on both sides.
            if (lD.extraPureBlackBorder > 0) //Give a pure black border to the zone by making it bigger, and then moving it back to remove any extra items and actors,.
            {
                changeSize(lD.extraPureBlackBorder * 2, lD.extraPureBlackBorder * 2, 0, 0, lD.extraPureBlackBorder_terrainTypeOverride);
                changeSize(0, 0, -lD.extraPureBlackBorder, -lD.extraPureBlackBorder, lD.extraPureBlackBorder_terrainTypeOverride);
            }
        }

        /// <summary>
        /// Each tick adds elapsedTime to every FX timer and queues the FX once its timer passes its
        /// interval, then restarts it from zero. An interval of 2 with ticks of 0.5 fires on the
        /// fifth tick, because the check is strictly greater. Intervals of -1 or below, or above
        /// 9998, are never advanced.
        /// </summary>
        public void Update(float elapsedTime)
        {
            for (int i = 0; i < zoneFXTimers.Count; i++)
            {
                if (zoneFXTime[i] <= -1 || zoneFXTime[i] > 9998) continue;
                zoneFXTimers[i] += elapsedTime;
                if (zoneFXTimers[i] > zoneFXTime[i])
                {
                    // zoneFXTime can hold more entries than zoneFX after resetFXTimers pads only
                    // the shorter lists, so this guard stops an index past the end of zoneFX.
                    if (zoneFX.Count > i)
                    {
                        Vector2 pos = new Vector2(zoneFX_x[i], zoneFX_y[i]);
                        // A stored -1 on an axis means that axis follows the camera when the FX
                        // fires.
                        if (zoneFX_x[i] == -1) pos.X = Game1.camera.position.X;
                        if (zoneFX_y[i] == -1) pos.Y = Game1.camera.position.Y;
                        Camera.addFXtoQueue(zoneFX[i], pos);
                    }
                    zoneFXTimers[i] = 0;
                }
            }
            // Reapplied each tick, but only when no other palette override is already active.
            if (Game1.paletteOverride == "" && paletteOverride != "") Game1.paletteOverride = paletteOverride;
        }

        /// <summary>
        /// Projects the next timersNeeded turns and appends each turn's timer ID, clock time and
        /// IDnum to the three ref lists at matching indexes. It works on a separate list of
        /// ActTimer objects built from the real ones, so the live timers are not advanced. The
        /// clock steps one unit at a time and stops early once it passes 999.
        /// </summary>
        public void getOrderOfActTimers(int timersNeeded, ref List<string> actsInOrder, ref List<float> timesInOrder, ref List<int> actTimerIDnumsInOrder)
        {
            float currentTime = -1;
            List<ActTimer> virtualActTimers = new List<ActTimer>();

            if (actTimers.Count < 0) return;

            if (actTimers.Count > 0)
            {
                //clone all the timers' values to a new list, so we don't affect the actual timers.
                foreach (ActTimer atm in actTimers)
                {
                    // Actor timers are left out of the projection for hidden non-controllable
                    // actors, crewless actors, riders whose type cannot act while mounted, and
                    // actors whose doom, removeTimer or illusory effect ends before this timer
                    // comes due.
                    Actor ma = ZoneManager.I.getActor(atm.actorID);
                    if (atm.isAnActorTimer() && ma != null)
                    {
                        if (!ma.controllable && ma.getActorValue(Data.avIndex_invisible, false, false) > 0) continue;//Hidden actors that aren't controllable don't get a spot in turn order
                        if (ma.getActorValue(Data.avIndex_crewless, true, false) > 0) continue;//If we are on crew of this team, we don't take a turn.
                        if (!Data.actorTypes_array[ma.actorTypeIDnum].canActWhileRiding) if (ma.mountedOn != "") continue;
                        if ((ma.getDurationOfActorValueEffect("doom") > 0 && ma.getDurationOfActorValueEffect("doom") <= atm.getTimeLeft()) || (ma.getDurationOfActorValueEffect("removeTimer") > 0 && ma.getDurationOfActorValueEffect("removeTimer") <= atm.getTimeLeft())
                            || (ma.getDurationOfActorValueEffect("illusory") > 0 && ma.getDurationOfActorValueEffect("illusory") <= atm.getTimeLeft()))
                            continue;
                    }

                    //Don't add item timers with  no action or the join action
                    if (atm.itemTimed == null || (atm.itemTimed.getReactionTo(Element.timerUp) != null && !string.IsNullOrEmpty(atm.itemTimed.getReactionTo(Element.timerUp).action) && !Data.actions[atm.itemTimed.getReactionTo(Element.timerUp).action].special.Contains(Action.specialProperty.hideOnTurnOrder)))
                        virtualActTimers.Add(new ActTimer(atm, true));
                }

                //push back the timers of actors who will lose turns to their current effects
                foreach (ActTimer vat in virtualActTimers)
                {
                    if (vat.isAnActorTimer())
                    {
                        Actor a = ZoneManager.I.getActor(vat.actorID);
                        if (a != null)
                        {

                            // Status effects push turns back: dying and drowning set the timer to
                            // timeToAct minus the effect's remaining duration and make it
                            // non-recurring so the actor appears once, sleep, stun and frozen
                            // subtract their duration, and any other turn-skipping effect lasting
                            // past the time left costs one full timeToAct.
                            if (a.getActorValue("dying", true, false) > 0)
                            {
                                vat.timer = -(a.getDurationOfActorValueEffect("dying") - vat.timeToAct);
                                vat.recurring = false;
                            }
                            else if (a.getActorValue(Data.avIndex_sleep, true, false) > 0) vat.timer -= a.getDurationOfActorValueEffect("sleep");
                            else if (a.getActorValue("stun", true, false) > 0) vat.timer -= a.getDurationOfActorValueEffect("stun");
                            else if (a.getActorValue("frozen", true, false) > 0) vat.timer -= a.getDurationOfActorValueEffect("frozen");
                            else if (a.getActorValue(Data.avIndex_drowning, true, false) > 0)
                            {
                                vat.timer = -(a.getDurationOfActorValueEffect("drowning") - vat.timeToAct);
                                vat.recurring = false;
                            }
                            else foreach (int i in Data.avsThatSkipTurns) if (a.getDurationOfActorValueEffect(i) > vat.getTimeLeft()) { vat.timer -= vat.timeToAct; break;}    
                        }
                    }
                }

                // On the first pass currentTime is 0 and the increment stays 0, so timers that are
                // already due are listed at time 0 before the clock moves.
                int orderOfTimers = 0;
                int incrementAmount = 0;

                //ask each one to increment its timer, and add its turn if it does.
                while (orderOfTimers < timersNeeded)
                {
                    currentTime += 1;
                    if (currentTime != 0) incrementAmount = 1;
                    for (int i = 0; i < virtualActTimers.Count; i++)
                    {
                        if (virtualActTimers[i].increment(incrementAmount, true))
                        {
                            orderOfTimers++;
                            actsInOrder.Add(virtualActTimers[i].getID());
                            timesInOrder.Add(currentTime);
                            actTimerIDnumsInOrder.Add(virtualActTimers[i].IDnum);
                            // Recurring timers restart after being listed; one-shot timers are
                            // removed and i is stepped back so the timer that slid into this slot
                            // is not skipped.
                            if (virtualActTimers[i].recurring) virtualActTimers[i].resetTimer();
                            else
                            {
                                virtualActTimers.RemoveAt(i);
                                i--;
                            }
                            if (orderOfTimers >= timersNeeded) break;
                        }
                    }
                    if (currentTime > 999) return;
                }
            }
        }

        /// <summary>
        /// Returns a ActTimer in this zone with the exact same ID - the ID should be unique
        /// </summary>
        public ActTimer getActTimerWithID(string ID)
        {
            // Returns the first match in list order, or null.
            foreach (ActTimer atm in actTimers) if (atm.getID() == ID) return atm;
            return null;
        }

        /// <summary>
        /// Returns the ActTimer in this zone that times the given item
        /// </summary>
        public ActTimer getActTimerOfItem(Item i)
        {
            // Matches by reference, so only the exact Item object counts, not another item of the
            // same type.
            foreach (ActTimer atm in actTimers) if (atm.itemTimed == i) return atm;
            return null;
        }

        /// <summary>
        /// Returns a ActTimer in this zone with the exact same IDnum - the ID should be unique
        /// </summary>
        public ActTimer getActTimerOfIDnum(int IDnum)
        {
            foreach (ActTimer atm in actTimers) if (atm.IDnum == IDnum) return atm;
            return null;
        }

        /// <summary> 
        /// Finds an actTimer caused by the given caster
        /// </summary>
        public ActTimer getActTimerWithCasterID(string casterID)
        {
            // Returns the first timer whose pending action has the given caster, charging or not.
            foreach (ActTimer atm in actTimers) if(atm.actionToBeExecuted != null) if (atm.actionToBeExecuted.caster != null) if (atm.actionToBeExecuted.caster.ID == casterID) return atm;
            return null;
        }

        /// <summary>
        /// Move an actTimer earlier in the ActTimer list, past any timers before it that aren't of controllable actors
        /// </summary>
        public void swapActTimerForwardWithControllable(string swapID)
        {
            // An unknown ID gives a null timer, IndexOf returns -1, and the check below then
            // leaves the list unchanged.
            ActTimer timer = getActTimerWithID(swapID);

            List<ActTimer> validTurnOrders = new List<ActTimer>();

            for (int i = 0; i < actTimers.Count; i++)
            {
                if (actTimers[i].actorID != "") validTurnOrders.Add(actTimers[i]);
            }

            int currentTimerPos = actTimers.IndexOf(timer);
            // Moves only when the timer is not already the first actor timer. The walk goes back
            // from the slot before it, past item timers and timers of missing or non-controllable
            // actors, until it reaches a controllable actor or index 0, and inserts there. With
            // [X, A(controllable), B(not), C], moving C gives [X, C, A, B].
            if (validTurnOrders.IndexOf(timer) > 0)
            {
                int atmTurn = currentTimerPos - 1;
                while (atmTurn > 0)
                {
                    if (actTimers[atmTurn].actorID == "")
                    {
                        atmTurn--;
                        continue;
                    }
                    Actor atmActor = ZoneManager.I.getActor(actTimers[atmTurn].actorID);
                    if (atmActor == null || !atmActor.isControllable()) atmTurn--;
                    else break;
                }

                // Removing first cannot shift atmTurn, since every index before the timer's old
                // slot stays where it was.
                actTimers.Remove(timer);
                actTimers.Insert(atmTurn, timer);
            }
        }

        public void swapActTimerBackWithControllable(string swapID)
        {
            // Like the forward swap, but walks toward later slots and stops at the first
            // controllable actor's timer.
            ActTimer timer = getActTimerWithID(swapID);

            List<ActTimer> validTurnOrders = new List<ActTimer>();

            for (int i = 0; i < actTimers.Count; i++)
            {
                if (actTimers[i].actorID != "") validTurnOrders.Add(actTimers[i]);
            }

            int currentTimerPos = actTimers.IndexOf(timer);
            if (validTurnOrders.IndexOf(timer) > 0)
            {
                bool loop = true;
                int atmTurn = currentTimerPos + 1;
                while (loop && atmTurn < validTurnOrders.Count)
                {
                    if (actTimers[atmTurn].actorID == "" || !actors[actTimers[atmTurn].actorID].isControllable())
                        atmTurn++;
                    else break;
                }

                // After the removal every later index drops by one, so inserting at atmTurn puts
                // the timer just after that controllable actor. With [Y, C, B(not),
                // A(controllable)], moving C gives [Y, B, A, C]; Math.Min keeps the index valid
                // when the walk ran past the end.
                actTimers.Remove(timer);
                actTimers.Insert(Math.Min(atmTurn, actTimers.Count), timer);
            }

        }

        /// <summary>
        /// This is used to clear acttimers that mean some character is charging, use clearAllActTimersExceptItems if you want to clear regular act timers
        /// </summary>
        public bool clearChargingActTimers(string actorID, bool clearFromMovement = false, bool clearFromEquipChange = false)
        {
            // Removes every timer of this caster whose action needs charging or casting; when
            // clearing because of movement, only actions marked cancelChargingOnMove are removed.
            // On an equipment change it also removes actions that check weapon values. Returns
            // true if anything was removed, and then clears that actor's tile highlights.
            bool success = false;
            for (int i = 0; i < actTimers.Count; i++)
            {
                if (actTimers[i].actionToBeExecuted != null) if (actTimers[i].actionToBeExecuted.caster != null) if (actTimers[i].actionToBeExecuted.caster.ID == actorID)
                            {
                                if (Data.actions[actTimers[i].actionToBeExecuted.action].special.Contains(Action.specialProperty.requiresCharging) || Data.actions[actTimers[i].actionToBeExecuted.action].special.Contains(Action.specialProperty.requiresCasting))
                                {
                                    if (clearFromMovement == false || Data.actions[actTimers[i].actionToBeExecuted.action].special.Contains(Action.specialProperty.cancelChargingOnMove))
                                    {
                                        actTimers.RemoveAt(i);
                                        i--;
                                        success = true;
                                        continue;
                                    }
                                }
                                if (clearFromEquipChange && Data.actions[actTimers[i].actionToBeExecuted.action].checkForWeaponAvAffecter(true))
                                {
                                    actTimers.RemoveAt(i);
                                    i--;
                                    success = true;
                                    continue;
                                }
                            }

            }

            if(success)Game1.camera.clearTileHighlightsOfID(actorID);

            return success;
        }

        /// <summary>
        /// Removes a specific act timer from the list of timers, returns if one was found and deleted.
        /// Warning: Do NOT use this to remove timers that are currently executing, or whos turn it may be
        /// </summary>
        public bool removeActTimer(ActTimer actTimer)
        {
            actTimers.Remove(actTimer);

            return false;
        }

        /// <summary>
        /// Returns true for any pending action by this caster, whether or not it needs charging.
        /// </summary>
        public bool checkForChargingActTimer(string actorID)
        {
            for (int i = 0; i < actTimers.Count; i++)
                if (actTimers[i].actionToBeExecuted != null && actTimers[i].actionToBeExecuted.caster != null)
                    if (actTimers[i].actionToBeExecuted.caster.ID == actorID)
                        return true;
            return false;
        }

        /// <summary>
        /// Each full pass bumps the candidate whenever it matches a used IDnum, and passes repeat
        /// until none matches, giving the smallest unused number. With IDnums [1, 0, 2] the first
        /// pass reaches 1, the second reaches 3, and the third finds no match and returns 3.
        /// </summary>
        public int getUnusedActTimerIDNum()
        {
            bool needMore = true;
            int trial = 0;

            while (needMore)
            {
                needMore = false;
                foreach (ActTimer atm in actTimers)
                {
                    if (atm.IDnum == trial)
                    {
                        trial++;
                        needMore = true;
                    }
                }
            }
            return trial;
        }

        /// <summary>
        /// Drops every timer that times no item, along with null entries, so only item timers and,
        /// unless clearBoardingTimersToo is set, endBoarding_act timers remain. The manager's
        /// record of this turn's actor reactions is cleared first.
        /// </summary>
        public void clearAllNonItemActTimers(bool clearBoardingTimersToo = false)
        {
            ZoneManager.I.actorReactionsThisTurn.Clear();
            for (int i = 0; i < actTimers.Count; i++)
            {
                //Clear null asap
                if (actTimers[i] == null) {
                    actTimers.RemoveAt(i);
                    i--;
                    continue;
                }

                //Do not delete boarding act timers
                if (!clearBoardingTimersToo) if (actTimers[i].actionToBeExecuted != null) if(actTimers[i].actionToBeExecuted.action == "endBoarding_act") continue;
                if (actTimers[i].itemTimed == null)
                {
                    actTimers.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }

        public void setupZone(Dictionary<string, string> v)
        {
            // Loads settings from a parsed key/value block. A darkR key requires darkG and darkB
            // as well, each a value from 0 to 255 that byte.Parse accepts, or parsing throws.
            if (v.ContainsKey("name")) ID = v["name"];
            if (v.ContainsKey("darkR")) darknessColor = new Color(byte.Parse(v["darkR"]), byte.Parse(v["darkG"]), byte.Parse(v["darkB"]));
            // The FX and background lists are emptied before the dictionary is applied, and
            // resetFXTimers afterwards pads and zeroes them so the five FX lists line up again.
            zoneFX.Clear(); zoneFXTime.Clear(); zoneFXTimers.Clear(); zoneFX_x.Clear(); zoneFX_y.Clear();
            backgroundTex.Clear();
            DataManager.createObjectFromDict(this, v);
            resetFXTimers();
            // Without a game state, such as before a game is loaded, the trigger bookkeeping and
            // active-zone updates below are skipped.
            if (Game1.currentGameState == null) return;
            if (!Game1.currentGameState.triggersFlaggedAsDone.ContainsKey(ID)) Game1.currentGameState.triggersFlaggedAsDone.Add(ID, new List<int> { });

            // Only the active zone updates the current zone name and pushes its palette override.
            if (ZoneManager.I.z == this)
            {
                Game1.currentGameState.currentZoneName = ID;
                if (paletteOverride != "") Game1.paletteOverride = paletteOverride;
            }
        }

        /// <summary>
        /// Adds a new ZoneFX, and returns true if added successfully (false if there was already that same FX in queue)
        /// </summary>
        public bool addZoneFX(string fx, float time, float x = -1, float y = -1, bool addEvenIfSameFXAlreadyExists = true)
        {
            if (!addEvenIfSameFXAlreadyExists)
                if (zoneFX.Contains(fx)) return false;
            zoneFX.Add(fx);
            zoneFXTime.Add(time);
            zoneFX_x.Add(x);
            zoneFX_y.Add(y);
            zoneFXTimers.Add(0f);
            return true;
        }

        /// <summary>
        /// Removes the first entry with this name from all five lists, or every such entry when all
        /// is true; the index is looked up again each pass because each removal shifts the later
        /// entries.
        /// </summary>
        public void removeZoneFX(string fx, bool all = false)
        {
            int fxInt = zoneFX.IndexOf(fx);
            if (fxInt == -1) return; // if fx ID not valid
            do
            {
                fxInt = zoneFX.IndexOf(fx);
                if (fxInt == -1) return;

                zoneFX.RemoveAt(fxInt);
                zoneFXTime.RemoveAt(fxInt);
                zoneFXTimers.RemoveAt(fxInt);
                zoneFX_x.RemoveAt(fxInt);
                zoneFX_y.RemoveAt(fxInt);
            } while (all);
        }

        /// <summary>
        /// Empties all five lists together so they stay aligned.
        /// </summary>
        public void clearZoneFX()
        {
            zoneFX.Clear(); zoneFXTime.Clear(); zoneFXTimers.Clear(); zoneFX_x.Clear(); zoneFX_y.Clear();
        }

        /// <summary>
        /// Missing intervals default to 1 and missing positions to -1, which follows the camera;
        /// the timer list is then rebuilt as zeros with one entry per interval.
        /// </summary>
        public void resetFXTimers()
        {
            zoneFXTimers.Clear();
            while (zoneFXTime.Count < zoneFX.Count) zoneFXTime.Add(1);
            while (zoneFX_x.Count < zoneFX.Count) zoneFX_x.Add(-1);
            while (zoneFX_y.Count < zoneFX.Count) zoneFX_y.Add(-1);
            for (int i = 0; i < zoneFXTime.Count; i++) zoneFXTimers.Add(0f);
        }

        /// <summary>
        /// When this is the current zone, the game state's zone name is updated and fog of war is
        /// set up again under the new name with this zone's size, before the ID itself changes.
        /// </summary>
        public void rename(string newName)
        {
            if(Game1.currentGameState != null)if (Game1.currentGameState.currentZoneName == ID)
            {
                Game1.currentGameState.currentZoneName = newName;
                Game1.currentGameState.initFogOfWar(newName, sizeX, sizeY, false, false);
            }
            ID = newName;
        }

        #region Zone and Area build functions

        /// <summary>
        /// Set the ground but not the walls for a new default tile
        /// </summary>
        private void setupDefaultTiles(string defaultTerrainType)
        {
            // With no terrain types loaded, tiles are created from the name alone and sprite
            // offsets are not looked up.
            if(Data.terrainTypes.Count == 0)//Nuclear option: no pixel sheet was loaded, therefore default to all tiles being 0,0
            {
                for (int i = 0; i < sizeX; i++)
                    for (int j = 0; j < sizeY; j++)
                        tiles[i, j] = new Tile(i, j, defaultTerrainType, 0);
            }
            else
            {
                // Otherwise the default terrain must exist in Data.terrainTypes, or the dictionary
                // lookup throws.
                int terrainType = Data.terrainTypes[defaultTerrainType].IDnum;

                for (int i = 0; i < sizeX; i++)
                {
                    for (int j = 0; j < sizeY; j++)
                    {
                        tiles[i, j] = new Tile(i, j, defaultTerrainType, 0);
                        // Tiles whose default terrain uses one of the wall-set sprite layouts get
                        // a fixed sprite offset of terrainTextureColumns + 2.
                        if (Data.terrainTypes_array[terrainType].spriteType == TerrainType.SpriteType.wallSet48 || Data.terrainTypes_array[terrainType].spriteType == TerrainType.SpriteType.wallSet48_random2 || Data.terrainTypes_array[terrainType].spriteType == TerrainType.SpriteType.wallSet48_noScaleY_96down)
                            tiles[i, j].spriteOffset = Data.terrainTextureColumns + 2;
                    }
                }
            }
        }

        /// <summary>
        /// Build and fill the walls of a map
        /// </summary>
        private void buildWalls(string levelData, int wallNum = 0)
        {
            // Builds one wall layer on all four sides from the wallNum-th entries of the preset
            // lists. Each side starts at a depth halfway between the minimum and maximum thickness
            // and walks along the edge, filling from the edge up to the current depth.
            if (!(Data.levelData[levelData].minWallThickness.Count > wallNum)) return;
            if (!(Data.levelData[levelData].maxWallThickness.Count > wallNum)) return;
            int minWallThickness = Data.levelData[levelData].minWallThickness[wallNum];
            int maxWallThickness = Data.levelData[levelData].maxWallThickness[wallNum];
            string wallType = Data.levelData[levelData].wallType[wallNum];
            string wallTypeBottom = Data.levelData[levelData].wallTypeBottom[wallNum];
            // A flat stretch must be longer than minWallFlatStretch - 1 tiles before the depth may
            // change again; starting the counter at 99 lets the very first tile vary.
            int minLengthUntilVariation = Data.levelData[levelData].minWallFlatStretch[wallNum] - 1;
            int curLengthUntilVariation = 99;
            if (minWallThickness > sizeX || minWallThickness > sizeY) return;

            float chanceToZig = Data.levelData[levelData].wallChanceToZig[wallNum];
            float chanceToZag = Data.levelData[levelData].wallChanceToZag[wallNum];

            // Picks -1 or +1 as the direction the wall depth first moves.
            int dir = Game1.random.Next(0, 2) * 2 - 1;
            int wallMidOffset = (maxWallThickness - minWallThickness) / 2;

            //North wall
            int maxYpoint_NorthWall = minWallThickness + wallMidOffset;
            for (int y = 0; y < sizeX; y++)
            {
                if (curLengthUntilVariation > minLengthUntilVariation)
                {
                    if (Game1.random.NextDouble() <= chanceToZig)
                    {
                        // The direction reverses either by the zag chance or whenever one more
                        // step would leave the allowed thickness range.
                        if (Game1.random.NextDouble() <= chanceToZag || maxYpoint_NorthWall + dir < minWallThickness || maxYpoint_NorthWall + dir > maxWallThickness) dir *= -1;
                        maxYpoint_NorthWall += dir;
                        curLengthUntilVariation = 0;
                    }
                }
                curLengthUntilVariation++;

                //Start filling it in
                for (int x = 0; x < maxYpoint_NorthWall; x++)
                {
                    tiles[y, x].terrainTypeID = wallType;
                }
            }

            //West wall
            maxYpoint_NorthWall = minWallThickness + wallMidOffset;
            dir = Game1.random.Next(0, 2) * 2 - 1;
            curLengthUntilVariation = 99;
            for (int y = 0; y < sizeY; y++)
            {
                if (curLengthUntilVariation > minLengthUntilVariation)
                {
                    if (Game1.random.NextDouble() <= chanceToZig)
                    {
                        if (Game1.random.NextDouble() <= chanceToZag || maxYpoint_NorthWall + dir < minWallThickness || maxYpoint_NorthWall + dir > maxWallThickness) dir *= -1;
                        maxYpoint_NorthWall += dir;
                        curLengthUntilVariation = 0;
                    }
                }
                curLengthUntilVariation++;

                //Start filling it in
                for (int x = 0; x < maxYpoint_NorthWall; x++)
                {
                    tiles[x, y].terrainTypeID = wallType;
                }
            }

            //East wall
            maxYpoint_NorthWall = sizeX - minWallThickness - wallMidOffset;
            dir = Game1.random.Next(0, 2) * 2 - 1;
            curLengthUntilVariation = 99;
            for (int y = 0; y < sizeY; y++)
            {
                if (curLengthUntilVariation > minLengthUntilVariation)
                {
                    if (Game1.random.NextDouble() <= chanceToZig)
                    {
                        if (Game1.random.NextDouble() <= chanceToZag || maxYpoint_NorthWall + dir > sizeX - minWallThickness || maxYpoint_NorthWall + dir < sizeX - maxWallThickness) dir *= -1;
                        maxYpoint_NorthWall += dir;
                        curLengthUntilVariation = 0;
                    }
                }
                curLengthUntilVariation++;

                //Start filling it in
                for (int x = maxYpoint_NorthWall; x < sizeX; x++)
                {
                    tiles[x, y].terrainTypeID = wallType;
                }
            }

            //South wall
            maxYpoint_NorthWall = sizeY - minWallThickness - wallMidOffset;
            dir = Game1.random.Next(0, 2) * 2 - 1;
            curLengthUntilVariation = 99;
            for (int y = 0; y < sizeX; y++)
            {
                if (curLengthUntilVariation > minLengthUntilVariation)
                {
                    if (Game1.random.NextDouble() <= chanceToZig)
                    {
                        if (Game1.random.NextDouble() <= chanceToZag || maxYpoint_NorthWall + dir > sizeY - minWallThickness || maxYpoint_NorthWall + dir < sizeY - maxWallThickness) dir *= -1;
                        maxYpoint_NorthWall += dir;
                        curLengthUntilVariation = 0;
                    }
                }
                curLengthUntilVariation++;

                //Start filling it in
                for (int x = maxYpoint_NorthWall; x < sizeY; x++)
                {
                    tiles[y, x].terrainTypeID = wallType;
                }
            }

            //Handle bottom walls
            if (wallType != wallTypeBottom)
            {
                for (int x = 0; x < sizeX; x++)
                {
                    for (int y = 0; y < sizeY; y++)
                    {
                        //find all wall tiles
                        if (tiles[x, y].terrainTypeID == wallType)
                        {
                            //for each one, if the tile south of it isnt a wall, change it to ; wallTypeBottom
                            if (y + 1 < sizeY && tiles[x, y + 1].terrainTypeID != wallType)
                                tiles[x, y + 1].terrainTypeID = wallTypeBottom;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries to place one set piece by merging its prefab zone into this one at a free spot,
        /// records its rectangle in the ref lists, and returns false if no spot was found in time.
        /// The largest thickness across all wall layers is used so the piece clears every layer.
        /// </summary>
        private bool addSetPiece(string setPiece, string levelData, ref List<TileCoord> spTopLeft, ref List<TileCoord> spBtmRight)
        {
            LevelData lD = Data.levelData[levelData];
            SetPiece sP = Data.setPieces[setPiece];
            int minWallThickness = lD.minWallThickness[0];
            for (int i = 0; i < lD.minWallThickness.Count; i++)
                minWallThickness = Math.Max(minWallThickness, lD.minWallThickness[i]);
            int maxWallThickness = lD.maxWallThickness[0];
            for (int i = 0; i < lD.maxWallThickness.Count; i++)
                maxWallThickness = Math.Max(maxWallThickness, lD.maxWallThickness[i]);
            string wallType = lD.wallType[0];
            string wallTypeBottom = lD.wallTypeBottom[0];

            // carveStart and carveEnd bound the piece's top-left corner: far enough from the walls
            // by the piece's minimum distances, and far enough from the right and bottom edges for
            // the whole piece to fit.
            TileCoord carveStart = new TileCoord(minWallThickness + sP.minDistFromXWalls, minWallThickness + sP.minDistFromYWalls);
            TileCoord carveEnd = new TileCoord(sizeX - minWallThickness - sP.minDistFromXWalls - sP.sizeX, sizeY - minWallThickness - sP.minDistFromYWalls - sP.sizeY);
            // A fixed percentage collapses the range to one point centred on that fraction of the
            // zone; with sizeX 40, setXPosPercent 0.5 and a piece 10 wide, X is 20 - 5 = 15.
            if (sP.setXPosPercent != -1)
            {
                carveStart.X = (int)(sizeX * sP.setXPosPercent) - (sP.sizeX / 2);
                carveEnd.X = (int)(sizeX * sP.setXPosPercent) - (sP.sizeX / 2);
            }
            if (sP.setYPosPercent != -1)
            {
                carveStart.Y = (int)(sizeY * sP.setYPosPercent) - (sP.sizeY / 2);
                carveEnd.Y = (int)(sizeY * sP.setYPosPercent) - (sP.sizeY / 2);
            }

            // Negative corners are clamped to 0 unless the piece must be placed no matter what;
            // carveEnd is then raised to at least carveStart so the Random.Next calls below get
            // valid bounds.
            if (!sP.alwaysPlaceNoMatterWhat)
            {
                carveStart.X = Math.Max(0, carveStart.X);
                carveStart.Y = Math.Max(0, carveStart.Y);
                carveEnd.X = Math.Max(0, carveEnd.X);
                carveEnd.Y = Math.Max(0, carveEnd.Y);
            }
            carveEnd.X = Math.Max(carveStart.X, carveEnd.X);
            carveEnd.Y = Math.Max(carveStart.Y, carveEnd.Y);

            bool loop = true;
            int maxSPpicks = 500 + lD.extraSetPieceTries;//try this many times before giving up
            int passes = 0;
            bool success = false;

            List<TileCoord> triedPositions = new List<TileCoord>();
            TileCoord spPosition = new TileCoord(Game1.random.Next(carveStart.X, carveEnd.X + 1), Game1.random.Next(carveStart.Y, carveEnd.Y + 1));
            while (loop && passes < maxSPpicks)//randomize location
            {
                passes++;
                loop = false;
                spPosition = new TileCoord(Game1.random.Next(carveStart.X, carveEnd.X + 1), Game1.random.Next(carveStart.Y, carveEnd.Y + 1));

                // Snapping is done relative to the outer wall thickness, and the snapped Y is
                // moved one row further down before the wall thickness is added back.
                if (sP.onlySpawnOnIncrementsX != -1)
                {
                    spPosition.X -= maxWallThickness;
                    spPosition.X = (int)Data.getNearest(spPosition.X, sP.onlySpawnOnIncrementsX);
                    spPosition.X += maxWallThickness;
                }
                if (sP.onlySpawnOnIncrementsY != -1)
                {
                    spPosition.Y -= maxWallThickness;
                    spPosition.Y = (int)Data.getNearest(spPosition.Y, sP.onlySpawnOnIncrementsY) + 1;
                    spPosition.Y += maxWallThickness;
                }

                if (!sP.alwaysPlaceNoMatterWhat)//setpieces that will be placed cannot avoid placement
                {
                    // A position already tried is skipped without placing anything, which uses up
                    // one pass of the attempt budget.
                    if (triedPositions.Contains(spPosition))
                    {
                        loop = true;
                        continue;
                    }

                    // Pulls the piece toward the nearer side wall. With sizeX 40, minimum wall 3
                    // and maxDistFromXWalls 4, X = 10 in the left half becomes 7; in the right
                    // half a piece 6 wide at X = 22 is pushed to 40 - 6 - 4 - 3 = 27.
                    if (spPosition.X < sizeX / 2 && spPosition.X > sP.maxDistFromXWalls + minWallThickness)
                        spPosition.X = sP.maxDistFromXWalls + minWallThickness;
                    else if (spPosition.X >= sizeX / 2 && spPosition.X < sizeX - sP.sizeX - sP.maxDistFromXWalls - minWallThickness)
                        spPosition.X = sizeX - sP.sizeX - sP.maxDistFromXWalls - minWallThickness;

                    // The same pull applies vertically, with a one-row shift on the bottom side;
                    // onlyAssessMaxYDistFromTopWall always pulls toward the top wall.
                    if ((spPosition.Y < sizeY / 2 || sP.onlyAssessMaxYDistFromTopWall) && spPosition.Y > sP.maxDistFromYWalls + minWallThickness)
                        spPosition.Y = sP.maxDistFromYWalls + minWallThickness;
                    else if (!sP.onlyAssessMaxYDistFromTopWall && spPosition.Y >= sizeY / 2 && spPosition.Y < sizeY - sP.sizeY - sP.maxDistFromYWalls - minWallThickness + 1)
                        spPosition.Y = sizeY - sP.sizeY - sP.maxDistFromYWalls - minWallThickness + 1;

                    //Make sure it doesn't overlap a previous setpiece
                    Rectangle sp = new Rectangle(spPosition.X, spPosition.Y, sP.sizeX, sP.sizeY);
                    for (int i = 0; i < spTopLeft.Count; i++)
                    {
                        Rectangle rec = new Rectangle(spTopLeft[i].X, spTopLeft[i].Y, spBtmRight[i].X - spTopLeft[i].X, spBtmRight[i].Y - spTopLeft[i].Y);
                        if (rec.Intersects(sp))
                        {
                            loop = true;
                            break;
                        }
                    }
                    // Unless the piece may overlap walls, both its top-left and bottom-right tiles
                    // must be default floor; only those two corners are tested, not the tiles
                    // between them.
                    if (!sP.canOverlapWalls) if (getTileAt(spPosition).terrainTypeID != Data.levelData[levelData].defaultTile || getTileAt(new TileCoord(spPosition.X + sP.sizeX - 1, spPosition.Y + sP.sizeY - 1)).terrainTypeID != lD.defaultTile)
                        {
                            loop = true;
                        }
                }
                else loop = false;

                if (!loop)
                {
                    // The prefab is loaded fresh for each placement, so rotating and flipping it
                    // below does not affect other placements.
                    ZoneManager.SpecialZone sZ = ZoneManager.I.loadSpecialZone(sP.zoneName, true);

                    if (sP.useLevelDataTerrainTypes)
                    {
                        for (int i = 0; i < sZ.zone.sizeX; i++)
                        {
                            for (int j = 0; j < sZ.zone.sizeY; j++)
                            {
                                // With useLevelDataTerrainTypes, the prefab's "c_wallset2" tiles
                                // become this preset's wall, "c_wallset1" its wall bottom, and
                                // "c_dirt1" its default floor, the floor change also fixing wall
                                // bottoms around it.
                                if (sZ.zone.tiles[i, j].terrainTypeID == "c_wallset2") sZ.zone.tiles[i, j].terrainTypeID = wallType;
                                else if (sZ.zone.tiles[i, j].terrainTypeID == "c_wallset1") sZ.zone.tiles[i, j].terrainTypeID = wallTypeBottom;
                                else if (sZ.zone.tiles[i, j].terrainTypeID == "c_dirt1") sZ.zone.changeTileToTerrains(levelData, lD.defaultTile, lD.defaultTile, wallType, wallTypeBottom, new TileCoord(i, j));
                            }
                        }
                    }

                    success = true;

                    //Let special zone know what its dont overwrite specials are
                    List<string> doNotOverwriteTheseTypes = new List<string>();
                    // Walls and wall bottoms are protected from the merge unless the piece allows
                    // overwriting them.
                    if (!sP.canOverwriteWalls) doNotOverwriteTheseTypes.Add(wallType);
                    if (!sP.canOverwriteWallBtms) doNotOverwriteTheseTypes.Add(wallTypeBottom);

                    // Rotation and each flip are independent coin tosses, allowed only when the
                    // piece permits them.
                    bool rotateSpecialZone = sP.canBeRotated && Game1.random.NextDouble() < 0.5;
                    if (rotateSpecialZone)
                        sZ.zone.rotateZone();
                    bool flipX = sP.canBeFlippedX && Game1.random.NextDouble() < 0.5;
                    bool flipY = sP.canBeFlippedY && Game1.random.NextDouble() < 0.5;
                    sZ.zone.flipZone(flipX, flipY);
                    mergeZone(spPosition, sZ.zone, doNotOverwriteTheseTypes, true, sP.replaceItems);
                    // The loaded prefab is dropped from the manager's list once merged.
                    ZoneManager.I.specialZones.Remove(sZ);

                    // The recorded rectangle uses the piece's declared size even when it was
                    // rotated, and its bottom-right is exclusive.
                    carveStart = spPosition;
                    carveEnd = new TileCoord(spPosition.X + sP.sizeX, spPosition.Y + sP.sizeY);

                    spTopLeft.Add(carveStart);
                    spBtmRight.Add(carveEnd);
                }
                // Every pass records its position, including the one that succeeded.
                triedPositions.Add(spPosition);
            }
            if (!success) return false;//failed to place after many tries.

            // Random terrain replacement and item removal markers inside the new piece are
            // resolved now, before the next piece is placed.
            applyTerrainReplacersAndItemRemovers(carveStart, carveEnd, levelData);//This replaces terrain with a normal non-setpiece default by chance, for example

            //On success, give a total +1 var change for global var tracking
            Game1.currentGameState.modGlobalVar(setPiece + "_added", 1, -9999999f, 9999999f);//Once and always added (for even if a game is saved
            Game1.currentGameState.modGlobalVar(setPiece + "_added_temp", 1, -9999999f, 9999999f);//Temporary count of added
            
            return true;
        }

        /// <summary>
        /// Resolves marker items inside a rectangle. The last argument is either a LevelData key,
        /// whose default tile and walls are used, or a terrain type ID used as the replacement with
        /// no wall fixing; a name that is neither logs an error and does nothing.
        /// </summary>
        public void applyTerrainReplacersAndItemRemovers(TileCoord topLeft, TileCoord btmRight, string levelDataOrTerrainTypeDefaultTile)
        {
            bool removedA = false;
            bool removedB = false;

            string levelData = levelDataOrTerrainTypeDefaultTile;
            string terrainType = "";
            if (levelData != "") if (!Data.levelData.ContainsKey(levelDataOrTerrainTypeDefaultTile)) if(Data.terrainTypes.ContainsKey(levelDataOrTerrainTypeDefaultTile))
                    {
                        levelData = "";
                        terrainType = levelDataOrTerrainTypeDefaultTile;
                    }
                    else
                    {
                        Game1.debug_error("No such levelData/terrainType as " + levelData + "found to replace terrain with"); return;
                    }
                    
            // First pass, with an exclusive bottom-right: each marker item fires with a chance
            // equal to its quantity in percent, so a quantity of 25 gives 25%. Group A markers
            // need a quantity above 1 and also spread to neighbouring group A tiles.
            for (int x = topLeft.X; x < btmRight.X; x++)
            {
                for (int y = topLeft.Y; y < btmRight.Y; y++)
                {
                    TileCoord tc = new TileCoord(x, y);
                    if (checkForZoneBounds(ref tc)) continue;

                    for (int i = 0; i < tiles[x, y].items.Count; i++)
                    {
                        bool clearTile = false;
                        if (tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.replaceTerrainWithDefault1PercentChance))
                            if (Game1.random.NextDouble() < tiles[x, y].items[i].quantity * .01d)//1 percent = quantity of 1
                                if (procedural_replaceToDefault(tc, levelData, "", false, terrainType)) clearTile = true;
                        // Earlier steps in this iteration can remove items from the tile, so the
                        // index is checked again before each use.
                        if (i < tiles[x, y].items.Count)
                            if (tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.replaceTerrainWithDefault1PercentChance_GroupA))
                                if (tiles[x, y].items[i].quantity > 1)
                                    if (Game1.random.NextDouble() <= tiles[x, y].items[i].quantity * .01d)//1 percent = quantity of 1
                                        if (procedural_replaceToDefault(tc, levelData, "A", true, terrainType)) clearTile = true;

                        if (i < tiles[x, y].items.Count)
                            if (tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.removeItems1PercentChance) || tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.removeItems1PercentChance_B))
                                if (Game1.random.NextDouble() < tiles[x, y].items[i].quantity * .01d)//1 percent = quantity of 1
                                {
                                    if (tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.removeItems1PercentChance)) removedA = true;
                                    else if (tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.removeItems1PercentChance_B)) removedB = true;
                                    tiles[x, y].clearItems();
                                    clearTile = true;
                                }

                        // After the tile changes, its remaining items are not examined.
                        if (clearTile) break;
                    }
                }
            }

            // Second pass, with an inclusive bottom-right: conditional markers clear their tile
            // when their kind had no removal in the first pass, the plain kind tied to A and the
            // _B kind tied to B.
            if (!removedA || !removedB)
            {
                for (int x = topLeft.X; x < btmRight.X + 1; x++)
                {
                    for (int y = topLeft.Y; y < btmRight.Y + 1; y++)
                    {
                        TileCoord tc = new TileCoord(x, y);
                        if (checkForZoneBounds(ref tc)) continue;
                        for (int i = 0; i < tiles[x, y].items.Count; i++)
                        {
                            if(i < tiles[x, y].items.Count) if ((tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.removeItemsIfNoOtherItemsRemoved) && !removedA) || tiles[x, y].items[i].hasSpecialProperty(ItemType.specialProperty.removeItemsIfNoOtherItemsRemoved_B) && !removedB)//Replace with default
                                {
                                    tiles[x, y].clearItems();
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carves an exit corridor from one edge inward, places a travel point item, and adds
        /// trigger boxes on the edge. An empty target means no exit; west and east exits at row 2
        /// or above are refused.
        /// </summary>
        private void addExit(string exitTo, string levelData, int X = -1, int Y = -1, bool NS = false, bool NE = false)
        {
            if (exitTo == "") return;
            if (!NS && Y <= 2) return;//Just a quick failsafe

            LevelData lD = Data.levelData[levelData];
            string defaultTile = lD.defaultTile;
            string wallType = lD.wallType[0];
            string wallTypeBottom = lD.wallTypeBottom[0];
            // Exit-specific floor and wall terrains replace the preset's normal ones when set.
            if (lD.defaultTile_exit != "") defaultTile = lD.defaultTile_exit;
            if (lD.wallType_exit != "") wallType = lD.wallType_exit;
            if (lD.wallTypeBottom_exit != "") wallTypeBottom = lD.wallTypeBottom_exit;

            TileCoord exitPosTopLeft = new TileCoord(X,Y);
            TileCoord exitPosBtmRight = new TileCoord(X, Y);
            TileCoord exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
            TileCoord exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);

            // The exit width is split into tiles widened to one side and tiles widened to the
            // other; centred exits split it evenly, so width 5 gives 2 one way and 3 the other.
            int exitWidth = Game1.random.Next(lD.minExitWidth, lD.maxExitWidth + 1);
            int randXcurveRight = Game1.random.Next(0, exitWidth);
            int randXcurveLeft = exitWidth - randXcurveRight;
            if (lD.centeredExits)
            {
                randXcurveRight = exitWidth / 2;
                randXcurveLeft = exitWidth - randXcurveRight;
            }

            if (NS)
            {
                // From the top edge the corridor moves down until the next tile is default floor
                // or unblocked, goes exitExtendInwardDistMod rows further, then one more, and that
                // single column is turned to floor.
                if (Y == 0)
                {//North (like top of a map)
                    exitPosBtmRight.Y = Y;
                    while (exitPosBtmRight.Y < sizeY - 2)
                    {
                        if (tiles[X, exitPosBtmRight.Y + 1].terrainTypeID == lD.defaultTile || !tiles[X, exitPosBtmRight.Y + 1].getBlockedBy(null, false, true, true, false, false, false, null))
                        {
                            exitPosBtmRight.Y += lD.exitExtendInwardDistMod;
                            break;
                        }
                        exitPosBtmRight.Y++;
                    }
                    exitPosBtmRight.Y++;
                    changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft, exitPosBtmRight);
                    if (exitWidth > 1)
                    {
                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);

                        // Each side column takes a random depth divided by its distance from the
                        // centre, measured back from the corridor's inner end, so columns further
                        // out are shallower. With the inner end at row 8, a depth of 6 at step 1
                        // starts at row 2, and 5 at step 2 gives 5 / 2 = 2, starting at row 6;
                        // Math.Max keeps each column no deeper than the one before it.
                        for (int curveRight = 1; curveRight <= randXcurveRight; curveRight++)
                        {
                            exitPosTopLeft_Curved.X++;
                            exitPosBtmRight_Curved.X++;
                            exitPosTopLeft_Curved.Y = Math.Max(exitPosTopLeft_Curved.Y, exitPosBtmRight.Y - Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveRight);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }

                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);
                        for (int curveLeft = 1; curveLeft <= randXcurveLeft; curveLeft++)
                        {
                            exitPosTopLeft_Curved.X--;
                            exitPosBtmRight_Curved.X--;
                            exitPosTopLeft_Curved.Y = Math.Max(exitPosTopLeft_Curved.Y, exitPosBtmRight.Y - Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveLeft);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }
                    }
                }
                else
                {//South (like bottom of a map)
                    // The south exit mirrors the north: it walks up from the bottom edge but stops
                    // at row 2, and the side columns shorten from the inner top end with Math.Min.
                    exitPosTopLeft.Y = Y;
                    while (exitPosTopLeft.Y > 2)//(Minimum space left)
                    {
                        if (tiles[X, exitPosTopLeft.Y - 1].terrainTypeID == lD.defaultTile || !tiles[X, exitPosTopLeft.Y - 1].getBlockedBy(null, false, true, true, false, false, false, null))
                        {
                            exitPosTopLeft.Y -= lD.exitExtendInwardDistMod;
                            break;
                        }
                        exitPosTopLeft.Y--;
                    }
                    exitPosTopLeft.Y--;
                    changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft, exitPosBtmRight);
                    if (exitWidth > 1)
                    {
                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);

                        for (int curveRight = 1; curveRight <= randXcurveRight; curveRight++)
                        {
                            exitPosTopLeft_Curved.X++;
                            exitPosBtmRight_Curved.X++;
                            exitPosBtmRight_Curved.Y = Math.Min(exitPosBtmRight_Curved.Y, exitPosTopLeft.Y + Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveRight);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }

                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);
                        for (int curveLeft = 1; curveLeft <= randXcurveLeft; curveLeft++)
                        {
                            exitPosTopLeft_Curved.X--;
                            exitPosBtmRight_Curved.X--;
                            exitPosBtmRight_Curved.Y = Math.Min(exitPosBtmRight_Curved.Y, exitPosTopLeft.Y + Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveLeft);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }
                    }
                }
            }
            else
            {
                // West and east exits repeat the same steps along X, widening up and down instead
                // of sideways.
                if (X == 0)
                {//Left (like west of a map)
                    exitPosBtmRight.X = X;
                    while (exitPosBtmRight.X < sizeX - 2)
                    {
                        if (tiles[exitPosBtmRight.X + 1, Y].terrainTypeID == lD.defaultTile || !tiles[exitPosBtmRight.X + 1, Y].getBlockedBy(null, false, true, true, false, false, false, null))
                        {
                            exitPosBtmRight.X += lD.exitExtendInwardDistMod;
                            break;
                        }
                        exitPosBtmRight.X++;
                    }
                    exitPosBtmRight.X++;
                    changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft, exitPosBtmRight);
                    if (exitWidth > 1)
                    {
                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);

                        for (int curveRight = 1; curveRight <= randXcurveRight; curveRight++)
                        {
                            exitPosTopLeft_Curved.Y++;
                            exitPosBtmRight_Curved.Y++;
                            exitPosTopLeft_Curved.X = Math.Max(exitPosTopLeft_Curved.X, exitPosBtmRight.X - Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveRight);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }

                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);
                        for (int curveLeft = 1; curveLeft <= randXcurveLeft; curveLeft++)
                        {
                            exitPosTopLeft_Curved.Y--;
                            exitPosBtmRight_Curved.Y--;
                            exitPosTopLeft_Curved.X = Math.Max(exitPosTopLeft_Curved.X, exitPosBtmRight.X - Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveLeft);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }
                    }
                }
                else
                {//Right (like east of a map)
                    exitPosTopLeft.X = X;
                    while (exitPosTopLeft.X > 2)
                    {
                        if (tiles[exitPosTopLeft.X - 1, Y].terrainTypeID == lD.defaultTile || !tiles[exitPosTopLeft.X - 1, Y].getBlockedBy(null, false, true, true, false, false, false, null))
                        {
                            exitPosTopLeft.X -= lD.exitExtendInwardDistMod;
                            break;
                        }
                        exitPosTopLeft.X--;
                    }
                    exitPosTopLeft.X--;
                    changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft, exitPosBtmRight);
                    if (exitWidth > 1)
                    {
                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);

                        for (int curveRight = 1; curveRight <= randXcurveRight; curveRight++)
                        {
                            exitPosTopLeft_Curved.Y++;
                            exitPosBtmRight_Curved.Y++;
                            exitPosBtmRight_Curved.X = Math.Min(exitPosBtmRight_Curved.X, exitPosTopLeft.X + Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveRight);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }

                        exitPosTopLeft_Curved = new TileCoord(exitPosTopLeft);
                        exitPosBtmRight_Curved = new TileCoord(exitPosBtmRight);
                        for (int curveLeft = 1; curveLeft <= randXcurveLeft; curveLeft++)
                        {
                            exitPosTopLeft_Curved.Y--;
                            exitPosBtmRight_Curved.Y--;
                            exitPosBtmRight_Curved.X = Math.Min(exitPosBtmRight_Curved.X, exitPosTopLeft.X + Game1.random.Next(lD.exitCurveAverageDepth - lD.exitCurveVariation, lD.exitCurveAverageDepth + lD.exitCurveVariation) / curveLeft);//make sure bottom isn't cut off
                            changeRectangleToTerrains(levelData, defaultTile, wallType, wallTypeBottom, exitPosTopLeft_Curved, exitPosBtmRight_Curved);
                        }
                    }
                }
            }

            //Add travel point item to globally displayed map set position outside of zone (if facing north, effects of travel point will trigger if going south, etc)
            int travelPointOffset = (int) Math.Max(3, lD.minWallThickness[0] * .3f);
            TileCoord travelPointTile = new TileCoord(X, Y);
            float travelPointRot = 270f;
            string cardinalNSEW = "0";
            // North uses "1" at 90 degrees, south "0" at 270, east "3" at 180 and west "2" at 0,
            // and the suffix chooses which travel point item ID is spawned.
            if (NS)
            {
                if (NE) { travelPointTile.Y += travelPointOffset; travelPointRot = 90f; cardinalNSEW = "1"; }
                else { travelPointTile.Y -= travelPointOffset; travelPointRot = 270f; cardinalNSEW = "0"; }
            }
            else
            {
                if (NE) { travelPointTile.X -= travelPointOffset; travelPointRot = 180f; cardinalNSEW = "3"; }
                else { travelPointTile.X += travelPointOffset; travelPointRot = 0f; cardinalNSEW = "2"; }
            }
            // A tile blocked by items is cleared first so the travel point can be added.
            if (getTileAt(travelPointTile).getBlockedBy_items(travelPointTile, false, true, true, false, false, null)) getTileAt(travelPointTile).clearItems();
            getTileAt(travelPointTile).addItem(new Item("travelPoint_" + cardinalNSEW, 1, travelPointRot));

            //Determine which triggereffect before we add that - add either:
            //a trigger with ID to traverse to another premade zone or levelData (if procedurally generated, the trigger will add a proper great exit path from that zone in beforehand),
            //"trigger" to an existing trigger in this zone where this gets called, or
            //"returnPath" which is a special effect that simply puts a path between this zone and the last zone we have been in before (this does not work if returning to an arbitrary zone like in the middle of combat.
            string triggerEffectTriggerID = "travel_point";//this also closes the walls in after travelling through it
            // A target naming a global trigger gets the "trigger" effect. Otherwise a name
            // starting with "z" gets travel_setReturnPath, and a preset whose initial exit is a
            // return path gets returnPath instead of either default.
            if (Data.globalTriggers.ContainsKey(exitTo))//Another designed set zone
            {
                triggerEffectTriggerID = "trigger";
            }
            else
            {
                if (exitTo.StartsWith("z"))
                {
                    triggerEffectTriggerID = "travel_setReturnPath";//effect for taking you back the way you came, and not closing the wall behind you
                }
                if (lD.intialExitIsAReturnPath)
                    triggerEffectTriggerID = "returnPath";
            }

            int activationSurfaceTileThickness = 2;
            if (NS)
            {
                float requiredSlope = 1;
                if (NE) requiredSlope = 0;//inverted (S)

                // For north and south the first box spans five columns and two rows on each side
                // of the edge row. Its every-step flag is turned off except for the "trigger"
                // effect, where the constructor's value is kept. Math.Sign(Y) is 0 on the north
                // edge and 1 on the south.
                Trigger t = new Trigger(new TileCoord(X - 2, Y - activationSurfaceTileThickness), new TileCoord(X + 2, Y + activationSurfaceTileThickness), new TriggerEffect(triggerEffectTriggerID, exitTo, "", requiredSlope, -1, Math.Sign(Y), false, false, 0f, "1"), true);
                t.numID = getUnusedTriggerNum();
                if (triggerEffectTriggerID != "trigger")
                    t.triggerForEveryStepInArea = false;
                triggers.Add(t);

                // The second box covers only the edge row, fires only for the player actor, and
                // fires on every step in the area.
                Trigger t2 = new Trigger(new TileCoord(X - 2, Y), new TileCoord(X + 2, Y), new TriggerEffect(triggerEffectTriggerID, exitTo, "", requiredSlope, -1, Math.Sign(Y), false, false, 0f, "1"), true);
                t2.numID = getUnusedTriggerNum();
                t2.triggerOnPlayerActorOnly = true;
                t2.triggerForEveryStepInArea = true;
                triggers.Add(t2);
            }
            else
            {
                float requiredSlope = 3;
                if (NE) requiredSlope = 2;//inverted (W)

                // For west and east the first box always has its every-step flag off, and the
                // player-only edge box is added only when the effect is not "trigger".
                // Math.Sign(X) is 0 on the west edge and 1 on the east.
                Trigger t = new Trigger(new TileCoord(X - activationSurfaceTileThickness, Y - 2), new TileCoord(X + activationSurfaceTileThickness, Y + 2), new TriggerEffect(triggerEffectTriggerID, exitTo, "", requiredSlope, Math.Sign(X), -1, false, false, 0f, "1"), true);
                t.numID = getUnusedTriggerNum();
                t.triggerForEveryStepInArea = false;
                triggers.Add(t);

                if (triggerEffectTriggerID != "trigger")
                {
                    Trigger t2 = new Trigger(new TileCoord(X, Y - 2), new TileCoord(X, Y + 2), new TriggerEffect(triggerEffectTriggerID, exitTo, "", requiredSlope, Math.Sign(X), -1, false, false, 0f, "1"), true);
                    t2.numID = getUnusedTriggerNum();
                    t2.triggerOnPlayerActorOnly = true;
                    t2.triggerForEveryStepInArea = true;
                    triggers.Add(t2);
                }
            }
        }

        /// <summary>
        /// Sets one tile to a terrain and repairs the walls above and below it. It does nothing if
        /// the coordinate is outside the zone, already that terrain, or a protected type. With
        /// removeItems set, only items having the invisible property are kept.
        /// </summary>
        private void changeTileToTerrains(string levelData, string changeToID, string defaultTile, string wallType, string wallTypeBottom, TileCoord tc, bool removeItems = false, List<string> dontChangeThese = null)
        {
            if (checkForZoneBounds(ref tc)) return;//don't try to change it if its off the map

            if (tiles[tc.X, tc.Y].terrainTypeID == changeToID) return;
            if (dontChangeThese != null) if (dontChangeThese.Contains(tiles[tc.X, tc.Y].terrainTypeID)) return;

            if (tiles[tc.X, tc.Y].terrainTypeID != changeToID) tiles[tc.X, tc.Y].terrainTypeID = changeToID;
            if (removeItems)
            {
                List<Item> itemsInTile = tiles[tc.X, tc.Y].getAllItemsWithProperty(ItemType.specialProperty.invisible);
                tiles[tc.X, tc.Y].clearItems();
                tiles[tc.X, tc.Y].addItems(itemsInTile);
            }

            //Check adjacent walls, change bottoms if needed

            TileCoord S = tc - new TileCoord(0, 1);
            TileCoord SS = tc - new TileCoord(0, 2);
            TileCoord N = tc + new TileCoord(0, 1);

            if (wallType != "" && wallTypeBottom != "")if (!checkForZoneBounds(ref S))
            {
                // Meeting a protected tile here returns from the whole method, so the tile below
                // is not repaired either.
                if (dontChangeThese != null) if (dontChangeThese.Contains(tiles[S.X, S.Y].terrainTypeID)) return;

                // A wall above of the preset's main wall type is first recast to the given wall
                // type, so exits with their own wall type blend in.
                if (tiles[S.X, S.Y].terrainTypeID == Data.levelData[levelData].wallType[0]) tiles[S.X, S.Y].terrainTypeID = wallType;

                // When the tile above is wall, it becomes a wall bottom if the tile above that is
                // also wall, or is recast from the main type; otherwise that wall would be one
                // tile thick and becomes floor. With walls on rows 0 to 3 and floor set at row 4,
                // row 3 becomes a bottom because row 2 is still wall.
                if (tiles[S.X, S.Y].terrainTypeID == wallType)
                {
                    if (!checkForZoneBounds(ref SS))
                    {
                        if(tiles[SS.X, SS.Y].terrainTypeID == wallType) tiles[S.X, S.Y].terrainTypeID = wallTypeBottom;
                        else if (tiles[SS.X, SS.Y].terrainTypeID == Data.levelData[levelData].wallType[0])
                        {
                            tiles[SS.X, SS.Y].terrainTypeID = wallType;
                            tiles[S.X, S.Y].terrainTypeID = wallTypeBottom;
                        }
                        else tiles[S.X, S.Y].terrainTypeID = defaultTile;
                    }
                    else tiles[S.X, S.Y].terrainTypeID = defaultTile;//Only default to this if last/middle tile are off bounds
                }
            }
            if (wallType != "" && wallTypeBottom != "") if (!checkForZoneBounds(ref N))
            {
                if (dontChangeThese != null) if (dontChangeThese.Contains(tiles[N.X, N.Y].terrainTypeID)) return;

                // A wall bottom directly below loses the wall it hung from, so it becomes floor.
                if (tiles[N.X, N.Y].terrainTypeID == wallTypeBottom || tiles[N.X, N.Y].terrainTypeID == Data.levelData[levelData].wallTypeBottom[0]) tiles[N.X, N.Y].terrainTypeID = defaultTile;
            }
        }

        /// <summary>
        /// Turns every tile in the rectangle to floor with wall repair; either corner order is
        /// accepted and both bounds are inclusive.
        /// </summary>
        private void changeRectangleToTerrains(string levelData,string defaultTile, string wallType, string wallTypeBottom, TileCoord topLeft, TileCoord btmRight)
        {
            if (topLeft.Y > btmRight.Y)
            {
                int temp = topLeft.Y;
                topLeft.Y = btmRight.Y;
                btmRight.Y = temp;
            }
            if (topLeft.X > btmRight.X)
            {
                int temp = topLeft.X;
                topLeft.X = btmRight.X;
                btmRight.X = temp;
            }
            for (int x = topLeft.X; x <= btmRight.X; x++)
                for (int y = topLeft.Y; y <= btmRight.Y; y++)
                    changeTileToTerrains(levelData, defaultTile, defaultTile, wallType, wallTypeBottom, new TileCoord(x, y));
        }

        /// <summary>
        /// Walks one tile at a time from start toward end, writing path terrain one to three tiles
        /// wide. After a straight run of straight_minLength it may turn sideways. The turn is kept
        /// only if the next tile is inside the minimum wall band and not already path; otherwise it
        /// tries the opposite side, then heads straight for the end again. A turn lasts at least
        /// turn_minLength steps.
        /// </summary>
        private void carvePath(TileCoord start, TileCoord end, string levelData, string terrainTypeID, int straight_minLength, int turn_minLength, int path_width, float chanceToTurn, bool overwriteSetpieces, ref List<TileCoord> spTopLeft, ref List<TileCoord> spBtmRight)
        {
            LevelData lD = Data.levelData[levelData];
            TileCoord onIndex = start;
            // Starting the counter at straight_minLength makes the very first step eligible for a
            // turn.
            int sinceLastTurn = straight_minLength;
            bool onStraight = true;

            TileCoord direction = onIndex.directionTo(end);

            int failsave = 0;
            while (onIndex != end)
            {
                bool turnCondition = false;
                if (onStraight)
                {
                    if (sinceLastTurn >= straight_minLength)
                        turnCondition = true;
                }
                else
                {
                    if (sinceLastTurn >= turn_minLength)
                        turnCondition = true;
                }

                if (turnCondition)
                {
                    sinceLastTurn = 0;
                    onStraight = true;
                    direction = onIndex.directionTo(end);

                    //try to turn
                    if (chanceToTurn > (float)Game1.random.NextDouble())
                    {//Turns
                        //flip and/or invert the path to head toward the destination
                        direction = direction.flipXY();
                        // After swapping the axes of the direction toward the end, each component
                        // gets a random sign.
                        direction.X *= (Game1.random.Next(0, 2) * 2) - 1;
                        direction.Y *= (Game1.random.Next(0, 2) * 2) - 1;

                        //if this point in the new direction would be off path, revert
                        if (onIndex.X + direction.X > lD.minWallThickness[0] && onIndex.X + direction.X < sizeX - lD.minWallThickness[0] && onIndex.Y + direction.Y > lD.minWallThickness[0] && onIndex.Y + direction.Y < sizeY - lD.minWallThickness[0] && getTileAt(onIndex + direction).terrainTypeID != terrainTypeID)
                        {
                            onStraight = false;
                        }
                        else //try flipped
                        {
                            direction.X *= -1;
                            direction.Y *= -1;

                            if (onIndex.X + direction.X > lD.minWallThickness[0] && onIndex.X + direction.X < sizeX - lD.minWallThickness[0] && onIndex.Y + direction.Y > lD.minWallThickness[0] && onIndex.Y + direction.Y < sizeY - lD.minWallThickness[0] && getTileAt(onIndex + direction).terrainTypeID != terrainTypeID)
                                onStraight = false;
                        }
                    }
                    if (onStraight)//Straights - choose the direction to the end of the zone and always go that direction
                        direction = onIndex.directionTo(end);
                }

                TileCoord S2 = onIndex + direction;
                TileCoord S3 = onIndex + direction.flipXY();
                TileCoord S4 = onIndex + direction.flipXY() * -1;

                //Check for setpieces
                if (overwriteSetpieces || !isTCWithinTileCoordLists(S2, path_width, path_width, spTopLeft, spBtmRight))
                {
                    changeTileToTerrains(levelData, terrainTypeID, lD.defaultTile, lD.wallType[0], lD.wallTypeBottom[0], S2, true);
                    // Width 2 adds one side neighbour and width 3 both; wider values write no more
                    // than three tiles.
                    if (path_width >= 2) changeTileToTerrains(levelData, terrainTypeID, lD.defaultTile, lD.wallType[0], lD.wallTypeBottom[0], S3, true);
                    if (path_width >= 3) changeTileToTerrains(levelData, terrainTypeID, lD.defaultTile, lD.wallType[0], lD.wallTypeBottom[0], S4, true);
                }

                onIndex += direction;
                sinceLastTurn++;
                failsave++;
                // The walk gives up after 3000 steps, which bounds it if it never lands exactly on
                // end.
                if (failsave > 3000) return;
            }
        }

        /// <summary>
        /// Surrounds every tile of typeToBorder with the border terrain on all eight neighbours,
        /// removing their visible items. The bordered type itself is protected, and converted tiles
        /// are not typeToBorder, so borders do not spread any further than one ring.
        /// </summary>
        private void borderTile(string levelData, string typeToBorder, string border)
        {
            List<string> dontChangeThese = new List<string>();
            dontChangeThese.Add(typeToBorder);
            LevelData lD = Data.levelData[levelData];
            string defaultTile = border;
            for (int i = 0; i < sizeX; i++)
            {
                //loop through every tile - when we find a match, call the border adjacent function - start x-- y--
                for (int j = 0; j < sizeY; j++)
                {
                    if (tiles[i, j].terrainTypeID == typeToBorder)
                    {
                        changeTileToTerrains(levelData, border, defaultTile, Data.levelData[levelData].wallType[0], lD.wallTypeBottom[0], new TileCoord(i - 1, j - 1), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i - 1, j), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i, j - 1), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i + 1, j + 1), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i + 1, j), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i, j + 1), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i - 1, j + 1), true, dontChangeThese);
                        changeTileToTerrains(levelData, border, defaultTile, lD.wallType[0], lD.wallTypeBottom[0], new TileCoord(i + 1, j - 1), true, dontChangeThese);
                    }
                }
            }
        }

        /// <summary>
        /// Copies another zone onto this one with its origin at mergeAt, clipping anything off the
        /// map. Its actors and, by default, its triggers are moved to this zone's coordinates,
        /// taken into this zone's collections, and triggers get fresh numIDs here.
        /// </summary>
        public void mergeZone(TileCoord mergeAt, Zone z, List<string> dontOverwriteThisType, bool addTriggers = true, bool replaceItems = true)//carve an already formed zone with a new zone at a new tile
        {
            if (dontOverwriteThisType == null) dontOverwriteThisType = new List<string>();
            for (int x = 0; x < z.sizeX; x++)
            {
                for (int y = 0; y < z.sizeY; y++)
                {
                    TileCoord S = new TileCoord(x + mergeAt.X, y + mergeAt.Y);
                    if (checkForZoneBounds(ref S)) continue;
                    bool inanimate = false;
                    TerrainType t = Data.terrainTypes_array[z.tiles[x, y].terrainTypeIDnum];
                    // Source terrains whose sprite value is 1 keep the destination terrain and
                    // height; other terrains overwrite them unless the destination type is
                    // protected.
                    if(t.sprite == 1) inanimate = true;
                    if (!inanimate) if (!dontOverwriteThisType.Contains(tiles[S.X, S.Y].terrainTypeID))
                        {
                            tiles[S.X, S.Y].terrainTypeID = z.tiles[x, y].terrainTypeID;
                            tiles[S.X, S.Y].height = z.tiles[x, y].height;
                        }
                    // With replaceItems, destination items are cleared unless the source terrain
                    // is of that kind and the source tile has no items.
                    if (replaceItems) if (!inanimate || z.tiles[x, y].items.Count > 0) tiles[S.X, S.Y].clearItems();
                    tiles[S.X, S.Y].addItems(z.tiles[x, y].items);
                    foreach (Item i in tiles[S.X, S.Y].items) if(i.specialInfoTC != null) i.specialInfoTC += mergeAt;
                }
            }
            foreach (Actor a in z.actors.Values)
            {
                // Actors are added with Dictionary.Add, so an actor ID already in this zone makes
                // the merge throw.
                a.positionTC = a.positionTC + mergeAt;
                actors.Add(a.ID, a);
            }
            if (addTriggers) foreach (Trigger t in z.triggers)
                {
                    // The source zone's trigger coordinates are shifted in place, so those trigger
                    // objects now carry this zone's coordinates.
                    for (int i = 0; i < t.topLeft.Count; i++)
                    {
                        t.topLeft[i].X += mergeAt.X;
                        t.topLeft[i].Y += mergeAt.Y;
                    }
                    for (int i = 0; i < t.btmRight.Count; i++)
                    {
                        t.btmRight[i].X += mergeAt.X;
                        t.btmRight[i].Y += mergeAt.Y;
                    }
                    t.numID = getUnusedTriggerNum();
                    triggers.Add(t);
                }
        }
        
        /// <summary>
        /// Transposes the map (swaps X and Y) rather than turning it, and moves actors, trigger
        /// boxes and FX positions to match. sizeX and sizeY are swapped to match.
        /// </summary>
        public void rotateZone()
        {
            Tile[,] newTiles = new Tile[sizeY, sizeX];

            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    newTiles[y, x] = tiles[x, y];
                }
            }
            tiles = newTiles;//we need to make sure we are replacing the original memory, not just changing local stuff.
            int oldSizeX = sizeX;
            sizeX = sizeY;
            sizeY = oldSizeX;

            foreach (Actor a in actors.Values)
            {
                a.position = new Vector2(a.position.Y, a.position.X);
            }

            foreach (Trigger t in triggers)
            {
                for (int i = 0; i < t.topLeft.Count; i++)
                {
                    t.topLeft[i] = t.topLeft[i].flipXY();
                    t.btmRight[i] = t.btmRight[i].flipXY();
                    // Transposing keeps each box's corners in order; these swaps still guarantee
                    // top-left holds the smaller values.
                    if (t.topLeft[i].X > t.btmRight[i].X)
                    {
                        int temp = t.topLeft[i].X;
                        t.topLeft[i].X = t.btmRight[i].X;
                        t.btmRight[i].X = temp;
                    }
                    if (t.topLeft[i].Y > t.btmRight[i].Y)
                    {
                        int temp = t.topLeft[i].Y;
                        t.topLeft[i].Y = t.btmRight[i].Y;
                        t.btmRight[i].Y = temp;
                    }
                }
            }

            for (int i = 0; i < zoneFX_x.Count; i++)
            {
                float temp = zoneFX_y[i];
                zoneFX_y[i] = zoneFX_x[i];
                zoneFX_x[i] = temp;
            }
        }

        /// <summary>
        /// Mirrors the map on the chosen axes together with actors, trigger boxes and FX positions;
        /// size is unchanged. With sizeX 10, column 2 moves to 7.
        /// </summary>
        public void flipZone(bool flipX, bool flipY)
        {
            if (!flipX && !flipY) return;
            Tile[,] newTiles = new Tile[sizeX, sizeY];
            int rangeXToChange = sizeX - 1;
            int rangeYToChange = sizeY - 1;

            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeY; j++)
                {
                    int newX = i;
                    int newY = j;
                    if (flipX) newX = rangeXToChange - i;
                    if (flipY) newY = rangeYToChange - j;

                    newTiles[newX, newY] = tiles[i, j];
                }
            }
            tiles = newTiles;

            foreach (Actor a in actors.Values)
            {
                float x = a.position.X;
                float y = a.position.Y;
                if (flipX) x = rangeXToChange - x;
                if (flipY) y = rangeYToChange - y;
                a.position = new Vector2(x, y);
            }

            foreach (Trigger t in triggers)
            {
                foreach (TileCoord top in t.topLeft)
                {
                    int x = top.X;
                    int y = top.Y;
                    if (flipX) x = rangeXToChange - x;
                    if (flipY) y = rangeYToChange - y;
                    top.X = x;
                    top.Y = y;
                }
                foreach (TileCoord btm in t.btmRight)
                {
                    int x = btm.X;
                    int y = btm.Y;
                    if (flipX) x = rangeXToChange - x;
                    if (flipY) y = rangeYToChange - y;
                    btm.X = x;
                    btm.Y = y;
                }
                // Mirroring reverses each box's corners, so a box from 2 to 4 becomes 7 to 5 and
                // is swapped back to 5 to 7.
                for (int i = 0; i < t.topLeft.Count; i++)
                    if(t.topLeft[i].X > t.btmRight[i].X)
                {
                    int temp = t.topLeft[i].X;
                    t.topLeft[i].X = t.btmRight[i].X;
                    t.btmRight[i].X = temp;
                }
                for (int i = 0; i < t.topLeft.Count; i++)
                    if (t.topLeft[i].Y > t.btmRight[i].Y)
                    {
                        int temp = t.topLeft[i].Y;
                        t.topLeft[i].Y = t.btmRight[i].Y;
                        t.btmRight[i].Y = temp;
                    }
            }

            // FX coordinates of -1, which follow the camera, are mirrored too; with flipX on a
            // zone 10 wide, -1 becomes 10.
            for (int i = 0; i < zoneFX_x.Count; i++)
            {
                float x = zoneFX_x[i];
                float y = zoneFX_y[i];
                if (flipX) x = rangeXToChange - x;
                if (flipY) y = rangeYToChange - y;
                zoneFX_x[i] = x;
                zoneFX_y[i] = y;
            }
        }

        /// <summary>
        /// Coordinates outside the map are clamped to the nearest edge tile, so this always returns
        /// a tile.
        /// </summary>
        public Tile getTileAt(TileCoord t)
        {
            //Quick way to make sure LoS and such can still reference tiles even if they are off the map
            checkForZoneBounds(ref t);
            return tiles[t.X, t.Y];
        }

        public Tile getTileAt(Vector2 v)
        {
            TileCoord tc = new TileCoord(v);
            checkForZoneBounds(ref tc);
            return tiles[tc.X, tc.Y];
        }

        public Tile getTileAt(string actorID)
        {
            // An unknown actor ID returns tile (0,0) instead of null.
            if (!actors.ContainsKey(actorID)) return tiles[0, 0];
            // Clamps the actor's stored position in place before reading its tile.
            checkForZoneBounds(ref actors[actorID].position);
            return tiles[actors[actorID].positionTC.X, actors[actorID].positionTC.Y];
        }

        /// <summary>
        /// Returns true if the width-by-height box at ourTopLeft overlaps any recorded rectangle;
        /// box sizes come from bottom-right minus top-left, and touching edges do not count.
        /// </summary>
        public bool isTCWithinTileCoordLists(TileCoord ourTopLeft, int width, int height, List<TileCoord> topLeft, List<TileCoord> btmRight)
        {
            bool collision = false;
            Rectangle ourBounds = new Rectangle(ourTopLeft.X, ourTopLeft.Y, width, height);
            for (int i = 0; i < topLeft.Count; i++)
            {
                Rectangle rec = new Rectangle(topLeft[i].X, topLeft[i].Y, btmRight[i].X - topLeft[i].X, btmRight[i].Y - topLeft[i].Y);
                if (rec.Intersects(ourBounds))
                {
                    collision = true;
                    break;
                }
            }
            return collision;
        }

        /// <summary>
        /// When you know you are about to query an index in this zone's bounds, call this to prevent an error.
        /// </summary>
        public bool checkForZoneBounds(ref TileCoord t)
        {
            // Clamps each axis into the map and returns true if any clamping happened; on a 10 by
            // 8 zone, (-2, 9) becomes (0, 7) and returns true.
            bool off = false;
            if (t.X < 0)
            {
                off = true;
                t.X = 0;
            }
            if (t.Y < 0)
            {
                off = true;
                t.Y = 0;
            }
            if (t.X > sizeX - 1)
            {
                off = true;
                t.X = sizeX - 1;
            }
            if (t.Y > sizeY - 1)
            {
                off = true;
                t.Y = sizeY - 1;
            }
            return off;
        }

        /// <summary>
        /// When you know you are about to query an index in this zone's bounds, call this to prevent an error.
        /// </summary>
        public bool checkForZoneBounds(ref Vector2 v)
        {
            bool off = false;
            if (v.X < 0)
            {
                off = true;
                v.X = 0;
            }
            if (v.Y < 0)
            {
                off = true;
                v.Y = 0;
            }
            //Ref actors may add effects in a zone that is smaller or bigger in bounds than the current one
            if (v.X > sizeX - 1)
            {
                off = true;
                v.X = sizeX - 1;
            }
            if (v.Y > sizeY - 1)
            {
                off = true;
                v.Y = sizeY - 1;
            }
            return off;
        }
        
        /// <summary>
        /// Works on a copy, so the caller's coordinate is not clamped.
        /// </summary>
        public bool checkForZoneBounds(TileCoord t)
        {
            TileCoord t2 = new TileCoord(t);
            return checkForZoneBounds(ref t2);
        }

        /// <summary>
        /// Rebuilds the grid at the new size where new tile (x, y) takes old tile (x + offsetX, y +
        /// offsetY). A negative offset moves content toward the bottom-right, and actors, trigger
        /// boxes and zone-relative trigger effect positions move by the same amount.
        /// </summary>
        public void setSize(int newX, int newY, int offsetX = 0, int offsetY = 0, string defaultTerrainType = "c_dirt1")
        {
            Tile[,] oldTiles = tiles;
            tiles = new Tile[newX, newY];
            foreach (string s in actors.Keys)
            {
                actors[s].position -= new Vector2(offsetX, offsetY);
            }
            foreach (Trigger t in triggers)
            {
                TileCoord offset = new TileCoord(offsetX, offsetY);
                for (int i = 0; i < t.topLeft.Count; i++)
                {
                    t.topLeft[i] -= offset;
                    t.btmRight[i] -= offset;
                }
                foreach (TriggerEffect te in t.triggerEffects)
                {
                    if (te.XYRefersToThisZone)
                    {
                        te.xValue -= offset.X;
                        te.yValue -= offset.Y;
                    }
                }
            }
            for (int x = 0; x < newX; x++)
                for (int y = 0; y < newY; y++)
                {
                    if (x < sizeX && y < sizeY)
                    {
                        int oldX = x + offsetX;
                        int oldY = y + offsetY;
                        // Tiles with no source in the old grid are created with the default
                        // terrain; for the active zone their sprites are looked up through the
                        // manager.
                        if (!(oldX >= 0 && oldX <= sizeX - 1 && oldY >= 0) || oldY > sizeY - 1)
                        {
                            tiles[x, y] = new Tile(x, y, defaultTerrainType, 0);
                            if (ZoneManager.I.z == this) tiles[x, y].spriteOffset = ZoneManager.I.getTileSpriteID(x, y, ref tiles[x, y].dynamicWallSetKey);
                        }
                        else
                        {
                            // Moved tiles keep their objects and contents but get their
                            // coordinates reset, and item coordinates stored in specialInfoTC move
                            // with them.
                            tiles[x, y] = oldTiles[oldX, oldY];
                            tiles[x, y].X = x;
                            tiles[x, y].Y = y;
                            foreach (Item i in tiles[x, y].items) if(i.specialInfoTC != null) i.specialInfoTC -= new TileCoord(offsetX, offsetY);
                        }
                    }
                    else 
                    {
                        tiles[x, y] = new Tile(x, y, defaultTerrainType, 0);

                        if (ZoneManager.I.z == this) tiles[x, y].spriteOffset = ZoneManager.I.getTileSpriteID(x, y, ref tiles[x,y].dynamicWallSetKey);
                    }
                }
            sizeX = newX; sizeY = newY;
            // Fog of war is reset to the new dimensions.
            Game1.currentGameState.initFogOfWar(ID, sizeX, sizeY, true, true);
        }

        /// <summary>
        /// Grows or shrinks by the given amounts, never below one tile in each direction.
        /// </summary>
        public void changeSize(int addX, int addY, int offsetX = 0, int offsetY = 0, string defaultTerrainType = "c_dirt1")
        {
            int newX = sizeX + addX; int newY = sizeY + addY;
            if (newX < 1) newX = 1; if (newY < 1) newY = 1;
            setSize(newX, newY, offsetX, offsetY, defaultTerrainType);
        }

        public void replaceTerrainType(string oldID, string newID)
        {
            if(oldID!=newID)
                for (int x = 0; x < sizeX; x++)
                    for (int y = 0; y < sizeY; y++)
                        if (tiles[x, y].terrainTypeID == oldID)
                        {
                            // The active zone changes terrain through the manager; other zones
                            // only change the ID.
                            if (ZoneManager.I.z == this) ZoneManager.I.changeTileToNewTerrainType(x, y, ZoneManager.I.z, newID, false,false, true);
                            else tiles[x, y].terrainTypeID = newID;
                        }
        }

        /// <summary>
        /// Removes one group's marker items from a tile and, if any were removed, turns it back to
        /// the default floor. With checkAdjacent it repeats for the four neighbours using group
        /// "A"; removed markers cannot fire again, which ends the recursion. An override terrain is
        /// applied with empty wall types, so no wall repair happens.
        /// </summary>
        private bool procedural_replaceToDefault(TileCoord tc, string levelData, string group = "", bool checkAdjacent = false, string defaultTileOverride = "")
        {
            if (checkForZoneBounds(ref tc)) return false;
            bool didSomething = false;
            for (int i = 0; i < tiles[tc.X, tc.Y].items.Count; i++)
            {
                if (group == "" && tiles[tc.X, tc.Y].items[i].hasSpecialProperty(ItemType.specialProperty.replaceTerrainWithDefault1PercentChance)
                    || (group == "A" && tiles[tc.X, tc.Y].items[i].hasSpecialProperty(ItemType.specialProperty.replaceTerrainWithDefault1PercentChance_GroupA))
                    )
                {
                    tiles[tc.X, tc.Y].removeItem(tiles[tc.X, tc.Y].items[i]);
                    i--;
                    didSomething = true;
                }
            }
            if (didSomething)
            {
                if (defaultTileOverride == "")
                    changeTileToTerrains(levelData, Data.levelData[levelData].defaultTile, Data.levelData[levelData].defaultTile, Data.levelData[levelData].wallType[0], Data.levelData[levelData].wallTypeBottom[0], tc);//revert to default
                else
                    changeTileToTerrains(levelData, defaultTileOverride, defaultTileOverride, "", "", tc);//revert to default
            }
            if (didSomething & checkAdjacent)
            {
                procedural_replaceToDefault(new TileCoord(1, 0) + tc, levelData, "A", true, defaultTileOverride);
                procedural_replaceToDefault(new TileCoord(-1, 0) + tc, levelData, "A", true, defaultTileOverride);
                procedural_replaceToDefault(new TileCoord(0, 1) + tc, levelData, "A", true, defaultTileOverride);
                procedural_replaceToDefault(new TileCoord(0, -1) + tc, levelData, "A", true, defaultTileOverride);
            }
            return didSomething;
        }

        /// <summary>
        /// Removes and returns all items that pass every given filter: ID, can-be-picked-up, and
        /// special property. An empty ID or the none property disables that filter.
        /// </summary>
        public List <Item> removeAllItems(bool canBePickedUpOnly, string IDonly = "", ItemType.specialProperty specialPropertyOnly = ItemType.specialProperty.none)
        {
            List<Item> itemsDestroyed = new List<Item>();
            bool restrictToID = IDonly != "";
            bool restrictToProperties = specialPropertyOnly != ItemType.specialProperty.none;

            foreach (Tile tile in tiles)
            {
                for(int i = 0; i < tile.items.Count; i++)
                {
                    if (restrictToID && tile.items[i].ID != IDonly) continue;
                    if (canBePickedUpOnly && !(tile.items[i].canBePickedUp())) continue;
                    if (restrictToProperties && !(tile.items[i].hasSpecialProperty(specialPropertyOnly))) continue;
                    itemsDestroyed.Add(tile.items[i]);
                    tile.removeItem(tile.items[i]);
                    i--;
                }
                
            }

            return itemsDestroyed;
        }

        /// <summary>
        /// Decides whether an item may go on a tile. The checks run in a fixed order, so the
        /// no-player-placed-items rule is applied before the always-fit properties can return true.
        /// </summary>
        public bool canItemFit(Item item, TileCoord tc)
        {
            if (checkForZoneBounds(ref tc)) return false;
            if (item == null) return false;

            // That rule only refuses outside of loading and in travel, overseer or combat mode.
            if (tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.noPlayerPlacedItems))
                if (!InputManager.I.loading)
                    if (InputManager.I.currentMode == InputManager.gameMode.travel || InputManager.I.currentMode == InputManager.gameMode.overseer || InputManager.I.currentMode == InputManager.gameMode.combat)
                        return false;

            //If you want to spawn it to place on walls
            if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile)) return true;
            if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile_build) && InputManager.I.currentMode == InputManager.gameMode.build) return true;

            // A tile that already holds more than 20 items takes no more.
            if (tiles[tc.X, tc.Y].items.Count > 20) return false; //20 is the cap here...

            //If the water is too deep, and the item likes to be on land - can't swim in
            if (!Data.terrainTypes_array[tiles[tc.X, tc.Y].terrainTypeIDnum].canSwimIn && item.hasSpecialProperty(ItemType.specialProperty.canOnlyBeOnWater)) return false;

            //If the tile cannot walk through, and the item is likea to be on land - can't be put there
            if ((!Data.terrainTypes_array[tiles[tc.X, tc.Y].terrainTypeIDnum].blockWalking || Data.terrainTypes_array[tiles[tc.X, tc.Y].terrainTypeIDnum].canJumpOverFromAngle.Count > 0) && item.hasSpecialProperty(ItemType.specialProperty.canOnlyBeOnBlockWalking)) return false;

            //If you can't be on blocked tiles, but you can place on earth and the item can go on earth blocked tiles...
            if (item.hasSpecialProperty(ItemType.specialProperty.canBePlacedOnBlockedEarthTiles))
            {
                if (!Data.terrainTypes_array[tiles[tc.X, tc.Y].terrainTypeIDnum].blockLoS && !Data.terrainTypes_array[tiles[tc.X, tc.Y].terrainTypeIDnum].blockLoE)//If you can kind of see over tt and its earth tt
                    if (tiles[tc.X, tc.Y].getElementalStrength(Element.earth) > 0) return true;
            }

            bool cannotFall = item.hasSpecialProperty(ItemType.specialProperty.cannotFall);

            //If it is blocked in floor
            if (tiles[tc.X, tc.Y].getBlockedBy(null, false, false, false, false, true, cannotFall, item))
            {
                bool checkForBlockedInWall = true;
                if (Data.terrainTypes_array[tiles[tc.X, tc.Y].terrainTypeIDnum].canSwimIn && item.hasSpecialProperty(ItemType.specialProperty.canFloatOnWater)) checkForBlockedInWall = false; //this is ok, is in water and is a floater

                if (checkForBlockedInWall)
                    if (!item.hasSpecialProperty(ItemType.specialProperty.canHangOnWalls) && !item.hasSpecialProperty(ItemType.specialProperty.canBeInsideWalls))
                        return false; //but NOT in walls, unless setting..
            }

            //If is blocked in wall
            if(!item.hasSpecialProperty(ItemType.specialProperty.canBeInsideWalls) && tiles[tc.X, tc.Y].getBlockedBy(null, false, true, false, false, true, cannotFall, item)) return false;

            // A huge item needs a tile with no visible items but itself, and no item may join a
            // tile that already has a huge one; two big items cannot share a tile.
            if (item.hasSpecialProperty(ItemType.specialProperty.huge))
            {
                foreach(Item i in tiles[tc.X, tc.Y].items)
                    if (i != item)//Not ourselves
                        if(!i.hasSpecialProperty(ItemType.specialProperty.invisible))
                        return false;
            }
            else if (tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.huge, item)) return false;

            if (item.hasSpecialProperty(ItemType.specialProperty.big) && tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.big, item)) return false;

            //Properties wise way of saying certain things don't fit together
            if (Data.itemTypes_array[item.IDnum].cantFitInTileWith.Count > 0)
            {
                foreach (Item i in tiles[tc.X, tc.Y].items)
                    if (Data.itemTypes_array[item.IDnum].cantFitInTileWith.Contains(i.ID))
                        return false;
            }
            // The summed volume of items already on the tile must not exceed the new item's limit;
            // with existing volumes 2 and 3 and a limit of 4, the item is refused.
            if (Data.itemTypes_array[item.IDnum].maxVolumeCanFitInTileWith > -1)
            {
                float curVolume = 0;
                foreach (Item i in tiles[tc.X, tc.Y].items) curVolume += Data.itemTypes_array[i.IDnum].volume;
                if (curVolume > Data.itemTypes_array[item.IDnum].maxVolumeCanFitInTileWith) return false;//if there are items whose total volume exceeds a property, you cant fit
            }

            return true;
        }

        public int numOfItems(string ID)
        {
            int numOfIt = 0;
            for (int x = 0; x < sizeX; x++)
                for (int y = 0; y < sizeY; y++)
                    numOfIt += getTileAt(new TileCoord(x, y)).numOfItem(ID);
            return numOfIt;
        }
        
        /// <summary>
        /// Runs each of the preset's special spawns over the whole zone in list order.
        /// </summary>
        public void applySpecialSpawn(string levelData)
        {
            foreach (string s in Data.levelData[levelData].specialSpawns) applySpecialSpawn(s, levelData);
        }

        public void applySpecialSpawn(string specialSpawnID, string levelData)
        {
            if (Data.specialSpawns[specialSpawnID].quickSpawnMode)
            {
                // Quick mode samples area times percentChance random tiles, each with a certain
                // roll; 40 by 30 at 0.05 gives 60 samples, and the same tile may be picked more
                // than once. Otherwise every tile rolls the spawn's own chance.
                int numOfTilesToCheckChanceTo = (int)(sizeX * sizeY * Data.specialSpawns[specialSpawnID].percentChance);
                for (int i = 0; i < numOfTilesToCheckChanceTo; i++)
                {
                    applySpecialSpawn(new TileCoord(Game1.random.Next(0, sizeX), Game1.random.Next(0, sizeY)), Data.specialSpawns[specialSpawnID], levelData, 1);
                }
            }
            else
            {
                for (int i = 0; i < sizeX; i++)
                    for (int j = 0; j < sizeY; j++)
                        applySpecialSpawn(new TileCoord(i, j), Data.specialSpawns[specialSpawnID], levelData);
            }
        }

        /// <summary>
        /// Tests one tile against a spawn rule and applies it if every condition holds, returning
        /// whether it was applied. Tests run in order: edge margin, distance from the player,
        /// chance roll, item fit, then one condition per offset.
        /// </summary>
        private bool applySpecialSpawn(TileCoord tc, SpecialSpawn specialSpawn, string levelData, float percentChanceOverride = -1)
        {
            bool success = true;
            if (tc.X < specialSpawn.minDistFromZoneBounds || tc.Y < specialSpawn.minDistFromZoneBounds || sizeX - tc.X < specialSpawn.minDistFromZoneBounds || sizeY - tc.Y < specialSpawn.minDistFromZoneBounds) return false;

            if (specialSpawn.minDistFromPlayer > 0)
                if (actors.ContainsKey(Game1.currentGameState.playerActorID))
                    if (actors[Game1.currentGameState.playerActorID].positionTC.distanceInTiles(tc) < specialSpawn.minDistFromPlayer)
                        return false;

            if (percentChanceOverride < 0)
            {
                if (Game1.random.NextDouble() > specialSpawn.percentChance) return false;
            }
            else
            {
                if (Game1.random.NextDouble() > percentChanceOverride) return false;
            }
            if (specialSpawn.spawnID != "") if (Data.itemTypes.ContainsKey(specialSpawn.spawnID))
            if (specialSpawn.itemMustFit)
                    if (!canItemFit(new Item(specialSpawn.spawnID), tc)) return false;

            for (int i = 0; i < specialSpawn.offsetsToCheck.Count; i ++)
            {
                TileCoord possibilityTC = specialSpawn.offsetsToCheck[i] + tc;
                bool found = false;
                if (specialSpawn.IDsToCheckFor.Count > i)
                {
                    // Each ID entry splits into alternatives with Game1.regexBar, and any
                    // alternative that matches satisfies this offset.
                    string[] strings = Game1.regexBar.Split(specialSpawn.IDsToCheckFor[i]);

                    foreach (string s in strings)
                    {
                        switch (s)//Specials have priority and no "!" commands though
                        {
                            case "defaultTile":
                                if (Data.levelData.ContainsKey(levelData)) if (Data.levelData[levelData].defaultTile == getTileAt(possibilityTC).terrainTypeID)
                                        found = true;
                                break;
                            case "wallType":
                                if (Data.levelData.ContainsKey(levelData)) if (Data.levelData[levelData].wallType[0] == getTileAt(possibilityTC).terrainTypeID)
                                        found = true;
                                break;
                            case "wallTypeBottom":
                                if (Data.levelData.ContainsKey(levelData)) if (Data.levelData[levelData].wallTypeBottom[0] == getTileAt(possibilityTC).terrainTypeID)
                                        found = true;
                                break;
                            case "noItems":
                                if (getTileAt(possibilityTC).items.Count <= 0)
                                    found = true;
                                break;
                            case "noActors":
                                // In a zone that is not active, the noActors condition always
                                // passes.
                                if (this == ZoneManager.I.z)
                                {
                                    if (ZoneManager.I.getActorsAt(possibilityTC).Count <= 0)
                                        found = true;
                                }
                                else found = true;
                                break;
                            case "zoneEdge":
                                // Coordinates off the map count as the zone edge; the check also
                                // clamps possibilityTC to the edge.
                                if (checkForZoneBounds(ref possibilityTC)) found = true;
                                break;
                            default:
                                string test = s;
                                bool negate = false;
                                // A leading "!" inverts the test: the offset passes when neither
                                // the terrain nor any item on the tile has that ID.
                                if (test.StartsWith("!"))
                                {
                                    test = test.Remove(0, 1);
                                    negate = true;
                                }
                                if (test == getTileAt(possibilityTC).terrainTypeID)
                                    found = true;
                                if (!found && Data.itemTypes.ContainsKey(test))
                                {
                                    foreach (Item l in getTileAt(possibilityTC).items)
                                        if (test == l.ID)
                                            found = true;
                                }
                                if (negate) found = !found;
                                break;
                        }
                    }
                }
                // An offset that failed its ID test may still pass through its element or
                // item-property test; only one failing offset rejects the tile.
                if (!found)//this is because spawns can have multiple 'needs's but all are seperate
                {
                    if (specialSpawn.elementToCheckFor.Count > i) if (specialSpawn.elementToCheckFor[i] != Element.none)
                            if (Data.terrainTypes_array[getTileAt(possibilityTC).terrainTypeIDnum].terrainElement == specialSpawn.elementToCheckFor[i]) found = true;
                }
                if (!found)
                {
                    if (specialSpawn.itemTypeSpecialPropertyToCheckFor.Count > i) if (specialSpawn.itemTypeSpecialPropertyToCheckFor[i] != ItemType.specialProperty.none)
                            if(getTileAt(possibilityTC).hasAnyItemsWithProperty(specialSpawn.itemTypeSpecialPropertyToCheckFor[i])) found = true;
                }
                if (!found)
                {
                    success = false;
                    break;
                }
            }
            if (success)
            {
                if (specialSpawn.removeItems) getTileAt(tc).clearItems();
                if (specialSpawn.spawnID != "")
                {
                    if (Data.itemTypes.ContainsKey(specialSpawn.spawnID))
                    {
                        // Quantity is Next(min, max + 1 - mod) + mod, clamped into [min, max];
                        // with min 1, max 5 and mod 2 the roll is 1 to 3, giving 3 to 5.
                        int quantity = Math.Max(specialSpawn.minQuantity, Math.Min(specialSpawn.maxQuantity, Game1.random.Next(specialSpawn.minQuantity, specialSpawn.maxQuantity + 1 - specialSpawn.quantityInfluenceMod) + specialSpawn.quantityInfluenceMod));
                        if (this == ZoneManager.I.z) ZoneManager.I.addItem(new Item(specialSpawn.spawnID, quantity, specialSpawn.applyRot), tc);
                        else
                            getTileAt(tc).addItem(new Item(specialSpawn.spawnID, quantity, specialSpawn.applyRot));
                    }
                    // A spawn ID naming an actor prefab adds one cloned actor here, while a spawn
                    // group places its actors in a row going east from the tile, renaming any
                    // whose ID is already taken.
                    if (Data.actorPrefabs.ContainsKey(specialSpawn.spawnID))
                    {
                        Actor a = Actor.cloneActor(Data.actorPrefabs[specialSpawn.spawnID], ZoneManager.I.getUnusedActorID(this, specialSpawn.spawnID));
                        if (specialSpawn.applyRot != -1) a.facingRot = specialSpawn.applyRot;
                        a.positionTC = tc;
                        actors.Add(a.ID, a);
                    }
                    else if (Data.spawnData.ContainsKey(specialSpawn.spawnID))
                    {
                        List<Actor> spawnedActors = Data.spawnData[specialSpawn.spawnID].createActors(specialSpawn.spawnID, 0);
                        TileCoord a = new TileCoord(tc);
                        foreach (Actor b in spawnedActors)
                        {
                            b.positionTC = a;
                            if (this.actors.ContainsKey(b.ID)) b.ID = ZoneManager.I.getUnusedActorID(this, b.ID);
                            this.actors.Add(b.ID, b);
                            a.X++;
                        }
                    }
                }

                if (specialSpawn.terrainID != "")
                {
                    if (Data.terrainTypes.ContainsKey(specialSpawn.terrainID))
                    {
                        // Wall repair runs only when adjustWallTypesAccordingly is set and the
                        // preset exists; otherwise the terrain is set directly, through the
                        // manager for the active zone.
                        if (!(specialSpawn.adjustWallTypesAccordingly && levelData != "") || !Data.levelData.ContainsKey(levelData))
                        {
                            if (this == ZoneManager.I.z) ZoneManager.I.changeTileToNewTerrainType(tc.X, tc.Y, ZoneManager.I.z, specialSpawn.terrainID, false, true);
                            else tiles[tc.X, tc.Y].terrainTypeID = specialSpawn.terrainID;
                        }
                        else if (Data.levelData.ContainsKey(levelData))
                            changeTileToTerrains(levelData, specialSpawn.terrainID, Data.levelData[levelData].defaultTile, Data.levelData[levelData].wallType[0], Data.levelData[levelData].wallTypeBottom[0], tc);
                    }
                }
            }
            return success;
        }

        #endregion

        /// <summary>
        /// Get a trigger from a map or area - it may be more efficient to get it from a triggerbox.
        /// Retrieves this zone's trigger with the exact same id - IDs should be unique
        /// </summary>
        public Trigger getTrigger(int numID)
        {
            // Returns the first trigger with this numID, or null.
            for (int i = 0; i < triggers.Count; i++)
            {
                if (triggers[i].numID == numID)
                {
                    return triggers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Get a trigger from a map or area - it may be more efficient to get it from a triggerbox.
        /// Retrieves this zone's trigger with the exact same id - IDs should be unique
        /// </summary>
        public Trigger getTrigger(string aliasID)
        {
            // Returns the first trigger with this alias, or null.
            for (int i = 0; i < triggers.Count; i++)
            {
                if (triggers[i].aliasID == aliasID)
                {
                    return triggers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Get the trigger closest to a point
        /// </summary>
        public Trigger getTriggerClosestTo(TileCoord tc, string onlyWithThisTriggerEffect = "")
        {
            // Measures the distance from tc to the midpoint of every box of every trigger with a
            // matching effect, and returns the trigger owning the nearest one, or null when none
            // matches.
            int num = -1;
            float prevDist = 9999999;
            foreach(Trigger t in triggers)
                foreach(TriggerEffect te in t.triggerEffects) if(onlyWithThisTriggerEffect == "" || te.effectID == onlyWithThisTriggerEffect)
            {
                        for (int i = 0; i < t.topLeft.Count; i++)
                        {
                            TileCoord midpoint = t.topLeft[i].getMidpointTo(t.btmRight[i]);
                            float newDist = midpoint.distance(tc);
                            if (newDist < prevDist)
                            {
                                prevDist = newDist;
                                num = t.numID;
                            }
                        }
                    }
                    if (num != -1) return getTrigger(num);
            return null;
        }

        public TileCoord getCenter()
        {
            return new TileCoord(sizeX / 2, sizeY / 2);
        }

        public void removeTrigger(int numID)
        {
            for (int i = 0; i < triggers.Count; i++)
            {
                if (triggers[i].numID == numID)
                {
                    triggers.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Restarts the scan after each match until a full pass finds none, so it returns the
        /// smallest numID not in use; with numIDs [0, 2, 1] it returns 3.
        /// </summary>
        public int getUnusedTriggerNum()
        {
            int ourNum = 0;
            bool needMore = true;
            while (needMore)
            {
                needMore = false;
                foreach (Trigger newTrigger in triggers)
                {
                    if (newTrigger.numID == ourNum)
                    {
                        ourNum++;
                        needMore = true;
                        break;
                    }
                }
            }
            return ourNum;
        }

        #region Io
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Writes settings as "key=value;" pairs, then the FX entries in index order, then items
        /// with their tile coordinates, non-party actors, triggers, optionally the active zone's
        /// actor timers, and finally the heightmap under its own header.
        /// </summary>
        public string ToString(bool saveCombatActTimersOnZoneExit)
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Zone]  ID="); s.Append(ID);
            if (locID != "") { s.Append("; locID="); s.Append(locID.ToString()); }
            s.Append("; dark="); s.Append(dark.ToString());
            s.Append("; timeUntilNewDay="); s.Append(timeUntilNewDay.ToString());
            s.Append("; showFogOfWar="); s.Append(showFogOfWar.ToString());
            s.Append("; fogOfWar="); s.Append(fogOfWar.ToString()); 
            s.Append("; minimapEnabled=");
            s.Append(minimapEnabled.ToString());
            s.Append("; allowCameraPastZoneEdges=");
            s.Append(allowCameraPastZoneEdges.ToString());
            s.Append("; cantAct="); s.Append(cantAct.ToString());
            s.Append("; cantGameOver="); s.Append(cantGameOver.ToString());
            s.Append("; alwaysKeepWeaponsUnsheathed="); s.Append(alwaysKeepWeaponsUnsheathed.ToString());
            s.Append("; peaceful="); s.Append(peaceful.ToString());
            s.Append("; overseerMode="); s.Append(overseerMode.ToString());
            s.Append("; rollingPinStyle=");s.Append(rollingPinStyle.ToString());
            s.Append("; drawSky=");s.Append(drawSky.ToString());
            s.Append("; drawSky_overrideYpos="); s.Append(drawSky_overrideYpos.ToString());
            s.Append("; boatZone="); s.Append(boatZone.ToString());
            s.Append("; wind="); s.Append(wind.ToString());
            s.Append("; overworld="); s.Append(overworld.ToString());
            s.Append("; canDropItems="); s.Append(canDropItems.ToString());
            s.Append("; \n"); s.Append(" travelSong="); s.Append(travelSong.ToString()); s.Append("; travelSongVolume="); s.Append(travelSongVolume.ToString()); s.Append("; travelSongPitch="); s.Append(travelSongPitch.ToString()); s.Append("; travelSongDelay="); s.Append(travelSongDelay.ToString());
            s.Append("; combatSong="); s.Append(combatSong.ToString()); s.Append("; combatSongVolume="); s.Append(combatSongVolume.ToString()); s.Append("; combatSongPitch="); s.Append(combatSongPitch.ToString()); s.Append("; combatSongDelay="); s.Append(combatSongDelay.ToString());
            s.Append("; \n"); s.Append("darkR="); s.Append(darknessColor.R.ToString()); s.Append("; darkG="); s.Append(darknessColor.G.ToString()); s.Append("; darkB="); s.Append(darknessColor.B.ToString());
            s.Append("; \n"); s.Append(" screenWaveFreq="); s.Append(screenWaveFreq.ToString()); s.Append("; screenDarkWaveFreq="); s.Append(screenDarkWaveFreq.ToString()); s.Append("; screenWaveAmp="); s.Append(screenWaveAmp.ToString()); s.Append("; screenDarkWaveAmp="); s.Append(screenDarkWaveAmp.ToString()); s.Append("; screenWaveSpeed="); s.Append(screenWaveSpeed.ToString()); s.Append("; screenWaveAmp_reflect="); s.Append(screenWaveAmp_reflect.ToString());
            s.Append("; \n"); s.Append(" bgTerrainTypeID="); s.Append(bgTerrainTypeID.ToString()); s.Append("; bgFXID="); s.Append(bgFXID.ToString()); s.Append("; bgFX_sineWave="); s.Append(bgFX_sineWave.ToString()); s.Append("; darkenedTileTexture="); s.Append(darkenedTileTexture.ToString()); s.Append("; bgScale="); s.Append(bgScale.ToString()); s.Append("; bgParallaxRatio="); s.Append(bgParallaxRatio.ToString()); s.Append("; bgMoveSpeedX="); s.Append(bgMoveSpeedX.ToString()); s.Append("; bgMoveSpeedY="); s.Append(bgMoveSpeedY.ToString()); 
            s.Append("; \n"); s.Append("paletteOverride="); s.Append(paletteOverride.ToString()); s.Append("; zoneDirtPalette="); s.Append(zoneDirtPalette.ToString()); s.Append("; zoneGrassPalette="); s.Append(zoneGrassPalette.ToString()); s.Append("; zoneGrassDarkPalette="); s.Append(zoneGrassDarkPalette.ToString()); 
            s.Append("; zoneStonePalette="); s.Append(zoneStonePalette.ToString()); s.Append("; zoneStoneDarkPalette="); s.Append(zoneStoneDarkPalette.ToString()); s.Append("; zoneStoneLightPalette="); s.Append(zoneStoneLightPalette.ToString());  s.Append("; zoneWaterPalette="); s.Append(zoneWaterPalette.ToString());
            s.Append("; zoneDirtDarkPalette="); s.Append(zoneDirtDarkPalette.ToString()); s.Append("; zoneRockPalette="); s.Append(zoneRockPalette.ToString());
            s.Append("; zoneWoodPalette="); s.Append(zoneWoodPalette.ToString()); s.Append("; zoneWoodDarkPalette="); s.Append(zoneWoodDarkPalette.ToString());
            s.Append("; zoneMisc1Palette="); s.Append(zoneMisc1Palette.ToString()); s.Append("; zoneMisc2Palette="); s.Append(zoneMisc2Palette.ToString()); s.Append("; zoneMisc3Palette="); s.Append(zoneMisc3Palette.ToString()); s.Append("; zoneMisc4Palette="); s.Append(zoneMisc4Palette.ToString()); s.Append("; zoneMisc5Palette="); s.Append(zoneMisc5Palette.ToString()); s.Append("; zoneMisc6Palette="); s.Append(zoneMisc6Palette.ToString()); s.Append("; zoneMisc7Palette="); s.Append(zoneMisc7Palette.ToString()); s.Append("; zoneMisc8Palette="); s.Append(zoneMisc8Palette.ToString());
            s.Append("; \n"); s.Append("lockCameraAtX="); s.Append(lockCameraAtX.ToString()); s.Append("; lockCameraAtY="); s.Append(lockCameraAtY.ToString()); 
            s.Append("; \n"); s.Append(DataManager.convert_List_toSaveString("backgroundTex", backgroundTex));
            // The combat flag is written only for the active zone.
            if (ZoneManager.I.z == this)
            {
                s.Append("\n");
                s.Append("combatMode=");
                s.Append(ZoneManager.I.combatMode.ToString());
                s.Append("; ");
            }
            for (int i = 0; i < zoneFX.Count; i++)
            {
                s.Append("zoneFX=");
                s.Append(zoneFX[i].ToString());
                s.Append(";");

                s.Append("zoneFXTime=");
                s.Append(zoneFXTime[i].ToString());
                s.Append(";");

                s.Append("zoneFX_x=");
                s.Append(zoneFX_x[i].ToString());
                s.Append(";");

                s.Append("zoneFX_y=");
                s.Append(zoneFX_y[i].ToString());
                s.Append(";");
            }

            StringBuilder s2 = new StringBuilder();
            s2.Append("\n\n");
            List<int> whichPotentialItemTypesToUse = new List<int>();

            StringBuilder s6 = new StringBuilder();
            s6.Append("\n\n");

            string hMs = "\n\n[HeightMap]";
            bool heightmap2go = false;

            // One pass over the grid collects both item lines and heightmap entries; only non-zero
            // heights are written, as "h=x, y, height;".
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    if (tiles[x, y].height != 0)
                    {
                        hMs += "h=" + x.ToString() + ", " + y.ToString() + ", " + tiles[x, y].height.ToString() + ";";
                        heightmap2go = true;
                    }
                    for (int i = 0; i < tiles[x, y].items.Count; i++)
                    {
                        s2.Append(tiles[x, y].items[i].ToString(ref whichPotentialItemTypesToUse, " x=" + x.ToString() + "; y=" + y.ToString() + ";"));
                        s2.Append("\n");
                    }
                }
            }

            s.Append(s2.ToString());

            foreach (Actor a in actors.Values)
            {
                // Party members and party corpses are not written with the zone.
                if (!Game1.currentGameState.partyActors.Contains(a) && !Game1.currentGameState.partyActors_corpse.Contains(a))
                {
                    s6.Append(a.ToString("[Actor]", ""));
                    s6.Append("\n\n");
                }
            }
            
            s.Append(s6.ToString());

            s.Append("\n");

            foreach (Trigger t in triggers)
            {
                s.Append(t.ToString());
                s.Append("\n\n");
            }
            
            // These timers come from the manager's active zone, not necessarily this one, and only
            // actor timers are written.
            if (saveCombatActTimersOnZoneExit)
            {
                foreach (ActTimer atm in ZoneManager.I.z.actTimers)//save the actor act timers so we can return to them
                {
                    if (!string.IsNullOrEmpty(atm.actorID))
                    {
                        s.Append(atm.ToString());
                    }
                }
            }

            if (heightmap2go) s.Append(hMs);

            return s.ToString();
        }

        /// <summary>
        /// This does not reset exisitng changes, only changes this tile if its needed
        /// </summary>
        public void applyHeightmap(Dictionary<string,string> v)
        {
            foreach (string s in v.Values)
            {
                string[] s2 = s.Split(',');

                int x = int.Parse(s2[0]);
                int y = int.Parse(s2[1]);

                tiles[x, y].height = int.Parse(s2[2]);

                ZoneManager.I.changeTileToNewTerrainType(x, y, ZoneManager.I.z, "", true, false, false);
            }
        }

        #endregion
        #region Imaging

        /// <summary>
        /// Creates a texture with one pixel per tile, colored by each tile's terrain type.
        /// </summary>
        public Texture2D ToTexture2D()
        {
            // Builds a texture with one pixel per tile, coloured by terrain.
            Texture2D t = new Texture2D(Game1.graphics.GraphicsDevice, sizeX, sizeY);

            Color[] imageData = new Color[t.Width * t.Height];
            t.GetData<Color>(imageData);

            Color[,] pixelData = new Color[t.Height, t.Width];
            for (int x = 0; x < sizeX; x++)
                for (int y = 0; y < sizeY; y++)
                    pixelData[y, x] = Data.terrainTypes_array[tiles[x, y].terrainTypeIDnum].color;

            // Pixels go in row order, index y * width + x; on a 4-wide map tile (1, 2) is pixel 9.
            imageData = new Color[t.Width * t.Height];
            for (int y = 0; y < t.Height; y++)
                for (int x = 0; x < t.Width; x++)
                    imageData[y * t.Width + x] = pixelData[y, x];

            t.SetData<Color>(imageData);

            return t;
        }

        #endregion

        /// <summary>
        /// Returns true when at most one exit name is non-empty, so a zone with no exits also
        /// counts.
        /// </summary>
        public static bool isThereOnlyOneExit(string exitNorth, string exitSouth, string exitEast, string exitWest)
        {
            bool onlyOneExit = true;
            if (exitEast != "")
                if ((exitNorth != "" || exitSouth != "") || exitWest != "")
                    onlyOneExit = false;
            if (exitWest != "")
                if ((exitNorth != "" || exitSouth != "") || exitEast != "")
                    onlyOneExit = false;
            if (exitNorth != "")
                if ((exitWest != "" || exitSouth != "") || exitEast != "")
                    onlyOneExit = false;
            if (exitSouth != "")
                if ((exitNorth != "" || exitWest != "") || exitEast != "")
                    onlyOneExit = false;
            return onlyOneExit;
        }

    }
}
