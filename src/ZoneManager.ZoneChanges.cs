using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

using Tactics.UI;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        public void setupBoardingZone()
        {
            enteringBoardingZone = false; 
            string song = SoundManager.I.currentSong;
            z.travelSong = song; z.combatSong = song; //make sure we play that song too when loading that zone!

            Data.globalTriggers["tEnterBoardingZone"].executeTrigger(null);

            Actor target = FleetManager.I.getActor(boardActor_target);
            Actor caster = FleetManager.I.getActor(boardActor_caster);
            // The boarding map is loaded as a special zone next to the current map; addActors must
            // run with z pointing at it, so z is swapped and then restored before anything else
            // touches the current map.
            loadSpecialZone(getBoardingZoneID(caster));
            Zone prevZ = z;
            // loadSpecialZone appends to specialZones, so index 0 is the boarding zone only while
            // no other special zone is open; boardingSpecialZoneTimers also relies on index 0.
            z = specialZones[0].zone;
            addActors(caster.crew, true, ItemType.specialProperty.travel_pointB);
            z = prevZ;
            z.travelSong = song; z.combatSong = song;
            exitCombatMode(false, false); 

            foreach (Actor a in target.crew) if (getActor(a.ID, false) != null) removeActor(a.ID, true);
            foreach (Actor a in caster.crew) if (getActor(a.ID, false) != null) removeActor(a.ID, true); //remove all actors that are already within the zone already
            List<TileCoord> tcs = new List<TileCoord>();
            List<float> rots = new List<float>();
            // Travel points A1 to A10 are collected in order; a point that does not exist adds
            // nothing, so tcs may hold fewer than ten entries and the target crew loop stops at
            // tcs.Count.
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 1);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 2);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 3);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 4);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 5);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 6);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 7);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 8);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 9);
            I.getNearestItem(TileCoord.One, ref tcs, ref rots, 999, "", ItemType.specialProperty.travel_pointA, 10);

            List<TileCoord> tcs2 = new List<TileCoord>();
            List<float> rots2 = new List<float>();
            // Only as many B points as maxActorsBoarding allows are gathered, capped at ten;
            // tcs2[0] is read below, so the map needs at least a B1 point.
            I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 1); if (maxActorsBoarding > 1) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 2);
            if (maxActorsBoarding > 2) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 3);
            if (maxActorsBoarding > 3) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 4);
            if (maxActorsBoarding > 4) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 5);
            if (maxActorsBoarding > 5) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 6);
            if (maxActorsBoarding > 6) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 7);
            if (maxActorsBoarding > 7) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 8);
            if (maxActorsBoarding > 8) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 9);
            if (maxActorsBoarding > 9) I.getNearestItem(TileCoord.One, ref tcs2, ref rots2, 999, "", ItemType.specialProperty.travel_pointB, 10);


            int n = 0;
            foreach (Actor a in target.crew)
            {
                // Crew beyond the number of A points are never positioned or added to the zone.
                if (n >= tcs.Count) break;

                a.positionTC = tcs[n];
                a.facingRot = rots[n];

                if (!I.z.actors.ContainsKey(a.ID)) I.addActor(a, true);

                n += 1;
                // Every defender turns toward the first boarding point, where the attackers land.
                a.lookAt(tcs2[0].ToVector2(), true);
                bool hasMorale = target.getActorValue("morale") != 0f;
                
                if (!a.controllable)
                {
                    a.hostile = true;
                    // The -360 duration and the 80 value keep the morale effect on for the whole
                    // boarding; mutiny checks are expected to be off while boarding, or this would
                    // set one off.
                    if (hasMorale) a.applyAVEffect(new ActorValueEffect("","morale", target.getActiveEffect("morale").magnitude,80f), null, -360f); //Apply invisible, eternal 80 morale- this would normally trigger mutiny, except that we disabled mutinying while boarding
                }
            }
            foreach (Actor a in caster.crew)
            {
                bool hasMorale = caster.getActorValue("morale") != 0f;
                if (!a.controllable) if (hasMorale) a.applyAVEffect(new ActorValueEffect("", "morale", caster.getActiveEffect("morale").magnitude, 80f), null, -360f); //Apply invisible, eternal 80 morale- this would normally trigger mutiny, except that we disabled mutinying while boarding
            }

            //Add all controllable into the party, and give them back their identities
            foreach (Actor a in z.actors.Values)
            {
                if (a.controllable)
                {
                    // Controllable actors from both crews join the party; the first one becomes
                    // the player actor only when no player actor is set yet.
                    if (!Game1.currentGameState.partyActors.Contains(a)) Game1.currentGameState.partyActors.Add(a);
                    if (Game1.currentGameState.playerActorID == "") Game1.currentGameState.playerActorID = a.ID;
                }
            }

            boardingSpecialZoneTimers();
            
            setPartyFacingOnZoneLoad = -1f;
            InputManager.I.reassign_charStatsWindow();
            // The loaded template ID is replaced with one tied to this target ship, which is the
            // "bz_" + ID name that getItemsFromBoatZone later looks up.
            if (z.ID == "bz_" + target.actorTypeID || z.ID == "bz_boat") z.rename("bz_" + target.ID);

        }

        public void returnFromBoardingZone(string zoneToGoTo = "")
        {
            // Calling this outside boarding does nothing, so a second call after the state is
            // reset is harmless.
            if (!boardingMode) return;
            Actor target = FleetManager.I.getActor(boardActor_target);
            Actor caster = FleetManager.I.getActor(boardActor_caster);

            Camera.addFXtoQueue("blackenScreen", true, 0f);
            bool defeatedEnemyCrew = true;

            //Manage the enemy defeat/routed/victory logic
            foreach (Actor a in z.actors.Values) if (a.hostile) if (!a.incapacitated)  if (a.getActorValue(Data.avIndex_drowning) <= 0f) defeatedEnemyCrew = false; 

            //Clean up temp actors
            List<string> removeActorIDsAtEnd = new List<string>();
            // Actors with a remove timer are only gathered here because removing them would change
            // z.actors while it is being enumerated; they are removed after the XP award.
            foreach (Actor a in z.actors.Values) { a.react(Element.reload); if (a.getActorValue("removeTimer") > 0f) { removeActorIDsAtEnd.Add(a.ID); continue; } //not removed immediately because i'm in a foreach loop
                if (defeatedEnemyCrew) {
                    // When the enemy crew is beaten, drowning hostiles are forced to zero HP and
                    // incapacitated so they count as dead rather than rejoining as bodies.
                    if (a.hostile) { if (a.getActorValue(Data.avIndex_drowning) > 0f) { a.applyAVEffect("HP", -9999f,-2f); a.becomeIncapped(false, true); if (a != null) a.incapacitated = true; } } //if an enemy is dead, don't put him in the party as a corpse
                }
                if (a != null) a.removeAVEffect("", false, "drowning"); else Game1.debug_error("Actor that should be cured of drowning is null"); //Remove drowning anyway (if this was an empty vehicle)
            }

            //Prep XP gain
            int xpGainBase = XPtoAward;
            // The stored XP is cleared before use so the same amount is never awarded twice.
            XPtoAward = 0;
 
            // XP is only counted in combat mode, and givesXP is cleared so each defeated actor
            // pays out once.
            if (combatMode) foreach (Actor a in z.actors.Values)  { if (a.hostile &&  a.givesXP &&  a.incapacitated) { if (true) { xpGainBase += a.getHowMuchXPIAmWorth(); a.givesXP = false; } a.removeAVEffect("", false, "preserve"); } }
            float deadReturnTimer = 0f;
            party_awardXP(xpGainBase, ref deadReturnTimer, false, true);

            //Clean up the lingering actors I mentioned earlier
            foreach (string s in removeActorIDsAtEnd) removeActor(s);

            if (caster != null) { foreach (Actor a in caster.crew) { removeActor(a.ID, true, false); } //remove all actors that are already within the zone already
            } else Game1.debug_error("boardCaster is null");
            // Clearing the party stops hostile crew that joined during boarding from keeping party
            // slots.
            Game1.currentGameState.clearParty(false); //make sure that my hostile enemies don't waste party slots
            
            enteringBoardingZone = false;
            if (combatMode) exitCombatMode(false, false);
            // Game over stays blocked until the next map has loaded, since the party is empty
            // between these steps.
            cantGameOverUntilNewZoneLoaded = true;
            boardingMode = false; saveCombatActTimersOnZoneExit = false;
            z.clearAllNonItemActTimers(); //If there is any lingering temporary terrain timer, kill that too
            if (zoneToGoTo == "") zoneToGoTo = previousZone;
            // The zone change has to come before the stat refresh; the refresh afterwards
            // reapplies ground sign effects on the new map.
            moveToNewZone(zoneToGoTo, TileCoord.One, -1f, 0f, false, -1, -1, true); //move to new zone should go before refreshing stat mods, or problems occur (see below)
            if (caster != null) caster.refreshStatModifiers(true); else Game1.debug_error("boardCaster is null- can't refresh stat mods"); //This should happen after moveToNewZone, or else the signs on the ground won't be reapplied
            if (target != null) target.refreshStatModifiers(true); else Game1.debug_error("boardTarget is null- can't refresh stat mods");
        }
        /// <summary>
        /// Loads the saved boarding zone for ship b, takes every item out of it and drops the zone
        /// from specialZones; returns an empty list when no such zone was saved.
        /// </summary>
        List<Item> getItemsFromBoatZone(Actor b) //Gets called on death/surrender of a boarded ship- steals all items in the zone, no resistance.
        {
            string zoneName = "bz_" + b.ID;
            if (DataManager.checkIfZoneExistsInCurrentData(zoneName))
            {
                SpecialZone sZone = loadSpecialZone(zoneName);
                List<Item> toReturn = sZone.zone.removeAllItems(true);
                specialZones.Remove(sZone);
                return toReturn;
            }
            else return new List<Item>(); //If we're unable to drop anything, so sad
        }
        /// <summary>
        /// Places the boarding zone beside the current map and queues timed steps that slide it in,
        /// jump the crew across and then start combat.
        /// </summary>
        public void boardingSpecialZoneTimers()
        {
            //Size and position of special zone
            float targetX = Data.actorTypes[getActor(boardActor_target, true, false).actorTypeID].shipTileWidth / 2f - 0.5f;
            float casterX = Data.actorTypes[getActor(boardActor_caster, true, false).actorTypeID].shipTileWidth / 2f - 0.5f;

            TileCoord ctc = z.getCenter();
            TileCoord sctc = specialZones[0].zone.getCenter();
            // Example: map centre X 20, offsets 2 and 3 and special centre X 10 give finalX = 20 +
            // 2 + 3 - 10 = 15.
            float finalX = ctc.X + targetX+casterX - sctc.X ;
            float finalY = sctc.Y / 2 - 2;
            var pfTC = ctc - TileCoord.YOne;
            Game1.camera.setCameraTo(pfTC);
            Game1.camera.pointCameraAt(pfTC);
            // The camera is locked for 4 seconds so the boarding animation is not moved away from.
            Game1.camera.cameraCantBeChangedTimer = 4f;

            specialZones[0].speed = 0f;
            specialZones[0].easingMovement = false;
            specialZones[0].targetPosition = new Vector2(finalX + 5, finalY + 5);
            specialZones[0].targetPositionYoyo = -Vector2.One;
            // Setting the position equal to the target with speed 0 puts the zone there at once,
            // and the queued timers then move it.
            specialZones[0].position = specialZones[0].targetPosition;
            int i; List<Actor> boardingCrew = new List<Actor>();
            i = 0;

            // At most maxActorsBoarding crew board; they are shuffled so the order and spots are
            // random.
            foreach (Actor b in getActor(boardActor_caster, true, false).crew) { if (i >= maxActorsBoarding) { break; } boardingCrew.Add(b); i += 1; }
            ListHelper.shuffleList(boardingCrew);

            List<TileCoordAndRot> tcrs = getTravelPointSet(ItemType.specialProperty.travel_pointB, z);
            i = 0; float totalBoardDelay = 1f; float boardTimePerActor = 0.2f;
            foreach (Actor a in boardingCrew)
            {
                if (a.incapacitated) continue;
                // The boarders land on the boarded ship's B points, facing as each point does;
                // tcrs is indexed by i, so the zone needs as many B travel points as crew that
                // board; incapacitated crew skip without moving i forward.
                a.positionTC = tcrs[i];
                // Each boarder starts 0.2 seconds after the one before; with three boarders the
                // delays are 1.0, 1.2 and 1.4 and totalBoardDelay ends at 1.6.
                if (i < maxActorsBoarding) { UIManager.I.timer(totalBoardDelay, "addBoarder", a.ID, (float)i);
                    UIManager.I.timer(totalBoardDelay + 0.05f, "facingRot",a.ID, -1f, "", 90f);
                    // Going invisible just before the jump hides the switch to the new position.
                    UIManager.I.timer(totalBoardDelay - 0.05f, "invisibleTimer", a.ID, 0.15f);
                    UIManager.I.timer(totalBoardDelay, "animate", a.ID, -1f, "boarder_jump");
                    UIManager.I.timer(totalBoardDelay+1.3f, "facingRot", a.ID, -1f, "", I.getNearestItem(I.z.getCenter(), 999, "", ItemType.getTravelPoint(i,1)).rot);
                    a.facingRot = 270f; totalBoardDelay += boardTimePerActor;
                
                }
                i += 1;
            }
            

            // These timers make up the approach path: speed and target change at fixed times so
            // the ship closes in, bumps and moves off.
            UIManager.I.timer(0.2f, "specialZoneSpeed", "", 22f);
            UIManager.I.timer(0.2f, "specialZoneTargetPosX", "", finalX + 2f);
            UIManager.I.timer(0.2f, "specialZoneTargetPosY", "", finalY - 10);

            UIManager.I.timer(0.8f, "specialZoneSpeed", "", 24f);
            UIManager.I.timer(0.8f, "specialZoneTargetPosX", "", finalX + 1f);
            UIManager.I.timer(0.8f, "specialZoneTargetPosY", "", finalY - 10);

            UIManager.I.timer(0.85f, "specialZoneSpeed", "", 33f);
            UIManager.I.timer(0.85f, "specialZoneTargetPosX", "", finalX + 2.2f);
            UIManager.I.timer(0.85f, "specialZoneTargetPosY", "", finalY - 10);
            // The shake plays only when both ship types allow it.
            if (Data.actorTypes[getActor(boardActor_caster, true, false).actorTypeID].boardingAnimationShake && Data.actorTypes[getActor(boardActor_target, true, false).actorTypeID].boardingAnimationShake) UIManager.I.timer(0.87f, "fx", "fx_shake_boarding");

            //a quick bump back and forth
            UIManager.I.timer(0.95f, "specialZoneSpeed", "", 22f);
            UIManager.I.timer(0.95f, "specialZoneTargetPosX", "", finalX + 2.3f);
            UIManager.I.timer(0.95f, "specialZoneTargetPosY", "", finalY - 14);

            UIManager.I.timer(1.1f, "specialZoneSpeed", "", 3f);
            UIManager.I.timer(1.1f, "specialZoneTargetPosX", "", finalX + 2.6f);
            UIManager.I.timer(1.1f, "specialZoneTargetPosY", "", finalY - 30);

            UIManager.I.timer(1.2f, "specialZoneSpeed", "", 11f);
            UIManager.I.timer(1.2f, "specialZoneTargetPosX", "", finalX + 3f);
            UIManager.I.timer(1.2f, "specialZoneTargetPosY", "", finalY - 30);

            UIManager.I.timer(1.8f, "specialZoneSpeed", "", 11f);
            UIManager.I.timer(1.8f, "specialZoneTargetPosX", "", finalX + 5f);
            UIManager.I.timer(1.8f, "specialZoneTargetPosY", "", finalY - 30);

            UIManager.I.timer(2.7f, "specialZoneSpeed", "", 12f);
            UIManager.I.timer(2.7f, "specialZoneTargetPosX", "", finalX + 7f);
            UIManager.I.timer(2.7f, "specialZoneTargetPosY", "", finalY - 40);

            UIManager.I.timer(3.6f, "specialZoneSpeed", "", 14f);
            UIManager.I.timer(3.6f, "specialZoneTargetPosX", "", finalX + 7f);
            UIManager.I.timer(3.6f, "specialZoneTargetPosY", "", finalY - 70);

            UIManager.I.timer(4f, "specialZoneSpeed", "", 16f);
            UIManager.I.timer(4f, "specialZoneTargetPosX", "", finalX + 8f);
            UIManager.I.timer(4f, "specialZoneTargetPosY", "", finalY - 120);

            // Combat starts three seconds after the last boarder has been queued.
            UIManager.I.timer(totalBoardDelay+3f, "trigger", "tBoardingZoneCombat");
            // Input and actions stay blocked half a second past combat start; Math.Max keeps any
            // longer block already in place.
            InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, totalBoardDelay + 3.5f); delayUntilNextAction = Math.Max(InputManager.I.delay_preventInteraction, totalBoardDelay + 3.5f);
        }

        //Called when exiting a zone, namely doors, but this is also used in the the triggers file for scripting scene changes
        //Extra Notes: ~~~below~~~\\
        //This is where the story-advancing history trigger should be triggered, incase we are going to a new story-advancing zone to ensure that it's in the zone
        public void moveToNewZone(string newZoneName, TileCoord newPlayerTC, float newPlayerRot = -1, float fadeSpeed = 0, bool setReturnPath = false, int setReturnX = -1, int setReturnY = -1, bool showLoadingIcon = true)
        {
            // Any negative fadeSpeed leaves the special zones in place.
            if (fadeSpeed >= 0) clearSpecialZones("grabZone"); //Go to the fade-out-special-zones update section for more information

            // previousZone is read by returnFromBoardingZone when it is given no destination.
            previousZone = z.ID;

            //Prevent lunge attacks from "carrying" through a new scene
            foreach (Actor a in Game1.currentGameState.partyActors) { a.movement = Vector2.Zero; a.movementInputs = Vector2.Zero; a.state.busyTimer = Math.Min(a.state.busyTimer, 0); a.animateIdle();  a.intangible = false; a.tempMovementSpeed = 0f; }

            setReturnPathASAP = setReturnPath;
            // An explicit return X/Y takes priority; otherwise the return tile is the tile next to
            // an edge entry point, or NegativeOne when the entry is not on the X=0/1 or Y=0/1
            // lines.
            if (setReturnPath) { if (!(setReturnX == -1)) { returnPathTC = new TileCoord(setReturnX, setReturnY); }
                //Returns the coordinate immediately west, east, or north of the newPlayerTC (out of the 4 only one can be true)
                else if (newPlayerTC != TileCoord.NegativeOne) { if (newPlayerTC.X == 0) returnPathTC = new TileCoord(1, newPlayerTC.Y); else if (newPlayerTC.X == 1) returnPathTC = new TileCoord(0, newPlayerTC.Y); else if (newPlayerTC.Y == 0) returnPathTC = new TileCoord(newPlayerTC.X, 1); else if (newPlayerTC.Y == 1) returnPathTC = new TileCoord(newPlayerTC.X, 0); else returnPathTC = TileCoord.NegativeOne; }
                // The return facing is the opposite of the arrival facing; example: 90 gives 270.
                // With the default -1 it gives 179.
                returnPathFacing = (newPlayerRot + 180f) % 360f;
                //Parties marching off the side of the screen should face upwards
                if (!(setReturnX == -1)) returnPathFacing = 90f;
            }
            setPartyFacingOnZoneLoad = newPlayerRot;

            aboutToChangeZones = true; //Make sure that any KSes that still have a single frame to tick do nothing


            //Take all (uncontrolled) mounts and mounted actors out of the zone and store them for loading in LoadNewZone(). This is because, for some reason, these actors tend to run off idle right before being placed in the party
            mounts.Clear(); 
            // Mounts ridden by party members but not in the party are taken out and kept in
            // mounts; a rider whose mount cannot be found has the link cleared.
            foreach (Actor a in Game1.currentGameState.partyActors)
            { if (a.mountedOn != "") { if (!Game1.currentGameState.partyContains(a.mountedOn)) if (getActor(a.mountedOn, false) != null)  { mounts.Add(a.ID, getActor(a.mountedOn, false)); removeActor(a.mountedOn); }
                else a.mountedOn = "";
                }
            }

                //Don't attempt to put a character plainly dead or totally drained of ap/hp into the zone ever
            if (Game1.currentGameState.playerActorID != "") if (getActor(Game1.currentGameState.playerActorID, false).incapacitated) { foreach (Actor a in Game1.currentGameState.partyActors) if (!a.incapacitated) { InputManager.I.changePlayerActor(a.ID, true); break; } }
            InputManager.I.refresh_party_charSelectWindow();
            // Weather is cleared on each zone change; otherwise it would carry over to every later
            // zone.
            Game1.currentGameState.setWeather(WeatherType.none); //reset weather, weather must be re-set every time we enter a new zone, otherwise the weather will apply globally to any new zone
            
            addWeatherFX();
            foreach (Actor a in Game1.currentGameState.partyActors_barracks) { Actor iPut = getActor(a.ID, false); if (a != null) { iPut = a; } }

            //This is the part where we determine if we're going to save the old zone into memory or not

            //Currently we only will save all visited overworld & special maps- but never building or town maps.
            //We could increase the skip-loading factor of this check by keeping /all/ map zones in memory rather than just overworld ones, but this would increase memory usage
            if (z != null) { bool savePrevious = false; if (z.overworld || newZoneName == "eral") { savePrevious = true;
                    // A zone already held in memory is not added again, so the same zone never
                    // takes two cache slots.
                    foreach (Zone zo in extraZonesInMemory) if (zo.ID == z.ID) savePrevious = false; } //don't save a duplicate copy of a previously saved zone (for example, between overworld and eral)
                if (savePrevious) extraZonesInMemory.Add(z);
                if (extraZonesInMemory.Count > 2)
                { int n = -1; for (int i = 0; i < extraZonesInMemory.Count; i++) if (extraZonesInMemory[i].ID != "eral") n = i;
                    extraZonesInMemory.RemoveAt(n);
                }
            }
            Game1.beginLoadingNewZone(newZoneName, newPlayerTC);
            // A fadeSpeed of zero or less uses the 2.5 default.
            if (fadeSpeed > 0) Game1.loading_fadeSpeed = fadeSpeed; else Game1.loading_fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED;
            Game1.loading_showIcon = showLoadingIcon;
        }
        //Loads special zone from memory if memory exists, or from disk otherwise. If this zone is connected/loaded to an NPC, the actor will not be loaded onto the zone here!
        public SpecialZone loadSpecialZone(string zoneName, bool removeFromMemoryIfLoadedFromMemory = true)
        {
            // Lookup order: a copy in memory, then the current save folder, then mod folders
            // (local before Steam), then base zone data, then SetPieces; null when none exist.
            string filepath = "Content/SystemSaves/current/" + zoneName; bool path_exists = true;
            // Any open special zone with this name is dropped first, so two copies never exist.
            if (getSpecialZone(zoneName) != null) specialZones.Remove(getSpecialZone(zoneName));
            for (int i = 0; i < extraZonesInMemory.Count; i++) if (extraZonesInMemory[i].ID == zoneName)
                { SpecialZone memZone = new SpecialZone(extraZonesInMemory[i]); memZone.shouldFlicker = false; memZone.flicker = false; memZone.scale = 1f; memZone.targetScale = 1f;
                    specialZones.Add(memZone);
                    // By default a zone loaded from memory leaves the memory cache.
                    if (removeFromMemoryIfLoadedFromMemory) extraZonesInMemory.RemoveAt(i);
                    return memZone; }
            if (!File.Exists(filepath+".txt")) { filepath = "Content/Data/ZoneData/" + zoneName;
            List<string> excludeMods = DataManager.getExcludeMods(); bool found = false;
            List<string> includeMods = DataManager.getFilesInPath(Data.filepath_ModData, ".txt", true, true, "", excludeMods);
            if (includeMods.Contains(zoneName)) { found = true; filepath = DataManager.getFilePath(zoneName + ".txt", Data.filepath_ModData); filepath = filepath.Replace(".txt", ""); }
            else { includeMods = DataManager.getFilesInPath(Data.filepath_ModData_Steam, ".txt", true, true, "", excludeMods);
                    if (includeMods.Contains(zoneName))  { found = true; filepath = DataManager.getFilePath(zoneName + ".txt", Data.filepath_ModData_Steam); filepath = filepath.Replace(".txt", ""); }
                }
            if (!found) { if (!File.Exists(filepath + ".txt")) filepath = "Content/Data/ZoneData/SetPieces/" + zoneName; //in case we are looking for a zone in the setpieces folder and not a cave folder, for example
                    if (!File.Exists(filepath + ".txt")) path_exists = false;
                }
                // Set for anything not found in the current save, which includes mod zones.
                firstTimeEnteringThisZone = true; }
            if (!path_exists) return null;


            string zoneFilepath = filepath;
            // settingUpSpecialZone is set while the file loads and is reset at the end, so code
            // run during the load can tell which special zone is being built.
            settingUpSpecialZone = zoneName;

            SpecialZone sZone = addSpecialZone(new Zone(zoneName, 1, 1, "c_dirt1")); sZone.shouldFlicker = false; sZone.flicker = false; sZone.scale = 1f; sZone.targetScale = 1f;
            setupZone(zoneFilepath, ref sZone.zone, zoneName, true);
            
            sZone.zone.ID = zoneName;
            DataManager.loadTextFile(zoneFilepath); //Loads zone, following data instructions in the text file, e.g: this zone also has these9 artifacts, these NPC crew and their inventories
            refreshAllZoneTileSpriteIDs(ref sZone.zone, false);
            refreshAllActor_mountedForceAnims(ref sZone.zone);
            settingUpSpecialZone = "";
            return sZone;
        }

        //sets merges another zone's tile terrain information & item information in a specified range to the current zone (by default, the whole zone)
        //NOTE: IMPORTANT! This will clear all tile data in the current zone from topLeft to btmRight automatically. THIS ALSO APPLIES TO ITEMS, which might exist even if the destination zone has no terrain
        //UPDATE: now only has an optional parameter that erases the terrain it's merging to but doesn't clear prior items
        //NOTE: This doesn't merge decorations, because reconstructing the decor layer in the special zone is easier
        public void mergeSpecialZone(SpecialZone specialZone, TileCoord topLeft, TileCoord btmRight, bool destroyPreviousItems = false, bool mergeSpecialZoneOntoCurrentZone = true, bool includeTriggers = false, bool mergeAllReflectiveTerrain = false, bool overwriteAllTerrainExcept_bgNothing = false)
        {
            // Positions are rounded because items and tiles only take whole tile offsets; tcM
            // below adds this position to tile indices.
            specialZone.position.X = (float)Math.Round(specialZone.position.X); specialZone.position.Y = (float)Math.Round(specialZone.position.Y); //HAVE to remove floating points, because I have zero effective way of unremoving floating points on items at all, times two because It's best to never have twice as many floating points as need be
            Vector2 position = specialZone.position;Zone fromZone = specialZone.zone; Zone toZone = z;
            if (!mergeSpecialZoneOntoCurrentZone) { fromZone = z; toZone = specialZone.zone; }

            // A bottom right of TileCoord.Zero means the whole special zone.
            if (btmRight == TileCoord.Zero) btmRight = new TileCoord(specialZone.zone.sizeX - 1, specialZone.zone.sizeY - 1);
    
            for (int x = topLeft.X; x <= btmRight.X; x++)  { for (int y = topLeft.Y; y <= btmRight.Y; y++) {  //from the special zone to the merging zone
                    TileCoord tcM = new TileCoord(x + position.X, y + position.Y);  TileCoord tcS = new TileCoord(x, y);
                    // The tile copied from: the special zone's own tile, or the shifted tile of
                    // the current zone when copying the other way.
                    TileCoord tcF = mergeSpecialZoneOntoCurrentZone ? tcS : tcM;
                    // Target tiles outside the map are skipped.
                    if (checkForZoneBounds(ref tcM)) continue;


                    //Save terrain type onto this new zone UNLESS the equivalent tile in the special zone (or current zone and vice versa if mergeSpecialZoneOntoCurrentZone==false) is non-opaque, e.g: "bgNothing"
                    bool mergeOntoTile = false;
                    // Opaque, non-reflective terrain is copied; see-through terrain such as
                    // "bgNothing" leaves the tile below as it is.
                    if (!(!Data.terrainTypes[fromZone.tiles[tcF.X, tcF.Y].terrainTypeID].transparent && !Data.terrainTypes[fromZone.tiles[tcF.X, tcF.Y].terrainTypeID].showBackground) || Data.terrainTypes[fromZone.tiles[tcF.X, tcF.Y].terrainTypeID].reflective) mergeOntoTile = true;//if it's non-opaque
                    // With mergeAllReflectiveTerrain, reflective tiles are copied as well.
                    if (mergeAllReflectiveTerrain) if (Data.terrainTypes[fromZone.tiles[tcF.X, tcF.Y].terrainTypeID].reflective) mergeOntoTile = false; //if it's reflective and we're merging all reflective terrain, definitely merge onto it
                    // This setting copies every tile except "bgNothing".
                    if (overwriteAllTerrainExcept_bgNothing) if (fromZone.tiles[tcF.X, tcF.Y].terrainTypeID != "bgNothing") mergeOntoTile = false; 
                    if (!mergeOntoTile)
                    {
                        if (mergeSpecialZoneOntoCurrentZone) changeTileToNewTerrainType(tcM.X, tcM.Y, toZone, fromZone.tiles[x, y].terrainTypeID, false, false);
                        else { toZone.getTileAt(tcS).terrainTypeID = fromZone.tiles[tcM.X, tcM.Y].terrainTypeID; }
                    }

                    if (!mergeOntoTile & destroyPreviousItems)//Clear all previous items if we're destroying previous items
                    {
                        if (mergeSpecialZoneOntoCurrentZone) removeItems(tcM);
                        else { if (!toZone.checkForZoneBounds(tcS)) toZone.tiles[tcS.X, tcS.Y].clearItems(); }
                    }

                    //Add all items on that tile to the zone. Duplicate them first to avoid memory reference conflicts.
                    List<Item> its = new List<Item>();
                    if (mergeSpecialZoneOntoCurrentZone) { foreach (Item i in fromZone.tiles[x,y].items) { its.Add(new Item(i)); }
                        // Items are copied so the two zones never share Item objects; their stored
                        // coordinates are shifted by the same offset as the tiles.
                        foreach (Item i in its) if (i.specialInfoTC != null) i.specialInfoTC = i.specialInfoTC + position;
                        addItems(its, tcM);
                    }
                    else { foreach (Item i in fromZone.tiles[tcM.X,tcM.Y].items) { its.Add(new Item(i)); }
                        toZone.getTileAt(tcS).addItems(its); }
                }
            }

            // Shadow hulls are rebuilt because terrain may have changed.
            reconstructKryptonShadowHulls();

            //Special: add the trigger history states of included triggers
            if (includeTriggers)
            { foreach (Trigger t in fromZone.triggers)
                {
                    // Trigger areas are moved in place, so the Trigger objects from fromZone are
                    // changed and then shared with toZone.
                    foreach (TileCoord tc in t.topLeft) { tc.X += (int)specialZone.position.X; tc.Y += (int)specialZone.position.Y; } //make sure we add triggers exactly where we're supposed to
                    foreach (TileCoord tc in t.btmRight) { tc.X += (int)specialZone.position.X; tc.Y += (int)specialZone.position.Y; }
                    
                    // Triggers get a new number so they do not clash with existing ones.
                    t.numID = toZone.getUnusedTriggerNum();
                    toZone.triggers.Add(t);
                }
            }

            //Now, add all actors within the bounds of the going-to-disappear-generated-special-zone onto the current zone
            if (mergeSpecialZoneOntoCurrentZone)
            {
                List<Actor> addedActors = new List<Actor>(); List<Actor> riderActors = new List<Actor>(); List<Actor> mountActors = new List<Actor>();
                foreach (Actor a in fromZone.actors.Values) {
                    // The mount link is saved before IDs may change; line 421 restores it using
                    // the final IDs.
                    if (a.positionTC.isWithin(topLeft, btmRight)) { if (a.mountedBy != "") { riderActors.Add(a); mountActors.Add(fromZone.actors[a.mountedBy]); }
                        a.position += position; if (toZone.actors.ContainsKey(a.ID)) a.ID = getUnusedActorID(a.ID); //this actor might already exist in the zone we're moving to- so give it a unique ID
                        if (!addedActors.Contains(a)) addedActors.Add(a);
                    }
                }
                for (int i = 0; i < riderActors.Count; i++) { riderActors[i].mountedBy = mountActors[i].ID; mountActors[i].mountedOn = riderActors[i].ID; }
                foreach (Actor a in addedActors) addActor(a, false);
            }
            else { 
                //Code for merging a special zone onto the current zone would go here, however I haven't needed this yet so I am leaving it out. This should be exactly the same EXCEPT you have to add instead of remove items, which might be an adjustment i'm unprepared to make
            }

            // When merging onto the current map the special zone is discarded; otherwise only the
            // special zone is refreshed.
            if (mergeSpecialZoneOntoCurrentZone) specialZones.Remove(specialZone); //don't do this for the special zone / full zone , e.g: the new zone recieves the items, not the other way around, so don't refresh the inappropiate one/other one
            else refreshAllZoneTileSpriteIDs(ref toZone, false); //refresh my own zone with its newly aquired terrain and items
        }

        //Creates a new procedural zone, saves it to disk, and has the option to not immediately go there.
        public void createProceduralZone(string newZoneName, string levelData, string exitN = "", string exitS = "", string exitE = "", string exitW = "", bool noCenterPiece = false, string mandatoryCenterPiece = "", string mandatorySetPiece = "", bool startingZone = false, string locIDOverride = "")
        {
            // A stale done flag would keep triggers from running in the recreated zone.
            if (Game1.currentGameState.triggersFlaggedAsDone.ContainsKey(newZoneName)) Game1.currentGameState.triggersFlaggedAsDone.Remove(newZoneName); //necessary for re-creating generic procedural landmarks, need to make sure triggers flagged as done are not preserving old triggers
            
            if (startingZone) Game1.currentGameState.setGlobalVar("lastProcZoneEntry", newZoneName);

            string levelDataToUse = levelData;
			if (!startingZone)
			{
				// A variant is picked from the other level data list using the dead-end chance
				// when only one exit exists, or the normal chance otherwise; the first roll that
				// passes is used.
				for (int i = 0; i < Data.levelData[levelData].otherLevelData.Count; i++)
				{
                    if (Zone.isThereOnlyOneExit(exitN,exitS,exitE,exitW))
                    {
                        if (Game1.random.NextDouble() < Data.levelData[levelData].otherLevelData_chance_deadEnd[i])
                        {
                            levelDataToUse = Data.levelData[levelData].otherLevelData[i]; break;
                        }
                    }
					else if (Game1.random.NextDouble() < Data.levelData[levelData].otherLevelData_chance[i])
					{
						levelDataToUse = Data.levelData[levelData].otherLevelData[i]; break;
					}
				}
            }
            // Level data that does not allow mandatory pieces falls back to the base level data
            // whenever one is requested.
            if (mandatoryCenterPiece != "" || mandatorySetPiece != "") if (Data.levelData[levelDataToUse].cannotHaveMandatorySetOrCenterPieces) levelDataToUse = levelData; //If a level data file is marked as blacklisting mandatory pieces, fall back onto the base level data type, e.g: don't ever spawn a town zone with the setpiece "ferry" forcibly

            Zone newZone = new Zone(newZoneName, levelDataToUse, exitN, exitS, exitE, exitW, noCenterPiece,mandatoryCenterPiece, mandatorySetPiece); newZone.locID = locIDOverride;

            string filepath = "Content/SystemSaves/current/" + newZoneName;
            // The zone is only written to the save folder; going there is left to the caller.
            DataManager.writeFile(filepath, newZone.ToString(), true);
            DataManager.writeTexture(filepath, newZone.ToTexture2D()); //While definitely the most infrequent of operations, this is the single most costly operation in the game (although most of the cost is from writing the file to disk, not generating it in the first place)
        }
    }
}
