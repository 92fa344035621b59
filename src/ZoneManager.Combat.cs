/*
 * Runs combat in a zone: it sets up the battlefield, hands out turn timers, ends combat, and
 * advances the act-timer timeline. setupCombatLimits gets a rectangle from getCombatLimits, or a
 * radius ring when there is none, and writes it into the camera's zone tile limits. It places
 * blocker items along that border and pulls party members back inside. addActorsToCombat reuses
 * those limits to decide which zone actors get an ActTimer in z.actTimers, through the recursive
 * addActorToCombat. advanceToNextTimer ticks that shared list and passes ready entries to
 * executeActTimer, which reacts items, starts actor turns or casts actions, then resets or removes
 * the timer. exitCombatMode resets the limits, settles XP, fleet and flee results, and clears the
 * non-item timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Tactics.UI;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;


namespace Tactics 
{
    public sealed partial class ZoneManager
    {
        #region ---------- combat



        /// <summary>
        /// Gets limits of combat according to center and battlefieldRadius.
        /// If limits were barred off by blocking items within large zone (since 999 is limit), break down limits and so on.
        /// </summary>
        /// <param name="centerTC"></param>
        /// <param name="battlefieldRadius"></param>
        private void setupCombatLimits(TileCoord centerTC, int battlefieldRadius)
        {
            bool camLimitsMarkedOff = true;
            // Gates the repositioning loop at the end; it is set only once some party actor is
            // confirmed to be inside the new limits.
            bool playerTrappedInCamLimits = false;
            // Negative999 is the "no party actor found inside" marker. Once set, it is the anchor
            // tile that stragglers are moved toward.
            TileCoord playerTC = TileCoord.Negative999;

            // Both corners start at Negative999. If getCombatLimits leaves them unchanged, the X
            // >= 0 test below fails and the radius-based branch runs instead.
            TileCoord topLeft = TileCoord.Negative999;
            TileCoord btmRight = TileCoord.Negative999;

            // The corners come back through the ref parameters.
            getCombatLimits(centerTC, battlefieldRadius, ref topLeft, ref btmRight);

            // A negative X on either corner means no rectangle was produced, so the else branch
            // builds a ring from battlefieldRadius instead.
            if (topLeft.X >= 0 && btmRight.X >= 0) //camera limits exist -- create barriers
            {
                Game1.camera.zoneTileLimit_topLeft = topLeft;
                Game1.camera.zoneTileLimit_btmRight = btmRight;

                //find player
                foreach (Actor a in Game1.currentGameState.partyActors)
                {
                    // The first party actor found inside the box supplies playerTC, so the order
                    // of partyActors decides the anchor.
                    if (a.positionTC.isWithin(Game1.camera.zoneTileLimit_topLeft, Game1.camera.zoneTileLimit_btmRight))
                    {
                        playerTC = a.positionTC;
                        break;
                    }
                }

                //player NOT within camera limits
                if (playerTC == TileCoord.Negative999)
                {
                    // With no party member inside, the limits go back to NegativeOne and no
                    // barrier is built. NegativeOne is the "no limits" value that
                    // addActorsToCombat detects with its X < 0 test.
                    Game1.camera.zoneTileLimit_topLeft = TileCoord.NegativeOne;
                    Game1.camera.zoneTileLimit_btmRight = TileCoord.NegativeOne;
                    return;
                }

                // Set only after a party actor is found inside, so the final loop always has a
                // valid playerTC to move stragglers toward.
                playerTrappedInCamLimits = true;

                // Derives the other two corners. For example, topLeft (10,5) and btmRight (20,15)
                // give topRight (20,5) and btmLeft (10,15).
                TileCoord topRight = new TileCoord(btmRight.X,topLeft.Y);
                TileCoord btmLeft = new TileCoord(topLeft.X,btmRight.Y);

                //erect barrier
                addItem(new Item("combatBlocker_corner", -1, 0), topLeft, true);
                // Corner rotations go 0, 90, 180, 270 clockwise from the top-left. Each edge below
                // uses the rotation of the corner that starts it.
                addItem(new Item("combatBlocker_corner", -1, 90), topRight, true);
                addItem(new Item("combatBlocker_corner", -1, 180), btmRight, true);
                addItem(new Item("combatBlocker_corner", -1, 270), btmLeft, true);

                // In the example, xx runs 10..19, putting top-edge blockers on row 5 and
                // bottom-edge blockers on row 15. The start tile is the corner's own tile, so it
                // gets both a corner and an edge item.
                for (int xx = topLeft.X; xx < topRight.X; xx++)
                {
                    addItem(new Item("combatBlocker", -1, 0), new TileCoord(xx,topLeft.Y), true);
                    addItem(new Item("combatBlocker", -1, 180), new TileCoord(xx, btmLeft.Y), true);
                }
                // In the example, yy runs 5..14, putting left-edge blockers (rot 270) on column 10
                // and right-edge blockers (rot 90) on column 20.
                for (int yy = topLeft.Y; yy < btmLeft.Y; yy++)
                {
                    addItem(new Item("combatBlocker", -1, 270), new TileCoord(topLeft.X, yy), true);
                    addItem(new Item("combatBlocker", -1, 90), new TileCoord(topRight.X, yy), true);
                }
            }
            else
            {
                // The ring is built only when the zone is wider or taller than the battlefield
                // diameter. A zone that already fits gets no limits, and playerTrappedInCamLimits
                // stays false, so nobody is moved.
                if (z.sizeX > battlefieldRadius * 2 || z.sizeY > battlefieldRadius * 2)
                {
                    // The limits form a square of side 2*radius+3 around the center. For example,
                    // center (50,50) with radius 6 gives (43,43) to (57,57).
                    Game1.camera.zoneTileLimit_topLeft = centerTC + TileCoord.One * (-battlefieldRadius - 1);
                    Game1.camera.zoneTileLimit_btmRight = centerTC + TileCoord.One * (battlefieldRadius + 1);

                    //player NOT within camera limits
                    if (!getPlayer(false).positionTC.isWithin(Game1.camera.zoneTileLimit_topLeft, Game1.camera.zoneTileLimit_btmRight))
                    {
                        Game1.camera.zoneTileLimit_topLeft = TileCoord.NegativeOne;
                        Game1.camera.zoneTileLimit_btmRight = TileCoord.NegativeOne;
                        return;
                    }

                    // Unlike the rectangle branch, the anchor here is always the controlled
                    // player's tile.
                    playerTC = getPlayer(false).positionTC;
                    playerTrappedInCamLimits = true;

                    // This rewrites the shared "combatRadius" AoE definition in Data on every
                    // call, so the tile query below reaches radius+1.5 from the center.
                    Data.AoE["combatRadius"].minRange = 0;
                    Data.AoE["combatRadius"].maxRange = battlefieldRadius + 1.5f;

                    // This returns every tile within the AoE; the distance filter below narrows it
                    // down to the outer band.
                    List<TileCoord> tilesToBarrier = getTilesInAoE(Data.AoE["combatRadius"], centerTC, -360, -1f);

                    foreach (TileCoord tc in tilesToBarrier)
                    {
                        // Keeps only the band between radius+0.5 and radius+1.5. With radius 6,
                        // that is AoE-style distances above 6.5 up to 7.5.
                        if (tc.distanceInTilesAoEStyle(centerTC) > battlefieldRadius + 0.5f)
                        {
                            // Starts with rotation -1; the branches below overwrite it according
                            // to which side of the center the tile lies on.
                            Item combatBlocker = new Item("combatBlocker", -1, -1);

                            // A tile whose distanceInTiles equals (radius+1)*2 (14 for radius 6)
                            // is treated as a corner. Its quadrant relative to the center then
                            // picks a rotation, following the same clockwise order as the
                            // rectangle branch.
                            if (tc.distanceInTiles(centerTC) == (battlefieldRadius + 1) * 2)
                            {
                                combatBlocker = new Item("combatBlocker_corner", -1, 0);

                                if (tc.X <= centerTC.X - battlefieldRadius && tc.Y <= centerTC.Y - battlefieldRadius) //topleft
                                    combatBlocker.rot = 0;
                                else if (tc.X >= centerTC.X + battlefieldRadius && tc.Y <= centerTC.Y - battlefieldRadius) //topright
                                    combatBlocker.rot = 90;
                                else if (tc.X >= centerTC.X + battlefieldRadius && tc.Y >= centerTC.Y + battlefieldRadius) //btmright
                                    combatBlocker.rot = 180;
                                else
                                    combatBlocker.rot = 270;
                            }
                            else
                            {
                                // The west side is tested first, for rows within the radius of the
                                // center on its left. The remaining tiles fall through to the
                                // north, east and south tests, in that order.
                                if (Math.Abs(tc.Y - centerTC.Y) <= battlefieldRadius && tc.X < centerTC.X)
                                    combatBlocker.rot = 270;
                                else if (tc.Y < centerTC.Y - battlefieldRadius)
                                    combatBlocker.rot = 0;
                                else if (tc.X > centerTC.X + battlefieldRadius)
                                    combatBlocker.rot = 90;
                                else if (tc.Y > centerTC.Y + battlefieldRadius)
                                    combatBlocker.rot = 180;
                            }
                            // Blockers are added with the same final flag as in the rectangle
                            // branch.
                            addItem(combatBlocker, tc, true);
                        }
                    }
                }
            }

            //reposition actors now outside of combat limits
            if (playerTrappedInCamLimits)
                foreach (Actor a in Game1.currentGameState.partyActors)
                {
                    // A party member outside the limits first goes to an occupiable tile next to
                    // the anchor.
                    if (!a.positionTC.isWithin(Game1.camera.zoneTileLimit_topLeft, Game1.camera.zoneTileLimit_btmRight))
                        repositionActor(a,getAdjacentOccupiableTile(playerTC,a));

                    // This is checked again after the first move. If the member is still outside,
                    // for example because the adjacent tile was outside the box, it is placed on
                    // the anchor tile itself.
                    if (!a.positionTC.isWithin(Game1.camera.zoneTileLimit_topLeft, Game1.camera.zoneTileLimit_btmRight))
                        repositionActor(a,playerTC);
                }
        }

        /// <summary>
        /// Initialize a combat encounter, add members to combat, and label n person as the combat initiator.
        /// </summary>
        public void addActorsToCombat(Vector2 center, int battlefieldRadius, string initiatingActor, ref string combatMusicOverride, bool addBonusTimes = false)
        {
            // Passed by ref through every addActorToCombat call so that consecutive enemies can
            // pair their random bonuses. Starting at 0 makes the first enemy roll.
            int prevEnemyBonusTime = 0;

            // Copies the camera limits, so that getCombatLimits below writes into locals and
            // leaves the camera untouched.
            TileCoord topLeftLimit = new TileCoord(Game1.camera.zoneTileLimit_topLeft);
            TileCoord btmRightLimit = new TileCoord(Game1.camera.zoneTileLimit_btmRight);

            // When no limits are active (NegativeOne), they are computed here only to filter
            // actors; the camera is not changed.
            if (topLeftLimit.X < 0)
                getCombatLimits(new TileCoord(center), battlefieldRadius, ref topLeftLimit, ref btmRightLimit);
            // When a box exists, the box becomes the main filter and the distance test is
            // loosened. For example, a radius of 6 becomes 12 for the comparison in
            // addActorToCombat.
            if (topLeftLimit.X >= 0)
                battlefieldRadius *= 2;

            // addActorToCombat changes z.actTimers but not z.actors, so iterating these keys is
            // not disturbed.
            foreach (string key in z.actors.Keys)
            {
                addActorToCombat(key, center, battlefieldRadius, initiatingActor, topLeftLimit, btmRightLimit, addBonusTimes, ref prevEnemyBonusTime, ref combatMusicOverride);
            }

            bool initiatorTimeAdvanced = false;

            //for all actors, refigure current act timer so it joins at the bottom of the combat order
            foreach (string key in z.actors.Keys)
            {
                // Timers of actors with lastInTurn > 0 are moved to the end of z.actTimers.
                // advanceToNextTimer handles timers in list order, so these act after others that
                // become ready on the same tick.
                if (z.actors[key].getActorValue("lastInTurn") > 0)
                {
                    ActTimer actt = z.getActTimerWithID(key);

                    if (actt != null)
                    {
                        z.actTimers.Remove(actt);
                        z.actTimers.Add(actt);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one actor, and first its mount, to combat. It filters by the limits and distance,
        /// creates the ActTimer, and applies an opening bonus to newly created timers when
        /// addBonusTimes is set.
        /// </summary>
        void addActorToCombat(string actorID, Vector2 center, int battlefieldRadius, string initiatingActor, TileCoord topLeftLimit, TileCoord btmRightLimit, bool addBonusTimes, ref int prevEnemyBonusTime, ref string combatMusicOverride)
        {
            Actor a = getActor(actorID);

            //limited to combat limits?
            if (topLeftLimit.X >= 0)
                if (!a.positionTC.isWithin(topLeftLimit, btmRightLimit))
                    return;

            // An actor whose AI script is "enterCombat" joins at any distance. Otherwise its
            // position must lie within battlefieldRadius of center.
            if (a.ai_lua.script == "enterCombat" || (a.position - center).Length() < battlefieldRadius)
            {
                // These two returns come before the mount recursion, so an invincible actor, or
                // one with actTime <= 0, also leaves its mount out.
                if (a.getActorValue("invincible") > 0) //to try and avoid bulletproof folks from having their timers advanced
                    return;

                if (a.getActorValue("actTime") <= 0)
                    return;

                // The mount is handled first, so its timer is appended before this actor's. The
                // mount passes through every check above, and its own mountedOn would recurse
                // further.
                if (a.mountedOn != "")
                    addActorToCombat(a.mountedOn, center, battlefieldRadius, initiatingActor, topLeftLimit, btmRightLimit, addBonusTimes, ref prevEnemyBonusTime, ref combatMusicOverride);

                // This is read before any timer is added here. It stops a repeat call from adding
                // a second timer or a second bonus.
                bool timerInCombatAlready = z.getActTimerWithID(actorID) != null;

                //music override?
                if (a.combatMusicOverride != "")
                    if (combatMusicOverride == "" || a.factionBoss)
                        combatMusicOverride = a.combatMusicOverride;

                if (!timerInCombatAlready)
                {
                    //test -- stop idleanim during combat
                    if (a.idleAnimOverride != "")
                    {
                        // Clearing the override and calling animateIdle puts the actor back on its
                        // default idle.
                        a.idleAnimOverride = "";
                        a.animateIdle();
                    }

                    //for humanoids, make any sheathed weapons unsheathed.
                    if (!a.incapacitated)
                      if (a.isIdleAnimating())
                        if (a.state.busyTimer <= 0)
                            if (Data.actorTypes_array[a.actorTypeIDnum].humanoid)
                            {
                                // Inventory slots 0 and 1 choose the unsheathe animation. Both
                                // filled plays "unsheathe01", only slot 0 plays "unsheathe0", only
                                // slot 1 plays "unsheathe1", and neither plays nothing.
                                if (a.inventory.items[0] != null)
                                {
                                    if (a.inventory.items[1] != null)
                                        a.animator.Animate("unsheathe01", 1);
                                    else
                                        a.animator.Animate("unsheathe0", 1);
                                }
                                else if (a.inventory.items[1] != null)
                                    a.animator.Animate("unsheathe1", 1);
                            }

                    // The timer takes the actor's actTime and a zone-wide id number that is not
                    // yet in use.
                    ActTimer at = new ActTimer(actorID, a.getActorValue("actTime"), z.getUnusedActTimerIDNum(), 0);

                    // It is appended, so the bonus code below reaches it as the last element. The
                    // mount's timer was added earlier, so it is not the last one.
                    z.actTimers.Add(at);
                }

                // The bonus applies only to a timer created in this call, never to one that
                // already existed.
                if (addBonusTimes & !timerInCombatAlready)
                {
                    // Controllable actors get 20 ticks as a boat or in boarding mode, and 30
                    // otherwise. Controllable boats get no extra boarding case.
                    if (getActor(actorID).controllable)
                    {
                        if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                        {
                            z.actTimers[z.actTimers.Count - 1].increment(20, addBonusTimes);
                        }
                        else
                        {
                            if (boardingMode)
                            {
                                z.actTimers[z.actTimers.Count - 1].increment(20, addBonusTimes);
                            }
                            else
                            {
                                z.actTimers[z.actTimers.Count - 1].increment(30, addBonusTimes);
                            }
                        }
                    }
                    else
                    {
                        // Enemy boats get a fixed 8 ticks, outside the random pairing.
                        if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                        {
                            z.actTimers[z.actTimers.Count - 1].increment(8, addBonusTimes);
                        }
                        else
                        {
                            int timeBoost = 0;

                            if (boardingMode)
                            {
                                // With random timers off, every enemy in boarding mode gets a flat
                                // 6.
                                if (Game1.currentGameState.getGlobalVar("enableEnemyRandomActTimers") <= 0)
                                    timeBoost = 6;
                                else
                                {
                                    // Random boosts come in pairs. The first enemy rolls
                                    // Next(4,8), which is 4..7, and the second gets 4 + (7 -
                                    // roll). For example, a roll of 5 gives the next enemy 6, a
                                    // pair sum of 11, and the counter returns to 0.
                                    if (prevEnemyBonusTime == 0)
                                    {
                                        timeBoost = Game1.random.Next(4, 8);
                                        prevEnemyBonusTime = timeBoost;
                                    }
                                    else
                                    {
                                        int prev = 7 - prevEnemyBonusTime;
                                        timeBoost = 4 + prev;

                                        prevEnemyBonusTime = 0;
                                    }
                                }
                            }
                            else
                            {
                                if (Game1.currentGameState.getGlobalVar("enableEnemyRandomActTimers") <= 0)
                                    timeBoost = 15;
                                else
                                {
                                    if (prevEnemyBonusTime == 0)
                                    {
                                        // Next(15,15) has equal bounds and returns 15. The partner
                                        // then gets 15 + (14 - 15) = 14, so outside boarding a
                                        // pair is always 15 then 14.
                                        timeBoost = Game1.random.Next(15, 15);
                                        prevEnemyBonusTime = timeBoost;
                                    }
                                    else
                                    {
                                        int prev = 14 - prevEnemyBonusTime;
                                        timeBoost = 15 + prev;

                                        prevEnemyBonusTime = 0;
                                    }
                                }
                            }

                            // A zero boost is skipped; only a positive value moves the new timer
                            // forward.
                            if (timeBoost > 0)
                                z.actTimers[z.actTimers.Count - 1].increment(timeBoost, addBonusTimes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends combat. The early guards can cancel it. After that, XP and fleet results are
        /// gathered before the timers are cleared, because those steps read z.actTimers. Mode,
        /// music, signals and triggers are switched back to travel afterward.
        /// </summary>
        public void exitCombatMode(bool victorious = true, bool fleeing = false, bool forceCombatEnd = false, bool loadingNewGame = false)
        {
            // cannotEndCombatYet blocks only an unforced end.
            if (!forceCombatEnd)
                if (cannotEndCombatYet)
                    return;

            // A cantEndCombat item within 999 of the zone center blocks even a forced end, because
            // this check ignores forceCombatEnd.
            if (getNearestItem(z.getCenter(), 999, "", ItemType.specialProperty.cantEndCombat) != null)
                return;

            // Starts from the pending XP pool for the zone type and empties that pool. In boarding
            // mode, neither pool is read or emptied.
            int xpToAward = 0;

            if (!boardingMode)
              if (z.boatZone)
              {
                  xpToAward = XPtoAward_boats;
                  XPtoAward_boats = 0;
              }
              else
              {
                  xpToAward = XPtoAward;
                  XPtoAward = 0;
              }

            previousTurn = "";

            // Resetting to NegativeOne tells later setup code that no battlefield box is active.
            Game1.camera.zoneTileLimit_topLeft = TileCoord.NegativeOne;
            Game1.camera.zoneTileLimit_btmRight = TileCoord.NegativeOne;

            Game1.currentGameState.returnMissingPartyMembers(1);

            // Resets the per-combat max-HP loss flag for every zone actor.
            foreach (Actor a in z.actors.Values)
                a.alreadyLostMaxHPThisCombat = false;

            // The base delay before the next action. A shown victory window raises it to 1.4,
            // party_awardXP can change it through ref, and it times the fame award and
            // delayUntilNextAction.
            float timeAllotted = .4f;

            if (victorious)
            {
                //reset states of player actors to normal
                foreach (Actor a in z.actors.Values)
                {
                    a.cancelChargingAndCasting(true);
                }

                //reset npcs
                List<Actor> actors = new List<Actor>();

                // Only actors that still hold a timer are visited here.
                foreach (ActTimer actt in z.actTimers)
                {
                    Actor a = getActor(actt.actorID);
                    if (a != null)
                    {
                        if (victorious)
                        {
                            if (a.hostile && a.givesXP)
                            {
                                if (!boardingMode)
                                {
                                    // Adds the worth of each hostile XP-giving actor and clears
                                    // givesXP, so the crewless-boat pass further down cannot count
                                    // it again.
                                    xpToAward += a.getHowMuchXPIAmWorth();
                                    a.givesXP = false;
                                }
                            }
                        }

                        if (a.controllable || victorious)
                            a.removeAVEffect("", false, "preserve");
                        // Actors are gathered first and react in a second loop. A reaction that
                        // changed z.actTimers during the foreach would otherwise break the
                        // enumeration.
                        actors.Add(a);
                    }
                }

                foreach (Actor a in actors)
                    a.react(Element.combatEnd, "", a);

                // Autosave is requested only for an unforced win on land outside boarding, unless
                // the dontAutosaveAfterCombat global is set.
                if (!forceCombatEnd & !boardingMode & !z.boatZone)
                        if (victorious)
                            if (Game1.currentGameState.getGlobalVar("dontAutosaveAfterCombat") <= 0)
                                autosaveASAP = true; 
            }

            if (!loadingNewGame)
                reactZoneWithElement_fast(Element.combatEnd);

            if (z.boatZone)
                if (enemyFleet != null)
                {
                    if (victorious)
                    {
                        defeatedEnemyFleet = true;
                        Game1.currentGameState.setGlobalVar("lastCommodoreDefeated", "");

                        // When the cargo multiplier comes out as 0, this returns false and the
                        // morale, fame, counter and favor rewards below are all skipped.
                        bool reducedFleetCargo = reduceFleetCargoAndForgetBZAfterFight(enemyFleet);

                        if (reducedFleetCargo)
                        {
                            Game1.currentGameState.modCrewMorale(2,0);
                            Game1.currentGameState.modFame("combat", enemyFleet.getFameValue(),true);

                            if (enemyFleet.getCommodore() != null)
                                Game1.currentGameState.setGlobalVar("lastCommodoreDefeated", enemyFleet.getCommodore().ID);

                            Game1.currentGameState.modGlobalVar("fleetsDefeated", 1);
                            Game1.currentGameState.modGlobalVar("fleetsDefeated_" + enemyFleet.faction, 1);
                            if (!enemyFleet.merchant)
                                Game1.currentGameState.modGlobalVar("battlefleetsDefeated_" + enemyFleet.faction, 1);

                            if (enemyFleet.elite)
                                Game1.currentGameState.modGlobalVar("elitefleetsDefeated_" + enemyFleet.faction, 1);

                            if (Data.factions.ContainsKey(enemyFleet.faction))
                            {
                                string playerFaction = Game1.currentGameState.getGlobalVar_string("playerFaction");

                                // Beating your own faction's fleet costs 8 favor with that
                                // faction; beating any other faction's fleet costs 4.
                                if (playerFaction == enemyFleet.faction)
                                {
                                    Game1.currentGameState.modFavor(enemyFleet.faction, -8);
                                }
                                else
                                {
                                    Game1.currentGameState.modFavor(enemyFleet.faction, -4);
                                }

                                if (Data.factions[enemyFleet.faction].humanoidManned)
                                    if (Data.factions.ContainsKey(playerFaction))
                                        if (playerFaction != enemyFleet.faction)
                                        {
                                            // The player's faction gains 1 for a merchant fleet or
                                            // 2 for a battle fleet, plus 1 if elite; an elite
                                            // battle fleet gives 3. Beating pirates adds 1 each
                                            // with three further factions.
                                            float favorValue = 1;
                                            if (!enemyFleet.merchant)
                                                favorValue = 2;
                                            if (enemyFleet.elite)
                                                favorValue++;

                                            Game1.currentGameState.modFavor(playerFaction, favorValue);

                                            if (enemyFleet.faction == "pirate")
                                            {
                                                Game1.currentGameState.modFavor("jasce", 1);
                                                Game1.currentGameState.modFavor("seartial", 1);
                                                Game1.currentGameState.modFavor("rumane", 1);
                                            }
                                        }
                            }
                        }
                    }
                    else
                    {
                        fledEnemyFleet = true;
                    }
                }

            if (fleeing)
                if (!z.boatZone)
                {
                    bool fledFromSameActorsAsLastTime = false;
                    string fleesFrom = "";

                    string prevFleesFrom = Game1.currentGameState.getGlobalVar_string("fledFrom");

                    // Builds one string from the IDs of the timer owners that are hostile. A timer
                    // whose actor can no longer be found is still included, because only an
                    // existing non-hostile actor is skipped.
                    foreach (ActTimer at in z.actTimers)
                    {
                        if (!String.IsNullOrEmpty(at.actorID))
                        {
                            if (I.getActor(at.actorID) != null)
                                if (!I.getActor(at.actorID).hostile)
                                    continue;

                            // This is a substring test on the previous concatenated string, so
                            // sharing any one ID with the last flight counts as a repeat.
                            if (prevFleesFrom.Contains(at.actorID))
                                fledFromSameActorsAsLastTime = true;

                            fleesFrom += at.actorID;
                        }
                    }

                    Game1.currentGameState.setGlobalVar("fledFrom", fleesFrom);

                    // A repeat adds 1 to fledFromTimes, and anything else resets it to 0. The
                    // first repeat therefore costs 2 fame and 2 morale, and a second consecutive
                    // repeat costs 4 of each.
                    if (fledFromSameActorsAsLastTime)
                        Game1.currentGameState.modGlobalVar("fledFromTimes", 1f);
                    else
                        Game1.currentGameState.setGlobalVar("fledFromTimes", 0f);
                    
                    if (fledFromSameActorsAsLastTime)
                    {
                        float timesFledTotal = Game1.currentGameState.getGlobalVar("fledFromTimes");

                        if (timesFledTotal >= 1)
                        {
                            Game1.currentGameState.modFame("combat", -timesFledTotal * 2, true);
                            Game1.currentGameState.modCrewMorale(-timesFledTotal * 2, 5);
                        }
                    }
                }

            // Must stay after the XP and flee scans above, since both read z.actTimers.
            z.clearAllNonItemActTimers(true);

            // In a boat zone with no player actor, the player fleet's flagship becomes the player
            // actor.
            if (z.boatZone)
              if (Game1.currentGameState.playerActorID == "")
                if (FleetManager.I.getPlayerFleet() != null)
                  if (FleetManager.I.getPlayerFleet().getFlagship(true) != null)
                      Game1.currentGameState.playerActorID = FleetManager.I.getPlayerFleet().getFlagship(true).ID;

            currentTurn = Game1.currentGameState.playerActorID;

            if (!loadingNewGame)
            {
                if (victorious)
                {
                    if (!forceCombatEnd)
                    {
                        timeAllotted = 1.4f;
                        InputManager.I.showVictoryWindow();
                    }

                    Game1.currentGameState.modGlobalVar("combatsWon", 1);

                    reactAllTriggersWithElement(Element.combatWon);

                    // On any win, each party member reloads and dismounts. Outside boarding mode
                    // they also get a revive effect.
                    foreach (Actor a in Game1.currentGameState.partyActors)
                    {
                        a.react(Element.reload, "", null);
                        a.dismount();
                        if (!boardingMode)
                            a.applyAVEffect(new ActorValueEffect("","revive",1,-2),null);
                    }
                }
                else
                    if (!forceCombatEnd)
                        reactAllTriggersWithElement(Element.combatLost);
            }

            if (!forceCombatEnd)
              if (victorious || fleeing)
              {
                foreach (Actor a in z.actors.Values)
                {
                    // Crewless hostile boats still worth XP go into the boat pool for a later
                    // award. xpToAward was already read at the start, so this XP is not paid now.
                    if (a.givesXP)
                        if (a.hostile && !a.controllable)
                          if (a.getActorValue("crewless") > 0)
                          {
                              XPtoAward_boats += a.getHowMuchXPIAmWorth();
                              a.givesXP = false;
                          }

                    if (victorious)
                        if (!a.controllable && a.hostile)
                          if (a.getActorValue(Data.avIndex_drowning) > 0)
                          {
                              // On a win, hostile non-controllable actors that are drowning are
                              // incapacitated.
                              a.becomeIncapped(false,true);
                          }
                }

                // The XP award runs with combatMode off. The mode is turned back on briefly and
                // then set false for good further down.
                combatMode = false;

                bool dontAward = Game1.currentGameState.getGlobalVar("dontAwardAfterCombat") >= 1;

                if (!dontAward)
                {
                    party_awardXP(xpToAward,ref timeAllotted, true);

                    // Fame is 5% of the XP, so 200 XP gives 10, granted half a second after
                    // timeAllotted.
                    UIManager.I.timer(timeAllotted + .5f, "modFame", "", -1, "combat", .05f * xpToAward);
                }

                combatMode = true;
            }

            if (forceCombatEnd)
            {
                InputManager.I.hideSmallTabWindows();

                // After a forced end, a remembered previous mode of combat is changed to travel,
                // so going back does not return to combat.
                if (InputManager.I.previousMode == InputManager.gameMode.combat)
                    InputManager.I.previousMode = InputManager.gameMode.travel;
            }

            delayUntilNextAction = timeAllotted + .2f;

            AIManager.I.resetEverythingPerActor();

            combatMode = false;

            currentTurn = "";

            // A dialog in progress keeps its mode; anything else switches to travel.
            if (InputManager.I.currentMode != InputManager.gameMode.dialog)
                InputManager.I.changeMode(InputManager.gameMode.travel);

            // The travel song starts only if no song override is active and it is not already
            // playing with the same volume and pitch.
            if (!SoundManager.I.songOverridesTravelChanges)
                if (!SoundManager.I.isSongPlaying(z.travelSong,z.travelSongVolume,z.travelSongPitch))
                    SoundManager.I.playSong(z.travelSong, z.travelSongVolume, z.travelSongPitch, true, true,z.travelSongDelay,false,false);

            if (!loadingNewGame)
                if (getPlayer(false) != null)
                    LuaManager.I.sendSignal(getPlayer(false).positionTC, "combatEnd", 28);

            if (!loadingNewGame)
            {
                reactAllTriggersWithElement(Element.combatEnd);

                if (Data.globalTriggers.ContainsKey("tExitCombat"))
                   if (Data.globalTriggers["tExitCombat"].checkIfCanTrigger(getPlayer(false),true))
                       Data.globalTriggers["tExitCombat"].executeTrigger(getPlayer(false));
            }

            // If the player actor is not in the zone, the first non-incapacitated party member
            // takes control.
            if (getActor(Game1.currentGameState.playerActorID) == null)
                for (int i = 0; i < Game1.currentGameState.partyActors.Count; i++)
                    if (!Game1.currentGameState.partyActors[i].incapacitated)
                    {
                        InputManager.I.changePlayerActor(Game1.currentGameState.partyActors[i].ID, true);
                        break;
                    }

            if (fleeing)
            {
                if (Game1.currentGameState.partyActors_overboard.Count > 0)
                {
                    // Party members who went overboard join the flagship's crew, and the overboard
                    // list is emptied.
                    FleetManager.I.getPlayerFleet().getFlagship(true).addActorsToCrew(Game1.currentGameState.partyActors_overboard);
                    Game1.currentGameState.partyActors_overboard.Clear();
                }

                if (z.boatZone)
                    foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
                    {
                        // Each player boat with a saved boat zone has that zone loaded, its items
                        // moved into the stash, and the zone reference dropped.
                        string bossbzID = "bz_" + a.ID;

                        if (DataManager.checkIfZoneExistsInCurrentData(bossbzID))
                        {
                            SpecialZone bossSZ = ZoneManager.I.loadSpecialZone(bossbzID,true);
                            Game1.currentGameState.stashInventory.addItems(bossSZ.zone.removeAllItems(true),true);
                            bossSZ.zone = null;
                        }
                    }

                // Control switches to a conscious party member. The method then returns, so the
                // dismount step below is skipped in that case.
                if (getPlayer(false).incapacitated)
                    foreach (Actor a in Game1.currentGameState.partyActors)
                        if (!a.incapacitated)
                        {
                            InputManager.I.changePlayerActor(a.ID, true);
                            return;
                        }

                if (getPlayer(false).mountedBy != "")
                    dismountAndMoveParty(getPlayer(false), true);
            }
        }

        /// <summary>
        /// Scales the fleet's cargo by how many ships got away, gathers every boat zone's items
        /// into the cargo, and deletes their saved zones. It returns false only when the multiplier
        /// is exactly 0.
        /// </summary>
        private bool reduceFleetCargoAndForgetBZAfterFight(Fleet f)
        {
            float fleetShipCount = f.boats.Count;
            float killedShips = 0;
            float fledShips = 0;
            List<Item> items = new List<Item>();

            foreach (Actor boat in f.boats)
            {
                // A boat counts as killed when it is gone from the zone or incapacitated, but only
                // for types that do not die when crewless and need a crew above 0.
                if (getActor(boat.ID) == null || getActor(boat.ID).incapacitated)
                {
                    if (!Data.actorTypes[boat.actorTypeID].dieWhenCrewless && Data.actorTypes[boat.actorTypeID].minimumCrew > 0)
                        killedShips++;
                }
                
                // Every boat's zone items are collected and its saved zone is deleted, whatever
                // happened to the boat.
                items.AddRange(getItemsFromBoatZone(boat));
                DataManager.deleteSavedZoneData("current", "bz_" + boat.ID);
            }

            fledShips = fleetShipCount - killedShips;

            // For example, with 4 boats, 1 killed and NPCactorsFledThisCombat at 0, fleeMod is
            // 0.75 and destroyedMod is 0.25, giving 0.8125. A stack of 10 then rounds to 8.
            float fleeMod = (float)(fledShips / fleetShipCount);
            float destroyedMod = (float)((fleetShipCount - (fledShips + NPCactorsFledThisCombat)) / fleetShipCount);

            float chanceToReturnLessCargo = fleeMod + destroyedMod * .25f;

            foreach (Item i in f.cargo.items)
            {
                if (i != null)
                    if (i.quantity > 1)
                        i.quantity = (int)Math.Round(i.quantity * chanceToReturnLessCargo);
            }

            // Stacks that rounded down to 0 are removed from the cargo.
            for (int i = 0; i < f.cargo.items.Length; i++)
                if (f.cargo.items[i] != null)
                    if (f.cargo.items[i].quantity == 0)
                        f.cargo.items[i] = null;


            // The multiplier is 0 only when both terms are 0. That means every boat counted as
            // killed and NPCactorsFledThisCombat equals the boat count.
            if (chanceToReturnLessCargo == 0)
            {
                f.cargo.getAllItems();

                f.cargo.addItems(items);
                return false;
            }
            else
            {
                f.cargo.addItems(items);
                return true;
            }
        }
        #endregion

        #region --------------- turn timeline


        /// <summary>
        /// Move time forward. Allow single timer to execute or ALL timers to execute, and/or state a minumum number of gametics to advance.
        /// </summary>
        /// <param name="maxTicsToAdvance"></param>
        /// <param name="minTicsToAdvance"></param>
        /// <param name="executeAllReadyTimers"></param>
        /// <returns>returns TRUE if at least one timer was executed, FALSE if timer was skipped due to max or min values</returns>
        public bool advanceToNextTimer(float maxTicsToAdvance = 9999, float minTicsToAdvance = -1, bool executeAllReadyTimers = false)
        {
            // Returns true once at least one timer has become ready during this call.
            bool timerExecuted = false;
            actorReactionsThisTurn.Clear();

            #region -- check for any timers to execute if 0 ticks (maybe some new ones have been added)
            // First handles timers that are already ready without adding any ticks. Without
            // executeAllReadyTimers it runs only the first one and returns.
            for (int i = 0; i < z.actTimers.Count; i++)
            {
                if (z.actTimers[i].timer >= z.actTimers[i].timeToAct)
                    if (z.actTimers[i].timeToAct > 0)
                    {
                        executeActTimer(i);
                        if (executeAllReadyTimers)
                            timerExecuted = true;
                        else
                            return true;
                    }
            }

            if (timerExecuted) return true;
            #endregion

            List<ActTimer> timersToExecute = new List<ActTimer>();           

            int ticksElapsed = 0;

            // Adds one tick per pass until a timer is ready and minTicsToAdvance is met, the list
            // is empty, or maxTicsToAdvance is reached. After the first ready timer, extra passes
            // can happen only to meet the minimum.
            while ((!timerExecuted || ticksElapsed < minTicsToAdvance) && z.actTimers.Count > 0 && ticksElapsed < maxTicsToAdvance)
            {
                ticksElapsed++;

                // The index is a field, so other code can see which timer is currently being
                // advanced.
                for (actTimerAdvanceIndex = 0; actTimerAdvanceIndex < z.actTimers.Count; actTimerAdvanceIndex++)
                {
                    if (z.actTimers[actTimerAdvanceIndex].itemTimed != null)
                    {
                        // On-screen-only item timers are frozen when their tile lies outside half
                        // the view minus 2 tiles on either axis. For example, a view 30 tiles wide
                        // gives a limit of 13.
                        if (z.actTimers[actTimerAdvanceIndex].itemTimed.hasSpecialProperty(ItemType.specialProperty.timer_advanceOnScreenOnly))
                        {
                            if (z.actTimers[actTimerAdvanceIndex].itemTC != null)
                                if (Math.Abs(z.actTimers[actTimerAdvanceIndex].itemTC.X - updatingAt.X) > Game1.camera.onscreenDimensionsInTiles.X / 2 - 2 ||
                                    Math.Abs(z.actTimers[actTimerAdvanceIndex].itemTC.Y - updatingAt.Y) > Game1.camera.onscreenDimensionsInTiles.Y / 2 - 2)
                                    continue;
                        }
                        else if (z.actTimers[actTimerAdvanceIndex].itemTimed.hasSpecialProperty(ItemType.specialProperty.timer_advanceOffScreenOnly))
                        {
                            if (z.actTimers[actTimerAdvanceIndex].itemTC != null)
                                if (Math.Abs(z.actTimers[actTimerAdvanceIndex].itemTC.X - updatingAt.X) < Game1.camera.onscreenDimensionsInTiles.X / 2 - 2 &&
                                    Math.Abs(z.actTimers[actTimerAdvanceIndex].itemTC.Y - updatingAt.Y) < Game1.camera.onscreenDimensionsInTiles.Y / 2 - 2)
                                    continue;
                        }
                    }

                    // Outside combat, item timers 30 or more tiles from updatingAt do not advance.
                    if (!combatMode && z.actTimers[actTimerAdvanceIndex].itemTC != null)
                        if (z.actTimers[actTimerAdvanceIndex].itemTC.distanceInTiles(new TileCoord(updatingAt)) >= 30)
                            continue;

                        // This increment runs for every timer that no continue skipped. A true
                        // result marks the timer ready.
                        if (z.actTimers[actTimerAdvanceIndex].increment(1, true))
                        {
                            // After the first ready timer, further ready timers are queued only
                            // when executeAllReadyTimers is set.
                            if (!timerExecuted || executeAllReadyTimers)
                            {
                                timersToExecute.Add(z.actTimers[actTimerAdvanceIndex]);
                            }

                            timerExecuted = true;
                        }
                }
            }

            for (int i = 0; i < timersToExecute.Count; i++)
                executeActTimer(z.actTimers.IndexOf(timersToExecute[i]));

            return timerExecuted;
        }

        /// <summary>
        /// Fires one timer: an item reaction, an actor's turn, or a queued action. Afterwards it
        /// resets a recurring timer, or removes a one-shot timer and returns true.
        /// </summary>
        private bool executeActTimer(int timerIndex)
        {
            actorReactionsThisTurn.Clear();

            // This bounds check also rejects -1 from a failed IndexOf.
            if (timerIndex < 0 || timerIndex >= z.actTimers.Count)
                return false;

            // A timer with timeToAct 0 never fires.
            if (z.actTimers[timerIndex].timeToAct == 0)
                return false;


            if (z.actTimers[timerIndex].itemTimed != null)
            {
                // actTimerNumber counts item and action firings but not actor turns.
                Game1.currentGameState.modGlobalVar("actTimerNumber", 1);

                // The item ID is saved so the code can tell afterwards whether the reaction
                // replaced the timer at this index.
                string oldItemID = z.actTimers[timerIndex].itemTimed.ID;

                TileCoord tc = z.actTimers[timerIndex].itemTC;

                //item isn't ready if it's moving
                if (z.actTimers[timerIndex].itemTimed.movement != Vector2.Zero && !z.actTimers[timerIndex].itemTimed.hasSpecialProperty(ItemType.specialProperty.canReactWhileMoving))
                {
                    // A moving item is not ready. An expired timer is set back to one tick short,
                    // so it fires on the next tick, and the timer is kept.
                    if (z.actTimers[timerIndex].getTimeLeft() <= 0)
                        z.actTimers[timerIndex].timer = z.actTimers[timerIndex].timeToAct - 1;

                    return false;
                }

                //DO reaction of def. item
                if (tc != null)
                {
                    // With an item tile, the item reacts there, using whether the tile is
                    // occupied. That tile then gets its own reaction.
                    z.actTimers[timerIndex].itemTimed.react(Element.timerUp, tc.X, tc.Y, isTileOccupied(z.actTimers[timerIndex].itemTC), z.actTimers[timerIndex].actorID);
                    reactTileWithElement(tc, Element.itemReacted_timerUp);
                }
                else if (!String.IsNullOrEmpty(z.actTimers[timerIndex].actorID))
                {
                    // With no item tile but an owning actor, the actor's current tile is used and
                    // the tile is treated as unoccupied.
                    tc = getActor(z.actTimers[timerIndex].actorID).positionTC;
                    z.actTimers[timerIndex].itemTimed.react(Element.timerUp, tc.X, tc.Y, false);
                    reactTileWithElement(tc, Element.itemReacted_timerUp);
                }
                else
                    z.actTimers[timerIndex].itemTimed.react(Element.timerUp, -1, -1, false);

                // If the reaction left a different item's timer at this index, that timer's
                // recurring flag is cleared, so the step below removes it.
                if (timerIndex < z.actTimers.Count && z.actTimers[timerIndex].itemTimed.ID != oldItemID) //timer couldve been deleted/replaced/shifted
                    z.actTimers[timerIndex].recurring = false;
            }
            else if (!String.IsNullOrEmpty(z.actTimers[timerIndex].actorID)) //is actor's turn
            {
                // If startTurn refuses, the method returns false and the timer stays in the list
                // unchanged.
                if (!startTurn(z.actTimers[timerIndex].actorID))
                    return false;
            }
            else if (z.actTimers[timerIndex].actionToBeExecuted != null) //is action
            {
                Game1.currentGameState.modGlobalVar("actTimerNumber", 1);

                // The camera points at the action's first target before it is cast.
                Game1.camera.pointCameraAt(z.actTimers[timerIndex].actionToBeExecuted.target[0]);
                castAction(z.actTimers[timerIndex].actionToBeExecuted, true);
            }

            //timer still exists?
            if (timerIndex < z.actTimers.Count)
            {
                // A recurring timer is reset and the method returns false; true means a timer was
                // actually consumed.
                if (z.actTimers[timerIndex].recurring)
                    z.actTimers[timerIndex].resetTimer();
                else
                {
                    z.actTimers.RemoveAt(timerIndex);
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
