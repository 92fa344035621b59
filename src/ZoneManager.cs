/*
 * Rebuilds zone tile grids from images, runs the entry steps for the zone just loaded, saves zones
 * back to disk, and sets up fleet battles and boat boarding. setupZone reads a PNG where each
 * pixel's color picks the terrain of the tile at the same x, y. It then sets tile sprite offsets
 * either from a saved info image or by recomputing them. setupZone2 then works on the current zone
 * z: it settles fleet-battle outcomes, resets input, camera and sound, fires triggers and
 * reactions, and ends with zone merges and world-time bookkeeping. enterFleetBattle and
 * moveToBoardingZone store shared fields before calling moveToNewZone, such as enemyFleet,
 * assistFleet, their pre-combat tiles, enteringBoardingZone and saveCombatActTimersOnZoneExit.
 * setupZone2 and saveZone read these afterwards and clear several of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Builds a fresh Zone whose size comes from the image at saveZonePath plus ".png", so that
        /// image is the zone's terrain map. The zone passed by ref is replaced, not edited in
        /// place.
        /// </summary>
        private void setupZone(string saveZonePath, ref Zone zone, string newZoneName, bool useSpecialZone = false)
        {
            // get base info from picture
            Texture2D tCopy = DataManager.loadTexture2D(saveZonePath + ".png");

            // Allow detection of corruption that was somehow saved to some console
            // while loading a new console.  We'll correct it by just not loading saved data.
            if (tCopy.Width == 1 && tCopy.Height == 1)
            {
                // The fallback reads the unmodified image for newZoneName from
                // Content/Data/ZoneData, so any terrain changes stored in the save are ignored for
                // this load.
                Game1.debug_error("Save data for " + newZoneName + " corrupted. Using original zone data.");
                tCopy = DataManager.loadTexture2D("Content/Data/ZoneData/" + newZoneName + ".png");
            }


            // Tiles whose pixel color has no terrain type are not changed by the loop below and
            // keep whatever this constructor gave them.
            zone = new Zone("", tCopy.Width, tCopy.Height, "c_dirt1");

            // GetData fills a flat row-major array, which is regrouped as [row, column]. For a
            // 4-pixel-wide image, the pixel at x=2, y=1 is flat index 1*4+2 = 6.
            Color[] colors = new Color[tCopy.Width * tCopy.Height];
            tCopy.GetData<Color>(colors);
            Color[,] colors2d = new Color[tCopy.Height, tCopy.Width];
            for (int y = 0; y < tCopy.Height; y++)
            {
                for (int x = 0; x < tCopy.Width; x++)
                {
                    colors2d[y, x] = colors[y * tCopy.Width + x];
                }
            }
            // Walks columns in the outer loop and rows in the inner one, using the zone's size.
            // Because colors2d is [y, x], tile (x, y) reads the pixel in row y, column x.
            for (int x = 0; x < zone.sizeX; x++)
            {
                for (int y = 0; y < zone.sizeY; y++)
                {
                    Color c = colors2d[y, x];
                    if (c.A != 255)
                    {
                        // I don't know where alpha values are coming from
                        // but when we're dealing with predefined colors
                        // we need to make sure the alpha is as it originally was.
                        c.A = 255;
                    }
                    // Only alpha is forced to 255. R, G and B must match a key in
                    // terrainTypesByColor exactly, otherwise the tile is reported and left
                    // unchanged.
                    if (Data.terrainTypesByColor.ContainsKey(c))
                    {
                        // Sprite offsets are picked in a separate pass after this loop, once every
                        // tile's terrain is in place, because some terrain types choose their
                        // sprite from the tiles next to them.
                        changeTileToNewTerrainType(x, y, zone, Data.terrainTypesByColor[c].ID, true, false, true);
                    }
                    else
                    {
                        Game1.debug_error("No terrainType exists for color " + c.ToString() + " at " + x.ToString() + ", " + y.ToString());
                    }
                }
            }
            // The info image is looked up only in the "current" system save, whatever saveZonePath
            // pointed at. saveZone writes it for overworld zones on non-normal saves. When it
            // exists, its red channel sets each tile's offset directly instead of the
            // neighbour-based recomputation.
            if (DataManager.checkIfFileExistsInSave("current", newZoneName + "_info.png"))
            {
                Texture2D infoTex = DataManager.loadTexture2D("Content/SystemSaves/current/" + newZoneName + "_info.png");
                assignTileSpriteIDsFromTex2D(infoTex, ref zone);
            }
            else
            {
                // check the spriteOffsets of every tile of the zone
                refreshAllZoneTileSpriteIDs(ref zone);
            }
        }


        /// <summary>
        /// Copies sprite offsets from an image laid out like the terrain image: tile (x, y) gets
        /// the red byte of the pixel at row y, column x, so offsets range from 0 to 255. The image
        /// must be at least zone.sizeX wide and zone.sizeY tall, or the array lookup goes out of
        /// range.
        /// </summary>
        private void assignTileSpriteIDsFromTex2D(Texture2D tex, ref Zone zone)
        {
            Color[] colors = new Color[tex.Width * tex.Height];
            tex.GetData<Color>(colors);
            Color[,] colors2d = new Color[tex.Height, tex.Width];
            for (int y = 0; y < tex.Height; y++)
            {
                for (int x = 0; x < tex.Width; x++)
                {
                    colors2d[y, x] = colors[y * tex.Width + x];
                }
            }
            for (int x = 0; x < zone.sizeX; x++)
            {
                for (int y = 0; y < zone.sizeY; y++)
                {
                    Color c = colors2d[y, x];
                    if (c.A != 255)
                    {
                        // I don't know where alpha values are coming from
                        // but when we're dealing with predefined colors
                        // we need to make sure the alpha is as it originally was.
                        c.A = 255;
                    }
                    // Only R is read, so the info image's G, B and alpha carry nothing here.
                    zone.tiles[x, y].spriteOffset = c.R;
                }
            }
        }
        /// <summary>
        /// Recomputes each selected tile's spriteOffset with getTileSpriteID, which receives the
        /// tile's dynamicWallSetKey by ref and may update it. Without forceRefresh, only tiles
        /// whose terrain type reports a dependence on neighbours or on zone load are recomputed;
        /// the rest keep their current offset.
        /// </summary>
        public void refreshAllZoneTileSpriteIDs(ref Zone zone, bool forceRefresh = false)
        {
            for (int x = 0; x < zone.sizeX; x++)
            {
                for (int y = 0; y < zone.sizeY; y++)
                {
                    // Doesn't need to be called on load if the terrain never changes based on the states of surrounding tiles
                    // Walls are the only type where this is the case.
                    // But we call it if the tile needs an update after zone change
                    // or if we "force refreshed" because terrain tiles were changed-by-color outside the ZoneEditor
                    if (forceRefresh || Data.terrainTypes_array[zone.tiles[x, y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges() || Data.terrainTypes_array[zone.tiles[x, y].terrainTypeIDnum].needsToChangeWhenZoneLoads())
                        zone.tiles[x, y].spriteOffset = getTileSpriteID(x, y, ref zone.tiles[x, y].dynamicWallSetKey, ref zone);
                }
            }
        }
        /// <summary>
        /// For each actor with a non-empty mountedBy, that actor's own type supplies
        /// mountedForceAnim. The animation is played on the actor whose ID is stored in mountedBy,
        /// looked up in zone.actors. An empty mountedForceAnim changes nothing.
        /// </summary>
        private void refreshAllActor_mountedForceAnims(ref Zone zone)
        {
            // Apply any "mounted" force anims that are required in this zone.
            foreach (Actor a in zone.actors.Values)
            {
                if (a.mountedBy != "")
                {
                    string anim = Data.actorTypes_array[a.actorTypeIDnum].mountedForceAnim;
                    if (anim != "")
                        zone.actors[a.mountedBy].animator.Animate(zone.actors[a.mountedBy].getAnim(anim));
                }
            }
        }
        /// <summary>
        /// Runs the entry steps for the already-loaded current zone z. Many steps read one-shot
        /// fields set before the zone change (fleet outcome, build mode, console entry, return
        /// path, combat timers) and reset them, so order matters. For example, the world-time
        /// bookkeeping runs last, after the weather-spawn check that looks at time since the last
        /// visit.
        /// </summary>
        private void setupZone2()
        {
            cantGameOverUntilNewZoneLoaded = false;
            // Wind zones take outdoor darkness from the current location.
            // handleWorldTimeChangesOnEnteringZone may set the darkness color again at the end,
            // for locations that use worldtime darkness.
            if (z.wind)
            {
                z.dark = true;
                z.darknessColor = Game1.currentGameState.getOutdoorZoneDarknessColor(Game1.currentGameState.getCurrentLocation(), false);
                Game1.camera.darknessColor = z.darknessColor;
            }

            if (z.boatZone)
            {
                if (defeatedEnemyFleet)
                {
                    if (enemyFleet != null)
                    {
                        // An "sm"-faction fleet leaves an overworld_hazard_gust item on the tile
                        // its flagship held before combat, as stored by enterFleetBattle.
                        if (enemyFleet.faction == "sm")
                            addItem(new Item("overworld_hazard_gust"), enemyFleetTC_beforeCombat);
                        FleetManager.I.removeFleet(enemyFleet, true);
                        if (assistFleet != null)
                        {
                            // True when the assist fleet has no flagship or its flagship is
                            // hostile. Only then is it removed along with the defeated enemy; a
                            // friendly assist fleet stays in the world.
                            bool questActorFleet = assistFleet.getFlagship(true) == null ||
                                (assistFleet.getFlagship(true) != null && assistFleet.getFlagship(true).hostile == true);
                            if (questActorFleet)
                            {
                                FleetManager.I.removeFleet(assistFleet, true);
                            }
                        }
                        // Both fleet references are cleared only when an enemy fleet was set. With
                        // enemyFleet null, this block leaves assistFleet as it was.
                        enemyFleet = null;
                        assistFleet = null;
                        FleetManager.I.refreshActors_fleetPriority();
                    }
                }
                if (fledEnemyFleet)
                {
                    // One boat from the enemy fleet will escape with a new IDnum.
                    // Also, we need to move the player away from the enemy if they fled in combat.
                    // First we move the fleet the player fled from in the overworld.
                    if (enemyFleet != null)
                    {
                        if (enemyFleet.boats.Count > 0)
                        {
                            // Only a flagship of a non-standard-AI, non-"sm" fleet is put back
                            // into the zone, on its pre-combat tile. "sm" fleets are removed
                            // instead, and any other fleet is simply dropped from the reference.
                            if (enemyFleet.useStandardFleetAI == false && enemyFleet.faction != "sm")
                            {
                                Actor flag = enemyFleet.getFlagship(false);
                                if (flag != null)
                                {
                                    flag.positionTC = new TileCoord(enemyFleetTC_beforeCombat);
                                    addActor(flag);
                                }
                            }
                        }
                        if (enemyFleet.faction == "sm")
                            FleetManager.I.removeFleet(enemyFleet, true);

                        enemyFleet = null;
                    }
                    if (assistFleet != null)
                    {
                        if (assistFleet.boats.Count > 0)
                            assistFleet.getFlagship(true).positionTC = assistFleetTC_beforeCombat;
                        if (assistFleet.faction == "sm")
                            FleetManager.I.removeFleet(assistFleet, true);
                        assistFleet = null;
                    }
                    // Then the player fleet needs to avoid combat for a while if it fled.
                    getPlayer(false).applyAVEffect("invisible", 1f, 16);
                }
                // Both outcome flags are cleared here only in boat zones; in other zones they keep
                // their values until a boat zone loads.
                fledEnemyFleet = false;
                defeatedEnemyFleet = false;
            }
            if (z.peaceful)
            {
                foreach (Actor a in z.actors.Values)
                {
                    a.refreshPeacefulInvincible();
                }
            }
            if (enteringBoardingZone)
                setupBoardingZone();
            InputManager.I.newZoneLoaded(Game1.loading_newSave);

            AIManager.I.initializeWaypoints(ref z, false);

            I.actorsAndActions_paused = false;
            // This forces a delay rather than letting
            // the player attack an enemy the instant the zone loads.
            delayUntilNextAction = Math.Max(0.1f, delayUntilNextAction);


            // never start with text input mode
            ControlsManager.I.textInputMode = false;

            // Trigger a "daytime" or "nighttime" reaction if we aren't entering build mode
            // and we aren't in an overworld zone.
            if (!changeToBuildModeOnZoneEntry)
            {
                if (z.overworld == false)
                {
                    if (Game1.currentGameState.isItDaytime())
                        reactZoneWithElement_fast(Element.daytime);
                    else
                        reactZoneWithElement_fast(Element.nighttime);
                }
                // trigger the "enterZone" reaction
                reactZoneWithElement_fast(Element.enterZone);

                if (Data.globalTriggers.ContainsKey("tEnterZone"))
                    if (Data.globalTriggers["tEnterZone"].checkIfCanTrigger(getPlayer(), true))
                        Data.globalTriggers["tEnterZone"].executeTrigger(getPlayer());
            }
            if (z.overseerMode)
            {
                InputManager.I.changeMode(InputManager.gameMode.overseer);
                // Overseer zones aim at the middle tile. For a 41 by 30 zone, integer division
                // gives tile (20, 15), and the camera is set to that tile's position offset by (1,
                // 1).
                TileCoord mapCenter = new TileCoord(z.sizeX / 2, z.sizeY / 2);
                Game1.camera.setCameraTo(mapCenter.ToVector2() + new Vector2(1.0f, 1.0f));
                Game1.camera.pointCameraAt(mapCenter);
            }
            else
                InputManager.I.changeMode(InputManager.gameMode.travel);

            // center the camera on the first actor in the party
            if (Game1.camera != null)
            {
                // Centering on the player is skipped in overseer mode, so the map-center view set
                // above is kept.
                if (!string.IsNullOrEmpty(Game1.currentGameState.playerActorID) && !z.overseerMode)
                {
                    Game1.camera.setCameraTo(getPlayer().position + new Vector2(0.5f, 1f));
                    Game1.camera.pointCameraAt(Game1.currentGameState.playerActorID);
                }
                Game1.camera.adjustPositionForEdges();
                Game1.camera.darknessColor = z.darknessColor;
                Game1.camera.drawFogOfWar = z.showFogOfWar;
                Game1.camera.clearBlackenTiles();
                Camera.clearFXQueue();
                Game1.camera.clearTint(false);
            }

            // Clear invalidated zone palettes
            if (!Data.palettes.ContainsKey(I.z.zoneDirtPalette))   I.z.zoneDirtPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneDirtDarkPalette)) I.z.zoneDirtDarkPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneRockPalette)) I.z.zoneRockPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneGrassPalette)) I.z.zoneGrassPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneGrassDarkPalette)) I.z.zoneGrassDarkPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneStonePalette)) I.z.zoneStonePalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneStoneDarkPalette)) I.z.zoneStoneDarkPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneStoneLightPalette)) I.z.zoneStoneLightPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneWaterPalette)) I.z.zoneWaterPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneWoodPalette)) I.z.zoneWoodPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneWoodDarkPalette)) I.z.zoneWoodDarkPalette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc1Palette)) I.z.zoneMisc1Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc2Palette)) I.z.zoneMisc2Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc3Palette)) I.z.zoneMisc3Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc4Palette)) I.z.zoneMisc4Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc5Palette)) I.z.zoneMisc5Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc6Palette)) I.z.zoneMisc6Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc7Palette)) I.z.zoneMisc7Palette = "pR";
            if (!Data.palettes.ContainsKey(I.z.zoneMisc8Palette)) I.z.zoneMisc8Palette = "pR";

            Actor player = getPlayer();
            // Fog of war is revealed in repeated passes, more for smaller parties. A party of 4 or
            // more gets 4 passes, 2 or 3 actors get 7, and a single actor gets 10. An empty party
            // gets none.
            if (Game1.currentGameState.partyActors.Count > 0)
            {
                playerActor_discoverLocations(player);
                playerActor_discoverFogOfWar(player);
                playerActor_discoverFogOfWar(player);
                playerActor_discoverFogOfWar(player);
                playerActor_discoverFogOfWar(player);
                if (Game1.currentGameState.partyActors.Count < 4)
                {
                    playerActor_discoverFogOfWar(player);
                    playerActor_discoverFogOfWar(player);
                    playerActor_discoverFogOfWar(player);
                    if (Game1.currentGameState.partyActors.Count < 2)
                    {
                        playerActor_discoverFogOfWar(player);
                        playerActor_discoverFogOfWar(player);
                        playerActor_discoverFogOfWar(player);
                    }
                }
            }
            // -1 means no facing was requested. Any other value turns every party actor to it,
            // then it is reset so the next zone load does not reuse it.
            if (setPartyFacingOnZoneLoad != -1f)
            {
                foreach (Actor a in Game1.currentGameState.partyActors)
                    a.facingRot = setPartyFacingOnZoneLoad;
            }
            setPartyFacingOnZoneLoad = -1f;

            if (!SoundManager.I.songOverridesTravelChanges)
                SoundManager.I.playSong(z.travelSong, z.travelSongVolume, z.travelSongPitch, true, true, z.travelSongDelay);

            if (!Game1.loading_newSave)
            {
                // On a revisit (not a first entry, not a save load), despawnable actors that give
                // no XP are removed. Incapacitated ones that allow corpse handling first drop
                // their inventory on their tile.
                if (!firstTimeEnteringThisZone)
                {
                    foreach (Actor a in z.actors.Values)
                    {
                        if (a.canDespawn && ! a.givesXP)
                        {
                            if (a.incapacitated)
                                if (a.canManipCorpse)
                                    addItems(a.dropInventory(), a.positionTC);
                            removeActor(a.ID);
                        }
                    }
                }


                // Load all auto-zone entry triggers
                if (!enteringZoneViaConsole)
                {
                    // Entry triggers run only when walking in, not when arriving through the
                    // console or loading a save.
                    for (int i = 0; i < z.triggers.Count; i++)
                    {
                        if (z.triggers[i].checkIfEnteringZoneTriggers())
                            if (z.triggers[i].checkIfCanTrigger(player))
                                z.triggers[i].executeTrigger(player);
                    }
                }
            }
            // Each trigger runs at most once here. While a save loads, gameLoaded triggers run
            // through the first branch, and a trigger tagged with both gameLoaded and zoneLoaded
            // is not run again by the second. Otherwise, only zoneLoaded triggers run.
            for (int i = 0; i < z.triggers.Count; i++)
            {
                // Load all zone load triggers
                if (z.triggers[i].triggeredByElement.Contains(Element.gameLoaded) && Game1.loading_newSave)
                {
                    if (z.triggers[i].checkIfCanTrigger(player))
                        z.triggers[i].executeTrigger(player);
                }
                else if (z.triggers[i].triggeredByElement.Contains(Element.zoneLoaded))
                {
                    if (z.triggers[i].checkIfCanTrigger(player))
                        z.triggers[i].executeTrigger(player);
                }
            }
            if (Game1.loading_newSave)
            {
                if (Data.globalTriggers.ContainsKey("tLoadGame"))
                    if (Data.globalTriggers["tLoadGame"].checkIfCanTrigger(getPlayer(), true))
                        Data.globalTriggers["tLoadGame"].executeTrigger(getPlayer());
            }

            foreach (Actor a in z.actors.Values)
            {
                // If an actor is humanoid we must make sure their inventory is long enough to hold 9 items.
                if (Data.actorTypes_array[a.actorTypeIDnum].humanoid)
                {
                    // Worked case: a humanoid type with inventorySize -1 gets 9 slots. If its
                    // array held 12 items, the first 9 are copied and the last 3 dropped. If it
                    // held 5, those 5 are copied and slots 5 to 8 stay null.
                    int invenSize = 9;
                    if (Data.actorTypes_array[a.actorTypeIDnum].inventorySize != -1)
                        invenSize = Data.actorTypes_array[a.actorTypeIDnum].inventorySize;
                    if (a.inventory.items.Length != invenSize)
                    {
                        // save the old inventory
                        Item[] oldInven = a.inventory.items;

                        // Assign a new array
                        a.inventory.items = new Item[invenSize];

                        // Put the originally provided items back in the new array
                        for (int i = 0; i < oldInven.Length; i++)
                        {
                            if (a.inventory.items.Length <= i)
                            {
                                break;
                            }
                            a.inventory.items[i] = oldInven[i];
                        }
                    }
                }
                // Actors that are not controllable and still named "?" get a random name only on
                // the zone's first normal entry, so a later visit or save load does not rename
                // them.
                if (!enteringZoneViaConsole && !Game1.loading_newSave)
                    if (firstTimeEnteringThisZone)
                        if (!a.controllable && a.name == "?")
                            a.assignRandomName();

                // add actTimer components for each actTimer item!
                List<Item> items = a.inventory.getAllItems(false, ItemType.specialProperty.none, ItemType.specialProperty.none, true);
                foreach (Item itm in items)
                {
                    // Skip timer items that don't increment while in the inventory.
                    if (itm.hasSpecialProperty(ItemType.specialProperty.timer) && !itm.hasSpecialProperty(ItemType.specialProperty.dontIncrementTimerInInventory))
                        z.actTimers.Add(new ActTimer(itm, z.getUnusedActTimerIDNum(), -1, -1, a.ID));
                }

                if (!a.controllable)
                    a.ai_lua.wait();
            }
            for (int i = 0; i < z.zoneFX.Count; i++)
            {
                // A zone effect plays when its time is 0 or more, or -1 or less, so times between
                // them, such as -0.5, are skipped. A stored coordinate of exactly -1 is replaced
                // by the camera's current coordinate on that axis.
                if (z.zoneFXTime[i] >= 0.0f || z.zoneFXTime[i] <= -1.0f)
                {
                    Vector2 v = new Vector2(z.zoneFX_x[i], z.zoneFX_y[i]);
                    if (z.zoneFX_x[i] == -1f)
                        v.X = Game1.camera.position.X;
                    if (z.zoneFX_y[i] == -1f)
                        v.Y = Game1.camera.position.Y;
                    Camera.addFXtoQueue(z.zoneFX[i], v, "White");
                }
            }

            // On a zone's first normal entry, NPCs get a non-combat turn as soon as possible.
            if (!enteringZoneViaConsole && !Game1.loading_newSave)
                if (firstTimeEnteringThisZone)
                    NPCTurn_ASAP_nonCombat = true;

            // Set the triggersCurrentlyStandingIn
            foreach (Trigger t in z.triggers)
            {
                // Records every trigger whose area already contains a party actor, adding each
                // trigger ID only once even when several party members stand in it.
                foreach (Actor a in Game1.currentGameState.partyActors)
                    if (t.isV2InTriggerArea(a.position))
                        if (!triggersCurrentlyStandingIn.Contains(t.numID))
                            triggersCurrentlyStandingIn.Add(t.numID);
            }

            foreach (Actor a in Game1.currentGameState.partyActors)
            {
                a.movement = Vector2.Zero;
                a.movementInputs = Vector2.Zero;
                // Any positive busy time is cut to 0 so it does not carry over from the previous
                // zone; a negative value is kept.
                a.state.busyTimer = Math.Min(a.state.busyTimer, 0.0f);
                a.animateIdle();
            }

            reconstructKryptonShadowHulls();

            // Screen wave settings are taken from the zone on every load, so the previous zone's
            // values do not linger. Only the normal screen shader gets the reflection amplitude.
            Game1.screenShader.Parameters["waveSinFrequency"].SetValue(I.z.screenWaveFreq);
            Game1.screenDarkShader.Parameters["waveSinFrequency"].SetValue(I.z.screenDarkWaveFreq);
            Game1.screenShader.Parameters["waveSinAmplitude"].SetValue(I.z.screenWaveAmp);
            Game1.screenDarkShader.Parameters["waveSinAmplitude"].SetValue(I.z.screenDarkWaveAmp);
            Game1.screenShader.Parameters["waveSinAmplitude_reflection"].SetValue(I.z.screenWaveAmp_reflect);
            Game1.screenShaderTimeModSpeed = I.z.screenWaveSpeed;

            enteringZoneViaConsole = false;

            // After a return-path request, the nearest trigger of type returnPath has every
            // returnPath effect pointed at the previous zone, the saved tile and the saved facing.
            // Its ID is then added to the triggers the party stands in.
            if (getPlayer() != null)
                if (setReturnPathASAP)
                {
                    Trigger t = z.getTriggerClosestTo(getPlayer().positionTC, "returnPath");
                    if (t != null)
                    {
                        foreach (TriggerEffect te in t.triggerEffects)
                            if (te.effectID == "returnPath")
                            {
                                te.sValue = previousZone;
                                te.xValue = returnPathTC.X;
                                te.yValue = returnPathTC.Y;
                                te.fValue = returnPathFacing;
                            }
                        triggersCurrentlyStandingIn.Add(t.numID);
                    }
                }
            // Build mode pauses actors and actions again, undoing the unpause earlier in this
            // method, and the flag is then cleared.
            if (changeToBuildModeOnZoneEntry)
            {
                actorsAndActions_paused = true;
                InputManager.I.changeMode(InputManager.gameMode.build);
            }
            changeToBuildModeOnZoneEntry = false;

            // Combat act timers loaded with the zone put the game back into combat mode. The fixed
            // 0.8 delay replaces the 0.1 minimum set earlier.
            if (loadedCombatActTimersWithZone)
            {
                loadedCombatActTimersWithZone = false;
                combatMode = true;
                actorReactionsThisTurn.Clear();
                InputManager.I.changeMode(InputManager.gameMode.combat);
                // Give the player a delay so they can see the map state for a sec
                // before they're forced to take an immediate combat action!
                delayUntilNextAction = .8f;
            }

            // Weather special spawns happen only on revisits (time since last visit above 0) to
            // wind zones that are neither peaceful nor overworld. Boat zones use the weather's
            // boat-zone list; others use the general list.
            if (!enteringZoneViaConsole)
                if (Game1.currentGameState.getWorldTimeSinceLastVisitToZone(z.ID) > 0.0f)
                    if (!z.peaceful && z.wind && !z.overworld)
                    {
                        // Spawn special objects if the weather is correct
                        if (z.boatZone)
                        {
                            if (Data.weather[Game1.currentGameState.currentWeather].specialSpawnOnBoatZoneEntry.Count > 0)
                            {
                                foreach (string s in Data.weather[Game1.currentGameState.currentWeather].specialSpawnOnBoatZoneEntry)
                                    z.applySpecialSpawn(s);
                            }
                        }
                        else if (Data.weather[Game1.currentGameState.currentWeather].specialSpawnOnZoneEntry.Count > 0)
                        {
                            foreach (string s in Data.weather[Game1.currentGameState.currentWeather].specialSpawnOnZoneEntry)
                                z.applySpecialSpawn(s);
                        }
                    }

            if (!cutsceneMode)
                SoundManager.I.clearAllSounds();

            if (z.overworld)
                Camera.addFXtoQueue("blackenScreen_load");

            if(z.wind)
                addWeatherStartFX();

            // Only load zone merges when moseying about in the world.
            // Loading a saved game means we've already loaded all merges relating to anything 
            // that we should have already seen (because we'll have seen it previously when 
            // we passed through that zone and loaded those merges).
            if (!Game1.loading_newSave)
                loadZoneMerges(z.ID);

            // Runs last, so newDay reactions and location updates see the zone after all setup
            // above. It also stamps this zone's visit time.
            handleWorldTimeChangesOnEnteringZone(z.ID);
        }


        /// <summary>
        /// For each merge name listed for this zone, matching .txt files in the mod folder and in
        /// the Steam mod folder are loaded as special zones and merged into the current zone at
        /// offset zero. A global variable named after the merge with the suffix _merged is set to 1
        /// before loading. Each merge is therefore attempted at most once per game state, even if
        /// no file is found.
        /// </summary>
        private void loadZoneMerges(string zoneName)
        {
            System.Collections.Generic.List<string> excludeMods = DataManager.getExcludeMods();

            // If there aren't zone merges to apply, return
            if (!DataManager.zoneMerges.ContainsKey(zoneName))
                return;
            foreach (string town in DataManager.zoneMerges[zoneName])
            {
                // Prevent the merge from happening twice:
                if (Game1.currentGameState.getGlobalVar(town + "_merged") >= 1f)
                    continue;
                else
                    Game1.currentGameState.setGlobalVar(town + "_merged", 1f);
                bool includeMerge = false;
                string includePath = "";
                System.Collections.Generic.List<string> mergeList = new System.Collections.Generic.List<string>();

                // Check the mod folder and the Steam mod folder for the merge file
                System.Collections.Generic.List<string> files = DataManager.getFilesInPath(Data.filepath_ModData, ".txt", true, true, "", excludeMods);
                foreach (string file in files)
                {
                    // A listed file counts when it equals the merge name. Its full path comes from
                    // getFilePath with ".txt" stripped, because loadTextFile is given the path
                    // without the extension.
                    if (file == town)
                    {
                        includeMerge = true;
                        // Save the path we can merge with
                        includePath = DataManager.getFilePath(town + ".txt", Data.filepath_ModData, null);
                        includePath = includePath.Replace(".txt", "");
                        mergeList.Add(includePath);
                    }
                }
                files = DataManager.getFilesInPath(Data.filepath_ModData_Steam, ".txt", true, true, "", excludeMods);
                foreach (string file in files)
                {
                    if (file == town)
                    {
                        includeMerge = true;
                        // Save the path we can merge with
                        includePath = DataManager.getFilePath(town + ".txt", Data.filepath_ModData_Steam, excludeMods);
                        includePath = includePath.Replace(".txt", "");
                        mergeList.Add(includePath);
                    }
                }
                foreach (string mergePath in mergeList)
                {
                    DataManager.loadTextFile(mergePath);
                    // The merge uses the last entry of specialZones, taken as the zone just read
                    // by loadTextFile.
                    SpecialZone mergeZone = specialZones[specialZones.Count - 1];
                    // merge this special zone's contents into the current zone
                    I.mergeSpecialZone(mergeZone, TileCoord.Zero, TileCoord.Zero, true, true, true, true, true);
                }
            }
        }


        /// <summary>
        /// Rebuilds the lighting system's shadow hulls: all existing hulls are removed, overworld
        /// zones get none, and otherwise every tile adds its own through addShadowHull.
        /// </summary>
        public void reconstructKryptonShadowHulls()
        {
            // Clear the light hulls and rebuild them from the zone's tiles
            Game1.krypton.Hulls.Clear(); 

            if (z.overworld)
            {
                return;
            }

            Tile[,] tiles = z.tiles;
            // Uses the tile array's own bounds, inclusive at both ends, so the pass covers exactly
            // the cells of z.tiles.
            int boundsX = tiles.GetUpperBound(0);
            int boundsY = tiles.GetUpperBound(1);

            for (int x = tiles.GetLowerBound(0); x <= boundsX; x++)
            {
                for (int y = tiles.GetLowerBound(1); y <= boundsY; y++)
                {
                    Tile t = tiles[x, y];
                    t.addShadowHull(ref z);
                }
            }
        }

        /// <summary>
        /// Writes a zone as text plus a terrain image. An empty saveName is a normal save into
        /// Content/Data/ZoneData, with set pieces whose ID starts with "sp" going under SetPieces;
        /// the previous files are first moved to Backup. Any other saveName writes under the save
        /// data folder, or under Content/SystemSaves when systemSave is set. A null zone does
        /// nothing.
        /// </summary>
        public void saveZone(ref Zone zone, string saveName = "", bool systemSave = false)
        {
            if (zone == null)
                return;

            string saveZonePath;
            bool normalSave = saveName == "";
            if (!normalSave)
            {
                saveZonePath = Data.filepath_SaveData + saveName + "/" + zone.ID;
                if(systemSave)
                    saveZonePath = "Content/SystemSaves/" + saveName + "/" + zone.ID;
            }
            else
            {
                if(zone.ID.StartsWith("sp"))
                    saveZonePath = "Content/Data/ZoneData" + "/SetPieces/" + zone.ID;
                else
                    saveZonePath = "Content/Data/ZoneData" + "/" + zone.ID;
            }
            if (normalSave)
            {
                if (!Directory.Exists("Content/Data/ZoneData" + "/Backup/"))
                    DataManager.createFolder("Content/Data/ZoneData" + "/Backup/");
                DataManager.renameFile(saveZonePath, "Content/Data/ZoneData" + "/Backup/" + zone.ID + ".txt");
                DataManager.renameFile(saveZonePath + ".png", "Content/Data/ZoneData" + "/Backup/" + zone.ID + ".png");
            }

            // The text form includes combat act timers only when saveCombatActTimersOnZoneExit is
            // set. That flag is cleared at the end of this method, so it covers a single save.
            DataManager.writeFile(saveZonePath, zone.ToString(saveCombatActTimersOnZoneExit), true);
            Texture2D tex = zone.ToTexture2D();
            DataManager.writeTexture(saveZonePath, tex);

            // We also save "_fog" if this isn't a normal save
            // and the zone saved is the zone the player is currently in.
            if (!normalSave)
            {
                // Compared by reference with the current zone z: only the active zone has its fog
                // saved. Only overworld zones get the _info image that setupZone reads back from
                // the "current" system save.
                if (zone == z)
                {
                    Texture2D saveFeg = Game1.currentGameState.createTex2DFromFogOfWar(zone.ID, Color.Black);
                    DataManager.writeTexture(saveZonePath + "_fog", saveFeg);
                }
                if (zone.overworld)
                {
                    Texture2D saveInfo = Game1.currentGameState.createTex2DFromZoneInfo(ref zone);
                    DataManager.writeTexture(saveZonePath + "_info", saveInfo);
                }
            }
            else
            {
                // Save to SetPieces in the content folder provided we're not playing this
                // on someone else's computer!
                if (Directory.Exists("../../../Content/Data/ZoneData/"))
                    if (File.Exists("../../../" + saveZonePath + ".txt"))
                    {
                        // The copy three folders up is written only when that folder exists and
                        // already holds this zone's .txt. It uses ToString(false), so it never
                        // carries combat act timers, and it reuses the same terrain texture.
                        DataManager.writeFile("../../../" + saveZonePath, zone.ToString(false), true);
                        DataManager.writeTexture("../../../" + saveZonePath, tex);
                        if (zone.overworld)
                        {
                            Texture2D saveInfo=Game1.currentGameState.createTex2DFromZoneInfo(ref zone);
                            DataManager.writeTexture("../../../" + saveZonePath + "_info", saveInfo);
                        }
                        Tasker.addTask(new Task("debug_drawStrings,zoneSave,Zone also saved to project folder.,@0.5"));
                    }
                    else
                        Tasker.addTask(new Task("debug_drawStrings,zoneSave,Zone NOT saved to project folder!,@0.5"));

            }
            saveCombatActTimersOnZoneExit = false;
        }

        #region Fleetbattle Loading
        /// <summary>
        /// Starts a fleet battle against the fleet of targetID, with target2ID's fleet as an
        /// optional assist. The player's zone, tile, the initiated flag and every crew member's XP
        /// are stored as global variables first. If the enemy fleet has no flagship, the method
        /// returns after those steps and the screen blackening, without changing zone.
        /// </summary>
        public void enterFleetBattle(string targetID, string target2ID, bool playerInitiated = false)
        {
            Game1.currentGameState.setGlobalVar("playerPrevZone", z.ID);
            Game1.currentGameState.setGlobalVar("playerX", getPlayer(false).positionTC.X);
            Game1.currentGameState.setGlobalVar("playerY", getPlayer(false).positionTC.Y);
            Game1.currentGameState.setGlobalVar("playerInitiatedFleetBattle", playerInitiated);
            foreach (Actor a in FleetManager.I.getPlayerFleet().getAllCrew(false))
            {
                Game1.currentGameState.setGlobalVar(a.ID + "_xp", a.getActorValue(Data.actorClasses[a.actorClass].actorValueXP, false, false));
            }
            Camera.addFXtoQueue("blackenScreen");

            // Deleting the saved zFleetBattle data makes the battle zone load fresh rather than
            // from an earlier battle.
            DataManager.deleteSavedZoneData("current", "zFleetBattle");
            Actor flagship = FleetManager.I.getFleet(getActor(targetID, false, false)).getFlagship(true);
            if (flagship == null)
                return;
            // A new TileCoord is built from the flagship's tile. setupZone2 uses it to place the
            // gust item or to return a fled flagship.
            enemyFleetTC_beforeCombat = new TileCoord(flagship.positionTC);
            // enemyFleet is looked up again after loadTrueFleet runs. Entering the battle costs 1
            // favor with the enemy faction when that faction is in Data.factions.
            FleetManager.I.loadTrueFleet(FleetManager.I.getFleet(flagship));
            enemyFleet = FleetManager.I.getFleet(flagship);
            if (Data.factions.ContainsKey(enemyFleet.faction))
                Game1.currentGameState.modFavor(enemyFleet.faction, -1.0f);
            int labelNum = 1;
            // Enemy boats are labelled 1, 2, 3 and so on in fleet order, made hostile and
            // non-peaceful, and an idle_sm script is cleared. Each boat's saved per-boat boarding
            // zone (bz_ plus its ID) is deleted, so a later boarding falls back to the type or
            // default zone in getBoardingZoneID.
            foreach (Actor a in enemyFleet.getBoats())
            {
                a.combatLabel = labelNum.ToString();
                a.combatLabel_color = Globals.actor_combatLabel_enemyFleet;
                a.removeAVEffect("peaceful", false, "", false, false, "");
                a.hostile = true;
                if (a.ai_lua.script == "idle_sm")
                    a.ai_lua.gotoScript("");
                labelNum++;
                DataManager.deleteSavedZoneData("current", "bz_" + a.ID);
            }


            Actor flagship2 = getActor(target2ID, false, false);
            if (flagship2 != null)
            {
                assistFleetTC_beforeCombat = flagship2.positionTC;
                FleetManager.I.loadTrueFleet(FleetManager.I.getFleet(flagship2));
                assistFleet = FleetManager.I.getFleet(flagship2);
                labelNum = 1;
                // Assist labels restart at 1. Assist boats of the enemy flagship's faction turn
                // hostile and get the hostile assist color; the others keep their hostility and
                // get the friendly assist color.
                foreach (Actor a in assistFleet.getBoats())
                {
                    a.removeAVEffect("peaceful", false, "", false, false, "");
                    a.combatLabel = labelNum.ToString();
                    if (a.faction == flagship.faction)
                    {
                        a.combatLabel_color = Globals.actor_combatLabel_assistFleet_hostile;
                        a.hostile = true;
                    }
                    else
                        a.combatLabel_color = Globals.actor_combatLabel_assistFleet;
                    labelNum++;
                    DataManager.deleteSavedZoneData("current", "bz_" + a.ID);
                }
            }
            else
                assistFleet = null;
            if (enemyFleet.getCommodore(false) != null)
                Game1.currentGameState.setGlobalVar("commodoreEnemy", enemyFleet.getCommodore(false).ID);
            else
                Game1.currentGameState.setGlobalVar("commodoreEnemy", "");
            // The party is replaced by the player fleet's boats, labelled from 1, before the move
            // to zFleetBattle.
            Game1.currentGameState.clearParty(false);
            Game1.currentGameState.partyActors.AddRange(FleetManager.I.getPlayerFleet().getBoats());
            labelNum = 1;
            foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
            {
                a.removeAVEffect("peaceful", false, "", false, false, "");
                 a.combatLabel = labelNum.ToString();
                  a.combatLabel_color = Globals.actor_combatLabel_playerFleet;
                labelNum++;
            }
            I.moveToNewZone("zFleetBattle", TileCoord.NegativeOne);
            // Give the player time to listen to the ship halt and select a fleet befor attacking
            InputManager.I.delay_preventInteraction = Math.Max(0.1f, InputManager.I.delay_preventInteraction);

            // The follow-up to entering combat is scheduled through a UI timer named
            // enterFleetCombat_timer, carrying both target IDs.
            UI.UIManager.I.timer(0.01f, "enterFleetCombat_timer", targetID, -1f, target2ID, -1);
        }
        #endregion

        #region Boarding Zone Code
        /// <summary>
        /// Sends the party to a boarding zone for the target boat. The boarding time goes into the
        /// first effect of global trigger tBoardingZoneCombat, and the current zone's travel and
        /// combat songs are set to the current song; both happen before the checks. The method then
        /// returns unless both actors exist and both are boat types.
        /// </summary>
        public void moveToBoardingZone(string target, string caster, float boardingTime = 80f, float maxBoarders = 9f)
        {
            Actor boat = FleetManager.I.getActor(target);
            Actor player = FleetManager.I.getActor(caster);
            Data.globalTriggers["tBoardingZoneCombat"].triggerEffects[0].fValue = boardingTime;
            z.travelSong = SoundManager.I.currentSong;
            z.combatSong = SoundManager.I.currentSong;
            if (boat == null || player == null)
                return;
            if (!Data.actorTypes_array[boat.actorTypeIDnum].iAmABoat ||
                !Data.actorTypes_array[player.actorTypeIDnum].iAmABoat)
                return;

            boardActor_target = target;
            boardActor_caster = caster;
            // maxBoarders is truncated to an int, so 9.7 becomes 9.
            maxActorsBoarding = (int)maxBoarders;
            Game1.currentGameState.clearParty(false);
            string newZoneID = getBoardingZoneID(boat);
            // These flags are used after the move. setupZone2 calls setupBoardingZone when
            // enteringBoardingZone is set, and saveZone writes combat act timers once and then
            // clears saveCombatActTimersOnZoneExit.
            enteringBoardingZone = true;
            saveCombatActTimersOnZoneExit = true;
            boardingMode = true;
            moveToNewZone(newZoneID, new TileCoord(-99, 0), 90f, 7.5f);
        }

        /// <summary>
        /// If the player's current gamestate has a custom built boarding zone for the
        /// targeted boat (id - bz_"boat id") then we use that zone.
        /// Otherwise we check for a default boarding type-specific zone we've created to use.
        /// Otherwise we use the default boat boarding zone file.
        /// </summary>
        private string getBoardingZoneID(Actor boardTarget)
        {

            // Worked case for a boat with ID b7 of type sloop: bz_b7 in the current save is used
            // if it exists; otherwise bz_sloop if it is in zone data; otherwise bz_boat.
            string newZoneID = "bz_" + boardTarget.actorTypeID;
            if (!DataManager.checkIfZoneExistsInZoneData(newZoneID))
                newZoneID = "bz_boat";
            string tryLoadZone = "bz_" + boardTarget.ID;
            if (!DataManager.checkIfZoneExistsInCurrentData(tryLoadZone))
                tryLoadZone = newZoneID;
            return tryLoadZone;
        }

        #endregion

        #region Worldtime Change Code
        /// <summary>
        /// Stamps the world time at which oldZone was left in zV_wT, adding or overwriting its
        /// entry. It also resets the since-zone-change counter and the lastVisit global to 0.
        /// </summary>
        private void handleWorldTimeChangesOnLeavingZone(string oldZone)
        {
            Game1.currentGameState.worldTime_sinceZoneChange = 0f;
            if (Game1.currentGameState.zV_wT.ContainsKey(oldZone))
                Game1.currentGameState.zV_wT[oldZone] = Game1.currentGameState.worldTime;
            else
                Game1.currentGameState.zV_wT.Add(oldZone, Game1.currentGameState.worldTime);
            // Let's just add lastVisit to globalVariables
            Game1.currentGameState.setGlobalVar("lastVisit", 0f);
            
        }
        /// <summary>
        /// Uses the zone's stamp in zV_wT to find how much world time has passed, then restamps the
        /// zone with the current time at the end. A zone with no stamp gets first-visit setup from
        /// its location instead; zones with no location skip all location steps.
        /// </summary>
        private void handleWorldTimeChangesOnEnteringZone(string newZone)
        {
            Location loc = Game1.currentGameState.getLocation_byItsZone(newZone);

            if (Game1.currentGameState.zV_wT.ContainsKey(newZone))
            {
                // lastVisit holds the elapsed world time, and lastVisit_days holds its conversion
                // to days.
                float oldTime = Game1.currentGameState.worldTime - Game1.currentGameState.zV_wT[newZone];
                Game1.currentGameState.setGlobalVar("lastVisit", oldTime);
                Game1.currentGameState.setGlobalVar("lastVisit_days", Game1.currentGameState.convertWorldTimeToDays(oldTime, false));
                // A day passes after 24 worldTime units pass
                if (!z.overworld)
                {
                    // Each 24 units crossed fires one newDay reaction. With 5 left and 30 elapsed,
                    // the counter goes to -25, then -1 (newDay), then 23 (newDay), so two new
                    // days. Overworld zones skip this.
                    z.timeUntilNewDay -= oldTime;
                    while (z.timeUntilNewDay <= 0f)
                    {
                        z.timeUntilNewDay += 24f;
                        reactZoneWithElement(Element.newDay);
                    }


                }
                // handle worldTime based changes
                if(loc != null)
                {
                    loc.updateLocationForTimeSinceLastVisit(oldTime);
                }
            }
            else
            {
                // I'm just checking that we aren't loading the test setpiece room.
                if (loc != null)
                    loc.setupLocationForFirstVisit();
            }
            // Locations that use worldtime darkness override any darkness set earlier in
            // setupZone2, passing the location's port flag.
            if (loc != null)
                if (loc.useWorldtimeZoneDarkness)
                {
                    z.dark = true;
                    z.darknessColor = Game1.currentGameState.getOutdoorZoneDarknessColor(loc, loc.port);
                    Game1.camera.darknessColor = z.darknessColor;
                }
            // The zone is stamped on entry as well as on exit, so the next entry measures elapsed
            // time from whichever of the two happened last.
            if (Game1.currentGameState.zV_wT.ContainsKey(newZone))
                Game1.currentGameState.zV_wT[newZone] = Game1.currentGameState.worldTime;
            else
                Game1.currentGameState.zV_wT.Add(newZone, Game1.currentGameState.worldTime);
        }
        #endregion
    }
}
