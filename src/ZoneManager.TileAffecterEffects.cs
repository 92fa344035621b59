/*
 * Resolves one pending tile-affecter timer, picked by index from tileAffecterTimers, against its
 * target tile t. It rolls the affecter's chance once, records the outcome in
 * Globals.previousAVAffecterChanceYes, and stops if the roll fails. On success it branches on the
 * affecter's actorValue string and applies that effect: pushing or pulling items, mounting or
 * possessing actors, summoning items or actors, moving status effects, editing tiles, firing
 * triggers or tasks, learning journal entries, or damaging a ship's crew. Each branch reads the
 * timer's caster, origin, originRot and rank and the affecter's magnitude, duration and chance
 * formulas, then hands the work to other ZoneManager, actor, UI and game-state methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// i must be a valid index into tileAffecterTimers. tileIsOccupied is supplied by the
        /// caller, and several branches trust it instead of checking the tile again. An actorValue
        /// that matches no case does nothing beyond the chance roll and setting the global flag.
        /// </summary>
        private void executeTileAffecterEffect(int i, bool tileIsOccupied)
        {
            // By default the roll is the chanceRandom value stored on the timer. When
            // useSeparateChanceRoll is set, a fresh roll from Data.rollRandomChance(false)
            // replaces it for this affecter only.
            float rand = tileAffecterTimers[i].chanceRandom;
            if (tileAffecterTimers[i].avAffecter.useSeparateChanceRoll)
                rand = Data.rollRandomChance(false);

            // A null chance formula always succeeds. Otherwise the formula is evaluated with the
            // caster and the actor on the tile, and it succeeds when the result is at least the
            // roll. For example, a chance of 40 against a roll of 35 succeeds, and a tie at 40
            // also succeeds.
            bool chanceYes = (tileAffecterTimers[i].avAffecter.chance == null
                              || tileAffecterTimers[i].avAffecter.chance.calculate(tileAffecterTimers[i].caster,
                                  getActorAt(tileAffecterTimers[i].t, true), tileAffecterTimers[i].rank, true, 0,
                                  tileAffecterTimers[i].t, null, false) >= rand);

            // The flag is written before the early return below, so code that reads it afterwards
            // sees failed rolls as well as successes.
            Globals.previousAVAffecterChanceYes = chanceYes;

            // Every case below runs only after a successful roll. The later chanceYes checks
            // inside some cases are therefore always true when they are reached.
            if (!chanceYes)
                return;

            switch (tileAffecterTimers[i].avAffecter.actorValue)
            {
                // These three names share one body. The only difference among them is the
                // line-of-sight flag passed as the last argument to pushItems.
                case "push": //push actor standing on this tile back 1 tile
                case "push_safe":
                case "pushAt": //push actor standing on this tile back the full length of a push item
                {
                    // The push goes ahead only when no actor stands on the tile, or when some item
                    // on the tile has the canBePushedWhileUnderAnActor property.
                    if (!tileIsOccupied ||
                        getTile(tileAffecterTimers[i].t).hasAnyItemsWithProperty(
                            ItemType.specialProperty.canBePushedWhileUnderAnActor))
                    {
                        // Only push_safe passes false for this flag. push and pushAt both pass
                        // true.
                        bool actorPushReturnLOS = tileAffecterTimers[i].avAffecter.actorValue != "push_safe";
                        float pushSkillMod = 1;
                        // -360 is kept whenever there is no caster, which the code's own comment
                        // marks as the always-bounce rotation.
                        float rot = -360; //bounce always.
                        if (tileAffecterTimers[i].caster != null)
                        {
                            // With a caster, the push direction is the rotation recorded at the
                            // origin plus the affecter's rotMod, and the caster's itemPushDistMod
                            // replaces the default modifier of 1.
                            rot = tileAffecterTimers[i].originRot + tileAffecterTimers[i].avAffecter.rotMod;
                            pushSkillMod = tileAffecterTimers[i].caster.getActorValue("itemPushDistMod");
                        }
                        // The modifier is added before truncating to an integer. For example, a
                        // modifier of 1 plus a magnitude of 2.7 gives (int)3.7, so the push
                        // distance is 3 tiles.
                        int pushDistance = (int)(pushSkillMod + tileAffecterTimers[i].avAffecter.magnitude.calculate(
                                                     tileAffecterTimers[i].caster, null, tileAffecterTimers[i].rank,
                                                     true, 0, null, null, false));
                        pushItems(tileAffecterTimers[i].origin, tileAffecterTimers[i].t, pushDistance, rot, false, false,
                                  false, actorPushReturnLOS);
                    }
                }
                    break;

                // Unlike push, this branch has no occupancy check, and it passes a different set
                // of trailing flags to pushItems.
                case "push_item": //push any items standing on this tile (rotation and distance are defined)
                {
                    // Without a caster the rotation stays at -360. With one, it is originRot plus
                    // rotMod, just as in the push branch.
                    float rot = -360;
                    if (tileAffecterTimers[i].caster != null)
                        rot = tileAffecterTimers[i].originRot + tileAffecterTimers[i].avAffecter.rotMod;
                    // Here the magnitude is truncated on its own, with no skill modifier. A
                    // magnitude of 2.9 gives a distance of 2.
                    pushItems(tileAffecterTimers[i].origin, tileAffecterTimers[i].t,
                              (int)tileAffecterTimers[i].avAffecter.magnitude.calculate(tileAffecterTimers[i].caster,
                                  null, tileAffecterTimers[i].rank, true, 0, null, null, false), rot, false, false, false,
                              false, true);
                }
                    break;

                case "push_rot": //push any items standing on this tile 1 tile in the direction specified
                {
                    // Runs only when the tile is empty, which comes from the caller's flag.
                    if (!tileIsOccupied)
                    {
                        // The origin rotation plus rotMod is turned into a facing vector and then
                        // a tile step. That is used to build a source tile at t minus the
                        // direction, so pushItems sees the push as coming from behind t along that
                        // direction, whatever the real origin was.
                        Vector2 v = Data.FacingRotToVector2(tileAffecterTimers[i].originRot + tileAffecterTimers[i].avAffecter.rotMod);
                        TileCoord dir = new TileCoord(v);
                        // The rotation is fixed at -360 here because the direction is already
                        // implied by the synthesized source tile.
                        pushItems(tileAffecterTimers[i].t - dir, tileAffecterTimers[i].t,
                                  (int)
                                  tileAffecterTimers[i].avAffecter.magnitude.calculate(tileAffecterTimers[i].caster, null,
                                                                                          tileAffecterTimers[i].rank, true,
                                                                                          0, null, null, false), -360,
                                  false, false, false, true);
                    }
                }
                    break;

                case "pull": //pull any items standing on this tile 1 tile in the direction specified, toward a pp item
                {
                    // Like push_rot, pull does nothing when an actor stands on the tile.
                    if (!tileIsOccupied)
                    {
                        // v and dir are worked out here, but pushItems below receives only the
                        // origin, the target tile and the distance.
                        Vector2 v = Data.FacingRotToVector2(tileAffecterTimers[i].originRot + tileAffecterTimers[i].avAffecter.rotMod);
                        TileCoord dir = new TileCoord(v);
                        TileCoord t2 = tileAffecterTimers[i].origin;
                        // The magnitude is truncated first and then negated, so the distance
                        // passed is negative. For example, a magnitude of 2.6 becomes -2.
                        float mag = -(int)
                                    tileAffecterTimers[i].avAffecter.magnitude.calculate(tileAffecterTimers[i].caster, null,
                                                                                         tileAffecterTimers[i].rank, true,
                                                                                         0, null, null, false);
                        // The "pull" mode string is passed together with the negative distance,
                        // and the origin is the source tile.
                        pushItems(t2, tileAffecterTimers[i].t, (int)mag, -360, false, false, false, false, false, true, false, "pull");
                    }
                }
                    break;

                case "relocate":
                {
                    // Relocation always uses a distance of 1 and the "relocate" mode string, and
                    // it happens only when the tile is unoccupied.
                    if (!tileIsOccupied)
                        pushItems(tileAffecterTimers[i].origin, tileAffecterTimers[i].t, 1, -360, false, false, false, false,
                                  false, true, false, "relocate");
                }
                    break;

                case "mount":
                {
                    //mount
                    Actor mounter = getActor(tileAffecterTimers[i].caster.ID);
                    // The caster is looked up again by ID among the live actors. The tile query
                    // excludes the mounter's own ID, so the caster cannot select itself even if it
                    // stands on t.
                    Actor mountedTarget = getActorAt(tileAffecterTimers[i].t, true, mounter.ID, false);
                    if (mountedTarget != null)
                    {
                        // Delayed relative-position actions for the target are shifted by the
                        // target's offset from the mounter before the mount, while both positions
                        // are still the old ones.
                        repositionDelayedRelativePositionActions(mountedTarget,
                                                                 mountedTarget.positionTC - mounter.positionTC);
                        // mount is called on the actor standing on the tile, with the caster
                        // passed as the argument.
                        mountedTarget.mount(mounter);
                    }
                }
                    break;

                case "dismount":
                {
                    Actor mounter = getActor(tileAffecterTimers[i].caster.ID);
                    // The actor found through the caster's mountedBy link is the one detached. If
                    // the lookup finds no actor, nothing happens.
                    Actor mountedTarget = getActor(mounter.mountedBy);
                    if (mountedTarget != null)
                    {
                        // The offset is taken from the target's current position to t before
                        // dismounting, then the target is placed on t.
                        repositionDelayedRelativePositionActions(mountedTarget,
                                                                 mountedTarget.positionTC - tileAffecterTimers[i].t);
                        mountedTarget.dismount();
                        mountedTarget.positionTC = tileAffecterTimers[i].t;
                    }
                }
                    break;

                case "possess":
                {
                    Actor possessor = getActor(tileAffecterTimers[i].caster.ID);
                    // A possession needs a live possessor, an actor on t other than the possessor,
                    // and a victim that passes the mount check below. Any failed check ends the
                    // method.
                    if (possessor == null)
                        return;
                    Actor victim = getActorAt(tileAffecterTimers[i].t, true, possessor.ID, true);
                    if (victim == null)
                        return;
                    if (possessor == victim)
                        return;
                    // A victim refuses possession when it already has a mountedBy link and its
                    // "possess" actor value is positive.
                    if (victim.mountedBy != "" && victim.getActorValue("possess") > 0)
                        return;

                    // The possessor is mounted onto the victim and moved to t.
                    possessor.mount(victim);
                    possessor.positionTC = tileAffecterTimers[i].t;
                    // When the possessor is player-controllable, the victim's AI script is
                    // switched to "none".
                    if (possessor.controllable)
                        victim.ai_lua.gotoScript("none");
                    // The victim takes on the possessor's hostility and faction, including the
                    // faction used by its movement AoE, and loses full control and appearance
                    // editing. Difficulty mods follow the possessor's hostility.
                    victim.canControlFullyIfControllable = false;
                    victim.canEditAppearance = false;
                    victim.hostile = possessor.hostile;
                    victim.faction = possessor.faction;
                    victim.movementAoE.faction = possessor.faction;
                    victim.canApplyDifficultyMods = possessor.hostile;

                    // If the possession happens on the possessor's own turn, the turn is marked as
                    // moved and ended straight away.
                    if (possessor.ID == currentTurn)
                    {
                        currentTurnMoved = true;
                        endCurrentTurn(true);
                    }
                }
                    break;

                case "summonItem": //summon an item onto the tile of the actor standing on this tile!
                case "summonItem_alwaysFit":
                {
                    // The literal formula string "throwWeapon" makes this an effect that throws
                    // the caster's equipped weapon. Any other formula string takes the else
                    // branch, for both summonItem and summonItem_alwaysFit.
                    if (tileAffecterTimers[i].avAffecter.magnitude.formulaString == "throwWeapon")
                    {
                        //summons caster's main weapon!
                        bool dispose = false;
                        // An actor on the tile heavier than 99 forces the weapon to fall back to
                        // the caster's tile instead of t.
                        Actor a = getActorAt(tileAffecterTimers[i].t, false);
                        if (a != null)
                            if (Data.actorTypes_array[a.actorTypeIDnum].weight > 99)
                                dispose = true;

                        if (tileAffecterTimers[i].caster != null && getActor(tileAffecterTimers[i].caster.ID) != null)
                        {
                            int loc = -1;
                            // getWeapon reports the weapon's inventory slot through loc, and the
                            // live caster is then unequipped from that slot.
                            Item weap = tileAffecterTimers[i].caster.getWeapon(ref loc);
                            getActor(tileAffecterTimers[i].caster.ID).unequipItem(loc, -1, true, false, true);
                            if (!dispose)
                            {
                                // If the item cannot be added at t, it is treated like the
                                // heavy-actor case and goes to the fallback below.
                                if (!addItem(weap, tileAffecterTimers[i].t))
                                {
                                    dispose = true;
                                }
                            }

                            if (dispose)
                            {
                                // In the fallback the weapon is placed on the caster's own tile.
                                // If that also fails, it is equipped back onto the caster, so it
                                // stays either on the ground or in the caster's hands.
                                if (!addItem(weap, getActor(tileAffecterTimers[i].caster.ID).positionTC))
                                    getActor(tileAffecterTimers[i].caster.ID).equipItem(weap);
                            }
                        }
                    }
                    else //summonItem_alwaysFit
                    {
                        // This is a second chance test against the stored chanceRandom with a
                        // strict greater-than comparison. It ignores useSeparateChanceRoll, so a
                        // tie that passed the first test fails here.
                        if (tileAffecterTimers[i].avAffecter.chance == null || tileAffecterTimers[i].avAffecter.chance.calculate(
                            tileAffecterTimers[i].caster, getActorAt(tileAffecterTimers[i].t, true),
                            tileAffecterTimers[i].rank, true, 0, tileAffecterTimers[i].t, null, false) > tileAffecterTimers[i].chanceRandom)
                        {
                            // The duration formula is used as the stack quantity and truncated. A
                            // result of 0.8 becomes 0, and the method returns without summoning
                            // anything.
                            int quantity = (int)tileAffecterTimers[i].avAffecter.duration.calculate(
                                tileAffecterTimers[i].caster, null, tileAffecterTimers[i].rank, true, 0, null, null, false);
                            if (quantity <= 0)
                                return;
                            // The magnitude's formula string serves as the item type ID for the
                            // new item.
                            Item itemToSummon = new Item(tileAffecterTimers[i].avAffecter.magnitude.formulaString, quantity);

                            // summonItem places the item only where canItemFit allows it.
                            // summonItem_alwaysFit skips that check.
                            if (canItemFit(itemToSummon, tileAffecterTimers[i].t)
                                || tileAffecterTimers[i].avAffecter.actorValue == "summonItem_alwaysFit")
                            {
                                // Items with addCastersRotationOnSpawn copy the caster's facing.
                                // This branch reads the caster without checking it for null.
                                if (itemToSummon.hasSpecialProperty(ItemType.specialProperty.addCastersRotationOnSpawn))
                                    itemToSummon.rot = tileAffecterTimers[i].caster.facingRot;

                                addItem(itemToSummon, tileAffecterTimers[i].t, true);

                                int fxnum = 0;
                                // FXOnHit and FXOnHitColor are read as parallel lists by the same
                                // index, so each effect name needs a color at the same position.
                                foreach (string s in tileAffecterTimers[i].avAffecter.FXOnHit)
                                {
                                    Camera.addFXtoQueue(s, tileAffecterTimers[i].avAffecter.FXOnHitColor[fxnum],
                                                        I.adjForHeight(tileAffecterTimers[i].t));
                                    fxnum++;
                                }
                            }
                        }
                    }
                }
                    break;

                case "summonActor":
                case "summonActor_inheritFacing":
                case "summonActor_split":
                case "summonActor_clone":
                case "summonActor_temp":
                case "summonActor_temp_inheritFacing":
                {
                    // A clone copies the live caster. Every other variant builds a new actor from
                    // a prefab.
                    bool isClone = tileAffecterTimers[i].avAffecter.actorValue == "summonActor_clone";

                    string actorPrefabID = "";
                    if (!isClone)
                    {
                        // The prefab ID comes from the magnitude's formula string.
                        // summonActor_split then overrides it with the caster's own actor type.
                        if (tileAffecterTimers[i].avAffecter.magnitude != null)
                            actorPrefabID = tileAffecterTimers[i].avAffecter.magnitude.formulaString;
                        if (tileAffecterTimers[i].avAffecter.actorValue == "summonActor_split")
                            actorPrefabID = tileAffecterTimers[i].caster.actorTypeID;

                        // A prefab ID that is not in Data.actorPrefabs is logged as a debug error
                        // and the method returns, with nothing summoned.
                        if (!Data.actorPrefabs.ContainsKey(actorPrefabID))
                        {
                            Game1.debug_error("No actorPrefab " + actorPrefabID + " found!");
                            return;
                        }
                    }

                    if (chanceYes)
                    {
                        Actor summoned = null;
                        //create actor and place it at tile
                        if (!isClone)
                        {
                            // The prefab is cloned under an unused ID derived from the prefab ID.
                            summoned = Actor.cloneActor(Data.actorPrefabs[actorPrefabID], getUnusedActorID(actorPrefabID));
                        }
                        else
                        if (tileAffecterTimers[i].caster != null && getActor(tileAffecterTimers[i].caster.ID) != null)
                        {
                            //cloned
                            if (getActor(tileAffecterTimers[i].caster.ID).getActorValue(Data.avIndex_HP) <= 0 ||
                                getActor(tileAffecterTimers[i].caster.ID).incapacitated)
                                return;

                            // A clone needs the caster to still exist with HP above 0 and not be
                            // incapacitated. Its ID is derived from the caster's ID with a
                            // "_clone" suffix.
                            summoned = Actor.cloneActor(tileAffecterTimers[i].caster,getUnusedActorID(tileAffecterTimers[i].caster.ID+"_clone"), false);
                            // The clone gives no XP, takes the caster's name, and cannot be fully
                            // controlled.
                            summoned.givesXP = false;
                            summoned.name = tileAffecterTimers[i].caster.name;
                            summoned.canControlFullyIfControllable = false;

                            // Any possess effect is stripped and both mount links are cleared, so
                            // the clone starts unattached to whatever the caster was riding or
                            // possessing.
                            summoned.removeAVEffect("", false, "possess", false);

                            summoned.mountedBy = "";
                            summoned.mountedOn = "";

                            //get rid of any born-with weapons
                            for (int j = 0; j < summoned.inventory.items.Length; j++)
                            {
                                // Any weapon found in the cloned inventory is unequipped from its
                                // slot.
                                if (summoned.inventory.items[j] != null)
                                    if (summoned.inventory.items[j].isOfCategory(ItemType.ItemCategory.weapon))
                                        summoned.unequipItem(j, -1, false, false, false);
                            }
                        }

                        // summoned stays null only for a clone whose caster could not be found,
                        // and then nothing further happens.
                        if (summoned != null)
                        {
                            // Every summoned actor is marked as able to despawn.
                            summoned.canDespawn = true;

                            if (tileAffecterTimers[i].caster != null)
                            {
                                // With a caster, the summoned actor joins the caster's hostility,
                                // faction and combat team. Hostile summons are also made
                                // uncontrollable.
                                summoned.hostile = tileAffecterTimers[i].caster.hostile;
                                summoned.faction = tileAffecterTimers[i].caster.faction;
                                summoned.movementAoE.faction = summoned.faction;
                                summoned.combatTeam = tileAffecterTimers[i].caster.combatTeam;

                                if (summoned.hostile)
                                    summoned.controllable = false;
                            }

                            // A split needs the caster alive and not incapacitated. The copy gives
                            // no XP and takes the caster's name.
                            if (tileAffecterTimers[i].avAffecter.actorValue == "summonActor_split" &&
                                tileAffecterTimers[i].caster != null &&
                                getActor(tileAffecterTimers[i].caster.ID) != null)
                            {
                                if (getActor(tileAffecterTimers[i].caster.ID).getActorValue(Data.avIndex_HP) <= 0 ||
                                    getActor(tileAffecterTimers[i].caster.ID).incapacitated)
                                    return;

                                summoned.givesXP = false;
                                summoned.name = tileAffecterTimers[i].caster.name;
                                // HP and MP are lowered by the gap between the copy's maximum and
                                // the caster's current value. For example, with HPMax 40 and the
                                // caster at 25 HP, the change is -15, which leaves 25 if the copy
                                // started at full HP.
                                summoned.modifyAV("HP",
                                                  -(summoned.getActorValue("HPMax") -
                                                    getActor(tileAffecterTimers[i].caster.ID)
                                                    .getActorValue(Data.avIndex_HP)));
                                summoned.modifyAV("MP",
                                                  -(summoned.getActorValue("MPMax") -
                                                    getActor(tileAffecterTimers[i].caster.ID)
                                                    .getActorValue(Data.avIndex_MP)));
                            }

                            // Both temp variants, including summonActor_temp_inheritFacing, give
                            // no XP and are not fully controllable.
                            if (tileAffecterTimers[i].avAffecter.actorValue.StartsWith("summonActor_temp"))
                            {
                                summoned.givesXP = false;
                                summoned.canControlFullyIfControllable = false;
                            }

                            List<TileCoord> availableTiles = new List<TileCoord>();

                            // The target tile is used when it is occupiable and empty. Otherwise
                            // the candidates are the occupiable tiles in the 3x3 square around t.
                            if (isTileOccupiable(summoned, tileAffecterTimers[i].t, true) &&
                                !isTileOccupied(tileAffecterTimers[i].t))
                                availableTiles.Add(tileAffecterTimers[i].t);
                            else
                                availableTiles = getOccupiableTCWithin(tileAffecterTimers[i].t - TileCoord.One,
                                                                       tileAffecterTimers[i].t + TileCoord.One,
                                                                       summoned, false);

                            if (availableTiles.Count > 0)
                            {
                                // When there are two or more candidates, the second entry is
                                // chosen over the first. With candidates [A, B, C], the summon
                                // lands on B. With no candidates, the actor is never added.
                                summoned.positionTC = availableTiles[0];
                                if (availableTiles.Count > 1)
                                    summoned.positionTC = availableTiles[1];
                                // Placement happens only when a candidate tile was found. The
                                // position must be set before addActor.
                                addActor(summoned, true);

                                int fxnum = 0;
                                foreach (string s in tileAffecterTimers[i].avAffecter.FXOnHit)
                                {
                                    Camera.addFXtoQueue(s, tileAffecterTimers[i].avAffecter.FXOnHitColor[fxnum],
                                                        I.adjForHeight(summoned.position));
                                    fxnum++;

                                    // The summon's invisibleTimer grows by the duration of each
                                    // hit effect, so it stays hidden while the queued effects
                                    // play.
                                    summoned.invisibleTimer += Data.getFXDuration(s);
                                }

                                if (combatMode)
                                {
                                    // In combat the new actor is registered as a combatant before
                                    // its act timer is looked up.
                                    checkForNewCombatants();

                                    // For any duration formula except the literal "-2", the result
                                    // is written to the summon's act timer, clamped so it is never
                                    // negative.
                                    if (tileAffecterTimers[i].avAffecter.duration.formulaString != "-2")
                                    {
                                        float msDelay =
                                            tileAffecterTimers[i].avAffecter.duration.calculate(
                                                tileAffecterTimers[i].caster, summoned, tileAffecterTimers[i].rank,
                                                true, 0, summoned.positionTC, null, false);
                                        ActTimer at = z.getActTimerWithID(summoned.ID);
                                        if (at != null)
                                            at.timer = Math.Max(0, msDelay);
                                    }
                                }
                            }

                            // A controllable caster gets party actions set up for the summon. This
                            // reads the caster without a null check.
                            if (tileAffecterTimers[i].caster.controllable)
                                Game1.currentGameState.setup_actionsOfPartyActor(summoned.ID);

                            // The facing defaults to 90. Variants ending in _inheritFacing copy
                            // the caster's facing when there is a caster.
                            summoned.facingRot = 90;
                            if (tileAffecterTimers[i].avAffecter.actorValue.EndsWith("_inheritFacing") &&
                                tileAffecterTimers[i].caster != null)
                                summoned.facingRot = tileAffecterTimers[i].caster.facingRot;
                        }
                    }
                }
                    break;

                case "tameActor":
                {
                    if (chanceYes)
                    {
                        // Taming needs an actor on the tile that is not incapacitated and whose
                        // actor type is tameable.
                        if (tileIsOccupied)
                        {
                            Actor tameActor = getActorAt(tileAffecterTimers[i].t);
                            if (!tameActor.incapacitated && Data.actorTypes_array[tameActor.actorTypeIDnum].tameable)
                                if (tameActor.hostile != tileAffecterTimers[i].caster.hostile)
                                {
                                    // Only an actor whose hostility differs from the caster's is
                                    // converted. It takes the caster's side, becomes
                                    // uncontrollable, and its AI switches to the "idle" script.
                                    tameActor.hostile = tileAffecterTimers[i].caster.hostile;
                                    tameActor.faction = tileAffecterTimers[i].caster.faction;
                                    tameActor.combatTeam = tileAffecterTimers[i].caster.combatTeam;
                                    tameActor.controllable = false;
                                    tameActor.ai_lua.gotoScript("idle");
                                    if (tameActor.givesXP)
                                    {
                                        tameActor.givesXP = false;
                                        // Taming ends the target's XP value and awards 90% of it
                                        // instead. An actor worth 100 XP adds 90 to XPtoAward.
                                        XPtoAward += (int) ((float) tameActor.getHowMuchXPIAmWorth()*0.9f);
                                    }
                                }
                        }
                    }
                }
                    break;

                case "transfer":
                case "transferReverse":
                {
                    if (chanceYes)
                    {
                        if (tileIsOccupied)
                        {
                            Actor targ = getActorAt(tileAffecterTimers[i].t);

                            Actor curer = tileAffecterTimers[i].caster;
                            // transferReverse swaps the roles, so curable effects move from the
                            // tile's actor to the caster. Both roles are looked up again as live
                            // actors.
                            if (tileAffecterTimers[i].avAffecter.actorValue == "transferReverse")
                            {
                                string first = curer.ID;
                                curer = getActor(targ.ID);
                                targ = getActor(first);
                            }

                            // Nothing is transferred onto an incapacitated receiver.
                            if (!targ.incapacitated)
                            {
                                foreach (ActorValueEffect avEffect in curer.getAllCurableActiveEffects(true))
                                {
                                    if (avEffect.duration > 0)
                                    {
                                        // An effect with a positive duration has it scaled by the
                                        // magnitude and rounded up. For example, 3 × 0.5 = 1.5
                                        // becomes 2. Effects with a duration of zero or less are
                                        // copied unchanged.
                                        avEffect.duration =
                                            (float)
                                            Math.Ceiling(avEffect.duration*
                                                         tileAffecterTimers[i].avAffecter.magnitude.calculate(curer, targ,
                                                                                                               tileAffecterTimers[
                                                                                                                   i].rank,
                                                                                                               false, 0,
                                                                                                               null, null,
                                                                                                               false));
                                    }

                                    // The effect is applied to the receiver here. This code does
                                    // not remove it from the source.
                                    targ.applyAVEffect(avEffect);
                                }
                            }
                        }
                    }
                }
                    break;

                case "cure_stat":
                {
                    if (chanceYes)
                    {
                        if (tileIsOccupied)
                        {
                            Actor targ = getActorAt(tileAffecterTimers[i].t);
                            // Effects are removed from the tile's actor by the name held in the
                            // magnitude's formula string.
                            targ.removeAVEffect("", false, tileAffecterTimers[i].avAffecter.magnitude.formulaString, true);
                        }
                    }
                }
                    break;

                case "gateItem": //ITEMS IN BASE LOCATION...
                {
                    // Every item on the tile counts toward itemcount, including buried ones, but
                    // only unburied items are checked for fit in the caster's gateItems.
                    bool canFit = true;
                    int itemcount = 0;
                    foreach (Item i2 in z.getTileAt(tileAffecterTimers[i].t).items)
                    {
                        itemcount++;
                        if (i2.buried)
                            continue;

                        if (!tileAffecterTimers[i].caster.gateItems.canItemFit(i2, false))
                            canFit = false;
                        // The scan stops at the first unburied item that does not fit.
                        if (!canFit)
                            break;
                    }

                    // If the gate inventory has fewer slots than the tile has items, the exchange
                    // is refused.
                    if (tileAffecterTimers[i].caster.gateItems.items.Length < itemcount)
                        canFit = false;

                    //also nullify if there's terrain we need to rid the tile of? (e.g. base material)
                    string terrTypeID = z.getTileAt(tileAffecterTimers[i].t).terrainTypeID;
                    // Terrain that blocks line of effect, walking or jumping, or that can be swum
                    // in, also refuses the exchange.
                    if (Data.terrainTypes[terrTypeID].blockLoE
                        || Data.terrainTypes[terrTypeID].blockWalking
                        || Data.terrainTypes[terrTypeID].canSwimIn
                        || Data.terrainTypes[terrTypeID].blockJumping)
                        canFit = false;

                    if (canFit)
                    {
                        // The gate's current contents are copied before the tile items are added,
                        // so only the old gate items are placed back on the tile.
                        List<Item> groundStuff = new List<Item>();

                        groundStuff.AddRange(
                            tileAffecterTimers[i].caster.gateItems.getAllItems(true, ItemType.specialProperty.none,
                                                                               ItemType.specialProperty.none));

                        // Removing an item shifts the later items down, so j is stepped back to
                        // look at the same index again. Buried items and items that cannot be
                        // picked up are skipped and stay on the tile.
                        for (int j = 0; j < z.getTileAt(tileAffecterTimers[i].t).items.Count; j++)
                        {
                            if (z.getTileAt(tileAffecterTimers[i].t).items[j].buried)
                                continue;
                            if (z.getTileAt(tileAffecterTimers[i].t).items[j].hasSpecialProperty(
                                ItemType.specialProperty.cannotBePickedUp))
                                continue;
                            tileAffecterTimers[i].caster.gateItems.addItem(
                                z.getTileAt(tileAffecterTimers[i].t).items[j]);
                            removeItem(z.getTileAt(tileAffecterTimers[i].t).items[j], tileAffecterTimers[i].t);
                            j--; //naughty code
                        }

                        // Each old gate item is placed on the tile. One that cannot be added goes
                        // back into the gate, so no item is dropped.
                        foreach (Item i2 in groundStuff)
                        {
                            if (!addItem(i2, tileAffecterTimers[i].t))
                                tileAffecterTimers[i].caster.gateItems.addItem(i2);
                        }
                    }
                }
                    break;

                case "revealFog":
                {
                    // Only a non-hostile caster reveals fog. The reveal call with radius 1 centred
                    // on t runs two times.
                    if (tileAffecterTimers[i].caster != null && tileAffecterTimers[i].caster.hostile == false)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            playerActor_discoverFogOfWar(null, tileAffecterTimers[i].t, 1, 0, true);
                        }
                    }
                }
                    break;

                case "study":
                {
                    // Study works only for a non-hostile caster. The journal window is refreshed
                    // first whenever it is visible.
                    if (tileAffecterTimers[i].caster != null && tileAffecterTimers[i].caster.hostile == false)
                    {
                        //update journal right off the bat, just in case.
                        if (InputManager.I.journalWindow.visible)
                            InputManager.I.refreshJournal(false);

                        // pinged starts as false and is not changed anywhere in this branch.
                        bool pinged = false;
                        if (!String.IsNullOrEmpty(getActorIDAt(tileAffecterTimers[i].t)))
                        {
                            Actor revealedActor = getActorAt(tileAffecterTimers[i].t);
                            // An actor with a positive "invisible" value gives no readout.
                            if (revealedActor.getActorValue("invisible") <= 0)
                            {
                                //show which elements the actor resists or is weak to
                                List<string> resistIcons = new List<string>();
                                // The seven elements listed below are the only ones tested for
                                // resistance or weakness.
                                List<string> weakIcons = new List<string>();
                                List<Element> elements = new List<Element>
                                {
                                    Element.fire, Element.ice, Element.water, Element.wind,
                                    Element.elec, Element.life, Element.ruin
                                };

                                foreach (Element element in elements)
                                {
                                    // All reactions to an element are multiplied together. For
                                    // example, 0.5 and 1.5 give 0.75, which counts as a
                                    // resistance. Products from 0.95 to 1.05 inclusive count as
                                    // neutral.
                                    float damageMult = 1;
                                    foreach (ElementReaction reaction in revealedActor.getAllReactionsToElement(element, ""))
                                        damageMult *= reaction.damageMultiplier;

                                    if (damageMult < 0.95f)
                                        resistIcons.Add(Data.elementIconText[element]);
                                    else if (damageMult > 1.05f)
                                        weakIcons.Add(Data.elementIconText[element]);
                                }

                                // Resistances and weaknesses each get their own floating label
                                // with the element icons attached, shown for 4 seconds.
                                if (resistIcons.Count > 0)
                                {
                                    DamageNumber resistNumber = new DamageNumber("RESIST:", revealedActor.position, 1,
                                                                                 Color.SkyBlue, true, 0);
                                    resistNumber.durationOverride = 4;
                                    resistNumber.iconsSuffix = resistIcons;
                                    UIManager.I.addDamageNumber(resistNumber);
                                }

                                if (weakIcons.Count > 0)
                                {
                                    DamageNumber weakNumber = new DamageNumber("WEAK: ", revealedActor.position, 1,
                                                                               Color.Red, true, 0);
                                    weakNumber.durationOverride = 4;
                                    weakNumber.iconsSuffix = weakIcons;
                                    UIManager.I.addDamageNumber(weakNumber);
                                }

                                // An actor with neither gets a single white "NO WEAKNESSES" label
                                // shown for 2.5 seconds.
                                if (weakIcons.Count == 0 && resistIcons.Count == 0)
                                {
                                    DamageNumber noneNumber = new DamageNumber("NO WEAKNESSES", revealedActor.position, 1,
                                                                               Color.White, true, 0);
                                    noneNumber.durationOverride = 2.5f;
                                    UIManager.I.addDamageNumber(noneNumber);
                                }
                            }
                        }

                        if (pinged)
                            Camera.addFXtoQueue("studySuccessFX", tileAffecterTimers[i].t.ToVector2(), "White");
                    }
                }
                    break;

                case "bury":
                {
                    // Burying marks items in place and does not move them. Items that are already
                    // buried or cannot be picked up are skipped.
                    foreach (Item i2 in z.getTileAt(tileAffecterTimers[i].t).items)
                    {
                        if (i2.buried)
                            continue;
                        if (i2.hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp))
                            continue;
                        // Items that cannot be buried, are big or huge, have a type weight of 99
                        // or more, or have a type volume of 100 or more are also left unburied.
                        if (i2.hasSpecialProperty(ItemType.specialProperty.cannotBeBuried))
                            continue;
                        if (i2.hasSpecialProperty(ItemType.specialProperty.big))
                            continue;
                        if (i2.hasSpecialProperty(ItemType.specialProperty.huge))
                            continue;
                        if (Data.itemTypes[i2.ID].weight >= 99)
                            continue;
                        if (Data.itemTypes[i2.ID].volume >= 100)
                            continue;
                        i2.buried = true;
                    }
                }
                    break;

                case "height":
                {
                    if (chanceYes)
                    {
                        // The magnitude is truncated before it is added to the tile height, so 1.9
                        // raises the tile by 1 and -1.5 lowers it by 1.
                        z.getTileAt(tileAffecterTimers[i].t).height += (int)
                                                                       tileAffecterTimers[i].avAffecter.magnitude.calculate(
                                                                           tileAffecterTimers[i].caster, null,
                                                                           tileAffecterTimers[i].rank, false, 0,
                                                                           tileAffecterTimers[i].t, null, false);
                        // changeTileToNewTerrainType is called with an empty terrain ID straight
                        // after the height change.
                        changeTileToNewTerrainType(tileAffecterTimers[i].t.X, tileAffecterTimers[i].t.Y, I.z, "", true,
                                                   false);
                    }
                }
                    break;

                case "trigger": //create a new effect at tileAffecterTimers[i].t which is triggered by this
                {
                    // With no actor on the tile, the player actor is used as the subject for the
                    // trigger's requirement and execution.
                    Actor affectedActor = getActorAt(tileAffecterTimers[i].t);

                    if (affectedActor == null)
                        affectedActor = I.getPlayer(false);

                    // The name is looked up in Data.globalTriggers first, then in the zone's own
                    // triggers. Either way, a trigger runs only when its requirement formula
                    // evaluates above 0 for the subject.
                    if (Data.globalTriggers.ContainsKey(tileAffecterTimers[i].avAffecter.magnitude.formulaString))
                    {
                        Trigger t = Data.globalTriggers[tileAffecterTimers[i].avAffecter.magnitude.formulaString];
                        if (t.reqFormula.calculate(affectedActor, affectedActor, 0, false, 0, null, null, false) > 0)
                            t.executeTrigger(affectedActor);
                    }
                    else
                        if (I.z.getTrigger(tileAffecterTimers[i].avAffecter.magnitude.formulaString) != null)
                        {
                            Trigger t = I.z.getTrigger(tileAffecterTimers[i].avAffecter.magnitude.formulaString);
                            if (t.reqFormula.calculate(affectedActor, affectedActor, 0, false, 0, null, null, false) > 0)
                                t.executeTrigger(affectedActor);
                        }
                        else
                        {
                            // A null chance formula always succeeds, as at the top of the method.
                            float chance = tileAffecterTimers[i].avAffecter.chance == null ? 100 :
                                tileAffecterTimers[i].avAffecter.chance.calculate(tileAffecterTimers[i].caster,
                                null, 0, false, 0, null, null, false);

                            // When neither lookup finds a trigger, an ad-hoc TriggerEffect is
                            // built. Its name comes from the magnitude string, its second argument
                            // from the duration string, and its chance is the one just computed.
                            // It is then run on t.
                            TriggerEffect tE = new TriggerEffect(tileAffecterTimers[i].avAffecter.magnitude.formulaString,
                                                                 tileAffecterTimers[i].avAffecter.duration.formulaString,
                                                                 "", chance,
                                                                 tileAffecterTimers[i].t.X, tileAffecterTimers[i].t.Y);


                            tE.executeTriggerEffect(tileAffecterTimers[i].t, tileAffecterTimers[i].t, affectedActor);
                        }
                }
                    break;

                case "task": //created a new task which executes
                {
                    if (chanceYes)
                    {
                        // An empty tile leaves the target ID empty and passes a null actor to the
                        // task.
                        Actor targ = getActorAt(tileAffecterTimers[i].t);
                        string targID = "";
                        if (targ != null)
                            targID = targ.ID;

                        // The tile is stored in Globals.currentActionTaskTC before the task is
                        // executed.
                        Globals.currentActionTaskTC = tileAffecterTimers[i].t;

                        Task tas = new Task(tileAffecterTimers[i].avAffecter.magnitude.formulaString,targ);

                        Tasker.executeTask(tas, targID);
                    }
                }
                    break;

                case "setCooldown": //set a cooldown on the targeted actor, with random chance
                {
                    if (chanceYes)
                    {
                        if (tileIsOccupied)
                        {
                            Actor targ = getActorAt(tileAffecterTimers[i].t);
                            // The cooldown duration is evaluated with the tile's actor as both
                            // source and target, rather than the caster.
                            float cooldownDur =
                                tileAffecterTimers[i].avAffecter.duration.calculate(targ, targ,
                                                                                     tileAffecterTimers[i].rank, false, 0,
                                                                                     tileAffecterTimers[i].t, null, false);

                            // A "cooldown" effect of strength 1 is applied under the name held in
                            // the magnitude string, lasting cooldownDur.
                            targ.applyAVEffect(tileAffecterTimers[i].avAffecter.magnitude.formulaString,
                                               "cooldown", 1, cooldownDur);
                        }
                    }
                }
                    break;

                case "setgvar": //set a gvar from 1-100 (play nicely)
                {
                    if (chanceYes)
                    {
                        // The value comes from the duration formula, while the global variable's
                        // name comes from the magnitude's formula string.
                        float mag =
                            tileAffecterTimers[i].avAffecter.duration.calculate(tileAffecterTimers[i].caster,
                                                                                 getActorAt(tileAffecterTimers[i].t),
                                                                                 tileAffecterTimers[i].rank, false, 0,
                                                                                 tileAffecterTimers[i].t, null, false);
                        Game1.currentGameState.setGlobalVar(tileAffecterTimers[i].avAffecter.magnitude.formulaString, mag);
                    }
                }
                    break;

                case "setPiece": //pastes a setpiece to the location, centered
                case "setpiece":
                {
                    SpecialZone newSS =
                        loadSpecialZone(tileAffecterTimers[i].avAffecter.magnitude.formulaString);

                    // The setpiece is centred on t by subtracting half its size with integer
                    // division. For example, a 7x5 piece at (10,10) has its corner placed at
                    // (7,8).
                    newSS.position =
                        ((tileAffecterTimers[i].t -
                          new TileCoord(newSS.zone.sizeX/2, newSS.zone.sizeY/2))).ToVector2();

                    // The merge uses the position set just above, with zero offsets.
                    mergeSpecialZone(newSS, TileCoord.Zero, TileCoord.Zero);
                }
                    break;

                case "interact":
                {
                    // Runs the normal use-at-tile interaction on t for the caster.
                    InputManager.I.tryUsingAtTileCoord(tileAffecterTimers[i].t, tileAffecterTimers[i].caster, true);
                }
                    break;

                case "look": //like study, but does not reveal info about what you find
                {
                    // Like study, look works only for a non-hostile caster. It learns journal
                    // entries but shows no weakness readout.
                    if (tileAffecterTimers[i].caster != null && tileAffecterTimers[i].caster.hostile == false)
                    {
                        //if there's any monster info or item info here, learn what we can.
                        bool learnedSomething = false;
                        // Each item on the tile tries its item type's journal entry, plus a
                        // per-item entry named "item_" followed by the item ID when one exists.
                        foreach (Item item in
                            z.tiles[tileAffecterTimers[i].t.X, tileAffecterTimers[i].t.Y].items)
                        {
                            //learn about any items
                            if (Game1.currentGameState.tryLearnNewJournalEntry(Data.itemTypes[item.ID].journalID))
                                learnedSomething = true;

                            //learn specific item names
                            if (Data.journalEntries.ContainsKey("item_" + item.ID))
                            {
                                if (Game1.currentGameState.tryLearnNewJournalEntry("item_" + item.ID))
                                    learnedSomething = true;
                            }
                        }

                        if (!String.IsNullOrEmpty(getActorIDAt(tileAffecterTimers[i].t)))
                        {
                            //learn about monster (or any other actor) on the tile
                            Actor revealedActor = getActorAt(tileAffecterTimers[i].t);
                            // An actor on the tile that is not invisible teaches both its actor
                            // type's journal entry and its actor class's journal entry.
                            if (revealedActor.getActorValue("invisible") <= 0)
                            {
                                if (Game1.currentGameState.tryLearnNewJournalEntry(
                                    Data.actorTypes[revealedActor.actorTypeID].journalID))
                                    learnedSomething = true; //learn its actorType's species

                                if (Game1.currentGameState.tryLearnNewJournalEntry(
                                    Data.actorClasses[revealedActor.actorClass].journalID))
                                    learnedSomething = true; //learn its actorClass's info
                            }
                        }

                        // The success effect and a journal refresh happen only when at least one
                        // new entry was learned.
                        if (learnedSomething)
                            Camera.addFXtoQueue("studySuccessFX", tileAffecterTimers[i].t.ToVector2(), "White");

                        if (learnedSomething)
                            InputManager.I.refreshJournal(true);
                    }
                }
                    break;

                case "allowReuseThisTurn":
                {
                    // The reaction named by the magnitude string is removed from the caster's
                    // record of reactions used this turn. When no such record exists, nothing
                    // changes.
                    if (actorReactionsThisTurn.ContainsKey(tileAffecterTimers[i].caster.ID))
                        if (
                            actorReactionsThisTurn[tileAffecterTimers[i].caster.ID].Contains(
                                tileAffecterTimers[i].avAffecter.magnitude.formulaString))
                            actorReactionsThisTurn[tileAffecterTimers[i].caster.ID].Remove(
                                tileAffecterTimers[i].avAffecter.magnitude.formulaString);
                }
                    break;

                case "board":
                {
                    if (chanceYes)
                    {
                        Actor mountedTarget = getActorAt(tileAffecterTimers[i].t);
                        if (mountedTarget != null)
                        {
                            if (tileAffecterTimers[i].caster != null)
                            {
                                // Both formulas are evaluated with no actors and rank 0. The delay
                                // before the next action is cleared first.
                                delayUntilNextAction = 0;
                                float delayBefore =
                                    tileAffecterTimers[i].avAffecter.magnitude.calculate(null, null, 0, false, 0, null,
                                                                                         null, false);
                                float flyDuration =
                                    tileAffecterTimers[i].avAffecter.duration.calculate(null, null, 0, false, 0, null,
                                                                                        null, false);
                                // The move to the boarding zone gets the flight duration plus 10.
                                // Input is then blocked for at least 0.1, keeping any longer block
                                // already in place.
                                I.moveToBoardingZone(mountedTarget.ID, tileAffecterTimers[i].caster.ID,
                                                        flyDuration + 10, delayBefore);
                                //push back acceptability of user inputs :)
                                InputManager.I.delay_preventInteraction = Math.Max(0.1f,
                                                                                    InputManager.I
                                                                                        .delay_preventInteraction);
                            }
                        }
                    }
                }
                    break;

                case "crewHP":
                    //check if the actor is a ship AKA Actor-on-Actor tile-affecting
                    Actor tarAct = getActorAt(tileAffecterTimers[i].t);
                    if (tarAct != null)
                    {
                        if (tarAct.crew != null)
                        {
                            if (tarAct.getActorValue("crewless") > 0)
                            {
                                //if crewless, no damage
                                return;
                            }

                            //spread the damage randomly among the crew
                            float applyAV = tileAffecterTimers[i].avAffecter.magnitude.calculate(tileAffecterTimers[i].caster, tarAct, 0, false, 0, null, null, false);
                            // The amount is floored to a whole number, so -2.5 becomes -3. Each
                            // loop step then applies one point with the sign of that amount.
                            applyAV = (float)Math.Floor(applyAV); //integer
                            float delta = Math.Sign(applyAV); //adjust at 1 step per point
                            // Damage starts at a randomly chosen crew member and walks forward
                            // through the list, wrapping to index 0.
                            int randStart = Game1.random.Next(0, tarAct.crew.Count);
                            int index = randStart;
                            int index_deadTally = 0;
                            int index_tally = 0;
                            // The loop is capped at 15 steps per point of the amount. For example,
                            // an amount of -3 allows at most 45 steps, even if some points are
                            // never applied.
                            int safety = (int)Math.Abs(applyAV* 15); //worst case kill crew (15 attempts per)
                            bool everyoneDead = false;
                            while (applyAV != 0 && index_tally < safety)
                            {
                                if (tarAct.crew.Count > index)
                                {
                                    // A living member is skipped and counted as dead when one more
                                    // point would drop it below 1 HP, unless everyone has already
                                    // been found dead. Incapacitated members are always counted as
                                    // dead.
                                    if (!tarAct.crew[index].incapacitated) //valid target
                                    {
                                        //dead but no more damage can be done OR eyewitness kill
                                        if (!everyoneDead && tarAct.crew[index].getActorValue("HP") + delta < 1) index_deadTally++;
                                        else //no break
                                        {
                                            //affect
                                            tarAct.crew[index].applyAVEffect("HP", delta, -2);
                                            // Only points that were actually applied reduce the
                                            // remaining amount.
                                            applyAV -= delta; //keep track of damage dealt
                                        }
                                    }
                                    else index_deadTally++;

                                    // Moving past the last member leads to the wrap branch on the
                                    // next step. Each step, including a wrap, counts toward the
                                    // cap.
                                    index++; //iterator
                                }
                                else
                                {
                                    //if we've looped through an entire dead circuit, everyone's dead!
                                    //(if we didn't hit this point, then we found at least one live guy somewhere)
                                    if (index_deadTally >= tarAct.crew.Count)
                                        everyoneDead = true;

                                    //reset to beginning
                                    index_deadTally = 0;
                                    // At a wrap, a pass in which every member was counted dead
                                    // sets everyoneDead, after which points can land on members
                                    // even when that takes them below 1 HP. The tally is then
                                    // reset.
                                    index = 0;
                                }

                                index_tally++;
                            }

                            //sink helpfuls
                            if (everyoneDead)
                            {
                                // Once everyone is dead, each crew member at 0 HP or less is
                                // incapacitated and a scream sound plays.
                                foreach (Actor a in tarAct.crew)
                                {
                                    if (a.getActorValue(Data.avIndex_HP) <= 0)
                                    {
                                        a.becomeIncapped(false, false);
                                        SoundManager.I.playSound("yelpscreamLow", 0.7f, 0, 0, false);
                                    }
                                }

                                // A ship whose type needs a minimum crew, or dies when crewless,
                                // gets a permanent crewless effect when it has no crew left.
                                if (Data.actorTypes_array[tarAct.actorTypeIDnum].minimumCrew > 0 ||
                                    Data.actorTypes_array[tarAct.actorTypeIDnum].dieWhenCrewless)
                                    if (tarAct.getHowManyCrew(true, true) <= 0)
                                        tarAct.applyAVEffect("crewMod", "crewless", 1, -1);
                            }
                        }
                    }

                    break;
            }
        }
    }
}
